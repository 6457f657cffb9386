/*
 * Drives a booted game through its ad flows and checks gems, counters and the lists of ads shown
 * by both providers. Each test starts from a new save folder, acts through menu clicks or the
 * managers directly, and moves the host's clock with RunSeconds, RunUntil or Step. Rewarded videos
 * are checked up to their watch limit; interstitials are checked against the match count and the
 * days after a purchase. Each test ends by asserting that no exception other than
 * ServerUnreachableException was logged.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>The rewarded video pays its gems within its limits; interstitials by the match-count rules.</summary>
	public class AdsTests
	{
		[Fact]
		public void TheRewardedVideoPaysItsGemsUpToTheLimit()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				int gems = ParametersManager.Instance.HardCurrency;
				int reward = ParametersManager.Instance.FreeGemsWatchAdGemReward;
				// Clicking HardCurrencyButton and waiting a second brings up the WatchAdsButton
				// the loop clicks.
				Menus.MenuInput.Click(host, "HardCurrencyButton");
				host.RunSeconds(1f);
				// Each pass watches one video, claims it and checks the running totals. After the
				// n-th claim, gems are gems + n × reward and the watch counter is n.
				for (int watched = 1; watched <= ParametersManager.Instance.MaxAdsWatchedIn4Hours; watched++)
				{
					Menus.MenuInput.Click(host, "WatchAdsButton");
					Assert.True(host.RunUntil(() => PopupsManager.Instance.FreeGemsRewardPopup.gameObject.activeSelf, 2f), "no reward popup " + watched);
					Menus.MenuInput.Click(host, "FreeGemsRewardPopup/ClaimButton");
					host.RunSeconds(3f);
					Assert.False(PopupsManager.Instance.FreeGemsRewardPopup.gameObject.activeSelf);
					Assert.Equal(gems + watched * reward, ParametersManager.Instance.HardCurrency);
					Assert.Equal(watched, ParametersManager.Instance.AdsWatchedLast4Hours);
				}
				// After the last allowed video, the next reward date lies TimeToWatchAnotherAd
				// seconds ahead. The 60-second lower margin allows for the real time that has
				// passed since it was set.
				Assert.InRange((ParametersManager.Instance.WatchAdNextRewardDate - DateTime.Now).TotalSeconds, ParametersManager.Instance.TimeToWatchAnotherAd - 60, ParametersManager.Instance.TimeToWatchAnotherAd);
				// The total of ads shown by both providers, kept so the over-limit click can be
				// shown to add none.
				int shown = ChartboostSDK.Chartboost.StandInShown.Count + FlurryAndroid.StandInShownAds.Count;

				// Over the limit: no ad, no gems, the player is told.
				Menus.MenuInput.Click(host, "WatchAdsButton");
				host.RunSeconds(3f);
				Assert.Equal(shown, ChartboostSDK.Chartboost.StandInShown.Count + FlurryAndroid.StandInShownAds.Count);
				Assert.False(PopupsManager.Instance.FreeGemsRewardPopup.gameObject.activeSelf);
				Assert.True(PopupsManager.Instance.PurchaseStatusPopup.gameObject.activeSelf);
				Assert.Equal(Localization.instance.Get("ID_AD_ALREADY_WATCHED"), PopupsManager.Instance.PurchasedMessageLabel.text);
				Assert.Equal(gems + ParametersManager.Instance.MaxAdsWatchedIn4Hours * reward, ParametersManager.Instance.HardCurrency);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			// The folder is deleted after the using block, so the host has already been disposed.
			Directory.Delete(save, true);
		}

		/// <summary>
		/// Counts interstitials in both providers' lists, one matched by prefix and the other by
		/// exact name, so a test can compare the count before and after.
		/// </summary>
		static int Interstitials()
		{
			return ChartboostSDK.Chartboost.StandInShown.Count(a => a.StartsWith("interstitial:")) + FlurryAndroid.StandInShownAds.Count(a => a == "Puzzle_Soccer_Interstitial_Android");
		}

		[Fact]
		public void TheThirdMatchShowsAnInterstitial()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = Map.MapPlayer.OnMap(save, 1, 1))
			{
				// With two matches already counted, the match about to be played is the third, the
				// first one that shows an interstitial.
				ParametersManager.Instance.MatchesPlayed = 2;   // matches played earlier
				// The loop after kick-off plays at most ten turns and stops as soon as the second
				// half begins. The cap keeps a stalled match from looping forever.
				Match.MatchPlay.KickOff(host);
				// The interstitial comes at half time, after the first half's turns.
				for (int turn = 0; turn < 10 && GameManager.Instance.CurrentHalf == 1; turn++)
				{
					Match.MatchPlay.Drag(host, Match.MatchPlay.Chain(3));
					Match.MatchPlay.Turned(host);
				}
				Assert.Equal(2, GameManager.Instance.CurrentHalf);
				Assert.True(host.RunUntil(() => Interstitials() == 1, 5f), "no interstitial at half time: " + Match.MatchPlay.Errors());
				Assert.Equal(3, ParametersManager.Instance.MatchesPlayed);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void InterstitialsFollowTheMatchCountAndSpareRecentBuyersWhileRewardedVideosSkipBothRules()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				// Sets the match count, asks for an interstitial, steps three frames and reports
				// whether a new interstitial was recorded. Each call compares against its own
				// starting count.
				Func<int, bool> shownAfter = matches =>
				{
					ParametersManager.Instance.MatchesPlayed = matches;
					int before = Interstitials();
					AdsManager.Instance.ConsiderShowingInterstitial();
					host.Step(3);
					return Interstitials() > before;
				};
				// Initial match 3, then every 2.
				Assert.False(shownAfter(2));
				Assert.True(shownAfter(3));
				Assert.False(shownAfter(4));
				Assert.True(shownAfter(5));
				// Within the mercy days after a purchase: none; after them: again.
				ParametersManager.Instance.LastIAPDate = DateTime.Now.AddDays(-ParametersManager.Instance.DisplayAdPaymentMercyDays + 1);
				// A purchase made DisplayAdPaymentMercyDays minus one days ago is still inside the
				// window, so match 7, which is otherwise due, shows nothing. One day past the
				// window, it shows again.
				Assert.False(shownAfter(7));
				ParametersManager.Instance.LastIAPDate = DateTime.Now.AddDays(-ParametersManager.Instance.DisplayAdPaymentMercyDays - 1);
				Assert.True(shownAfter(7));

				// A rewarded video right after a purchase and off the match count still pays.
				ParametersManager.Instance.LastIAPDate = DateTime.Now;
				ParametersManager.Instance.MatchesPlayed = 4;
				int gems = ParametersManager.Instance.HardCurrency;
				// Passing true asks for the rewarded video. It is expected to pay even with a
				// purchase just made and a count of 4, which would not show an interstitial.
				AdsManager.Instance.ConsiderShowingInterstitial(true);
				Assert.True(host.RunUntil(() => PopupsManager.Instance.FreeGemsRewardPopup.gameObject.activeSelf, 2f));
				Menus.MenuInput.Click(host, "FreeGemsRewardPopup/ClaimButton");
				host.RunSeconds(3f);
				Assert.Equal(gems + ParametersManager.Instance.FreeGemsWatchAdGemReward, ParametersManager.Instance.HardCurrency);

				// The limit's window over: the count starts again and the video pays.
				ParametersManager.Instance.AdsWatchedLast4Hours = ParametersManager.Instance.MaxAdsWatchedIn4Hours;
				// The limit is reached, but its date is a second in the past. WatchAds therefore
				// restarts the count, which reads 1 after this video instead of going over the
				// maximum.
				ParametersManager.Instance.WatchAdNextRewardDate = DateTime.Now.AddSeconds(-1);
				ShopMoneyManager.Instance.WatchAds();
				Assert.True(host.RunUntil(() => PopupsManager.Instance.FreeGemsRewardPopup.gameObject.activeSelf, 2f));
				Assert.Equal(1, ParametersManager.Instance.AdsWatchedLast4Hours);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}
	}
}
