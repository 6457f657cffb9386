/*
 * Parses the "settings_data" JSON file into static tables (scouting pass odds, youth academy odds,
 * non-skill damage, rewards, powerup unlock levels and prices) and writes the remaining values
 * straight into ParametersManager.Instance. LoadData reads the file, parses it, then runs the
 * optional callback. The ScoutingPassRules, YARules and NonSkillDamages sections are read without
 * checks, so a missing key throws. Most later sections are guarded by ContainsKey; when one is
 * absent, the matching ParametersManager values keep what they held before. Each load replaces
 * every static collection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SettingsData
{
	/// <summary>
	/// Three chances read from EvolvePotentialChance_0 to _2; the index is the potential.
	/// </summary>
	public static float[] ScoutingPassEvolutionPotentialProbabilities;
	/// <summary>
	/// One six-element array for each of the first three rarity values; index 0 holds the 1-star
	/// chance.
	/// </summary>
	public static Dictionary<ScoutingPassRarity, float[]> ScoutingPassProbabilities;
	/// <summary>
	/// Five per-day arrays, each with six star chances; index 0 is "day1".
	/// </summary>
	public static List<float[]> YAProbabilities;
	/// <summary>
	/// Parallel to YAProbabilities: one potential per day, 0 when the day has none.
	/// </summary>
	public static List<int> YAPotentials;
	/// <summary>
	/// Key 0 to 5 equals stars minus one.
	/// </summary>
	public static Dictionary<int, int> NonSkillDamagePerStar;
	/// <summary>
	/// Left empty when DailyLoginBonus is absent.
	/// </summary>
	public static List<DailyRewardEntity> DailyRewards;
    /// <summary>
    /// Falls back to three built-in rewards when the JSON has none.
    /// </summary>
    public static List<DailyRewardEntity> InviteFriendRewards;
	/// <summary>
	/// Both powerup maps stay empty without a Powerups section.
	/// </summary>
	public static Dictionary<PowerUpType, int> PowerupsUnlockLevel;
	public static Dictionary<PowerUpType, int> PowerupsPrice;

	private static JSONFileDataManager DataManager = new JSONFileDataManager ("settings_data"); 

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
		Hashtable hashTable = MiniJSON.JsonDecode (json) as Hashtable;

		//SCOUTING PASS RULES
		Hashtable ScoutingPassRules = hashTable ["ScoutingPassRules"] as Hashtable;
		ScoutingPassEvolutionPotentialProbabilities = new float[3];
		for (int i = 0; i < 3; i++) {
			// Keys look like "EvolvePotentialChance_2". float.Parse follows the current culture's
			// decimal separator.
			ScoutingPassEvolutionPotentialProbabilities[i] = float.Parse (ScoutingPassRules [string.Format ("EvolvePotentialChance_{0}", i.ToString ())].ToString());
		}
		
		ScoutingPassProbabilities = new Dictionary<ScoutingPassRarity, float[]> ();
		for (int i = 0; i < 3; i++) {
			ScoutingPassRarity rarity = (ScoutingPassRarity)i;
			ScoutingPassProbabilities.Add (rarity, new float[6]);

			// The rarity's enum member name is the JSON key, so renaming a member changes which
			// key is read.
			Hashtable ProbabilitiesPerStars = ScoutingPassRules [rarity.ToString ()] as Hashtable;
			for (int j = 0; j < 6; j++) {
				// j = 0 reads "1star" and j = 5 reads "6star".
				ScoutingPassProbabilities [rarity] [j] = float.Parse (ProbabilitiesPerStars [string.Format ("{0}star", (j+1).ToString ())].ToString ());
			}
		}

		//YA REWARDS RULES
		Hashtable YARules = hashTable ["YARules"] as Hashtable;
		YAProbabilities = new List<float[]> ();
		YAPotentials = new List<int> ();
		for (int i = 0; i < 5; i++) {
			YAProbabilities.Add (new float[6]);

			// Days are keyed "day1" to "day5".
			Hashtable dayHash = YARules [string.Format ("day{0}", (i+1).ToString ())] as Hashtable;
			for (int j = 0; j < 6; j++) {
				YAProbabilities [i][j] = float.Parse (dayHash [string.Format ("{0}star", (j+1).ToString ())].ToString ());
			}

			// A missing EvolvePotential still adds 0, keeping this list aligned with
			// YAProbabilities by day.
			if(dayHash["EvolvePotential"] != null) {
				YAPotentials.Add (int.Parse (dayHash["EvolvePotential"].ToString()));
			} else {
				YAPotentials.Add (0);
			}
		}

		//NON SKILL DAMAGES
		Hashtable NonSkillDamages = hashTable ["NonSkillDamages"] as Hashtable;
		NonSkillDamagePerStar = new Dictionary<int, int> ();
		for (int i = 0; i < 6; i++) {
			// Key i reads "{i+1}star": key 2 comes from "3star".
			NonSkillDamagePerStar.Add (i, int.Parse (NonSkillDamages [string.Format ("{0}star", (i+1).ToString ())].ToString ())); 
		}

		//DAILY LOGIN
		DailyRewards = new List<DailyRewardEntity> ();
		if (hashTable.ContainsKey ("DailyLoginBonus")) {
			ArrayList dailyLoginArray = hashTable ["DailyLoginBonus"] as ArrayList;
			for (int i = 0; i < dailyLoginArray.Count; i++) {
				DailyRewards.Add (DailyRewardEntity.CreateFromJSON (dailyLoginArray [i] as Hashtable));
			}
		}

		PowerupsUnlockLevel = new Dictionary<PowerUpType, int> ();
		PowerupsPrice = new Dictionary<PowerUpType, int> ();

		// DatabaseID is always set, with placeholder text when the key is absent.
		if (hashTable.ContainsKey ("DatabaseID")) {
			ParametersManager.Instance.DatabaseID = hashTable["DatabaseID"] as string;
		} else {
			ParametersManager.Instance.DatabaseID = "DatabaseID Not Found";
		}

		if (hashTable.ContainsKey ("Powerups")) {
			ArrayList powersUpTypesArray = hashTable ["Powerups"] as ArrayList;
			for (int i = 0; i < powersUpTypesArray.Count; i++) {
				Hashtable t = powersUpTypesArray[i] as Hashtable;
				string toolTypeStr = t["pu_type"].ToString();
				int toolTypeUnlockLevel = int.Parse(t["pu_unlocklevel"].ToString());
				// Both maps use the same converted type. A repeated pu_type makes Add throw.
				PowerupsUnlockLevel.Add(GameGlobals.PowerupTypeStringToEnum(toolTypeStr), toolTypeUnlockLevel);

				int price = int.Parse(t["pu_cost"].ToString());
				PowerupsPrice.Add(GameGlobals.PowerupTypeStringToEnum(toolTypeStr), price);
			}
		}

		//ADS
		if (hashTable.ContainsKey ("Ads")) {
			Hashtable ads = hashTable ["Ads"] as Hashtable;
			// Once Ads exists, these four keys and the three kill switches below are required.
			ParametersManager.Instance.ChartboostFlurryPercentage = int.Parse(ads ["ChartboostFlurryPercentage"].ToString());
			ParametersManager.Instance.InterstitialInitialMatch = int.Parse(ads ["InterstitialInitialMatch"].ToString());
			ParametersManager.Instance.InterstitialSubsequentMatches = int.Parse(ads ["InterstitialSubsequentMatches"].ToString());
			ParametersManager.Instance.DisplayAdPaymentMercyDays = int.Parse(ads ["DisplayAdPaymentMercyDays"].ToString());

			// Optional; the previous value stays when the key is absent.
			if(ads.ContainsKey("FreeGemsWatchAdGemReward"))
			{
				ParametersManager.Instance.FreeGemsWatchAdGemReward = int.Parse(ads ["FreeGemsWatchAdGemReward"].ToString());
			}

			// The presence of this key also requires TimeToWatchAnotherAd and
			// MaxAdsWatchedInTimeToWatch. The latter is stored in MaxAdsWatchedIn4Hours.
			if(ads.ContainsKey("GemsRewardForFacebookLogin"))
			{
				ParametersManager.Instance.GemsRewardForFacebookLogin = int.Parse(ads ["GemsRewardForFacebookLogin"].ToString());
				ParametersManager.Instance.TimeToWatchAnotherAd = float.Parse(ads ["TimeToWatchAnotherAd"].ToString());
				ParametersManager.Instance.MaxAdsWatchedIn4Hours = int.Parse(ads ["MaxAdsWatchedInTimeToWatch"].ToString());
			}

			// bool.Parse accepts "true" or "false" in any letter case; anything else throws.
			ParametersManager.Instance.ChartboostKillSwitch = bool.Parse(ads ["ChartboostKillSwitch"].ToString());
			ParametersManager.Instance.FlurryKillSwitch = bool.Parse(ads ["FlurryKillSwitch"].ToString());
			ParametersManager.Instance.SWRVEKillSwitch = bool.Parse(ads ["SWRVEKillSwitch"].ToString());
		}

		// SCOUTING PASS PRICES
		if (hashTable.ContainsKey ("ScoutingPassPrices")) {
			Hashtable scoutingPassPrices = hashTable ["ScoutingPassPrices"] as Hashtable;
			// Writes into an existing array in the order Bronze, Silver, Gold, SilverPack,
			// GoldPack, so it needs at least five slots.
			ParametersManager.Instance.ScoutingPassPrices [0] = int.Parse (scoutingPassPrices ["Bronze"].ToString ());
			ParametersManager.Instance.ScoutingPassPrices [1] = int.Parse(scoutingPassPrices ["Silver"].ToString ());
			ParametersManager.Instance.ScoutingPassPrices [2] = int.Parse(scoutingPassPrices ["Gold"].ToString ());
			ParametersManager.Instance.ScoutingPassPrices [3] = int.Parse(scoutingPassPrices ["SilverPack"].ToString ());
			ParametersManager.Instance.ScoutingPassPrices [4] = int.Parse(scoutingPassPrices ["GoldPack"].ToString ());
		}

		//Energy
		if (hashTable.ContainsKey ("EnergyTimeToRefill")) {
			ParametersManager.Instance.MaxTimeToRefillEnergy = float.Parse(hashTable ["EnergyTimeToRefill"].ToString ());
		}

		if (hashTable.ContainsKey ("PVPEnergyTimeToRefill")) {
			ParametersManager.Instance.MaxTimeToRefillPVPEnergy = float.Parse(hashTable ["PVPEnergyTimeToRefill"].ToString ());
		}

		if (hashTable.ContainsKey ("YouthAcademyNewPlayer")) {
			ParametersManager.Instance.YA_TimeToSpawnNewPlayer_Seconds = float.Parse(hashTable ["YouthAcademyNewPlayer"].ToString ());
		}

		if (hashTable.ContainsKey ("TeamConfigPrices")) {
			Hashtable teamConfigPrices = hashTable ["TeamConfigPrices"] as Hashtable;
			// Slots 0 and 5 are fixed at 20 and 50; only slots 1 to 4 come from JSON, and all six
			// are written only when TeamConfigPrices exists.
			ParametersManager.Instance.TeamConfigSlotPrice [0] = 20;
			ParametersManager.Instance.TeamConfigSlotPrice [1] = int.Parse (teamConfigPrices ["1st"].ToString ());
			ParametersManager.Instance.TeamConfigSlotPrice [2] = int.Parse (teamConfigPrices ["2nd"].ToString ());
			ParametersManager.Instance.TeamConfigSlotPrice [3] = int.Parse (teamConfigPrices ["3rd"].ToString ());
			ParametersManager.Instance.TeamConfigSlotPrice [4] = int.Parse (teamConfigPrices ["4th"].ToString ());
			ParametersManager.Instance.TeamConfigSlotPrice [5] = 50;
		}
		if (hashTable.ContainsKey ("EnergyPrices")) {
			Hashtable energyPrices = hashTable ["EnergyPrices"] as Hashtable;
			// Order: refill, upgrade, PvP refill, PvP upgrade.
			ParametersManager.Instance.EnergyPrices [0] = int.Parse (energyPrices ["EnergyRefill"].ToString ());
			ParametersManager.Instance.EnergyPrices [1] = int.Parse (energyPrices ["EnergyUpgrade"].ToString ());
			ParametersManager.Instance.EnergyPrices [2] = int.Parse (energyPrices ["PVPEnergyRefill"].ToString ());
			ParametersManager.Instance.EnergyPrices [3] = int.Parse (energyPrices ["PVPEnergyUpgrade"].ToString ());
		}

		if(hashTable.ContainsKey("EnergySettings")) {
			Hashtable energySettings = hashTable["EnergySettings"] as Hashtable;
			// All four keys are required once EnergySettings exists.
			ParametersManager.Instance.DefaultMaxEnergy = int.Parse(energySettings["DefaultMaxEnergy"].ToString());
			ParametersManager.Instance.IncreasedMaxEnergy = int.Parse(energySettings["IncreasedMaxEnergy"].ToString());
			ParametersManager.Instance.DefaultMaxPVPEnergy = int.Parse(energySettings["DefaultMaxPVPEnergy"].ToString());
			ParametersManager.Instance.IncreasedMaxPVPEnergy = int.Parse(energySettings["IncreasedMaxPVPEnergy"].ToString());
		}

		//SQUAD CAPACITY
		if (hashTable.ContainsKey ("SquadCapacitySettings")) {
			Hashtable squadCapacityPrices = hashTable ["SquadCapacitySettings"] as Hashtable;
			// Every key is required once SquadCapacitySettings exists.
			ParametersManager.Instance.InitialSquadCapacity = int.Parse (squadCapacityPrices ["InitialSquadCapacity"].ToString ());
			ParametersManager.Instance.SquadExpansionPrice = int.Parse (squadCapacityPrices ["SquadExpansionPrice"].ToString ());
			ParametersManager.Instance.SlotsPerExpansion = int.Parse (squadCapacityPrices ["SlotsPerExpansion"].ToString ());
			ParametersManager.Instance.FreeSlotsWithYouthAcademy = int.Parse (squadCapacityPrices ["FreeSlotsWithYouthAcademy"].ToString ());
		}

		if (hashTable.ContainsKey ("GemCoinConversionRatio")) {
			ParametersManager.Instance.GemCoinConversionRatio = int.Parse (hashTable ["GemCoinConversionRatio"].ToString());
		}


        // INVITE FRIEND REWARDS
        InviteFriendRewards = new List<DailyRewardEntity>();
        // Each entry is parsed like a daily login reward.
        if (hashTable.ContainsKey("InviteFriendRewards"))
        {
            ArrayList InviteFriendRewardsArray = hashTable["InviteFriendRewards"] as ArrayList;
            for (int i = 0; i < InviteFriendRewardsArray.Count; i++)
            {
                InviteFriendRewards.Add(DailyRewardEntity.CreateFromJSON(InviteFriendRewardsArray[i] as Hashtable));
            }
        }
        else
        {
            // Defaults: 100 coins, 5 diamonds and 1 PvP ticket, in that order.
            DailyRewardEntity coinsReward = new DailyRewardEntity();
            coinsReward.Type = EnumRewards.Coins;
            coinsReward.Param = 100;
            InviteFriendRewards.Add(coinsReward);

            DailyRewardEntity diamondReward = new DailyRewardEntity();
            diamondReward.Type = EnumRewards.Diamonds;
            diamondReward.Param = 5;
            InviteFriendRewards.Add(diamondReward);

            DailyRewardEntity pvpTicket = new DailyRewardEntity();
            pvpTicket.Type = EnumRewards.PvpTicket;
            pvpTicket.Param = 1;
            InviteFriendRewards.Add(pvpTicket);           
        }
	}
}
