/*
 * Relation element filtered under the type name Custom.TournamentParticipant; its serialisable
 * PropertyCollection holds a pair number and a defeated flag, and reports a null ID.
 */
using System;

namespace Belvinia.Entities
{
    public class TournamentParticipant : RelationElement
    {
		[JsonIgnore]
		public override String TypeInFilter { get { return "Custom.TournamentParticipant"; } }
		
		[Serializable]
		public class PropertyCollection: Entity
		{
		    public uint PairNumber { get; set; }
		    public bool Defeated { get; set; }

			[JsonIgnore]
			public override String ID
			{
				get { return null; }
				set { }
			}
		}
    }
}
