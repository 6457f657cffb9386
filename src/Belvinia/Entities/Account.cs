/*
 * An account entity whose ID maps to its id field and whose ToDictionary lists its seven scalar
 * fields plus the properties collection explicitly.
 */
using System;
using System.Collections.Generic;

using Belvinia.Request;

namespace Belvinia.Entities {
    [Serializable]
    public class Account : Entity {
        public string id { get; set; }
        public string fullname { get; set; }
        public DateTime? created { get; set; }
        public string email_address { get; set; }
        public string password { get; set; }
        public bool? is_active { get; set; }
        public string role { get; set; }
        public PropertyCollection properties { get; set; }

        [JsonIgnore]
        public override string ID {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// With skipNulls false every field appears, including a null password. With skipNulls
        /// true, only the fields that are set are written. The properties value goes through the
        /// base helper, which expands Entity and IList values and passes anything else through
        /// unchanged.
        /// </summary>
        public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            AddValueToDictionary("id", id, skipNulls, ref dict);
            AddValueToDictionary("fullname", fullname, skipNulls, ref dict);
            AddValueToDictionary("created", created, skipNulls, ref dict);
            AddValueToDictionary("email_address", email_address, skipNulls, ref dict);
            AddValueToDictionary("password", password, skipNulls, ref dict);
            AddValueToDictionary("is_active", is_active, skipNulls, ref dict);
            AddValueToDictionary("role", role, skipNulls, ref dict);
            
            AddValueToDictionary("properties", properties, skipNulls, ref dict);

            return dict;
        }
    }
}
