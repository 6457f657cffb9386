/*
 * Leaderboard record with an identity, name and type, ordering flags, timestamps and free-form
 * properties. ID maps straight to id. ToDictionary writes every field into a fresh dictionary in
 * declaration order.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	[Serializable]
	public class Leaderboard : Entity {
		public string id { get; set; }
		public string application_id { get; set; }
		public string name { get; set; }
		public string type { get; set; }
		/// <summary>
		/// Nullable, so an unset flag can be told apart from false.
		/// </summary>
		public bool? is_worse_score_accepted { get; set; }
		public bool? is_order_ascending { get; set; }
		public DateTime? created { get; set; }
		public DateTime? updated { get; set; }
		/// <summary>
		/// The shared string-to-object PropertyCollection, since Leaderboard declares no nested
		/// type of that name.
		/// </summary>
		public PropertyCollection properties { get; set; }

		[JsonIgnore]
		public override string ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();
			
			AddValueToDictionary("id", id, skipNulls, ref dict);
			AddValueToDictionary("application_id", application_id, skipNulls, ref dict);
			AddValueToDictionary("name", name, skipNulls, ref dict);
			AddValueToDictionary("type", type, skipNulls, ref dict);
			AddValueToDictionary("is_worse_score_accepted", is_worse_score_accepted, skipNulls, ref dict);
			AddValueToDictionary("is_order_ascending", is_order_ascending, skipNulls, ref dict);
			AddValueToDictionary("created", created, skipNulls, ref dict);
			AddValueToDictionary("updated", updated, skipNulls, ref dict);
			AddValueToDictionary("properties", properties, skipNulls, ref dict);
			
			return dict;
		}
	}
}
