using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The daily reward on the map: its streak over the days and its claim.</summary>
	public class DailyRewardTests
	{
		/// <summary>Moves the stored due date of the next reward back by some days, as a start that many days later sees it.</summary>
		static void DaysPass(int days)
		{
			DateTime due = DateTime.Parse(SaveLoadManager.Instance.GetString("Save_NextDailyRewardData", ""));
			SaveLoadManager.Instance.SetString("Save_NextDailyRewardData", (due - TimeSpan.FromDays(days)).ToString());
		}

		static int Streak => SaveLoadManager.Instance.GetInt("Save_LastDailyRewardDay", 0);

		[Fact]
		public void TheStreakGrowsDayByDayPaysOnceAndStartsAgainAfterAGap()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				// The first start on the map only sets the day the next reward is due.
				Assert.False(PopupsManager.Instance.IsDailyRewardPopupActive);
				Assert.Equal(0, Streak);

				DaysPass(1);
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.True(PopupsManager.Instance.IsDailyRewardPopupActive);
				Assert.Equal(1, Streak);
				int coins = ParametersManager.Instance.SoftCurrency;
				MenuInput.Click(host, "ClaimButton");
				MenuInput.Click(host, "ClaimButton");
				Assert.True(host.RunUntil(() => !PopupsManager.Instance.IsDailyRewardPopupActive, 10f));
				Assert.Equal(EnumRewards.Coins, SettingsData.DailyRewards[0].Type);
				Assert.Equal(coins + SettingsData.DailyRewards[0].Param, ParametersManager.Instance.SoftCurrency);

				// The same day again: nothing more.
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.False(PopupsManager.Instance.IsDailyRewardPopupActive);
				Assert.Equal(1, Streak);

				DaysPass(1);
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.True(PopupsManager.Instance.IsDailyRewardPopupActive);
				Assert.Equal(2, Streak);
				// A day paying experience: its stars fly to the XP bar and the claim adds the XP.
				SettingsData.DailyRewards[1].Type = EnumRewards.Experience;
				int xp = XpLevelManager.Instance.Xp;
				MenuInput.Click(host, "ClaimButton");
				Assert.True(host.RunUntil(() => !PopupsManager.Instance.IsDailyRewardPopupActive, 10f));
				Assert.Equal(xp + SettingsData.DailyRewards[1].Param, XpLevelManager.Instance.Xp);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));

				// Two days missed: the streak starts again.
				DaysPass(3);
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.True(PopupsManager.Instance.IsDailyRewardPopupActive);
				Assert.Equal(1, Streak);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}

		[Fact]
		public void EachDayPaysItsOwnKindTheTenthDayRepeatsAndAClockSetBackPaysNothing()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				// The third day in a row: a power-up.
				SaveLoadManager.Instance.SetInt("Save_LastDailyRewardDay", 2);
				DaysPass(1);
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.Equal(3, Streak);
				int shuffles = PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).quantity;
				MenuInput.Click(host, "ClaimButton");
				Assert.True(host.RunUntil(() => !PopupsManager.Instance.IsDailyRewardPopupActive, 10f));
				Assert.Equal(shuffles + 1, PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).quantity);

				// After the tenth day the tenth day's reward (a silver scouting pass) comes again.
				SaveLoadManager.Instance.SetInt("Save_LastDailyRewardDay", 10);
				DaysPass(1);
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.Equal(10, Streak);
				int passes = ParametersManager.Instance.ScoutingSilverCurrency;
				MenuInput.Click(host, "ClaimButton");
				Assert.True(host.RunUntil(() => !PopupsManager.Instance.IsDailyRewardPopupActive, 10f));
				Assert.Equal(passes + 1, ParametersManager.Instance.ScoutingSilverCurrency);

				// The clock set back (the next reward due days ahead): nothing until that day.
				DaysPass(-3);
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.False(PopupsManager.Instance.IsDailyRewardPopupActive);
				Assert.Equal(10, Streak);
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
