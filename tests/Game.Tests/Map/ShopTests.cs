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
	/// <summary>The shop on the map: gems for real money (behind the billing stand-in), and energy, boosts, scouting
	/// passes and bundles for gems.</summary>
	public class ShopTests
	{
		[Fact]
		public void GemsComeOnlyFromAPaidPurchase()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				// The test's own store key, given to billing after the game's own init, as the brief allows.
				using RSA rsa = RSA.Create(2048);
				GoogleIAB.init(Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo()));
				host.RunSeconds(0.5f);
				Assert.True(host.RunCommand("click ShopBuilding/BuildingButton"));
				host.RunSeconds(1f);
				MoneyPackageController pack = UnityEngine.Object.FindObjectsOfType<MoneyPackageController>().Single(p => p.ID == 1);
				int gems = ParametersManager.Instance.HardCurrency;

				// Unpaid: the store answers failed, nothing is added.
				MapPlayer.Click(host, pack, "BuyButton");
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
				Assert.Equal(0, ParametersManager.Instance.TotalIAPs);
				Assert.Equal(Localization.instance.Get("ID_LABEL_PURCHASE_FAILED"), PopupsManager.Instance.PurchasedMessageTitle.text);

				// Paid, with the store's signature over the purchase data: the pack's gems are added and the IAP counted.
				string json = "{\"orderId\":\"GPA.1\",\"productId\":\"" + pack.IAPID + "\",\"purchaseTime\":1,\"purchaseState\":0,\"purchaseToken\":\"token-1\"}";
				GoogleIAB.StandInPayNextPurchase(json, Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)));
				MapPlayer.Click(host, pack, "BuyButton");
				Assert.Equal(gems + pack.Amount, ParametersManager.Instance.HardCurrency);
				Assert.Equal(1, ParametersManager.Instance.TotalIAPs);
				Assert.Empty(GoogleIAB.StandInOwned);   // consumed, so it can be bought again
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void EnergyBoostsPassesAndBundlesArePaidInGems()
		{
			string save = TestGame.NewSaveFolder();
			// Level 2: the first boost is open.
			using (GameHost host = MapPlayer.OnMap(save, 2, 1))
			{
				ParametersManager.Instance.AddHardCurrency(500, CurrencyOperationType.earned);
				EnergyManager.Instance.SetEnergy(3);
				Assert.True(host.RunCommand("click EnergyButton"));
				host.RunSeconds(1f);
				int gems = ParametersManager.Instance.HardCurrency;

				// Energy: the refill fills the tank; the upgrade raises the maximum and fills it.
				EnergyShopItemController[] rows = ShopEnergyManager.Instance.energyItems;
				MapPlayer.Click(host, rows.Single(r => r.ID == 0 && r.gameObject.activeSelf), "BuyButton");
				Assert.Equal(20, EnergyManager.Instance.Energy);
				MapPlayer.Click(host, rows.Single(r => r.ID == 1 && r.gameObject.activeSelf), "BuyButton");
				Assert.Equal(45, EnergyManager.Instance.MaximumEnergy);
				Assert.Equal(45, EnergyManager.Instance.Energy);
				gems -= 9 + 50;
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);

				// A boost: one more of it for its price.
				PowerupShopItemController boost = UnityEngine.Object.FindObjectsOfType<PowerupShopItemController>().First(b => !b.isLocked);
				PowerUp powerUp = PowerupsManager.Instance.GetPowerUp(boost.powerUpType);
				int had = powerUp.quantity;
				MapPlayer.Click(host, boost, "BuyButton");
				Assert.Equal(had + 1, powerUp.quantity);
				gems -= boost.Price;
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);

				// A bronze pass costs coins; without them the game offers the rest in gems.
				Assert.Equal(0, ParametersManager.Instance.SoftCurrency);
				MapPlayer.Click(host, ShopScoutingPassManager.Instance.scoutingPass[0], "BuyButton");
				Assert.Equal(0, ParametersManager.Instance.ScoutingBronzeCurrency);
				Assert.True(PopupsManager.Instance.NoEnoughCoinsPopup.gameObject.activeSelf);
				Assert.True(host.RunCommand("click BuyForGemsButton"));
				Assert.Equal(1, ParametersManager.Instance.ScoutingBronzeCurrency);
				gems -= 1000 / 200;
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);

				// The starter pack, for gems, once: its boosts, pass, ticket and energy; its button then stays off.
				BundleShopItemController starter = UnityEngine.Object.FindObjectsOfType<BundleShopItemController>().Single(b => b.iAPID == "com.lanritix.puzzlesoccer.starter_pack");
				int silver = ParametersManager.Instance.ScoutingSilverCurrency;
				int shuffles = PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).quantity;
				MapPlayer.Click(host, starter, "BuyButton");
				gems -= 20;
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
				Assert.Equal(silver + 1, ParametersManager.Instance.ScoutingSilverCurrency);
				Assert.Equal(shuffles + 2, PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).quantity);
				Assert.True(ParametersManager.Instance.WasStarterPackBought);
				Assert.False(starter.BuyButton.SimulateClick());
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}
	}
}
