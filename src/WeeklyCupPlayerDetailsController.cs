/*
 * WeeklyCupPairController only holds the two player controllers of one row.
 * WeeklyCupPlayerDetailsController fills half a row from a LadderPlayerEntity with level, rank,
 * localized team skill, name and background. It keeps the entity and its profile ID so
 * ButtonPlayClick can fetch that player's PVP formation and start a match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeeklyCupPairController: MonoBehaviour
{
    public List<WeeklyCupPlayerDetailsController> Players;
}

public class WeeklyCupPlayerDetailsController : MonoBehaviour
{

    public tk2dBaseSprite BackgroundSprite;
    public tk2dTextMesh LevelLabel;
    public tk2dTextMesh RankLabel;
    public tk2dTextMesh NameLabel;
    public tk2dTextMesh TeamSkillLabel;

    string belviniaProfileID;
    LadderPlayerEntity myLadderPlayerEntity;

    public WeeklyCupPlayerDetailsController()
    {
    }

    public void Initialize(LadderPlayerEntity entity,bool worldContent = true)
    {
        myLadderPlayerEntity = entity;
        LevelLabel.text = entity.level.ToString();
        RankLabel.text = entity.rank.ToString();
        TeamSkillLabel.text = String.Format(Localization.instance.Get("ID_PVP_TEAM_SKILL_LABEL"), entity.teamSkill);
        NameLabel.text = entity.playerName;
        SetBackgroundSprite(entity.isPlayer);
        belviniaProfileID = entity.belviniaProfileID;

        // Outside world content, a Facebook friend's name replaces playerName first; a Facebook
        // user's name is used only when no friend is set.
        if (!worldContent)
        {
            if (entity.fbFriend != null)
                SetFBFriend(entity.fbFriend);
            else if (entity.fbUser != null)
            {
                SetFBUser(entity.fbUser);
            }
        }
    }

    public void SetFBFriend(FBFriend friend)
    {
        NameLabel.text = friend.Name;
    }

    public void SetFBUser(FBUser user)
    {
        NameLabel.text = user.Name;
    }

    void SetBackgroundSprite(bool isPlayer)
    {
        // The local player's row gets "tab_01"; every other row gets "tab_07".
        BackgroundSprite.SetSprite(isPlayer ? "tab_01" : "tab_07");
    }

    public void ButtonPlayClick()
    {
        Debug.Log("Play button");

        GameManager.TemporaryCurrentStadiumIndex = 0;
        // Unity's integer Random.Range excludes the upper bound, so the AI move pattern is 5 to
        // 10.
        MapsData.PVPMapDataEntity.PPMovesPattern_AIRival = UnityEngine.Random.Range(5, 11);
        SharedManager.Instance.CurrentMapData = MapsData.PVPMapDataEntity;
        // The formation is fetched asynchronously; only after it arrives and the popup has hidden
        // is it stored and the match started.
        NetworkManagerUnity.Instance.GetPVPFormationByProfileID(belviniaProfileID, (formation) =>
        {
            PvpPopupController.Instance.Hide(() =>
            {
                SharedManager.Instance.CurrentOpponentsFormation = formation;
                GameGlobals.StartPVPGameUsingSharedFormation(myLadderPlayerEntity);
            });
        });


        
    }
}
