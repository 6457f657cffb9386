/*
 * A relation element of any kind. Its filter type is whatever relation_type it carries, and
 * ToDictionary appends its free-form properties after the base fields.
 */
using System.Collections.Generic;

namespace Belvinia.Entities {
	public class GenericRelationElement : RelationElement {
		
		public PropertyCollection properties { get; set; }
		
		[JsonIgnore]
		public override string TypeInFilter {
			get { return relation_type; }
		}
		
		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			Dictionary<string, object> dict = base.ToDictionary(skipNulls);
			AddValueToDictionary("properties", properties, skipNulls, ref dict);
			return dict;
		}
	}
}
