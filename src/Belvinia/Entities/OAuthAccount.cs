/*
 * Links a user to an account at an external OAuth provider, holding the provider name, account and
 * user ids, creation time and properties. ID maps to id. ToDictionary writes all eight fields into
 * a fresh dictionary in declaration order.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {

	[Serializable]
	public class OAuthAccount : Entity {
		public string id { get; set; }
		public string application_id { get; set; }
		public string user_name { get; set; }
		public string provider_name { get; set; }
		public string account_id { get; set; }
		/// <summary>
		/// Nullable, so a missing creation time stays null rather than taking DateTime's default.
		/// </summary>
		public DateTime? created { get; set; }
		public string user_id { get; set; }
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
			AddValueToDictionary("user_name", user_name, skipNulls, ref dict);
			AddValueToDictionary("provider_name", provider_name, skipNulls, ref dict);
			AddValueToDictionary("account_id", account_id, skipNulls, ref dict);
			AddValueToDictionary("created", created, skipNulls, ref dict);
			AddValueToDictionary("user_id", user_id, skipNulls, ref dict);
			AddValueToDictionary("properties", properties, skipNulls, ref dict);

			return dict;
		}
	}
}
