/*
 * Describes a score being submitted for a profile on one leaderboard of one application.
 * ToDictionary writes exactly the four fields under their own names. ID always reads null and
 * ignores writes.
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class ScoreSubmission : Entity
    {
        #region Constructor

        public ScoreSubmission()
        {

        }
        #endregion

		#region Properties
        public string application_id { get; set; }

        public string leaderboard_id { get; set; }

        public string profile_id { get; set; }

        /// <summary>
        /// A plain int rather than nullable, so it is never null and an unset submission holds 0.
        /// </summary>
        public int value { get; set; }

        [JsonIgnore()]
        public override string ID
        {
            get { return null; }
            set { }
        }
		#endregion

        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

            this.AddValueToDictionary("application_id", this.application_id, skipNulls, ref values);
            this.AddValueToDictionary("leaderboard_id", this.leaderboard_id, skipNulls, ref values);
            this.AddValueToDictionary("profile_id", this.profile_id, skipNulls, ref values);
            this.AddValueToDictionary("value", this.value, skipNulls, ref values);

            return values;
        }
    }
}
