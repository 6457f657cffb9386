// Stand-in for the Google Play Games plugin's multiplayer types, named only by the in-tree
// delegates InvitationReceivedDelegate and MatchDelegate; the game never receives either.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}
