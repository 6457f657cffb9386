using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Map
{
	/// <summary>The map's players: one who played on after the tutorial (a level and the stadiums up to one open),
	/// and starting the game again on a save.</summary>
	static class MapPlayer
	{
		/// <summary>The game started again on this save, waiting on the map.</summary>
		public static GameHost Restart(string save)
		{
			GameHost host = GameHost.Boot(save, null, output: TextWriter.Null);
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && SharedManager.Instance.IsGameReadyToLaunch, 30f), string.Join("\n", StandInEngine.LoggedExceptions));
			host.RunSeconds(2f);
			return host;
		}

		/// <summary>A player at this level with the stadiums up to this one open, started again on the map.</summary>
		public static GameHost OnMap(string save, int level, int unlockedStadium)
		{
			using (TestGame.BootOnMap(save))
			{
				SaveLoadManager.Instance.SetInt("XpKey", XpLevelManager.Instance.GetXpRequiredForLevel(level));
				ParametersManager.Instance.CurrentlyUnlockedMapIndex = unlockedStadium;
			}
			return Restart(save);
		}

		public static void Click(GameHost host, Component item, string button)
		{
			Assert.True(item.transform.Find(button).GetComponent<tk2dUIItem>().SimulateClick(), button + " takes no touch");
			host.RunSeconds(1f);
		}
	}
}
