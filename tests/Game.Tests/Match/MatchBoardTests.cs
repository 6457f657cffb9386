using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
	/// <summary>The match board (a drag over orbs of one colour).</summary>
	public class MatchBoardTests
	{
		[Fact]
		public void AChainOfThreeIsRemovedScoredForThePlayersStatAndRefilledAChainOfTwoDoesNothing()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				Orb[,] board = OrbsManager.Instance.Board;
				PlayersController players = GameManager.Instance.PlayersController;
				float time = GameManager.Instance.MatchTimer.timeLeft;

				// Two orbs of one colour, then one of another colour beside the second: the different colour breaks it off.
				List<Orb> two = MatchPlay.Chain(2, c => c != OrbColor.White);
				Orb other = board.Cast<Orb>().First(o => o.Color != two[0].Color && OrbsManager.Instance.DistanceBetweenOrbs(two[1], o) == 1);
				MatchPlay.Drag(host, two.Concat(new[] { other }));
				host.RunSeconds(2f);
				Assert.All(two.Concat(new[] { other }), o => Assert.Same(o, board[o.CurrentRow, o.CurrentColumn]));
				Assert.True(OrbsManager.Instance.IsControlsAvailable);
				Assert.Equal(0, SharedManager.Instance.LongestOrbChain);
				Assert.Equal(time, GameManager.Instance.MatchTimer.timeLeft);

				// Three of the player's major colour: that stat's value for each orb.
				List<Orb> three = MatchPlay.Chain(3, c => c == players.PlayerOrbColor);
				Assert.Equal(3, three.Count);
				int power = players.PlayerPowerValue * 3;
				MatchPlay.Drag(host, three);
				host.RunUntil(() => GameManager.Instance.CurrentPower != 0, 2f);
				Assert.Equal(power, GameManager.Instance.CurrentPower);
				Assert.Equal(3, SharedManager.Instance.LongestOrbChain);

				Assert.True(MatchPlay.Turned(host), MatchPlay.Errors());
				Assert.All(three, o => Assert.DoesNotContain(o, board.Cast<Orb>()));
				Assert.All(board.Cast<Orb>(), o => Assert.True(o != null));
				Assert.Equal(time - 1, GameManager.Instance.MatchTimer.timeLeft);
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}

		[Fact]
		public void AnOrbOfAnotherColourIsPassedOverAndGoingBackOverTheChainTakesItsLastOrbOff()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				Orb[,] board = OrbsManager.Instance.Board;

				// Three of one colour, going back over the second: the third is taken off, two are left, nothing happens.
				List<Orb> three = MatchPlay.Chain(3, c => c != OrbColor.White);
				Assert.Equal(3, three.Count);
				MatchPlay.Drag(host, three.Concat(new[] { three[1] }));
				host.RunSeconds(2f);
				Assert.All(three, o => Assert.Same(o, board[o.CurrentRow, o.CurrentColumn]));
				Assert.Equal(0, SharedManager.Instance.LongestOrbChain);

				// An orb of another colour beside the chain on the way: passed over, the chain of three goes on and is removed.
				Orb other = board.Cast<Orb>().First(o => o.Color != three[0].Color && OrbsManager.Instance.DistanceBetweenOrbs(three[1], o) == 1
					&& OrbsManager.Instance.DistanceBetweenOrbs(three[0], o) == 1);
				MatchPlay.Drag(host, new[] { three[0], three[1], other, three[2] });
				Assert.True(MatchPlay.Turned(host), MatchPlay.Errors());
				Assert.Equal(3, SharedManager.Instance.LongestOrbChain);
				Assert.All(three, o => Assert.DoesNotContain(o, board.Cast<Orb>()));
				Assert.Contains(other, board.Cast<Orb>());
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
