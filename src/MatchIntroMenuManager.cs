/*
 * Builds and runs the pre-match popup for both campaign levels and PVP ladder matches. Show writes
 * the match mode into SharedManager, then fills in team names, map requirements, objectives,
 * avatars and, in PVP, the head-to-head record, and picks one of three layouts before opening the
 * popup. PrepareRequirements computes _allRequirementsReached, and OnKickOffClick later reads it
 * to choose between the requirements popup and the energy confirmation that loads the gameplay
 * scene. Show subscribes the button and Facebook handlers and Hide removes them, so each Show must
 * be paired with one Hide. Hide also releases portrait clothing data once the popup has closed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class shows the match intro including:
/// - player portrait
/// - player name
/// - local leaderboard
/// - tip message
/// </summary>
public class MatchIntroMenuManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance. It is assigned once, by the first Awake to run.
    /// </summary>
    private static MatchIntroMenuManager _instance;

    //levelname
    public tk2dTextMesh Title;
    /// <summary>
    /// Opened by Show and closed by Hide. Each call takes a callback: Show's callback notifies the
    /// tutorial, and Hide's callback unloads the portrait collection data.
    /// </summary>
    public PopupController popup;

    [SerializeField]
    private tk2dUIItem kickOffButton;
    [SerializeField]
    private tk2dSprite kickOffIconSprite;
    [SerializeField]
    private tk2dTextMesh kickOffLabel1;
    [SerializeField]
    private tk2dTextMesh kickOffLabel2;
    [SerializeField]
    private tk2dUIItem exitButton_TEMP;

    [SerializeField]
    private tk2dTextMesh leftPlayerText;
    public MatchResultPlayerPortrait LeftPlayerAvatar;
    public tk2dSprite LeftPlayerFacebookAvatar;

    [SerializeField]
    private tk2dTextMesh rightPlayerText;
    public MatchResultPlayerPortrait RightPlayerAvatar;
    public tk2dSprite RightPlayerFacebookAvatar;

    [SerializeField]
    private tk2dTextMesh tipText;
    public GameObject ObjectivesParent;
    public GameObject RequirementsParent;
    public GameObject PowerUpsButtonsParent;

    public GameObject HeadToHeadParent;
    public tk2dBaseSprite RequiremnetsBackgroundSprite;

    public FriendsLeaderboardLevelController FriendsLeaderBoard;
    public tk2dTextMesh DebugMatchIntroInfo;
    public tk2dTextMesh GamePriceLabel;

    public Texture2D UnconnectedAvatarTexture;

    public GameObject KickOffFingerPointerShadow;

    public tk2dBaseSprite[] LeftStarsIcons;
    public tk2dBaseSprite[] RightStarsIcons;


    public MatchResultPlayerPortrait LeftHeadToHeadPortrait;
    public MatchResultPlayerPortrait RightHeadToHeadPortrait;

    public tk2dTextMesh HeadToHeadWins;
    public tk2dTextMesh HeadToHeadLosses;
    public tk2dTextMesh HeadToHeadDraws;
    public tk2dTextMesh HeadToHeadMyRating;
    public tk2dTextMesh HeadToHeadOpponentRating;

    public tk2dBaseSprite LeftCrown;
    public tk2dBaseSprite RightCrown;

    public GameObject LeftStarsIconsParent;
    public GameObject RightStarsIconsParent;

    /// <summary>
    /// Copied into tipText by PrepareTip on every Show. It stays empty unless it is set in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private string tip = string.Empty;

    /// <summary>
    /// Default name only; Setup overwrites it on every Show before PreparePlayersInfo reads it.
    /// </summary>
    private string leftPlayerName = "Player";

    private string rightPlayerName = "Opponent";

    /// <summary>
    /// Each of these arrays has two slots. Slot 0 is the first line (centered or top) and slot 1 is
    /// the bottom line, indexed by the position of the objective or requirement in the map data.
    /// </summary>
    public GameObject[] ObjectivesObjects = new GameObject[2];
    public tk2dTextMesh[] ObjectivesLabels = new tk2dTextMesh[2];
    public GameObject[] RequirementsObjects = new GameObject[2];
    public tk2dTextMesh[] RequirementsLabels = new tk2dTextMesh[2];
    public tk2dBaseSprite[] RequirementsStatusIcon = new tk2dBaseSprite[2];
    public tk2dBaseSprite[] RequirementsDotIcon = new tk2dBaseSprite[2];

    /// <summary>
    /// Local Y positions used by SetVerticallyPosition: -0.4 centers a single line, while 0.6 and
    /// -1.4 stack two lines.
    /// </summary>
    private float centeredTextPositionY = -0.4f;

    private float topTextPosityonY = 0.6f;
    private float bottomTextPositionY = -1.4f;

    /// <summary>
    /// Both flags are reset and recomputed by PrepareRequirements on each Show. _requirementsExist
    /// chooses the layout, and _allRequirementsReached controls whether kick-off can go ahead.
    /// </summary>
    private bool _requirementsExist = true;
    private bool _allRequirementsReached = true;

    private static string kLeftPlayerName = "Player";
    private static string kRightPlayerName = "Opponent";

    /// <summary>
    /// Set to true by Show and false by Hide; nothing else in this class changes it.
    /// </summary>
    private bool _IsVisible = false;
    public static MatchIntroMenuManager Instance 
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// The first instance to wake claims the singleton. Later instances return early, so Instance
    /// keeps pointing at the first one.
    /// </summary>
    private void Awake()
    {
        if(_instance != null)
        {
            return;
        }

        _instance = this;
    }

    public bool IsVisible
    {
        get { return _IsVisible; }
        set { _IsVisible = value; }
    }
    
    public static void StaticSetup(string leftName, string rightName) 
    {
        kLeftPlayerName = leftName;
        kRightPlayerName = rightName;
    }

    /// <summary>
    /// Null or empty names are replaced with localized defaults. For example, a PVP opponent whose
    /// playerName is empty is shown with the ID_LABEL_OPPONENT text.
    /// </summary>
    public void Setup(string leftName, string rightName)
    {
        if (string.IsNullOrEmpty(leftName))
        {
            leftName = Localization.instance.Get("ID_LABEL_PLAYER");
        }

        if (string.IsNullOrEmpty(rightName))
        {
            rightName = Localization.instance.Get("ID_LABEL_OPPONENT");
        }

        leftPlayerName = leftName;
        rightPlayerName = rightName;
    }

    /// <summary>
    /// A missing text mesh is skipped silently.
    /// </summary>
    private void PreparePlayersInfo(tk2dTextMesh playerText, string playerName)
    {
        if(playerText != null)
        {
            playerText.text = playerName;
        }
    }

    /// <summary>
    /// Only the icon depends on the match mode; both modes show Constants.MatchEnergyPrice. Click
    /// handlers are added here on every Show and removed only in Hide, so a second Show without a
    /// Hide in between would make a click run each handler twice.
    /// </summary>
    private void PrepareButton()
    {
        if (!SharedManager.Instance.IsCurrentGamePVP)
        {           
            kickOffIconSprite.SetSprite("energy");
            GamePriceLabel.text = Constants.MatchEnergyPrice.ToString();
        }
        else
        {
            Debug.Log("MatchResult_Icon_VS");
            kickOffIconSprite.SetSprite("MatchResult_Icon_VS");
            GamePriceLabel.text = Constants.MatchEnergyPrice.ToString();
        }

        kickOffButton.OnClick += OnKickOffClick;
        exitButton_TEMP.OnClick += OnExitClick_TEMP;
    }

    /// <summary>
    /// Unity's bool conversion treats an unassigned or destroyed tipText as false.
    /// </summary>
    private void PrepareTip()
    {
        if(tipText)
        {
            tipText.text = tip;
        }
    }

    /// <summary>
    /// The array needs at least two entries. With one visible item, slot 0 is centered at -0.4 and
    /// slot 1 is hidden. Otherwise slot 0 moves to 0.6 and slot 1 to -1.4. Only Y changes; X and Z
    /// keep their current values.
    /// </summary>
    private void SetVerticallyPosition(GameObject[] objects, bool OnlyFirstOneIsVisible)
    {
        objects[0].SetActive(true);
        objects[1].SetActive(!OnlyFirstOneIsVisible);
        if(OnlyFirstOneIsVisible)
        {
            objects[0].transform.localPosition = new Vector3(objects[0].transform.localPosition.x, centeredTextPositionY, objects[0].transform.localPosition.z);
        }
        else
        {
            objects[0].transform.localPosition = new Vector3(objects[0].transform.localPosition.x, topTextPosityonY, objects[0].transform.localPosition.z);
            objects[1].transform.localPosition = new Vector3(objects[1].transform.localPosition.x, bottomTextPositionY, objects[1].transform.localPosition.z);
        }
    }

    /// <summary>
    /// Checks every requirement of the current map and greys out kick-off if any is unmet. Example:
    /// two requirements with the second unmet gives _allRequirementsReached false, a grey button,
    /// and a stacked two-line layout. An empty list sets _requirementsExist false but leaves
    /// _allRequirementsReached true, so kick-off stays enabled.
    /// </summary>
    private void PrepareRequirements()
    {
        _allRequirementsReached = true;
        _requirementsExist = true;
        List<MapRequirementEntity> requirements = SharedManager.Instance.CurrentMapData.Requirements;
        if (requirements.Count == 0)
        {
            _requirementsExist = false;
        }

        if(_requirementsExist)
        {
            // The loop runs over the whole list while FillRequirement writes into the two-slot
            // arrays. A map with more requirements than slots would index past the arrays.
            for(int i =0; i<requirements.Count; i++)
            {
                //check whether requirement is passed
                bool req_met = GameGlobals.MapRequirementReached(requirements[i]);

                FillRequirement(i, GameGlobals.MapRequirementToString(requirements[i]), req_met);

                if (!req_met)
                    _allRequirementsReached = false;
            }
            SetVerticallyPosition(RequirementsObjects, requirements.Count == 1);
        }

        if (GameGlobals.IsDebugBuild)
        {
            Debug.Log("requirements exist" + _requirementsExist);
        }
        if (_allRequirementsReached)
        {
            // Only this branch sets enabled; the grey branch does not disable the item. An unmet
            // requirement is handled in OnKickOffClick by opening the requirements popup.
            kickOffButton.transform.GetComponent<tk2dSlicedSprite>().color = Color.white;
            kickOffButton.transform.GetComponent<tk2dUIItem>().enabled = true;
            kickOffIconSprite.color = Color.white;
            kickOffLabel1.color = Color.white;
            kickOffLabel2.color = Color.white;
        }
        else
        {
            // 50% grey on RGB with full alpha, applied to the button background, icon and both
            // labels.
            kickOffButton.transform.GetComponent<tk2dSlicedSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
            kickOffIconSprite.color = new Color(0.5f, 0.5f, 0.5f, 1);
            kickOffLabel1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            kickOffLabel2.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }

        if(!_allRequirementsReached)
        {
            if(GameGlobals.IsDebugBuild)
            {
                Debug.LogError("TODO: Requirements not reached popup ");
            }
        }

        RequiremnetsBackgroundSprite.SetSprite(_allRequirementsReached ? "tab_05" : "tab_05");
    }

    /// <summary>
    /// Writes the text and pass/fail icon for one slot, then picks a category icon and scale from
    /// the requirement type, which it reads again from the shared map data at the same index. A
    /// type not handled by the switch leaves the sprite name empty and the scale at zero, so the
    /// icon collapses.
    /// </summary>
    private void FillRequirement(int index, string description, bool reached)
    {        

        RequirementsLabels[index].text = description;
        RequirementsStatusIcon[index].SetSprite(reached ? "MatchResult_succes" : "MatchResult_Fail");

        // Defaults used when no case below matches the requirement type.
        Vector3 scale = Vector3.zero;
        string sprite = string.Empty;

        List<MapRequirementEntity> requirements = SharedManager.Instance.CurrentMapData.Requirements;
        
        switch (requirements[index].RequirementType)
        {
            case EnumRequirements.BeLevelXOrAbove:
            case EnumRequirements.TotalSquadSkillAboveX:
            case EnumRequirements.TotalSquadSkillBelowX:
            case EnumRequirements.TotalPowerSkillXAboveY:
            case EnumRequirements.TotalPowerSkillXBelowY:
            case EnumRequirements.OnlyXStarPlayersAndAbove:
            case EnumRequirements.OnlyXStarPlayersAndBelow:
            case EnumRequirements.XPlayersWithYStarsOrAbove:
            case EnumRequirements.XPlayersWithYStarsOrBelow:
            case EnumRequirements.AtLeast1PlayerWithAPassiveSkill:
                sprite = "training_ground_star_5";
                scale = new Vector3(1.2f, 1.2f, 1.2f);
                break;
            case EnumRequirements.FormationWith2OnXPosition:
                sprite = "Icon_swap";
                scale = new Vector3(0.9f, 0.9f, 0.9f);
                break;
            case EnumRequirements.TotalSquadStaminaAboveX:
            case EnumRequirements.TotalSquadStaminaBelowX:
                sprite = "staminaBottle_wo_outline";
                scale = new Vector3(0.9f, 0.9f, 0.9f);
                break;
            case EnumRequirements.WholeSquadFromCountry:
            case EnumRequirements.AtLeastXPlayersFromCountry:
                // Flag sprites are named "flag_" plus the lowercase country name; for example
                // RequirementParam1 cast to EnumNationality.Spain gives "flag_spain". A
                // nationality not listed leaves the name as "flag_".
                sprite = "flag_";
                switch ((EnumNationality)requirements[index].RequirementParam1)
                {
                    case EnumNationality.Argentina:
                        sprite += "argentina";
                        break;
                    case EnumNationality.Brazil:
                        sprite += "brazil";
                        break;
                    case EnumNationality.Chile:
                        sprite += "chile";
                        break;
                    case EnumNationality.China:
                        sprite += "china";
                        break;
                    case EnumNationality.England:
                        sprite += "england";
                        break;
                    case EnumNationality.France:
                        sprite += "france";
                        break;
                    case EnumNationality.Germany:
                        sprite += "germany";
                        break;
                    case EnumNationality.Ghana:
                        sprite += "ghana";
                        break;
                    case EnumNationality.Italy:
                        sprite += "italy";
                        break;
                    case EnumNationality.Japan:
                        sprite += "japan";
                        break;
                    case EnumNationality.Mexico:
                        sprite += "mexico";
                        break;
                    case EnumNationality.Netherlands:
                        sprite += "netherlands";
                        break;
                    case EnumNationality.Nigeria:
                        sprite += "nigeria";
                        break;                        
                    case EnumNationality.Portugal:
                        sprite += "portugal";
                        break;
                    case EnumNationality.Russia:
                        sprite += "russia";
                        break;
                    case EnumNationality.SouthAfrica:
                        sprite += "southafrica";
                        break;
                    case EnumNationality.SouthKorea:
                        sprite += "southkorea";
                        break;
                    case EnumNationality.Spain:
                        sprite += "spain";
                        break;
                    case EnumNationality.Turkey:
                        sprite += "turkey";
                        break;
                    case EnumNationality.USA:
                        sprite += "usa";
                        break;
                }
                scale = new Vector3(0.9f, 0.9f, 0.9f);
                break;
        }

        RequirementsDotIcon[index].SetSprite(sprite);
        RequirementsDotIcon[index].scale = scale;
    }


    /// <summary>
    /// Runs 0.3 seconds after Show through Invoke, which finds it by its string name, so renaming
    /// the method breaks the call. Each status icon is placed to the right of its label at label x
    /// + 1.5 + estimated text width. For example, a label at x=2 with width 10 puts the icon at
    /// 13.5. It does nothing when the requirements block is hidden.
    /// </summary>
    private void ShiftRequirementsIcons()
    {
        if (!RequirementsParent.activeSelf) return;
        List<MapRequirementEntity> requirements = SharedManager.Instance.CurrentMapData.Requirements;
        try
        {
            for (int i = 0; i < requirements.Count; i++)
            {
                string txt = GameGlobals.MapRequirementToString(requirements[i]);
                float textLength = 1.5f + RequirementsLabels[i].GetEstimatedMeshBoundsForString(txt).size.x;

                RequirementsStatusIcon[i].transform.localPosition = new Vector3(RequirementsLabels[i].transform.localPosition.x + textLength, RequirementsStatusIcon[i].transform.localPosition.y, RequirementsStatusIcon[i].transform.localPosition.z);
            }
       }
        catch(System.Exception ex)
        {
            Debug.LogError("exception"+ex.ToString());
        }
    }

    /// <summary>
    /// An empty objective list gets one default MapObjectiveEntity added, so slot 0 always receives
    /// the text produced from it and the single-line centered layout is used.
    /// </summary>
    private void PrepareObjectives()
    {
        List<MapObjectiveEntity> objectives = SharedManager.Instance.CurrentMapData.Objectives;
        if(objectives.Count == 0)
        {
            objectives.Add(new MapObjectiveEntity());
        }

        for(int i =0; i<objectives.Count; i++)
        {
            FillObjectives(i, GameGlobals.MapObjectiveToString(objectives[i]));
        }
        SetVerticallyPosition(ObjectivesObjects, objectives.Count == 1);
    }

    private void FillObjectives(int index, string description)
    {
        // Objective text is always shown in upper case.
        ObjectivesLabels[index].text = description.ToUpper();
    }

    /// <summary>
    /// Picks one of three layouts. Non-PVP with requirements shows the requirements block, puts
    /// objectives at the origin and kick-off at y=-14. Non-PVP without requirements hides that
    /// block, moves objectives down to -2.5 and kick-off to -11.5. PVP ignores the argument and
    /// shows head-to-head and power-ups with kick-off at -12. The crowns are hidden in both non-PVP
    /// layouts, and in PVP they are set by InitializeHeadToHeadRecord.
    /// </summary>
    private void RepositionMiddleContent(bool wholeContentVisible)
    {
        //objectives and requirements
        if(wholeContentVisible && !SharedManager.Instance.IsCurrentGamePVP)
        {
            RequirementsParent.SetActive(true);
            ObjectivesParent.transform.localPosition = Vector3.zero;
            kickOffButton.transform.localPosition = new Vector3(0, -14, -1);
            HeadToHeadParent.SetActive(false);
            PowerUpsButtonsParent.SetActive(false);

            LeftCrown.gameObject.SetActive(false);
            RightCrown.gameObject.SetActive(false);
        }
        else if(!SharedManager.Instance.IsCurrentGamePVP)
        {
            RequirementsParent.SetActive(false);
            ObjectivesParent.transform.localPosition = new Vector3(0, -2.5f);
            kickOffButton.transform.localPosition = new Vector3(0, -11.5f, -1);
            HeadToHeadParent.SetActive(false);
            PowerUpsButtonsParent.SetActive(false);

            LeftCrown.gameObject.SetActive(false);
            RightCrown.gameObject.SetActive(false);
        }
        else
        {
            RequirementsParent.SetActive(false);
            ObjectivesParent.transform.localPosition = Vector3.zero;
            kickOffButton.transform.localPosition = new Vector3(0, -12, -1);
            // The head-to-head record is filled in before its parent object is activated.
            InitializeHeadToHeadRecord();
            HeadToHeadParent.SetActive(true);
            PowerUpsButtonsParent.SetActive(true);
        }
        
    }

    /// <summary>
    /// The mode flags must be written to SharedManager first, because ShowFBFriends, PrepareButton,
    /// RepositionMiddleContent and SetAvatars all read IsCurrentGamePVP. When isPVP is true,
    /// oppponentLadderEntity must be non-null because its playerName is read.
    /// </summary>
    public void Show(bool isPVP = false, LadderPlayerEntity oppponentLadderEntity = null, bool isTournament = false)
    {
        IsVisible = true;
        PopupsManager.Instance.UpdateCurrentScreen("MatchIntro");
        
		SharedManager.Instance.IsCurrentGamePVP = isPVP;
        SharedManager.Instance.IsCurrentGameTournament = isTournament;
		SharedManager.Instance.CurrentOpponentLadderEntity = oppponentLadderEntity;

        // Both handlers only refresh the friends leaderboard; Hide removes them.
        FacebookUnityManager.Instance.OnSynchronizeFacebookFriendsSuccessEvent += onSynchronizeFacebookFriendsSuccessEvent;
        FacebookUnityManager.Instance.OnLoginSuccessEvent += onLoginSuccessEvent;
        
        ShowFBFriends();

        if (GameGlobals.IsDebugBuild)
        {
            DebugMatchIntroInfo.gameObject.SetActive(true);
            DebugMatchIntroInfo.text = "Debug: Level = " +SharedManager.Instance.CurrentMapData.ID;
        }
        else
        {
            DebugMatchIntroInfo.gameObject.SetActive(false);
        }

        if (!isPVP)
        {
            PrepareRequirements();

            // The localized format string receives the map ID as its argument.
            Title.text = string.Format(Localization.instance.Get("ID_MATCH_INTRO_LEVEL"), SharedManager.Instance.CurrentMapData.ID);

            Setup(SaveLoadManager.Instance.GetString("Save_TeamName", Localization.instance.Get("ID_LABEL_PLAYER")), Localization.instance.Get("ID_LABEL_OPPONENT"));
        }
        else
        {
            // Requirements are also evaluated in PVP, so unmet map requirements block kick-off
            // there too, even though the requirements block stays hidden.
            PrepareRequirements();
            Title.text = string.Format(Localization.instance.Get("ID_PVP_MATCH_INTRO_LEVEL"));

            Setup(SaveLoadManager.Instance.GetString("Save_TeamName", Localization.instance.Get("ID_LABEL_PLAYER")), oppponentLadderEntity.playerName);
        }


        PreparePlayersInfo(leftPlayerText, leftPlayerName);
        PreparePlayersInfo(rightPlayerText, rightPlayerName);


        PrepareButton();
        PrepareTip();
        PrepareObjectives();
        if (GameGlobals.IsDebugBuild)
        {
            Debug.Log("requirements exist_____" + this._requirementsExist);
        }
        // Must come after PrepareRequirements, which sets _requirementsExist.
        RepositionMiddleContent(_requirementsExist);
        popup.Show(() =>
        {
            // The tutorial is notified through the popup's Show callback rather than right away.
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ShowMatchPopup, true);
        });
        this.Invoke("ShiftRequirementsIcons", 0.3f);
        SetAvatars();
    }

    /// <summary>
    /// The left avatar uses the logged-in user's Facebook texture at scale 2, or the placeholder
    /// texture at scale 1. In PVP the right side shows the opponent's Facebook avatar when both the
    /// ladder entry and its fbFriend exist, and the placeholder otherwise. Outside PVP it shows the
    /// portrait of the opponent formation's best player. If there is no opponent formation, the
    /// right side is left as it was.
    /// </summary>
    public void SetAvatars()
    {
        if (FacebookUnityManager.Instance.IsLoggedIn)
        {
            LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = FacebookUnityManager.Instance.User.AvatarTexture;
            // ForceBuild rebuilds the sprite so the newly assigned texture is displayed.
            LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
            LeftPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(2, 2, 1);
        }
        else
        {
            LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = UnconnectedAvatarTexture;
            LeftPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
            LeftPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);
        }      

        if (SharedManager.Instance.IsCurrentGamePVP)
        {
            if (FacebookUnityManager.Instance.IsLoggedIn && SharedManager.Instance.CurrentOpponentLadderEntity != null 
                && SharedManager.Instance.CurrentOpponentLadderEntity.fbFriend != null)
            {
                RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = SharedManager.Instance.CurrentOpponentLadderEntity.fbFriend.AvatarTexture;
                RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
                RightPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(2, 2, 1);
            }
            else
            {
                RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().texture = UnconnectedAvatarTexture;
                RightPlayerFacebookAvatar.GetComponent<tk2dSpriteFromTexture>().ForceBuild();
                RightPlayerFacebookAvatar.GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);
            }

            RightPlayerAvatar.gameObject.SetActive(false);
            RightPlayerFacebookAvatar.gameObject.SetActive(true);
        }
        else if(SharedManager.Instance.CurrentOpponentsFormation != null)
        {
            PlayerEntity bestPlayer = SharedManager.Instance.CurrentOpponentsFormation.GetBestPlayer();
            RightPlayerAvatar.InitializePortrait(bestPlayer);
            RightPlayerAvatar.gameObject.SetActive(true);

            RightPlayerFacebookAvatar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes every subscription made by Show and PrepareButton, then restores the "Map" screen
    /// name. Collection data is unloaded only in the popup's Hide callback, after the close
    /// completes.
    /// </summary>
    private void Hide()
    {
        IsVisible = false;
        FacebookUnityManager.Instance.OnSynchronizeFacebookFriendsSuccessEvent -= onSynchronizeFacebookFriendsSuccessEvent;
        FacebookUnityManager.Instance.OnLoginSuccessEvent -= onLoginSuccessEvent;

        PopupsManager.Instance.UpdateCurrentScreen("Map");

        kickOffButton.OnClick -= OnKickOffClick;
        exitButton_TEMP.OnClick -= OnExitClick_TEMP;

        popup.Hide(() =>
        {
            UnloadAllCollectionData();
        });
    }

    private void OnExitClick_TEMP()
    {
        Hide();
    }

    /// <summary>
    /// If requirements are unmet, this records a requirements roadblock for the map and opens the
    /// requirements popup without spending energy. Otherwise it opens the energy confirmation for
    /// the current mode, passing a callback that plays the kick-off jingle, loads the match and
    /// hides the intro. Only the non-PVP callback removes the map's roadblock.
    /// </summary>
    private void OnKickOffClick()
    {
        //Check if requirements are reached
        // if not show popup 


        if (!_allRequirementsReached)
        {
            ParametersManager.Instance.CreateRoadblock(SharedManager.Instance.CurrentMapData.ID, RoadblockType.Requirements);
            PopupsManager.Instance.ShowMatchRequirementsPopup();
        }
        else
        {
            if (!SharedManager.Instance.IsCurrentGamePVP)
            {
                EnergyManager.Instance.EnergyUseConfirmationPopup(Constants.MatchEnergyPrice, () =>
                {
                    AudioManager.Instance.SetJingle(SoundEffects.KickOffMusic);
                    ParametersManager.Instance.RemoveRoadblock(SharedManager.Instance.CurrentMapData.ID);
                    LoadMatch();
                    Hide();
                });
            }
            else
            {
                //only for pvp games
								PvpEnergyManager.Instance.PVPEnergyUseConfirmationPopup(Constants.MatchEnergyPrice, () =>
                {
                    AudioManager.Instance.SetJingle(SoundEffects.KickOffMusic);
                    LoadMatch();
                    Hide();
                });
            }
        }
    }

    /// <summary>
    /// Fills in both best-player portraits, their stars and the win/loss/draw texts. Star row X is
    /// -8 - (6 - MaxEvolutionLevel) * 0.75 on the left and 15 - (6 - MaxEvolutionLevel) * 0.75 on
    /// the right, so level 4 gives -9.5 and 13.5 and level 6 gives -8 and 15.
    /// </summary>
    private void InitializeHeadToHeadRecord()
    {
        if (FormationManager.Instance.GetSelectedFormation != null)
        {
            PlayerEntity bestPlayer = FormationManager.Instance.GetSelectedFormation.GetBestPlayer();
            LeftHeadToHeadPortrait.InitializePortrait(bestPlayer);
            GameGlobals.SetStars(LeftStarsIcons, bestPlayer);
            Vector3 pos = LeftStarsIconsParent.transform.localPosition;
            pos.x = -8 - (6 - bestPlayer.MaxEvolutionLevel) * 0.75f;
            LeftStarsIconsParent.transform.localPosition = pos;
        }
        if (SharedManager.Instance.CurrentOpponentsFormation != null)
        {
            PlayerEntity bestPlayer = SharedManager.Instance.CurrentOpponentsFormation.GetBestPlayer();
            RightHeadToHeadPortrait.InitializePortrait(bestPlayer);
            GameGlobals.SetStars(RightStarsIcons, bestPlayer);

            Vector3 pos = RightStarsIconsParent.transform.localPosition;
            pos.x = 15 - (6 - bestPlayer.MaxEvolutionLevel) * 0.75f;
            RightStarsIconsParent.transform.localPosition = pos;
        }

        bool leftWon = true;
        bool draws = false;

        if (NetworkManagerUnity.Instance.MyProfile != null && SharedManager.Instance.CurrentOpponentLadderEntity != null)
        {
            // Records are keyed by the opponent's belviniaProfileID. An opponent with no stored
            // record gets a freshly constructed HeadToHeadEntity instead.
            string oppId = SharedManager.Instance.CurrentOpponentLadderEntity.belviniaProfileID;

            HeadToHeadEntity headToHeadRecord = new HeadToHeadEntity();
            if (ParametersManager.Instance.HeadToHeadRecords.ContainsKey(oppId))
                headToHeadRecord = ParametersManager.Instance.HeadToHeadRecords[oppId];

            HeadToHeadWins.text = headToHeadRecord.Wins.ToString();
            HeadToHeadLosses.text = headToHeadRecord.Losses.ToString();
            HeadToHeadDraws.text = headToHeadRecord.Draws.ToString();
            // Crown rule: more wins than losses shows the left crown, more losses shows the right
            // crown, and equal counts show neither. Draws are not compared, so a record of 2 wins,
            // 2 losses and 5 draws shows no crown.
            if (headToHeadRecord.Losses >= headToHeadRecord.Wins)
            {
                leftWon = false;
            }
            if(headToHeadRecord.Losses == headToHeadRecord.Wins)
            {
                draws = true;
            }

            HeadToHeadMyRating.text = FormationManager.Instance.GetCurrentTeamSkillRating().ToString();
            HeadToHeadOpponentRating.text = SharedManager.Instance.CurrentOpponentLadderEntity.teamSkill.ToString();
        }

        // Without a profile or an opponent entry, leftWon stays true, so the left crown shows and
        // the record texts keep their earlier values.
        if (leftWon)
        {
            LeftCrown.gameObject.SetActive(true);
            RightCrown.gameObject.SetActive(false);
        }
        else
        {
            LeftCrown.gameObject.SetActive(false);
            RightCrown.gameObject.SetActive(true);
        }

        if(draws)
        {
            LeftCrown.gameObject.SetActive(false);
            RightCrown.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tutorial is notified before the scene change is requested.
    /// </summary>
    private void LoadMatch()
    {
        TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.StartMatch, true);

        SceneChangeManager.LoadLevel("GameplayScene");
    }

    /// <summary>
    /// A login can change which friends the leaderboard can list, so it is rebuilt.
    /// </summary>
    private void onLoginSuccessEvent()
    {
        ShowFBFriends();
    }

    private void onSynchronizeFacebookFriendsSuccessEvent()
    {
        ShowFBFriends();
    }


    /// <summary>
    /// The tutorial's hide flag takes priority, and PVP matches hide the leaderboard as well. Only
    /// a non-PVP match with the flag off activates the leaderboard and calls Init, which happens
    /// again on every login or friends-sync event while the intro is shown.
    /// </summary>
    public void ShowFBFriends()
    {
        if (TutorialManager.Instance.HideMatchIntroLowerContent)
        {
            FriendsLeaderBoard.gameObject.SetActive(false);
        }
        else
        {
            if (SharedManager.Instance.IsCurrentGamePVP)
            {
                FriendsLeaderBoard.gameObject.SetActive(false);
            }
            else
            {
                FriendsLeaderBoard.gameObject.SetActive(true);

                FriendsLeaderBoard.Init();
            }
        }
    }

    /// <summary>
    /// Covers all four portraits this class fills, including the head-to-head pair.
    /// </summary>
    public void UnloadAllCollectionData()
    {
        this.UnloadCollectionDataFromPortrait(this.LeftPlayerAvatar);
        this.UnloadCollectionDataFromPortrait(this.RightPlayerAvatar);
        this.UnloadCollectionDataFromPortrait(this.LeftHeadToHeadPortrait);
        this.UnloadCollectionDataFromPortrait(this.RightHeadToHeadPortrait);
    }

    /// <summary>
    /// A skeleton is unloaded only if it has an Entity assigned, so a portrait that never showed a
    /// player is skipped.
    /// </summary>
    public void UnloadCollectionDataFromPortrait(MatchResultPlayerPortrait portrait)
    {
        if (portrait.SkeletonMale.Entity != null)
        {
            portrait.SkeletonMale.UnloadClothesCollectionData();            
        }
        if (portrait.SkeletonFemale.Entity != null)
        {
            portrait.SkeletonFemale.UnloadClothesCollectionData();
        }
    }
}
