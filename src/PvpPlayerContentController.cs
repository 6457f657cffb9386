/*
 * Fills one row of a PvP ladder with a player's level, rank, team skill, win ratio and name, and
 * starts a match against that player from the row's play button. Initialize sets the labels from a
 * LadderPlayerEntity. For friend-list rows it hands off to SetFBFriend or SetFBUser, which either
 * set the avatar at once or subscribe to an avatar-downloaded event that calls SetAvatar later;
 * OnDestroy removes those handlers. ButtonPlayClick fetches the opponent's formation over the
 * network, waits for the PvP popup to hide and then starts the game with the stored entity.
 */
using UnityEngine;
using Facebook;
using System;

public class PvpPlayerContentController : MonoBehaviour
{

	public tk2dTextMesh LevelLabel;
	public tk2dTextMesh RankLabel;
	public tk2dTextMesh TeamSkillLabel;
	public tk2dTextMesh WinRatioLabel;
	public tk2dTextMesh NameLabel;
	public GameObject PlayButton;
	public GameObject PlayerSign;
	public tk2dBaseSprite BackgroundSprite;
	public tk2dSpriteFromTexture AvatarRenderer;

    public tk2dBaseSprite CrownSprite;
    public tk2dBaseSprite DefaultAvatar;

	string belviniaProfileID;

    private LadderPlayerEntity myLadderPlayerEntity;
    private FBFriend FBFriendEntity;

	private void ShowPlayButton(bool isPlayer)
	{
		PlayButton.SetActive(!isPlayer);
		PlayerSign.SetActive(isPlayer);
	}

	/// <summary>
	/// worldContent is true for world-ladder rows, and only those can show the crown for rank 1.
	/// Friend rows instead record the player's own position and load a social name and avatar. The
	/// optional callback runs last, after all of this is set.
	/// </summary>
	public void Initialize(LadderPlayerEntity entity, int index, bool worldContent = true, Action callback = null)
	{
        myLadderPlayerEntity = entity;

		LevelLabel.text = entity.level.ToString();
		RankLabel.text = entity.rank.ToString();
		TeamSkillLabel.text = string.Format(Localization.instance.Get("ID_PVP_TEAM_SKILL_LABEL"), entity.teamSkill);

		if(!entity.isPlayer)
		{
			// winRatio is a fraction shown as a whole percentage, e.g. 0.456 becomes 46.
			WinRatioLabel.text = string.Format(Localization.instance.Get("ID_PVP_WIN_RATIO_LABEL"), Mathf.RoundToInt(entity.winRatio * 100));
		}
        else
        {
            // For the player's own row, NaN or infinity is shown as 0 instead of being passed to
            // RoundToInt.
            float WinRatio = entity.winRatio*100;
            if (float.IsInfinity(WinRatio) || float.IsNaN(WinRatio))
            {
                WinRatio = 0;
            }

            int totalMatchesPlayed = (ParametersManager.Instance.PVPWins + ParametersManager.Instance.PVPDraws + ParametersManager.Instance.PVPLoss);
            float WinRatio2 = (float)(ParametersManager.Instance.PVPWins) / (float)(totalMatchesPlayed);
            WinRatioLabel.text = string.Format(Localization.instance.Get("ID_PVP_WIN_RATIO_LABEL"), Mathf.RoundToInt(WinRatio));

            if (worldContent == false)
            {
                // index is zero-based, so the player in the top row of the friends list stores
                // rank 1.
                ParametersManager.Instance.CurrentFRank = index + 1;
            }
        }
		
		NameLabel.text = entity.playerName;
		PlayButton.SetActive(!entity.isPlayer);
		PlayerSign.SetActive(entity.isPlayer);
		SetBackgroundSprite(entity.isPlayer);
        
        belviniaProfileID = entity.belviniaProfileID;

        if (entity.rank == 1 &&  worldContent == true)
        {
            CrownSprite.gameObject.SetActive(true);
        }
        else
        {
            CrownSprite.gameObject.SetActive(false);
        }

        if (worldContent == false)
        {
            // A friend entry takes precedence over the logged-in user entry; with neither, the
            // ladder name and the default avatar stay.
            if (entity.fbFriend != null)
            {
                SetFBFriend(entity.fbFriend);
            }
            
            else if (entity.fbUser != null)
            {
                SetFBUser(entity.fbUser);
            }
        }

        if (callback != null)
        {
            callback();
        }
	}

    public void SetFBFriend(FBFriend friend)
    {
        FBFriendEntity = friend;
        // The renderer stays hidden until a non-null texture arrives, so the default avatar shows
        // in the meantime.
        AvatarRenderer.gameObject.SetActive(false);
        
        NameLabel.text = friend.Name;

        if (friend.AvatarTexture != null)
        {
            SetAvatar(friend.AvatarTexture);
        }
        else
        {
            // The handler reads the texture back through FBFriendEntity, so that field must still
            // refer to this friend when the event fires.
            friend.AvatarDownloadedEvent += OnAvatarDownloadFinished;
        }
    }

    void OnAvatarDownloadFinished()
    {
        SetAvatar(FBFriendEntity.AvatarTexture);
    }

    public void SetFBUser(FBUser user)
    {
        AvatarRenderer.gameObject.SetActive(false);

        NameLabel.text = user.Name;

        if (user.AvatarTexture != null)
        {
            SetAvatar(user.AvatarTexture);
        }
        else
        {
            // Subscribes to the logged-in user held by FacebookUnityManager rather than to the
            // user argument, and the handler reads that same user's texture.
            FacebookUnityManager.Instance.User.AvatarDownloadedEvent += OnUserAvatarDownloadFinished;
        }
    }

    void OnUserAvatarDownloadFinished()
    {
        SetAvatar(FacebookUnityManager.Instance.User.AvatarTexture);
    }

    void OnDestroy()
    {
        // Both handlers are removed so that a download finishing later does not call into a
        // destroyed row. Removing a handler that was never added has no effect.
        if (FBFriendEntity != null)
            FBFriendEntity.AvatarDownloadedEvent -= OnAvatarDownloadFinished;
        if (FacebookUnityManager.Instance.User != null)
            FacebookUnityManager.Instance.User.AvatarDownloadedEvent -= OnUserAvatarDownloadFinished;
    }

    void SetAvatar(Texture playerAvatar)
    {
        // A null texture is ignored, leaving whichever avatar is already showing.
        if (playerAvatar != null)
        {
            AvatarRenderer.gameObject.SetActive(true);
            AvatarRenderer.texture = playerAvatar;
            AvatarRenderer.ForceBuild();
            DefaultAvatar.gameObject.SetActive(false);
        }
    }

	private void SetBackgroundSprite(bool isPlayer)
	{
		BackgroundSprite.SetSprite(isPlayer ? "tab_01" : "tab_07");
	}
	
	public void ButtonPlayClick()
	{
		Debug.Log("Play button");

        // Resets the stadium index and gives the rival AI a random moves pattern from 5 to 10,
        // because the integer overload of Random.Range excludes its upper bound. After that, the
        // PvP map data becomes the current map.
        GameManager.TemporaryCurrentStadiumIndex = 0;
        MapsData.PVPMapDataEntity.PPMovesPattern_AIRival = UnityEngine.Random.Range(5, 11);
        SharedManager.Instance.CurrentMapData = MapsData.PVPMapDataEntity;

        // The formation is stored only after the popup has finished hiding; then the game starts
        // with the entity kept by Initialize.
        NetworkManagerUnity.Instance.GetPVPFormationByProfileID(belviniaProfileID, formation => {
            PvpPopupController.Instance.Hide(() => {
		            SharedManager.Instance.CurrentOpponentsFormation = formation;
		    
                    GameGlobals.StartPVPGameUsingSharedFormation(myLadderPlayerEntity);
                });
        });
	}

    private void Start()
    {
    }

    private void Update()
    {
    }
}
