using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchRules
{
	/// <summary>A player's way into a match from the map, and his moves in it.</summary>
	static class MatchPlay
	{
		/// <summary>A player with the stadiums before this one won, on the map: taps the stadium, kicks off, picks a coin
		/// and waits for his first move (the coin toss and the opponent's first attack done). setUp runs on the map first.</summary>
		public static GameHost ToKickOff(string save, int stadium, Action setUp = null, int seed = 11)
		{
			UnityEngine.Random.seed = seed;   // the coin toss and the opponent's rolls
			GameHost host = TestGame.BootOnMap(save, unlockedMap: stadium - 1);
			setUp?.Invoke();
			Assert.True(host.RunCommand("click Stadium" + stadium + "/DotSprite"));
			Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 5f), "no match intro");
			Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene" && GameManager.Instance.CoinsController.SelectedCoinNumber == -1, 10f), "no coin toss: " + Exceptions());
			host.RunSeconds(0.5f);   // the coins slide in
			Assert.True(host.RunCommand("click Coin01"));
			Assert.True(host.RunUntil(() => OrbsManager.Instance.IsControlsAvailable, 30f), "no first move: " + Exceptions());
			return host;
		}

		/// <summary>Plays on until the final whistle: on each of his turns the longest chain of his player's major colour
		/// (or of any colour) he finds, no extra time bought; false if the match does not end in time.</summary>
		public static bool PlayToTheEnd(GameHost host, float seconds = 600f)
		{
			for (float t = 0; t < seconds && !GameManager.Instance.IsMatchFinished; t += 0.5f)
			{
				if (PopupsManager.Instance.ExpandTimePopup.gameObject.activeSelf)
				{
					host.RunCommand("click ExpandTimeCloseButton");
				}
				else if (OrbsManager.Instance.IsControlsAvailable && !GameManager.Instance.IsGamePaused)
				{
					List<Orb> chain = LongestChain(GameManager.Instance.PlayersController.CurrentPlayers[0].Entity.MajorStat.Orb, 8);
					if (chain != null)
					{
						Drag(host, chain);
					}
				}
				host.RunSeconds(0.5f);
			}
			return GameManager.Instance.IsMatchFinished;
		}

		static List<Orb> LongestChain(OrbColor color, int longest)
		{
			for (int length = longest; length >= Constants.MinNumberOfOrbsToBreak; length--)
			{
				List<Orb> chain = FindChain(color, length) ?? Enumerable.Range(0, (int)OrbColor.Count).Select(c => FindChain((OrbColor)c, length)).FirstOrDefault(c => c != null);
				if (chain != null)
				{
					return chain;
				}
			}
			return null;
		}

		/// <summary>Gives up as a player does: the back key pauses, the surrender button, then the popup's quit button
		/// (the cancel one); waits for the results on the map.</summary>
		public static void Surrender(GameHost host)
		{
			Assert.True(host.RunCommand("key Escape"));
			Assert.True(GameManager.Instance.IsGamePaused);
			host.RunSeconds(1f);
			Assert.True(host.RunCommand("click SurrenderButton"));
			host.RunSeconds(1f);
			Assert.True(host.RunCommand("click GenericConfirmationCancelBtn"));
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && ResultsPopupController.Instance != null && ResultsPopupController.Instance.IsVisible, 20f), "no results: " + Exceptions());
		}

		/// <summary>Taps the power-up's button and waits for its effect to end (the board free again); seen: what shows
		/// on the way.</summary>
		public static void UsePowerup(GameHost host, PowerUpType type, Func<bool> seen = null)
		{
			int before = PowerupsManager.Instance.GetPowerUp(type).quantity;
			Assert.True(host.RunCommand("click PowerupHUDController/powerUpButtons" + (int)type));
			Assert.False(OrbsManager.Instance.IsControlsAvailable);
			if (seen != null)
			{
				Assert.True(host.RunUntil(seen, 10f), type + ": not seen");
			}
			Assert.True(host.RunUntil(() => OrbsManager.Instance.IsControlsAvailable, 30f), type + " never ends: " + Exceptions());
			host.RunSeconds(1f);   // the last orbs of a shuffle or magic skill change colour after the board is free
			Assert.Equal(before - 1, PowerupsManager.Instance.GetPowerUp(type).quantity);
			Assert.Equal(before - 1, SaveLoadManager.Instance.GetInt("powerUpQuantity_" + (int)type, -1));
		}

		/// <summary>A chain of this many orbs of one colour, each next to the one before (also diagonally); null if none.</summary>
		public static List<Orb> FindChain(OrbColor color, int length)
		{
			foreach (Orb start in OrbsManager.Instance.Board)
			{
				List<Orb> chain = Extend(new List<Orb> { start }, color, length);
				if (chain != null)
				{
					return chain;
				}
			}
			return null;
		}

		static List<Orb> Extend(List<Orb> chain, OrbColor color, int length)
		{
			Orb last = chain[chain.Count - 1];
			if (last == null || last.Color != color)
			{
				return null;
			}
			if (chain.Count == length)
			{
				return chain;
			}
			foreach (Orb next in OrbsManager.Instance.Board)
			{
				if (next != null && !chain.Contains(next) && OrbsManager.Instance.DistanceBetweenOrbs(last, next) == 1)
				{
					List<Orb> longer = Extend(new List<Orb>(chain) { next }, color, length);
					if (longer != null)
					{
						return longer;
					}
				}
			}
			return null;
		}

		/// <summary>The finger drawn over the chain, as a player drags it.</summary>
		public static void Drag(GameHost host, List<Orb> chain)
		{
			Assert.True(host.RunCommand("drag " + string.Join(" ", chain.Select(o => "{CurrentRow=" + o.CurrentRow + ",CurrentColumn=" + o.CurrentColumn + "}"))));
		}

		public static string Board()
		{
			StringBuilder s = new StringBuilder();
			for (int r = 0; r < Constants.BoardHeight; r++)
			{
				for (int c = 0; c < Constants.BoardWidth; c++)
				{
					s.Append((int)OrbsManager.Instance.Board[r, c].Color);
				}
				s.Append('/');
			}
			return s.ToString();
		}

		public static string Exceptions()
		{
			return string.Join("\n", StandInEngine.LoggedExceptions);
		}
	}
}
