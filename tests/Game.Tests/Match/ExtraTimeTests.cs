using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
	/// <summary>The rules of extra time at the end of the second half (OrbsManager.TurnOnAvailability,
	/// GameManager.ConsiderExpandTimePopup, PopupsManager.ExpandTimeBuyBtnClicked).</summary>
	public class ExtraTimeTests
	{
		/// <summary>The second half's clock runs out (its first frame at zero starts the extra-time dots), the dots are
		/// spent while the player, not winning, holds the ball, and the board's turn comes back as after a duel.</summary>
		static void TimeRunsOut(GameHost host)
		{
			GameManager.Instance.CurrentHalf = 2;
			GameManager.Instance.SecondHalfStartAndGiveControlToOrbsManagerState();
			GameManager.Instance.MatchTimer.timeLeft = 0;
			host.Step(1);
			Assert.True(GameManager.Instance.MatchTimer.IsWhileExtraTime());
			GameManager.Instance.MatchTimer.ExtraTimeChances = 0;
			Assert.True(GameManager.Instance.IsPlayerInPossessionOfBall);
			OrbsManager.Instance.TurnOffAvailability();
			OrbsManager.Instance.TurnOnAvailability(false);
			host.RunSeconds(1f);
		}

		static void SetLevel(int level)
		{
			typeof(XpLevelManager).GetField("level", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(XpLevelManager.Instance, level);
		}

		[Fact]
		public void ExtraTimeIsOfferedWhenOwnedOrUnlockedUsedOrBoughtWithGemsAndWithNoGemsGivingUpEndsTheMatch()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				PopupController offer = PopupsManager.Instance.ExpandTimePopup;
				PowerUp extraTime = PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime);
				Assert.Equal(0, extraTime.quantity);

				// One owned: offered below its unlock level; buying uses it and adds the dots, no gems spent.
				Assert.True(XpLevelManager.Instance.Level < extraTime.unlockLevel);
				extraTime.Buy(1);
				int gems = ParametersManager.Instance.HardCurrency;
				TimeRunsOut(host);
				Assert.True(offer.gameObject.activeSelf);
				Assert.True(host.RunCommand("click ExpandTimeBuyButton"));
				Assert.True(MatchPlay.Turned(host), "q=" + extraTime.quantity + " popup=" + offer.gameObject.activeSelf + " " + MatchPlay.Errors());
				Assert.Equal(0, extraTime.quantity);
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
				Assert.Equal(PowerupsManager.Instance.ExtraTimeMoves, GameManager.Instance.MatchTimer.ExtraTimeChances);

				// At its unlock level, none owned: offered, and bought with gems.
				SetLevel(extraTime.unlockLevel);
				ParametersManager.Instance.DecreaseHardCurrency(ParametersManager.Instance.HardCurrency);
				ParametersManager.Instance.AddHardCurrency(extraTime.price, CurrencyOperationType.earned);
				TimeRunsOut(host);
				Assert.True(offer.gameObject.activeSelf);
				Assert.True(host.RunCommand("click ExpandTimeBuyButton"));
				Assert.True(MatchPlay.Turned(host), MatchPlay.Errors());
				Assert.Equal(0, ParametersManager.Instance.HardCurrency);
				Assert.Equal(0, extraTime.quantity);
				Assert.Equal(PowerupsManager.Instance.ExtraTimeMoves, GameManager.Instance.MatchTimer.ExtraTimeChances);

				// With no gems the buy asks for gems and spends nothing.
				TimeRunsOut(host);
				Assert.True(offer.gameObject.activeSelf);
				Assert.True(host.RunCommand("click ExpandTimeBuyButton"));
				host.RunSeconds(1f);
				Assert.True(PopupsManager.Instance.NoEnoughMoneyPopup.gameObject.activeSelf);
				Assert.Equal(0, ParametersManager.Instance.HardCurrency);
				Assert.Equal(0, extraTime.quantity);
				Assert.Equal(0, GameManager.Instance.MatchTimer.ExtraTimeChances);

				// Giving up ends the match.
				Assert.True(host.RunCommand("click ExpandTimeCloseButton"));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene", 30f), MatchPlay.Errors());
				Assert.Equal(0, SharedManager.Instance.LastMatchPlayerScore);
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
