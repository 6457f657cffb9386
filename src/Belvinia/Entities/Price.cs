/*
 * Maps string keys to unsigned amounts, each key at most once.
 */
using System.Collections.Generic;

namespace Belvinia.Entities {
	public class Price : Dictionary<string, uint> {}
}
