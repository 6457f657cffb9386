/*
 * Shows one friend's name and avatar as a list item and, when pressed, passes the friend's ID to
 * the duel popup. If the avatar is not there yet, the item waits for the friend's download event
 * and applies the texture then.
 */
using UnityEngine;

public class FacebookDuelItemController : MonoBehaviour
{
	public tk2dTextMesh FriendNameLabel;
	public Renderer AvatarRenderer;
	public Texture Avatar;
	FBFriend friendEntity;
	public tk2dSlicedSprite Background;
	
	/// <summary>
	/// Stores the friend so OnDestroy can unsubscribe and ButtonAction can read its ID.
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
			// OnDestroy unsubscribes this handler, so the friend does not keep a reference to this item.
			friend.AvatarDownloadedEvent += OnAvatarDownloadFinished;
		}
	}

	private void OnAvatarDownloadFinished()
	{
		SetAvatar(friendEntity.AvatarTexture);
	}

	private void OnDestroy()
	{
		if (friendEntity != null)
		{
			friendEntity.AvatarDownloadedEvent -= OnAvatarDownloadFinished;
		}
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
