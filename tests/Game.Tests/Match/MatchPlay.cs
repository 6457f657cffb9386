using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
	/// <summary>A player's way into a match from the map, and the chains a player drags on the board.</summary>
	static class MatchPlay
	{
		/// <summary>Taps the stadium on the map, kicks off in the match intro, picks a coin (1 or 2) and waits for the board.</summary>
		public static void KickOff(GameHost host, int stadium = 1, int coin = 1)
		{
			Assert.True(host.RunCommand("click Stadium" + stadium + "/DotSprite"));
			host.RunSeconds(1f);
			Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene" && GameManager.Instance != null, 20f), "no match: " + Errors());
			host.RunSeconds(2f);
			Assert.True(host.RunCommand("click Coin0" + coin));
			Assert.True(Turned(host), "no board after the coin toss: " + Errors());
		}

		/// <summary>Runs until the board takes a finger again (false: it never did, or the match left the pitch).</summary>
		public static bool Turned(GameHost host)
		{
			return host.RunUntil(() => Application.loadedLevelName != "GameplayScene" || OrbsManager.Instance.IsControlsAvailable, 40f)
				&& Application.loadedLevelName == "GameplayScene";
		}

		/// <summary>Drags a finger over the orbs in order.</summary>
		public static void Drag(GameHost host, IEnumerable<Orb> orbs)
		{
			Assert.True(host.RunCommand("drag " + string.Join(" ", orbs.Select(o => "{CurrentRow=" + o.CurrentRow + ",CurrentColumn=" + o.CurrentColumn + "}"))));
		}

		/// <summary>The longest chain (up to max orbs) of adjacent orbs of one colour the colour test accepts.</summary>
		public static List<Orb> Chain(int max, System.Func<OrbColor, bool> colour = null)
		{
			Orb[,] board = OrbsManager.Instance.Board;
			List<Orb> best = new List<Orb>();
			foreach (Orb start in board)
			{
				if (start != null && (colour == null || colour(start.Color)))
				{
					Grow(board, new List<Orb> { start }, best, max);
				}
			}
			return best;
		}

		static void Grow(Orb[,] board, List<Orb> path, List<Orb> best, int max)
		{
			if (path.Count > best.Count)
			{
				best.Clear();
				best.AddRange(path);
			}
			Orb last = path[path.Count - 1];
			foreach (Orb next in board)
			{
				if (path.Count < max && next != null && next.Color == last.Color && !path.Contains(next)
					&& OrbsManager.Instance.DistanceBetweenOrbs(last, next) == 1)
				{
					path.Add(next);
					Grow(board, path, best, max);
					path.RemoveAt(path.Count - 1);
				}
			}
		}

		public static string Errors()
		{
			return string.Join("\n", StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
		}
	}
}
