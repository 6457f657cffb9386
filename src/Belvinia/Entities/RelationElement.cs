/*
 * Base for entries in a relation. Each entry carries an id, the relation and element it links, the
 * relation type, an optional order and creation time, and an account id. ID maps to id. Subclasses
 * supply TypeInFilter and extend ToDictionary by calling this one, which fills a fresh dictionary
 * with these seven fields.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {
	[Serializable]
	public abstract class RelationElement : Entity {

		#region Properties

		public string id { get; set; }
		public string relation_id { get; set; }
		public string element_id { get; set; }
		public string relation_type { get; set; }
		public int? ord { get; set; }
        public DateTime? creation_time { get; set; }
		public string account_id { get; set; }
		
		[JsonIgnore]
		public override string ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}
		
		[JsonIgnore]
		public abstract string TypeInFilter { get; }

		#endregion

		#region Methods

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();
			
			AddValueToDictionary("id", id, skipNulls, ref dict);
			AddValueToDictionary("relation_id", relation_id, skipNulls, ref dict);
			AddValueToDictionary("element_id", element_id, skipNulls, ref dict);
			AddValueToDictionary("relation_type", relation_type, skipNulls, ref dict);
			AddValueToDictionary("ord", ord, skipNulls, ref dict);
			AddValueToDictionary("creation_time", creation_time, skipNulls, ref dict);
			AddValueToDictionary("account_id", account_id, skipNulls, ref dict);
			
			return dict;
		}

		#endregion
	}
}
