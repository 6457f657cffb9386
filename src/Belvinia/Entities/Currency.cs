/*
 * An Item that filters under the type name "Currency".
 */
using System;

namespace Belvinia.Entities {
	[Serializable]
	public class Currency : Item {

		[JsonIgnore]
		public override string TypeInFilter { get { return "Currency"; } }
	}
}
