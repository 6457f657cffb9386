/*
 * Describes a session tying an account to an application. The inherited ID is a second view of the
 * same id field, and ToDictionary writes application_id, account_id and id.
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class Session : Entity
    {
        #region Constructor

        public Session()
        {

        }
        #endregion

		#region Properties
        public string  application_id { get; set; }

        public string  account_id { get; set; }

        public string id { get; set; }

        [JsonIgnore()]
        public override string ID
        {
            // Reads and writes the same backing property as id, so the two never disagree, and
            // only "id" is serialized.
            get { return this.id; }
            set { this.id = value; }
        }
		#endregion

        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

            this.AddValueToDictionary("application_id", this.application_id, skipNulls, ref values);
            this.AddValueToDictionary("account_id", this.account_id, skipNulls, ref values);
            this.AddValueToDictionary("id", this.id, skipNulls, ref values);

            return values;
        }
    }
}
