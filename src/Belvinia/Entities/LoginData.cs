/*
 * Carries an email address, password and application id for logging in. It has no identity, so ID
 * reads null and ignores writes. ToDictionary emits just these three fields.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {
	[Serializable]
	public class LoginData : Entity {
		public string email_address { get; set; }
		public string password { get; set; }
		public string application_id { get; set; }

		[JsonIgnore]
		public override string ID {
			get {
				return null;
			}
			set { }
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();
			
			AddValueToDictionary("email_address", email_address, skipNulls, ref dict);
			AddValueToDictionary("password", password, skipNulls, ref dict);
			AddValueToDictionary("application_id", application_id, skipNulls, ref dict);
			
			return dict;
		}
	}
}
