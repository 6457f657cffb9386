/*
 * Drives the new players building through clicks on a booted map to check two rules. The first
 * test empties the coins so that a bronze pass has to be bought with gems. It then fills the squad
 * so that using the pass again opens the expand-club popup, which is closed without buying. The
 * second test enables the academy and runs five days in a row. Each day it moves the next reward
 * date into the past, claims a player and checks him against that day's star table and potential.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The new players building's rules: passes bought without coins, a full squad turned down, the academy's days.</summary>
	public class NewPlayersRulesTests
	{
		/// <summary>
		/// Number of players in the global inventory, used to see whether a claim or a pass added
		/// one.
		/// </summary>
		static int Squad => FormationManager.Instance.GlobalInventory.Count;

		[Fact]
		public void APassWithoutCoinsIsPaidInGemsAndAFullSquadTurnedDownKeepsThePass()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				// Spending the whole balance leaves zero coins, so the pass has to be paid in
				// gems.
				ParametersManager.Instance.DecreaseSoftCurrency(ParametersManager.Instance.SoftCurrency);
				ParametersManager.Instance.AddHardCurrency(100, CurrencyOperationType.earned);
				int gems = ParametersManager.Instance.HardCurrency;
				MenuInput.Click(host, "NewPlayersBuilding/BuildingButton");
				host.RunSeconds(1f);
				MenuInput.Click(host, "BronzePass/ActionButton");
				host.RunSeconds(1f);
				MenuInput.Click(host, "BuyForGemsButton");
				Assert.Equal(1, ParametersManager.Instance.ScoutingBronzeCurrency);
				int price = ParametersManager.Instance.ScoutingPassPrices[0];
				// The gem cost is the coin price divided by the conversion ratio and rounded up;
				// for example, a price of 250 at a ratio of 100 costs 3 gems.
				Assert.Equal(gems - (int)Math.Ceiling((float)price / ParametersManager.Instance.GemCoinConversionRatio), ParametersManager.Instance.HardCurrency);

				// A capacity equal to the current count makes the squad full, so the next pass
				// opens the expand popup instead of drawing a player.
				ParametersManager.Instance.SquadCapacity = Squad;
				int squad = Squad;
				MenuInput.Click(host, "BronzePass/ActionButton");
				host.RunSeconds(1f);
				Assert.True(PopupsManager.Instance.IsExpandYourClubPopupActive);
				MenuInput.Click(host, "ExpandYourClubPopup/CloseButton");
				host.RunSeconds(1f);
				Assert.False(PopupsManager.Instance.IsExpandYourClubPopupActive);
				Assert.Equal(squad, Squad);
				// Closing the popup without buying leaves the pass unspent.
				Assert.Equal(1, ParametersManager.Instance.ScoutingBronzeCurrency);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}

		[Fact]
		public void TheAcademyGivesOnePlayerADayOfThatDaysStarsAndStartsAgainAfterFiveDays()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				// Plenty of room, so that a full squad does not stop any of the five claims.
				ParametersManager.Instance.SquadCapacity = 100;
				MenuInput.Click(host, "NewPlayersBuilding/BuildingButton");
				host.RunSeconds(1f);
				ParametersManager.Instance.YouthAcademyActivated = true;
				Assert.True(host.RunCommand("send NewPlayersController TabClick 1"));
				for (int day = 0; day < 5; day++)
				{
					// A day later (the stored date of the next player set back): the claim button is back.
					ParametersManager.Instance.YouthAcademyNextRewardDate = DateTime.Now - TimeSpan.FromSeconds(1);
					host.RunSeconds(0.5f);
					int squad = Squad;
					MenuInput.Click(host, "ButtonClaim");
					host.RunSeconds(1f);
					Assert.True(PopupsManager.Instance.IsPlayerRewardPopupActive);
					MenuInput.Click(host, "CollectButton");
					host.RunSeconds(1f);
					Assert.Equal(squad + 1, Squad);
					PlayerEntity player = FormationManager.Instance.GlobalInventory.Values.OrderBy(p => p.ID).Last();
					float[] stars = SettingsData.YAProbabilities[day];
					// The day's probability table is indexed by stars minus one; a nonzero entry
					// means that star count could be drawn on that day.
					Assert.True(stars[player.StartingStars - 1] > 0, "day " + day + ": " + player.StartingStars + " stars");
					Assert.Equal(player.StartingStars + SettingsData.YAPotentials[day], player.MaxEvolutionLevel);
					Assert.Equal(PlayerEntity.CreateJSONFromEntity(player), SaveLoadManager.Instance.GetString("YouthAcademyPlayerJsonDay" + day, ""));
					// The academy day wraps after the fifth claim: on day 4, (4 + 1) % 5 gives 0.
					Assert.Equal((day + 1) % 5, ParametersManager.Instance.CurrentYouthAcademyDay);

					// Claimed: nothing more that day.
					Assert.False(NewPlayersController.Instance.ButtonClaim.activeSelf);
					// Calling the claim handler directly, past the hidden button, still adds no
					// player.
					NewPlayersController.Instance.ButtonYAClaimClick();
					Assert.Equal(squad + 1, Squad);
				}
				// Once the five days have run, the last claimed day reads -1 as the cycle starts
				// again.
				Assert.Equal(-1, ParametersManager.Instance.LastDayClaimedYouthAcademy);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}
	}
}
