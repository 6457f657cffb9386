using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvinia.Entities {
	[Serializable]
	public class PropertyCollection : Dictionary<string, object>, IEquatable<PropertyCollection> {
		public PropertyCollection() : base() {}

		public PropertyCollection(IDictionary<string, object> data) : base(data) {}

		public PropertyCollection(PropertyCollection p) : base(p) {}

		public PropertyCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

		public override string ToString() {
			// Values are quoted as text whatever their type, so a number 5 prints as "5"; a null
			// value prints as empty text.
			return "{" + string.Join(",", this.Select(kv => string.Format("\"{0}\": \"{1}\"", kv.Key, kv.Value)).ToArray()) + "}";
		}

		/// <summary>
		/// Compares the object to another property collection without regarding the order of items in the collection.
		/// </summary>
		/// <param name="other">Property collection to compare to</param>
		/// <returns>Whether the collections are semantically equal (order-independent)</returns>
		public bool Equals(PropertyCollection other) {

			// Equality ignores key order: two collections with the same keys and equal values
			// match however they were filled.
			if (other == null)
				return false;

			if (this.Count != other.Count)
				return false;

			foreach (string key in this.Keys) {

				// 1. Is the key present at the other collection?
				if (!other.ContainsKey(key)) {
					return false;
				}

				object xValue = null;
				// ContainsKey passed, so a null here means the other side stores null for this
				// key; that counts as equal only if this side is also null.
				other.TryGetValue(key, out xValue);

				//the key is present, but is the value really null at the other collection?
				if (xValue == null) {
					if (this[key] != null)
						return false;
					continue;
				}

				object yValue = this[key];
				if (yValue == null)
					return false;

				// 2. Are the types the same?
				if (yValue.GetType() != xValue.GetType()) {
					// Exact runtime type must match, so an int 1 and a long 1 are not equal.
					return false;
				}

				// The names are crossed: xCollection holds this side's value and yCollection the
				// other's; the types already match, so both are collections or neither is.
				var xCollection = yValue as System.Collections.ICollection;
				var yCollection = xValue as System.Collections.ICollection;

				// 3. If collections, are they the same (order-independent)?
				if (xCollection != null) {

					// Collections are compared item by item in order, so lists [1,2] and [2,1]
					// differ.
					if (!ComparisionUtils.AreCollectionsSame(xCollection, yCollection)) {
						return false;
					}

				} else {

					// 4. If not a collection, do the items have same values?
					if (!xValue.Equals(this[key])) {
						return false;
					}

				}
			}

			return true;
		}
	}
}
