/*
 * Drives a weekly knockout cup popup. Show reads the persisted stage and the tournament window
 * from ParametersManager and picks the coach panel or the playable panel. It then either draws a
 * fresh 32-entry bracket from the global ladder or reloads the saved one. A draw runs
 * SelectParticipants, then WaitForOpponentData, then InitOpponents, which moves the player's pair
 * to the top, stores the profile IDs through a relations manager and sets the stage to 32. A
 * reload runs LoadOpponents, then InitOpponentsVisuals. The requirements region checks the current
 * map's requirements and gates a kick-off against slot 1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belvinia.Entities;
using Belvinia.Managers;

public class WeeklyCupPopupController : MonoBehaviour {
    /// <summary>
    /// Persisted as "CurrentTournamentStage". It holds the remaining bracket size (32, 16, 8, 4, 2
    /// or 1), or 0 before a draw, and CurrentStageToStageNumber turns it into a timeline index.
    /// </summary>
    private int currentStage;
    private int currentTournamentIndex;
    /// <summary>
    /// Mirrors the persisted "IsStillInTournament" flag. When false, ShowProgress paints the
    /// current and later markers red.
    /// </summary>
    private bool isStillIn;
    public WeeklyCupListController ListController;
    public LaddersPopupController LaddersController;
    public List<tk2dBaseSprite> ProgressMarkers;
    public List<GameObject> Pairs;
    public tk2dUIScrollableArea ScrollableArea;
    /// <summary>
    /// Counts ladder entries received during a draw; SelectParticipants resets it and
    /// WaitForOpponentData checks it.
    /// </summary>
    int opponentDataDownloaded;
    /// <summary>
    /// Position of the local player in Opponents, set while entries are added and read by
    /// SwitchPlayerPairToTop.
    /// </summary>
    private int myTournamentID;
    /// <summary>
    /// Position of the player's partner: the neighbouring slot, chosen by parity (even pairs with
    /// the next slot, odd with the previous).
    /// </summary>
    private int myOpponentTournamentID;
    /// <summary>
    /// Half the number of bracket slots. SwitchPlayerPairToTop does nothing while this is 0.
    /// </summary>
    private int pairsAmount = 16;
    public GameObject LockedObject;
    public GameObject PlayableObject;
    public tk2dTextMesh PlayableTimer;
    public GameObject CoachObject;
    public tk2dTextMesh CoachText;
    public tk2dTextMesh CoachTimer;
    private DateTime nextTournament;
    public GameObject LoadingObject;
    /// <summary>
    /// Set while a ladder request runs. While it is set, Show starts neither a draw nor a reload,
    /// and OnKickOffClick will not start a match.
    /// </summary>
    private bool downloadInProgress;
    private bool saveInProgress;
    /// <summary>
    /// Countdown target written by ShowCoach and read every frame by Update.
    /// </summary>
    private DateTime nextEventDate;
    private List<LadderPlayerEntity> Opponents = new List<LadderPlayerEntity>();
	
    [SerializeField]
    private tk2dUIItem kickOffButton;
    [SerializeField]
    private tk2dSprite kickOffIconSprite;
    [SerializeField]
    private tk2dTextMesh kickOffLabel1;
    [SerializeField]
    private tk2dTextMesh kickOffLabel2;

    /// <summary>
    /// Synchronises the drawn participants' profile IDs as a server relation. LoadOpponents later
    /// uses its CurrentRelationID to fetch their scores.
    /// </summary>
    public IRelationsManager<Friend> TournamentParticipantsRelationManager {
        get; set;
    }
	
    void Start () {
        // SaveOpponents calls this manager, so it relies on Start having run first.
        TournamentParticipantsRelationManager = new RelationsManager<Friend>();
    }

    void Update () {
        // Z resets to the draw stage, X halves the stage (32 becomes 16, stage number 1) and C
        // marks the player out. Each key persists the flag first because Show reads the saved
        // values back.
        if (Input.GetKeyDown (KeyCode.Z)) {
            isStillIn = true;
            SaveLoadManager.Instance.SetBool ("IsStillInTournament", isStillIn);
            SetCurrentStage (0);
            Show ();
        }

        if (Input.GetKeyDown (KeyCode.X)) {
            isStillIn = true;
            SaveLoadManager.Instance.SetBool ("IsStillInTournament", isStillIn);
            SetCurrentStage (currentStage / 2);
            Show ();
        }

        if (Input.GetKeyDown (KeyCode.C)) {
            isStillIn = false;
            SaveLoadManager.Instance.SetBool ("IsStillInTournament", isStillIn);
            Show ();
        }
        // Formats days:hours:minutes with two digits each; a span of 1 day 3 h 5 min becomes
        // "01:03:05". Both labels are refreshed every frame.
        TimeSpan span = nextEventDate - DateTime.Now;
        string time = "00:00:00";
        time = span.Days .ToString ("00") + ":" + span.Hours .ToString ("00") + ":" + span.Minutes .ToString ("00");
        CoachTimer.text = time;
        PlayableTimer.text = string.Format (Localization.instance.Get("ID_TOURNAMENT_LEFT_TO_PLAY"), time);
    }
    /// <summary>
    /// Shows the coach panel or the playable panel. With a timer the coach text sits at y 1;
    /// without one it drops to y 0 to take the timer's place. The date becomes the Update countdown
    /// target.
    /// </summary>
    private void ShowCoach(bool show, DateTime date, string text = "", bool showTimer = true, bool showLocked = false) {
        CoachObject.SetActive (show);
        PlayableObject.SetActive (!show);
        CoachText.gameObject.SetActive (show);
        CoachText.text = text;
        CoachTimer.gameObject.SetActive (showTimer);
        LockedObject.SetActive (showLocked);

        Vector3 tempCoachPosition = CoachText.gameObject.transform.localPosition;
        if (showTimer) {
            tempCoachPosition.y = 1;
        } else {
            tempCoachPosition.y = 0;
        }
        CoachText.gameObject.transform.localPosition = tempCoachPosition;
        nextEventDate = date;
    }

    public void Show() {
        currentStage = SaveLoadManager.Instance.GetInt ("CurrentTournamentStage", 0);
        currentTournamentIndex = ParametersManager.Instance.CurrentTournamentIndex;
        int stageNumber = CurrentStageToStageNumber (currentStage);
        // Inside the current tournament window.
        if (ParametersManager.Instance.CurrentTournamentStart < DateTime.Now && ParametersManager.Instance.CurrentTournamentFinish > DateTime.Now) {
            // First visit since this tournament started. Resets to stage 0 and still-in, and
            // records the visit time so later calls take the else branch.
            if (ParametersManager.Instance.LastTimePlayedInTournament < ParametersManager.Instance.CurrentTournamentStart) {
                SaveLoadManager.Instance.SetBool ("IsStillInTournament", true);
                isStillIn = true;
                SaveLoadManager.Instance.SetInt ("CurrentTournamentStage", 0);
                currentStage = 0;
                stageNumber = CurrentStageToStageNumber (currentStage);
                ShowCoach (false, ParametersManager.Instance.CurrentTournamentFinish);
                ParametersManager.Instance.LastTimePlayedInTournament = DateTime.Now;
                // The level index is stage number plus tournament index. Stage 8 (number 2) of
                // tournament 3 loads tournament level 5.
                SharedManager.Instance.CurrentMapData = MapsData.GetTournamentLevel (stageNumber + currentTournamentIndex);
                PrepareRequirements ();
            } else {
                isStillIn = SaveLoadManager.Instance.GetBool ("IsStillInTournament", true);
                if (isStillIn) {
                    // At stage 1 the player gets the coach panel counting down to the finish, not
                    // a playable match.
                    if (currentStage == 1) {
                        ShowCoach (true, ParametersManager.Instance.CurrentTournamentFinish, Localization.instance.Get ("ID_TOURNAMENT_NEXT_IN"));
                    } else {
                        ShowCoach (false, ParametersManager.Instance.CurrentTournamentFinish);
                        SharedManager.Instance.CurrentMapData = MapsData.GetTournamentLevel (stageNumber + currentTournamentIndex);
                        PrepareRequirements ();
                    }
                } else {
                    ShowCoach (true, ParametersManager.Instance.CurrentTournamentFinish, Localization.instance.Get ("ID_TOURNAMENT_NEXT_IN"));
                }
            }
        } else if (ParametersManager.Instance.CurrentTournamentStart > DateTime.Now) {
            ShowCoach (true, ParametersManager.Instance.CurrentTournamentStart, Localization.instance.Get ("ID_TOURNAMENT_NEXT_IN"));
        } else if (ParametersManager.Instance.CurrentTournamentFinish < DateTime.Now) {
            // Past the finish, the coach shows without a timer and with the locked object. The
            // date is Now, so the countdown reads zero.
            ShowCoach (true, DateTime.Now, Localization.instance.Get ("ID_TOURNAMENT_ABOUT_TO_START"), false, true);
        }
        HideAllPairs ();
        // A draw runs only at stage 0, for a player still in, after the start and with no request
        // running. Otherwise the saved bracket is reloaded with half the stage as pairsAmount.
        if (currentStage == 0 && isStillIn && !downloadInProgress && ParametersManager.Instance.CurrentTournamentStart <= DateTime.Now) {
            nextTournament = ParametersManager.Instance.NextTournamentInDate;
            SelectParticipants (InitOpponents);
        } else if (!downloadInProgress) {
            pairsAmount = currentStage / 2;
            LoadOpponents (InitOpponentsVisuals);
        }
        // Uses the stage number worked out before any draw. A fresh draw is at stage 0, which is
        // number 0 either way.
        ShowProgress (isStillIn, stageNumber);
    }

    /// <summary>
    /// With stageNumber 2 and the player still in, markers 0–1 turn dark green, marker 2 light
    /// green and the rest plain. If the player is out, markers 2 and later turn red.
    /// </summary>
    private void ShowProgress (bool stillIn, int stageNumber) {
        if (stillIn) {
            for (int i = 0; i < stageNumber; i++) {
                ProgressMarkers [i].SetSprite ("pvp_arena_timeline_circle_dark_green");
            }
            if (stageNumber < ProgressMarkers.Count) {
                ProgressMarkers [stageNumber].SetSprite ("pvp_arena_timeline_circle_light_green");
            }
            for (int i = stageNumber + 1; i < ProgressMarkers.Count; i++) {
                ProgressMarkers [i].SetSprite ("pvp_arena_timeline_circle");
            }
        } else {
            for (int i = 0; i < stageNumber; i++) {
                ProgressMarkers [i].SetSprite ("pvp_arena_timeline_circle_dark_green");
            }
            for (int i = stageNumber; i < ProgressMarkers.Count; i++) {
                ProgressMarkers [i].SetSprite ("pvp_arena_timeline_circle_red");
            }
        }
    }

    /// <summary>
    /// Turns the bracket size into a timeline index: 32 gives 0, 16 gives 1, and so on down to 1,
    /// which gives 5. Stage 0 and any unknown value also give 0.
    /// </summary>
    private int CurrentStageToStageNumber (int currentStage) {
        switch (currentStage) {
            case 0:
            case 32:
                return 0;
            case 16:
                return 1;
            case 8:
                return 2;
            case 4:
                return 3;
            case 2:
                return 4;
            case 1:
                return 5;
            default:
                return 0;
        }
    }

    private void HideAllPairs () {
        ListController.ClearList ();
    }

    /// <summary>
    /// Fills the list and hides the loading indicator once the opponents are ready.
    /// </summary>
    private void ShowPairs () {
        ListController.FillList (Opponents);
        LoadingObject.SetActive (false);
    }

    /// <summary>
    /// Fires the callback only on exactly the 32nd call. If the ladder returns fewer than 32
    /// scores, the callback never runs.
    /// </summary>
    public void WaitForOpponentData (Action callback) {
        // SelectParticipants resets this counter, so each draw counts from zero.
        opponentDataDownloaded += 1;
        if (opponentDataDownloaded == 32 && callback != null) {
            callback ();
        }
    }

    public void SelectParticipants (Action callback) {
        // Resets the draw state; the callbacks below append into this fresh list.
        pairsAmount = 16;
        opponentDataDownloaded = 0;
        downloadInProgress = true;
        Opponents = new List<LadderPlayerEntity> ();
        
        NetworkManagerUnity.Instance.GetGlobalLadderMySingleScore((Belvinia.Entities.Score myScore) => {
            // Requests 32 entries starting pairsAmount places above the player's rank. Rank 100
            // gives offset 84; rank 5 clamps to offset 0.
            uint count = (uint) (pairsAmount * 2);
            uint offset = (uint)Math.Max(0, myScore.rank.Value - pairsAmount);
            ParametersManager.Instance.CurrentWRank = myScore.rank.Value;
            NetworkManagerUnity.Instance.UpdatePerceivedRank(myScore.rank.Value);
            
            NetworkManagerUnity.Instance.GetGlobalLadder(
                (Belvinia.Entities.Score<BelviniaGameProfile>[] scores) => {
                    for(int i = 0; i < scores.Length; i++) {
                        Belvinia.Entities.Score<BelviniaGameProfile> score = scores[i];
                        // Entries keep ladder order, so index i in scores equals the index in
                        // Opponents.
                        bool isMyProfile = NetworkManagerUnity.Instance.IsMyProfile(score.profile_id);
                        LadderPlayerEntity opp = LaddersController.CreateLadderPlayerEntityFromBelviniaEntitiesScore(score);
                        if (isMyProfile) {
                            myTournamentID = i;
                            // The player is paired with the neighbour of the same pair: slot 17
                            // pairs with 16, slot 4 with 5.
                            if (myTournamentID % 2 == 0) {
                                myOpponentTournamentID = i + 1;
                            } else {
                                myOpponentTournamentID = i - 1;
                            }
                        }
                        
                        Opponents.Add(opp);
                        WaitForOpponentData(callback);
                    }
                    // With a short page the counter never reaches 32. Clearing the flag lets a
                    // later Show try again.
                    if (scores.Length < count) {
                        downloadInProgress = false;
                    }
                }, (error) => {
                    downloadInProgress = false;
                    LaddersController.ShowErrorPopup(error);
                }, count, offset, null);
            
        }, (error) => {
            downloadInProgress = false;
            LaddersController.ShowErrorPopup(error);
        });
    }

    /// <summary>
    /// The flag stops a second synchronisation from starting while one is pending.
    /// </summary>
    private void SaveOpponents() {
        if (saveInProgress) {
            return;
        }
        saveInProgress = true;
        ICollection<string> opponentProfileIDs = new LinkedList <string>();
        foreach(LadderPlayerEntity opponent in Opponents) {
            opponentProfileIDs.Add(opponent.belviniaProfileID);
        }
        TournamentParticipantsRelationManager.Synchronize(opponentProfileIDs, () => {
            // Writes one key per slot 0–31 in the order after the swap, so LoadOpponents can
            // rebuild the bracket by slot.
            for(int i = 0; i < 32; i++) {
                SaveLoadManager.Instance.SetString("TournamentOpponentProfiles_" + i, Opponents[i].belviniaProfileID);
            }
            SaveLoadManager.Instance.SetString("TournamentOpponentRelationID", TournamentParticipantsRelationManager.CurrentRelationID);
            saveInProgress = false;
        }, (error) => {
            Debug.LogError("Failed to save tournament participants");
            // On failure the stage goes back to 0, so the next Show draws a new bracket.
            SetCurrentStage(0);
            saveInProgress = false;
        });
    }

    private int lastLoadedOpponentNumber;
    /// <summary>
    /// Rebuilds Opponents from the saved slot keys and the relation's scores, then runs the
    /// callback whether the request succeeds or fails.
    /// </summary>
    private void LoadOpponents(Action callback) {
        downloadInProgress = true;
        Opponents = new List<LadderPlayerEntity>();
        lastLoadedOpponentNumber = 0;
        string relationsIDString = SaveLoadManager.Instance.GetString("TournamentOpponentRelationID", string.Empty);
        NetworkManagerUnity.Instance.GetGlobalLadderRelationsScores(
        relationsIDString,
        (Belvinia.Entities.Score<BelviniaGameProfile>[] scores) => {
            // Reads only the first currentStage slots; at stage 8 that is slots 0–7.
            for(int i = 0; i < currentStage; i++) {
                string profId = SaveLoadManager.Instance.GetString("TournamentOpponentProfiles_" + i, string.Empty);
                Belvinia.Entities.Score<BelviniaGameProfile> score = null;
                // If several scores match, the last one wins. A slot with no match is skipped, so
                // later entries move down a position.
                for(int j = 0; j < scores.Length; j++) {
                    if(scores[j].profile_id == profId) {
                        score = scores[j];
                    }
                }
                if (score == null) {
                    continue;
                }
                Opponents.Add(LaddersController.CreateLadderPlayerEntityFromBelviniaEntitiesScore(score));

                if (NetworkManagerUnity.Instance.IsMyProfile(score.profile_id)) {
                    // The player's index is their position in Opponents, but the partner's side is
                    // chosen by the parity of the saved slot i.
                    myTournamentID = Opponents.Count - 1;
                    if(i % 2 == 0) {
                        myOpponentTournamentID = myTournamentID + 1;
                    } else {
                        myOpponentTournamentID = myTournamentID - 1;
                    }
                }
                // Counts the slots handled, never going past currentStage - 1.
                if(lastLoadedOpponentNumber < (currentStage - 1)) {
                    lastLoadedOpponentNumber++;
                }
            }

            downloadInProgress = false;
            callback();
        },
        (System.Exception error) => {
            Debug.LogError("Failed to load participants");
            downloadInProgress = false;
            // Setting pairsAmount to 0 makes SwitchPlayerPairToTop return early. The callback
            // still runs, so the list refreshes with whatever was loaded.
            pairsAmount = 0;
            callback();
        },
        (uint)100, 
        0,
        null);
    }

    /// <summary>
    /// The swap comes before SaveOpponents so that saved slots 0 and 1 hold the player and the
    /// partner. SetCurrentStage(32) persists the draw, so the next Show reloads instead of drawing
    /// again. SaveOpponents finishes later, and its error path resets the stage to 0.
    /// </summary>
    private void InitOpponents () {
        SwitchPlayerPairToTop ();
        ListController.FillList (Opponents);

        SaveOpponents();

        downloadInProgress = false;

        SetCurrentStage(32);
        ShowPairs();
    }

    /// <summary>
    /// Redisplays a reloaded bracket with the player's pair moved to the top.
    /// </summary>
    private void InitOpponentsVisuals () {
        SwitchPlayerPairToTop ();
        downloadInProgress = false;
        ListController.FillList (Opponents);
        ShowPairs ();
    }

    /// <summary>
    /// Ensures that player is in first pair.
    /// </summary>
    private void SwitchPlayerPairToTop () {
        if (pairsAmount == 0) {
            return;
        }

        // Swaps the local player into slot 0 and the opponent into slot 1. An opponent in slot 0
        // has just moved to the player's old slot.
        LadderPlayerEntity temp = Opponents[myTournamentID];
        Opponents[myTournamentID] = Opponents[0];
        Opponents[0] = temp;
        if (myOpponentTournamentID == 0) myOpponentTournamentID = myTournamentID;

        // Player at 5 with partner 4: the first swap puts the player at 0 and the old slot-0 entry
        // at 5, then this moves the partner from 4 to 1. Player at 1 with partner 0: the partner
        // is already at 1, so this swap changes nothing.
        temp = Opponents[myOpponentTournamentID];
        Opponents[myOpponentTournamentID] = Opponents[1];
        Opponents[1] = temp;
    }

    /// <summary>
    /// Keeps pairsAmount at half the stage (32 gives 16) and persists the stage for Show.
    /// </summary>
    private void SetCurrentStage(int stage) {
        currentStage = stage;
        pairsAmount = stage / 2;
        SaveLoadManager.Instance.SetInt ("CurrentTournamentStage", currentStage);
    }

    #region Requirements

    /// <summary>
    /// Two UI rows, indexed by the requirement's position in the map's list.
    /// </summary>
    public GameObject[] RequirementsObjects = new GameObject[2];
    public tk2dTextMesh[] RequirementsLabels = new tk2dTextMesh[2];
    public tk2dBaseSprite[] RequirementsStatusIcon = new tk2dBaseSprite[2];
    public tk2dBaseSprite[] RequirementsDotIcon = new tk2dBaseSprite[2];

    private string lastLoadedOpponentProfileID = string.Empty;
    private bool _requirementsExist = true;
    private bool _allRequirementsReached = true;
    /// <summary>
    /// Label y positions: centred for one requirement, top and bottom for two.
    /// </summary>
    private float centeredTextPositionY = 4.5f;
    private float topTextPosityonY = 5.45f;
    private float bottomTextPositionY = 3.75f;
    
    /// <summary>
    /// Checks each requirement of the current tournament map, fills its row and tints the kick-off
    /// button.
    /// </summary>
    private void PrepareRequirements () {
        _allRequirementsReached = true;
        _requirementsExist = true;

        // check if user achieved all requirements
        List<MapRequirementEntity> reqList = SharedManager.Instance.CurrentMapData.Requirements;
        // With no requirements, no rows are filled and all-reached stays true, so the button is
        // enabled.
        if (reqList.Count == 0) {
            _requirementsExist = false;
        }
        if (_requirementsExist) {
            for (int i = 0; i < reqList.Count; i++) {
                bool isRequirementReached = GameGlobals.MapRequirementReached (reqList [i]);
                FillRequirement (i, GameGlobals.MapRequirementToString (reqList [i]), isRequirementReached);
                if (!isRequirementReached) {
                    _allRequirementsReached = false;
                }
            }

            SetVerticallyPosition (RequirementsObjects, reqList.Count == 1);
            // Invoked by name after 0.3 s, so the string must match the method name.
            Invoke ("ShiftRequirementsIcons", 0.3f);
        }

        if (_allRequirementsReached) {
            kickOffButton.GetComponent<tk2dSlicedSprite>().color = Color.white;
            kickOffButton.GetComponent<tk2dUIItem>().enabled = true;
            kickOffIconSprite.color = Color.white;
            kickOffLabel1.color = Color.white;
            kickOffLabel2.color = Color.white;
        } else {
            // The greyed branch sets colours only and leaves the tk2dUIItem's enabled state
            // unchanged.
            kickOffButton.GetComponent<tk2dSlicedSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
            kickOffIconSprite.color = new Color(0.5f, 0.5f, 0.5f, 1);
            kickOffLabel1.color = new Color(0.5f, 0.5f, 0.5f, 1);
            kickOffLabel2.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
    }

    /// <summary>
    /// Sets a row's text and its success or fail icon, then chooses the dot icon sprite and scale
    /// from the requirement type.
    /// </summary>
    private void FillRequirement (int index, string description, bool reached) {
        RequirementsLabels [index].text = description;
        RequirementsStatusIcon [index].SetSprite (reached ? "MatchResult_succes" : "MatchResult_Fail");

        Vector3 dotScale = Vector3.zero;
        string dotSpriteName = string.Empty;
        List<MapRequirementEntity> reqList = SharedManager.Instance.CurrentMapData.Requirements;
        switch (reqList [index].RequirementType) {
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
                dotSpriteName = "training_ground_star_5";
                dotScale = new Vector3 (1.2f, 1.2f, 1.2f);
                break;
            case EnumRequirements.FormationWith2OnXPosition:
                dotSpriteName = "Icon_swap";
                dotScale = new Vector3 (0.9f, 0.9f, 0.9f);
                break;
            case EnumRequirements.TotalSquadStaminaAboveX:
            case EnumRequirements.TotalSquadStaminaBelowX:
                dotSpriteName = "staminaBottle_wo_outline";
                dotScale = new Vector3 (0.9f, 0.9f, 0.9f);
                break;
            case EnumRequirements.WholeSquadFromCountry:
            case EnumRequirements.AtLeastXPlayersFromCountry:
                // The flag sprite name is "flag_" plus the country taken from RequirementParam1.
                // An unlisted country leaves just "flag_".
                dotSpriteName = "flag_";
                switch ((EnumNationality)reqList [index].RequirementParam1) {
                    case EnumNationality.Argentina:
                        dotSpriteName += "argentina";
                        break;
                    case EnumNationality.Brazil:
                        dotSpriteName += "brazil";
                        break;
                    case EnumNationality.Chile:
                        dotSpriteName += "chile";
                        break;
                    case EnumNationality.China:
                        dotSpriteName += "china";
                        break;
                    case EnumNationality.England:
                        dotSpriteName += "england";
                        break;
                    case EnumNationality.France:
                        dotSpriteName += "france";
                        break;
                    case EnumNationality.Germany:
                        dotSpriteName += "germany";
                        break;
                    case EnumNationality.Ghana:
                        dotSpriteName += "ghana";
                        break;
                    case EnumNationality.Italy:
                        dotSpriteName += "italy";
                        break;
                    case EnumNationality.Japan:
                        dotSpriteName += "japan";
                        break;
                    case EnumNationality.Mexico:
                        dotSpriteName += "mexico";
                        break;
                    case EnumNationality.Netherlands:
                        dotSpriteName += "netherlands";
                        break;
                    case EnumNationality.Nigeria:
                        dotSpriteName += "nigeria";
                        break;
                    case EnumNationality.Portugal:
                        dotSpriteName += "portugal";
                        break;
                    case EnumNationality.Russia:
                        dotSpriteName += "russia";
                        break;
                    case EnumNationality.SouthAfrica:
                        dotSpriteName += "southafrica";
                        break;
                    case EnumNationality.SouthKorea:
                        dotSpriteName += "southkorea";
                        break;
                    case EnumNationality.Spain:
                        dotSpriteName += "spain";
                        break;
                    case EnumNationality.Turkey:
                        dotSpriteName += "turkey";
                        break;
                    case EnumNationality.USA:
                        dotSpriteName += "usa";
                        break;
                    default:
                        break;
                }
                dotScale = new Vector3 (0.9f, 0.9f, 0.9f);
                break;
        }
        // Types not listed above keep an empty sprite name and zero scale.
        RequirementsDotIcon [index].SetSprite (dotSpriteName);
        RequirementsDotIcon [index].scale = dotScale;
    }

    /// <summary>
    /// Places each status icon 1.5 units past the estimated text width. A label at x 2 with text 10
    /// wide puts the icon at x 13.5.
    /// </summary>
    private void ShiftRequirementsIcons () {
        List<MapRequirementEntity> reqList = SharedManager.Instance.CurrentMapData.Requirements;
        for (int i = 0; i < reqList.Count; ++i) {
            string requirementDescription = GameGlobals.MapRequirementToString (reqList [i]);
            float bounds = RequirementsLabels [i].GetEstimatedMeshBoundsForString(requirementDescription).size.x + 1.5f;
            RequirementsStatusIcon [i].transform.localPosition = new Vector3 (
                                                                     RequirementsLabels [i].transform.localPosition.x + bounds,
                                                                     RequirementsStatusIcon [i].transform.localPosition.y,
                                                                     RequirementsStatusIcon [i].transform.localPosition.z);
        }
    }

    /// <summary>
    /// One visible row is centred at y 4.5. Two rows sit at 5.45 and 3.75, with the second row
    /// shown only then.
    /// </summary>
    private void SetVerticallyPosition (GameObject[] objects, bool OnlyFirstOneIsVisible) {
        objects [0].SetActive (true);
        objects [1].SetActive (!OnlyFirstOneIsVisible);

        if (OnlyFirstOneIsVisible) {
            objects [0].transform.localPosition = new Vector3 (objects [0].transform.localPosition.x, centeredTextPositionY, objects [0].transform.localPosition.z);
        } else {
            objects [0].transform.localPosition = new Vector3 (objects [0].transform.localPosition.x, topTextPosityonY, objects [0].transform.localPosition.z);
            objects [1].transform.localPosition = new Vector3 (objects [1].transform.localPosition.x, bottomTextPositionY, objects [1].transform.localPosition.z);
        }
    }

    /// <summary>
    /// When requirements are unmet, the requirements popup opens and no match starts.
    /// </summary>
    private void OnKickOffClick() {
        if (!_allRequirementsReached) {
            PopupsManager.Instance.ShowMatchRequirementsPopup();
            return;
        }

        // Stage 0 means no bracket has been drawn yet.
        if (downloadInProgress || currentStage == 0) {
            return;
        }
        // After SwitchPlayerPairToTop, slot 1 holds the player's partner, so that player's
        // formation is fetched.
        NetworkManagerUnity.Instance.GetPVPFormationByProfileID(Opponents[1].belviniaProfileID, (formation) => {
            SharedManager.Instance.CurrentOpponentLadderEntity = Opponents[1];
            SharedManager.Instance.CurrentOpponentsFormation = formation;
            SharedManager.Instance.IsCurrentGamePVP = true;
        	SharedManager.Instance.IsCurrentGameTournament = true;

            // The popup is hidden first; the game starts in its completion callback.
            PvpPopupController.Instance.Hide(() => {
                GameGlobals.StartTournamentGameUsingSharedFormation(Opponents[1]);
            });
        });
    }

    #endregion
}
