/*
 * Base for profile entities, holding a fixed set of common fields and an ID mapped to the
 * lowercase id field. ToDictionary lists those eight fields explicitly instead of using the
 * reflection-based base version. As a result, properties added by subclasses are left out unless a
 * subclass overrides it again. Subclasses must provide typed access to key-value properties by
 * name.
 */
using System;
using System.Collections.Generic;
using Belvinia.Request;

namespace Belvinia.Entities {
    /// <summary>
    /// Inherit this class to get the default Profile behaviour. Polymorphism used until mono supports derived classes deserialization from base class.
    /// </summary>
    [Serializable]
    public abstract class AbstractProfile : Entity {
        public string id { get; set; }
        public string name { get; set; }
        public int? ord { get; set; }
        public DateTime? created { get; set; }
        public DateTime? updated { get; set; }
        public bool? is_active { get; set; }
        public string account_id { get; set; }
        public string application_id { get; set; }

        /// <summary>
        /// Kept out of JSON because it only mirrors id, and id is serialized on its own.
        /// </summary>
        [JsonIgnore]
        public override string ID {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Nullable fields are left out when skipNulls is true; for example, an unset ord does not
        /// appear in the result.
        /// </summary>
        public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
            Dictionary<string, object> dict = new Dictionary<string,object>();

            AddValueToDictionary("id", id, skipNulls, ref dict);
            AddValueToDictionary("name", name, skipNulls, ref dict);
            AddValueToDictionary("ord", ord, skipNulls, ref dict);
            AddValueToDictionary("created", created, skipNulls, ref dict);
            AddValueToDictionary("updated", updated, skipNulls, ref dict);
            AddValueToDictionary("is_active", is_active, skipNulls, ref dict);
            AddValueToDictionary("account_id", account_id, skipNulls, ref dict);
            AddValueToDictionary("application_id", application_id, skipNulls, ref dict);

            return dict;
        }

        public abstract T GetKeyValueProperty<T>(string propertyName) where T : class;
        public abstract void SetKeyValueProperty<T>(string propertyName, T value) where T : class;
    }
}
