using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>The QA panel, the debug keys and the developer tools as the stand-ins let them run.</summary>
	public class QATests
	{
		[Fact]
		public void TheQAPanelAddsCoinsGemsALevelAPlayerAndOpensTheMap()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = Map.MapPlayer.OnMap(save, 1, 1))
			{
				Assert.False(GameGlobals.IsDebugBuild);   // a normal start
				int coins = ParametersManager.Instance.SoftCurrency;
				int gems = ParametersManager.Instance.HardCurrency;
				int level = XpLevelManager.Instance.Level;
				int players = FormationManager.Instance.GlobalInventory.Count;
				Menus.MenuInput.Click(host, "BuyYACloseButton");   // the academy's offer at the start
				Menus.MenuInput.Click(host, "QAAndDebugManager/ShowButton");
				host.RunSeconds(1f);
				Assert.Equal(63.11111f, QAAndDebugManager.Instance.transform.localPosition.y, 3);
				Assert.Equal("s__UID: " + ParametersManager.Instance.UniqueUserID, QAAndDebugManager.Instance.UIDLabel.text);
				Menus.MenuInput.Click(host, "AddGoldButton");
				Menus.MenuInput.Click(host, "AddDiamondsButton");
				Menus.MenuInput.Click(host, "AddLevelButton");
				Assert.Equal(coins + 10000, ParametersManager.Instance.SoftCurrency);
				Assert.Equal(gems + 100, ParametersManager.Instance.HardCurrency);
				Assert.True(host.RunUntil(() => XpLevelManager.Instance.Level == level + 1, 2f));
				Menus.MenuInput.Click(host, "UnlockMapButton");
				host.RunSeconds(1f);
				Assert.Equal(MapMenuManager.Instance.MapStadiums.Capacity - 1, ParametersManager.Instance.CurrentlyUnlockedMapIndex);
				Menus.MenuInput.Click(host, "ReloadJSONsButton");
				host.RunSeconds(2f);
				Assert.False(PopupsManager.Instance.Overlay.GetComponent<BoxCollider>().enabled);

				// PlayersPreview: the next player of the table, its first evolution into the squad.
				Menus.MenuInput.Click(host, "NextButton");
				Assert.Equal(PlayersData.GetAllPlayers().Keys.ElementAt(1), UnityEngine.Object.FindObjectOfType<PlayersPreview>().PlayerID.text);
				Menus.MenuInput.Click(host, "AddPlayerEvo1ToInventoryButton");
				host.RunSeconds(1f);
				Assert.Equal(players + 1, FormationManager.Instance.GlobalInventory.Count);
				Assert.Equal(0f, QAAndDebugManager.Instance.transform.localPosition.y, 3);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TheDebugKeysAndTheQAMatchCheatsForceAWin()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = Map.MapPlayer.OnMap(save, 1, 1))
			{
				Menus.MenuInput.Click(host, "BuyYACloseButton");   // the academy's offer at the start
				// Map keys: K a random score for the next match, B the next stadium open.
				host.RunCommand("key K");
				Assert.InRange(ParametersManager.Instance.GetMatchScores(1), 10, 999);
				host.RunCommand("key B");
				Assert.Equal(2, ParametersManager.Instance.CurrentlyUnlockedMapIndex);
				Assert.Equal(1, ParametersManager.Instance.LastUnlockedStadiumIndex);
				host.RunSeconds(3f);

				Match.MatchPlay.KickOff(host);
				// Match keys: 2 five times as fast, 1 back.
				host.RunCommand("key Alpha2");
				Assert.Equal(5f, Time.timeScale);
				host.RunCommand("key Alpha1");
				Assert.Equal(1f, Time.timeScale);
				Menus.MenuInput.Click(host, "QAAndDebugManager/ShowButton");
				Menus.MenuInput.Click(host, "AddPlayerScoreButton");
				Assert.True(host.RunUntil(() => GameManager.Instance.CurrentPlayerScore == 1, 10f), Match.MatchPlay.Errors());
				Menus.MenuInput.Click(host, "MatchWinButton");
				// A forced win: every objective passed, the match over, back to the map (and its results).
				Assert.True(GameManager.Instance.IsMatchFinished);
				Assert.True(SharedManager.Instance.CurrentMapData.Objectives.All(o => o.isPassed));
				Assert.Equal(1, SharedManager.Instance.LastMatchPlayerScore);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene", 30f));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void DebugSceneLoadLoadsEachSceneOnItsHotkeyWithoutModifiers()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootFresh(save))
			{
				// The host's tool (in the persistent root), once the tutorial's match is up: F7 the developers' scene, F2 the
				// transit scene itself, F3 the map; shift+F7 is no hotkey.
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene" && !SceneChangeManager.IsWhileTransition, 20f));
				host.RunCommand("key LeftShift F7");
				Assert.False(SceneChangeManager.IsWhileTransition);
				foreach (string[] hotkey in new[] { new[] { "F7", "DeveloperScene" }, new[] { "F2", "EmptyScene" }, new[] { "F3", "MapScene" } })
				{
					host.RunCommand("key " + hotkey[0]);
					Assert.True(host.RunUntil(() => Application.loadedLevelName == hotkey[1] && !SceneChangeManager.IsWhileTransition, 20f), hotkey[1]);
				}
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}
	}
}
