/*
 * Tracks total XP, the level and the fraction of progress toward the next level, using a table of
 * XP thresholds indexed by level. LoadLevelsXp must fill that table before Load, because Load
 * derives Level from saved XP through the table, and an unfilled table is all zeros. Adding XP
 * updates progress and the HUD but does not raise the level. HandleLevelUP raises the level by one
 * and grants that level's rewards once the popup closes. Only XP is persisted; the level is
 * rebuilt from it on load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class XpLevelManager : MonoBehaviour {

	private static XpLevelManager _instance = null;
	public static XpLevelManager Instance { get { return _instance; } }

	private int xp;

	private int level = 1;
	/// <summary>
	/// Current user level.
	/// </summary>
	public int Level {
		get { return level; }
		private set { level = Mathf.Max(1, value); }
	}

	/// <summary>
	/// Current user xp.
	/// Use AddXpNoSave() to add experience.
	/// </summary>
	public int Xp {
		get { return xp; }
		private set { xp = value; }
	}
	
	private float progress = 0;
	/// <summary>
	/// Current progress for next level.
	/// %, from 0 to 1.
	/// </summary>
	public float Progress {
		get {return progress; }
		private set {progress = Mathf.Clamp01(value);}
	}

	/// <summary>
	/// Indexed by level, with MaxLevel + 1 slots so that MaxLevel itself is a valid index; slot 0
	/// is 0 and slot i holds GetExperienceForLevel(i - 1).
	/// </summary>
	private int[] levelsXps = new int[Constants.MaxLevel + 1];

	private void Awake () {
		if(_instance != null) { return; }
		_instance = this;
	}

	private void Start () {
	}

	//setup

	private void AddLevelXp(int level, int xp) {
		// Out-of-range levels and negative XP are ignored, leaving the slot unchanged.
		if (level < 0 || level > Constants.MaxLevel || xp < 0) { return; }
		levelsXps[level] = xp;
	}

	public void LoadLevelsXp () {
		AddLevelXp(0, 0);
		for(int i = 1; i <= Constants.MaxLevel; i++) {
			int xp_temp = XPLevelsRewardsData.GetExperienceForLevel(i - 1);
			AddLevelXp(i, xp_temp);
		}
	}

	public void AddXpNoSave(int xp) {
		AddXp(xp, false);
	}

	public void AddXpWithSave(int xp) {
		AddXp(xp, true);
	}

	public void AddXp(int xp, bool save = true) {
		// Negative amounts are ignored; the level is never changed here.
		if (xp < 0) { return; }
		Xp = Xp + xp;
		UpdateProgress();
		UpdateHud();
		MapMenuManager.Instance.LevelUpChecked = false;

		if (save) { Save(); }
	}

	public bool IsEnoughtForNextLevel(int _xp) {
		if(_xp < 0) { return false; }
		// Always false at MaxLevel. For example, with a next threshold of 250 and Xp of 200,
		// passing 50 returns true and 49 returns false.
		if (Level < Constants.MaxLevel && GetNextLevelXp() <= Xp + _xp) { return true; }
		return false;
	}

	public int LevelAvailableForGivenXp(int _xp) {
		int available = GetLevelFromXp(Xp + _xp);
		Debug.Log("Enough XP for level " + available);
		return available;
	}

	public void HandleLevelUP() {
		Level++;
        EnergyManager.Instance.SetEnergy(EnergyManager.Instance.MaximumEnergy);
    
        PopupsManager.Instance.ShowLevelUpPopup(() => {
            // After pop-up is closed.
            XPLevelRewardDataEntity reward = XPLevelsRewardsData.GetLevelInfo(Level);
            // Rewards are looked up using Level as it is when the popup closes.
            foreach (KeyValuePair<EnumRewards, int> pair in reward.Rewards) {
				GameGlobals.AddReward(pair.Key, pair.Value, false);
            }
        });

		UpdateProgress();
		
		UpdateHud();

		// update save on server
		NetworkManagerUnity.Instance.UpdateProfileLevelXP(Level);
		AchievementsManager.Instance.HandleAchievementsAfterLevelUp(Level);
		SwrveManager.Instance.ReportLevelUp();
	}

	public int GetXpRequiredForNextLevel() {
		// 0 at the top level; otherwise the gap between current XP and the next threshold.
		return Level == Constants.MaxLevel ? 0 : GetNextLevelXp() - Xp;
	}

	public int GetNextLevelXp () {
		return GetXpRequiredForLevel (Level + 1);
	}

	public int GetXpRequiredForLevel(int level) {
		// Out-of-range levels are clamped, so asking for MaxLevel + 1 reads MaxLevel's threshold.
		return levelsXps[Mathf.Clamp(level, 0, Constants.MaxLevel)];
	}

	public int GetLevelFromXp(int xp) {
		// For example, with thresholds 0, 0, 100, 250 and xp 150, the loop stops at index 3 and
		// returns 2.
		for(int i = 0; i <= Constants.MaxLevel; i++) {
			// Returns the last level whose threshold is not above xp; xp that reaches every level's
			// threshold is the top level.
			if(xp < levelsXps[i] && i > 0) { return i - 1; }
		}
		return Constants.MaxLevel;
	}

	private void SaveToServer() {
	}

	//		saving

	public void Load() {	
		Xp = SaveLoadManager.Instance.GetInt("XpKey", 0);
		Level = GetLevelFromXp(Xp);
		UpdateProgress();
		UpdateHud();
	}
	
	public void Save() {
		SaveLoadManager.Instance.SetInt("XpKey", Xp);
	}

	private void UpdateHud() {
		if(HUDManager.Instance != null) {
			HUDManager.Instance.SetXpProgress();
			HUDManager.Instance.SetLevel(Level);
		}
	}
	private void UpdateProgress() {
		float levelProgress = Xp - GetXpRequiredForLevel(Level);
		float finalProgress = GetXpRequiredForLevel(Level + 1) - GetXpRequiredForLevel(Level);
		
		// At MaxLevel both reads hit the same clamped slot, so the span is 0 and progress shows as
		// full. For example, thresholds of 100 and 250 with 160 XP give 60 / 150 = 0.4.
		Progress = (finalProgress == 0) ? 1f : levelProgress / finalProgress;
	}
	//debug

	public void HackSetLevel(int level) {
		// Sets and saves only the XP; Level and Progress stay as they are until Load runs.
		Xp = levelsXps[level];
		Save();
	}

	/// <summary>
	/// Reloads after saving so that Level and Progress are recomputed from the new XP.
	/// </summary>
	public int HackSetXp { set { xp = value; Save(); Load(); } }

}
