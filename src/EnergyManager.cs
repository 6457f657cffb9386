/*
 * Tracks a regenerating energy value that is stored through SaveLoadManager under the keys
 * "Energy", "MaxEnergy" and "EnergyDate". Init loads the maximum, then the current value, and only
 * after that does Update count the refill timer down. Each time the timer empties, one unit is
 * added and the stored timestamp moves to now. On load, and on resuming from pause, the time since
 * that timestamp is turned into whole units and the remainder becomes the running timer. Every
 * change to the value is saved at once, pushed to the HUD and triggers a rebuild of local
 * notifications.
 */
using UnityEngine;
using System;

public class EnergyManager : MonoBehaviour 
{
	private int _energy;
	/// <summary>
	/// -1 marks a maximum not yet read from the save; IsEnergyIncreased loads it lazily while it
	/// still holds this value.
	/// </summary>
	private int _maximumEnergy = -1;
	private float _timeToNextEnergy = 0;
	/// <summary>
	/// Whole-second part of the timer from the previous frame, so listeners are notified once per
	/// displayed second rather than every frame.
	/// </summary>
	private int _lastEnergyTime = -1;
	
	public System.Action OnEnergyTimerChange;

    private bool initialized = false;

    #region Singleton

    private static EnergyManager _instance = null;

    public static EnergyManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance != null)
            return;
        else
            _instance = this;
    }

    #endregion


    public int Energy {
        get { return _energy; }
    }

    public int MaximumEnergy {
        get { return _maximumEnergy; }
    }

	void Start ()
	{
	}
	
	/// <summary>
	/// The maximum is loaded first because LoadEnergyFromSave credits offline time through
	/// AddEnergy, which caps at MaximumEnergy.
	/// </summary>
	public void Init ()
	{
		LoadMaxEmergyFromSave ();
		LoadEnergyFromSave ();
        initialized = true;
	}
	
	//Calles by ShopManager when buy item that increases max energy
	public void LoadFromSave ()
	{
		// Same loading as Init, but the initialized flag is left as it is.
		LoadMaxEmergyFromSave ();
		LoadEnergyFromSave ();
	}
	
	void Update ()
	{
        if (initialized)
            UpdateEnergyTimer();
	}

    private void UpdateEnergyTimer()
    {
        // Nothing counts down at or above the maximum, so the timer keeps its value while full.
        if (_energy < MaximumEnergy)
        {
            _timeToNextEnergy -= RealTime.Instance.DeltaTime;
            // Example: going from 3.2 to 2.9 changes the truncated value from 3 to 2 and notifies;
            // going from 3.7 to 3.2 stays at 3 and does not.
            if ((int)_timeToNextEnergy != _lastEnergyTime)
            {
                if (HUDManager.Instance != null)
                    HUDManager.Instance.SetTimeToNextEnergy();
                if (OnEnergyTimerChange != null)
                    OnEnergyTimerChange();
            }
            _lastEnergyTime = (int)_timeToNextEnergy;
            if (_timeToNextEnergy <= 0)
                RefillTimerReached();
            if (ShopEnergyManager.Instance != null)
                ShopEnergyManager.Instance.SetTimeToNextEnergy();
        }
    }

    private void LoadMaxEmergyFromSave()
    {
        _maximumEnergy = SaveLoadManager.Instance.GetInt("MaxEnergy", ParametersManager.Instance.DefaultMaxEnergy);
    }
    private void LoadEnergyFromSave()
    {
        // With no saved value the player starts at the default maximum; the timer is reset to a
        // full period before LoadLastUpdateTime adjusts both from the stored timestamp.
        _energy = SaveLoadManager.Instance.GetInt("Energy", ParametersManager.Instance.DefaultMaxEnergy);//if we want to save energy when exit
        _timeToNextEnergy = ParametersManager.Instance.MaxTimeToRefillEnergy;
        LoadLastUpdateTime();
    }

    #region Properties and Getters/Setters

    public bool IsEnergyIncreased()
    {
        if (_maximumEnergy == -1)
            LoadMaxEmergyFromSave();
        return _maximumEnergy > ParametersManager.Instance.DefaultMaxEnergy;
    }

    public void OnApplicationPause(bool value)
    {
        // false means the application resumed, so time spent paused is credited from the stored
        // timestamp.
        if (!value && initialized)
            LoadLastUpdateTime();
    }

    public float GetTimeToNextEnergy()
    {
        return _timeToNextEnergy;
    }
    /// <summary>
    /// The timer is reset before AddEnergy so the next unit takes a full period, and the timestamp
    /// saved as now matches that reset.
    /// </summary>
    private void RefillTimerReached()
    {
        _timeToNextEnergy = ParametersManager.Instance.MaxTimeToRefillEnergy;
        AddEnergy(1);
        SaveLastUpdateTime();
    }

    public void SetMaximumEnergy(int value)
    {
        _maximumEnergy = value;
        SaveMaxEnergy();
    }
    public void SetEnergy(int value)
    {
        _energy = value;
        SaveEnergy();

        if (HUDManager.Instance != null)
            HUDManager.Instance.SetEnergy(_energy);
        if (LocalNotificationsManager.Instance != null && LocalNotificationsManager.Instance.Initialized)
            LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
    }
    public void AddEnergy(int value, bool canExtendMaximum = false)
    {
        // With canExtendMaximum the value may pass the maximum; otherwise nothing is added at or
        // above it and the sum is clamped. Example: energy 4, maximum 5, add 3 gives 5.
        if (canExtendMaximum)
        {
            _energy += value;
        }
        else if (_energy < MaximumEnergy)
        {
            _energy += value;
            if (_energy > MaximumEnergy)
                _energy = MaximumEnergy;
        }

        SaveEnergy();

        if (HUDManager.Instance != null)
            HUDManager.Instance.SetEnergy(_energy);
        if (LocalNotificationsManager.Instance != null && LocalNotificationsManager.Instance.Initialized)
            LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
    }
    public void DecreaseEnergy(int value)
    {
        if (_energy >= MaximumEnergy && value > 0)
        {
            // Refilling starts now, so time spent at full stamina is not credited later.
            _timeToNextEnergy = ParametersManager.Instance.MaxTimeToRefillEnergy;
            SaveLastUpdateTime();
        }
        // No lower bound is applied here; EnergyUseConfirmationPopup compares the price with
        // Energy before calling.
        _energy -= value;
        SaveEnergy();

        if (HUDManager.Instance != null)
            HUDManager.Instance.SetEnergy(_energy);
        if (LocalNotificationsManager.Instance != null && LocalNotificationsManager.Instance.Initialized)
            LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
    }

#endregion

#region Load/Save
    private void SaveEnergy()
    {
        SaveLoadManager.Instance.SetInt("Energy", _energy);
    }    
    private void SaveMaxEnergy()
    {
        SaveLoadManager.Instance.SetInt("MaxEnergy", MaximumEnergy);
    }

    private void SaveLastUpdateTime()
    {
        SaveLoadManager.Instance.SetString("EnergyDate", DateTime.Now.ToString());
    }

    private void SaveLastUpdateTime(DateTime time)
    {
        // Only moves the stored timestamp forward: it is written when none exists or when the new
        // time is later than the parsed stored one.
        if (string.IsNullOrEmpty(SaveLoadManager.Instance.GetString("EnergyDate", string.Empty)) ||
                time > ParseSavedTime(SaveLoadManager.Instance.GetString("EnergyDate", string.Empty)))
            SaveLoadManager.Instance.SetString("EnergyDate", time.ToString());
    }

    // Text a culture change made unreadable counts as now.
    private static DateTime ParseSavedTime(string text)
    {
        DateTime result;
        return DateTime.TryParse(text, out result) ? result : DateTime.Now;
    }

    private void LoadLastUpdateTime()
    {
        if (!string.IsNullOrEmpty(SaveLoadManager.Instance.GetString("EnergyDate", string.Empty)))
        {
            DateTime lastUpdate = ParseSavedTime(SaveLoadManager.Instance.GetString("EnergyDate", string.Empty));
            TimeSpan time = DateTime.Now - lastUpdate;
            // Counts whole refill periods elapsed. Example: with a 300 s period and 750 s elapsed
            // this gives 2, so two units are added and the timestamp advances by 600 s rather than
            // to now, which keeps the leftover 150 s.
            int offset = (int)(time.TotalSeconds / ParametersManager.Instance.MaxTimeToRefillEnergy);
            if (offset > 0)
            {
                AddEnergy(offset);
                DateTime dtime = lastUpdate + new TimeSpan(0, 0, (int)(offset * ParametersManager.Instance.MaxTimeToRefillEnergy));
                SaveLastUpdateTime(dtime);
            }
            else if (offset < 0)
            {
                _energy = 0;
                Debug.LogError("TODO: cheating with time detected, decrease Energy to be lower than 0");
            }

            // Continuing the example: 300 - (750 - 600) = 150 s remain. If the clock was set back
            // 100 s, the offset is 0 and the result is 400, which the next step clamps to 300.
            _timeToNextEnergy = ParametersManager.Instance.MaxTimeToRefillEnergy - (float)(time.TotalSeconds - offset * ParametersManager.Instance.MaxTimeToRefillEnergy);
            if (_timeToNextEnergy > ParametersManager.Instance.MaxTimeToRefillEnergy)
                _timeToNextEnergy = ParametersManager.Instance.MaxTimeToRefillEnergy;
            // At or above the maximum nothing refills, so the timer shows a full period.
            if (_energy >= MaximumEnergy)
                _timeToNextEnergy = ParametersManager.Instance.MaxTimeToRefillEnergy;
        }
    }
#endregion

    public void EnergyUseConfirmationPopup(int _energyPrice, Action acceptCallback, Action cancelCallback = null)
    {
        // When affordable, the price is deducted before acceptCallback runs. Otherwise the
        // not-enough popup is shown and a roadblock is recorded for the current map.
        if (Instance.Energy >= _energyPrice)
        {
            Instance.DecreaseEnergy(_energyPrice);
            if (acceptCallback != null)
                acceptCallback();
        }
        else
        {
            PopupsManager.Instance.ShowNotEnoughEnergyPopup(_energyPrice);
            ParametersManager.Instance.CreateRoadblock(SharedManager.Instance.CurrentMapData.ID, RoadblockType.Energy);
        }
    }

    public bool CheckIfEnoughEnergy(int _energyPrice)
    {
        // Only checks the price and shows the popup when it is not met; nothing is deducted.
        if (Instance.Energy < _energyPrice)
        {
            PopupsManager.Instance.ShowNotEnoughEnergyPopup(_energyPrice);
            return false;
        }
        else
            return true;
    }
}
