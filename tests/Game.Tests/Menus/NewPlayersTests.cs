/*
 * Runs the new players building end to end on a booted map. A gold pass draws a player of three to
 * five stars. With the squad made full, the same pass opens the expand-club popup, and buying the
 * expansion raises the capacity and lets the drawn player join. The academy is then bought through
 * a signed in-app purchase and its first daily player is claimed. After that the claim button
 * hides and the academy day moves on to 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The new players building: scouting passes and the youth academy.</summary>
	public class NewPlayersTests
	{
		static int Squad => FormationManager.Instance.GlobalInventory.Count;

		[Fact]
		public void APassDrawsAPlayerOfItsRarityAFullSquadAsksToExpandAndTheAcademyGivesOnePlayerADay()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				using RSA rsa = RSA.Create(2048);
				// The billing layer gets the public half of a fresh RSA key, so that purchases
				// signed below with the private half verify.
				GoogleIAB.init(Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo()));
				ParametersManager.Instance.AddScoutingGoldCurrency(2);
				ParametersManager.Instance.AddHardCurrency(100, CurrencyOperationType.earned);
				MenuInput.Click(host, "NewPlayersBuilding/BuildingButton");
				host.RunSeconds(1f);
				Assert.True(NewPlayersController.Instance.IsVisible);

				// A gold pass: one player of three to five stars joins the squad.
				int before = Squad;
				MenuInput.Click(host, "GoldPass/ActionButton");
				host.RunSeconds(3f);
				Assert.Equal(before + 1, Squad);
				PlayerEntity drawn = FormationManager.Instance.GlobalInventory.Values.OrderBy(p => p.ID).Last();
				Assert.InRange(drawn.StartingStars, 3, 5);
				Assert.Equal(1, ParametersManager.Instance.ScoutingGoldCurrency);

				// A full squad: the pass asks to expand the club; bought, the player joins.
				ParametersManager.Instance.SquadCapacity = Squad;
				// Back to the passes before the gold pass is used a second time.
				MenuInput.Click(host, "ToScoutingButton");
				MenuInput.Click(host, "GoldPass/ActionButton");
				host.RunSeconds(1f);
				Assert.True(PopupsManager.Instance.IsExpandYourClubPopupActive);
				Assert.Equal(before + 1, Squad);
				int capacity = ParametersManager.Instance.SquadCapacity;
				MenuInput.Click(host, "BuyExpansionButton");
				host.RunSeconds(3f);
				// One expansion adds exactly one expansion's slots; the waiting gold draw then
				// completes and spends the last pass.
				Assert.Equal(capacity + ParametersManager.Instance.SlotsPerExpansion, ParametersManager.Instance.SquadCapacity);
				Assert.Equal(before + 2, Squad);
				Assert.Equal(0, ParametersManager.Instance.ScoutingGoldCurrency);

				// The academy, bought: one player now, the next only a day later.
				MenuInput.Click(host, "ToScoutingButton");
				// The academy's tab (its tab button passes the tab's index).
				Assert.True(host.RunCommand("send NewPlayersController TabClick 1"));
				string json = "{\"orderId\":\"GPA.2\",\"productId\":\"com.lanritix.puzzlesoccer.youth_academy\",\"purchaseTime\":1,\"purchaseState\":0,\"purchaseToken\":\"token-2\"}";
				// The next purchase is answered with this receipt and its SHA1 RSA PKCS#1
				// signature, made with the key the billing layer was given.
				GoogleIAB.StandInPayNextPurchase(json, Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)));
				MenuInput.Click(host, "SignDealButton");
				host.RunSeconds(1f);
				Assert.True(ParametersManager.Instance.YouthAcademyActivated);
				MenuInput.Click(host, "ButtonClaim");
				host.RunSeconds(1f);
				Assert.True(PopupsManager.Instance.IsPlayerRewardPopupActive);
				MenuInput.Click(host, "CollectButton");
				host.RunSeconds(1f);
				Assert.Equal(before + 3, Squad);
				// After the claim the button stays hidden until the next day.
				Assert.False(NewPlayersController.Instance.ButtonClaim.activeSelf);
				Assert.Equal(1, ParametersManager.Instance.CurrentYouthAcademyDay);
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
