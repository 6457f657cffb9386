/*
 * Wraps the Facebook SDK in one scene-wide component. After login it chains asynchronous steps in
 * a fixed order: granted permissions, the player's profile and avatar, each friend's profile and
 * avatar, then a server-side friend sync, firing a public event after each step. Each step starts
 * inside the previous step's callback, and GetFriendUserInfo is a coroutine that polls flags set
 * by SDK callbacks. User and its friendList are shared state filled by that coroutine. It also
 * posts feed messages and sends invites, storing invited friend IDs under numbered save keys that
 * a later sync matches against cached server profiles to grant rewards.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

public class FacebookUnityManager : MonoBehaviour
{
	static FacebookUnityManager _instance = null;
	public event Action OnLogoutEvent;
	public event Action OnLoginSuccessEvent;
	public event Action OnGetPermissionsSuccessEvent;
	public event Action OnGetAccountInfoSuccessEvent;
	public event Action OnGetFriendsListSuccessEvent;
	public event Action OnSynchronizeFacebookFriendsSuccessEvent;
	public event Action OnInviteFriendsSuccessEvent;
	public event Action OnFeedSuccessEvent;
	public event Action OnMessagePostedEvent;
	
	public FBUser User;
	private bool _PreparingDataInProgress = false;
	public bool PostMessageInProgress = false;

	/// <summary>
	/// Filled only by GetPermissions with granted entries whose name matches a Permission member,
	/// and emptied only by Logout.
	/// </summary>
	private HashSet<Permission> permissions = new HashSet<Permission>();
	/// <summary>
	/// Passed to FB.AppRequest as the filter list for the invite dialog.
	/// </summary>
	private List<object> filters = new List<object>(){"app_non_users"};
	private const int InviteObjectId = 123;
	
	/// <summary>
	/// Member names must match the Graph permission strings exactly, because GetPermissions
	/// compares them through ToString.
	/// </summary>
	enum Permission
	{
		publish_stream,
		publish_actions
	}

	public static FacebookUnityManager Instance
	{
		get { return _instance; }
	}
	
	/// <summary>
	/// Keeps the first instance as Instance; any later copy destroys its own GameObject before it
	/// can register.
	/// </summary>
	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		_instance = this;
	}
	
	void Start()
	{
	}
	
	private bool HasPermission(Permission permission)
	{
		return permissions.Contains(permission);
	}

	public bool IsLoggedIn
	{
		get { return FB.IsLoggedIn; }
	}

	public void InitFacebook() // Initialize the Facebook SDK
	{
		if(FB.IsInitialized == false) 
		{
			// When a session already exists at init, the same loading chain as after Login starts,
			// so a returning player gets permissions, profile and friends without a dialog.
			FB.Init(() => {if(IsLoggedIn == true){OnLoginSuccess();} }, null, null);
		}
	}
	
	public bool PreparingDataInProgress
	{
		get { return _PreparingDataInProgress; }
		set	{ _PreparingDataInProgress = value;	}
	}
	
	public void Login()
	{
		if (!IsLoggedIn)
		{ 
			Debug.Log("!IsLoggedIn, _PreparingDataInProgress = true");
			// Set before the login dialog and cleared only on login failure, on logout, on a failed
			// friend list request, or when friend synchronization finishes or fails; an error in
			// another middle step leaves it true.
			_PreparingDataInProgress = true;

			FB.Login("email,user_friends,publish_actions", (FBResult result) =>
			{
				if(ResultOk(result))
				{
					Debug.Log("result: " + result.Text);
				}
				
				// Success needs both an error-free result and an active session afterwards; either
				// failing shows the not-connected popup.
				if (ResultOk(result) && IsLoggedIn)
				{
					OnLoginSuccess();
				}
				else
				{
					Debug.Log("Error on Login, _PreparingDataInProgress = false");
					PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_FACEBOOK_NOT_CONNECTED_DESC"), Localization.instance.Get("ID_PVP_NOT_CONNECTED_TITLE"));
					_PreparingDataInProgress = false;
				}
			});
		}
	}
	
	/// <summary>
	/// Clears cached permissions and the busy flag, then refreshes each optional UI manager; each
	/// is null-checked because it may be absent from the current scene.
	/// </summary>
	public void Logout()
	{
		FB.Logout();
		permissions.Clear();
		Debug.Log("Logout, _PreparingDataInProgress = false");
		_PreparingDataInProgress = false;
		
		if (FacebookSceneManager.Instance != null)
			FacebookSceneManager.Instance.SetFBButtonStatus();
		if (ShopManager.Instance != null)
			ShopManager.Instance.GetComponent<ShopMoneyManager>().RefreshFollowAndLikeFacebookPackages();

		if (OnLogoutEvent != null)
			OnLogoutEvent();
		if (MapMenuManager.Instance != null)
			MapMenuManager.Instance.RemoveAvatars();
	}
	
	/// <summary>
	/// Fires the login event and pays the gem reward only while the first-login flag is set,
	/// clearing the flag first. It then runs permissions, account info, friend list and friend sync
	/// strictly in sequence, each started from the previous step's callback.
	/// </summary>
	void OnLoginSuccess()
	{
		if (OnLoginSuccessEvent != null)
			OnLoginSuccessEvent();
		
		if (ParametersManager.Instance.IsFirstFacebookLogin == true)
		{
			ParametersManager.Instance.IsFirstFacebookLogin = false;
			ParametersManager.Instance.AddHardCurrency(ParametersManager.Instance.GemsRewardForFacebookLogin, CurrencyOperationType.earned, true);
			
			if (ShopMoneyManager.Instance != null)
				ShopMoneyManager.Instance.InitPackages();
		}
		
		// GetPermissions calls back even on a failed request, so the chain continues with whatever
		// permissions were already gathered.
		GetPermissions(() =>
		{
			if (OnGetPermissionsSuccessEvent != null)
				OnGetPermissionsSuccessEvent();

			GetAccountInfo(() =>
			{
				if (FacebookSceneManager.Instance != null)
					FacebookSceneManager.Instance.SetFBButtonStatus();
				if (MapMenuManager.Instance != null)
					MapMenuManager.Instance.ShowUserAvatar();
				
				if (OnGetAccountInfoSuccessEvent != null)
					OnGetAccountInfoSuccessEvent();
				// GetFriendsList calls back only on success; on failure it clears the busy flag
				// itself and the chain stops here without a sync.
				GetFriendsList(() =>
				{
					if (OnGetFriendsListSuccessEvent != null)
						OnGetFriendsListSuccessEvent();
					// By now friendList holds one entry per friend loaded by GetFriendsUserInfo,
					// or fewer if that loop stopped because the session ended.
					NetworkManagerUnity.Instance.SynchronizeFacebookFriends(User.friendList,
					() =>	//Success callback
					{
						Debug.Log("Callback from SynchronizeFacebookFriends, _PreparingDataInProgress = false");
						_PreparingDataInProgress = false;
						CallOnSynchronicefacebookFriendsSuccessEvent();
					},
					(ex) => //Error callback
					{
						Debug.LogError("ex " + ex);
						Debug.Log("Ex Callback from SynchronizeFacebookFriends, _PreparingDataInProgress = false");
						_PreparingDataInProgress = false;
					});
				});
			});
		});
	}

	/// <summary>
	/// Notifies sync listeners, then starts the invite reward check.
	/// </summary>
	public void CallOnSynchronicefacebookFriendsSuccessEvent()
	{
		if (OnSynchronizeFacebookFriendsSuccessEvent != null)
			OnSynchronizeFacebookFriendsSuccessEvent();
		
		HandleFriendInviteRewards();
	}

	/// <summary>
	/// Adds each entry whose status is granted and whose name equals a Permission member. For
	/// example, permission publish_actions with status granted adds Permission.publish_actions,
	/// while the same name with status declined is skipped. Entries are never removed here.
	/// </summary>
	void GetPermissions(Action callback)
	{
		FB.API("/me/permissions", HttpMethod.GET, (FBResult result) =>
		{
			if(ResultOk(result))
			{
				var dict = Json.Deserialize(result.Text) as Dictionary<string,object>;
				var permissionArray = dict["data"] as List<object>;
				foreach (var permission in permissionArray)
				{
					var permissionDict = permission as Dictionary<string,object>;
					if (permissionDict.ContainsKey("permission") &&
						permissionDict.ContainsKey("status") &&
						(string)permissionDict["status"] == "granted")
					{
						var permissionName = (string)permissionDict["permission"];
						if (!String.IsNullOrEmpty(permissionName))
						{
							foreach (Permission permissionEnum in Enum.GetValues(typeof(Permission)))
							{
								if (permissionName == permissionEnum.ToString())
								{
									permissions.Add(permissionEnum);
								}
							}
						}
					}
				}
			}
			
			if (callback != null)
				callback();
		});
	}
	
	/// <summary>
	/// Runs GetFriendUserInfo in player mode, which creates User and calls back after the avatar
	/// download finishes.
	/// </summary>
	void GetAccountInfo(Action callback)
	{
		StartCoroutine(GetFriendUserInfo("/me?fields=id,name,first_name,last_name,picture.width(60).height(60)", true, callback));
	}
	
	void GetFriendsList(Action callback)
	{
		FB.API("me/friends?fields=id,name,picture.width(60).height(60)", HttpMethod.GET, (FBResult result) =>
		{
			if(ResultOk(result))
			{
				var dict = Json.Deserialize(result.Text) as Dictionary<string,object>;
				StartCoroutine(GetFriendsUserInfo(dict["data"] as List<object>, callback));
			}
			else
			{
				Debug.Log("Error on GetFriendsList, _PreparingDataInProgress = false");
				_PreparingDataInProgress = false;
			}
		});
	}
	
	/// <summary>
	/// Loads friends one at a time, each one fully, including its avatar download, before the next
	/// starts. The loop stops early if the session ends, and the callback fires either way.
	/// </summary>
	IEnumerator GetFriendsUserInfo(List<object> responseDataObjects, Action callback)
	{
		foreach (var friendDataObject in responseDataObjects)
		{
			if (IsLoggedIn == false)
				break;
			
			var friendDataObjectDict = friendDataObject as Dictionary<string,object>;
			// No callback is passed: each friend appends itself to User.friendList inside
			// GetFriendUserInfo.
			yield return StartCoroutine(GetFriendUserInfo("/" + friendDataObjectDict["id"].ToString(), false));
		}
		if (callback != null)
			callback();
	}

	/// <summary>
	/// Turns SDK callbacks into waits: each request clears a flag, its callback sets it, and a loop
	/// yields once per frame until the flag flips. If the profile request fails, the fields stay
	/// empty and the steps below still run with them.
	/// </summary>
	IEnumerator GetFriendUserInfo(string graphUrl, bool me, Action callback = null)
	{
		var finishedGettingInfo = true;
		
		Action<Texture2D> onDownloadAvatar = null;

		string picUrl = "";
		string id = "";
		string name = "";
		string firstName = "";
		string lastName = "";
		// Stays true unless a friend response carries an installed field, so a friend without that
		// field counts as having the app.
		bool haveApp = true;

		finishedGettingInfo = false;
		FB.API(graphUrl, HttpMethod.GET, (FBResult result) =>
		{
			if (ResultOk(result))
			{
				var resultDict = Json.Deserialize(result.Text) as Dictionary<string, object>;
				id = resultDict["id"].ToString();
				name = resultDict["name"].ToString();
				firstName = resultDict.ContainsKey("first_name") ? resultDict["first_name"].ToString() : "";
				lastName = resultDict.ContainsKey("last_name") ? resultDict["last_name"].ToString() : "";


				if (me == false && resultDict.ContainsKey("installed"))
				{
					var appInstalledStr = resultDict["installed"].ToString();
					haveApp = (appInstalledStr.ToLower() == "true" ? true : false); 
				}
				
			}
			finishedGettingInfo = true;
		});
		while (!finishedGettingInfo)
			yield return 0;

		var finishedGettingPictureUrl = true;
		// The picture URL is fetched for the player, and for a friend only when User exists and
		// the ID differs from the player's. Otherwise picUrl stays empty and no avatar download
		// happens.
		if (me || (User != null && id != User.FBId))
		{
			finishedGettingPictureUrl = false;
			// redirect=false makes the endpoint answer with JSON holding data.url instead of the
			// image bytes, which is why the response is parsed below.
			var url = string.Format("/{0}/picture?g&width={1}&height={2}&redirect=false", id, 60, 60);
			FB.API(url, HttpMethod.GET, (FBResult pictureResult) =>
			{
				if (ResultOk(pictureResult))
				{
					var pictureResultDict = Json.Deserialize(pictureResult.Text) as Dictionary<string, object>;
					var dataDict = pictureResultDict["data"] as Dictionary<string, object>;
					if (dataDict.ContainsKey("url"))
					{
						picUrl = dataDict["url"].ToString();
					}
				}
				finishedGettingPictureUrl = true;
			});
		}
		while (!finishedGettingPictureUrl)
			yield return 0;

		// For the player, User is replaced by a new object and the login is logged to both
		// analytics managers. The server profile ID is updated only when the network layer is
		// initiated.
		if (me)
		{
			User = new FBUser(id, name, firstName, lastName, picUrl);
			if (NetworkManagerUnity.Instance.IsInitiated)
				NetworkManagerUnity.Instance.UpdateProfileFacebookID(id);
			VaultManager.Instance.SocialEvent("Login", User.FBId, "N/a");
			FlurryUnityManager.Instance.SocialEvent("Login");
			onDownloadAvatar = (tex) => 
			{
				User.AvatarTexture = tex;
			};
		}
		else
		{
			// Relies on User already existing; OnLoginSuccess builds it before the friend list is
			// requested.
			FBFriend friend = new FBFriend(id, name, firstName, lastName, picUrl, haveApp);
			User.friendList.Add(friend);
			onDownloadAvatar = (tex) => {
				friend.AvatarTexture = tex;
			};
 		}

		// The download blocks the coroutine, so the callback, and for friends the next friend,
		// waits until the texture is assigned.
		if (onDownloadAvatar != null && string.IsNullOrEmpty(picUrl) == false)
		{
			WWW www = new WWW(picUrl);
			yield return www;
			onDownloadAvatar(www.texture);
		}
		if (callback != null)
			callback();
	}
	
	/// <summary>
	/// Shows the login dialog again; on success it runs the stored callback, and on failure it
	/// drops the callback.
	/// </summary>
	void _Reauthorization()
	{
		FB.Login("email,user_friends,publish_actions", (FBResult result) =>
		{
			if (ResultOk(result))
			{
				if (_ReauthorizationCallback != null)
					_ReauthorizationCallback();
			}
			else
				_ReauthorizationCallback = null;
		});
	}
	
	private Action _ReauthorizationCallback;
	
	/// <summary>
	/// Without a session it only shows the connect popup; the message is not kept for later.
	/// </summary>
	public void PostMessage(string message, FBPictureType pictureType = FBPictureType.logo, string title = "Puzzle Soccer", bool allowComment = false)
	{
		if (IsLoggedIn == false)
		{
			PopupsManager.Instance.ShowConnectToFBPopup();
		}
		else
		{
			_PostMessage(message, pictureType, title, allowComment);
		}
	}
	
	/// <summary>
	/// PostMessageInProgress stays set until OnFeedCallback clears it. With allowComment the SDK
	/// feed dialog is shown; otherwise the same text, picture and title go straight to the feed
	/// endpoint through a Graph POST.
	/// </summary>
	private void _PostMessage(string message, FBPictureType pictureType = FBPictureType.logo, string title = "Puzzle Soccer", bool allowComment = false)
	{
		PostMessageInProgress = true;
		
		var pictureAdress = GetPictureAdress(pictureType);
		
		if(allowComment)
		{
			Dictionary<string, string[]> properties = new Dictionary<string, string[]>();
			properties.Add("link", new string[] {"Puzzle Soccer", "http://play.google.com/store/apps/details?id=com.lanritix.puzzlesoccer"});
			
			FB.Feed(string.Empty,
					"http://play.google.com/store/apps/details?id=com.lanritix.puzzlesoccer",
					title,
					"Puzzle Soccer",
					message,
					pictureAdress,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					properties,
					OnFeedCallback
					);
			
		}
		else
		{
			Dictionary<string, string[]> properties2 = new Dictionary<string, string[]>();
			properties2.Add("link", new string[] {"Puzzle Soccer", "http://play.google.com/store/apps/details?id=com.lanritix.puzzlesoccer"});
			
			Dictionary<string, string> feedParams = new Dictionary<string,string>();
			feedParams.Add("picture", pictureAdress);
			feedParams.Add("description", message);
			feedParams.Add("link", "google.com");
			feedParams.Add("name", title);
			feedParams.Add("caption", "Puzzle Soccer");
			
			FB.API("/me/feed/", HttpMethod.POST, OnFeedCallback, feedParams);
		}
	}
		
	/// <summary>
	/// Clears the in-progress flag whatever the outcome. OnMessagePostedEvent fires only when the
	/// decoded response holds an id or a post_id; a decoded response with neither shows the
	/// not-connected popup.
	/// </summary>
	private void OnFeedCallback(FBResult result)
	{
		PostMessageInProgress = false;
		
		if(ResultOk(result) && OnFeedSuccessEvent != null)
		{
			OnFeedSuccessEvent();
		}
		
		if(ResultOk(result) && OnMessagePostedEvent != null)
		{
			Debug.Log(result.Text);
			Hashtable hash = MiniJSON.JsonDecode(result.Text) as Hashtable;
			if (hash != null)
			{
				string fbId = hash["id"] as string;
				if (fbId != null)
					OnMessagePostedEvent();
				else
				{
					string shareId = hash["post_id"] as string;
					if (shareId != null)
						OnMessagePostedEvent();
					else
						PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_FACEBOOK_NOT_CONNECTED_DESC"), Localization.instance.Get("ID_PVP_NOT_CONNECTED_TITLE"));
				}
			}
				
			
		}
	}

	/// <summary>
	/// Maps each picture type to a hosted image address; any other value yields an empty string.
	/// </summary>
	private string GetPictureAdress(FBPictureType pictureType)
	{
		string picAddress = string.Empty;
		
		switch(pictureType)
		{
		case FBPictureType.logo:
			picAddress = "http://puzzle-soccer-assets.example/ps_logo.png";
			break;
		case FBPictureType.charactersBlack:
			picAddress = "http://puzzle-soccer-assets.example/characters_black.png";
			break;
		case FBPictureType.charactersColor:
			picAddress = "http://puzzle-soccer-assets.example/characters_color.png";
			break;
		}
		
		return picAddress;
	}

	/// <summary>
	/// Does nothing when logged out; OnInviteCallback handles the dialog result.
	/// </summary>
	public void InviteFiends()
	{
		if (IsLoggedIn)
		{
			FB.AppRequest(
				"Invite to Puzzle Soccer",
				null,
				filters,
				null,
				null,
				"",
				"",
				OnInviteCallback
				);
		}
	}
	
	/// <summary>
	/// The whole body, including recording the invited IDs, is skipped when no listener is
	/// subscribed to OnInviteFriendsSuccessEvent. Otherwise each recipient ID in the to list is
	/// stored and logged before the event fires.
	/// </summary>
	private void OnInviteCallback(FBResult result)
	{
		if(ResultOk(result) && OnInviteFriendsSuccessEvent != null)
		{
			Debug.Log("OnInviteCallback");
			Debug.Log(result.Text);
			Hashtable hash = MiniJSON.JsonDecode(result.Text) as Hashtable;
			if (hash != null)
			{
				ArrayList to = hash["to"] as ArrayList;
				if (to != null)
				{
					foreach (object o in to)
					{
						FriendInvite(o as string);
						VaultManager.Instance.SocialEvent("Invite", User.FBId, o as string);
					}
				}
			}
			OnInviteFriendsSuccessEvent();
		}
	}
	
	/// <summary>
	/// Passes only friends flagged with the app to the popup; returns without showing it when there
	/// is no User or friend list.
	/// </summary>
	public void ShowSendEnergyPopup()
	{
		if (User == null || User.friendList == null)
			return;
		
		List<FBFriend> friendsWithApp = new List<FBFriend>();
		for (int i = 0; i < User.friendList.Count; i++)
		{
			if (User.friendList[i].appInstalled)
				friendsWithApp.Add(User.friendList[i]);
		}

		SendEnergyPopupController.Instance.SetFriendList(friendsWithApp);
		SendEnergyPopupController.Instance.ShowPopup();
	}

	/// <summary>
	/// Scans save keys SaveFriendInvited_0 up to the counter minus one; with a counter of 3 it
	/// reads indices 0, 1 and 2.
	/// </summary>
	bool WasFriendInvited(string facebookID)
	{
		for (int i = 0, count = ParametersManager.Instance.FriendsInvitedCounter; i < count; i++)
		{
			if (SaveLoadManager.Instance.GetString("SaveFriendInvited_" + i.ToString()) == facebookID)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Same linear scan over the rewarded list and its own counter.
	/// </summary>
	bool WasFriendInvitedAndRewarded(string facebookID)
	{
		for (int i = 0, count = ParametersManager.Instance.FriendsInvitedAndRewardedCounter; i < count; i++)
		{
			if (SaveLoadManager.Instance.GetString("SaveFriendInvitedAndRewarded_" + i.ToString()) == facebookID)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Empty or already stored IDs are ignored. A new ID is stored at the index equal to the
	/// counter, which is then incremented, so keys stay contiguous. For example, with a counter of
	/// 2 a new ID goes to SaveFriendInvited_2 and the counter becomes 3.
	/// </summary>
	public void FriendInvite(string facebookID)
	{
		if (string.IsNullOrEmpty(facebookID) || WasFriendInvited(facebookID))
			return;

		SaveLoadManager.Instance.SetString("SaveFriendInvited_" + ParametersManager.Instance.FriendsInvitedCounter.ToString(), facebookID);
		ParametersManager.Instance.FriendsInvitedCounter++;
	}

	/// <summary>
	/// Grants every configured invite reward, then appends the ID to the rewarded list the same
	/// store-then-increment way.
	/// </summary>
	void FriendInviteReward(string facebookID)
	{
		for (int i = 0; i < SettingsData.InviteFriendRewards.Count; i++)
		{

			GameGlobals.AddReward(SettingsData.InviteFriendRewards[i].Type, SettingsData.InviteFriendRewards[i].Param);
		}

		SaveLoadManager.Instance.SetString("SaveFriendInvitedAndRewarded_" + ParametersManager.Instance.FriendsInvitedAndRewardedCounter.ToString(), facebookID);
		ParametersManager.Instance.FriendsInvitedAndRewardedCounter++;
	}

	/// <summary>
	/// Runs only when cached friend profiles exist and at least one invite is stored. It joins the
	/// stored IDs that are not yet rewarded with commas and queries them all in one request. For
	/// example, stored A, B, C with B rewarded builds ids=A,C.
	/// </summary>
	public void HandleFriendInviteRewards()
	{
		int invitedFriendsCount = ParametersManager.Instance.FriendsInvitedCounter;
		int invitedFriendsRewardedCount = ParametersManager.Instance.FriendsInvitedAndRewardedCounter;

		if (NetworkManagerUnity.FriendsProfilesListCached != null && NetworkManagerUnity.FriendsProfilesListCached.Count > 0 
		    && invitedFriendsCount > 0)
		{
			int numberUnrewardedFriends = 0;
			string idFriends = "";
			for (int i = 0; i < invitedFriendsCount; i++)
			{
				if (WasFriendInvitedAndRewarded(SaveLoadManager.Instance.GetString("SaveFriendInvited_" + i.ToString())) == false)
				{
					idFriends += SaveLoadManager.Instance.GetString("SaveFriendInvited_" + i.ToString()) + ",";
					numberUnrewardedFriends++;
				}
			}
			if (numberUnrewardedFriends > 0)
			{
				// Cuts the trailing comma; numberUnrewardedFriends above zero means at least one
				// ID and comma were appended.
				idFriends = idFriends.Substring(0, idFriends.Length - 1);
				FB.API("https://graph.facebook.com/v2.0/?ids=" + idFriends, HttpMethod.GET, OnGetIds);
			}
		}
	}

	/// <summary>
	/// For each stored invite that appears in the response with an id, grants the reward once for
	/// each cached friend profile whose entity has that ID. A non-empty paging next link is
	/// requested with this same handler.
	/// </summary>
	private void OnGetIds(FBResult result) 
	{
		if(ResultOk(result)) 
		{
			int invitedFriendsCount = ParametersManager.Instance.FriendsInvitedCounter;
			int invitedFriendsCountRewarded = ParametersManager.Instance.FriendsInvitedAndRewardedCounter;
			Hashtable hash = MiniJSON.JsonDecode(result.Text) as Hashtable;
			Hashtable hashData;
			for (int i = 0; i < invitedFriendsCount; i++)
			{
				string friendInvitedID = SaveLoadManager.Instance.GetString("SaveFriendInvited_" + i.ToString());
				hashData = hash[friendInvitedID] as Hashtable;
				string friendInviteGetID = hashData == null ? string.Empty : hashData["id"] as string;
				if (string.IsNullOrEmpty(friendInviteGetID) == false)
				{
					for (int j = 0; j < NetworkManagerUnity.FriendsProfilesListCached.Count; j++)
					{
						if (NetworkManagerUnity.FriendsProfilesListCached[j].FBFriendEntity != null && NetworkManagerUnity.FriendsProfilesListCached[j].FBFriendEntity.ID == friendInviteGetID)
						{
							FriendInviteReward(SaveLoadManager.Instance.GetString("SaveFriendInvited_" + i.ToString()));
						}
					}
				}
			}
			Hashtable hashPaging = hash["paging"] as Hashtable;
			if (hashPaging != null)
			{
				string next = hashPaging["next"] as string;
				if (string.IsNullOrEmpty(next) == false)
				{
					FB.API(next, HttpMethod.GET, OnGetIds);
				}
			}
		}

	}
	
	/// <summary>
	/// A result counts as OK only when it is non-null and its Error is empty; a non-empty error is
	/// logged, while a null result returns false without logging.
	/// </summary>
	bool ResultOk(FBResult result)
	{
		if(result != null)
		{
			if(string.IsNullOrEmpty(result.Error))
			{
				return true;
			}
			Debug.LogError(result.Error, this);
		}
		
		return false;
	}
}
