/*
 * Loads manager-level XP thresholds and rewards from the "xp_level_data" JSON array into a static
 * list, one XPLevelRewardDataEntity per entry. Loading also sets Constants.MaxLevel to the entry
 * count. Lookups search by the Level field or index by list position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class XPLevelRewardDataEntity
{
	public int Level;
	public int RequiredXP;
	public Dictionary<EnumRewards, int> Rewards;

	public static XPLevelRewardDataEntity CreateFromJSON (Hashtable xpLevelRewardEntityData)
	{
		XPLevelRewardDataEntity xpLevelRewardEntity = new XPLevelRewardDataEntity ();

		// Every key read here, including the five reward counts, is required; a missing one
		// throws.
		xpLevelRewardEntity.Level = int.Parse (xpLevelRewardEntityData ["Manager_lvl"].ToString ());
		xpLevelRewardEntity.RequiredXP = int.Parse (xpLevelRewardEntityData ["Required_xp"].ToString ());

		Hashtable rewardsHash = xpLevelRewardEntityData ["Rewards"] as Hashtable;

		xpLevelRewardEntity.Rewards = new Dictionary<EnumRewards, int> ();
		int coins = int.Parse(rewardsHash["Coins"].ToString());
		int diamonds = int.Parse(rewardsHash["Diamonds"].ToString());
		int scoutingPassBronze = int.Parse(rewardsHash["Scoutingpass_bronze"].ToString());
		int scoutingPassSilver = int.Parse(rewardsHash["Scoutingpass_silver"].ToString());
		int scoutingPassGold = int.Parse(rewardsHash["Scoutingpass_gold"].ToString());

		// Only positive counts are stored, so Rewards may be empty.
		if( coins > 0 ) {
			xpLevelRewardEntity.Rewards.Add(EnumRewards.Coins, coins);
		}
		if( diamonds > 0 ) {
			xpLevelRewardEntity.Rewards.Add(EnumRewards.Diamonds, diamonds);
		}
		if( scoutingPassBronze > 0 ) {
			xpLevelRewardEntity.Rewards.Add(EnumRewards.ScoutingBronze, scoutingPassBronze);
		}
		if( scoutingPassSilver > 0 ) {
			xpLevelRewardEntity.Rewards.Add(EnumRewards.ScoutingSilver, scoutingPassSilver);
		}
		if( scoutingPassGold > 0 ) {
			xpLevelRewardEntity.Rewards.Add(EnumRewards.ScoutingGold, scoutingPassGold);
		}

		return xpLevelRewardEntity;
	}
}

public class XPLevelsRewardsData 
{
	private static List<XPLevelRewardDataEntity> XPLevelRewardsList;

	private static JSONFileDataManager DataManager = new JSONFileDataManager ("xp_level_data"); 

	public static void LoadData (System.Action callback = null)
	{
		string json = DataManager.Load ();
		loadDataFromString (json);

		if (callback != null) {
			callback ();
		}
	}

	public static void StoreData(string data)
	{
		DataManager.Store(data);
	}

	private static void loadDataFromString (string json)
	{
		ArrayList xpLevelRewardsJSON = MiniJSON.JsonDecode (json) as ArrayList;
		// MaxLevel equals the number of entries, whatever their Level values.
		Constants.MaxLevel = xpLevelRewardsJSON.Count;

		XPLevelRewardsList = new List<XPLevelRewardDataEntity> ();
		for (int i = 0; i < xpLevelRewardsJSON.Count; i++) {
			Hashtable xpLevelRewardEntityData = xpLevelRewardsJSON [i] as Hashtable;
			XPLevelRewardsList.Add (XPLevelRewardDataEntity.CreateFromJSON (xpLevelRewardEntityData));
		}
	}

	public static XPLevelRewardDataEntity GetLevelInfo( int level )
	{
		for (int i=0; i<XPLevelRewardsList.Count; ++i) {
			if( XPLevelRewardsList[i].Level == level )
				return XPLevelRewardsList[i];
		}

		// With no match, the result has Level 0, RequiredXP 0 and null Rewards.
		return new XPLevelRewardDataEntity();
	}

	public static int GetExperienceForLevel( int level )
	{
		
		// Indexes by list position, not by the Level field as GetLevelInfo does; position 0 is the
		// first JSON entry. An index outside the list throws.
		return XPLevelRewardsList[level].RequiredXP;
	}
}
