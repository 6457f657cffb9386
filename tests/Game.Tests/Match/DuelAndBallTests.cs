using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
	/// <summary>The duel and the ball.</summary>
	public class DuelAndBallTests
	{
		[Fact]
		public void TheSideOutOfStaminaLosesTheDuelTheBallMovesOnAndAGoalRestartsFromTheCentre()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				GameManager game = GameManager.Instance;
				PlayersController players = game.PlayersController;
				int advances = 0;
				for (int turn = 0; turn < 12 && game.CurrentPlayerScore == 0; turn++)
				{
					int position = game.CurrentPitchPosition;
					int won = SharedManager.Instance.DuelsWonByMe;
					int stamina = players.OpponentCurrentStamina;
					MatchPlay.Drag(host, MatchPlay.Chain(6, c => c != OrbColor.White));
					Assert.True(MatchPlay.Turned(host), MatchPlay.Errors());
					// Both sides are on the pitch for the next round (none of them removed with the old side).
					Assert.True(players.CurrentPlayers.Count > 0 && players.CurrentPlayers.TrueForAll(p => p != null));
					Assert.True(players.CurrentOpponents.Count > 0 && players.CurrentOpponents.TrueForAll(p => p != null));
					// The duel is won when the opponent's stamina runs out (counted then); else the hit only lowers it.
					bool decided = SharedManager.Instance.DuelsWonByMe > won;
					Assert.True(decided ? game.CurrentDuelResult == DuelResult.Win : players.OpponentCurrentStamina < stamina);
					if (game.CurrentPlayerScore == 0)
					{
						// A won duel takes the ball one pitch position on; an undecided one leaves it.
						Assert.Equal(decided ? position + 1 : position, game.CurrentPitchPosition);
						advances += decided ? 1 : 0;
					}
					else
					{
						// The goal: won against the goalkeeper at the last position.
						Assert.True(decided);
						Assert.Equal(5, position);
					}
				}
				Assert.True(advances >= 2);
				Assert.Equal(1, game.CurrentPlayerScore);
				Assert.Equal(0, game.CurrentOpponentScore);
				// Play restarts from the centre, the opponent's kick-off.
				Assert.Equal(2, game.CurrentPitchPosition);
				Assert.Equal(1, game.CurrentHalf);
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
