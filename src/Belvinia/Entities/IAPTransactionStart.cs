/*
 * Pairs a profile_id with a package_id for starting a purchase transaction. It has no identity: ID
 * reads null and drops writes, and ToDictionary emits only these two fields.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Entities {
	[Serializable]
	public class IAPTransactionStart : Entity {
		public string profile_id { get; set; }
		public string package_id { get; set; }

		[JsonIgnore]
		public override string ID {
			get {
				return null;
			}
			set { }
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();

			AddValueToDictionary("profile_id", profile_id, skipNulls, ref dict);
			AddValueToDictionary("package_id", package_id, skipNulls, ref dict);

			return dict;
		}
	}
}
