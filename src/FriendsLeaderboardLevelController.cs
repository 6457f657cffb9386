/*
 * Builds a horizontal friends leaderboard for the current map inside Container. Init clears the
 * old items and then picks one state: a loading label while Facebook data is being prepared, a
 * login coach when logged out, an invite coach when there are no cached friend profiles, or the
 * ranked list. SetBottomFriendList merges the cached profiles with one for the user and sorts them
 * by this map's score. It creates rows only for entries scoring above zero, then sizes the scroll
 * area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendsLeaderboardLevelController : MonoBehaviour 
{
	#region members

	//ui elements
	public FriendLeaderboardUIController _itemPrefab;
	public tk2dUIScrollableArea ScrollableArea;

	//data
	private Dictionary<int , FriendLeaderboardUIController> Items = new Dictionary<int , FriendLeaderboardUIController>();
	/// <summary>
	/// Horizontal spacing; a row's x is this value times its rank minus one.
	/// </summary>
	private float DistanceBetweenItems = 8.05f;

	//positions
	public GameObject Container;
	public Transform leftMask;
	public Transform rightMask;
	
	//prefabs
	public GameObject CoachHelper;
	public tk2dTextMesh CoachText;
	public tk2dTextMesh FriendsScoresLabel;
	public tk2dTextMesh LoadingLabel;
	public GameObject CoachLoginButton;
	public GameObject CoachInviteFriendsButton;
	public GameObject FirstLoginObject;
	public GameObject NormalLoginObject;
	public tk2dTextMesh RewardAmountLabel;


	#endregion

	#region Unity's methods

	// Use this for initialization
	void Start () 
	{
	
	}

	#endregion

	#region public methods

	private void Reset()
	{
		// Destroy takes effect at the end of the frame, but Items is cleared at once so new rows
		// can reuse its keys.
		foreach (Transform child in Container.transform)
		{
			Destroy(child.gameObject);
		}
		Items.Clear();
	}

	private void SetBottomFriendList(List<FriendGameProfile> _FriendsProfilesList)
	{
		Reset();

		// Works on a copy so that adding the user's profile and sorting leave the cached list
		// untouched; the profile objects themselves are shared.
		FriendGameProfile[] FGProfilies = new FriendGameProfile[_FriendsProfilesList.Count];
		_FriendsProfilesList.CopyTo(FGProfilies);
		List<FriendGameProfile> list = new List<FriendGameProfile>();
		list = FGProfilies.ToList();

		//matchScores
		int mapId = SharedManager.Instance.CurrentMapData.ID;

		FriendGameProfile FGProfile = new FriendGameProfile();
		FGProfile.isUser = true;
		FGProfile.score = ParametersManager.Instance.GetMatchScores(mapId);;
		// The user's score is stored under this map's key so the comparator ranks it exactly like
		// a friend's.
		FGProfile.matchScores = new Dictionary<string, string>();
		FGProfile.matchScores.Add(mapId.ToString(), ParametersManager.Instance.GetMatchScores(mapId).ToString());
		list.Add(FGProfile);

		// List.Sort is not stable, so equal scores can come out in any order.
		list.Sort(new System.Comparison<FriendGameProfile>(SortFriendsByMatchScore));

		// Instantiate
		int NumOfPlayersWithScore = 0;
		// Rank is the sorted index plus one, so an entry skipped for a zero score or a missing
		// Facebook friend leaves its rank and slot unused.
		for (int i = 0 ; i < list.Count ; i++)
		{
			int matchScore = 0;
			if (list[i].isUser)
			{
				matchScore = ParametersManager.Instance.GetMatchScores(mapId);
				if (matchScore > 0)
				{
					NumOfPlayersWithScore++;
					CreateUserItem(XpLevelManager.Instance.Level , (i+1), matchScore);
				}
			}
			else
			{
				if (list[i].matchScores != null && list[i].matchScores.ContainsKey(mapId.ToString()))
				{
					// The stored score must be an integer string; int.Parse throws otherwise, here
					// and in the comparator.
					matchScore = int.Parse(list[i].matchScores[mapId.ToString()]);
				}
				if (matchScore > 0 && list[i].FBFriendEntity != null)
				{
					NumOfPlayersWithScore++;
					CreateFreindItem(list[i].FBFriendEntity , list[i].belviniaGameProfile.properties.Level.Value,(i+1), matchScore );
				}
			}
		}

		//update Scrollabe Area
		float distance = Mathf.Abs(leftMask.localPosition.y - rightMask.localPosition.y);
		float contentLength = NumOfPlayersWithScore * DistanceBetweenItems;
		// Content length is n × 8.05 − 22.15, e.g. 5 rows give 18.1; a mask gap of 10 then gives a
		// scroll range of 8.1, and a gap of 20 gives 0.
		contentLength -= (3 * DistanceBetweenItems - 2);
		ScrollableArea.ContentLength = (distance > contentLength ? 0 : Mathf.Abs(distance - contentLength));
		// Scrolls back to the start for the new list.
		ScrollableArea.Value = 0;
	}

	private static int SortFriendsByScore(FriendGameProfile x, FriendGameProfile y)
	{
		return y.score.CompareTo(x.score);
	}
	
	private static int SortFriendsByMatchScore(FriendGameProfile x, FriendGameProfile y)
	{
		// Sorts in descending order, since y is compared with x; a missing map entry counts as 0.
		int mapId = SharedManager.Instance.CurrentMapData.ID;
		int smatchScore = 0;
		int dmatchScore = 0;
		if (y.matchScores != null && y.matchScores.ContainsKey(mapId.ToString()))
		{
			smatchScore = int.Parse(y.matchScores[mapId.ToString()]);
		}
		if (x.matchScores != null && x.matchScores.ContainsKey(mapId.ToString()))
		{
			dmatchScore = int.Parse(x.matchScores[mapId.ToString()]);
		}

		return smatchScore.CompareTo(dmatchScore);
	}

	public void Init()
	{
		Reset();
		if (GameGlobals.IsDebugBuild)
		{
			Debug.Log("init");
		}
		List<FBFriend> FList = new List<FBFriend >();

		if ( FacebookUnityManager.Instance.PreparingDataInProgress )
		{
			// Hiding the coach also shows FriendsScoresLabel, together with the loading label.
			ShowCoach(false, string.Empty);
			LoadingLabel.gameObject.SetActive(true);
		}
		else
		{
			LoadingLabel.gameObject.SetActive(false);

			if (!FacebookUnityManager.Instance.IsLoggedIn)
			{
				ShowCoachLoginReminder();
			}
			else if (NetworkManagerUnity.FriendsProfilesListCached == null
			    || NetworkManagerUnity.FriendsProfilesListCached.Count == 0)
			{
				ShowCoachInviteFriends();
			}
			else
			{
				ShowCoach  (false , string.Empty);
				LoadingLabel.gameObject.SetActive(false);
				SetBottomFriendList(NetworkManagerUnity.FriendsProfilesListCached);
			}
		}
	}

	private void ShowCoachInviteFriends()
	{
		ShowCoach(true, Localization.instance.Get("ID_INVITE_FRIENDS_COACH_TIP"), false, true);
	}

	private void ShowCoachLoginReminder()
	{
		ShowCoach(true, Localization.instance.Get("ID_FRIENDS_PERFORMANCES_COACH_TIP"), true, false);
	}

	private void ShowCoach(bool show, string text, bool showLoginButton = false,
	           bool showInviteButton = false)
	{
		CoachText.text = text;
        CoachHelper.SetActive(show);
		// The scores label and the coach panel are always toggled opposite to each other.
		FriendsScoresLabel.gameObject.SetActive(!show);
		CoachInviteFriendsButton.SetActive(showInviteButton);
		CoachLoginButton.SetActive(showLoginButton);
		RefreshLoginButton();
	}

	public void RefreshLoginButton()
	{
		RewardAmountLabel.text =
			ParametersManager.Instance.GemsRewardForFacebookLogin.ToString();

		// Exactly one of the first-login and normal-login objects is active, depending on whether
		// this is the first Facebook login.
		FirstLoginObject.SetActive(ParametersManager.Instance.IsFirstFacebookLogin);
		NormalLoginObject.SetActive(!ParametersManager.Instance.IsFirstFacebookLogin);
	}

	private FriendLeaderboardUIController CreateItem(int index)
	{
		// Converts the 1-based rank to a 0-based slot; the slot is also the Items key, and Add
		// throws if that key is already present.
		index--;

		//create items
		FriendLeaderboardUIController Item = Instantiate(_itemPrefab) as FriendLeaderboardUIController;

		//set item parent
		Item.transform.parent = Container.transform;
		
		Item.transform.localPosition = new Vector3 ( DistanceBetweenItems * index, 0, 0);
		Item.transform.localScale = Vector3.one;

		Items.Add(index , Item );

		return Item;
	}
	
	//crete freind item
	void CreateFreindItem(FBFriend friend, int level, int rank, int points)
	{
		//create items
		FriendLeaderboardUIController Item = CreateItem(rank);
		Item.SetFBFriend(friend);
		Item.SetPlayerData(level, rank, points);

	}

	void CreateUserItem(int level, int rank , int points)
	{
		//create items
		FriendLeaderboardUIController Item = CreateItem(rank);
		Item.SetFBUser();
		Item.SetPlayerData(level , rank , points);
	}

	#endregion

	#region Properties/Methods

	// Update is called once per frame
	void Update () 
	{
	
	}

	#endregion

}
