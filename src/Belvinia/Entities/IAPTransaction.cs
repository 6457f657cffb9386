/*
 * An in-app purchase transaction stored as a relation element with filter type "Transaction.IAP".
 * Its application, package, real price, status and reason are held in a nested PropertyCollection.
 * ToDictionary appends that object under "properties" after the base relation fields.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	[Serializable]
	public class IAPTransaction : RelationElement {
	
		[JsonIgnore]
		public override string TypeInFilter { get { return "Transaction.IAP"; } }

		/// <summary>
		/// Refers to the nested PropertyCollection below, which hides the shared dictionary type of
		/// the same name inside this class.
		/// </summary>
		public PropertyCollection properties { get; set; }

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = base.ToDictionary(skipNulls);

			AddValueToDictionary("properties", properties, skipNulls, ref dict);

			return dict;
		}
	
		[Serializable]
		public class PropertyCollection : Entity {
			public string application_id { get; set; }
			public string package_id { get; set; }
			public string price_real { get; set; }
			public string status { get; set; }
			/// <summary>
			/// Reason description should be defined if statis is set to ( refunded | declined | failed ).
			/// </summary>
			public string reason { get; set; }

			[JsonIgnore]
			public override string ID {
				get {
					return null;
				}
				set { }
			}

			/// <summary>
			/// Builds a new dictionary holding only the five purchase fields, in the order
			/// application_id, package_id, price_real, status, reason; there is no ID to include.
			/// </summary>
			public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
				var dict = new Dictionary<string, object>();
				
				AddValueToDictionary("application_id", application_id, skipNulls, ref dict);
				AddValueToDictionary("package_id", package_id, skipNulls, ref dict);
				AddValueToDictionary("price_real", price_real, skipNulls, ref dict);
				AddValueToDictionary("status", status, skipNulls, ref dict);
				AddValueToDictionary("reason", reason, skipNulls, ref dict);

				return dict;
			}
		}
	}
}
