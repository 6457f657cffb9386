/*
 * Carries the application id, provider name, user id and access token for logging in through an
 * OAuth provider. It has no identity of its own: ID reads null and drops writes. ToDictionary
 * writes the four fields into a new dictionary in declaration order.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {
	[Serializable]
	public class OAuthLoginData : Entity {
		public string application_id { get; set; }
		public string provider_name { get; set; }
		public string user_id { get; set; }
		public string access_token { get; set; }

		[JsonIgnore]
		public override string ID {
			get {
				return null;
			}
			set { }
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();
			
			AddValueToDictionary("application_id", application_id, skipNulls, ref dict);
			AddValueToDictionary("provider_name", provider_name, skipNulls, ref dict);
			AddValueToDictionary("user_id", user_id, skipNulls, ref dict);
			AddValueToDictionary("access_token", access_token, skipNulls, ref dict);
			
			return dict;
		}
	}
}
