using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Boots the game through the host as a player reaches it: a fresh start, or a player on the map.</summary>
	static class TestGame
	{
		public static string NewSaveFolder()
		{
			return Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>A fresh start: the disclaimer accepted and the data loaded.</summary>
		public static GameHost BootFresh(string save, string serverUrl = null)
		{
			GameHost host = GameHost.Boot(save, serverUrl, output: TextWriter.Null);
			Assert.True(host.RunUntil(() => PopupsManager.Instance.DisclaimerPopup.gameObject.activeSelf, 10f), "no disclaimer");
			Assert.True(host.RunCommand("click AcceptButton"));
			Assert.True(host.RunUntil(() => SharedManager.Instance.IsGameReadyToLaunch, 30f), string.Join("\n", StandInEngine.LoggedExceptions));
			return host;
		}

		/// <summary>A player who has played the tutorial up to tutorialStep (the whole of it by default), started
		/// again and waiting on the map; unlockedMap: the last stadium won (CurrentlyUnlockedMapIndex), if given.</summary>
		public static GameHost BootOnMap(string save, int tutorialStep = -1, string serverUrl = null, int unlockedMap = -1)
		{
			using (GameHost first = BootFresh(save, serverUrl))
			{
				SaveLoadManager.Instance.SetInt("TutorialStepPrefix", tutorialStep >= 0 ? tutorialStep : TutorialManager.Instance.TutorialSteps.Count - 1);
				if (unlockedMap >= 0)
				{
					ParametersManager.Instance.CurrentlyUnlockedMapIndex = unlockedMap;
				}
			}
			GameHost host = GameHost.Boot(save, serverUrl, output: TextWriter.Null);
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && SharedManager.Instance.IsGameReadyToLaunch, 30f), "not on the map: " + string.Join("\n", StandInEngine.LoggedExceptions));
			host.RunSeconds(2f);
			return host;
		}
	}
}
