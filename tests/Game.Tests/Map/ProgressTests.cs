/*
 * Each test boots a game host on a new save folder, drives it with clicks, commands and simulated
 * seconds, and asserts on the game's manager singletons. Several tests then dispose the host and
 * boot again on the same folder, so the second start sees only what the first one saved. Between
 * boots, the energy tests rewrite the saved refill date to fake time passing while closed, or a
 * clock set back. The PvP test starts a local server and boots a rival save first, so the player's
 * ladder has someone to play.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Map
{
	/// <summary>Disclaimer, XP and levels, energy and PvP tickets, from the program's start.</summary>
	public class ProgressTests
	{
		[Fact]
		public void TheDisclaimerIsAcceptedOnceAndNotShownOnTheNextStart()
		{
			string save = TestGame.NewSaveFolder();
			// The first host is disposed before the second boots on the same folder, so the second
			// start has only the saved acceptance to go on.
			TestGame.BootFresh(save).Dispose();   // shown, and accepted with its button
			using (GameHost host = GameHost.Boot(save, null, output: TextWriter.Null))
			{
				bool shown = false;
				// The flag is kept with |=, so a disclaimer that is visible on any polled frame
				// counts even if it is hidden again before the game is ready to launch.
				Assert.True(host.RunUntil(() => (shown |= PopupsManager.Instance.DisclaimerPopup.gameObject.activeSelf) || SharedManager.Instance.IsGameReadyToLaunch, 30f));
				Assert.False(shown);
				Assert.True(ParametersManager.Instance.WasDisclaimerAccepted);
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void XpFromAMatchRaisesTheLevelWithItsRewardsAfterThePopup()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				Assert.Equal(1, XpLevelManager.Instance.Level);
				// Energy is put below the maximum so that the refill the level-up gives can be
				// seen afterwards.
				EnergyManager.Instance.SetEnergy(2);
				int coins = ParametersManager.Instance.SoftCurrency, gems = ParametersManager.Instance.HardCurrency;

				// The academy offer shown on the map at each start, closed.
				Assert.True(host.RunCommand("click BuyYACloseButton"));
				host.RunSeconds(1f);
				// The results popup's XP, as its closing pays it (the match itself is the match tests' part).
				XpLevelManager.Instance.AddXpWithSave(XpLevelManager.Instance.GetNextLevelXp());
				Assert.True(host.RunUntil(() => PopupsManager.Instance.IsLevelUpPopupActive, 5f), "no level-up popup");
				Assert.Equal(2, XpLevelManager.Instance.Level);
				Assert.Equal(EnergyManager.Instance.MaximumEnergy, EnergyManager.Instance.Energy);
				Assert.Equal(coins, ParametersManager.Instance.SoftCurrency);   // paid on collect
				// Only the active reward labels are compared, in their order, so unused label
				// slots do not matter.
				Assert.Equal(new[] { "x250", "x1" }, PopupsManager.Instance.levelUpPopupController.RewardLabels.Where(l => l.gameObject.activeSelf).Select(l => l.text));

				Assert.True(host.RunCommand("click levelUpPopupController/CollectButton"));
				host.RunSeconds(1f);
				Assert.False(PopupsManager.Instance.IsLevelUpPopupActive);
				Assert.Equal(coins + 250, ParametersManager.Instance.SoftCurrency);
				Assert.Equal(gems + 1, ParametersManager.Instance.HardCurrency);
				// The XP is read back from the save store under its key, which shows that
				// AddXpWithSave wrote it and did not only hold it in memory.
				Assert.Equal(20, SaveLoadManager.Instance.GetInt("XpKey", 0));
				// No server runs in this test, so unreachable-server exceptions are expected and
				// filtered out.
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			// Restarting on the same save: the level is kept, and the popup, already collected, is
			// not shown again.
			using (GameHost host = MapPlayer.Restart(save))
			{
				Assert.Equal(2, XpLevelManager.Instance.Level);
				Assert.False(PopupsManager.Instance.IsLevelUpPopupActive);
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void AMatchSpendsEnergyWhichRefillsOverTimeAlsoWhileClosedAndABackwardClockEmptiesIt()
		{
			string save = TestGame.NewSaveFolder();
			float interval;
			int left;
			using (GameHost host = MapPlayer.OnMap(save, 1, 1))
			{
				// The interval is read while a host is running, because the later restarts need it
				// to shift the saved dates.
				interval = ParametersManager.Instance.MaxTimeToRefillEnergy;
				Assert.Equal(20, EnergyManager.Instance.Energy);
				EnergyManager.Instance.SetEnergy(10);   // matches played earlier
				Assert.True(host.RunCommand("click Stadium1/DotSprite"));
				Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 5f), "no match intro: " + string.Join("\n", StandInEngine.LoggedExceptions));
				int price = SharedManager.Instance.CurrentMapData.EnergyCost;
				Assert.True(price > 0);
				Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 10f), "no match");
				// For example, with a match cost of 3, left is 10 − 3 = 7.
				left = 10 - price;
				Assert.Equal(left, EnergyManager.Instance.Energy);

				// One point per interval while playing.
				host.RunSeconds(interval + 1f);
				Assert.Equal(left + 1, EnergyManager.Instance.Energy);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
				// The game closed for three intervals: the clock moved on since the last refill.
				SaveLoadManager.Instance.SetString("EnergyDate", DateTime.Parse(SaveLoadManager.Instance.GetString("EnergyDate", "")).AddSeconds(-3 * interval).ToString());
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				Assert.Equal(left + 4, EnergyManager.Instance.Energy);
				// The clock set back behind the last refill.
				SaveLoadManager.Instance.SetString("EnergyDate", DateTime.Now.AddSeconds(2 * interval).ToString());
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				Assert.Equal(0, EnergyManager.Instance.Energy);
			}
			Directory.Delete(save, true);
		}
	

		[Fact]
		public void AKickOffWithUnmetRequirementsShowsThemAndKeepsTheStadiumAsARoadblock()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MapPlayer.OnMap(save, 1, 24))
			{
				// Stadium 24 asks for level 10 and a squad stamina above 500: the starter squad at level 1 meets neither.
				Assert.True(host.RunCommand("click Stadium24/DotSprite"));
				Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 5f), "no match intro");
				// The unmet requirements are worked out with the game's own check and text, so the
				// popup's labels can be compared with them in the same order.
				string[] unmet = SharedManager.Instance.CurrentMapData.Requirements.Where(r => !GameGlobals.MapRequirementReached(r)).Select(GameGlobals.MapRequirementToString).ToArray();
				Assert.Equal(2, unmet.Length);
				Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
				host.RunSeconds(1f);
				// The scene is still the map, so the kick-off did not start the match.
				Assert.Equal("MapScene", Application.loadedLevelName);
				Assert.True(PopupsManager.Instance.MatchRequirementsPopup.gameObject.activeSelf);
				Assert.Equal(unmet, PopupsManager.Instance.MatchRequirementsPopupController.RequirementLabels.Select(l => l.text));
				// The stadium kept as a requirements roadblock.
				Assert.Equal((int)RoadblockType.Requirements, SaveLoadManager.Instance.GetInt("Save_RoadblockType", 0));
				Assert.Equal(24, SaveLoadManager.Instance.GetInt("Save_RoadblockStadiumID", -1));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void APvpMatchSpendsATicketWhichRefillsWhileClosedAndABackwardClockEmptiesThem()
		{
			string rival = TestGame.NewSaveFolder(), save = TestGame.NewSaveFolder();
			float interval;
			int left;
			// The server serves files from the Resources folder beside the test binaries, and it
			// stays up through both boots that play PvP.
			using (BelviniaServer.Server server = new BelviniaServer.Server(Path.Combine(AppContext.BaseDirectory, "Resources")))
			{
				server.AddLeaderboard("LB_GLOBAL");
				server.Start();
				// Another player who opened the PvP building once: on the ladder, with a formation to play against.
				using (GameHost host = TestGame.BootOnMap(rival, -1, server.BaseUrl))
				{
					Assert.True(host.RunCommand("click PvpBuilding/BuildingButton"));
					host.RunSeconds(5f);
				}
				using (GameHost host = TestGame.BootOnMap(save, -1, server.BaseUrl))
				{
					interval = ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
					int tickets = PvpEnergyManager.Instance.PVPEnergy;
					Assert.True(tickets > 0);
					Assert.True(host.RunCommand("click PvpBuilding/BuildingButton"));
					// This waits for any ladder row with a visible play button, and the first such
					// row is then clicked.
					Assert.True(host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PvpPlayerContentController>().Any(r => r.PlayButton.activeInHierarchy), 10f), "no rival on the ladder");
					Assert.True(UnityEngine.Object.FindObjectsOfType<PvpPlayerContentController>().First(r => r.PlayButton.activeInHierarchy).PlayButton.GetComponent<tk2dUIItem>().SimulateClick());
					Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 10f), "no match intro");
					Assert.True(SharedManager.Instance.IsCurrentGamePVP);
					int price = SharedManager.Instance.CurrentMapData.EnergyCost;
					Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
					Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 10f), "no match");
					left = tickets - price;
					Assert.Equal(left, PvpEnergyManager.Instance.PVPEnergy);
					Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
					// The game closed for one refill interval (8 hours) and a bit.
					SaveLoadManager.Instance.SetString("PVPEnergyDate", DateTime.Now.AddSeconds(-interval - 60).ToString());
				}
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				Assert.Equal(left + 1, PvpEnergyManager.Instance.PVPEnergy);
				// The clock set back behind the last refill.
				SaveLoadManager.Instance.SetString("PVPEnergyDate", DateTime.Now.AddSeconds(2 * interval).ToString());
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				Assert.Equal(0, PvpEnergyManager.Instance.PVPEnergy);
			}
			// Both the rival's and the player's save folders are removed.
			Directory.Delete(rival, true);
			Directory.Delete(save, true);
		}
	}
}
