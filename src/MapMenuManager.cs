/*
 * Drives the scrolling career map scene: it builds the stadium markers, moves the ball along the
 * path when a stadium is unlocked, places the cloud barrier at the end of the current stage, and
 * opens the building menus. Start runs Initialize first, which sets the tutorial stadium indices,
 * records the full content length, builds the stadiums and places the ball. After that it may show
 * the results popup, then applies building locks and places the clouds. Each frame, Update runs
 * gated one-shot checks for daily rewards, player rewards, level-ups, stadium unlocks and gifts.
 * Each check waits while any popup or scene transition is open, so at most one flow starts at a
 * time. Progress indices are read from and written to ParametersManager, and
 * SharedManager.IsNewStadiumUnlocked triggers the unlock sequence.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MapMenuManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake only; a later instance never replaces it.
	/// </summary>
	private static MapMenuManager _instance;
	
	/// <summary>
	/// Stadium indices that end each map stage, with -1 as the start of the first stage. The cloud
	/// barrier sits at the first entry above the player's index. For example, index 30 passes 27
	/// but not 55, so the barrier goes at stadium 55, capped to the last stadium.
	/// </summary>
	private int[] stageTresholds = new int[5] {-1, 27, 55, 81, 999};

	public GameObject MapsContent;
	public List<MapStadiumController> MapStadiums;
	public MapStadiumPrefabController StadiumLargePrefab;
	public MapStadiumPrefabController StadiumLargeFlippedPrefab;
	public MapStadiumPrefabController StadiumMediumPrefab;
	public MapStadiumPrefabController StadiumMediumFlippedPrefab;
	public MapStadiumPrefabController StadiumSmallPrefab;
	public MapStadiumPrefabController StadiumSmallFlippedPrefab;
	
	public tk2dUIScrollableArea MapScrollableArea;

	public tk2dUIItem PlayButton;
	private tk2dBaseSprite PlayButtonSprite;
	public tk2dUIItem TopButton;
	private tk2dBaseSprite TopButtonSprite;
	
	public GameObject CloudsLock;
	public tk2dTextMesh ComingSoonLabel;
	
	private bool _isWhileSwipe;
	public NewPlayersController NewPlayers;
	public SquadController Squad;
	private tk2dBaseSprite _overlaySprite;
	
	public MatchIntroPopupController MatchIntroPopup;
	
	/// <summary>
	/// Makes gifts get requested at most once for each load of this scene.
	/// </summary>
	private bool _giftChecked;
	
	/// <summary>
	/// Set before the scene loads to ask for the results popup. It is cleared as soon as the popup
	/// is shown, so the popup appears only once.
	/// </summary>
	public static bool LoadResultScreen;

	public GameObject Tutorial_NewPlayersMask;
	public GameObject Tutorial_SquadManagementMask;
	public GameObject Tutorial_ShopMask;
	public GameObject Tutorial_TrainingMask;
	public GameObject Tutorial_AchievementsMask;
	public GameObject Tutorial_PvpMask;
	public GameObject Tutorial_MapOverlay;
	
	public BuildingController NewPlayersBuilding;
	public BuildingController SquadBuilding;
	public BuildingController ShopBuilding;
	public BuildingController AcheivementsBuilding;
	public BuildingController TrainingGroundsBuilding;
	public BuildingController PvpBuilding;
	
	public BuildingExlamationMarkController achievementsExclamationMark;
	public BuildingExlamationMarkController pvpExclamationMark;
	
	public GameObject TutorialTouchBlocker;
	
	/// <summary>
	/// Content length recorded in Initialize, before any later change. Cloud placement uses it
	/// through GetAbsoluteStadiumScrollValue.
	/// </summary>
	public float MaxContentLength;
	
	/// <summary>
	/// Stadium index where the cloud barrier currently stands, set by SetCloudsLockPosition and
	/// UnlockStadiumAnimation.
	/// </summary>
	private int currentLastStadium;

	private int currStad;

	public static bool _isFirstLaunch = true;

	public static MapMenuManager Instance
	{
		get
		{
			return _instance;
		}
	}
	
    private void Awake()
	{
		// Keeps the first instance registered; a duplicate leaves Instance unchanged.
		if (_instance != null) return;
			
		_instance = this;
	}
	
	public void Start()
	{
		// The blocker starts inactive whenever the scene opens.
		TutorialTouchBlocker.SetActive(false);
		_giftChecked = false;

		_overlaySprite = SceneChangeManager.Instance.OverlayBG.GetComponent<tk2dBaseSprite>();

		// Initialize runs before the result screen, so the stadiums and ball exist before
		// ShowResultScreen scrolls to them.
		Initialize();
		GameGlobals.CurrentManager = this;
		
		_LoadResultScreen();

		CheckLockedBuildings();
		
		SetCloudsLockPosition();

		// The exclamation mark appears only when the achievements building is unlocked and at
		// least one achievement is unclaimed.
		if ((!AcheivementsBuilding.IsLocked) && (AchievementsManager.Instance.GetNumberOfUnclaimed() > 0))
			MapMenuManager.Instance.achievementsExclamationMark.SetBuildingState(true);
		else
			MapMenuManager.Instance.achievementsExclamationMark.SetBuildingState(false);
		
		AudioManager.Instance.FadeInMusic(SoundEffects.MenusMusic, 3f);
	}
	
	/// <summary>
	/// The tutorial is notified of the finished match first, because that notification can decide
	/// whether the results screen is allowed yet.
	/// </summary>
	private void _LoadResultScreen()
	{
		if (!LoadResultScreen) {
			return;
		}
		
		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.FinishMatch, false);
		if (!TutorialManager.Instance.ResultScreenIsAvailable)
			return;
		
		ShowResultScreen();
	}
	
	/// <summary>
	/// Public so a later caller can show a deferred results screen while the flag is still set. It
	/// jumps the map instantly, with no tween, to the last unlocked stadium.
	/// </summary>
	public void ShowResultScreen(bool handleAchievements = true)
	{
		if (!LoadResultScreen) return;
		LoadResultScreen = false;
		
		HUDManager.Instance.RegisterPopup(ResultsPopupController.Instance.HidePopup);
		ResultsPopupController.Instance.SetMatchResult(handleAchievements);
		ResultsPopupController.Instance.ShowPopup();
		ShowStadiumOnMap(ParametersManager.Instance.LastUnlockedStadiumIndex, true);
	}
	
	/// <summary>
	/// Once the tutorial is completed every building is unlocked; before that, each building
	/// follows its own tutorial unlock step.
	/// </summary>
	public void CheckLockedBuildings()
	{
		if (TutorialManager.Instance.TutorialIsCompleted)
		{
			LockAllBuildings(false);
		}
		else
		{
			SetBuildingsStateFromTutorial();
		}
	}
	
	private void SetBuildingsStateFromTutorial()
	{
		NewPlayersBuilding.IsLocked 	= TutorialManager.Instance.BuildingIsLocked(TutorialUnlockBuilding.Unlock_NewPlayersBuilding);
		SquadBuilding.IsLocked 			= TutorialManager.Instance.BuildingIsLocked(TutorialUnlockBuilding.Unlock_SquadBuilding);
		ShopBuilding.IsLocked 			= TutorialManager.Instance.BuildingIsLocked(TutorialUnlockBuilding.Unlock_ShopBuilding);
		AcheivementsBuilding.IsLocked 	= TutorialManager.Instance.BuildingIsLocked(TutorialUnlockBuilding.Unlock_AchievementsBuilding);
		TrainingGroundsBuilding.IsLocked= TutorialManager.Instance.BuildingIsLocked(TutorialUnlockBuilding.Unlock_TrainingBuilding);
		PvpBuilding.IsLocked 			= TutorialManager.Instance.BuildingIsLocked(TutorialUnlockBuilding.Unlock_PvpBuilding);
	}
	
	private void LockAllBuildings(bool locked)
	{
		NewPlayersBuilding.IsLocked 	= locked;
		SquadBuilding.IsLocked 			= locked;
		ShopBuilding.IsLocked 			= locked;
		AcheivementsBuilding.IsLocked 	= locked;
		TrainingGroundsBuilding.IsLocked= locked;
		PvpBuilding.IsLocked			= locked;
	}
	
	/// <summary>
	/// Values with no matching case play nothing.
	/// </summary>
	public void ShowUnlockBuildingAnimation(TutorialUnlockBuilding building)
	{
		switch (building)
		{
		case TutorialUnlockBuilding.Unlock_NewPlayersBuilding:
			NewPlayersBuilding.PlayUnlockAnimation();
			break;
			
		case TutorialUnlockBuilding.Unlock_PvpBuilding:
			PvpBuilding.PlayUnlockAnimation();
			break;
			
		case TutorialUnlockBuilding.Unlock_ShopBuilding:
			ShopBuilding.PlayUnlockAnimation();
			break;
			
		case TutorialUnlockBuilding.Unlock_SquadBuilding:
			SquadBuilding.PlayUnlockAnimation();
			break;
			
		case TutorialUnlockBuilding.Unlock_AchievementsBuilding:
			AcheivementsBuilding.PlayUnlockAnimation();
			break;
			
		case TutorialUnlockBuilding.Unlock_TrainingBuilding:
			TrainingGroundsBuilding.PlayUnlockAnimation();
			break;
		}
	}
	
	/// <summary>
	/// Friends' gifts are asked for once per map visit, when the network is up and no other popup
	/// or transition is open.
	/// </summary>
	private void HandleGifts()
	{
		// Stays unchecked until the network is initiated and nothing else is open, so Update keeps
		// retrying on later frames.
		if (_giftChecked || !NetworkManagerUnity.Instance.IsInitiated || DailyPlayerOrLevelUpActive()) return;
		
		_giftChecked = true;
		GameGlobals.HandleReceiveGifts();
	}
	
	/// <summary>
	/// Called every frame from Update. Each handler checks its own flag, so repeated calls do
	/// nothing once a check has run. The order sets priority: daily reward, then player reward,
	/// then level-up, then stadium unlock, then gifts.
	/// </summary>
	private void HandleSceneReadyForNotifications()
	{
		HandleReceivingDailyReward();
		HandleReceivingPlayerReward();
		HandleReceivingLevelUp();
		HandleStadiumUnlock();
		HandleGifts();
	}
	
	private void HandleStadiumUnlock()
	{
		// newStadiumsChecked starts true, so the unlock sequence can run only after
		// AfterCloseResultsPopup clears it.
		if (newStadiumsChecked || DailyPlayerOrLevelUpActive() || TutorialManager.Instance.BlockStadiumAnimation)
			return;

		GoToMapAndUnlockStadium();
	}
	
	/// <summary>
	/// True while a scene transition or any of the listed popups or menus is visible; the
	/// notification handlers use it to avoid stacking popups.
	/// </summary>
	private bool DailyPlayerOrLevelUpActive()
	{
		return (SceneChangeManager.IsWhileTransition 
			|| PopupsManager.Instance.IsDailyRewardPopupActive 
			|| PopupsManager.Instance.IsPlayerRewardPopupActive 
			|| PopupsManager.Instance.IsExpandYourClubPopupActive
			|| PopupsManager.Instance.IsLevelUpPopupActive
			|| ResultsPopupController.Instance.IsVisible
			|| TrainingGroundController.Instance.IsVisible
			|| ShopManager.Instance.IsVisible 
			|| NewPlayersController.Instance.IsVisible 
			|| PopupsManager.Instance.IsBuyYAPopupActive
			|| PvpPopupController.Instance.IsVisible
			|| MatchIntroMenuManager.Instance.IsVisible
			|| PopupsManager.Instance.AchievementsMenu.IsVisible);
	}

	/// <summary>
	/// Reset on application pause, so the daily reward is checked again after the app resumes.
	/// </summary>
	private bool dailyRewardsChecked;
	
	private void HandleReceivingDailyReward()
	{
		// First gate: once per scene load (or resume) after the tutorial. Second gate: once during
		// the tutorial, remembered by TutorialManager.
		if (!dailyRewardsChecked && !DailyPlayerOrLevelUpActive() && TutorialManager.Instance.TutorialIsCompleted)
		{
			CheckDailyReward();
			dailyRewardsChecked = true;
		}
		if (!TutorialManager.Instance.TutorialDailyRewardsChecked && !DailyPlayerOrLevelUpActive())
		{
			CheckDailyReward();
			TutorialManager.Instance.TutorialDailyRewardsChecked = true;
		}
	}
	
	private void CheckDailyReward()
	{
		if (GameGlobals.IsDebugBuild) Debug.LogError("Checking Daily Reward");
			
		// The save holds the date and time when the next daily reward becomes due.
		string DailyRewardTimeString = SaveLoadManager.Instance.GetString("Save_NextDailyRewardData", string.Empty).ToString();
	
		// With no saved date, the first due time is set to the next local midnight, so a brand-new
		// save gets no reward today.
		if (string.IsNullOrEmpty(DailyRewardTimeString))
		{
			DailyRewardTimeString = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) + TimeSpan.FromDays(1)).ToString();
			SaveLoadManager.Instance.SetString("Save_NextDailyRewardData", DailyRewardTimeString);
		}
	
		DateTime dateTime = DateTime.Parse(DailyRewardTimeString);
		int lastDailyRewardDay = SaveLoadManager.Instance.GetInt("Save_LastDailyRewardDay", 0);
		bool isForFirstTime = false;
		
		// Within one day after the due time, the streak continues and is capped at 10. For
		// example, due Tuesday 00:00 and now Tuesday 10:00 turns day 3 into day 4.
		if (DateTime.Now >= dateTime && (DateTime.Now - dateTime) <= TimeSpan.FromDays(1))
		{
			lastDailyRewardDay += 1;

			if (lastDailyRewardDay > 10)
			{
				lastDailyRewardDay = 10;
			}
			
			isForFirstTime = true;
		}
		else if (DateTime.Now >= dateTime)
		{
			lastDailyRewardDay = 1;
			isForFirstTime = true;
		}
		
		// ParametersManager remembers whether the bonus was already evaluated, so a second call in
		// the same session never grants a reward twice.
		if (ParametersManager.Instance.DailyLoginBonusCheckedAlready)
			isForFirstTime = false;
		else
			ParametersManager.Instance.DailyLoginBonusCheckedAlready = true;
		
		if (isForFirstTime)
		{
			// The next due time moves to the next local midnight, counted from now.
			SaveLoadManager.Instance.SetString("Save_NextDailyRewardData", (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) + TimeSpan.FromDays(1)).ToString());
		
			// DailyRewardCheckedAction runs once when the popup closes, then is cleared. In the
			// no-reward branch it runs immediately instead, so waiting callers are always
			// released.
			PopupsManager.Instance.ShowDailyRewardPopup(lastDailyRewardDay, delegate() {
				if (DailyRewardCheckedAction != null)
				{
					DailyRewardCheckedAction();
					DailyRewardCheckedAction = null;
				}
			});
			
			// The new streak day is saved after the popup is requested.
			SaveLoadManager.Instance.SetInt("Save_LastDailyRewardDay", lastDailyRewardDay);
		}
		else
		{
			if (DailyRewardCheckedAction != null)
			{
				DailyRewardCheckedAction();
				DailyRewardCheckedAction = null;
			}
		}
	}

	/// <summary>
	/// LevelUpChecked is public, so other code can clear it to ask for another level-up check on a
	/// later frame.
	/// </summary>
	private bool playerRewardsChecked;
	public bool LevelUpChecked;
	
	private void HandleReceivingPlayerReward()
	{
		if (!playerRewardsChecked && !DailyPlayerOrLevelUpActive() && TutorialManager.Instance.TutorialIsCompleted)
		{
			CheckPlayerReward();
			playerRewardsChecked = true;
		}
		if (!TutorialManager.Instance.TutorialPlayerRewardsChecked && !DailyPlayerOrLevelUpActive())
		{
			CheckPlayerReward();
			TutorialManager.Instance.TutorialPlayerRewardsChecked = true;
		}
	}
	
	/// <summary>
	/// This has three paths. A youth academy claim runs PlayerRewardCheckedAction once when it
	/// finishes. During the tutorial the action runs right away. Otherwise the buy-academy offer
	/// may be shown. BuyYAShownThisLaunch is set on every path, so the offer appears at most once
	/// per launch.
	/// </summary>
	private void CheckPlayerReward()
	{
		if (ParametersManager.Instance.YouthAcademyActivated)
		{
			NewPlayersController.Instance.YouthAcademyClaim(delegate() {
				if (PlayerRewardCheckedAction != null)
				{
					PlayerRewardCheckedAction();
					PlayerRewardCheckedAction = null;
				}
			});
		}
		else if (!TutorialManager.Instance.TutorialIsCompleted)
		{
			if (PlayerRewardCheckedAction != null)
			{
				PlayerRewardCheckedAction();
				PlayerRewardCheckedAction = null;
			}
		}
		else if (!ParametersManager.Instance.BuyYAShownThisLaunch 
			 && TutorialManager.Instance.TutorialIsCompleted 
			 && TutorialManager.Instance.BuildingsButtonsAvailable
			 && !NewPlayersBuilding.IsLocked)
		{
			PopupsManager.Instance.ShowBuyYAPopupPopup();
		}
		ParametersManager.Instance.BuyYAShownThisLaunch = true;
	}

	public Action DailyRewardCheckedAction;
	public Action PlayerRewardCheckedAction;
	
	private void HandleReceivingLevelUp()
	{
		if (!LevelUpChecked && !DailyPlayerOrLevelUpActive())
		{
			// A level-up is handled only when the tutorial allows it, the player is below
			// Constants.MaxLevel and the current XP has reached the next level's threshold. The
			// flag is set even when no level-up happens.
			if (TutorialManager.Instance.LevelUpPopupIsAvailable && 
			    XpLevelManager.Instance.Level < Constants.MaxLevel && 
			    (XpLevelManager.Instance.GetNextLevelXp() <= XpLevelManager.Instance.Xp))
				XpLevelManager.Instance.HandleLevelUP();
		
			LevelUpChecked = true;
		}
	}
	
	private bool _fbIsLoggedInChecked = false;
	
	
	/// <summary>
	/// The connect prompt is considered on every third call. For example, counter 3 becomes 2, then
	/// 1, then 0, and the prompt appears. The counter is then reset to 3, and the popup is skipped
	/// if already logged in.
	/// </summary>
	private void HandleFBLogin()
	{
		ParametersManager.ConnectToFBPopupPromptCounter--;
		
		if (ParametersManager.ConnectToFBPopupPromptCounter > 0) return;
		
		ParametersManager.ConnectToFBPopupPromptCounter = 3;
		
		if (FacebookUnityManager.Instance.IsLoggedIn) return;
		
		PopupsManager.Instance.ShowConnectToFBPopup();
	}

    public void Initialize()
    {
		_isWhileSwipe = false;
		
		// Tutorial stadium indices must be settled before the stadiums are built and the ball is
		// placed.
		SetTutorialStadiums();
		
		// Recorded before the stadiums are initialised; SetCloudsLockPosition relies on this
		// length.
		MaxContentLength = MapScrollableArea.ContentLength;
		
        InitializeStadiums();
				
		int latestStadium = ParametersManager.Instance.CurrentlyUnlockedMapIndex;
		
		// The server is told the current stadium only for an index above 0 and a live network
		// connection.
		if (latestStadium > 0 && NetworkManagerUnity.Instance.IsInitiated)
			NetworkManagerUnity.Instance.UpdateCurrentStadium(latestStadium);
    }
	
	private void InitializeStadiums()
	{
		foreach (MapStadiumController mapController in MapStadiums)
		{
			// MapsData levels are 1-based, so list position 0 reads level 1.
			int mapIndex = MapStadiums.IndexOf(mapController) + 1;
			
			MapDataEntity mapData = MapsData.GetLevel(mapIndex);
			
			MapStadiumPrefabController StadiumMapPrefabController = null;
			
			// The prefab is chosen by stadium size and by whether this map slot is flipped. A
			// StadiumType outside these three cases leaves the prefab null.
			switch (mapData.StadiumType)
			{
			case StadiumData.Small_Stadium:
				if (mapController.isFlippedStadium)
					StadiumMapPrefabController = StadiumSmallFlippedPrefab;
				else
					StadiumMapPrefabController = StadiumSmallPrefab;
				break;
				
			case StadiumData.Medium_Stadium:
				if (mapController.isFlippedStadium)
					StadiumMapPrefabController = StadiumMediumFlippedPrefab;
				else
					StadiumMapPrefabController = StadiumMediumPrefab;
				break;
				
			case StadiumData.Large_Stadium:
				if (mapController.isFlippedStadium)
					StadiumMapPrefabController = StadiumLargeFlippedPrefab;
				else
					StadiumMapPrefabController = StadiumLargePrefab;
				break;
			}
			
			mapController.Init(StadiumMapPrefabController, mapData.StadiumColor, mapData.StadiumType, mapIndex);
		}
		
		// The ball is placed after all stadiums are initialised, and friend avatars are shown
		// last.
		InitializePath();
		ShowFBAvatars();
	}
	
	public void ShowFBAvatars()
	{
		if (FacebookUnityManager.Instance.IsLoggedIn)
		{
			// Any avatars already cached are drawn at once, before the friend sync finishes.
			if (NetworkManagerUnity.stadiumsInfoCached != null)
			{
				MapMenuManager.Instance.SetStadiumAvatars(NetworkManagerUnity.stadiumsInfoCached);	
			}

			// When the friend sync succeeds, it clears the preparing flag and raises the success
			// event; no failure callback is passed.
			NetworkManagerUnity.Instance.SynchronizeFacebookFriends(
				FacebookUnityManager.Instance.User.friendList,
				() => { 
				FacebookUnityManager.Instance.PreparingDataInProgress = false;
				FacebookUnityManager.Instance.CallOnSynchronicefacebookFriendsSuccessEvent();
			}, null);
			
			ShowUserAvatar();
		}
	}
	
	/// <summary>
	/// Fills every stadium index with one to three placeholder friends (Random.Range with ints
	/// excludes the upper bound) and draws them.
	/// </summary>
	void TestAvatars()
	{
		Dictionary<int,List<FBFriend>> test = new Dictionary<int, List<FBFriend>>();
		for (int i = 0; i < MapStadiums.Count; i++)
		{
			List<FBFriend> testStadium = new List<FBFriend>();

			int numUsersPerMap = UnityEngine.Random.Range(1,4);
			for (int j = 0; j < numUsersPerMap; j++)
			{
				FBFriend f = new FBFriend("","","","","",true);
				testStadium.Add(f);
			}
			test.Add(i, testStadium);
		}

		SetStadiumAvatars(test);
	}
	
	public void SetStadiumAvatars(Dictionary<int, List<FBFriend>> friendsAvatarsDictionary)
	{
		if (!FacebookUnityManager.Instance.IsLoggedIn) return;
		
		// The copy matters because ShowFBAvatars passes NetworkManagerUnity.stadiumsInfoCached
		// itself, and RemoveAvatars clears that dictionary on the next line.
		friendsAvatarsDictionary = new Dictionary<int, List<FBFriend>>(friendsAvatarsDictionary);
		RemoveAvatars();
		
		foreach (KeyValuePair<int, List<FBFriend>> data in friendsAvatarsDictionary)
		{
			// Keys are 0-based positions in MapStadiums.
			MapStadiums[data.Key].ShowFriendAvatars(data.Value);
		}
		
		ShowUserAvatar();
	}
	
	public void ShowUserAvatar()
	{
		int index = ParametersManager.Instance.CurrentlyUnlockedMapIndex;
		// The index is -1 during the tutorial before any stadium is unlocked; the bounds check
		// skips the avatar then.
		if (index >= 0 && index < MapStadiums.Count)
		{
			MapStadiums[index].ShowUserAvatar();
		}
	}
	
	public void RemoveAvatars()
	{
		for (int i = 0; i < MapStadiums.Count; i++)
		{
			MapStadiums[i].HideAvatars();
		}
		
		// Clearing the shared cache also drops avatar data that other code reads from
		// NetworkManagerUnity.
		NetworkManagerUnity.stadiumsInfoCached.Clear();
	}
	
    private void InitializePath()
    {
		// Places the ball directly on the last stadium already reached, with no animation;
		// MoveBallOnPath then animates from there.
		MapPathController.Instance.ForcePutBallOnStadiumDot(ParametersManager.Instance.LastUnlockedStadiumIndex);
    }
	
	public void AfterCloseResultsPopup()
	{
		// Re-arms HandleStadiumUnlock once the results popup closes, so a newly unlocked stadium
		// is animated after the results.
		newStadiumsChecked = false;
	}
	
	private bool newStadiumsChecked = true;
	
	public void GoToMapAndUnlockStadium()
	{
		if(SharedManager.Instance.IsNewStadiumUnlocked)
		{
			// Set first, so the per-frame handler does not start this sequence again. The map
			// scrolls to the new stadium, and the ball moves 0.2 s later.
			newStadiumsChecked = true;
            ShowStadiumOnMap(ParametersManager.Instance.CurrentlyUnlockedMapIndex);
			Utils.WaitForSecondsUtils(this, 0.2f, delegate() {
				MoveBallOnPath();
			});
		}
	}
	
	private void SetTutorialStadiums()
	{
		// Only used mid-tutorial. The current index becomes the highest unlocked stadium among the
		// first three, or -1 if none. The new-stadium flag is cleared, so no unlock animation
		// plays.
		if (TutorialManager.Instance.TutorialIsCompleted) return;
		
		if (TutorialManager.Instance.AllTutorialStadiumsAreUnlocked) return;
		
		SharedManager.Instance.IsNewStadiumUnlocked = false;
		ParametersManager.Instance.CurrentlyUnlockedMapIndex = -1;
		
		for (int i = 0; i < 3; i++)
		{
			if (!TutorialManager.Instance.StadiumIsLocked(i))
			{
				ParametersManager.Instance.CurrentlyUnlockedMapIndex = i;
			}
		}
		
		// The last-reached index equals the current index, so the ball starts on the current
		// stadium.
		ParametersManager.Instance.LastUnlockedStadiumIndex = ParametersManager.Instance.CurrentlyUnlockedMapIndex;
	}

	public void MoveBallOnPath()
	{
		// Waits one second, then checks the flag again, because it may have been cleared in the
		// meantime.
		Utils.WaitForSecondsUtils(this, 1f, delegate() {
	        if(SharedManager.Instance.IsNewStadiumUnlocked)
	        {
				BeforeBallMove(delegate(){
					// Stadium 0 has no path segment to travel, so the move is skipped and the
					// unlock animation plays at once.
					if(ParametersManager.Instance.CurrentlyUnlockedMapIndex != 0)
						MapPathController.Instance.MoveTo(ParametersManager.Instance.CurrentlyUnlockedMapIndex, BallMoveFinished);
					else
						BallMoveFinished();
		
		            // These lines run right after MoveTo starts, not when it finishes. Last
		            // unlocked becomes current, so the Play/Top buttons and the cached scroll
		            // value follow the new stadium.
		            SharedManager.Instance.IsNewStadiumUnlocked = false;
		        	ParametersManager.Instance.LastUnlockedStadiumIndex = ParametersManager.Instance.CurrentlyUnlockedMapIndex;
				});
	        }
		});	
    }
	
	private void BeforeBallMove(Action callback)
	{
		// Invokes the callback immediately, on the same call stack.
		callback();
	}
	
	private void BallMoveFinished()
	{
		int index = ParametersManager.Instance.CurrentlyUnlockedMapIndex;
		
		// Plays the unlock animation on the stadium the ball has just reached.
		MapStadiums[ParametersManager.Instance.CurrentlyUnlockedMapIndex].UnlockStadiumAnimation();
	}
	
	private float GetStadiumScrollValue(int stadiumIndex, float modifier = 0f)
	{
		float result = 0;
		// posY is the distance from the top of the content to the stadium's dot, plus 3 units and
		// the optional modifier. The result is that distance as a fraction of the current content
		// length, clamped to 1. For example, a stadium y of -200 and a dot y of -10 give 207, and
		// with a length of 1000 that is 0.207.
		float posY = Mathf.Abs(MapStadiums[stadiumIndex].transform.localPosition.y + 
			MapStadiums[stadiumIndex].DotSprite.transform.localPosition.y + 3 + modifier);
		
		float contentLength = MapScrollableArea.ContentLength;
		
		if (contentLength > posY)
		{
			result = posY / contentLength;
		}
        else if (contentLength <= posY)
        {
            result = 1;
        }
		
		return result;
	}
	
	private float GetAbsoluteStadiumScrollValue(int stadiumIndex, float modifier = 0f)
	{
		float result = 0;
		// Same distance as GetStadiumScrollValue, but divided by MaxContentLength and not clamped,
		// so multiplying by MaxContentLength gives the raw distance back.
		float posY = Mathf.Abs(MapStadiums[stadiumIndex].transform.localPosition.y + 
		                       MapStadiums[stadiumIndex].DotSprite.transform.localPosition.y + 3 + modifier);
		
		float contentLength = MaxContentLength;
		
		result = posY / contentLength;
		
		return result;
	}
	
	public void ShowStadiumOnMap(int stadiumIndex, bool force = false)
	{
		// A negative index, such as -1 during the tutorial, does nothing.
		if (stadiumIndex < 0)
			return;
		
		if (force)
		{
			MapScrollableArea.Value = GetStadiumScrollValue(stadiumIndex);
		}
		else
		{
	        // Tweens the scroll value over 0.7 s with easeOutQuart, sending each step to
	        // OnScrollValueUpdate.
	        Hashtable ht = iTween.Hash(
				"from", MapScrollableArea.Value,
				"to", GetStadiumScrollValue(stadiumIndex),
				"time",0.7f,
				"easetype", iTween.EaseType.easeOutQuart.ToString(),
				"onupdatetarget", gameObject,
				"onupdate", "OnScrollValueUpdate"
				);	
	        
	        iTween.ValueTo(gameObject, ht);
		}
	}
	
	public void ScrollToBuildingsOnMap()
	{
		// Tweens the scroll back to 0, the start of the content, using the same timing as
		// ShowStadiumOnMap.
		Hashtable ht = iTween.Hash(
			"from", MapScrollableArea.Value,
			"to", 0f,
			"time",0.7f,
			"easetype", iTween.EaseType.easeOutQuart.ToString(),
			"onupdatetarget", gameObject,
			"onupdate", "OnScrollValueUpdate"
			);	

		iTween.ValueTo(gameObject, ht);
	}
	
	/// <summary>
	/// Cache for GetLastUnlockedStadiumScrollValue. It starts at -1 so the first read with a real
	/// index computes the value.
	/// </summary>
	private int _LastUnlockedStadiumIndex = -1;
	private float _LastUnlockedStadiumScrollValue;

    public float GetLastUnlockedStadiumScrollValue
    {
		get
		{
			// The value is recomputed only when the last unlocked index has changed;
			// PlayButtonMonitor and TopButtonMonitor read it every frame.
			if (_LastUnlockedStadiumIndex != ParametersManager.Instance.LastUnlockedStadiumIndex)
			{
				_LastUnlockedStadiumIndex = ParametersManager.Instance.LastUnlockedStadiumIndex;
				_LastUnlockedStadiumScrollValue = GetStadiumScrollValue(ParametersManager.Instance.LastUnlockedStadiumIndex);
			}
			
			return _LastUnlockedStadiumScrollValue;
		}
    }
	
	public void AllowScroll(bool scrollEnabled)
	{
		MapScrollableArea.enabled = scrollEnabled;
	}
	
	/// <summary>
	/// Receives every tween step from ShowStadiumOnMap and ScrollToBuildingsOnMap.
	/// </summary>
	public void OnScrollValueUpdate(float value)
	{
		if(value <= MapScrollableArea.ContentLength)
		{
			MapScrollableArea.Value = value;
		}
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
		// Only the daily and player reward flags are reset; level-up, gifts and stadium checks
		// stay as they were.
		if (pauseStatus)
		{
			dailyRewardsChecked = false;
			playerRewardsChecked = false;
		}
	}
	
	public void StartGame()
	{
		GameGlobals.StartGame(string.Empty, true);
	}

	private bool isInIdleState()
	{
		// Idle means no popup is active, the scene overlay is fully transparent and the initial
		// tutorial is done.
		return (!PopupsManager.Instance.IsAnyPopupActive() && _overlaySprite.color.a == 0 && TutorialManager.Instance.IsInitialTutorialCompleted);
	}
	
	private void PlayButtonMonitor()
	{
        // Play shows while the view is scrolled before the last unlocked stadium, with a 0.01
        // margin. Top shows in the opposite case, so on any frame exactly one of the two is
        // visible.
        if (MapScrollableArea.Value < GetLastUnlockedStadiumScrollValue - 0.01f)
            SetPlayButtonVisible(1f);
        else
            SetPlayButtonVisible(0f);
	}
	
	private void TopButtonMonitor()
	{
        if (MapScrollableArea.Value < GetLastUnlockedStadiumScrollValue - 0.01f)
            SetTopButtonVisible(0f);
        else
            SetTopButtonVisible(1f);
	}
	
	private void SetPlayButtonVisible(float value)
	{
		// The sprite is looked up once, on first use.
		if (PlayButtonSprite == null)
		{
			PlayButtonSprite = PlayButton.GetComponent<tk2dBaseSprite>();
		}

		// Alpha below 0.1 is snapped to 0, and the collider is disabled at 0, so an invisible
		// button cannot be tapped.
		if (value < 0.10f)
			value = 0f;
		
		Color color = PlayButtonSprite.color;
        color.a = value;
		PlayButtonSprite.color = color;
		if (value <= 0f)
		{
			PlayButton.collider.enabled = false;
		}
		else
		{
			PlayButton.collider.enabled = true;
		}

	}
	
	private void SetTopButtonVisible(float value)
	{
		if (TopButtonSprite == null)
		{
			TopButtonSprite = TopButton.GetComponent<tk2dBaseSprite>();
		}
		
		// Same snapping and collider rule as SetPlayButtonVisible.
		if (value < 0.10f)
			value = 0f;
		
		Color color = TopButtonSprite.color;
        color.a = value;
		TopButtonSprite.color = color;
		if (value <= 0f)
		{
			TopButton.collider.enabled = false;
		}
		else
		{
			TopButton.collider.enabled = true;
		}
	}
	
	
	void Update()
	{
		// Runs every frame; the handlers' own flags keep them one-shot.
		HandleSceneReadyForNotifications();
		
		PlayButtonMonitor();
		TopButtonMonitor();
		
		// DEBUG SCORES
		if (Input.GetKeyDown(KeyCode.K))
		{
			// Key K saves a random score from 10 to 999 for the next match id.
			ParametersManager.Instance.UpdateMatchScores(matchIDTemp, UnityEngine.Random.Range(10, 1000));
			matchIDTemp++;
		}
		
		// DEBUG STADIUM
		if (Input.GetKeyDown(KeyCode.B))
		{
			// Key B fakes a new unlock: the index advances by one, the ball is placed on the
			// previous stadium, and then it is moved along the path.
			SharedManager.Instance.IsNewStadiumUnlocked = true;
			ParametersManager.Instance.CurrentlyUnlockedMapIndex++;
			ParametersManager.Instance.LastUnlockedStadiumIndex = ParametersManager.Instance.CurrentlyUnlockedMapIndex - 1;
			
			InitializePath();
			
			MoveBallOnPath();
		}

		// Reset Score For Testing
		if (Input.GetKeyDown(KeyCode.V))
		{
			// Key V restarts the K key's match ids at 1.
			matchIDTemp = 1;
		}
	}
	
	/// <summary>
	/// Next match id used by the K key in Update.
	/// </summary>
	private int matchIDTemp = 1;
	
	public void ShowCurrentStadiumOnMapButton()
	{
		ShowStadiumOnMap(ParametersManager.Instance.CurrentlyUnlockedMapIndex);
	}
	
	/// <summary>
	/// Building clicks share one order: ignore the click unless the tutorial allows buildings or
	/// while the unlock animation plays. If locked, show an information popup with the number put
	/// into the localised text. Otherwise register the close handler with HUDManager, then open the
	/// menu.
	/// </summary>
	public void SquadButtonClick()
	{
		if (!TutorialManager.Instance.BuildingsButtonsAvailable)
			return;
		
		if (SquadBuilding.AnimationIsPlaying) return;
			
		if (SquadBuilding.IsLocked)
		{
			PopupsManager.Instance.ShowInformationPopup(string.Format(Localization.instance.Get("ID_BUILDING_LOCKED_DESC_MATCH"), 2),
                Localization.instance.Get("ID_BUILDING_LOCKED_TITLE"));
			return;
		}
		
		HUDManager.Instance.RegisterPopup(Squad.Hide);
		Squad.ShowSquad();
	}
	
	public void NewPlayersButtonClick()
	{
		ShowNewPlayers();
	}
	
	/// <summary>
	/// startingTab picks the tab that opens; the button path uses 0.
	/// </summary>
	public void ShowNewPlayers(int startingTab = 0)
	{
		if (!TutorialManager.Instance.BuildingsButtonsAvailable)
			return;
		
		if (NewPlayersBuilding.AnimationIsPlaying) return;

		if (NewPlayersBuilding.IsLocked)
		{
			PopupsManager.Instance.ShowInformationPopup(string.Format(Localization.instance.Get("ID_BUILDING_LOCKED_DESC_MATCH"), 2),
                Localization.instance.Get("ID_BUILDING_LOCKED_TITLE"));
			return;
		}
		
		HUDManager.Instance.RegisterPopup(NewPlayers.Hide);
		NewPlayers.Show(null, startingTab);
	}

	public void MatchesButtonClick()
	{
		// Closes the current popup, then reloads MapScene.
		HUDManager.Instance.HidePopup();
		SceneChangeManager.LoadLevel("MapScene");
	}

	/// <summary>
	/// Opens the scouting shop without the tutorial and lock checks the shop building uses.
	/// </summary>
	public void ScoutingButtonClick()
	{
		HUDManager.Instance.RegisterPopup(HUDManager.Instance.CloseShopPopup);
		ShopManager.Instance.ShowShopPopup(ShopManager.ShopType.ScoutingPass);
	}

	public void StoreButtonClick()
	{
		OpenStoreButton(ShopManager.ShopType.MoneyShop);
	}
	
	/// <summary>
	/// Same gating as SquadButtonClick, then opens the shop on the given tab.
	/// </summary>
	public void OpenStoreButton(ShopManager.ShopType activeshop = ShopManager.ShopType.MoneyShop)
	{
		if (!TutorialManager.Instance.BuildingsButtonsAvailable)
			return;
		
		if (ShopBuilding.AnimationIsPlaying) return;
		
		if (ShopBuilding.IsLocked)
		{
			PopupsManager.Instance.ShowInformationPopup(string.Format(Localization.instance.Get("ID_BUILDING_LOCKED_DESC_LEVEL"), 2),
                Localization.instance.Get("ID_BUILDING_LOCKED_TITLE"));
			return;
		}
		
		HUDManager.Instance.RegisterPopup(HUDManager.Instance.CloseShopPopup);
		ShopManager.Instance.ShowShopPopup(activeshop);
	}
	
	/// <summary>
	/// Blocked only by the tutorial; the options popup has no building lock.
	/// </summary>
	public void OptionsButtonClick()
	{
		if (!TutorialManager.Instance.BuildingsButtonsAvailable)
			return;
		
		HUDManager.Instance.RegisterPopup(OptionsMenuManager.Instance.ClosePopupButtonAction);
		OptionsMenuManager.Instance.ShowOptionsPopup();
	}
	
	/// <summary>
	/// Credits and help open with no tutorial gate.
	/// </summary>
	public void CreditsButtonLCick()
	{
		HUDManager.Instance.RegisterPopup(CreditsMenuManager.Instance.ClosePopupButtonAction);
		CreditsMenuManager.Instance.ShowCreditsPopup();
	}

	public void HelpButtonClick()
	{
		HUDManager.Instance.RegisterPopup(HelpManager.Instance.ClosePopupButtonAction);
		HelpManager.Instance.ShowHelpPopup();
	}

	public void TrainingGroundsButtonClick()
	{
		if (!TutorialManager.Instance.BuildingsButtonsAvailable)
			return;
		
		if (TrainingGroundsBuilding.AnimationIsPlaying) return;
		
		if (TrainingGroundsBuilding.IsLocked)
		{
			PopupsManager.Instance.ShowInformationPopup(string.Format(Localization.instance.Get("ID_BUILDING_LOCKED_DESC_LEVEL"), 4),
                Localization.instance.Get("ID_BUILDING_LOCKED_TITLE"));
			return;
		}
		
		HUDManager.Instance.RegisterPopup(TrainingGroundController.Instance.Hide);
		TrainingGroundController.Instance.Show();
	}
	
	/// <summary>
	/// Opens achievements through PopupsManager, with no close handler registered here.
	/// </summary>
	public void AchievementButtonClick()
	{
		if (!TutorialManager.Instance.BuildingsButtonsAvailable)
			return;
		
		if (AcheivementsBuilding.AnimationIsPlaying) return;
		
		if (AcheivementsBuilding.IsLocked)
		{
			PopupsManager.Instance.ShowInformationPopup(string.Format(Localization.instance.Get("ID_BUILDING_LOCKED_DESC_LEVEL"), 2),
                Localization.instance.Get("ID_BUILDING_LOCKED_TITLE"));
			return;
		}

		PopupsManager.Instance.ShowAchievements();
	}
	
	/// <summary>
	/// PvP also needs an initiated network and shows a not-connected popup without one.
	/// </summary>
	public void PvpButtonClick()
	{
		if (!TutorialManager.Instance.BuildingsButtonsAvailable)
			return;
		
		if (PvpBuilding.AnimationIsPlaying) return;

		if (PvpBuilding.IsLocked)
		{
			PopupsManager.Instance.ShowInformationPopup(string.Format(Localization.instance.Get("ID_BUILDING_LOCKED_DESC_PVP"), 7),
			                                            Localization.instance.Get("ID_BUILDING_LOCKED_TITLE"));
			return;
		}
		
		if (!NetworkManagerUnity.Instance.IsInitiated)
		{
			PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_PVP_NOT_CONNECTED_DESC"),
																Localization.instance.Get("ID_PVP_NOT_CONNECTED_TITLE"));
			
			return;
		}
		
		HUDManager.Instance.RegisterPopup(PvpPopupController.Instance.Hide);
		PvpPopupController.Instance.Show();
	}
	
	/// <summary>
	/// Works out which stadium index ends the player's current stage, using stageTresholds, and
	/// places the cloud barrier there instantly. For example, a last unlocked index of 0 passes no
	/// threshold, so the barrier goes at min(Count - 1, 27).
	/// </summary>
	private void SetCloudsLockPosition()
	{
		// Setting the position of the cloud lock according to the player's next unlocked stadium

		int treshordIndex = 1;
		
		for (int i = 1; i < stageTresholds.Length; i++)
		{
			if (ParametersManager.Instance.LastUnlockedStadiumIndex >= stageTresholds[i])
				treshordIndex++;
		}
		
		// The barrier stadium is capped at MapStadiums.Count - 1. Reaching that cap means no
		// further stage exists, so the "coming soon" label is shown.
		currentLastStadium = System.Math.Min(MapStadiums.Count - 1, stageTresholds[treshordIndex]);
		
		if (currentLastStadium == MapStadiums.Count - 1)
			ComingSoonLabel.gameObject.SetActive(true);
		else
			ComingSoonLabel.gameObject.SetActive(false);
		
		// MaxContentLength times the absolute scroll fraction gives back the raw distance, so the
		// clouds sit 15 units below that stadium's dot.
		float lastUnlockedDrawY = MaxContentLength * GetAbsoluteStadiumScrollValue(currentLastStadium);

		CloudsLock.transform.localPosition = new Vector3(CloudsLock.transform.localPosition.x, -lastUnlockedDrawY - 15, CloudsLock.transform.localPosition.z);
	}
	
	/// <summary>
	/// Same stage lookup as SetCloudsLockPosition, but it uses the newly unlocked index and tweens
	/// the clouds to 17 units below the dot.
	/// </summary>
	public void UnlockStadiumAnimation()
	{
		int treshordIndex = 1;
		
		for (int i = 1; i < stageTresholds.Length; i++)
		{
			if (ParametersManager.Instance.CurrentlyUnlockedMapIndex >= stageTresholds[i])
				treshordIndex++;
		}
		
		currentLastStadium = System.Math.Min(MapStadiums.Count - 1, stageTresholds[treshordIndex]);
		
		if (currentLastStadium == MapStadiums.Count - 1)
			ComingSoonLabel.gameObject.SetActive(true);
		else
			ComingSoonLabel.gameObject.SetActive(false);
		
		float lastUnlockedDrawY = MaxContentLength * GetAbsoluteStadiumScrollValue(currentLastStadium);
		
		// Duration grows with stage size. For example, the stage from 27 to 55 takes (55 - 27) *
		// 0.1 + 0.2 = 3.0 s.
		float animationTime = (stageTresholds[treshordIndex] - stageTresholds[treshordIndex - 1]) * 0.1f + 0.2f;
		
		Vector3 vc = new Vector3(CloudsLock.transform.localPosition.x, -lastUnlockedDrawY - 17, CloudsLock.transform.localPosition.z);
		iTween.MoveTo(CloudsLock, iTween.Hash(
			"islocal", true,
			"position", vc,
			"time", animationTime, 
			"easetype", iTween.EaseType.easeInExpo,
			"oncompletetarget", gameObject,
			"oncomplete", "SetMapScrollableAreaContentLength"
			));
	}

	/// <summary>
	/// Refreshes the cached scroll value even when the index is unchanged, so it reflects the
	/// current content length.
	/// </summary>
	public void SetMapScrollableAreaContentLength()
	{
		_LastUnlockedStadiumIndex = ParametersManager.Instance.LastUnlockedStadiumIndex;
		_LastUnlockedStadiumScrollValue = GetStadiumScrollValue(ParametersManager.Instance.LastUnlockedStadiumIndex);
	}
	
	/// <summary>
	/// During the tutorial only the given stadium stays clickable; an index outside the list locks
	/// them all.
	/// </summary>
	public void TutorialAllowClickOnOneStadium(int stadiumIndex)
	{
		for (int i = 0; i < MapStadiums.Count; i++)
		{
			if (i != stadiumIndex)
			{
				MapStadiums[i].TutorialStadiumIsLocked = true;
			}
			else
			{
				MapStadiums[i].TutorialStadiumIsLocked = false;
			}
		}
	}
	
	public void TutorialAllStadiumsButtonsLocked()
	{
		for (int i = 0; i < MapStadiums.Count; i++)
		{
			MapStadiums[i].TutorialStadiumIsLocked = true;
		}
	}
	
	public void TutorialUnlockAllStadiumsButtons()
	{
		for (int i = 0; i < MapStadiums.Count; i++)
		{
			MapStadiums[i].TutorialStadiumIsLocked = false;
		}
	}
}
