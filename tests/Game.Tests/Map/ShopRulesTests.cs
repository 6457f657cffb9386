/*
 * Drives the shop through the game host on a new save. One test pays for a gem pack with a Google
 * Play receipt that was not signed by the store key. The other restarts after marking the starter
 * pack bought, then tries an energy upgrade with too few gems, a boost that is still locked and
 * the sold-out starter pack. Each test checks that the gems, counts or stock stay as they were
 * before the click and that the matching popup shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Map
{
	/// <summary>The shop's refusals: a purchase signed by someone else, too few gems, a locked boost, a starter pack
	/// bought before the last start.</summary>
	public class ShopRulesTests
	{
		[Fact]
		public void APurchaseNotSignedWithTheStoreKeyGivesNoGems()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				using RSA store = RSA.Create(2048), other = RSA.Create(2048);
				GoogleIAB.init(Convert.ToBase64String(store.ExportSubjectPublicKeyInfo()));
				host.RunSeconds(0.5f);
				Assert.True(host.RunCommand("click HardCurrencyButton"));
				host.RunSeconds(1f);
				MoneyPackageController pack = UnityEngine.Object.FindObjectsOfType<MoneyPackageController>().Single(p => p.ID == 0);
				int gems = ParametersManager.Instance.HardCurrency;
				// A receipt for the pack with ID 0, naming its product id.
				string json = "{\"orderId\":\"GPA.2\",\"productId\":\"" + pack.IAPID + "\",\"purchaseTime\":1,\"purchaseState\":0,\"purchaseToken\":\"token-2\"}";
				// A SHA-1 PKCS#1 v1.5 signature over the receipt's UTF-8 bytes, made with the
				// wrong key, so it fails verification against the store key.
				GoogleIAB.StandInPayNextPurchase(json, Convert.ToBase64String(other.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)));
				MapPlayer.Click(host, pack, "BuyButton");
				// Nothing is credited, no purchase is counted, and the purchase status popup
				// shows.
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
				Assert.Equal(0, ParametersManager.Instance.TotalIAPs);
				Assert.True(PopupsManager.Instance.PurchaseStatusPopup.gameObject.activeSelf);
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TooFewGemsALockedBoostAndAStarterPackBoughtBeforeBuyNothing()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				// Set in the first session; the flag must survive the restart that follows.
				ParametersManager.Instance.WasStarterPackBought = true;
			}
			using (GameHost host = MapPlayer.Restart(save))
			{
				EnergyManager.Instance.SetEnergy(3);
				Assert.True(host.RunCommand("click EnergyButton"));
				host.RunSeconds(1f);
				int gems = ParametersManager.Instance.HardCurrency;

				// The tank upgrade costs more gems than a new player has: the not-enough-gems popup, the item noted.
				MapPlayer.Click(host, ShopEnergyManager.Instance.energyItems.Single(r => r.ID == 1 && r.gameObject.activeSelf), "BuyButton");
				// The maximum and the current energy both stay as they were.
				Assert.Equal(20, EnergyManager.Instance.MaximumEnergy);
				Assert.Equal(3, EnergyManager.Instance.Energy);
				Assert.True(PopupsManager.Instance.NoEnoughMoneyPopup.gameObject.activeSelf);
				Assert.Equal("ENERGIZER", ParametersManager.Instance.LastNotEnoughHCItem);

				// At level 1 every boost is locked: the locked popup, none bought.
				PowerupShopItemController boost = UnityEngine.Object.FindObjectsOfType<PowerupShopItemController>().First();
				int had = PowerupsManager.Instance.GetPowerUp(boost.powerUpType).quantity;
				MapPlayer.Click(host, boost, "BuyButton");
				Assert.Equal(had, PowerupsManager.Instance.GetPowerUp(boost.powerUpType).quantity);
				Assert.True(PopupsManager.Instance.PowerUpLockedPopup.gameObject.activeSelf);

				// The starter pack bought before this start stays sold out.
				BundleShopItemController starter = UnityEngine.Object.FindObjectsOfType<BundleShopItemController>().Single(b => b.iAPID == "com.lanritix.puzzlesoccer.starter_pack");
				// SimulateClick returns false when the button takes no touch.
				Assert.False(starter.BuyButton.SimulateClick());
				// The three refusals together spent no gems.
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
			}
			Directory.Delete(save, true);
		}
	}
}
