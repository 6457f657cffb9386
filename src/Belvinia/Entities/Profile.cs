/*
 * Profile whose key-value properties live in a shared PropertyCollection, with per-key inventories
 * kept beside it and marked JsonIgnore. GetKeyValueProperty casts the stored value to T.
 * SetKeyValueProperty writes a value, creating properties on the first write.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {
    /// <summary>
    /// Belvinia profile.
    /// </summary>
	[Serializable]
	public class Profile : AbstractProfile {
	    public PropertyCollection properties { get; set; }

		[JsonIgnore]
		public Dictionary<string, Inventory.ItemsCollection> Inventories { get; set; }

		public Profile() {
			this.Inventories = new Dictionary<string, Inventory.ItemsCollection>();
		}

		public override T GetKeyValueProperty<T>(string propertyName) {
			// Requires properties to be set and the key present. The cast must match the stored
			// type exactly, so a boxed int read as long throws.
			return (T) this.properties[propertyName];
		}

		public override void SetKeyValueProperty<T>(string propertyName, T value) {
			// Creates properties on first use when it has not been assigned.
			if (this.properties == null) {
				this.properties = new PropertyCollection();
			}
			this.properties[propertyName] = value;
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = base.ToDictionary(skipNulls);
			
			AddValueToDictionary("properties", properties, skipNulls, ref dict);
			
			return dict;
		}
	}
}
