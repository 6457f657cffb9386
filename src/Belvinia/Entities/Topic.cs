/*
 * Describes a topic within an application: name, description, a string array of predicates and a
 * property collection. ID is an alias of id, and ToDictionary writes the six stored fields under
 * their own names.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities
{
    [System.Serializable]
    public class Topic : Entity
    {
        #region Constructor
        public Topic()
        {

        }
        #endregion

        #region Properties
        public string id { get; set; }

        public string application_id { get; set; }

        public string name { get; set; }

        public string description { get; set; }

        /// <summary>
        /// Stored as an array, so it is passed whole to AddValueToDictionary as one value under
        /// "predicates".
        /// </summary>
        public string[] predicates { get; set; }

        public PropertyCollection properties { get; set; }

        [JsonIgnore()]
        public override string ID
        {
            // This reads and writes id, so the two names never hold different values.
            get { return this.id; }
            set { this.id = value; }
        }
        #endregion


        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            // A fresh dictionary is used, so only the six keys listed below are written.
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

            this.AddValueToDictionary("id", this.id, skipNulls, ref values);

            this.AddValueToDictionary("application_id", this.application_id, skipNulls, ref values);

            this.AddValueToDictionary("name", this.name, skipNulls, ref values);

            this.AddValueToDictionary("description", this.description, skipNulls, ref values);

            this.AddValueToDictionary("predicates", this.predicates, skipNulls, ref values);

            this.AddValueToDictionary("properties", this.properties, skipNulls, ref values);

            return values;
        }
    }
}
