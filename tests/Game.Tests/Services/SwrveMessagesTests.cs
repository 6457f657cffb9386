using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>Swrve's pushes and campaign buttons reach the game's handling of their actions.</summary>
	public class SwrveMessagesTests
	{
		[Fact]
		public void PushesAndACampaignButtonRunTheirActions()
		{
			string save = TestGame.NewSaveFolder();
			using (TestGame.BootFresh(save))
			{
				SaveLoadManager.Instance.SetInt("TutorialStepPrefix", TutorialManager.Instance.TutorialSteps.Count - 1);
			}
			using (GameHost host = GameHost.Boot(save, output: TextWriter.Null))
			{
				// Opened before the SDK has started: its action runs once it has.
				Assert.True(host.RunCommand("push {\"action\":\"event=promo.opened\"}"));
				Assert.DoesNotContain(SwrveSDK.StandInEvents, e => e.Name == "promo.opened");
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && SharedManager.Instance.IsGameReadyToLaunch, 30f));
				Assert.Contains(SwrveSDK.StandInEvents, e => e.Name == "promo.opened");
				host.RunSeconds(2f);

				// On the map: the shop on the boosts tab.
				Assert.True(host.RunCommand("push {\"action\":\"goto=ShopBuilding&tab=PowerupsShop\"}"));
				host.RunSeconds(1f);
				Assert.True(ShopManager.Instance.IsVisible);
				Assert.Equal("tab_on", ShopManager.Instance.tabsButtons[4].GetComponent<tk2dBaseSprite>().CurrentSprite.name);
				Assert.True(host.RunCommand("click ShopCloseButton"));
				host.RunSeconds(1f);

				// A campaign message whose button gifts coins: shown, tapped, hidden.
				int coins = ParametersManager.Instance.SoftCurrency;
				Assert.True(host.RunCommand("message gift_currency=" + CurrencyType.soft.GetAnalyticsName() + "&gift_currency100"));
				Assert.True(PopupsManager.Instance.SwrvePopup.gameObject.activeSelf);
				Assert.True(host.RunCommand("tap"));
				Assert.Equal(coins + 100, ParametersManager.Instance.SoftCurrency);
				host.RunSeconds(1f);
				Assert.False(PopupsManager.Instance.SwrvePopup.gameObject.activeSelf);
			}
			Directory.Delete(save, true);
		}
	}
}
