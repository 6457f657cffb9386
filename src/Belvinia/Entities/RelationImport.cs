/*
 * Groups a relation id and relation type with an array of element ids and an array of shared
 * string-to-object property maps. It has no identity, so ID reads null and ignores writes.
 * ToDictionary emits all four fields in declaration order.
 */
using System.Collections.Generic;

namespace Belvinia.Entities {
	public class RelationImport : Entity {

		public string relation_id { get; set; }
		public string[] element_ids { get; set; }
		public string relation_type { get; set; }
		public PropertyCollection[] properties { get; set; }

		[JsonIgnore]
		public override string ID {
			get {
				return null;
			}
			set { }
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();

			AddValueToDictionary("relation_id", relation_id, skipNulls, ref dict);
			AddValueToDictionary("element_ids", element_ids, skipNulls, ref dict);
			AddValueToDictionary("relation_type", relation_type, skipNulls, ref dict);
			AddValueToDictionary("properties", properties, skipNulls, ref dict);

			return dict;
		}
	}
}
