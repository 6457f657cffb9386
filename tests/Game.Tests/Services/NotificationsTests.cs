using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>The local notifications rebuilt when energy, the academy or a tournament change.</summary>
	public class NotificationsTests
	{
		static EtceteraAndroid.StandInNotification Scheduled(NotificationsType type)
		{
			return EtceteraAndroid.StandInScheduled.SingleOrDefault(n => n.RequestCode == (int)type);
		}

		[Fact]
		public void AMatchSchedulesTheFullEnergyReminder()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = Map.MapPlayer.OnMap(save, 1, 1))
			{
				Assert.Equal(EnergyManager.Instance.MaximumEnergy, EnergyManager.Instance.Energy);
				Assert.Null(Scheduled(NotificationsType.energy));
				// The running tournament's end and its last round.
				Assert.Equal(ParametersManager.Instance.CurrentTournamentFinish, Scheduled(NotificationsType.tournew).FireTime, TimeSpan.FromSeconds(2));
				Assert.Equal(ParametersManager.Instance.CurrentTournamentFinish.AddHours(-8), Scheduled(NotificationsType.tourround).FireTime, TimeSpan.FromSeconds(2));
				Assert.Null(Scheduled(NotificationsType.newplayer));

				Assert.True(host.RunCommand("click Stadium1/DotSprite"));
				Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 5f));
				Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 10f), "no match");
				int missing = EnergyManager.Instance.MaximumEnergy - EnergyManager.Instance.Energy;
				Assert.True(missing > 1);
				// Full after the wait for the next point and an interval for each further one.
				double full = EnergyManager.Instance.GetTimeToNextEnergy() + (missing - 1) * ParametersManager.Instance.MaxTimeToRefillEnergy;
				EtceteraAndroid.StandInNotification energy = Scheduled(NotificationsType.energy);
				Assert.Equal(DateTime.Now.AddSeconds(full), energy.FireTime, TimeSpan.FromSeconds(5));
				Assert.Equal(Localization.instance.Get("ID_LOCAL_NOTIFICATION_ENERGY"), energy.Subtitle);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TheRemindersFollowTheTicketsTheAcademyAndTheTournamentAndOldOnesAreDropped()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				LocalNotificationsManager notifications = LocalNotificationsManager.Instance;
				QAAndDebugManager.Instance.LocalNotificationTest();
				Assert.NotNull(Scheduled(NotificationsType.test));

				// One energy point and all tickets missing: the energy is full at the next point, the tickets an
				// interval for each further one later. A change rebuilds the list, dropping the test.
				EnergyManager.Instance.SetEnergy(EnergyManager.Instance.MaximumEnergy - 1);
				PvpEnergyManager.Instance.SetPVPEnergy(0);
				Assert.Null(Scheduled(NotificationsType.test));
				Assert.Equal(DateTime.Now.AddSeconds(EnergyManager.Instance.GetTimeToNextEnergy()), Scheduled(NotificationsType.energy).FireTime, TimeSpan.FromSeconds(5));
				double tickets = PvpEnergyManager.Instance.GetTimeToNextPVPEnergy() + (PvpEnergyManager.Instance.MaxPVPEnergy - 1) * ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
				Assert.Equal(DateTime.Now.AddSeconds(tickets), Scheduled(NotificationsType.pvpeenergy).FireTime, TimeSpan.FromSeconds(5));

				// The academy's next player, while it is to come.
				ParametersManager.Instance.YouthAcademyActivated = true;
				ParametersManager.Instance.YouthAcademyNextRewardDate = DateTime.Now.AddHours(2);
				notifications.RebuildAllAwaitingLocalNotifications();
				Assert.Equal(DateTime.Now.AddHours(2), Scheduled(NotificationsType.newplayer).FireTime, TimeSpan.FromSeconds(5));
				ParametersManager.Instance.YouthAcademyNextRewardDate = DateTime.Now.AddMinutes(-1);
				notifications.RebuildAllAwaitingLocalNotifications();
				Assert.Null(Scheduled(NotificationsType.newplayer));

				// The last round's reminder only for a player still in the tournament and not in its final stage.
				SaveLoadManager.Instance.SetInt("CurrentTournamentStage", 1);
				notifications.RebuildAllAwaitingLocalNotifications();
				Assert.Null(Scheduled(NotificationsType.tourround));
				SaveLoadManager.Instance.SetInt("CurrentTournamentStage", 4);
				SaveLoadManager.Instance.SetBool("IsStillInTournament", false);
				notifications.RebuildAllAwaitingLocalNotifications();
				Assert.Null(Scheduled(NotificationsType.tourround));
				Assert.NotNull(Scheduled(NotificationsType.tournew));
				SaveLoadManager.Instance.SetBool("IsStillInTournament", true);
				notifications.RebuildAllAwaitingLocalNotifications();
				Assert.NotNull(Scheduled(NotificationsType.tourround));
				Assert.Equal(EtceteraAndroid.StandInScheduled.Count, EtceteraAndroid.StandInScheduled.Select(n => n.RequestCode).Distinct().Count());
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}
	}
}
