/*
 * Holds the string keys that AudioManager looks up in its clip and volume dictionaries. Each value
 * must match, in exact case, the Key of an entry in AudioManager.SoundEffectsArray, or the lookup
 * throws KeyNotFoundException. Single names are played directly. The arrays are pools from which
 * PlayGoal and PlaySaved pick one entry with Random.Range(0, Length), so adding or removing a name
 * changes the choice without other edits. An empty array would make index 0 out of range.
 */
using UnityEngine;

public class SoundEffects
{
	public const string OrbCombo_01 = "OrbCombo_01";
	public const string OrbCombo_01_2 = "OrbCombo_01_2";
	public const string OrbCombo_02 = "OrbCombo_02";
	public const string OrbCombo_03 = "OrbCombo_03";
	public const string StaminaBottleCombo = "StaminaBottleCombo";
	public const string Whistle = "Whistle";
	public const string Whistle2 = "Whistle2";
	public const string MatchFinished = "MatchFinished";
	public const string CoinRotation = "CoinRotation";
	public const string CoinSelection = "CoinSelection";
	public const string GoalKick = "Gameplay_Goal_Kick";
	public const string GoalBallSpin = "Goal_BallSpin";
	public const string GoalHitNetSpin = "Goal_HitNet_Spin";
	public const string GoalBallBounce = "Goal_Ball_Bounce";
	
	public static string[] OrbSelections = {"OrbSelection_01", "OrbSelection_02", "OrbSelection_03", "OrbSelection_04", "OrbSelection_05",
		"OrbSelection_06", "OrbSelection_07", "OrbSelection_08", "OrbSelection_09", "OrbSelection_10"};
	
	/// <summary>
	/// One nine-entry array holds four ShootingLight names followed by five ShootingExtraLight
	/// names.
	/// </summary>
	public static string[] ShootingLight = {"ShootingLight_01", "ShootingLight_02", "ShootingLight_03",
		"ShootingLight_04", "ShootingExtraLight_01", "ShootingExtraLight_02", "ShootingExtraLight_03", "ShootingExtraLight_04", "ShootingExtraLight_05"};
	
	public static string[] ShootingMedium = {"ShootingMedium_01", "ShootingMedium_02", "ShootingMedium_03",
		"ShootingMedium_04"};
	
	/// <summary>
	/// PlayGoal picks one of these four before the crowd reaction; for example, Random.Range(0, 4)
	/// returning 2 plays VOC_Goal_03.
	/// </summary>
	public static string[] VOCGoal = {"VOC_Goal_01", "VOC_Goal_02", "VOC_Goal_03", "VOC_Goal_04"};
	/// <summary>
	/// PlaySaved draws from these two names the same way, because Random.Range(0, 2) yields only 0
	/// or 1.
	/// </summary>
	public static string[] VOCSaved = {"VOC_Saved_02", "VOC_Saved_03"};

	public static string[] CharacterBlocking = {"CharacterBlocking_01", "CharacterBlocking_02", "CharacterBlocking_03",
		"CharacterBlocking_04", "CharacterBlocking_05"};

	// Supporters
	public static string[] SupportersGoalSuccessSmall = {"GoalSuccessSmall_01", "GoalSuccessSmall_02", "GoalSuccessSmall_03",
		"GoalSuccessSmall_04", "GoalSuccessSmall_05", "GoalSuccessSmall_06", "GoalSuccessSmall_09"};
	
	/// <summary>
	/// The SupportersGoalSuccess arrays follow PlayGoal's stadiumType: 2 takes Large, 1 takes
	/// Medium and any other value takes Small. All three hold seven names, so Random.Range(0, 7)
	/// picks the index.
	/// </summary>
	public static string[] SupportersGoalSuccessMedium = {"GoalSuccessMed_01", "GoalSuccessMed_02", "GoalSuccessMed_03",
		"GoalSuccessMed_04", "GoalSuccessMed_05", "GoalSuccessMed_06", "GoalSuccessMed_07"};

	public static string[] SupportersGoalSuccessLarge = {"GoalSuccessLarge_01", "GoalSuccessLarge_02", "GoalSuccessLarge_05",
		"GoalSuccessLarge_07", "GoalSuccessLarge_08", "GoalSuccessLarge_09", "GoalSuccessLarge_10"};

	/// <summary>
	/// PlaySaved uses the GoalFail arrays with the same stadiumType mapping. Their sizes differ
	/// (three, seven and five), and each draw uses its own array's Length.
	/// </summary>
	public static string[] SupportersGoalFailSmall = {"GoalFailSmall_01", "GoalFailSmall_02", "GoalFailSmall_05"};
	public static string[] SupportersGoalFailMedium = {"GoalFailMed_01", "GoalFailMed_02", "GoalFailMed_03",
		"GoalFailMed_04", "GoalFailMed_05", "GoalFailMed_06", "GoalFailMed_07"};
	
	public static string[] SupportersGoalFailLarge = {"GoalFailLarge_01", "GoalFailLarge_02", "GoalFailLarge_03",
		"GoalFailLarge_04", "GoalFailLarge_06"};
	
	// End supporters
	public static string[] StarSegment = {"StarSegment_01", "StarSegment_02", "StarSegment_03", "StarSegment_04", "StarSegment_05"};
	
	public static string[] IndicatorGrow = {"IndicatorGrow_01", "IndicatorGrow_02", "IndicatorGrow_03", "IndicatorGrow_04", "IndicatorGrow_05", "IndicatorGrow_06"};
	
	/// <summary>
	/// The order is fast, medium, slow, the same three speeds as the CharacterRunning arrays below,
	/// which hold ten variants each.
	/// </summary>
	public static string[] Running = {"CharacterRunningFast", "CharacterRunningMedium", "CharacterRunningSlow"};
	
	public static string[] GoalkeeperReaction = {"GoalkeeperReaction_01", "GoalkeeperReaction_03"};
	
	public static string[] CharacterRunningFast = {"CharacterRunningFast_01", "CharacterRunningFast_02", "CharacterRunningFast_03",
		"CharacterRunningFast_04", "CharacterRunningFast_05", "CharacterRunningFast_06", "CharacterRunningFast_07",
		"CharacterRunningFast_08", "CharacterRunningFast_09", "CharacterRunningFast_10"};
	
	public static string[] CharacterRunningMedium = {"CharacterRunningMedium_01", "CharacterRunningMedium_02", "CharacterRunningMedium_03",
		"CharacterRunningMedium_04", "CharacterRunningMedium_05", "CharacterRunningMedium_06", "CharacterRunningMedium_07",
		"CharacterRunningMedium_08", "CharacterRunningMedium_09", "CharacterRunningMedium_10"};
	
	public static string[] CharacterRunningSlow = {"CharacterRunningSlow_01", "CharacterRunningSlow_02", "CharacterRunningSlow_03",
		"CharacterRunningSlow_04", "CharacterRunningSlow_05", "CharacterRunningSlow_06", "CharacterRunningSlow_07",
		"CharacterRunningSlow_08", "CharacterRunningSlow_09", "CharacterRunningSlow_10"};
	
	/// <summary>
	/// From here on the fields are static rather than const, but they are looked up the same way.
	/// AudioManager sets its crowd loop from SupportersIdleClips, not through the SupportersIdle
	/// key.
	/// </summary>
	public static string StarFlyIn = "StarFlyIn";
	public static string SupportersIdle = "SupportersIdle";
	public static string PassivePower = "PassivePower";
	
	// PowerUps
	public static string PowerupFreekick1 = "PowerupFreekick1";
	/// <summary>
	/// A powerup key passed to PlaySFX plays at the volume stored for it in SoundEffectsArray.
	/// </summary>
	public static string PowerupFreekick2 = "PowerupFreekick2";
	public static string PowerupMagic = "PowerupMagic";
	public static string PowerupMagic2 = "PowerupMagic2";
	public static string PowerupReshuffle = "PowerupReshuffle";
	public static string PowerupInjury = "PowerupInjury";
	public static string PowerupTime = "PowerupTime";
	public static string PowerupInjuryStars = "PowerupInjuryStars";
	
	public static string CharacterRunning = "CharacterRunning";
	
	// VOCs:
	
	public static string VOCExtraTime = "VOC_ExtraTime";
	/// <summary>
	/// A key missing from SoundEffectsArray fails only when PlaySFX actually looks it up, which it
	/// skips while IsSFXEnabled is false.
	/// </summary>
	public static string VOCReShuffle = "VOC_ReShuffle";
	public static string VOCFreeKick = "VOC_FreeKick";
	public static string VOCMagicSkill = "VOC_MagicSkill";
	public static string VOCMinorInjury = "VOC_MinorInjury";
	public static string VOCHeadsOrTails = "VOC_HeadsOrTails";
	public static string VOCHeads = "VOC_Heads";
	public static string VOCTails = "VOC_Tails";
	public static string VOCFirstHalf = "VOC_FirstHalf";
	public static string VOCSecondHalf = "VOC_SecondHalf";
	public static string VOCYourKickOff = "VOC_YourKickOff";
	public static string VOCOpponentsKickOff = "VOC_OpponentsKickOff";
	public static string VOCFinalWhistle = "VOC_FinalWhistle";
	public static string VOCHalfTime = "VOC_HalfTime";
	public static string VOCWinner = "VOC_Winner";
	public static string VOCYouWin = "VOC_YouWin";
	public static string VOCYouLose = "VOC_YouLose";

	// Menus:
	public static string MenusButton_01 = "Menus_Button_01";
	/// <summary>
	/// PlayButtonSFX names MenusButton_01 to 04 in a four-case switch over Random.Range(0, 4), so a
	/// fifth button sound needs both a new case and a wider range.
	/// </summary>
	public static string MenusButton_02 = "Menus_Button_02";
	public static string MenusButton_03 = "Menus_Button_03";
	public static string MenusButton_04 = "Menus_Button_04";
	public static string MenusPopupOn = "Menus_PopupOn";
	public static string MenusPopupOff = "Menus_PopupOff";
	public static string MenusSoftCurrencySpent = "Menus_SoftCurrency_Spent";
	public static string MenusHardCurrencySpent = "Menus_HardCurrency_Spent";
	public static string MenusHardCurrencyGained = "Menus_HardCurrency_Gained";
	public static string MenusNewPlayerCheer = "Menus_NewPlayer_Cheer";
	public static string MenusNewPlayerContractSign = "Menus_NewPlayer_ContractSign";
	public static string MenusNewPlayerContractUnfold = "Menus_NewPlayer_ContractUnfold";
	public static string MenusNewPlayerRun01 = "Menus_NewPlayer_Run01";
	public static string MenusNewPlayerRun02 = "Menus_NewPlayer_Run02";
	public static string MenusNewPlayerScoutSurprised = "Menus_Newplayer_ScoutSuprised";
	public static string MenusNewPlayerStars = "Menus_NewPlayer_Stars";
	public static string MenusNewPlayerTransitionWoosh01 = "Menus_NewPlayer_TransitionWoosh_01";
	public static string MenusNewPlayerTransitionWoosh02 = "Menus_NewPlayer_TransitionWoosh_02";
	public static string MenusNewPlayerTransitionWoosh03 = "Menus_NewPlayer_TransitionWoosh_03";
	public static string MenusNewPlayerTransitionWoosh04 = "Menus_NewPlayer_TransitionWoosh_04";
	public static string MenusBuilding = "Menus_Building";
	public static string MenusBuildingUnlock = "Menus_BuildingUnlock";
	public static string MenusAchievement = "Menus_Achievement";
	
	// Music:
	public static string MenusMusic = "MenusMusic";
	/// <summary>
	/// Music keys go to SetMusic, FadeInMusic or FadeBetweenMusicTracks, where the stored volume
	/// becomes the fade target. FadeBetweenMusicTracks compares the key's clip with audio.clip, so
	/// two keys mapped to the same clip count as the same track.
	/// </summary>
	public static string GameplayMusic = "GameplayMusic";
	public static string GoalOpportunity = "GoalOpportunity";
	public static string KickOffMusic = "KickOffMusic";
	public static string LevelUpMusic = "LevelUpMusic";
	public static string LevelUp = "LevelUp";
	public static string Electricity = "Electricity";
	public static string NumbersScrolling = "NumbersScrolling";
	
	/// <summary>
	/// Like every static field here, this can be reassigned at run time, which changes the key used
	/// by later lookups.
	/// </summary>
	public static string ErrorGeneric = "ErrorGeneric";
}
