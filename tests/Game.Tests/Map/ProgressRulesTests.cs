using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Map
{
	/// <summary>The rules XP levels, energy and PvP tickets rest on, where they went wrong.</summary>
	public class ProgressRulesTests
	{
		[Fact]
		public void TheLevelIsReadFromXpUpToTheTopLevel()
		{
			string save = TestGame.NewSaveFolder();
			int top, belowTop;
			using (TestGame.BootOnMap(save))
			{
				top = XpLevelManager.Instance.GetXpRequiredForLevel(Constants.MaxLevel);
				belowTop = XpLevelManager.Instance.GetXpRequiredForLevel(Constants.MaxLevel - 1);
				SaveLoadManager.Instance.SetInt("XpKey", belowTop + 1);
			}
			using (MapPlayer.Restart(save))
			{
				Assert.Equal(Constants.MaxLevel - 1, XpLevelManager.Instance.Level);
				SaveLoadManager.Instance.SetInt("XpKey", top);
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				Assert.Equal(Constants.MaxLevel, XpLevelManager.Instance.Level);
				Assert.Equal(0, XpLevelManager.Instance.GetXpRequiredForNextLevel());
				// More XP at the top: no level-up.
				XpLevelManager.Instance.AddXpWithSave(1000);
				host.RunSeconds(1f);
				Assert.False(PopupsManager.Instance.IsLevelUpPopupActive);
				Assert.Equal(Constants.MaxLevel, XpLevelManager.Instance.Level);
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void EnergySpentFromAFullTankIsNotGivenBackAtOnceCatchUpStopsAtTheMaximumAndTooLittleStopsTheKickOff()
		{
			string save = TestGame.NewSaveFolder();
			float interval;
			using (GameHost host = MapPlayer.OnMap(save, 1, 1))
			{
				// A full tank that never refilled: the countdown starts at a whole interval after the spend.
				interval = ParametersManager.Instance.MaxTimeToRefillEnergy;
				Assert.True(host.RunCommand("click Stadium1/DotSprite"));
				Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 5f));
				int price = SharedManager.Instance.CurrentMapData.EnergyCost;
				Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 10f));
				Assert.Equal(20 - price, EnergyManager.Instance.Energy);
				// Away for a hundred intervals: filled to the maximum, no further.
				SaveLoadManager.Instance.SetString("EnergyDate", DateTime.Now.AddSeconds(-100 * interval).ToString());
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				Assert.Equal(20, EnergyManager.Instance.Energy);
				Assert.Equal(interval, EnergyManager.Instance.GetTimeToNextEnergy());

				// Less than the match costs: the not-enough popup, nothing spent, the stadium marked as an energy roadblock.
				EnergyManager.Instance.SetEnergy(1);
				Assert.True(host.RunCommand("click Stadium1/DotSprite"));
				Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 5f));
				Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
				host.RunSeconds(2f);
				Assert.Equal("MapScene", Application.loadedLevelName);
				Assert.Equal(1, EnergyManager.Instance.Energy);
				Assert.True(PopupsManager.Instance.NoEnoughEnergyPopup.gameObject.activeSelf);
				Assert.Equal((int)RoadblockType.Energy, SaveLoadManager.Instance.GetInt("Save_RoadblockType", 0));
				Assert.Equal(1, SaveLoadManager.Instance.GetInt("Save_RoadblockStadiumID", -1));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void EnergySpentAfterLongAtFullIsNotRefilledOnTheNextStart()
		{
			string save = TestGame.NewSaveFolder();
			int price;
			using (GameHost host = MapPlayer.OnMap(save, 1, 1))
			{
				// Full for a hundred refill intervals since the last refill, then a match is paid for.
				SaveLoadManager.Instance.SetString("EnergyDate", DateTime.Now.AddSeconds(-100 * ParametersManager.Instance.MaxTimeToRefillEnergy).ToString());
				Assert.True(host.RunCommand("click Stadium1/DotSprite"));
				Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 5f));
				price = SharedManager.Instance.CurrentMapData.EnergyCost;
				Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 10f));
			}
			using (MapPlayer.Restart(save))
			{
				Assert.Equal(20 - price, EnergyManager.Instance.Energy);
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TicketsAreKeptAsSavedAcrossAStart()
		{
			string save = TestGame.NewSaveFolder();
			using (TestGame.BootOnMap(save))
			{
				// A new player's tickets: the full default.
				Assert.Equal(ParametersManager.Instance.DefaultMaxPVPEnergy, PvpEnergyManager.Instance.PVPEnergy);
				PvpEnergyManager.Instance.SetPVPEnergy(0);
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				// None spent are none on the next start, until the first refill interval has passed.
				Assert.Equal(0, PvpEnergyManager.Instance.PVPEnergy);
				Assert.Equal(0, SaveLoadManager.Instance.GetInt("PVPEnergy", -1));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TicketsSpentFromAFullStockAreNotGivenBackAtOnce()
		{
			string save = TestGame.NewSaveFolder();
			using (TestGame.BootOnMap(save))
			{
				// Full since three refill intervals ago, then a ticket is spent.
				SaveLoadManager.Instance.SetString("PVPEnergyDate", DateTime.Now.AddSeconds(-3 * ParametersManager.Instance.MaxTimeToRefillPVPEnergy).ToString());
				PvpEnergyManager.Instance.PVPEnergyUseConfirmationPopup(1, null);
			}
			using (MapPlayer.Restart(save))
			{
				Assert.Equal(PvpEnergyManager.Instance.MaxPVPEnergy - 1, PvpEnergyManager.Instance.PVPEnergy);
			}
			Directory.Delete(save, true);
		}
	}
}
