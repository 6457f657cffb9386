/*
 * Drives the ladders popup, which has a Friends tab and a World tab. OnShow submits the player's
 * score, reads their global rank and loads a 50-row window of the world ladder around it into
 * WorldListController. Switching to the Friends tab builds the player's own entry and then fills
 * FriendListController from cached Facebook friend profiles, or with the player alone when logged
 * out. Each frame, Update fades the World tab's "You" and "Top" jump buttons in or out from the
 * list's scroll value compared with the player's relative position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvinia.Entities;
using Belvinia.Services;

public class LaddersPopupController : MonoBehaviour
{

	public tk2dBaseSprite FriendsTabSprite;
	public tk2dBaseSprite WorldTabSprite;
	public tk2dBaseSprite FriendsTabIcon;
	public tk2dBaseSprite WorldTabIcon;
	public tk2dTextMesh FriendsTabLabel;
	public tk2dTextMesh WorldTabLabel;
	
	public tk2dTextMesh LoadingLabel;
	public tk2dTextMesh LoadingFriendsLabel;

	public GameObject FriendsContent;
	public GameObject WorldContent;

	public GameObject InviteAFriendObject;
	public GameObject InviteFriendRewardsContainer;
	public GameObject CoachConnectToFacebookToSeeFriends;
	public GameObject FirstLoginObject;
	public GameObject NormalLoginObject;
	public tk2dTextMesh RewardAmountLabel;
	
	public LaddersListController WorldListController;
	
	public LaddersListController FriendListController;
	
	public LadderPlayerEntity myEntity;
	
	public tk2dUIItem WorldYouButton;
	public tk2dBaseSprite WorldYouButtonSprite;
	public tk2dTextMesh WorldYouText;
	public tk2dTextMesh WorldYouTextShadow;
	
	public tk2dUIItem WorldTopButton;
	public tk2dBaseSprite WorldTopButtonSprite;
	public tk2dTextMesh WorldTopText;
	public tk2dTextMesh WorldTopTextShadow;
	
	/// <summary>
	/// One-based index of the player's row in the last world ladder batch; the loop in OnShow
	/// counts up to the player and past them.
	/// </summary>
	private int _globalLadderMyPosition = 0;
	/// <summary>
	/// The player's row position as a fraction of the loaded batch, used as a scroll target. For
	/// example, 26th of 50 rows gives 0.52. It stays 0 when the player is not in the batch.
	/// </summary>
	private float _globalLadderMyValue = 0;
	
	private int selectedTab = -1;
	
	/// <summary>
	/// Local positions for invite-reward icons, one layout per reward count from one to four,
	/// chosen by count minus one.
	/// </summary>
	private List<Vector3[]> RewardsPositionList = new List<Vector3[]>{
		new Vector3[]{new Vector3(5,-4,0)},
		new Vector3[]{new Vector3(1,-4,0), new Vector3(9,-4,0)},
		new Vector3[]{new Vector3(-2,-4,0), new Vector3(5,-4,0), new Vector3(12,-4,0)},
		new Vector3[]{new Vector3(-2,-4,0), new Vector3(2,-4,0), new Vector3(8,-4,0), new Vector3(12,-4,0)}
	};
	
	private List<LadderPlayerEntity> _globalLadderScores = new List<LadderPlayerEntity>();
	
	/// <summary>
	/// Static, so the last tab picked by TabClick can be read without a reference to this popup.
	/// </summary>
	public static int currentlySelectedTab = 0;
	
	public void CloseButtonClick()
	{
		HUDManager.Instance.HidePopup();
	}
	
	private void Initialize()
	{
		
	}
	
	/// <summary>
	/// Three requests are chained: the score is submitted, then the player's single global score is
	/// read, then the ladder window is fetched. Any failure goes to ShowErrorPopup.
	/// </summary>
	public void OnShow()
	{
		LoadingLabel.gameObject.SetActive(true);
		_globalLadderScores = new List<LadderPlayerEntity>();

		NetworkManagerUnity.Instance.SubmitLadderScore(() => {
			
		NetworkManagerUnity.Instance.GetGlobalLadderMySingleScore((myScore) => {
			
			uint size = 50;
			
			// The window starts half its size above the player's rank and is clamped at zero. Rank
			// 100 gives from = 75, and rank 10 gives from = 0.
			uint from = (uint) Math.Max(0L,(myScore.rank.Value - (size / 2)));
			
			
			ParametersManager.Instance.CurrentWRank = myScore.rank.Value;
			NetworkManagerUnity.Instance.UpdatePerceivedRank(myScore.rank.Value);
			
			NetworkManagerUnity.Instance.GetGlobalLadder((scores) => {
			
				_globalLadderMyValue = 0;
				_globalLadderMyPosition = 0;
				foreach (Score<BelviniaGameProfile> score in scores) {
					
					bool isMe = NetworkManagerUnity.Instance.IsMyProfile(score.profile_id);
					
					LadderPlayerEntity entity = CreateLadderPlayerEntityFromBelviniaEntitiesScore(score);
					
					_globalLadderScores.Add(entity);
					
					_globalLadderMyPosition++;
					
					if (isMe) {
						// Both counts are cast to float so the division gives a fraction instead
						// of integer zero.
						_globalLadderMyValue = ((float)_globalLadderMyPosition/(float)scores.Length);
					}
					
					// The label is hidden when the first row is handled, so it stays visible if
					// the batch is empty.
					LoadingLabel.gameObject.SetActive(false);
				}
				
				InitializeWorldContent();
				
			}, ShowErrorPopup, size, from);
		}, ShowErrorPopup);
		}, ShowErrorPopup);
	}
	
	/// <summary>
	/// Shared failure handler for every request in OnShow. It reports the lost connection and
	/// closes the popup.
	/// </summary>
	public void ShowErrorPopup(Exception error)
	{
		ParametersManager.Instance.UpdateTimePlayedOnline();
		
		PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_PVP_NOT_CONNECTED_DESC"), Localization.instance.Get("ID_PVP_NOT_CONNECTED_TITLE"));
		
		HUDManager.Instance.HidePopup();
	}
	
	/// <summary>
	/// Ranks are assigned here by sorted order, not taken from the server. Friends with no Facebook
	/// entity are skipped.
	/// </summary>
	private void FillFriendsList()
	{
		List<LadderPlayerEntity> list = new List<LadderPlayerEntity>();
		
		list.Add(myEntity);
		
		foreach(FriendGameProfile friend in NetworkManagerUnity.FriendsProfilesListCached)
		{
			if (friend.FBFriendEntity == null)
				continue;
			LadderPlayerEntity le = new LadderPlayerEntity(
						friend.FBFriendEntity.Name,
						0,
						friend.belviniaGameProfile.properties.Level.Value,
						friend.score,
						friend.winRatio,
						false,
						null,
						friend.FBFriendEntity
				);
			
			le.belviniaProfileID = friend.belviniaGameProfile.id;
			
			list.Add(le);
		}
		
		list.Sort(SortFriendsByScore);
		
		for(int i = 0 ; i < list.Count ; i++)
		{
			list[i].rank = i+1;
		}
		
		FriendListController.FillList(list, false, 0, 0);
	}
	
	
	/// <summary>
	/// Sorts in descending order, because y is compared with x, so the highest teamSkill comes
	/// first.
	/// </summary>
	static int SortFriendsByScore(LadderPlayerEntity x, LadderPlayerEntity y)
	{
	    return y.teamSkill.CompareTo(x.teamSkill);
	}
	
	
	class FriendLeaderBoardEntity
	{
		public BelviniaGameProfile belviniaGameProfile;
		public FBFriend FBFriendEntity;
		public bool isUser;
		public int score;
		public int rank;
	}
	
	/// <summary>
	/// Fills the list with 30 generated players after the player's own entry, with random levels
	/// from 5 to 24.
	/// </summary>
	private void FillFriendsListWithDummies()
	{
		List<LadderPlayerEntity> list = new List<LadderPlayerEntity>();
		
		list.Add(myEntity);
		
		for(int i=1 ; i<=30 ; i++)
		{
			LadderPlayerEntity le = new LadderPlayerEntity("Player "+i, i, UnityEngine.Random.Range(5,25), 5000, 86, false, null, null);
			list.Add(le);
		}
		
		FriendListController.FillList(list, false, 0, 0);
	}
	
	private void FillFriendsListWithMyEntity()
	{
		List<LadderPlayerEntity> list = new List<LadderPlayerEntity>();
		
		list.Add(myEntity);
		
		FriendListController.FillList(list, false, 0, 0);
	}
	
	/// <summary>
	/// Both branches rebuild myEntity first, because the list fill in the callback reads it.
	/// </summary>
	public void InitializeFriendsContent()
	{
		InitializeIniviteFriendRewards();
		
		if(FacebookUnityManager.Instance.IsLoggedIn)
		{
			GetMyLadderPlayerEntity(()=>{
				
				myEntity.fbUser = FacebookUnityManager.Instance.User;
				
				ShowFriendsList();
				
			});
			
			CoachConnectToFacebookToSeeFriends.SetActive(false);
		}
		else
		{
			GetMyLadderPlayerEntity(()=>{
				
				myEntity.fbUser = null;
		
				FillFriendsListWithMyEntity();
				
			});
			
			CoachConnectToFacebookToSeeFriends.SetActive(true);
			RefreshLoginButton();
		}
	}
	
	public void RefreshLoginButton()
	{
		RewardAmountLabel.text = ParametersManager.Instance.GemsRewardForFacebookLogin.ToString();
		FirstLoginObject.SetActive(ParametersManager.Instance.IsFirstFacebookLogin);
		NormalLoginObject.SetActive(!ParametersManager.Instance.IsFirstFacebookLogin);
	}
	
	/// <summary>
	/// Every read instantiates a new reward prefab, parents it under the rewards container and
	/// scales it to 0.8.
	/// </summary>
	MatchResultRewardController CreateRewardObject
	{
		get{
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UIItems/ResultReward")) as GameObject;
			MatchResultRewardController mrr = go.GetComponent<MatchResultRewardController> ();
			mrr.transform.parent = InviteFriendRewardsContainer.transform;
			mrr.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			return mrr;
		}
	}
	
	/// <summary>
	/// Creates one icon per configured invite reward, then places them with the layout for that
	/// count. With three rewards, index 2 puts them at x = -2, 5 and 12.
	/// </summary>
	public void InitializeIniviteFriendRewards()
	{
		
		List<MatchResultRewardController> list = new List<MatchResultRewardController>();
		
		for(int i=0 ; i<SettingsData.InviteFriendRewards.Count ; i++)
		{
			
			MatchResultRewardController mrr = CreateRewardObject;
			mrr.SetReward(SettingsData.InviteFriendRewards[i].Param, SettingsData.InviteFriendRewards[i].Type);
			list.Add(mrr);
		}
		
		int index = list.Count-1;
		Vector3[] positions = RewardsPositionList[index];
		
		for(int i=0 ; i<list.Count ; i++)
		{
			list[i].transform.localPosition = positions[i];
		}
		
		
	}
	
	/// <summary>
	/// If Facebook data is still being prepared, this waits for the sync event, whose handler calls
	/// this method again. The subscription is removed when the World tab is selected.
	/// </summary>
	public void ShowFriendsList()
	{		
		if(FacebookUnityManager.Instance.PreparingDataInProgress)
		{
			FacebookUnityManager.Instance.OnSynchronizeFacebookFriendsSuccessEvent += onSynchronizeFacebookFriendsSuccessEvent;
		}
		else
		{
			FillFriendsList();
		}
	}
	
	private void onSynchronizeFacebookFriendsSuccessEvent()
	{
		ShowFriendsList();
	}
	
	
	private void onFacebookLoginSuccessEvent()
	{
		InitializeFriendsContent();
	}
	
	
	/// <summary>
	/// Fetches a single ladder row starting at rank minus one, so scores[0] is expected to be the
	/// player's own row. If the result is null, the callback is not run. On a ladder error, a
	/// placeholder entity is stored and the callback is not run either.
	/// </summary>
	public void GetMyLadderPlayerEntity(Action callback)
	{	
		
		LeaderboardsService.Instance.GetMyScore(
				
			delegate(Score myscore) {
				
				uint from = (uint) Math.Max(0,(myscore.rank.Value-1));
				
				NetworkManagerUnity.Instance.GetGlobalLadder(
					
						delegate(Score<BelviniaGameProfile>[] scores) {
						
							if (scores == null)
							{
								return;
							}
							
							Score<BelviniaGameProfile> score = scores[0];
							
							myEntity = CreateLadderPlayerEntityFromBelviniaEntitiesScore(score);
		
							if(callback != null) callback();
		
						}, 
						
						delegate(Exception error) {
							myEntity = new LadderPlayerEntity("Player", 1, 1, 5000, 86, false, null, null);
						}, 
				
						1,
						from
						);
				
			}, 
			
			
			delegate(Exception ex) {
				UnityEngine.Debug.LogError ("Couldn't get my score: " + ex);
			}
			
			);
		
	}
	
	private void FillWorldList()
	{
		WorldListController.FillList(_globalLadderScores, true, _globalLadderMyPosition, _globalLadderMyValue);
	
	}
	
	/// <summary>
	/// Level defaults to 1 and win ratio to 0 when the profile lacks them. The row is flagged as
	/// the player's own by profile_id.
	/// </summary>
	public LadderPlayerEntity CreateLadderPlayerEntityFromBelviniaEntitiesScore(Score<BelviniaGameProfile> score)
	{
		LadderPlayerEntity entity = new LadderPlayerEntity(
			score.profile.name,
			(int)score.rank,
			score.profile.properties.Level != null ? score.profile.properties.Level.Value : 1,
			(int)score.value,
			score.profile.properties.OverallWinRatio != null ? (float) score.profile.properties.OverallWinRatio.Value : 0,
			NetworkManagerUnity.Instance.IsMyProfile(score.profile_id),
			null,
			null);
				
		entity.belviniaProfileID = score.profile_id;
		
		return entity;
		
	}
	
	/// <summary>
	/// Name, level, win ratio and the is-me flag come from the separate profile. The stored profile
	/// ID comes from the score.
	/// </summary>
	public LadderPlayerEntity CreateLadderPlayerEntityFromBelviniaEntitiesScoreAndBelviniaGameProfile(Score score, BelviniaGameProfile profile)
	{
		LadderPlayerEntity entity = new LadderPlayerEntity(
			profile.name,
			(int)score.rank,
			profile.properties.Level != null ? profile.properties.Level.Value : 1,
			(int)score.value,
			profile.properties.OverallWinRatio != null ? (float) profile.properties.OverallWinRatio.Value : 0,
			NetworkManagerUnity.Instance.IsMyProfile(profile.ID),
			null,
			null);
				
		entity.belviniaProfileID = score.profile_id;
		
		return entity;
		
	}
	
	
	
	private void InitializeWorldContent()
	{
		FillWorldList();
	}
	
	
	/// <summary>
	/// Only tab 0 subscribes to the login event; tab 1 removes both Facebook handlers. The inactive
	/// tab is dimmed to 50% grey.
	/// </summary>
	public void TabClick(int index)
	{
		currentlySelectedTab = index;
		selectedTab = index;
		
		switch(index)
		{
			case 0:
				FriendsContent.SetActive(true);
				WorldContent.SetActive(false);
				
				ChangeFriendsButtonShade(Color.white);
				ChangeWorldButtonShade(new Color(0.5f,0.5f,0.5f,1));
			
				FacebookUnityManager.Instance.OnLoginSuccessEvent += onFacebookLoginSuccessEvent;
				
				InitializeFriendsContent();		
				break;
			
			case 1:
				
				FacebookUnityManager.Instance.OnSynchronizeFacebookFriendsSuccessEvent -= onSynchronizeFacebookFriendsSuccessEvent;
				FacebookUnityManager.Instance.OnLoginSuccessEvent -= onFacebookLoginSuccessEvent;
				FriendsContent.SetActive(false);
				WorldContent.SetActive(true);
				
				ChangeFriendsButtonShade(new Color(0.5f,0.5f,0.5f,1));
				ChangeWorldButtonShade(Color.white);
				
				break;
		}
	}
	
	
	/// <summary>
	/// Only RGB is replaced; each element keeps its own alpha.
	/// </summary>
	private void ChangeFriendsButtonShade(Color color)
	{
		
		FriendsTabSprite.color = new Color(color.r, color.g, color.b, FriendsTabSprite.color.a);
		FriendsTabIcon.color = new Color(color.r, color.g, color.b, FriendsTabIcon.color.a);
		FriendsTabLabel.color = new Color(color.r, color.g, color.b, FriendsTabLabel.color.a);
		
	}
	
	private void ChangeWorldButtonShade(Color color)
	{
		
		WorldTabSprite.color = new Color(color.r, color.g, color.b, WorldTabSprite.color.a);
		WorldTabIcon.color = new Color(color.r, color.g, color.b, WorldTabIcon.color.a);
		WorldTabLabel.color = new Color(color.r, color.g, color.b, WorldTabLabel.color.a);
		
	}
	
	
	/// <summary>
	/// Refreshes myEntity first, then sets up a PVP match against a random profile near the
	/// player's rank. The AI move pattern is a random value from 5 to 10.
	/// </summary>
	public void RandomOpponentButtonClick()
	{
		
		GetMyLadderPlayerEntity(()=>{
		
			MapsData.PVPMapDataEntity.PPMovesPattern_AIRival = UnityEngine.Random.Range(5,11);
			SharedManager.Instance.CurrentMapData = MapsData.PVPMapDataEntity;
			
			int from = myEntity.rank;
			int to = myEntity.rank;
			
			bool lastMatchWon = SaveLoadManager.Instance.GetBool("WasLastPVPMatchWon", false);
			
			// After a win, the search window reaches 10 ranks below the player; after a loss, 10
			// ranks above. For example, rank 5 after a loss searches ranks 0 to 5 once clamped.
			if(lastMatchWon)
			{
				to += 10;
			}
			else
			{
				from -= 10;
			}
			
			from = Math.Max(0,from);
			
			NetworkManagerUnity.Instance.GetRandomProfiles(
					2,
					(uint)from,
					(uint)to,
					delegate(BelviniaGameProfile[] profiles) {
						
							// Two profiles are requested so that one remains if the first is the
							// player's own.
							int profileNumber = (profiles[0].id != myEntity.belviniaProfileID) ? 0 : 1;
			
							Formation formation = Formation.CreateFormationFromBelviniaGameProfileFormation(profiles[profileNumber].properties.Formation);
					
							SharedManager.Instance.CurrentOpponentsFormation = formation;
					
							NetworkManagerUnity.Instance.GetGlobalLadderSingleScoreByProfileID(
							
									profiles[profileNumber].id,	
				 					delegate(Score score) {
				 						
										// The match starts only after the PVP popup finishes
										// hiding.
										PvpPopupController.Instance.Hide(()=>{
											
											LadderPlayerEntity entity = CreateLadderPlayerEntityFromBelviniaEntitiesScoreAndBelviniaGameProfile(score, profiles[profileNumber]);
											
											GameGlobals.StartPVPGameUsingSharedFormation(
												entity
											);
			
										});
					
									}, 
				 						
				 					delegate(Exception ex) {
										UnityEngine.Debug.LogError ("GetGlobalLadderSingleScoreByProfileID: " + ex);
									}
				 						
								);
					}, 
					null
				);
			
		});
	}
	
	
	public void AddFriendButtonClick()
	{
		if(!FacebookUnityManager.Instance.IsLoggedIn)
		{
			PopupsManager.Instance.ShowConnectToFBPopup();
		}
		else
		{
			FacebookUnityManager.Instance.InviteFiends();
		}
		
	}
	
	
	
	
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
	}
	
	// Update is called once per frame
	void Update ()
	{
		WorldYouButtonMonitor();
		WorldTopButtonMonitor();
	}
	
	/// <summary>
	/// The button stays hidden while the list is scrolled at or past the player's position, or when
	/// no position is known. Otherwise it fades in over the last 0.08 of scroll above the player.
	/// With a value of 0.52 and a scroll of 0.48, the distance is 0.04 and the alpha is 0.5.
	/// </summary>
	private void WorldYouButtonMonitor()
	{
		float distanceFromTop = 0.08f;
		
		float distance = Mathf.Abs(WorldListController.ScrollableArea.Value - _globalLadderMyValue);
		
		if(WorldListController.ScrollableArea.Value >= _globalLadderMyValue)
		{
			SetWorldYouButtonVisible(0);
			return;
		}
		
		if(_globalLadderMyValue == 0)
		{
			SetWorldYouButtonVisible(0);
			return;
		}
		
		if(distanceFromTop > distance)
		{
			SetWorldYouButtonVisible(distance/distanceFromTop);
		}
		else
		{
			SetWorldYouButtonVisible(1);
		}
	}
	
	/// <summary>
	/// Fades the "Top" button in over a 0.06 scroll band. The band starts 0.04 above the player's
	/// position but never below 0.06. For a value of 0.52 the band is 0.48 to 0.54, so a scroll of
	/// 0.51 gives an alpha of 0.5.
	/// </summary>
	private void WorldTopButtonMonitor()
	{
		float distanceFromTop = 0.06f;
		
		float from = Math.Max(distanceFromTop ,_globalLadderMyValue - 0.04f);
		float to = from + distanceFromTop;
		
		float current = WorldListController.ScrollableArea.Value;
		
		if(current < from)
		{
			SetWorldTopButtonVisible(0);
		}
		else if(current > to)
		{
			SetWorldTopButtonVisible(1);
		}
		else
		{
			SetWorldTopButtonVisible((current-from)/(to-from));
		}
	}

	
	/// <summary>
	/// Alphas under 0.1 snap to 0, and the collider is disabled at 0 so an invisible button cannot
	/// be clicked.
	/// </summary>
	private void SetWorldYouButtonVisible(float value)
	{
		if(value < 0.1f)
		{
			value = 0;
		}
		
		Color c;
		c = WorldYouButtonSprite.color;
		c.a = value;
		WorldYouButtonSprite.color = c;
		
		c = WorldYouText.color;
		c.a = value;
		WorldYouText.color = c;
		
		c = WorldYouTextShadow.color;
		c.a = value;
		WorldYouTextShadow.color = c;
		
		if(value<=0)
		{
			WorldYouButton.collider.enabled = false;
		}else
		{
			WorldYouButton.collider.enabled = true;
		}
	}
	
	private void SetWorldTopButtonVisible(float value)
	{
		if(value < 0.1f)
		{
			value = 0;
		}
		
		// The "Top" button is forced hidden whenever the "You" button is visible at all, so the
		// two never show together.
		if(WorldYouButtonSprite.color.a>0) value = 0;
		
		Color c;
		c = WorldTopButtonSprite.color;
		c.a = value;
		WorldTopButtonSprite.color = c;
		
		c = WorldTopText.color;
		c.a = value;
		WorldTopText.color = c;
		
		c = WorldTopTextShadow.color;
		c.a = value;
		WorldTopTextShadow.color = c;
		
		if(value<=0)
		{
			WorldTopButton.collider.enabled = false;
		}else
		{
			WorldTopButton.collider.enabled = true;
		}
	}
	
	/// <summary>
	/// Tweens the scroll value to 0, the top of the list, over 0.7 seconds. iTween calls
	/// OnScrollValueUpdate with each step.
	/// </summary>
	public void MoveWorldListUp()
	{
		Hashtable iTweenInitVars = iTween.Hash(
								"from", WorldListController.ScrollableArea.Value,
								"to", 0f,
								"time", 0.7f,
								"easetype", iTween.EaseType.easeOutQuart.ToString(),
								"onupdatetarget", this.gameObject,
								"onupdate", "OnScrollValueUpdate"
							   );
		
		iTween.ValueTo(this.gameObject, iTweenInitVars);
	}
	
	/// <summary>
	/// Tweens the scroll toward the player's fractional position stored by OnShow.
	/// </summary>
	public void MoveWorldListToYou()
	{
		
		Hashtable iTweenInitVars = iTween.Hash(
								"from", WorldListController.ScrollableArea.Value,
								"to", _globalLadderMyValue,
								"time", 0.7f,
								"easetype", iTween.EaseType.easeOutQuart.ToString(),
								"onupdatetarget", this.gameObject,
								"onupdate", "OnScrollValueUpdate"
							   );
		
		iTween.ValueTo(this.gameObject, iTweenInitVars);
	}
	
	public void OnScrollValueUpdate(float value)
	{
		WorldListController.ScrollableArea.Value = value;
	}
}
