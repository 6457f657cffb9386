/*
 * Shows one stadium avatar: a frame sprite plus a texture taken from either the signed-in user or
 * a friend. When that texture isn't there yet, it waits for the source's download event and
 * applies the texture once it fires.
 */
using UnityEngine;

public class StadiumAvatarController : MonoBehaviour
{

    public tk2dBaseSprite Frame;
    public Renderer AvatarRenderer;

    private FBFriend FriendEntity;
    private bool isUser;

    void OnDestroy()
    {
        UnsubscribeAvatarEvents();
    }

    private void UnsubscribeAvatarEvents()
    {
        if (FriendEntity != null)
            FriendEntity.AvatarDownloadedEvent -= OnAvatarDownloadFinished;
        if (FacebookUnityManager.Instance.User != null)
            FacebookUnityManager.Instance.User.AvatarDownloadedEvent -= OnAvatarDownloadFinished;
    }

    void Start()
    {
       
    }

    public void Init(FBFriend entitiy = null, bool _isUser = false)
    {        
        // Unsubscribing first keeps a reused avatar from reacting to the previous friend or user.
        UnsubscribeAvatarEvents();
        FriendEntity = entitiy;
        isUser = _isUser;


        if (isUser)
            SetUserAvatar();
        else
            SetFriendAvatar();
    }

    private void SetUserAvatar()
    {
        Frame.SetSprite("MapAvatar_friend");
        // Without a user the frame is set but the avatar renderer is left as it was.
        if (FacebookUnityManager.Instance.User == null) return;
        
        if (FacebookUnityManager.Instance.User.AvatarTexture != null)
        {
            SetAvatar(FacebookUnityManager.Instance.User.AvatarTexture);
        }
        else
        {
            // The handler is removed on download, on the next Init and on destroy.
            FacebookUnityManager.Instance.User.AvatarDownloadedEvent += OnAvatarDownloadFinished;
        }
    }

    private void SetFriendAvatar()
    {
        Frame.SetSprite("MapAvatar_player");
        if (FriendEntity.AvatarTexture != null)
        {
            SetAvatar(FriendEntity.AvatarTexture);
        }
        else
        {
            FriendEntity.AvatarDownloadedEvent += OnAvatarDownloadFinished;
        }
    }

    public void SetAvatar(Texture playerAvatar)
    {
        AvatarRenderer.enabled = true;
        // Renderer.material gives this renderer its own material copy, so other avatars keep their
        // textures.
        AvatarRenderer.material.mainTexture = playerAvatar;
    }

    private void OnAvatarDownloadFinished()
    {
        // Handlers are dropped before the texture is applied, so each download updates this avatar
        // once.
        UnsubscribeAvatarEvents();
        if (isUser)
            SetAvatar(FacebookUnityManager.Instance.User.AvatarTexture);
        else
            SetAvatar(FriendEntity.AvatarTexture);
    }
}
