/*
 * Extends Profile with the name of the profile template it uses. ToDictionary takes every key
 * Profile produces and adds "profile_template".
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class TemplatedProfile : Profile
    {
        #region Constructor

        public TemplatedProfile()
        {

        }
        #endregion

        #region Properties
        public string profile_template { get; set; }
        #endregion


        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            // The base call supplies the Profile keys, and skipNulls is forwarded to both the base
            // call and the added key.
            System.Collections.Generic.Dictionary<string, object> values = base.ToDictionary(skipNulls);

            this.AddValueToDictionary("profile_template", this.profile_template, skipNulls, ref values);

            return values;
        }
    }
}
