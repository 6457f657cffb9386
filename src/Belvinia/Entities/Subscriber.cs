/*
 * Describes a profile's subscription to a topic within an application, with free-form string
 * properties. ID is an alias of id, and ToDictionary writes the five stored fields under their own
 * names.
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class Subscriber : Entity
    {
        #region Constructor
        public Subscriber()
        {

        }
		#endregion

		#region Properties
        public string id { get; set; }

        public string application_id { get; set; }

        public string topic_id { get; set; }

        public string profile_id { get; set; }

        /// <summary>
        /// A string-to-string dictionary rather than a PropertyCollection, so only text values can
        /// be held here.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> properties { get; set; }

        [JsonIgnore()]
        public override string ID
        {
            // This is backed by id, so both names read and write the same value.
            get { return this.id; }
            set { this.id = value; }
        }
		#endregion


        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            // Starts empty rather than from a base dictionary, so only these five keys appear.
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

            this.AddValueToDictionary("id", this.id, skipNulls, ref values);

            this.AddValueToDictionary("application_id", this.application_id, skipNulls, ref values);

            this.AddValueToDictionary("topic_id", this.topic_id, skipNulls, ref values);

            this.AddValueToDictionary("profile_id", this.profile_id, skipNulls, ref values);

            this.AddValueToDictionary("properties", this.properties, skipNulls, ref values);

            return values;
        }
    }
}
