/*
 * Holds the game's fixed values in one place: board size and combo thresholds, animation and turn
 * timings, storage key texts, resource paths, scene names and keys for external services. Nearly
 * all members are const, so their values are copied into calling code when it is built. The few
 * static fields (MatchHalfTime, MaxLevel, the colors, the achievement prefixes,
 * RewardAnimationTimeStep) are read at run time and can be reassigned. Three members do work
 * instead of holding a value: two methods forward an index or level to data classes, and
 * MatchEnergyPrice reads the current map's energy cost on every access.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Not marked static, yet every member is static or const, so nothing here needs an instance.
/// </summary>
public class Constants
{
    public const float HealStaminaPerGem = 0.09f;
    /// <summary>
    /// The board is BoardWidth by BoardHeight cells, 7 × 6 = 42 cells in all.
    /// </summary>
    public const int BoardWidth = 7;
    public const int BoardHeight = 6;
    public const int MinNumberOfOrbsToBreak = 3;
    /// <summary>
    /// A static field, not const, so it can be changed at run time and callers see the new value on
    /// their next read.
    /// </summary>
    public static int MatchHalfTime = 5;
    public const int MatchProgressElements = 6;
    public const int HintsAvailable = 3;
    public const int DistanceToPassBallOnGoalkeeping = 3;
    public const int AmountOfComboRequiredToDoGoalAgainstDefender = 5;
    /// <summary>
    /// Also a static field, unlike the const tuning values around it, so it can be reassigned while
    /// the game runs.
    /// </summary>
    public static int MaxLevel = 100;
    public const float IncreaseDifficultyPowerPerMatch = 0.5f;
    public const float IncreaseDifficultyStaminaPerMatch = 0.5f;
    /// <summary>
    /// Color is a struct, so reading one of these static fields gives the caller its own copy; only
    /// assigning the field itself changes the color for every later reader.
    /// </summary>
    public static Color SecondHalfColor = Color.red;
    /// <summary>
    /// Opaque white and opaque red, written as components in the 0 to 1 range that Color uses.
    /// </summary>
    public static Color StaminaBarDefaultColor = new Color(1f, 1f, 1f, 1f);
    public static Color StaminaBarDecreaseColor = new Color(1f, 0f, 0f, 1f);
    public const int defaultMatchTime = 10;

    public const float TimeDecreaseAfterTurn = 1f;
    public const float TimeOnChangeStamina = 0.5f;
    /// <summary>
    /// Selected orbs are scaled 2.5% larger than released ones, 1.025 against 1.
    /// </summary>
    public const float OrbSelectedScale = 1.025f;
    public const float OrbReleasedScale = 1f;
    public const float OrbSelectScaleAnimationTime = 0.15f;
    public const float OrbGoBackToPlaceTime = 0.2f;
    public const float OrbRemoveAnimationTime = 0.25f;
    public const float OrbMoveDownTime = 0.25f;
    public const float OrbSpawnTime = 0.25f;

    public const float ShowComboAnimationTime = 0.2f;
    public const float DisplayComboAnimationTime = 0.15f;
    public const float HideComboAnimationTime = 0.15f;

    public const float BoardOverlayShowHideAnimationSpeed = 0.25f;

    public const float PitchMoveSpeed = 0.5f;

    public const float ShowHidePausePopupAnimationTime = 0.3f;
    public const float ShowHideMessageAnimationTime = 0.5f;

    public const float DelayToShowEndOfTurnTimer = 3.0f;
    public const float EndOfOrbTurnTime = 3.0f;

    public const float PlayerEnterFieldAnimationTime = 0.75f;
    public const float PlayerExitFieldAnimationTime = 1.0f;
    /// <summary>
    /// Evaluates to 0.5 at build time, half of PlayerExitFieldAnimationTime; the leading zero in
    /// 01.0f is an ordinary decimal digit with no effect on the value.
    /// </summary>
    public const float PlayerExitFieldAnimationTime2 = 01.0f/2.0f;
    public const float PlayerPassBallAnimationTime = 0.25f;
    /// <summary>
    /// Static field initializers run in text order, so this prefix is set before the three derived
    /// prefixes below read it.
    /// </summary>
    public static string AchievementsPrefix = "com.squareenix.puzzleSoccer.";
    /// <summary>
    /// Each derived prefix is joined once when the class initializes, so reassigning
    /// AchievementsPrefix later leaves these three unchanged.
    /// </summary>
    public static string AchievementsPrefixProgress = AchievementsPrefix + "progress.";
    public static string AchievementsPrefixRewardClaimed = AchievementsPrefix + "claimed.";
    public static string AchievementsPrefixCompleted = AchievementsPrefix + "completed.";

    /// <summary>
    /// Inactive orbs use half-intensity gray at full alpha, against plain white for active ones.
    /// </summary>
    public static Color InactiveOrb = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static Color ActiveOrb = Color.white;

    public const float TimeToRemoveOrbs = 2.0f;
    public const float TimeToRemoveOneOrb = 0.05f;
    public const int MaxPlayersOnSecondLane = 1;
    /// <summary>
    /// Together with MinNumberOfOrbsToBreak these form ascending thresholds of 3, 6 and 9; a group
    /// of 7 orbs is at least the medium minimum but below the big one.
    /// </summary>
    public const int MinOrbsToBigCombo = 9;
    public const int MinOrbsToMediumCombo = 6;
    /// <summary>
    /// Static rather than const, so this step can be tuned at run time.
    /// </summary>
    public static float RewardAnimationTimeStep = 0.08f;

    public const int NumberOfRarities = 6;
    /// <summary>
    /// Whole-number percentages: 25 and 50 rather than 0.25 and 0.5.
    /// </summary>
    public const int TrainingPercentBonusForTheSamePosition = 25;
    public const int TrainingPercentBonusForTheSameCard = 50;
    public const float NotEnoughHCPopupCooldown = 300f;
    public const int EvolutionProgressForEachLevel = 100;

    /// <summary>
    /// Passes index straight to OrbsGenerationProbabilitiesData and returns its array unchanged. No
    /// range check happens here, so whatever that class does with an out-of-range index is what
    /// callers get.
    /// </summary>
    public static float[] GetGenerationProbabilities(int index)
    {
        return OrbsGenerationProbabilitiesData.OrbGenerationProbabilities(index);
    }


    /// <summary>
    /// Same forwarding pattern for the opponent, keyed by level and returning a list of IntAndFloat
    /// entries.
    /// </summary>
    public static List<IntAndFloat> GetOpponentOrbGenerationMatrix(int level)
    {
        return EnemyMatchingData.EnemyTeamMatchingMatrix(level);
    }

    /// <summary>
    /// Not cached: each read goes through SharedManager.Instance to the current map data, so the
    /// price follows whichever map is current. Both Instance and CurrentMapData must be set before
    /// this is read.
    /// </summary>
    public static int MatchEnergyPrice
    {
        get
        {
            return SharedManager.Instance.CurrentMapData.EnergyCost; 
        }
    }

    /// <summary>
    /// Unlike MatchEnergyPrice, this cost is fixed at 1 and does not depend on the current map.
    /// </summary>
    public const int PVPMatchEnergyPrice = 1;

    public const float MergedStatsValue = 0.65f;

    public const string MoreGamesURL = "https://itunes.apple.com/artist/example-publisher/id000000000?mt=8";
    public const string NewsURL ="http://www.publisher.example";

    /// <summary>
    /// From here on most strings are key texts. Whoever reads or writes under a key uses only the
    /// value, so renaming a member is harmless, but editing a value changes the key itself.
    /// </summary>
    public const string PlayerPrefsLocalLeaderboardsScores = "PlayerPrefsLocalLeaderboardsScores";

    /// <summary>
    /// Energy and PVP energy each have a maximum key, a current value key and a date key.
    /// </summary>
    public const string SaveMaxEnergyPrefix = "MaxEnergy";
    public const string SaveMaxPvpEnergyPrefix = "MaxPvpEnergy";
    public const string SaveEnergyPrefix = "Energy";
    public const string SaveEnergyDatePrefix = "EnergyDate";
    public const string SavePVPEnergyPrefix = "PVPEnergy";
    public const string SavePVPEnergyDatePrefix = "PVPEnergyDate";


    public const string OptionsIsMusicEnabled = "MusicEnabled";
    public const string OptionsIsSFXEnabled = "SFXEnabled";
    public const string OptionsIsPushesEnabled = "PushesEnabled";

    /// <summary>
    /// Formation and global inventory each pair a main key with a backup key that adds a _backup
    /// suffix to the same text.
    /// </summary>
    public const string PlayerFormation = "PlayerFormation";
	public const string PlayerFormationBackup = "PlayerFormation_backup";
    public const string PlayerGlobalInventory = "GlobalInventory";
    public const string PlayerGlobalInventoryBackup = "GlobalInventory_backup";
    public const string PlayerSelectedFormation = "PlayerSelectedFormation";
    public const string PlayerNumberOfFormations = "PlayerNumberOfFormations";
    public const string PlayerCardLastID = "PlayerCardLastID";

    public const int PlayersFormationMaxCount = 5;

    /// <summary>
    /// Reference screen in pixels, 640 × 1136; 1136 / 640 = 1.775, just under 16:9.
    /// </summary>
    public const float IPhone5ScreenHeight = 1136;
    public const float IPhone5ScreenWidth = 640;
    // Toolkit uses 16:9 resolution for iPhone5
    public const float IPhone5ScreenWidthToolkit = 35.5f;
    /// <summary>
    /// Derived from the width: 35.5 × 16 / 9 = 63.111..., cut to five decimals.
    /// </summary>
    public const float IPhone5ScreenHeightToolkit = 63.11111f;

    //Prefab paths
    public const string MapAvatarControllerPrefabPath = "Prefabs/StadiumAvatars/MapAvatarObject";
    /// <summary>
    /// Prefab locations are folder-style paths written without file extensions.
    /// </summary>
    public const string PVPPlayerUIControllerPrefab = "Prefabs/UIItems/PvpPlayerContent";
    public const string WeeklyCupPairUIControllerPrefab = "Prefabs/UIItems/WeeklyCupPairUI";


    public const string MoneyPackagePrefabPath = "Prefabs/ShopsPackages/MoneyPackage";
    public const string PowerupShopItemPrefabPath = "Prefabs/ShopsPackages/PowerupShopItem";
    public const string BundleShopItemPrefabPath = "Prefabs/ShopsPackages/BundleItem";
    public const string BundleComponentPrefabPath = "Prefabs/ShopsPackages/BundleComponent";
    /// <summary>
    /// Same DefaultJsonFiles folder as the data paths further down; their bare names reappear as
    /// Web_BundlesJsonPath and Web_GemPacksJsonPath.
    /// </summary>
    public const string JsonBundlesPath = "DefaultJsonFiles/bundles";
    public const string JsonGemPacksPath = "DefaultJsonFiles/gem_packs";
    public const int BundleScoutingPassNumberOfGemsInPackage = 6;

    public const string FreeGemsLogInFacebookPrefabPath = "Prefabs/ShopsPackages/LogInFacebook";
    public const string FreeGemsFollowOnFacebookPrefabPath = "Prefabs/ShopsPackages/FollowOnFacebook";
    public const string FreeGemsWatchAdsPrefabPath = "Prefabs/ShopsPackages/WatchAds";
    public const string FreeGemsCheckPartnersPrefabPath = "Prefabs/ShopsPackages/CheckPartners";
    public const string FreeGemsSeparatorPath = "Prefabs/ShopsPackages/FreeGemsSeparator";

    public const string TutorialPlayerOverlayPrefabPath = "Prefabs/Players/TutorialPlayerOverlay";
    public const string TutorialFingerPointerPrefabPath = "Prefabs/TutorialFingerPointer";
    
    /// <summary>
    /// Hard and soft currency each keep four parallel keys (balance, earned, bought, spent), all
    /// built on the same root text.
    /// </summary>
    public const string SaveHardCurrencyPrefix = "HardCurrency";
    public const string SaveHardCurrencyEarnedPrefix = "HardCurrencyEarned";
    public const string SaveHardCurrencyBoughtPrefix = "HardCurrencyBought";
    public const string SaveHardCurrencySpentPrefix = "HardCurrencySpent";
    
    public const string SaveSoftCurrencyPrefix = "SoftCurrency";
    public const string SaveSoftCurrencyEarnedPrefix = "SoftCurrencyEarned";
    public const string SaveSoftCurrencyBoughtPrefix = "SoftCurrencyBought";
    public const string SaveSoftCurrencySpentPrefix = "SoftCurrencySpent";
    
    public const string SaveTotalIAPsPrefix = "TotalIAPs";
    
    /// <summary>
    /// An overall item count key plus SC and HC variants built on the same root.
    /// </summary>
    public const string SaveTotalItemsPrefix = "TotalItems";
    public const string SaveTotalItemsSCPrefix = "TotalItemsSC";
    public const string SaveTotalItemsHCPrefix = "TotalItemsHC";
    
    public const string SavePVPWinsPrefix = "PVPWins";
    public const string SavePVPDrawsPrefix = "PVPDraws";
    public const string SavePVPLossPrefix = "PVPLoss";
    
	public const string SaveToursWonPrefix = "ToursWon";

    /// <summary>
    /// One key per scouting currency tier: bronze, silver and gold.
    /// </summary>
    public const string SaveScoutingBronzeCurrencyPrefix = "ScoutingBronzeCurrency";
    public const string SaveScoutingSilverCurrencyPrefix = "ScoutingSilverCurrency";
    public const string SaveScoutingGoldCurrencyPrefix = "ScoutingGoldCurrency";

    public const string SaveSeqNumPrefix = "SeqNum";
    public const string SaveMatchesPlayedPrefix = "MatchesPlayed";
    public const string SaveMatchesPlayedSinceLastAdPrefix = "MatchesPlayedSinceLastAd";
    /// <summary>
    /// Each rank has its own current key and past key.
    /// </summary>
    public const string SaveCurrentWRank = "CurrentWRank";
    public const string SavePastWRank = "PastWRank";

    public const string SaveCurrentFRank = "CurrentFRank";
    public const string SavePastFRank = "PastFRank";
    
    public const string SaveIsFirstLaunch = "IsFirstLaunch";
    /// <summary>
    /// The key text is spelled differently from the member name, and anything matching on the key
    /// uses the text as written.
    /// </summary>
    public const string SaveTotalGatchaPlayersAcquired = "TotalGatchPlayersAcquired";
    
    public const string YouthAcademyActivated = "YouthAcademyActive";
    public const string YouthAcademyNextRewardDate = "YouthAcademyNextRewardDate";
    public const string YouthAcademyDay = "YouthAcademyDay";
    public const string YouthAcademyClaimedDay = "YouthAcademyClaimedDay";
    public const string YouthAcademyPlayerJsonDay = "YouthAcademyPlayerJsonDay";
    
    public const string WatchAdNextRewardDate = "WatchAdNextRewardDate";
    
    public const string AdsWatchedLast4Hours = "AdsWatchedLast4Hours";
    
    public const string LastNotEnoughHCDate = "LastNotEnoughHCDate";
    public const string LastNotEnoughHCItem = "LastNotEnoughHCItem";
    
    public const string LastIAPDate = "LastIAPDate";

    public const string TotalTimePlayed = "TotalTimePlayed";
    public const string TotalTimePlayedOnline = "TotalTimePlayedOnline";
    //Online constants
    public const string SquadCapacity = "SquadCapacity";
    public const string FriendEnergyItemPrefabPath = "Prefabs/UIItems/FriendEnergyItem";
    public const string FacebookDuelItemPrefabPath = "Prefabs/UIItems/FriendDuelItem";

    /// <summary>
    /// These keys carry a Save_ prefix inside the text itself, while most other save keys in this
    /// class have none.
    /// </summary>
    public const string SaveTeamName = "Save_TeamName";
    public const string LastDailyRewardDay = "Save_LastDailyRewardDay";
    public const string NextDailyRewardData = "Save_NextDailyRewardData";

    public const string NextTournamentAvailableDate = "NextTournamentAvailableDate";
    public const string CurrentTournamentStage = "CurrentTournamentStage";
    public const string IsStillInTournament = "IsStillInTournament";

    public const string NextTournamentDate = "NextTournamentDate";
    public const string WasLastPVPMatchWon = "WasLastPVPMatchWon";
    /// <summary>
    /// Ends in an underscore, like SaveFriendsInvited, SaveFriendsInvitedAndRewarded and
    /// PowerUpQuantityPrefix, so any text appended to it stays separated from the root.
    /// </summary>
    public const string TournamentOpponentProfiles = "TournamentOpponentProfiles_";
    public const string TournamentOpponentRelationID = "TournamentOpponentRelationID";

    public const string UniqueUserIDString = "UniqueUserID";

    public const string SaveDisclaimerAccepted = "Save_DisclaimerAccepted";

    public const string SaveRoadblockActive ="Save_RoadblockActive";
    public const string SaveRoadblockStadiumID ="Save_RoadblockStadiumID";
    public const string SaveRoadblockType ="Save_RoadblockType";
    
    public const string SaveIsFirstFacebookLogin ="Save_FirstFacebookLogin";
    //Head to head history
    public const string SaveHeadToHeadRecords = "Save_HeadToHeadRecords";
    public const string SaveFriendsInvited = "SaveFriendInvited_";
    /// <summary>
    /// Counter key for the per-friend keys; unlike them, it has no trailing underscore.
    /// </summary>
    public const string SaveFriendsInvitedCounter = "SaveFriendInvitedCounter";
    public const string SaveFriendsInvitedAndRewarded = "SaveFriendInvitedAndRewarded_";
    /// <summary>
    /// Kept distinct from SaveFriendsInvitedCounter, so each counter has its own stored value.
    /// </summary>
    public const string SaveFriendsInvitedAndRewardedCounter = "SaveFriendInvitedAndRewardedCounter";
    public const string SaveStarterPackBought = "SaveStarterPackBought";
    public const string SaveiOSLocalNotificationsEnabled = "SaveiOSLocalNotificationsEnabled";
    //Json path locations
    public const string DefaultJsonInventoryPath = "DefaultJsonFiles/default_inventory";
    public const string AllPlayersDataJsonPath = "DefaultJsonFiles/all_players_data";
    public const string AllOpponentsDataJsonPath = "DefaultJsonFiles/all_opponents_data";
    public const string ClothesDataJsonPath = "DefaultJsonFiles/evolution_clothes";
    public const string ClothesOffsetDataJsonPath = "DefaultJsonFiles/clothes_offset";
    public const string AllLevelsDataJsonPath = "DefaultJsonFiles/all_levels_data";
    public const string SettingsDataJsonPath = "DefaultJsonFiles/settings_data";
    public const string PVPLevelsDataJsonPath = "DefaultJsonFiles/pvp_levels_data";
    public const string XPLevelDataJsonPath = "DefaultJsonFiles/xp_level_data";
    public const string AIMatchingJsonPath = "DefaultJsonFiles/ai_matching_data";
    public const string AllTutorialSteps = "DefaultJsonFiles/tutorial_data";
    public const string GemGenerationJsonPath = "DefaultJsonFiles/gem_generation_probabilities_data";
    public const string NationalitiesNamesJsonPath = "DefaultJsonFiles/nationalities_names_data";
    public const string DefaultJsonOpponentFormationPath = "DefaultJsonFiles/default_opponent_formation";

    /// <summary>
    /// Each Web_ name is the file-name part of a DefaultJsonFiles path, as with default_inventory.
    /// Clothes, clothes offset, tutorial and default opponent formation have no Web_ counterpart,
    /// so renaming one of the other local files means checking its Web_ twin.
    /// </summary>
    public const string Web_JsonInventoryPath = "default_inventory";
    public const string Web_AllPlayersDataJsonPath = "all_players_data";
    public const string Web_AllOpponentsDataJsonPath = "all_opponents_data";
    public const string Web_AllLevelsDataJsonPath = "all_levels_data";
    public const string Web_SettingsDataJsonPath = "settings_data";
    public const string Web_PVPLevelsDataJsonPath = "pvp_levels_data";
    public const string Web_XPLevelDataJsonPath = "xp_level_data";
    public const string Web_AIMatchingJsonPath = "ai_matching_data";
    public const string Web_GemGenerationJsonPath = "gem_generation_probabilities_data";
    public const string Web_NationalitiesNamesJsonPath = "nationalities_names_data";
    public const string Web_GemPacksJsonPath = "gem_packs";
    public const string Web_BundlesJsonPath = "bundles";


    public const string TrainingItemPrefabPath = "Prefabs/UIItems/TrainingPlayerDetailsUI";
    public const string ResultRewardItemPath = "Prefabs/UIItems/ResultReward";

    /// <summary>
    /// Scene name texts. MainShopSceneName holds ShopScene, so here the member name and the scene
    /// name differ.
    /// </summary>
    public const string CreditsSceneName = "CreditsScene";
	public const string EmptySceneName = "EmptyScene";
    public const string FacebookSceneName = "FacebookScene";
    public const string FormationSceneName = "FormationScene";
    public const string GameplaySceneName = "GameplayScene";
    public const string HelpSceneName = "HelpScene";
    public const string LeaderboardsSceneName = "LeaderboardsScene";
    public const string MapSceneName = "MapScene";
    public const string NewsSceneName = "NewsScene";
    public const string OptionsSceneName = "OptionsScene";
    public const string MainShopSceneName = "ShopScene";
    public const string SplashScreenSceneName = "SplashScreenScene";
    public const string ResultScreenSceneName = "ResultScreenScene";
    public const string MatchIntroSceneName = "MatchIntroScene";
    
    public const string NextTournamentDatePrefix = "NextTournamentIn";
    public const string LastTimePlayedInTournament = "LastTimePlayedInTournament";
    
    public const string CurrentlyUnlockedMapIndexPrefix = "CurrentlyUnlockedMapIndex";
    
    /// <summary>
    /// A cache event key and its counter, with MaxVaultCachedEvents as the limit value of 100 next
    /// to them.
    /// </summary>
    public const string SaveVaultCacheEvent = "VaultCacheEvent";
    public const string SaveVaultCacheEventCounter = "VaultCacheEventCounter";
    public const int MaxVaultCachedEvents = 100;
    
    public const string BelviniaAccount = "BelviniaAccount";
    public const string BelviniaPassword = "BelviniaPassword";

    /// <summary>
    /// Both key texts end in Prefix, although the member names do not.
    /// </summary>
    public const string TutorialStep = "TutorialStepPrefix";
    public const string TutorialPvpStep = "TutorialPvpStepPrefix";

    public const float DecreaseOpponentStaminaValue = 0.75f;

    //Powerup
    public const string PowerUpFansSupportPrefabPath = "Prefabs/Powerups/PowerUpFansSupport";

    /// <summary>
    /// A ×2 multiplier paired with a count of 6 turns.
    /// </summary>
    public const float PowerUpFansSupportFurryMultiplier = 2f;
    public const int PowerUpFansSupportTurnsCount = 6;

    /// <summary>
    /// The power-up value is 2 against a default of 1, and multiplying by the default leaves a
    /// value unchanged.
    /// </summary>
    public const float PowerUpStaminaOrbPowerMultiplier = 2f;

    public const float DefaultStaminaOrbPowerMultiplier = 1f;

    public const float StaminaMultiplierOnDoubleBottle = 2f;

    public const string PowerUpQuantityPrefix = "powerUpQuantity_";

    public const float PowerupExtraTimeValue = 3.0f;

    public const string XpKey = "XpKey";

    /// <summary>
    /// Sprite name roots; the outline prefix extends the background prefix with outline_.
    /// </summary>
    public const string MiniPortraitBackgroundPrefix = "SquadSetup_box_";
    public const string MiniPortraitOutlinePrefix = "SquadSetup_box_outline_";
    public const string SpeciializationSpritePrefix = "SquadSetup_Label_";

    /// <summary>
    /// Ends in Pitch_, so a full pitch prefab path is this text plus an appended part.
    /// </summary>
    public const string InGameStadiumPrefabsPrefix = "Prefabs/PlayingFields/Pitch_";

    //External service keys
    
    public const string AdxAppKey = "YOUR_ADX_APP_KEY";
    public const string AdxClientId = "YOUR_ADX_CLIENT_ID";
    public const string AdxAppleItunesId = "YOUR_ITUNES_APP_ID";
    
    public const string AppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";
    public const string AppsFlyerAppID = "YOUR_APPSFLYER_APP_ID";
    public const string AppsFlyerApiKey = "YOUR_APPSFLYER_API_KEY";
    
    public const string SwrveApiKey = "YOUR_SWRVE_API_KEY";
    public const int SwrveGameId = 0;
    public const string SwrveGCMPushNotificationTitle = "Puzzle Soccer";
    public const string FirstLaunchDate = "FirstLaunchDate";

    public const string SwrveGCMSenderId = "YOUR_GCM_SENDER_ID";

    /// <summary>
    /// These id roots end in a separator (level_, pvp.), like boost. and achievement. further down,
    /// so an appended part forms the full id.
    /// </summary>
    public const string SwrveLevelMatchTimeResourceIdStart = "level_";
    public const string SwrvePvpMatchTimeResourceIdStart = "pvp.";
    /// <summary>
    /// The texts moves and gems each appear under two members: this one and
    /// SwrveBoostMovesAttributeName, and SwrveGemPacksAttributeName and SwrveRewardVideoKey.
    /// Editing one member leaves its twin unchanged.
    /// </summary>
    public const string SwrveMatchTimeAttributeName = "moves";
    public const string SwrveObjectiveTypeAttributeName = "objectivetype";
    public const string SwrveObjectiveParamAttributeName = "objectiveparam";
    public const string SwrveRequirementTypeAttributeName = "requirementtype";
    public const string SwrveRequirementParam1AttributeName = "requirement1stparam";
    public const string SwrveRequirementParam2AttributeName = "requirement2ndparam";

    public const string SwrveGemPacksAttributeName = "gems";
    public const string SwrveGemPositionsAttributeName = "position";

    public const string SwrveBoostPriceAttributeName = "price";
    public const string SwrveBundleSavingKey = "save";
    public const string SwrveBoostMovesAttributeName = "moves";
    public const string SwrveBoostResourceIdStart = "boost.";

    /// <summary>
    /// Texts ending in = take a value directly after them, and those starting with &amp; add a
    /// further pair, as in goto= plus a target followed by &amp;tab= plus a tab.
    /// </summary>
    public const string SwrveGiftItemStart = "gift_item=";
    public const string SwrveRewardVideoUid = "video.reward"; 
    public const string SwrveRewardVideoKey = "gems"; 

    public const string SwrveSquadUid = "squad";
    public const string SwrveSlotsPreExpansionKey = "slotsperexpansion";
    public const string SwrveExpansionPriceKey = "expansionprice";
    
    public const string SwrveTrainPlayersUid = "trainplayers";
    public const string SwrvePriceMultiplierKey = "pricemultiplier";

    public const string SwrveAchievementsUidStart = "achievement."; 
    public const string SwrveAchievementsRewardKey = "reward"; 

    public const string SwrveGiftCurrency = "gift_currency";

    public const string SwrveGotoStart = "goto=";
    public const string SwrveGotoTabStart = "&tab=";

    public const string SwrvePurchaseIap = "purchase_iap=";
    public const string SwrvePurchaseItem = "purchase_item=";
    public const string SwrveItemCost = "&item_cost=";

    /// <summary>
    /// Energy and PVP energy get separate ids, while the four keys that follow carry no energy type
    /// in their text.
    /// </summary>
    public const string SwrveEnergyUid = "energy"; 
    public const string SwrvePvpEnergyUid = "pvpenergy"; 
    public const string SwrveEnergyMaxPriceKey = "maxprice"; 
    public const string SwrveEnergyMaxIncreaseKey = "maxincrease"; 
    public const string SwrveEnergyRefillPriceKey = "refillprice"; 
    public const string SwrveEnergyTimeKey = "time"; 

    public const string SwrvePushPermission = "permission=push";
    public const string SwrveFbInvite = "fb=invite";
    
    public const string SwrveEvent = "event=";

    public const string SwrveGoToAdress = "gotoaddress=";

    /// <summary>
    /// XP rewards have four keys (participate, victory, scored goal, clean sheet), while coins have
    /// two.
    /// </summary>
    public const string SwrveRewardXpParticipateKey = "xpparticipate";
    public const string SwrveRewardXpVictoryKey = "xpvictory";
    public const string SwrveRewardXpScoredGoalKey = "xpscoredgoal";
    public const string SwrveRewardXpCleanSheetKey = "xpcleansheet";
    public const string SwrveRewardCoinsParticipateKey = "coinsparticipate";
    public const string SwrveRewardCoinsVictoryKey = "coinsvictory";
    public const string SwrveRewardForcedKey = "forced";
    public const string SwrveRewardPoolKey = "pool";
    public const string SwrveRewardChanceKey = "chance";
    public const string SwrveRewardTypeKey = "rewardtype";
    public const string SwrveRewardParamKey = "rewardparam";
    
    public const string SwrveFbRewardUid = "facebook.rewards";
    
    public const string SwrveOpponentAigkPowerPerLevelKey = "aigkpowerperlevel";
    public const string SwrveOpponentAiPowerPerLevelKey = "aipowerperlevel";
    /// <summary>
    /// This key ends in an underscore and the two footballer keys begin with one, so joining them
    /// around an inserted value leaves one separator on each side.
    /// </summary>
    public const string SwrveOpponentPitchPositionKey = "pitchposition_"; 
    public const string SwrveOpponentFootballerIdKey = "_footballerid"; 
    public const string SwrveOpponentFootballerEvoKey = "_footballerevo"; 

    public const string FbLinkAddress = "http://play.google.com/store/apps/details?id=YOUR_APP_PACKAGE_ID"; 
}
