/*
 * Fills one friends-leaderboard row with a name, level, rank, points and avatar, for either a
 * Facebook friend or the logged-in user. The avatar object stays hidden until a non-null texture
 * arrives. If the texture is not downloaded yet, the row subscribes to its owner's download event,
 * and OnDestroy removes whichever subscriptions were made.
 */
using UnityEngine;

public class FriendLeaderboardUIController : MonoBehaviour 
{
	#region members

	//ui elements
	public tk2dTextMesh NameLabel;
	public tk2dTextMesh RankLabel;
	public tk2dTextMesh PointsLabel;
	public tk2dTextMesh LevelLabel;
	public tk2dSpriteFromTexture AvatarRenderer;


	//data
	private FBFriend FBFriendEntity;
	private FBUser subscribedUser;

	#endregion

	#region Unity's methods
	// Use this for initialization
	void Start () 
	{
	
	}

	void OnDestroy()
	{
		if (FBFriendEntity != null)
			FBFriendEntity.AvatarDownloadedEvent -= OnAvatarDownloadFinished;
		if (subscribedUser != null)
			subscribedUser.AvatarDownloadedEvent -= OnUserAvatarDownloadFinished;
	}
	#endregion

	#region public methods

	public void SetFBFriend(FBFriend friend)
	{ 
		FBFriendEntity = friend; 
		AvatarRenderer.gameObject.SetActive(false);
		SetName(friend.Name);
		if (friend.AvatarTexture != null)
		{
			SetAvatar(friend.AvatarTexture);
		}
		else
		{
			FBFriendEntity.AvatarDownloadedEvent += OnAvatarDownloadFinished;
		}
	}

	void OnAvatarDownloadFinished()
	{
		SetAvatar(FBFriendEntity.AvatarTexture);
	}


	public void SetFBUser()
	{ 
		AvatarRenderer.gameObject.SetActive(false);
		FBUser fbUserEntity = FacebookUnityManager.Instance.User;
		//workaround for a missing logged in user
		if (fbUserEntity == null)
		{
			// Placeholder so the row still shows a name when no user is logged in; no download
			// subscription is made for it.
			fbUserEntity = new FBUser("99", "user", string.Empty, string.Empty ,string.Empty);
		}
		SetName(fbUserEntity.Name);
		if (fbUserEntity.AvatarTexture != null)
		{
			SetAvatar(fbUserEntity.AvatarTexture);
		}
		else if (FacebookUnityManager.Instance.User != null)
		{
			subscribedUser = FacebookUnityManager.Instance.User;
			subscribedUser.AvatarDownloadedEvent += OnUserAvatarDownloadFinished;
		}
	}
	
	void OnUserAvatarDownloadFinished()
	{
		// Reads the current User when the event fires, not the stored subscribedUser.
		SetAvatar(FacebookUnityManager.Instance.User.AvatarTexture);
	}



	void SetName(string name)
	{
		// Names are cut to 7 characters, e.g. "Alexander" shows as "Alexand".
		if (name.Length > 7)
			name = name.Substring(0,7);
		NameLabel.text = name;
	}

	public void SetPlayerData(int level, int rank, int points)
	{
		LevelLabel.text = level.ToString();
		RankLabel.text = rank.ToString();
		PointsLabel.text = points.ToString();
	}

	void SetAvatar(Texture playerAvatar)
	{
		if (playerAvatar != null)
		{
			AvatarRenderer.gameObject.SetActive(true);
			AvatarRenderer.texture = playerAvatar;
			// ForceBuild rebuilds the sprite so the new texture shows.
			AvatarRenderer.ForceBuild();
		}
	}

	#endregion

	#region Properties/Methods

	// Update is called once per frame
	private void Update () 
	{
		// Pressing Space swaps the avatar to a texture loaded from Resources.
		if(Input.GetKeyDown(KeyCode.Space))
			SetAvatar(Resources.Load("Textures/VectorTextures/arrowStart") as Texture2D);
	}

	#endregion

}
