/*
 * Plays whole matches through the MatchPlay helpers on a fresh save folder, with console logging
 * off and the random seed fixed at 7, and checks the clock after every turn. Each move should take
 * one from the time left, half time should reset the clock and swap the kick-off, the out-of-time
 * turns should count the extra-time dots down, and a quick match should stay in one half. Each
 * test turns logging back on and deletes its save folder once the host is disposed.
 */
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
	/// <summary>The coin toss, the timer and the halves.</summary>
	public class TimerAndHalvesTests
	{
		[Fact]
		public void TurnsCountDownExtraTimeFollowsHalfTimeFlipsTheKickOffAndTheMatchEndsAfterTheSecondHalf()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				// Seeded after boot and before the kick-off, so the coin toss and the turns that
				// follow repeat from run to run.
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				GameManager game = GameManager.Instance;
				MatchTimerController timer = game.MatchTimer;
				// Two halves of half the map's match time; the toss's winner kicks off at the centre, the loser at 2.
				Assert.Equal(MapsData.GetLevel(1).MatchTime / 2, Constants.MatchHalfTime);
				Assert.Equal(Constants.MatchHalfTime, timer.timeLeft);
				bool started = game.CoinsController.IsPlayerStarted;
				// Pitch position 3 when the player won the toss, 2 when the opponent did.
				Assert.Equal(started ? 3 : 2, game.CurrentPitchPosition);

				bool extraTime = false;
				int halves = 1;
				while (Application.loadedLevelName == "GameplayScene")
				{
					// Snapshots taken before the move, so the checks after Turned compare a single
					// turn's change.
					int half = game.CurrentHalf;
					float time = timer.timeLeft;
					bool extra = timer.IsWhileExtraTime();
					int dots = timer.ExtraTimeChances;
					// Drags the longest chain of up to six orbs of any colour but white.
					MatchPlay.Drag(host, MatchPlay.Chain(6, c => c != OrbColor.White));
					// False once the scene has left the pitch at the final whistle, or if the
					// board never frees; the asserts after the loop then decide.
					if (!MatchPlay.Turned(host))
					{
						break;
					}
					if (game.CurrentHalf != half)
					{
						// Half time: the clock starts again, and the other side kicks off.
						halves++;
						Assert.Equal(Constants.MatchHalfTime, timer.timeLeft);
						Assert.Equal(started ? 2 : 3, game.CurrentPitchPosition);
					}
					else if (time > 0)
					{
						// For example, 12 seconds before the move leaves 11 after it.
						Assert.Equal(time - 1, timer.timeLeft);
					}
					else if (extra)
					{
						// Out of time: the extra-time dots (three) go one a turn.
						Assert.Equal(dots - 1, timer.ExtraTimeChances);
						Assert.True(dots <= PowerupsManager.Instance.ExtraTimeMoves);
						extraTime = true;
					}
					Assert.True(halves <= 2 && game.CurrentHalf == halves);
				}
				// At least one turn must have run on extra time.
				Assert.True(extraTime);
				Assert.Equal(2, halves);
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene", 20f));
				Assert.True(SharedManager.Instance.LastMatchPlayerScore > 0);
				Assert.False(SharedManager.Instance.LastMatchSurrendered);
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}

		[Fact]
		public void AQuickMatchIsOneHalfOfTheWholeMatchTime()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 7))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host, 7);
				GameManager game = GameManager.Instance;
				Assert.True(game.IsQuickMatch);
				// In a quick match the single half holds the whole of the map's match time.
				Assert.Equal(MapsData.GetLevel(7).MatchTime, Constants.MatchHalfTime);
				while (Application.loadedLevelName == "GameplayScene")
				{
					MatchPlay.Drag(host, MatchPlay.Chain(6, c => c != OrbColor.White));
					if (!MatchPlay.Turned(host))
					{
						break;
					}
					Assert.Equal(1, game.CurrentHalf);
				}
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene", 20f), MatchPlay.Errors());
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}

		[Fact]
		public void LosingTheCoinTossGivesTheOpponentTheKickOffAtTwo()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				// Coin 2 loses the toss.
				MatchPlay.KickOff(host, 1, 2);
				Assert.False(GameManager.Instance.CoinsController.IsPlayerStarted);
				Assert.Equal(2, GameManager.Instance.CurrentPitchPosition);
				Assert.False(GameManager.Instance.IsPlayerInPossessionOfBall);
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
