/*
 * Relation element with a fixed filter type name, omitted from JSON.
 */
using System;

namespace Belvinia.Entities
{
	public class Friend : RelationElement
	{
		public Friend ()
		{
		}

		[JsonIgnore]
		public override String TypeInFilter { get { return "Account.Friend"; } }
	}
}
