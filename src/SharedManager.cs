/*
 * Persists across scenes, holding the current match's state (opponent, scores, damage and duel
 * counters, mode flags) and running the startup sequence. LoadLocally is a coroutine that loads
 * the data tables and initializes managers in a fixed order, one step per frame. At the end it
 * sets IsGameReadyToLaunch and calls the callback. RequestGameReload defers a rerun of that
 * sequence to the next level load. Time-scale tweens and a debug material count are also handled
 * here.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;

public class SharedManager : MonoBehaviour {
	
	public float AIGKPowerPerLevel = 1;
	
	public float AIPowerPerLevel = 1;
		
	private MapDataEntity _CurrentmapData;
	
	public Formation CurrentOpponentsFormation;
	public bool IsNewStadiumUnlocked = false;	
	
	public bool IsCurrentGamePVP = false;
	
	public bool IsCurrentGameTournament = false;
	
	public LadderPlayerEntity CurrentOpponentLadderEntity;
	
	public int DamageDealtByMe;
    public int DamageDealtByOpponent;
    public int DuelsWonByMe;
    public int DuelsWonByOpponent;
    public int LongestOrbChain;
    
    private bool _gameReloadRequested;

	public int LastMatchOpponentScore = 0;
	public int LastMatchPlayerScore = 0;

	public int PlayerSpecialSkillUsedCounter = 0;
	
	public bool LastMatchSurrendered;

	private static SharedManager _instance = null;
	public static SharedManager Instance { get { return _instance; } }
	
	void Awake() {
		if (_instance != null) return;
		
		_instance = this;
		
		string device_model = SystemInfo.deviceModel;
		// Devices whose model starts with one of these prefixes are treated as low end; all others
		// are high end.
		if(device_model.StartsWith("iPad1")  ||
		   device_model.StartsWith("iPad2")  ||
		   device_model.StartsWith("iPhone3")  ||
		   device_model.StartsWith("iPhone4")  ) {
			HighEnd = false;
		} else {
			HighEnd = true;
		}
	}

	public MapDataEntity CurrentMapData {
		get {
			return _CurrentmapData;
		}
		set {
			_CurrentmapData = value;
		}
	}

	// Use this for initialization
	void Start () {
		NetworkManagerUnity.Instance.InitGameData(true);
	}
	
	// Update is called once per frame
	void Update () {
        // Pressing X logs a material usage count.
        if (Input.GetKeyDown(KeyCode.X))
        {
            FindMaterials();
        }
	}


    public List<Material> AllMaterialsList = new List<Material>();
    public Dictionary<Material, int> AllMaterialsDict = new Dictionary<Material, int>();
    /// <summary>
    /// Walks every GameObject that FindObjectsOfType returns and checks its Renderer's shared
    /// material. The dictionary counts how many renderers use each material; the list keeps each
    /// distinct material once, in first-seen order.
    /// </summary>
    private void FindMaterials()
    {
        this.AllMaterialsList.Clear();
        this.AllMaterialsDict.Clear();

        GameObject[] allGOs = FindObjectsOfType<GameObject>();

        foreach (GameObject go in allGOs)
        {
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer && renderer.sharedMaterial != null)
            {
                Material material = renderer.sharedMaterial;
                if (this.AllMaterialsDict.ContainsKey(material))
                {
                    this.AllMaterialsDict[material]++;
                }
                else
                {
                    this.AllMaterialsDict.Add(material, 1);
                }
                if (material.name == "UniSansLightmaterial")
                {
                    Debug.Log("Mat UniSansLightmaterial, name " + go.name);
                }

                if (!this.AllMaterialsList.Contains(material))
                {
                    this.AllMaterialsList.Add(material);
                }
            }
        }



        foreach (KeyValuePair<Material, int> pair in this.AllMaterialsDict)
        {
            Debug.Log("Mat " + pair.Key + " count " + pair.Value, pair.Key);
        }
    }
	
	/// <summary>
	/// Changes the time scale.
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="time">Time.</param>
	public void ChangeTimeScale(float value, float time) {
		// Tweens linearly from the current time scale to value over time seconds. iTween calls
		// updateTimeScale by name on each step.
		Hashtable args = iTween.Hash("from", Time.timeScale, "to", value, "time", time, "easetype", iTween.EaseType.linear.ToString(), "onupdate", "updateTimeScale", "oncompletetarget", this.gameObject);		
		
		iTween.ValueTo(gameObject, args);
	}
	
	/// <summary>
	/// Updates the time scale.
	/// </summary>
	/// <param name="value">Value.</param>
	private void updateTimeScale(float value) {
		// Check if game is not paused
		if (!GameManager.Instance.IsGamePaused) {
			// Skipped while the game is paused, so the tween does not change the time scale during
			// a pause.
			Time.timeScale = value;
		}
	}

	public void RequestGameReload() {
		_gameReloadRequested = true;
	}
	
	public IEnumerator LoadLocally(Action callback = null) {
		// Each step yields a frame to spread the work. ParametersManager.Init runs before the
		// energy managers, whose Init reads ParametersManager values.
		NationalitiesNamesData.LoadData(null);
		yield return null;
		
		PlayersData.LoadData(null);
		yield return null;
		
		EvolutionManager em = EvolutionManager.Instance;
		yield return null;
		FormationManager.Instance.Init();
		yield return null;

		MapsData.LoadData(null);
		yield return null;
		MapsData.LoadPVPData(null);
		yield return null;

		OpponentsData.LoadData(null);
		yield return null;

		SettingsData.LoadData(null);
		yield return null;
		
		XPLevelsRewardsData.LoadData(null);
		yield return null;		

		
		XpLevelManager.Instance.LoadLevelsXp();
		yield return null;

		XpLevelManager.Instance.Load();
		yield return null;

		EnemyMatchingData.LoadData(null);
		yield return null;

		OrbsGenerationProbabilitiesData.LoadData(null);
		yield return null;
		
		FacebookUnityManager.Instance.InitFacebook();
		
		yield return null;
		
		// Ad fetching is skipped when the kill switch is set. Its exceptions are logged and the
		// sequence continues.
		try {
			if (!ParametersManager.Instance.FlurryKillSwitch) {
				FlurryUnityManager.Instance.FetchFlurryAd("Puzzle_Soccer_Rewarded_Video_Android");
				FlurryUnityManager.Instance.FetchFlurryAd("Puzzle_Soccer_Interstitial_Android");
			}
		} catch (Exception e) {
			Debug.LogError("Flurry exception " + e);
		}
		
		yield return null;
		PowerupsManager.Instance.Initialize();
		yield return null;
		
		// ResetData
		ParametersManager.Instance.SessionID = Guid.NewGuid();
		yield return null;
		ParametersManager.Instance.UpdateTimePlayedOnline();
		
		yield return null;
		FlurryUnityManager.Instance.ApplicationStart();
		
		yield return null;
		SwrveManager.Instance.Init();
		
		yield return null;
		ParametersManager.Instance.Init();
		
		yield return null;
		EnergyManager.Instance.Init();
		
		yield return null;
		PvpEnergyManager.Instance.Init();
		
		yield return null;
		LocalNotificationsManager.Instance.Init();
		
		yield return null;		
		ShopMoneyManager.LoadData(null);
		
		yield return null;		
		ShopBundleManager.LoadData(null);

		yield return null;		
		PurchaseManager.Instance.Init();
		
		yield return null;
		// Vault errors are logged so the ready flag is still set afterward.
		try
		{
			VaultManager.Instance.ApplicationStart();
		} catch (Exception e) {
			Debug.LogError("Vault exception " + e);
		}
		
		yield return null;
		// The ready flag is set before the callback runs, so the callback sees IsGameReadyToLaunch
		// as true.
		NotifyAllManagersReady();
		
		if (callback != null) {
			callback();
		}
	}
	
	
	public void OnApplicationPause(bool pauseStatus) {
		// Forces the game's pause only when the app is pausing and a GameManager exists.
		if (pauseStatus && GameManager.Instance != null) {
			GameManager.Instance.ForcePauseGameOnApplicationPause();
		}
	}
	
	public void OnLevelWasLoaded(int level) {
		// The flag is cleared before starting, so each request reruns the sequence once.
		if (_gameReloadRequested) {
			_gameReloadRequested = false;
			StartCoroutine(LoadLocally());
		}
	}
	
	
	private bool allManagersReady=false;
	
	public bool IsGameReadyToLaunch
	{
		get{return allManagersReady;}
	}
	
	void NotifyAllManagersReady()
	{
		Debug.LogWarning("NotifyAllManagersReady");
		allManagersReady=true;
	}
	
	/// <summary>
	/// Whether the app runs on a high end device
	/// </summary>
	public bool HighEnd;
}
