using System;
using System.Collections.Generic;

namespace Belvinia.Entities {
	[Serializable]
	public class IAPTransactionCommit : Entity {
		/// <summary>
		/// The id of the transaction that should be commited.
		/// </summary>
		public string transaction_id { get; set; }

		/// <summary>
		/// Price is kept as a string and sent as given, with no numeric conversion.
		/// </summary>
		public string price_real { get; set; }

		/// <summary>
		/// A commit has no identity of its own; ID always reads null and ignores writes.
		/// </summary>
		[JsonIgnore]
		public override string ID {
			get { return null; }
			set { }
		}

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			var dict = new Dictionary<string, object>();

			// Subclasses call this first and then append their platform fields, so these two keys
			// are always present unless skipNulls drops them.
			AddValueToDictionary("transaction_id", transaction_id, skipNulls, ref dict);
			AddValueToDictionary("price_real", price_real, skipNulls, ref dict);

			return dict;
		}
	}

	[Serializable]
	public class IAPTransactionCommitApple : IAPTransactionCommit {
		/// <summary>
		/// For Apple platform receipt is the whole JSON and it has to be passed in case of Apple commit request.
		/// </summary>
		public string receipt { get; set; }

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			Dictionary<string, object> dict = base.ToDictionary(skipNulls);

			// Apple commits add the full receipt on top of the base keys.
			AddValueToDictionary("receipt", receipt, skipNulls, ref dict);

			return dict;
		}
	}

	[Serializable]
	public class IAPTransactionCommitGoogle : IAPTransactionCommit {
		/// <summary>
		/// For Google platform message is just a small part of JSON and it has to be passed in case of Google commit request.
		/// </summary>
		public string message { get; set; }

		/// <summary>
		/// For Google platform signature has to be passed too.
		/// </summary>
		public string signature { get; set; }

		public override Dictionary<string, object> ToDictionary(bool skipNulls = false) {
			Dictionary<string, object> dict = base.ToDictionary(skipNulls);

			// Google commits add message and signature, with no receipt key.
			AddValueToDictionary("message", message, skipNulls, ref dict);
			AddValueToDictionary("signature", signature, skipNulls, ref dict);

			return dict;
		}
	}
}
