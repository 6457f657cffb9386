/*
 * Runs the end-of-match results popup. It reads the last match's scores and map objectives from
 * SharedManager, decides win or loss, and updates tournament and head-to-head save data. It also
 * grants currencies, powerups and players, then plays a chain of timed animations: objectives
 * typing out, the XP counter, bonus lines and reward tiles. SetMatchResult and ShowPopup are
 * separate public entry points. ShowPopup reads playerWon and draw, which only SetMatchResult
 * assigns, so ShowPopup uses whatever the latest SetMatchResult call left there. Several animation
 * steps are iTween callbacks looked up by method name, so renaming those methods silently breaks
 * the chain. HidePopup undoes ShowPopup's event subscriptions and credits the XP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultsPopupController : MonoBehaviour
{
	public tk2dTextMesh Title;
	
	public tk2dTextMesh LeftPlayerName;
	public MatchResultPlayerPortrait LeftPlayerAvatar;
	public tk2dSprite LeftPlayerFacebookAvatar;
	
	public tk2dTextMesh RightPlayerName;
	public MatchResultPlayerPortrait RightPlayerAvatar;
	public tk2dSprite RightPlayerFacebookAvatar;
	
	public tk2dTextMesh LeftResult;
	public tk2dTextMesh RightResult;
	
	public tk2dSprite CupSprite;
	public tk2dSprite CupLostSprite;

	public tk2dSprite GoldenBallSprite;

	public ParticleSystem confetti;
	
	public tk2dBaseSprite resultLabelBG;
	public tk2dBaseSprite resultLabelText;
	
	
	/// <summary>
	/// Exactly two rows are used: SetVerticallyPosition reads indexes 0 and 1, and hides the second
	/// when only one objective is shown.
	/// </summary>
	public GameObject[] ObjectivesObjects = new GameObject[2];
	/// <summary>
	/// Every entry is played on each shot of PlayExplosion, so all three bursts fire together.
	/// </summary>
	public ParticleSystem[] ExplosionWin = new ParticleSystem[3];
	
	
	/// <summary>
	/// ObjectiveDots, ObjectiveDescription and ObjectiveStatusIcon are parallel arrays indexed by
	/// objective. ShowObjectives loops over ObjectiveDescription.Length and indexes the other two
	/// with the same i, so they need at least as many entries.
	/// </summary>
	public tk2dSprite[] ObjectiveDots;
	public tk2dTextMesh[] ObjectiveDescription;
	public tk2dSprite[] ObjectiveStatusIcon;
	public tk2dBaseSprite ObjectivesBackground;
	
	public tk2dTextMesh XpDescriptionLabel;
	public tk2dTextMesh XpDescriptionLabelOutline;
	/// <summary>
	/// Captured once in Start from the outline's configured colour. XPDescriptionLabelAlpha
	/// multiplies its fade value by this, so the outline never becomes more opaque than it was set
	/// up.
	/// </summary>
	private float outLineStartAlpha;
	
	/// <summary>
	/// Queue of bonus lines. SetRewards appends one line per XP bonus, and
	/// StartXPDescriptionAnimation removes from the front. Its count at scheduling time also sets
	/// the XP counter duration, at 1.2 seconds per line.
	/// </summary>
	private List<string> xpDescriptionList = new List<string>();
	
	
	public tk2dTextMesh XPAmountLabel;
	public MatchResultRewardController XpReward;
	/// <summary>
	/// Queue of reward tiles that PlayRewardsAnimation starts one after another. Fillrewards clears
	/// and refills it. Only the XP, coin, diamond and PvP ticket tiles are queued; powerup and
	/// player tiles are positioned but not queued.
	/// </summary>
	private List<MatchResultRewardController> rewardsAnimationsList = new List<MatchResultRewardController>();
	/// <summary>
	/// Layouts indexed by reward count minus one, so entry n holds n + 1 local positions, covering
	/// 1 to 6 tiles. For example, 4 tiles use index 3: a 2x2 grid with rows at y 3.5 and 0.
	/// Fillrewards logs an error and positions nothing when there are more than six tiles.
	/// </summary>
	private List<Vector3[]> RewardsPositionList = new List<Vector3[]>()
	{
		new Vector3[]
		{
			new Vector3(-6.5f,1.75f,0)
		},
		new Vector3[]
		{
			new Vector3(-6.5f,1.75f,0),
			new Vector3(6.5f,1.75f,0)
		},
		new Vector3[]
		{
			new Vector3(-9f,1.75f,0),
			new Vector3(0f,1.75f,0),
			new Vector3(9f,1.75f,0)
		},
		new Vector3[]
		{
			new Vector3(-6.5f,3.5f,0),
			new Vector3(6.5f,3.5f,0),
			new Vector3(-6.5f,0,0),
			new Vector3(6.5f,0,0)
		},
		new Vector3[]
		{
			new Vector3(-9f,3.5f,0),
			new Vector3(0f,3.5f,0),
			new Vector3(9f,3.5f,0),
			new Vector3(-4.5f,0,0),
			new Vector3(4.5f,0,0)
		},
		new Vector3[]
		{
			new Vector3(-9f,3.5f,0),
			new Vector3(0f,3.5f,0),
			new Vector3(9f,3.5f,0),
			new Vector3(-9f,0f,0),
			new Vector3(0f,0,0),
			new Vector3(9f,0f,0)
		}
	};
	


	/// <summary>
	/// Switched on or off together with particlesParent in SetAnimatedObjects, according to
	/// playerWon.
	/// </summary>
	public GameObject[] spinners = new GameObject[2];
	public tk2dSpriteAnimator fireworkLeft;
	public tk2dSpriteAnimator fireworkRight;
	public GameObject ShareButton;
	public tk2dTextMesh ShareButtonText;
	public GameObject ContinueButton;
	public GameObject RematchButton;
	public tk2dSprite RematchIconSprite;
	public tk2dTextMesh RematchLabel1;
	public GameObject GetRevengeButton;
	/// <summary>
	/// Set by SetMatchResult. A win means every map objective passed, not that the player outscored
	/// the opponent, so a drawn score can still count as won.
	/// </summary>
	private bool playerWon;
	/// <summary>
	/// True only when the two scores are equal; it is independent of playerWon.
	/// </summary>
	private bool draw;

	public GameObject particlesParent;

	public GameObject RewardsParent;
	public GameObject MatchFactsParent;
	public GameObject PowerUpsButtonsParent;
	public tk2dTextMesh DamageDealtByMe;
	public tk2dTextMesh DamageDealtByOpponent;
	public tk2dTextMesh DuelsWonByMe;
	public tk2dTextMesh DuelsWonByOpponent;

	public GameObject HintObject;
	public tk2dSprite HintAvatarSprite;
	public tk2dTextMesh HintTextMesh;
	public GameObject HintButtonScout;
	public GameObject HintButtonPowerups;
	public GameObject HintButtonTrain;

	public GameObject HintBubbleSpeech;

	public PopupController popup;

	public FriendsLeaderboardLevelController FriendsLeaderboard;

	/// <summary>
	/// Local Y values for the objective rows: the centred value is used when one objective is
	/// shown, and the top and bottom values when two are shown.
	/// </summary>
	private float centeredTextPositionY = -0.4f;
	private float topTextPosityonY = 0.6f;
	private float bottomTextPositionY = -1.4f;

	/// <summary>
	/// Copied from SharedManager at the start of SetMatchResult, and read later by SetResult,
	/// SetRewards and ShareButtonAction.
	/// </summary>
	private int PlayerScore;
	private int OpponentScore;

	
	//DEBUG
	void Update()
	{
		// The J key shows the popup and then recomputes the result from whatever last-match data
		// SharedManager currently holds.
		if (Input.GetKeyDown(KeyCode.J))
		{
			ShowPopup();
			SetMatchResult();
		}
	}

	private bool _IsVisible;
	/// <summary>
	/// Set true by ShowPopup, and set false only in the completion callback of the hide animation.
	/// It therefore stays true while the popup is animating out.
	/// </summary>
	public bool IsVisible
	{
		get {
			return _IsVisible;
		}
		set {
			_IsVisible = value;
		}
	}

	/// <summary>
	/// Singleton slot. Awake fills it with the first instance only, and nothing here clears it.
	/// </summary>
	private static ResultsPopupController _instance = null;
	public static ResultsPopupController Instance
	{
		get {
			return _instance;
		}
	}

	void Awake()
	{
		// A later instance leaves the existing Instance in place and stays alive without
		// registering itself.
		if (_instance != null)
		{
			return;
		}
		_instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// The alpha has to be read before XPDescriptionAnimationIn sets the outline colour to
		// fully transparent. After that point it would read as zero.
		outLineStartAlpha = XpDescriptionLabelOutline.color.a;
	}

	public bool AnimationsEnabled;
	public GameObject XPAnimationMask_Tutorial;
	public GameObject AllButtonsParent,ShareButtonParent,AllCoachAndHintParent;
	public HalfiVisibleButtonController CloseButtonAlphaController,ContinueButtonAlphaController;

	/// <summary>
	/// Computes the outcome, updates persistent tournament and PVP state, fills the UI, grants
	/// rewards and starts the animations. Passing false for handleAchievements skips only the
	/// achievement call; every other step still runs.
	/// </summary>
	public void SetMatchResult(bool handleAchievements = true)
    {
		PlayerScore = SharedManager.Instance.LastMatchPlayerScore;
		OpponentScore = SharedManager.Instance.LastMatchOpponentScore;

		// With an empty objective list the loop never runs and playerWon stays true.
		playerWon = true;
		foreach(MapObjectiveEntity o in SharedManager.Instance.CurrentMapData.Objectives)
		{
			if (o.isPassed == false)
			{
				playerWon = false;
			}
		}

		if(handleAchievements)
		{
			// Tournament stage is read before the tournament block below rewrites it, so
			// achievements see the stage the match was played at.
			AchievementsManager.Instance.HandleAchievementsAfterMatch(
				playerWon,
				OpponentScore,
				SharedManager.Instance.CurrentMapData.ID,
				SharedManager.Instance.IsCurrentGamePVP,
				SharedManager.Instance.IsCurrentGameTournament,
				SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0)
			);
		}

		if (SharedManager.Instance.IsCurrentGamePVP)
		{
			SaveLoadManager.Instance.SetBool("WasLastPVPMatchWon", playerWon);
		}

		if (SharedManager.Instance.IsCurrentGameTournament)
		{
			if (playerWon)// win or draw
			{
				// The stage halves on each win. For example, a stored 8 becomes 4: profiles 0 to 7
				// are read, slot 0 advances without a coin flip, and one of each later pair (2/3,
				// 4/5, 6/7) is picked at random. That gives 4 winners, written back to slots 0 to
				// 3. The stored stage must be at least 2 for slot 0 to exist.
				var nextStage = SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0) / 2;
				SaveLoadManager.Instance.SetInt("CurrentTournamentStage", nextStage);
				List<string> oponentsId = new List<string>();
				for (int i = 0; i < nextStage * 2; i++) {
					oponentsId.Add(SaveLoadManager.Instance.GetString("TournamentOpponentProfiles_" + i));
				}
				List<string> winnerOponents = new List<string>();
				winnerOponents.Add(oponentsId[0]);
				// Each pass adds one winner, so the list ends with exactly nextStage entries. That
				// matches the write-back loop below.
				for (int i = 2; i < nextStage * 2; i += 2) {
					if (UnityEngine.Random.Range(0,2) > 0) {
						winnerOponents.Add(oponentsId[i]);
					}
					else {
						winnerOponents.Add(oponentsId[i + 1]);
					}
				}
				for (int i = 0; i < nextStage; i++) {
					SaveLoadManager.Instance.SetString("TournamentOpponentProfiles_" + i, winnerOponents[i]);
				}
				// A stored stage of 2 or 3 halves to 1, which counts as winning the whole tour.
				if (nextStage == 1) {
					ParametersManager.Instance.IncreaseToursWon();
				}
			}
			else
			{
				// On a tournament loss the player leaves the tournament. Notifications are rebuilt
				// only when the notifications manager exists and reports itself initialized.
				SaveLoadManager.Instance.SetBool("IsStillInTournament", false);				
				if (LocalNotificationsManager.Instance != null && LocalNotificationsManager.Instance.Initialized)
				{
					LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
				}
			}			
		}

		if(PlayerScore == OpponentScore)
		{
			draw = true;
		}
		else
		{
			draw = false;
		}

		HUDManager.Instance.ShowHUDTopContainer(true);
		ShowObjectives();
		SetPlayersAvatars();
		// Campaign matches always compute rewards, with victory bonuses only when won. A lost PVP
		// match grants nothing, but still reports zeros and an empty pool list to analytics.
		if(!SharedManager.Instance.IsCurrentGamePVP || playerWon)
		{
			SetRewards();
		}
		else
		{
			MatchEndInformVault(playerWon, 0, 0, 0, new List<MapRewardPoolDataEntity>());
		}

		// Both steps depend on playerWon and draw having been set above, which is why they come
		// last.
		SetResult();
		StartAnimations();
		
		SwrveManager.Instance.ReportMatchEnd(playerWon);
	}

	private void RepositionMiddleContent()
	{
		// Button and panel layout. In campaign, share shows only on a win, continue always shows,
		// and rematch shows only on a loss. A PVP win shows match facts and rewards. A PVP loss
		// replaces them with the revenge and powerup buttons and shows no continue button.
		if(!SharedManager.Instance.IsCurrentGamePVP)
		{
			ShowButtons(playerWon, true, !playerWon);
			RewardsParent.SetActive(true);
			GetRevengeButton.SetActive(false);
			PowerUpsButtonsParent.SetActive(false);
			MatchFactsParent.SetActive(false);
		}
		else
		{
			if(playerWon)
			{
				InitMatchFacts();
				MatchFactsParent.SetActive(true);
				ShowButtons(true, true, false);
				GetRevengeButton.SetActive(false);
				PowerUpsButtonsParent.SetActive(false);
				RewardsParent.SetActive(true);
			}
			else
			{
				MatchFactsParent.SetActive(false);
				ShowButtons(false, false, false);
				GetRevengeButton.SetActive(true);
				PowerUpsButtonsParent.SetActive(true);
				RewardsParent.SetActive(false);
			}
		}
	}

	private void InitMatchFacts()
	{
		// Copies four counters from SharedManager as plain numbers into the match-facts panel.
		DamageDealtByMe.text = SharedManager.Instance.DamageDealtByMe.ToString();
		DamageDealtByOpponent.text = SharedManager.Instance.DamageDealtByOpponent.ToString();
		DuelsWonByMe.text = SharedManager.Instance.DuelsWonByMe.ToString();
		DuelsWonByOpponent.text = SharedManager.Instance.DuelsWonByOpponent.ToString();
	}

	public void ShowPopup()
	{
		// Marks the current screen as the results screen. HidePopup sets it back to Map.
		PopupsManager.Instance.UpdateCurrentScreen("MatchResults");

		// Each subscription here is removed in HidePopup. Calling ShowPopup twice without
		// HidePopup in between would attach the handlers twice.
		FacebookUnityManager.Instance.OnSynchronizeFacebookFriendsSuccessEvent += onSynchronizeFacebookFriendsSuccessEvent;
		FacebookUnityManager.Instance.OnLoginSuccessEvent += onLoginSuccessEvent;
		
		FacebookUnityManager.Instance.OnMessagePostedEvent += DisableShareButton;

		IsVisible = true;
		AnimationsEnabled = true;
		// The tutorial pointer is shown only once the popup's show animation completes.
		popup.Show(delegate {
			TutorialManager.Instance.ShowResulsScreenPointer();
		});

		AudioManager.Instance.StopSupportersIdle();
		AudioManager.Instance.FadeInMusic(SoundEffects.MenusMusic, 3f);
		if (playerWon)
		{
			// A 50/50 choice between the two victory voice lines. Draws that count as wins also
			// get a victory line.
			if (UnityEngine.Random.Range(0f, 1f) <= 0.5f) {
				AudioManager.Instance.PlaySFX(SoundEffects.VOCYouWin);
			} else {
				AudioManager.Instance.PlaySFX(SoundEffects.VOCWinner);
			}
		}
		else
		{
			AudioManager.Instance.PlaySFX(SoundEffects.VOCYouLose);
		}
		
		SetAvatars();
		// Resets the share button and alreadyShared on every showing, so a share from an earlier
		// match does not carry over.
		EnableShareButton();
		RepositionMiddleContent();

		//head to head records and achievements
		if (SharedManager.Instance.IsCurrentGamePVP) {
			// Head-to-head records are keyed by the opponent's profile ID. A first meeting creates
			// a record with a single win, draw or loss; later meetings increment the matching
			// counter.
			bool recordExists = false;
			LadderPlayerEntity currentOpponent = SharedManager.Instance.CurrentOpponentLadderEntity;
			string opponentID = currentOpponent.belviniaProfileID;
			if (ParametersManager.Instance.HeadToHeadRecords.ContainsKey(opponentID)) {
				recordExists = true;
			}
			
			if (!recordExists) {
				HeadToHeadEntity entity = new HeadToHeadEntity();
				entity.OpponentId = opponentID;
				if (playerWon) {
					entity.Wins = 1;
				} else if (draw) {
					entity.Draws = 1;
				} else {
					entity.Losses = 1;
				}
				// Adds under currentOpponent.belviniaProfileID, which is the same value as
				// opponentID. The ContainsKey check above keeps Add from throwing on a duplicate.
				ParametersManager.Instance.HeadToHeadRecords.Add(currentOpponent.belviniaProfileID, entity);				
			} else {
				if (playerWon) {
					ParametersManager.Instance.HeadToHeadRecords[opponentID].Wins++;
				} else if (draw) {
					ParametersManager.Instance.HeadToHeadRecords[opponentID].Draws++;
				} else {
					ParametersManager.Instance.HeadToHeadRecords[opponentID].Losses++;
				}
			}

			ParametersManager.Instance.SaveHeadToHeadRecords();
			
			// The win count is read after the update above, so the first ever win against an
			// opponent passes 1.
			AchievementsManager.Instance.HandleAchievementsAfterPVPMatch(playerWon, currentOpponent, ParametersManager.Instance.HeadToHeadRecords[opponentID].Wins);
			
			// Sends both flags to the server profile; a drawn score that counted as a win sends
			// playerWon and draw both true.
			NetworkManagerUnity.Instance.UpdateProfileWinRatio(playerWon, draw);
		}
	}

	public void EnableAllButtonsTutorial(bool enable)
	{
		
		// Toggles the close and continue buttons together through their half-visible alpha
		// controllers.
		this.CloseButtonAlphaController.ShowButton(enable);
		this.ContinueButtonAlphaController.ShowButton(enable);
	}

	public void EnableShareButtonTutorial(bool enable)
	{		
		this.ShareButtonParent.SetActive(enable);  
		if(!enable)
		{
			// When share is hidden, continue moves to x = 0, keeping its y and z, so it sits
			// centred alone.
			this.ContinueButton.transform.localPosition = new Vector3(0f,ContinueButton.transform.localPosition.y,ContinueButton.transform.localPosition.z);
		}
	}
	
	public UnityEngine.Texture2D UnconnectedAvatarTexture;

	/// <summary>
	/// The left portrait shows the Facebook avatar at scale 2 when logged in, otherwise the
	/// placeholder texture at scale 1. ForceBuild is called after each texture swap so the sprite
	/// rebuilds from the new texture.
	/// </summary>
	public void SetAvatars()
	{
		if(FacebookUnityManager.Instance.IsLoggedIn)
		{
			LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = FacebookUnityManager.Instance.User.AvatarTexture;
			LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
			LeftPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(2f, 2f, 1f);
		}
		else
		{
			LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = UnconnectedAvatarTexture;
			LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
			LeftPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(1f, 1f, 1f);
		}
		
		if(SharedManager.Instance.IsCurrentGamePVP)
		{
			// In PVP, the opponent's Facebook avatar is used only when logged in and the opponent
			// entry has a Facebook friend attached. Otherwise the placeholder is used.
			if(FacebookUnityManager.Instance.IsLoggedIn && SharedManager.Instance.CurrentOpponentLadderEntity != null 
				&& SharedManager.Instance.CurrentOpponentLadderEntity.fbFriend != null)
			{
				RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = SharedManager.Instance.CurrentOpponentLadderEntity.fbFriend.AvatarTexture;
				RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
				RightPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(2f, 2f, 1f);
			}
			else
			{
				RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = UnconnectedAvatarTexture;
				RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
				RightPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(1f, 1f, 1f);
			}
			
			RightPlayerAvatar.gameObject.SetActive(false);
			RightPlayerFacebookAvatar.gameObject.SetActive(true);
		}
		else
		{
			// In campaign, the right side shows the opponent formation's best player. With no
			// formation, the right side is left as it was.
			if(SharedManager.Instance.CurrentOpponentsFormation != null)
			{
				PlayerEntity RightPlayerEntity = SharedManager.Instance.CurrentOpponentsFormation.GetBestPlayer();
				RightPlayerAvatar.InitializePortrait(RightPlayerEntity);
				RightPlayerAvatar.gameObject.SetActive(true);
				RightPlayerFacebookAvatar.gameObject.SetActive(false);
			}
		}
	}

	public void HidePopup()
	{
		// Ordering: reset the screen name, drop the event handlers, credit XP, then animate out.
		// The unload and IsVisible reset wait for the animation to finish.
		PopupsManager.Instance.UpdateCurrentScreen("Map");

		FacebookUnityManager.Instance.OnSynchronizeFacebookFriendsSuccessEvent -= onSynchronizeFacebookFriendsSuccessEvent;
		FacebookUnityManager.Instance.OnLoginSuccessEvent -= onLoginSuccessEvent;
		
		FacebookUnityManager.Instance.OnMessagePostedEvent -= DisableShareButton;

		// XP is credited here, on close, rather than in SetRewards.
		OnHide();
		particlesParent.SetActive(false);
		popup.Hide(delegate {
			IsVisible = false;
			UnloadAllCollectionData();
		});

		//Tutorial stuff
		if (this.RewardPlayers != null && this.RewardPlayers.Count > 0) {
			// With rewarded players, the three tutorial notifications run in each player's
			// inventory callback, so two players trigger them twice. With none, they run once
			// straight away. RewardPlayers stays null until SetRewards first runs.
			foreach (PlayerEntity p in this.RewardPlayers) {
				GameGlobals.AddPlayerToInventory(
					p.DataID, 
					delegate { 
						TutorialManager.Instance.OnResultsPopupClose();
						TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.DoSomethingOnResultScreen);
						TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.HideResultPopup);
					}
				);
			}
		} else {
			TutorialManager.Instance.OnResultsPopupClose();
			TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.DoSomethingOnResultScreen);
			TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.HideResultPopup);
		}
		
		SwrveManager.Instance.ReportMatchEndPopupHide(playerWon);
	}

	private void OnHide()
	{
		// Clearing this flag makes the next PlayRewardsAnimation step return, which ends the tile
		// chain.
		AnimationsEnabled = false;
		
		XpReward.StopAllCoroutines();
		// The full reward amount is added, wherever the counter animation had got to, and is
		// saved.
		XpLevelManager.Instance.AddXpWithSave(XpReward.rewardAmount);
		HUDManager.Instance.FillHUD();
		// The HUD is refreshed now and again after 0.5 seconds.
		Utils.WaitForSecondsUtils(this, 0.5f, () => HUDManager.Instance.FillHUD());
	}

	private void StartAnimations()
	{
		// Particles and spinners are switched on or off in every case. The cup and explosions play
		// only on a win, 0.5 seconds later.
		SetAnimatedObjects();
		if (playerWon == false)
		{
			return;
		}
		
		Utils.WaitForSecondsUtils(this, 0.5f, () => 
		{
			PlayCupAnimation();
			PlayExplosion(2);
		});
	}

	private void SetAnimatedObjects()
	{
		particlesParent.SetActive(playerWon);
		for (int i = 0; i < spinners.Length; i++) 
		{
			spinners [i].SetActive (playerWon);
		}
	}
	
	
	
	private void PlayCupAnimation()
	{
		// The cup starts at zero scale and grows to full size over 1 second. The easeOutBack
		// easing overshoots slightly before settling.
		CupSprite.transform.localScale = Vector3.zero;
		Hashtable args = iTween.Hash("islocal", true, "scale", Vector3.one, "time", 1f, "easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(CupSprite.gameObject,args);	
	}
	
	/// <summary>
	/// Recursive: each call plays all bursts, decrements the count and reschedules itself after 1
	/// second while the count stays positive. For example, 2 gives two volleys 1 second apart; 0 or
	/// 1 gives a single volley.
	/// </summary>
	private void PlayExplosion(int numberOfShots)
	{
		for (int i = 0; i < ExplosionWin.Length; i++) 
		{
			ExplosionWin[i].Play();
		}
		numberOfShots--;
		if (numberOfShots > 0)
		{
			Utils.WaitForSecondsUtils(this, 1f, () => PlayExplosion(numberOfShots));
		}
	}

	private void SetResult()
	{
		LeftResult.text = PlayerScore.ToString();
		RightResult.text = OpponentScore.ToString();

		string playerName;
		string opponentName;

		if(!SharedManager.Instance.IsCurrentGamePVP)
		{
			// The saved team name falls back to the localized player label. A stored empty name is
			// also replaced by the check below.
			playerName = SaveLoadManager.Instance.GetString("Save_TeamName", Localization.instance.Get("ID_LABEL_PLAYER"));
			opponentName = Localization.instance.Get("ID_LABEL_OPPONENT");
		}
		else
		{
			playerName = SaveLoadManager.Instance.GetString("Save_TeamName", Localization.instance.Get("ID_LABEL_PLAYER"));
			// In PVP the opponent is named from the ladder entry; an empty name falls back to the
			// localized opponent label.
			opponentName = SharedManager.Instance.CurrentOpponentLadderEntity.playerName;
		}

		if(string.IsNullOrEmpty(playerName))
		{
			playerName = Localization.instance.Get("ID_LABEL_PLAYER");
		}
		if(string.IsNullOrEmpty(opponentName))
		{
			opponentName = Localization.instance.Get("ID_LABEL_OPPONENT");
		}

		LeftPlayerName.text = playerName;
		RightPlayerName.text = opponentName;

		Title.text = playerWon ? Localization.instance.Get("ID_RESULTS_YOU_WIN") : Localization.instance.Get("ID_RESULTS_YOU_LOSE");


		// The banner, sign, cup and ball sprites each swap between a victory name and a lost name.
		resultLabelBG.SetSprite(playerWon ? "match_result_banner_victory" : "match_result_banner_lost");
		resultLabelText.SetSprite(playerWon ? "match_result_sign_victory" : "match_result_sign_lost");

		CupSprite.SetSprite(playerWon ? "MatchResult_Icon_GoldenCup" : "match_result_lost_flag");
		GoldenBallSprite.SetSprite(playerWon ? "MatchResult_Icon_ball" : "match_result_ball_lost");
		ShowHintOrFriendsLeaderboard(true);
		
		
	}
	
	/// <summary>
	/// A win shows the friends leaderboard and a loss shows a coach hint. PVP always hides the
	/// leaderboard afterwards, so a PVP win shows neither. The cup sprites are only ever switched
	/// on here. The Facebook login and friend-sync handlers call this again so the leaderboard can
	/// refresh.
	/// </summary>
	public void ShowHintOrFriendsLeaderboard(bool show = true)
	{		
		if(show)
		{
			if (playerWon)
			{
				ShowFBFriends();
				ShowHint(false);
				CupSprite.gameObject.SetActive(true);
			}
			else
			{
				ShowHint();
				ShowFBFriends(false);
				CupLostSprite.gameObject.SetActive(true);
			}
		}
		else
		{
			ShowFBFriends(false);
			ShowHint(false);
		}
		
		if(SharedManager.Instance.IsCurrentGamePVP)
		{
			ShowFBFriends(false);
		}
		
	}
	
	/// <summary>
	/// When the rematch button is shown, it displays the energy icon and the match energy price.
	/// </summary>
	private void ShowButtons(bool shareButton, bool continueButton, bool rematchButton = false)
	{
		ShareButton.SetActive(shareButton);
		ContinueButton.SetActive(continueButton);
		RematchButton.SetActive(rematchButton);
		if(rematchButton)
		{
			RematchIconSprite.SetSprite("energy");
			RematchLabel1.text = Constants.MatchEnergyPrice.ToString();
		}
	}

	private void SetPlayersAvatars()
	{
	}
	
	/// <summary>
	/// Clears every row first, then fills one row per objective after a 1 second delay. The
	/// objective count must not exceed the number of rows.
	/// </summary>
	private void ShowObjectives()
	{


		for (int i = 0; i < ObjectiveDescription.Length; i++) 
		{
			ObjectiveDescription[i].text = string.Empty;	
			ObjectiveDots[i].gameObject.SetActive(false);
			ObjectiveStatusIcon[i].gameObject.SetActive(false);
		}
		
		List<MapObjectiveEntity> ObjectivesList = SharedManager.Instance.CurrentMapData.Objectives;
		// This is the map data's own list, so the default objective added here stays in
		// CurrentMapData for any later reads.
		if(ObjectivesList.Count == 0)
		{
			ObjectivesList.Add(new MapObjectiveEntity());
		}
		
		SetVerticallyPosition(ObjectivesObjects, ObjectivesList.Count == 1);
		Utils.WaitForSecondsUtils(this, 1.0f, () => 
		{
			for (int i = 0; i < ObjectivesList.Count; i++) 
			{

				// The icon sprite shows pass or fail per objective.
				ObjectiveStatusIcon[i].SetSprite(ObjectivesList[i].isPassed? "MatchResult_succes": "MatchResult_Fail");

				float staticOffset = 1.5f;
				// The icon is placed 1.5 units past the estimated width of the full text. For
				// example, text 4 units wide puts it at the description's x plus 5.5, so it lands
				// where the typing will end.
				float textSize = ObjectiveDescription[i].GetEstimatedMeshBoundsForString(GameGlobals.MapObjectiveToString(ObjectivesList[i])).size.x;
				float postionOffset = staticOffset + textSize;			
				ObjectiveStatusIcon[i].transform.localPosition = new Vector3(ObjectiveDescription[i].transform.localPosition.x + postionOffset, ObjectiveStatusIcon[i].transform.localPosition.y, ObjectiveStatusIcon[i].transform.localPosition.z);

				TextMeshAnimation(0, ObjectiveDescription[i], GameGlobals.MapObjectiveToString(ObjectivesList[i]), ObjectiveDots[i].gameObject, ObjectiveStatusIcon[i].gameObject);
			}
		});
	}
	
	private void SetVerticallyPosition(GameObject[] objects, bool OnlyFirstOneIsVisible)
	{
		// Needs at least two objects. The first is always shown, and sits centred or on top
		// depending on the flag.
		objects[0].SetActive(true);
		objects[1].SetActive(!OnlyFirstOneIsVisible);
		if(OnlyFirstOneIsVisible)
		{
			objects[0].transform.localPosition = new Vector3(objects[0].transform.localPosition.x, centeredTextPositionY, objects[0].transform.localPosition.z);
		}
		else
		{
			objects[0].transform.localPosition = new Vector3(objects[0].transform.localPosition.x, topTextPosityonY, objects[0].transform.localPosition.z);
			objects[1].transform.localPosition = new Vector3(objects[1].transform.localPosition.x, bottomTextPositionY, objects[1].transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Typewriter effect: each step waits 0.05 seconds, plus startDelay on the first step only,
	/// then shows one more character and schedules the next. For example, a three-letter text
	/// appears in steps at about 0.05, 0.10 and 0.15 seconds. The text must be non-empty for the
	/// first Substring.
	/// </summary>
	private void TextMeshAnimation(int step, tk2dTextMesh textMesh, string text, GameObject firstObject, GameObject lastObject, float startDelay = 0f)
	{	
		float newDelayBetween = 0.05f; //in seconds
		if(step == 0)
		{
			newDelayBetween += startDelay;
		}
		
		Utils.WaitForSecondsUtils(this, newDelayBetween, () => 
		  {
			textMesh.text = text.Substring(0, step + 1);
			if(step == 0)
			{
				// firstObject (the dot) appears with the first character, and lastObject (the
				// status icon) with the last.
				firstObject.SetActive(true);
			}
			if(step == text.Length - 1)
			{
				lastObject.SetActive(true);
			}
			step++;
			if(step < text.Length)
			{
				TextMeshAnimation(step, textMesh, text, firstObject, lastObject);
			}
		});
	}
	
	/// <summary>
	/// Adds up coins, diamonds, PvP tickets, XP, powerups and players for this match. Currency is
	/// credited immediately; XP is credited later in OnHide. It then builds the tiles and schedules
	/// their animation.
	/// </summary>
	private void SetRewards()
	{
		OnXPCounterUpdate(0);
		MapRewardEntity rewardEntity = SharedManager.Instance.CurrentMapData.Rewards;
		
		// Each multiplier is 1 plus the number of selected-formation players with the skill times
		// the skill's percentage. For example, 2 players at 10% give 1.2.
		float xpBonusForHeroes = 1 + (FormationManager.Instance.GetPlayersNumberWithPassiveSkill(
			FormationManager.Instance.GetSelectedFormation, PlayerSkillType.ManagersMove) * 
			(PlayerSkillManager.Instance.GetPlayerSkill(PlayerSkillType.ManagersMove).IncreaseXPReward / 100.0f)); 

		float goldBonusForHeroes = 1 + (FormationManager.Instance.GetPlayersNumberWithPassiveSkill(
			FormationManager.Instance.GetSelectedFormation, PlayerSkillType.BlingTing) * 
			(PlayerSkillManager.Instance.GetPlayerSkill(PlayerSkillType.BlingTing).IncreaseCoinReward / 100.0f));

		// Rounded up; for example, 50 participation coins at 1.2 give 60.
		int SoftCurrency = Mathf.CeilToInt(rewardEntity.CoinsParticipate * goldBonusForHeroes);
		int HardCurrency = 0;
		int pvpTicket = 0;
		int experience = rewardEntity.XpParticipate;
		
		xpDescriptionList.Add(string.Format(Localization.instance.Get("ID_XP_BONUS_PARTICIPATE"), rewardEntity.XpParticipate.ToString()).ToUpper());
		// Surrendering clears only the participation coins computed so far; any later additions
		// still apply.
		if (SharedManager.Instance.LastMatchSurrendered)
		{
			SoftCurrency = 0;
		}

		Dictionary<EnumRewards, int> rewardPowerups = new Dictionary<EnumRewards, int>();
		// Rebuilt on every call, and read again by HidePopup to add the players to the inventory.
		RewardPlayers = new List<PlayerEntity>();
		List<MapRewardPoolDataEntity> poolRewards = new List<MapRewardPoolDataEntity>();
		if (PlayerScore > 0)
		{
			// Goal XP rounds up per-goal XP times goals times the bonus; for example, 10 per goal,
			// 3 goals and 1.2 give 36.
			int goalExperience = Mathf.CeilToInt(rewardEntity.XpScoredGoal * PlayerScore * xpBonusForHeroes);
			xpDescriptionList.Add(string.Format(Localization.instance.Get("ID_XP_BONUS_GOALS"), PlayerScore.ToString(), goalExperience).ToUpper());
			experience += goalExperience;
		}

		// The clean-sheet bonus depends only on the opponent scoring zero, so it applies on a loss
		// too.
		if (OpponentScore == 0)
		{
			experience += Mathf.CeilToInt(rewardEntity.XpCleanSheet * xpBonusForHeroes);
			xpDescriptionList.Add(string.Format(Localization.instance.Get("ID_XP_BONUS_CLEAN_SHEET"), Mathf.CeilToInt(rewardEntity.XpCleanSheet * xpBonusForHeroes).ToString()).ToUpper());
		}

		if (playerWon)
		{
			SoftCurrency += Mathf.CeilToInt(rewardEntity.CoinsVictory * goldBonusForHeroes);
			experience += Mathf.CeilToInt(rewardEntity.XpVictory * xpBonusForHeroes);
			xpDescriptionList.Add(string.Format(Localization.instance.Get("ID_XP_BONUS_VICTORY"), Mathf.CeilToInt(rewardEntity.XpVictory * xpBonusForHeroes).ToString()).ToUpper());

			if (rewardEntity.Pools != null)
			{
				// One pool is chosen by weighted random, and its entries are copied into a new
				// list.
				poolRewards = new List<MapRewardPoolDataEntity>(rewardEntity.Pools[GetRandomPollID(rewardEntity)].Data);
				// A copy of the pool's Data, so the forced entries added below stay out of the
				// shared map data.
				if (rewardEntity.ForcedPool != null)
				{
					// Forced entries are added when the map ID is beyond the last unlocked stadium
					// index, or in any PVP match.
					if (ParametersManager.Instance.LastUnlockedStadiumIndex < SharedManager.Instance.CurrentMapData.ID || SharedManager.Instance.IsCurrentGamePVP) { // PVP is always rewarding
						for (int i = 0; i < rewardEntity.ForcedPool.Data.Count; i++)
						{
							poolRewards.Add(rewardEntity.ForcedPool.Data[i]);
						}
					}
				}

				// Each Param is parsed as an integer, except for Player entries, where it is an
				// ID. Boost1 to Boost5 map to Shuffle, ExtraTime, MagicSkill, Whistle and RedCard.
				// They are granted at once through Buy and also counted per type for the tiles.
				// Duplicate pool entries of one boost merge into a single tile.
				for (int i = 0; i < poolRewards.Count; i++)
				{
					MapRewardPoolDataEntity dataEntity = poolRewards[i];
					switch (dataEntity.Type)
					{
						case EnumRewards.Coins:
							SoftCurrency += Mathf.CeilToInt(int.Parse(dataEntity.Param) * goldBonusForHeroes);
							break;
						case EnumRewards.Diamonds:
							HardCurrency += int.Parse(dataEntity.Param);
							break;
						case EnumRewards.PvpTicket:
							pvpTicket += int.Parse(dataEntity.Param);
							break;
						case EnumRewards.Boost1:
							if (rewardPowerups.ContainsKey(EnumRewards.Boost1))
							{
								rewardPowerups[EnumRewards.Boost1] += int.Parse(dataEntity.Param);
							}
							else
							{
								rewardPowerups.Add(EnumRewards.Boost1, int.Parse(dataEntity.Param));
							}
							PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).Buy(int.Parse(dataEntity.Param));
							break;
						case EnumRewards.Boost2:
							if (rewardPowerups.ContainsKey(EnumRewards.Boost2))
							{
								rewardPowerups[EnumRewards.Boost2] += int.Parse(dataEntity.Param);
							}
							else
							{
								rewardPowerups.Add(EnumRewards.Boost2, int.Parse(dataEntity.Param));
							}
							PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime).Buy(int.Parse(dataEntity.Param));
							break;
						case EnumRewards.Boost3:
							if (rewardPowerups.ContainsKey(EnumRewards.Boost3))
							{
								rewardPowerups[EnumRewards.Boost3] += int.Parse(dataEntity.Param);
							}
							else
							{
								rewardPowerups.Add(EnumRewards.Boost3, int.Parse(dataEntity.Param));
							}
							PowerupsManager.Instance.GetPowerUp(PowerUpType.MagicSkill).Buy(int.Parse(dataEntity.Param));
							break;
						case EnumRewards.Boost4:
							if (rewardPowerups.ContainsKey(EnumRewards.Boost4))
							{
								rewardPowerups[EnumRewards.Boost4] += int.Parse(dataEntity.Param);
							}
							else
							{
								rewardPowerups.Add(EnumRewards.Boost4, int.Parse(dataEntity.Param));
							}
							PowerupsManager.Instance.GetPowerUp(PowerUpType.Whistle).Buy(int.Parse(dataEntity.Param));
							break;
						case EnumRewards.Boost5:
							if (rewardPowerups.ContainsKey(EnumRewards.Boost5))
							{
								rewardPowerups[EnumRewards.Boost5] += int.Parse(dataEntity.Param);
							}
							else
							{
								rewardPowerups.Add(EnumRewards.Boost5, int.Parse(dataEntity.Param));
							}
							PowerupsManager.Instance.GetPowerUp(PowerUpType.RedCard).Buy(int.Parse(dataEntity.Param));
							break;
						case EnumRewards.Player:
							PlayerEntity p = GameGlobals.CreateEntityBasingOnID(dataEntity.Param);
							RewardPlayers.Add(p);
							break;
					}
				}
			}
			
			
		}

		// Currency and tickets are credited immediately, before any animation plays.
		ParametersManager.Instance.AddSoftCurrency(SoftCurrency, CurrencyOperationType.earned, false);
		ParametersManager.Instance.AddHardCurrency(HardCurrency, CurrencyOperationType.earned, false);
		PvpEnergyManager.Instance.AddPVPEnergy(pvpTicket);

		if (!TutorialManager.Instance.TutorialIsCompleted) { // tutorial level up tips
			// During the tutorial, a gain that would reach two or more levels is trimmed to one XP
			// short of Level + 2. For example, at Xp 100 with Level + 2 needing 500, experience
			// becomes 399, for a total of 499.
			if (XpLevelManager.Instance.IsEnoughtForNextLevel(experience) && XpLevelManager.Instance.LevelAvailableForGivenXp(experience) > XpLevelManager.Instance.Level + 1) {
				// multiple level advancement possible, need to update the check condition ! (the +2 is intentional)
				experience = XpLevelManager.Instance.GetXpRequiredForLevel(XpLevelManager.Instance.Level + 2) - XpLevelManager.Instance.Xp - 1;
			}
			// Only levels 1 to 6 have a tutorial level-up step; from level 7 nothing is notified.
			if (XpLevelManager.Instance.IsEnoughtForNextLevel(experience))
			{
				if (XpLevelManager.Instance.Level == 1)
				{
					TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.LevelUp_ToLevel2, false);
				}
				else if (XpLevelManager.Instance.Level == 2)
				{
					TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.LevelUp_ToLevel3, false);
				}
				else if (XpLevelManager.Instance.Level == 3)
				{
					TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.LevelUp_ToLevel4, false);
				}
				else if (XpLevelManager.Instance.Level == 4)
				{
					TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.LevelUp_ToLevel5, false);
				}
				else if (XpLevelManager.Instance.Level == 5)
				{
					TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.LevelUp_ToLevel6, false);
				}
				else if (XpLevelManager.Instance.Level == 6)
				{
					TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.LevelUp_ToLevel7, false);
				}
			}
		}

		Fillrewards(SoftCurrency, HardCurrency, pvpTicket, experience, rewardPowerups, RewardPlayers);

		// After 2 seconds, positive XP runs the counter for 1.2 seconds per bonus line (3 lines
		// give 3.6 seconds) alongside the bonus-line animation. The tiles start when the counter
		// finishes. With no XP, the tiles start straight away.
		Utils.WaitForSecondsUtils(this, 2f, () => 
		  {	
			if (experience > 0)
			{
				StartXPCounter(0, experience, xpDescriptionList.Count * 1.2f);
				StartXPDescriptionAnimation();
			}
			else
			{
				PlayRewardsAnimation();
			}
		});

		MatchEndInformVault(playerWon, HardCurrency, SoftCurrency, experience, poolRewards);

		// Duels won and the longest orb chain are added on top of the match experience before the
		// score update; this sum is not what the player is credited.
		int bonusXp = experience + SharedManager.Instance.DuelsWonByMe + SharedManager.Instance.LongestOrbChain;
		ParametersManager.Instance.UpdateMatchScores(SharedManager.Instance.CurrentMapData.ID, bonusXp);

	}

	/// <summary>
	/// Sends the outcome to analytics. The score bucket caps the goal difference at 3 and adds "+"
	/// above 2. So 2-1 gives "Win_1", 5-1 gives "Win_3+", 0-3 gives "Lose_3+" and equal scores give
	/// "Draw". The "Crash" value is always overwritten.
	/// </summary>
	private void MatchEndInformVault(bool playerWon, int hardCurrency, int softCurrency, int experience, List<MapRewardPoolDataEntity> poolRewards)
	{
		string result = "Crash";
		if (playerWon)
		{
			result = "Win";
		}
		else
		{
			result = "Lose";
		}
		string score = "Draw";
		int difference = SharedManager.Instance.LastMatchPlayerScore - SharedManager.Instance.LastMatchOpponentScore;
		if (difference > 0)
		{
			score = "Win_" + Math.Min(difference, 3);
			if (difference > 2)
			{
				score += "+";
			}
		}
		else if (difference < 0)
		{
			score = "Lose_" +Math.Min(difference * -1, 3);
			if (difference < -2)
			{
				score += "+";
			}
		}
		// The total is passed to VaultManager.MatchEnd. The loop below relies on PitchPosition
		// values from Goalkeeping to Offense being consecutive integers.
		int formationOverall = 0;
		// Adds up every stat of every player in every position, from Goalkeeping to Offense.
		for (int position = (int)PitchPosition.Goalkeeping; position <= (int)PitchPosition.Offense; position++)
		{
			foreach (PlayerEntity p in FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)position])
			{
				foreach(KeyValuePair<PlayerStats, int> entry in p.Stats)
				{
					formationOverall += entry.Value;
				}
			}
		}
		int levelUp = 0;
		int nextotherlevel = XpLevelManager.Instance.Level;
		int cumulatedExperience = experience;
		// Projects the level after adding the new XP to the current total, stopping at
		// Constants.MaxLevel. levelUp holds the new level, or stays 0 when no level is gained.
		if (experience > 0)
		{
			// revise level and level up on the basis of experience
			while(nextotherlevel < Constants.MaxLevel && XpLevelManager.Instance.GetXpRequiredForLevel(nextotherlevel + 1) <= cumulatedExperience + XpLevelManager.Instance.Xp)
			{
				Debug.Log("Next level");
				++nextotherlevel;
			}
		}
		if (nextotherlevel != XpLevelManager.Instance.Level)
		{
			levelUp = nextotherlevel;
		}

		// One token per pool entry. "HC" and "SC" can appear twice, once from a pool entry and
		// again from the totals below.
		string rewardsList = string.Empty;
		for (int i = 0; i < poolRewards.Count; i++)
		{
			MapRewardPoolDataEntity dataEntity = poolRewards[i];
			switch (dataEntity.Type)
			{
				case EnumRewards.Coins:
					rewardsList += "SC ";
					break;
				case EnumRewards.Diamonds:
					rewardsList += "HC ";
					break;
				case EnumRewards.PvpTicket:
					rewardsList += "PvpTicket ";
					break;
				case EnumRewards.Boost1:
					rewardsList += "Boost1 ";
					break;
				case EnumRewards.Boost2:
					rewardsList += "Boost2 ";
					break;
				case EnumRewards.Boost3:
					rewardsList += "Boost3 ";
					break;
				case EnumRewards.Boost4:
					rewardsList += "Boost4 ";
					break;
				case EnumRewards.Boost5:
					rewardsList += "Boost5 ";
					break;
				case EnumRewards.Player:
					rewardsList += "Player ";
					break;
			}
		}
		if (hardCurrency > 0)
		{
			rewardsList += "HC ";
		}
		if (softCurrency > 0)
		{
			rewardsList += "SC ";
		}
		
		// Tournament is checked before PVP, so a tournament match is never reported as PVP.
		string typeOfMatch = "Campaign";
		if(SharedManager.Instance.IsCurrentGameTournament)
		{
			typeOfMatch = "Tournament";
		}
		else if(SharedManager.Instance.IsCurrentGamePVP)
		{
			typeOfMatch = "PVP";
		}

		VaultManager.Instance.MatchEnd(SharedManager.Instance.CurrentMapData.ID, typeOfMatch, result, score, formationOverall, hardCurrency, softCurrency, rewardsList, levelUp);
		FlurryUnityManager.Instance.MatchEnd(SharedManager.Instance.CurrentMapData.ID);
	}
	
	private int GetRandomPollID(MapRewardEntity rewardEntity)
	{
		// The integer Range excludes its upper bound, which is where the 1 to 99 range comes from.
		// Chances add up cumulatively: with chances 50, 30 and 20, a roll of 60 fails at 50 and
		// passes at 80, so it picks pool 1. A roll above the total of all chances falls back to
		// pool 0.
		int randomValue = UnityEngine.Random.Range(1, 100); // between 1 and 99
		int tempValue = 0;
		int pollID = 0;
		for (int i = 0; i < rewardEntity.Pools.Length; i++)
		{
			tempValue += rewardEntity.Pools[i].Chance;
			if (randomValue <= tempValue)
			{
				pollID = i;
				break;
			}
		}

		return pollID;
	}
	
	/// <summary>
	/// Starts the first queued tile, removes it, waits its step count times the animation time
	/// step, then recurses. The chain stops when the queue empties or AnimationsEnabled is cleared.
	/// </summary>
	private void PlayRewardsAnimation()
	{
		if(!AnimationsEnabled)
			return;
		
		if(rewardsAnimationsList.Count == 0)
		{
			return;
		}
		rewardsAnimationsList[0].StartAnimation();
		float delay = rewardsAnimationsList[0].animationSteps * Constants.RewardAnimationTimeStep;
		rewardsAnimationsList.RemoveAt(0);
		
		Utils.WaitForSecondsUtils(this, delay , () => PlayRewardsAnimation());
	}

	/// <summary>
	/// Every read instantiates a new reward prefab under RewardsContainer at unit scale, so each
	/// access adds another tile.
	/// </summary>
	private MatchResultRewardController CreateRewardObject
	{
		get
		{
			GameObject rewardObj = Instantiate(Resources.Load("Prefabs/UIItems/ResultReward")) as GameObject;
			MatchResultRewardController reward = rewardObj.GetComponent<MatchResultRewardController>(); 
			reward.transform.parent = RewardsContainer.transform;
			reward.transform.localScale = Vector3.one;
			return reward;
		}
	}

	public GameObject RewardsContainer;
	/// <summary>
	/// The XP tile is always first and takes position 0 of the chosen layout, followed by coins,
	/// diamonds, tickets, powerups and players in that order.
	/// </summary>
	private void Fillrewards(int softCurrency, int hardCurrency, int vs, int experience, Dictionary<EnumRewards, int> powerups, List<PlayerEntity> newPlayers)
	{
		//First destroy existing rewards, except the XP bar one
		for(int i = RewardsContainer.transform.childCount - 1; i >= 0; i--)
		{
			// Runs from the last child to the first, so destroying a child doesn't shift the
			// indexes still to be visited.
			if(RewardsContainer.transform.GetChild(i).transform != XpReward.transform)
			DestroyImmediate(RewardsContainer.transform.GetChild(i).gameObject);
		}
		
		List<MatchResultRewardController> rewardsList = new List<MatchResultRewardController>();
		rewardsAnimationsList.Clear();
		XpReward.SetReward(experience, EnumRewards.Experience);

		rewardsAnimationsList.Add(XpReward);
		rewardsList.Add(XpReward);

		if (softCurrency != 0)
		{
			MatchResultRewardController newReward = CreateRewardObject;
			newReward.SetReward(softCurrency, EnumRewards.Coins);
			rewardsAnimationsList.Add(newReward);
			rewardsList.Add(newReward);
		}
		if (hardCurrency != 0)
		{
			MatchResultRewardController newReward = CreateRewardObject;
			newReward.SetReward(hardCurrency, EnumRewards.Diamonds);
			rewardsAnimationsList.Add(newReward);
			rewardsList.Add(newReward);
		}
		if (vs != 0)
		{
			MatchResultRewardController newReward = CreateRewardObject;
			newReward.SetReward(vs, EnumRewards.PvpTicket);
			rewardsAnimationsList.Add(newReward);
			rewardsList.Add(newReward);
		}
		if (powerups.Count != 0)
		{
			foreach (KeyValuePair<EnumRewards, int> entry in powerups)
			{
				int value = entry.Value;
				MatchResultRewardController newReward = CreateRewardObject;
				newReward.SetReward(value, entry.Key);
				rewardsList.Add(newReward);
			}
		}
		if (newPlayers.Count != 0)
		{
			foreach (PlayerEntity p in newPlayers)
			{
				MatchResultRewardController newReward = CreateRewardObject;
				newReward.SetNewPlayerReward(p);
				rewardsList.Add(newReward);
			}
		}

		// Layout index is the tile count minus one; for example, XP, coins and two powerups make
		// four tiles, which use the 2x2 grid.
		int rewardCount = rewardsList.Count - 1;
		if (rewardCount < 0 || rewardCount > RewardsPositionList.Count - 1)
		{
			Debug.LogError(" rewards animations List error");
			return;
		}
		
		Vector3[] positions = RewardsPositionList[rewardCount];
		for (int i = 0; i < rewardsList.Count; i++)
		{
			rewardsList[i].transform.localPosition = positions[i];
		}
	}
	
	private void PlayFireworksAnimation()
	{
		fireworkLeft.Play();
		fireworkRight.Play();
	}
	
	private void StartXPDescriptionAnimation()
	{
		// Each bonus line is shown in turn until the queue is empty; the fireworks replay once per
		// line.
		if(xpDescriptionList.Count == 0)
			return;
		
		PlayFireworksAnimation();
		XPDescriptionAnimationIn(xpDescriptionList[0]);
		xpDescriptionList.RemoveAt(0);
	}
	
	private void XPDescriptionAnimationIn(string description)
	{	
		
		// Label and outline start transparent and at the XP amount label's height, then rise 3
		// units over 0.3 seconds while fading in over 0.2 seconds. iTween calls
		// XPDescriptionAnimationOut by name when the move ends.
		XpDescriptionLabel.color = new Color(1,1,1,0);
		XpDescriptionLabelOutline.color = new Color(0,0,0,0);
		XpDescriptionLabel.gameObject.SetActive(true);
		XpDescriptionLabel.transform.localPosition = new Vector3(0,XPAmountLabel.transform.localPosition.y,0);
		XpDescriptionLabel.text = description;
		Vector3 newPosition = new Vector3(XpDescriptionLabel.transform.localPosition.x, XpDescriptionLabel.transform.localPosition.y + 3 , XpDescriptionLabel.transform.localPosition.z);
		Hashtable args = iTween.Hash("islocal",true, "position", newPosition, "easetype", iTween.EaseType.linear.ToString(), "time", 0.3f, "oncomplete", "XPDescriptionAnimationOut", "oncompletetarget", this.gameObject);
		iTween.MoveTo(XpDescriptionLabel.gameObject,args);
		
		Hashtable args2 = iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.2f, "easetype", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "XPDescriptionLabelAlpha");
		iTween.ValueTo(this.gameObject, args2);
	}
	
	private void XPDescriptionAnimationOut()
	{		
		// Holds for 0.6 seconds, then rises another 3 units over 0.3 seconds while fading out,
		// with a 0.1 second delay. The move's completion calls XPDescriptionAnimationFinished by
		// name.
		Utils.WaitForSecondsUtils(this, 0.6f, () => 
			{						
				Vector3 newPosition = new Vector3(XpDescriptionLabel.transform.localPosition.x, XpDescriptionLabel.transform.localPosition.y + 3 , XpDescriptionLabel.transform.localPosition.z);
				Hashtable args = iTween.Hash("islocal",true, "position", newPosition, "easetype", iTween.EaseType.linear.ToString(), "time", 0.3f, "oncomplete", "XPDescriptionAnimationFinished", "oncompletetarget", this.gameObject);
				iTween.MoveTo(XpDescriptionLabel.gameObject,args);			
				
				Hashtable args2 = iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.2f, "delay", 0.1f, "easetype", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "XPDescriptionLabelAlpha");
				iTween.ValueTo(this.gameObject, args2);	
			});
	}
	
	private void XPDescriptionAnimationFinished()
	{
		// After a 0.8 second pause the next line starts, so each line takes about 2 seconds: 0.3 +
		// 0.6 + 0.3 + 0.8.
		XpDescriptionLabel.gameObject.SetActive(false);
		
		Utils.WaitForSecondsUtils(this, 0.8f, () => StartXPDescriptionAnimation());
	}
	
	private void XPDescriptionLabelAlpha(float colorValue)
	{
		// Receives iTween's fade value. The outline alpha is scaled by its starting alpha; for
		// example, a start of 0.6 and a value of 0.5 give 0.3.
		Color newColor = XpDescriptionLabel.color;
		newColor.a = colorValue;
		XpDescriptionLabel.color = newColor;
		
		newColor = XpDescriptionLabelOutline.color;
		newColor.a = colorValue * outLineStartAlpha;
		XpDescriptionLabelOutline.color = newColor;
	}
	
	private void StartXPCounter(int from, int to, float time)
	{
		// A zero or negative duration falls back to 1.2 seconds.
		if(time <= 0)
		{
			time = 1.2f;
		}
		// Integer from and to values make iTween pass ints to OnXPCounterUpdate, so the label
		// counts in whole numbers.
		Hashtable args = iTween.Hash("from", from, "to", to, "time", time, "easetype", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "OnXPCounterUpdate", "oncomplete", "XPCounterOnFinished", "oncompletetarget", this.gameObject);
		iTween.ValueTo(this.gameObject, args);
	}
	
	private void OnXPCounterUpdate(int value)
	{
		XPAmountLabel.text = value.ToString() + " " + Localization.instance.Get("ID_LABEL_RESULT_XP");
	}
	
	private void XPCounterOnFinished()
	{
		PlayRewardsAnimation();
	}

	// hintId: 0=>buy boost, 1=>scout, 2=>train, 3=>replay
	private void ShowHint(bool show = true, int hintId = -1)
	{
		// With hintId -1, one hint is picked at random from those whose buildings are unlocked.
		// The replay hint is always among the choices.
		HintObject.SetActive(show);
		if (hintId == -1)
		{
			MapMenuManager.Instance.CheckLockedBuildings();

			List<int> availableHints = new List<int>();
			if (!MapMenuManager.Instance.ShopBuilding.IsLocked)
			{
				availableHints.Add(0);
			}
			if (!MapMenuManager.Instance.NewPlayersBuilding.IsLocked)
			{
				availableHints.Add(1);
			}
			if (!MapMenuManager.Instance.TrainingGroundsBuilding.IsLocked)
			{
				availableHints.Add(2);
			}
			availableHints.Add(3);
			if (availableHints.Count > 0)
			{
				hintId = availableHints[UnityEngine.Random.Range(0, availableHints.Count)];
			}
			else
			{
				Debug.LogError("No hints available (all buildings locked)!");
				HintObject.SetActive(false);
				return;
			}	
		}

		// All hint buttons are hidden first, then at most one is shown by the chosen case; the
		// replay hint has no button.
		HintButtonPowerups.gameObject.SetActive(false);
		HintButtonScout.gameObject.SetActive(false);
		HintButtonTrain.gameObject.SetActive(false);
		switch (hintId)
		{
			case 0: // buy boost
				HintAvatarSprite.SetSprite("coach_small");
				HintButtonPowerups.gameObject.SetActive(true);
				HintTextMesh.text = Localization.instance.Get("ID_LABEL_RESULT_HINT_BOOSTS");
				break;
			case 1: // scout for new players
				HintAvatarSprite.SetSprite("match_result_scout");
				HintButtonScout.gameObject.SetActive(true);
				HintTextMesh.text = Localization.instance.Get("ID_LABEL_RESULT_HINT_SCOUT");
				break;
			case 2: // level up players
				HintAvatarSprite.SetSprite("coach_small");
				HintButtonTrain.gameObject.SetActive(true);
				HintTextMesh.text = Localization.instance.Get("ID_LABEL_RESULT_HINT_TRAINING");
				break;
			case 3: // watch replay
				HintAvatarSprite.SetSprite("coach_small");
				HintTextMesh.text = Localization.instance.Get("ID_LABEL_RESULT_HINT_REPLAY");
				break;
		}

		Vector3 bubbleLocalPosition = HintBubbleSpeech.transform.localPosition;
		// The bubble sits at y 4.31 unless the hint is replay, or the match is PVP with the boost
		// hint. In those cases it drops to 2.40 and the powerups button is hidden; for example,
		// PVP with hint 0 shows no button.
		if ((!SharedManager.Instance.IsCurrentGamePVP || hintId != 0) && hintId != 3)
		{
			bubbleLocalPosition.y = 4.31f;
		}
		else
		{
			bubbleLocalPosition.y = 2.40f;
			HintButtonPowerups.gameObject.SetActive(false);
		}
		HintBubbleSpeech.transform.localPosition = bubbleLocalPosition;
	}

	public void ButtonGoToPowerupsShop()
	{
		// The HUD's close callback is registered before the shop opens.
		HUDManager.Instance.RegisterPopup(HUDManager.Instance.CloseShopPopup);
		ShopManager.Instance.ShowShopPopup(ShopManager.ShopType.PowerupsShop);
	}

	public void ButtonGoToScouting()
	{
		HUDManager.Instance.RegisterPopup(NewPlayersController.Instance.Hide);
		NewPlayersController.Instance.Show(null);
	}
	
	public void ButtonGoToTrainingGrounds()
	{
		HUDManager.Instance.RegisterPopup(TrainingGroundController.Instance.Hide);
		TrainingGroundController.Instance.Show();
	}
	
	private void ShowFBFriends(bool show = true)
	{
		// The leaderboard is initialised every time it is shown.
		FriendsLeaderboard.gameObject.SetActive(show);
		if (show)
		{
			FriendsLeaderboard.Init();			
		}
	}

	private void onLoginSuccessEvent()
	{
		ShowHintOrFriendsLeaderboard(true);
	}
		
	private void onSynchronizeFacebookFriendsSuccessEvent()
	{
		ShowHintOrFriendsLeaderboard(true);
	}

	/// <summary>
	/// Set by DisableShareButton when a message post completes, and reset by EnableShareButton on
	/// each ShowPopup. It also decides whether ContinueButtonAction considers an interstitial ad.
	/// </summary>
	private bool alreadyShared = false;
	public void ShareButtonAction()
	{
		// Ignored while a Facebook post is running, or once this showing has already been shared.
		if (FacebookUnityManager.Instance.PostMessageInProgress)
		{
			return;
		}
		
		if (!alreadyShared)
		{
			Debug.LogError("TODO: Send facebook message after solo and pvp match");
			
			// Logged-out players get the connect popup, and nothing is posted.
			if(!FacebookUnityManager.Instance.IsLoggedIn)
			{
				PopupsManager.Instance.ShowConnectToFBPopup();
				return;
			}

			int tournamentStage = SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0);
			// Non-PVP matches use the solo message. PVP outside a tournament uses the PVP message.
			// A tournament at stage 1 posts the victory message, and any other tournament stage
			// the qualification message.
			if (!SharedManager.Instance.IsCurrentGamePVP)
			{
				FacebookMessageController.PostMessageMatchResultSolo("Player", PlayerScore + ":" + OpponentScore, SharedManager.Instance.CurrentMapData.ID.ToString());
			}
			else if (!SharedManager.Instance.IsCurrentGameTournament)
			{
				FacebookMessageController.PostMessageMatchresultPvp("Player", SharedManager.Instance.CurrentOpponentLadderEntity.playerName, PlayerScore + ":" + OpponentScore);
			}
			else if (SharedManager.Instance.IsCurrentGameTournament && tournamentStage == 1)
			{
				FacebookMessageController.PostMessageTournamentVictory();
			}
			else
			{
				FacebookMessageController.PostMessageTournamentQualification();
			}

			// Analytics are sent right after the post request, carrying the logged-in user's
			// Facebook ID.
			VaultManager.Instance.SocialEvent("Share", FacebookUnityManager.Instance.User.FBId,"N/a");
			FlurryUnityManager.Instance.SocialEvent("Share");
		}
	}

	private void DisableShareButton()
	{
		// Greys out the button and its child sprites at half brightness, swaps the text to the
		// shared label and disables the UI item so it can't be pressed again.
		tk2dBaseSprite[] sprites = ShareButton.transform.GetComponentsInChildren<tk2dBaseSprite>();
		foreach (tk2dBaseSprite sprite in sprites)
		{
			sprite.color = new Color(0.5f, 0.5f, 0.5f, 1);
		}

		ShareButton.GetComponent<tk2dBaseSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
		ShareButtonText.text = Localization.instance.Get("ID_BUTTON_RESULT_SHARED_ALREADY");
		ShareButtonText.color = new Color(0.5f, 0.5f, 0.5f, 1);
		ShareButton.GetComponent<tk2dUIItem>().enabled = false;

		alreadyShared = true;
	}

	private void EnableShareButton()
	{
		// Mirror of DisableShareButton: full white, the original label and an enabled UI item.
		tk2dBaseSprite[] sprites = ShareButton.transform.GetComponentsInChildren<tk2dBaseSprite>();
		foreach (tk2dBaseSprite sprite in sprites)
		{
			sprite.color = Color.white;
		}

		ShareButton.GetComponent<tk2dBaseSprite>().color = Color.white;
		ShareButtonText.text = Localization.instance.Get("ID_BUTTON_RESULT_SHARE");
		ShareButtonText.color = Color.white;
		ShareButton.GetComponent<tk2dUIItem>().enabled = true;

		alreadyShared = false;
	}
	
	public void ContinueButtonAction()
	{
		HUDManager.Instance.HidePopup();
		MapMenuManager.Instance.AfterCloseResultsPopup();
		// An interstitial is considered only when nothing was shared during this showing.
		if (!alreadyShared) {
			AdsManager.Instance.ConsiderShowingInterstitial();
		}
	}
	
	//Used for the first cloes button since second closes it properly
	public void CloseButton()
	{
		// Does exactly what the continue button does.
		ContinueButtonAction();
	}

	public void ConnectBtnClicked()
	{
		// Only opens the connect popup; a logged-in player gets no action.
		if(!FacebookUnityManager.Instance.IsLoggedIn)
		{
			PopupsManager.Instance.ShowConnectToFBPopup();
			return;
		}
	}

	public void InviteFriendsBtnClick()
	{
		FacebookUnityManager.Instance.InviteFiends();
	}

	public void ShowCoachAndHintParent(bool show = true)
	{
		AllCoachAndHintParent.SetActive(show);
	}

	private void LoadMatch()
	{
		// Campaign rematch rebuilds the opponent formation for the current map before loading the
		// gameplay scene. The PVP version keeps the existing opponent data.
		SharedManager.Instance.CurrentOpponentsFormation = OpponentsData.GetOpponentsFormation(SharedManager.Instance.CurrentMapData.ID);
		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.StartMatch);
		SceneChangeManager.LoadLevel("GameplayScene");
	}

	private void LoadPVPMatch()
	{
		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.StartMatch);
		SceneChangeManager.LoadLevel("GameplayScene");
	}

	private void Hide()
	{
		// Unlike HidePopup, this leaves the Facebook handlers attached and credits no XP.
		PopupsManager.Instance.UpdateCurrentScreen("Map");

		popup.Hide();
	}

	public void OnGetRevengeClick()
	{
		// Campaign revenge costs the match energy price, and PVP revenge costs one PvP energy. The
		// delegate plays the kickoff jingle, loads the match, then hides the popup.
		if(!SharedManager.Instance.IsCurrentGamePVP)
		{
			EnergyManager.Instance.EnergyUseConfirmationPopup(Constants.MatchEnergyPrice, delegate
			{

				AudioManager.Instance.SetJingle(SoundEffects.KickOffMusic);
				LoadMatch();
				Hide();

			});
		}
		else
		{
			PvpEnergyManager.Instance.PVPEnergyUseConfirmationPopup(1, delegate
			{        
				AudioManager.Instance.SetJingle(SoundEffects.KickOffMusic);
				LoadPVPMatch();			
				Hide();
			});
		}
	}
	
	public void UnloadAllCollectionData()
	{
		UnloadCollectionDataFromPortrait(LeftPlayerAvatar);
		UnloadCollectionDataFromPortrait(RightPlayerAvatar);		
	}
	
	public void UnloadCollectionDataFromPortrait(MatchResultPlayerPortrait portrait)
	{
		// Each skeleton unloads its clothes data only when it has an entity assigned.
		if(portrait.SkeletonMale.Entity != null)
		{
			portrait.SkeletonMale.UnloadClothesCollectionData();
		}
		if(portrait.SkeletonFemale.Entity != null)
		{
			portrait.SkeletonFemale.UnloadClothesCollectionData();
		}	
	}
	
	/// <summary>
	/// Players won from the reward pools. Assigned in SetRewards and read in HidePopup.
	/// </summary>
	private List<PlayerEntity> RewardPlayers;
}
