/*
 * Represents an account profile's item inventory as a relation element whose nested properties
 * hold a map from item keys to unsigned counts. Items reads through properties and gives null if
 * it is absent; on assignment it creates properties first. CreateEmpty allocates both levels.
 * ToDictionary appends properties after the base relation fields.
 */
using System;
using System.Collections.Generic;
using Belvinia.Entities;

namespace Belvinia.Entities {

	/// <summary>
	/// Represents the set of inventory Items assigned to an account profile.
	/// </summary>
	[Serializable]
	public class Inventory : RelationElement {

		/// <summary>
		/// Provides the name of the relation of which this type corresponds to with.
		/// </summary>
		[JsonIgnore]
		public override string TypeInFilter { get { return "Inventory"; } }
		
		/// <summary>
		/// Uses the nested Inventory.PropertyCollection, not the shared dictionary type of the same
		/// name.
		/// </summary>
		public Inventory.PropertyCollection properties { get; set; }

		[JsonIgnore]
		public ItemsCollection Items  {
			get { return properties != null ? properties.items : null; }
			set {
				if(properties == null) {
					properties = new PropertyCollection();
				}
				properties.items = value;
			}
		}

		public static Inventory CreateEmpty() {
			return new Inventory() {
				properties = new Inventory.PropertyCollection() {
					items = new Inventory.ItemsCollection()
				}
			};
		}
	
		[Serializable]
		public class PropertyCollection : Entity {
			public ItemsCollection items { get; set; }

			[JsonIgnore]
			public override string ID {
				get {
					return null;
				}
				set { }
			}

			public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
				var dict = new Dictionary<string, object>();

				AddValueToDictionary("items", items, skipNulls, ref dict);

				return dict;
			}
		}

		/// <summary>
		/// Each item key appears at most once, paired with its unsigned count.
		/// </summary>
		public class ItemsCollection :Dictionary<string, uint> {}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = base.ToDictionary(skipNulls);

			AddValueToDictionary("properties", properties, skipNulls, ref dict);

			return dict;
		}
	}
}
