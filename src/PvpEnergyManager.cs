/*
 * Keeps a capped PVP energy counter that refills over time and persists it through SaveLoadManager
 * under the keys "PVPEnergy", "MaxPvpEnergy" and "PVPEnergyDate". Init must run before Update
 * starts counting down; each time the countdown passes zero, one point is added and the refill
 * timestamp is saved. When loading, and again on resume, LoadLastUpdateTime turns the real time
 * elapsed since that timestamp into whole points and carries the remainder into the countdown.
 * Every add or spend saves the value, refreshes the HUD and rebuilds pending local notifications.
 */
using UnityEngine;
using System;

public class PvpEnergyManager : MonoBehaviour {

	private static PvpEnergyManager _instance = null;
	public static PvpEnergyManager Instance { get { return _instance; } }

	private int _PVPEnergy;
	/// <summary>
	/// -1 means the maximum has not been loaded yet; IsPVPEnergyIncreased uses this to load it on
	/// demand.
	/// </summary>
	private int _maxPVPEnergy = -1;
	/// <summary>
	/// The countdown value from the previous frame, truncated to whole seconds. Comparing against
	/// it fires the change listeners once per second. Starting at -1 makes the first tick fire.
	/// </summary>
	private int _lastPVPEnergyTime = -1;
	
	/// <summary>
	/// Seconds left until the next point. It counts down from MaxTimeToRefillPVPEnergy.
	/// </summary>
	private float _timeToNextPVPEnergy = 0;
	
	private bool initialized = false;
	
	/// <summary>
	/// Event
	/// </summary>
	public Action OnPVPEnergyTimerChange;
	
	void Awake() {
		// A second instance never becomes Instance and is never initialized, so it does not tick.
		if (_instance != null) return;
		
		_instance = this;
	}
	
	public int PVPEnergy {
		get {
			return _PVPEnergy;
		}
	}

	public int MaxPVPEnergy {
		get {
			return _maxPVPEnergy;
		}
	}

	/// <summary>
	/// Does the same load as LoadMaxPVPEnergyFromSave, but also returns the loaded value.
	/// </summary>
	int _LoadMaxPVPEnergyFromSave() {
		_maxPVPEnergy = SaveLoadManager.Instance.GetInt("MaxPvpEnergy", ParametersManager.Instance.DefaultMaxPVPEnergy);
		return _maxPVPEnergy;
	}

	void Start () {
		
	}
	
	/// <summary>
	/// The maximum is loaded first because the offline refill inside LoadPVPEnergyFromSave clamps
	/// against MaxPVPEnergy.
	/// </summary>
	public void Init() {
		LoadMaxPVPEnergyFromSave();
		
		LoadPVPEnergyFromSave();
		
		initialized = true;
	}
	
	/// <summary>
	/// Reloads both values but leaves initialized unchanged, so it does not start the timer by
	/// itself.
	/// </summary>
	public void LoadFromSave() {
		LoadMaxPVPEnergyFromSave();
		LoadPVPEnergyFromSave();
	}
	
	void Update () {
		if (initialized)
			UpdateEnergyTimer();
	}
	
	/// <summary>
	/// Updates the energy timer.
	/// </summary>
	void UpdateEnergyTimer() {
		// The countdown only runs while energy is below the cap; at the cap it stays frozen.
		if (_PVPEnergy < MaxPVPEnergy) {
			_timeToNextPVPEnergy -= RealTime.Instance.DeltaTime;
			// For example, 59.9 and 59.4 both truncate to 59, so nothing fires; going from 59.0 to
			// 58.98 truncates to 58, so listeners and the shop are notified.
			if (_lastPVPEnergyTime != (int)(_timeToNextPVPEnergy)) {
				if (ShopEnergyManager.Instance != null) {
					ShopEnergyManager.Instance.SetTimeToNextPVPEnergy();
				}
				if (OnPVPEnergyTimerChange != null) {
					OnPVPEnergyTimerChange();
				}
			}
			_lastPVPEnergyTime = (int)(_timeToNextPVPEnergy);
			// Any overshoot below zero is dropped, because RefillTimerReached resets the countdown
			// to a full period.
			if (_timeToNextPVPEnergy <= 0) {
				RefillTimerReached();
			}
		}
	}

	/// <summary>
	/// Loads the max PVP energy from save.
	/// </summary>
	void LoadMaxPVPEnergyFromSave() {
		_maxPVPEnergy = SaveLoadManager.Instance.GetInt("MaxPvpEnergy", ParametersManager.Instance.DefaultMaxPVPEnergy);
	}

	/// <summary>
	/// Loads the PVP energy from save.
	/// </summary>
	void LoadPVPEnergyFromSave() {
		// A fresh save defaults to the default maximum, so a new player starts full.
		_PVPEnergy = SaveLoadManager.Instance.GetInt("PVPEnergy", ParametersManager.Instance.DefaultMaxPVPEnergy);
		// Reset to a full period here; LoadLastUpdateTime then recalculates it from the saved
		// date.
		_timeToNextPVPEnergy = ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
		LoadLastUpdateTime();
	}
	
	/// <summary>
	/// Is the PVPEnergy was increased.
	/// </summary>
	/// <returns></returns>
	public bool IsPVPEnergyIncreased() {
		if (_maxPVPEnergy == -1) {
			LoadMaxPVPEnergyFromSave();
		}
		return _maxPVPEnergy > ParametersManager.Instance.DefaultMaxPVPEnergy ? true : false;
	}

	/// <summary>
	/// Handles the application pause.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void OnApplicationPause(bool value){
		// Pausing does nothing. Resuming credits the real time that passed while the app was in
		// the background.
		if (value) {
		} else {
			if (initialized) {
				LoadLastUpdateTime();
			}
		}
	}

	/// <summary>
	/// Returns time to next PVP energy.
	/// </summary>
	public float GetTimeToNextPVPEnergy() {
		return _timeToNextPVPEnergy;
	}

	/// <summary>
	/// Refills time reached.
	/// </summary>
	void RefillTimerReached() {
		_timeToNextPVPEnergy = ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
		AddPVPEnergy(1);
		SaveLastUpdateTime();
	}
	
	/// <summary>
	/// Only saves the new cap and refreshes the HUD; current energy is not clamped to it.
	/// </summary>
	public void SetMaximumPVPEnergy(int value) {
		_maxPVPEnergy = value;
		
		SaveMaxPVPEnergy();
		
		if (HUDManager.Instance != null) {
			HUDManager.Instance.SetPVPEnergy(_PVPEnergy);
		}
	}
	
	public void SetPVPEnergy(int value) {
		_PVPEnergy = value;
		
		SavePVPEnergy();
		
		if (HUDManager.Instance != null) {
			HUDManager.Instance.SetPVPEnergy(_PVPEnergy);
		}
		
		if ((LocalNotificationsManager.Instance != null) && (LocalNotificationsManager.Instance.Initialized))
		{
			LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
		}
	}

	/// <summary>
	/// With canExtendMaximum the value is added with no cap. Otherwise energy changes only while
	/// below the cap and is clamped to it: with max 5 and energy 4, adding 3 gives 5, while energy
	/// already at 6 stays 6.
	/// </summary>
	public void AddPVPEnergy(int value, bool canExtendMaximum = false) {
		if (canExtendMaximum) {
			_PVPEnergy += value;
		} else if (_PVPEnergy < MaxPVPEnergy) {
			_PVPEnergy += value;
			if (_PVPEnergy > MaxPVPEnergy) _PVPEnergy = MaxPVPEnergy;
		}
		
		SavePVPEnergy();

		if (HUDManager.Instance != null) {
			HUDManager.Instance.SetPVPEnergy(_PVPEnergy);
		}
		
		if ((LocalNotificationsManager.Instance != null) && (LocalNotificationsManager.Instance.Initialized))
		{
			LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
		}
	}
	
	public void DecreasePVPEnergy(int value) {
		// Spending from full starts regeneration fresh. The timer was frozen at the cap, so it is
		// reset and the timestamp is saved as now.
		if (_PVPEnergy >= MaxPVPEnergy) {
			_timeToNextPVPEnergy = ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
			SaveLastUpdateTime();
		}
		// No lower bound is enforced here; PVPEnergyUseConfirmationPopup checks affordability
		// before calling.
		_PVPEnergy -= value;
		
		SavePVPEnergy();

		if (HUDManager.Instance != null) {
			HUDManager.Instance.SetPVPEnergy(_PVPEnergy);
		}
		
		if ((LocalNotificationsManager.Instance != null) && (LocalNotificationsManager.Instance.Initialized))
		{
			LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
		}
	}
	
	/// <summary>
	/// Saves the PVP energy to the drive.
	/// </summary>
	void SavePVPEnergy() {
		SaveLoadManager.Instance.SetInt("PVPEnergy", _PVPEnergy);
	}

	/// <summary>
	/// Saves the max PVP energy to the drive.
	/// </summary>
	void SaveMaxPVPEnergy() {
		SaveLoadManager.Instance.SetInt("MaxPvpEnergy", MaxPVPEnergy);
	}
	
	/// <summary>
	/// Saves the last update time.
	/// </summary>
	void SaveLastUpdateTime() {
		// Stored with the current culture's format; text a culture change made unreadable counts
		// as now when read back.
		SaveLoadManager.Instance.SetString("PVPEnergyDate", DateTime.Now.ToString());
	}
	
	/// <summary>
	/// Saves the last update time.
	/// </summary>
	void SaveLastUpdateTime(DateTime time) {
		// Only moves the saved timestamp forward; a time equal to or earlier than the stored one
		// is ignored.
		if (!string.IsNullOrEmpty(SaveLoadManager.Instance.GetString("PVPEnergyDate", string.Empty)) && time <= ParseSavedTime(SaveLoadManager.Instance.GetString("PVPEnergyDate", string.Empty)))
		{
			return;
		}
		SaveLoadManager.Instance.SetString("PVPEnergyDate", time.ToString());
	}
	
	private static DateTime ParseSavedTime(string text) {
		DateTime result;
		// Text that does not parse counts as now, so no offline points are credited from it.
		return DateTime.TryParse(text, out result) ? result : DateTime.Now;
	}
	
	/// <summary>
	/// Loads the last update time.
	/// </summary>
	void LoadLastUpdateTime() {
		if (!string.IsNullOrEmpty(SaveLoadManager.Instance.GetString("PVPEnergyDate", string.Empty)))
		{
			DateTime lastLogoutTime = ParseSavedTime(SaveLoadManager.Instance.GetString("PVPEnergyDate", string.Empty));
			
			TimeSpan timePassedSinceLastLogin = DateTime.Now - lastLogoutTime;
	        // With a 600 s refill period and 1500 s elapsed, 1500 / 600 truncates to 2 points.
	        int energyToAdd = (int)(timePassedSinceLastLogin.TotalSeconds / ParametersManager.Instance.MaxTimeToRefillPVPEnergy);
			if (energyToAdd > 0)
			{
				AddPVPEnergy(energyToAdd);
				
            	// The timestamp moves forward by exactly the credited periods (2 × 600 = 1200 s),
            	// so the leftover 300 s still counts toward the next point.
            	DateTime updatedTimeOfLastEnergyTimeRefill = lastLogoutTime + new TimeSpan(0, 0, (int)(energyToAdd * ParametersManager.Instance.MaxTimeToRefillPVPEnergy));
            	SaveLastUpdateTime(updatedTimeOfLastEnergyTimeRefill);
			}
			else if (energyToAdd < 0)
			{
				// Reached only when the clock reads at least one refill period before the saved
				// time. The field is set directly, without saving, updating the HUD or notifying.
				_PVPEnergy = 0;
				Debug.LogError("TODO: cheating with time detected, decrease Energy to be lower than 0");
			}
			
			// Continuing the example: 600 − (1500 − 1200) = 300 s remain. If elapsed time is
			// negative the result exceeds the period, and the next check clamps it.
			_timeToNextPVPEnergy = ParametersManager.Instance.MaxTimeToRefillPVPEnergy - (float)(timePassedSinceLastLogin.TotalSeconds - energyToAdd * ParametersManager.Instance.MaxTimeToRefillPVPEnergy);
			if (_timeToNextPVPEnergy > ParametersManager.Instance.MaxTimeToRefillPVPEnergy)
			{
			    _timeToNextPVPEnergy = ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
			}
			// At or above the cap, the countdown is held at a full period.
			if (_PVPEnergy >= MaxPVPEnergy)
			{
				_timeToNextPVPEnergy = ParametersManager.Instance.MaxTimeToRefillPVPEnergy;
			}
		}
	}
	
	/// <summary>
	/// If energy covers the price, it is spent and acceptCallback runs. Otherwise the
	/// not-enough-energy popup is shown and no callback runs.
	/// </summary>
	public void PVPEnergyUseConfirmationPopup(int _energyPrice, Action acceptCallback , Action cancelCallback = null)
	{
		if (Instance.PVPEnergy >= _energyPrice)
		{
			Instance.DecreasePVPEnergy(_energyPrice);
			
			if (HUDManager.Instance != null)
			{
				HUDManager.Instance.SetPVPEnergy(Instance.PVPEnergy);
			}
			
			if (acceptCallback != null)
			{
				acceptCallback();
			}
		}
		else
		{
			PopupsManager.Instance.ShowNoEnoughPVPEnergyPopup();
		}
	}
	
	/// <summary>
	/// Checks the price without spending anything; the popup appears only when energy is short.
	/// </summary>
	public bool CheckIfEnoughPVPEnergy(int _energyPrice)
	{
		if (Instance.PVPEnergy < _energyPrice)
		{
			PopupsManager.Instance.ShowNoEnoughPVPEnergyPopup();
			return false;
		}
		return true;
	}
}
