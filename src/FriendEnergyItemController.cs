using UnityEngine;

public class FriendEnergyItemController : MonoBehaviour 
{
	#region members

	//ui elements
	public tk2dTextMesh FriendNameLabel;
	public Renderer AvatarRenderer;
	public Texture Avatar;
	public tk2dSlicedSprite Background;


	//data
	private FBFriend friendEntity;

	#endregion

	


	#region singleton

	#endregion


	#region Unity's methods

	// Use this for initialization
	void Start () 
	{
		// The avatar stays hidden until a texture is set; a texture already set by Init
		// before Start stays visible.
		if (Avatar == null)
			AvatarRenderer.gameObject.SetActive(false);
	}

	#endregion


	#region public methods
	public void Init(FBFriend friend)
	{
		friendEntity =friend;
		FriendNameLabel.text = friend.Name;
		if (friend.AvatarTexture != null)
		{
			Debug.Log("avatar != null " + friend.Name);
			SetAvatar(friend.AvatarTexture);
		}
		else
		{
			Debug.LogError("avatar == null " + friend.Name);
			// If the avatar has not downloaded yet, the row subscribes and shows it when the event
			// fires; OnDestroy unsubscribes it.
			friend.AvatarDownloadedEvent += OnAvatarDownloadFinished;
		}
	}

	void OnAvatarDownloadFinished()
	{
		SetAvatar(friendEntity.AvatarTexture);
	}

	void OnDestroy()
	{
		if (friendEntity != null)
			friendEntity.AvatarDownloadedEvent -= OnAvatarDownloadFinished;
	}

	public void SetAvatar(Texture playerAvatar)
	{
		AvatarRenderer.gameObject.SetActive(true);
		Avatar = playerAvatar;
		AvatarRenderer.material.mainTexture = playerAvatar;
	}

	public void SendEnergyButton()
	{
		// The gift is sent by the friend's ID, so Init must have been called first.
		SendEnergyPopupController.Instance.SendGiftToFriend(friendEntity.ID);
	}

	#endregion

	#region private methods

	#endregion

	#region Properties/Methods

	#endregion

}
