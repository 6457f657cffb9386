/*
 * Keeps Android local notifications in step with the game's timers. Awake registers the first
 * instance as the static Instance, and Init rebuilds the queue and then sets Initialized.
 * RebuildAllAwaitingLocalNotifications cancels pending notifications and reads energy, PvP energy,
 * youth academy and tournament state from the other managers. It then schedules one notification
 * for each pending event through ScheduleNewNotification, which picks localized text by type. Init
 * depends on Instance, so it must run after Awake.
 */
using UnityEngine;
using System;

public class LocalNotificationsManager : MonoBehaviour
{
    public bool Initialized = false;

	private static LocalNotificationsManager _instance = null;

	public static LocalNotificationsManager Instance {
		get {
			return LocalNotificationsManager._instance;
		}
	}
	
	/// <summary>
	/// Only the first object to wake claims the singleton; later copies leave it unchanged but are
	/// not destroyed.
	/// </summary>
	void Awake () {
		if (_instance != null)
			return;
		LocalNotificationsManager._instance = this;
	}

	public void Init() {
        // Calls through Instance rather than this, so on a duplicate object the rebuild still runs
        // on the first instance.
        LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
        Initialized = true;
	}

	public void ScheduleNewNotification(NotificationsType type, DateTime date, long secondsFromNow) {
		var text = string.Empty;
		switch (type) {
		case NotificationsType.energy:
				text = Localization.instance.Get("ID_LOCAL_NOTIFICATION_ENERGY");
				break;
			case NotificationsType.pvpeenergy:
				text = Localization.instance.Get("ID_LOCAL_NOTIFICATION_PVP_ENERGY");
				break;
			case NotificationsType.newplayer:
				text = Localization.instance.Get("ID_LOCAL_NOTIFICATION_NEW_PLAYER");
				break;
			case NotificationsType.tournew:
				text = Localization.instance.Get("ID_LOCAL_NOTIFICATION_TOUR_NEW");
				break;
			case NotificationsType.tourround:
				text = Localization.instance.Get("ID_LOCAL_NOTIFICATION_TOUR_ROUND");
				break;
			case NotificationsType.test:
				text = "Local notifications test";
				break;
		}
		Debug.Log("ScheduleNewNotification: " + type);
		Debug.Log("secondsFromNow: " + secondsFromNow);
		// The enum's integer value serves as the notification id, which lets a rebuild cancel
		// notifications by id.
		EtceteraAndroid.scheduleNotification(secondsFromNow, "Puzzle Soccer", text, "", "", (int)type);
	}

	public void RebuildAllAwaitingLocalNotifications() {
		// Clears what is pending first, so each rebuild starts from an empty queue.
		EtceteraAndroid.cancelAllNotifications ();
		for (int i = 0; i < 6; ++i)
				EtceteraAndroid.cancelNotification (i);

		// Computes the seconds until energy is full: the wait for the next point plus one full
		// refill for each further point. For example, max 5, energy 2, 120s left and a 300s refill
		// give 120 + 2 × 300 = 720s.
		if (EnergyManager.Instance.Energy < EnergyManager.Instance.MaximumEnergy) {
				var deltaEnergy = EnergyManager.Instance.MaximumEnergy - EnergyManager.Instance.Energy;
				var secondsToEnergyAddition = EnergyManager.Instance.GetTimeToNextEnergy();

				if (deltaEnergy > 1) {
						secondsToEnergyAddition += (deltaEnergy - 1) * ParametersManager.Instance.MaxTimeToRefillEnergy;
				}

				ScheduleNewNotification(NotificationsType.energy, DateTime.Now.AddSeconds(secondsToEnergyAddition), (long)secondsToEnergyAddition);
		}
		// Uses the same full-refill sum for PvP energy, with its own refill period.
		if (PvpEnergyManager.Instance.PVPEnergy < PvpEnergyManager.Instance.MaxPVPEnergy) {
				var deltaPvpEnergy = PvpEnergyManager.Instance.MaxPVPEnergy - PvpEnergyManager.Instance.PVPEnergy;
				var secondsToPvpEnergyAddition = PvpEnergyManager.Instance.GetTimeToNextPVPEnergy();
		
				if (deltaPvpEnergy > 1) {
						secondsToPvpEnergyAddition += (deltaPvpEnergy - 1) * ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
				}
				
				ScheduleNewNotification(NotificationsType.pvpeenergy, DateTime.Now.AddSeconds(secondsToPvpEnergyAddition), (long)secondsToPvpEnergyAddition);
		}
		if (ParametersManager.Instance.YouthAcademyActivated
				&& ParametersManager.Instance.YouthAcademyNextRewardDate > DateTime.Now) {
				var secondsToYouthAcademMoreMonsters = (long)(ParametersManager.Instance.YouthAcademyNextRewardDate - DateTime.Now).TotalSeconds;
				ScheduleNewNotification(NotificationsType.newplayer, ParametersManager.Instance.YouthAcademyNextRewardDate, secondsToYouthAcademMoreMonsters);
		}
		if (ParametersManager.Instance.CurrentTournamentFinish > DateTime.Now) {
				var secondsToTournamentFinished = (long)(ParametersManager.Instance.CurrentTournamentFinish - DateTime.Now).TotalSeconds;
				ScheduleNewNotification(NotificationsType.tournew, ParametersManager.Instance.CurrentTournamentFinish, secondsToTournamentFinished);
		}
		// The round notice fires eight hours before the tournament ends, and only if the saved
		// state says the player is still in it and the stage is not 1.
		if (ParametersManager.Instance.CurrentTournamentFinish.AddHours(-8) > DateTime.Now 
				&& SaveLoadManager.Instance.GetBool("IsStillInTournament", true)
				&& SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0) != 1) {
				var secondsToTournamentStage1Started = (long)(ParametersManager.Instance.CurrentTournamentFinish.AddHours(-8) - DateTime.Now).TotalSeconds;
				ScheduleNewNotification(NotificationsType.tourround, ParametersManager.Instance.CurrentTournamentFinish.AddHours(-8), secondsToTournamentStage1Started);
		}
	}

	public void StopNotification(NotificationsType type)
	{
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}	
}
