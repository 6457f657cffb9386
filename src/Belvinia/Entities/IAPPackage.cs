/*
 * An in-app purchase package resource whose store identifier and added values live in a nested
 * Content object. AddedValues and StoreID return null when content is unset. ToDictionary appends
 * content after the base resource fields.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	[Serializable]
	public class IAPPackage : Resource, IAddedValueContainer {
		public IAPPackage.Content content { get; set; }

		[JsonIgnore]
		public override string TypeInFilter { get { return "IAPPackage"; } }

		[JsonIgnore]
		public List<AddedValue> AddedValues {
			get { return content != null ? content.added_value : null; }
		}

		[JsonIgnore]
		public string StoreID {
			get { return content != null ? content.store_id : null; }
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			Dictionary<string, object> dict = base.ToDictionary(skipNulls);

			AddValueToDictionary("content", content, skipNulls, ref dict);

			return dict;
		}

		[Serializable]
		public class Content : Entity {
			public string store { get; set; }
			public string store_id { get; set; }
			public List<AddedValue> added_value { get; set; }

			/// <summary>
			/// Content carries no identity: ID reads null and ignores writes.
			/// </summary>
			[JsonIgnore]
			public override string ID {
				get {
					return null;
				}
				set { }
			}
		}
	}
}
