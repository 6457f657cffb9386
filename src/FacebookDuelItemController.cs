using UnityEngine;

public class FacebookDuelItemController : MonoBehaviour
{
	public tk2dTextMesh FriendNameLabel;
	public Renderer AvatarRenderer;
	public Texture Avatar;
	FBFriend friendEntity;
	public tk2dSlicedSprite Background;
	
	/// <summary>
	/// If the avatar is not loaded yet, the handler subscribes and updates when the download event
	/// fires.
	/// </summary>
	public void Init(FBFriend friend)
	{
		friendEntity = friend;
		FriendNameLabel.text = friend.Name;
		
		if (friend.AvatarTexture != null)
		{
			SetAvatar(friend.AvatarTexture);
		}
		else
		{
			// Nothing unsubscribes this handler, so the friend keeps a reference to this item.
			friend.AvatarDownloadedEvent += OnAvatarDownloadFinished;
		}
	}

	private void OnAvatarDownloadFinished()
	{
		SetAvatar(friendEntity.AvatarTexture);
	}

	public void SetAvatar(Texture playerAvatar)
	{
		Avatar = playerAvatar;
		AvatarRenderer.material.mainTexture = playerAvatar;
	}
	
	public void ButtonAction()
	{
		FacebookDuelPopupController.Instance.FriendSelected(friendEntity.ID);
	}
}
