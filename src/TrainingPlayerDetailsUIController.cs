/*
 * Drives one player card on the training screen. Initialize fills the card from a PlayerEntity:
 * name, flag, portrait, stars, orb stats, skill and the XP bar. The ItemState setter moves the bar
 * and switches buttons for each state. UpdatePlayerToEvolve adds a green "shadow" bar and green
 * stars for the level a pending evolve would reach, and records the star slots that would unlock.
 * UpdateProgressBar then adds XP to the stored evolutionValue. If the bar goes past full, a copy
 * of the progress star is tweened with iTween to the first pending slot, and StarMoveFinished
 * fills that slot. Button handlers forward to TrainingGroundController and PopupsManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Hashtable = System.Collections.Hashtable;

public class TrainingPlayerDetailsUIController : MonoBehaviour
{
    public tk2dBaseSprite BackgroundSprite;
    public tk2dUIItem ButtonTrain;
    public tk2dUIItem ButtonTrainWithCost;
    public tk2dTextMesh trainPriceLabel;
    public tk2dUIItem ButtonCancel;
    public GameObject MaxLevelObject;
    public tk2dTextMesh EvolutionDescriptionLabel;
    public tk2dUIProgressBar EvolutionProgressBar;
    public tk2dUIProgressBar ProgressBarGreen;
    public tk2dTextMesh trainingStatusLabel;
    public GameObject ProgressStarToAnimate;
    public tk2dBaseSprite ProgressStarSprite;
    public tk2dBaseSprite ProgressStarGreenSprite;
    public tk2dTextMesh ProgressBarLabel;
    public GameObject FuseObject;
    public tk2dTextMesh FuseBonusLabel;
    public GameObject FuseBonusObject;
    public tk2dTextMesh FuseRegularLabel;
    public GameObject IsInActiveTeamObject;

    public PlayerEntity entity;

    public tk2dUITweenItem UiTween;
    public tk2dTextMesh NameLabel;
    public tk2dBaseSprite[] StarsIcons;
    public tk2dBaseSprite[] StarsIconsGreen;
    public tk2dTextMesh SkillDescriptionText;
    public tk2dTextMesh SkillOrbsRequiredText;
    public tk2dBaseSprite SkillOrbRequired;
    public tk2dBaseSprite Flag;
    public GameObject SkillContainer;
    public MatchResultPlayerPortrait PlayerPortrait;
    public tk2dBaseSprite MajorStatSprite;
    public tk2dBaseSprite MinorStatSprite;
    public tk2dTextMesh MajorStatText;
    public tk2dTextMesh MinorStatText;
    public GameObject StaminaStatObject;
    public GameObject MajorStatObject;
    public GameObject MinorStatObject;
    public tk2dTextMesh StaminaStatText;
    public GameObject PlayerSkillDetails;

    private bool playerIsInActiveTeam = false;

    public GameObject TutorialMask_Train;
    public GameObject TutorialMask_Fuse;
    public GameObject TutorialMask_TrainWithCost;

    public bool justEnabled = false;
    public bool justDisabled = false;

    /// <summary>
    /// Local positions for the main XP bar: the middle spot when no evolve is pending, and the
    /// lower spot in SelectedToEvolve so the green bar can show next to it.
    /// </summary>
    private Vector3 _ProgressBarMiddlePosition = new Vector3(9.5f, -1.0f, -0.01f);
    private Vector3 _ProgressBarBottomPosition = new Vector3(9.5f, -3.3f, -0.01f);

    /// <summary>
    /// Indices into StarsIcons and StarsIconsGreen for the stars the pending evolve would light.
    /// ShowGreenEvolveLevelStars fills it and ProgressStarMove takes from the front.
    /// </summary>
    private List<int> StarsToUnlockIds = new List<int>();
    /// <summary>
    /// Star copies still being tweened; the finish callback destroys the oldest one first.
    /// </summary>
    private List<GameObject> AnimatedProgressStarsList = new List<GameObject>();

    /// <summary>
    /// XP value last shown on the bar, which UpdateProgressBar adds to. It is forced to 0 at max
    /// level and reset to 0 when a star animation starts.
    /// </summary>
    private int evolutionValue;

    /// <summary>
    /// Replaced on every ProgressStarMove, so only the latest callback is kept; StarMoveFinished
    /// invokes it.
    /// </summary>
    private Action progressStarMoveFinishedCallback = null;

    public TrainingPlayerDetailsUIController()
    {
        
    }

    public enum State
    {
        OnList,
        SelectedToEvolve,
        SelectToFuse,
        TrainingInProgress
    }

    /// <summary>
    /// Only SelectToFuse enables UiTween and hides MaxLevelObject. ButtonCancel is only switched on
    /// here; ShowPlayerToFuseButtons is what can turn it off.
    /// </summary>
    public State ItemState
    {
        set
        {
            _currentItemState = value;
            if (_currentItemState == State.OnList ||
                _currentItemState == State.SelectToFuse ||
                _currentItemState == State.TrainingInProgress)
            {
                EvolutionProgressBar.transform.localPosition = _ProgressBarMiddlePosition;
                ProgressBarGreen.gameObject.SetActive(false);
                ButtonTrain.gameObject.SetActive(true);
            }
            else if (_currentItemState == State.SelectedToEvolve)
            {
                EvolutionProgressBar.transform.localPosition = _ProgressBarBottomPosition;
                ButtonTrain.gameObject.SetActive(false);
                ButtonCancel.gameObject.SetActive(true);
                ProgressBarGreen.gameObject.SetActive(true);
            }

            if (_currentItemState == State.SelectToFuse)
            {
                MaxLevelObject.SetActive(false);

                ButtonTrain.gameObject.SetActive(false);
                UiTween.enabled = true;
            }
            else
            {
                UiTween.enabled = false;
            }
        }

        get
        {
            return _currentItemState;
        }
    }

    /// <summary>
    /// Public backing field; assigning it directly skips the setter's layout and button changes.
    /// </summary>
    public State _currentItemState;

    public void Initialize(PlayerEntity entity, State itemState, string backgroundSpriteName, bool isTutorialPlayer = false, bool shouldLoadClothesCollectionData = true)
    {
        this.entity = entity;
        // Set before the max-level check below, so that check can still hide ButtonTrain after the
        // setter showed it.
        this.ItemState = itemState;

        NameLabel.text = entity.Name;

        Flag.SetSprite(String.Format("flag_{0}", entity.Nationality.ToString().ToLower()));

        PlayerPortrait.InitializePortrait(entity, shouldLoadClothesCollectionData);

        GameGlobals.SetStars(StarsIcons, entity);

        OrbColorStat MajorStat = entity.MajorStat;
        OrbColorStat MinorStat = entity.MinorStat;

        MajorStatSprite.SetSprite(String.Format("{0}_orb", MajorStat.Orb.ToString().ToLower()));
        MajorStatText.text = MajorStat.Value.ToString();

        // A minor stat of zero hides the whole minor orb block instead of showing "0".
        if (MinorStat.Value != 0)
        {
            MinorStatSprite.SetSprite(String.Format("{0}_orb", MinorStat.Orb.ToString().ToLower()));
            MinorStatText.text = MinorStat.Value.ToString();
        }
        else
        {
            MinorStatObject.SetActive(false);
        }

        StaminaStatText.text = entity.Stats[PlayerStats.Stamina].ToString();

        SetProgressBar(entity.EvolutionProgress);

        // At max evolution the train button gives way to the max-level badge, except in fuse
        // selection where the card is only a fuse candidate.
        if (entity.MaxEvolutionLevel == entity.CurrentStars && ItemState != State.SelectToFuse)
        {
            ButtonTrain.gameObject.SetActive(false);
            MaxLevelObject.SetActive(true);
        }

        if (entity.Skill != PlayerSkillType.None)
        {
            SkillContainer.SetActive(true);
            // The orb count comes from the skill manager, calculated for this entity, and is drawn
            // with the major stat's orb sprite.
            SkillOrbsRequiredText.text = string.Format("x{0}", PlayerSkillManager.Instance.GetPlayerSkill(entity.Skill).RequiredMatchCalculated(entity).ToString());
            SkillOrbRequired.SetSprite(String.Format("{0}_orb", MajorStat.Orb.ToString().ToLower()));
            SkillDescriptionText.text = GameGlobals.TypeToSkillDescription(entity.Skill);

            // With a skill shown, the minor stat block moves to the major stat column's x; without
            // one, it takes the stamina column's x.
            MinorStatObject.transform.localPosition = new Vector3(MajorStatObject.transform.localPosition.x, MinorStatObject.transform.localPosition.y,MinorStatObject.transform.localPosition.z);
        }
        else
        {
            SkillContainer.SetActive(false);
            MinorStatObject.transform.localPosition = new Vector3(StaminaStatObject.transform.localPosition.x, MinorStatObject.transform.localPosition.y, MinorStatObject.transform.localPosition.z);
        }

        BackgroundSprite.SetSprite(backgroundSpriteName);

        // Tutorial cards hide the skill and redraw the stars from a throwaway random bronze entity
        // pinned to CurrentStars 1 and MaxEvolutionLevel 1.
        if (isTutorialPlayer)
        {
            SkillContainer.SetActive(false);
            MinorStatObject.transform.localPosition = new Vector3(StaminaStatObject.transform.localPosition.x, MinorStatObject.transform.localPosition.y, MinorStatObject.transform.localPosition.z);
            var randomedEntity = GameGlobals.CreateRandomedEntity(ScoutingPassRarity.Bronze, false);
            randomedEntity.CurrentStars = 1;
            randomedEntity.MaxEvolutionLevel = 1;
            GameGlobals.SetStars(StarsIcons, randomedEntity);
        }
    }

    public void UpdatePlayerToEvolve(PlayerToEvolve playerToEvolve)
    {
        // While no players are fused in yet, Cancel shows instead of the paid train button.
        ShowPlayerToFuseButtons = (playerToEvolve.fusedPlayersList.Count == 0);

        int XpGranted = playerToEvolve.XpGranted;
        int price = playerToEvolve.EvolvePrice;
        int levelAfterEvolve = playerToEvolve.LevelAfterEvolve;

        ShowShadowProgress(XpGranted, levelAfterEvolve, playerToEvolve);
        trainPriceLabel.text = price.ToString();

        ShowGreenEvolveLevelStars(levelAfterEvolve);
    }

    private bool ShowPlayerToFuseButtons
    {
        set
        {
            ButtonTrainWithCost.gameObject.SetActive(!value);
            ButtonCancel.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// The green fraction is PlayerXPAfterEvolve / XPRequiredToEvolve; for example, 150/300 gives
    /// 0.5. If the evolve keeps the current level, the main bar keeps current progress; if it
    /// levels up, the main bar empties and the green bar covers the new level.
    /// </summary>
    public void ShowShadowProgress(float XpGranted, int levelAfterEvolve, PlayerToEvolve playerToEvolve)
    {
        float progress = 0f;
        int PlayerXPAfterEvolve = playerToEvolve.PlayerXPAfterEvolve();
        int XPRequiredToEvolve = playerToEvolve.XPRequiredToEvolve();
        progress = (float)PlayerXPAfterEvolve / (float)XPRequiredToEvolve;

        if (levelAfterEvolve == entity.CurrentStars)
        {
            SetProgressBar(entity.EvolutionProgress, false);
        }
        else
        {
            SetProgressBar(0, false);
        }

        SetProgressBarGreen(progress);
        SetProgressStarGreen(EvolveManager.GetStarPartCountForProgressPercent(progress * 100f));

        // Overwrites the label SetProgressBar just wrote, so the text shows XP after the evolve.
        ProgressBarLabel.text = PlayerXPAfterEvolve.ToString() + "/" + XPRequiredToEvolve.ToString();
    }

    /// <summary>
    /// The fraction is currentValue over the XP needed for the next level; for example, 80 of 200
    /// gives 0.4, and the star part count is taken for 40%. At max level the label reads "0/0" and
    /// the bar is full.
    /// </summary>
    private void SetProgressBar(int currentValue, bool starAnimation = false)
    {
        float maxValue = EvolveManager.XpNeededForReachNextLevel(entity.CurrentStars);

        float realLimitValue;

        if (entity.CurrentStars == entity.MaxEvolutionLevel)
        {
            currentValue = 0;
            maxValue = 0;
            realLimitValue = 1f;
        }
        else
        {
            realLimitValue = (float)currentValue / (float)maxValue;
        }
        
        evolutionValue = currentValue;
        ProgressBarLabel.text = currentValue.ToString() + "/" + maxValue.ToString();
        EvolutionProgressBar.Value = realLimitValue;

        SetProgressStar(EvolveManager.GetStarPartCountForProgressPercent(realLimitValue * 100f));

        // Only an animated update that goes strictly above 1 launches a star move and resets
        // evolutionValue; exactly 1.0 does not.
        if (starAnimation && realLimitValue > 1f)
        {
            evolutionValue = 0;
            DoProgressStarMove();
        }
    }

    private void SetProgressStar(int value)
    {
        // A part count of 0 hides the partial star; otherwise the sprite is
        // "training_ground_star_" plus the count.
        ProgressStarSprite.gameObject.SetActive(!(value == 0));
        ProgressStarSprite.SetSprite("training_ground_star_"+value);
    }

    public void UpdateProgressBar(int valueToAdd)
    {
        SetProgressBar(evolutionValue + valueToAdd, true);
    }

    /// <summary>
    /// Star slots are indexed from the top down, so level i maps to index MaxEvolutionLevel-1-i.
    /// Example: max 5, current 2, wanted 4 gives i=2 and 3, which light indices 2 and 1, so
    /// StarsToUnlockIds becomes [2,1].
    /// </summary>
    private void ShowGreenEvolveLevelStars(float wantedEvolveLevel)
    {
        StarsToUnlockIds.Clear();
        for (int i = 0; i < StarsIconsGreen.Length; i++)
        {
            StarsIconsGreen[i].gameObject.SetActive(false);
        }

        for (int i = entity.CurrentStars; i < wantedEvolveLevel; i++)
        {
            int id = entity.MaxEvolutionLevel - 1 - i;
            StarsIconsGreen[id].gameObject.SetActive(true);
            StarsToUnlockIds.Add(id);
        }
    }

    private void SetProgressBarGreen(float value)
    {
        ProgressBarGreen.Value = value;
    }

    private void SetProgressStarGreen(int value)
    {
        ProgressStarGreenSprite.gameObject.SetActive(!(value == 0));

        // The sprite is swapped only when visible, so a part count of 0 leaves the old sprite on
        // the hidden object.
        if (ProgressStarGreenSprite.gameObject.activeSelf)
        {
            ProgressStarGreenSprite.SetSprite("training_ground_star_green_" + value);
        }
    }

    /// <summary>
    /// Clears the green visuals but leaves StarsToUnlockIds as it is.
    /// </summary>
    public void HideShadowProgress()
    {
        for (int i = 0; i < StarsIconsGreen.Length; i++)
        {
            StarsIconsGreen[i].gameObject.SetActive(false);
        }

        SetProgressBarGreen(0f);
        SetProgressStarGreen(0);
    }

    private void DoProgressStarMove()
    {
        // With no pending star slots, nothing is animated.
        if (StarsToUnlockIds.Count == 0)
        {
            return;
        }

        // The copy starts at the template's world position and scale; the template itself is not
        // moved.
        GameObject star = (GameObject)Instantiate(ProgressStarToAnimate.gameObject);
        star.transform.position = ProgressStarToAnimate.transform.position;
        star.transform.localScale = ProgressStarToAnimate.transform.localScale;
        star.SetActive(true);
        AnimatedProgressStarsList.Add(star);
        ProgressStarMove(star);
    }

    private void ProgressStarMove(GameObject starToMove)
    {
        Debug.Log("remove");
        // Takes the front id, so stars fill in the order ShowGreenEvolveLevelStars queued them.
        int StarToUnlockId = StarsToUnlockIds[0];
        StarsToUnlockIds.RemoveAt(0);

        progressStarMoveFinishedCallback = () =>
        {
            Debug.Log("progressStarMoveFinishedCallback");
            if (AnimatedProgressStarsList.Count > 0)
            {
                Destroy(AnimatedProgressStarsList[0]);
                AnimatedProgressStarsList.RemoveAt(0);
            }
        };
        
        Vector3 position = StarsIcons[StarToUnlockId].transform.position;
        // After 0.2 s, iTween calls StarMoveFinished on this object with the slot id.
        Hashtable args = iTween.Hash("islocal", false, "position", position, "easetype", iTween.EaseType.linear.ToString(), "time", 0.2f, "oncomplete", "StarMoveFinished", "oncompletetarget", gameObject, "oncompleteparams", StarToUnlockId);
        iTween.MoveTo(starToMove, args);
        
    }

    /// <summary>
    /// The callback destroys the oldest star copy, then the target slot switches to the filled
    /// "star" sprite.
    /// </summary>
    void StarMoveFinished(int starId)
    {
        if (progressStarMoveFinishedCallback != null)
        {
            progressStarMoveFinishedCallback();
        }
        StarsIcons[starId].SetSprite("star");
    }

    public void SetFuseState(bool isInFuseState)
    {
        FuseObject.SetActive(isInFuseState);
    }

    public void ShowFuseBonusSameCard()
    {
        FuseBonusObject.SetActive(true);
        FuseRegularLabel.gameObject.SetActive(false);
        // The 50% figure appears only in the label text; this method computes nothing with it.
        FuseBonusLabel.text = Localization.instance.Get("ID_TRAINING_SAME_CARD_BONUS") + " " + 50.ToString() + "%"; 
    }

    public void ShowFuseBonusSamePosition()
    {
        FuseBonusObject.SetActive(true);
        FuseRegularLabel.gameObject.SetActive(false);
        FuseBonusLabel.text = Localization.instance.Get("ID_TRAINING_SAME_POSITION_BONUS") + " " + 25.ToString() + "%";
    }

    /// <summary>
    /// Active-team cards show the marker and stop UiTween; playerIsInActiveTeam then blocks fuse
    /// selection.
    /// </summary>
    public void SetIsInActiveTeam(bool state)
    {
        IsInActiveTeamObject.SetActive(state);
        UiTween.enabled = (state == false);
        playerIsInActiveTeam = state;
    }

    /// <summary>
    /// OnList selects this card for training, SelectedToEvolve buys the training, and the other
    /// states do nothing.
    /// </summary>
    public void ButtonTrainClick()
    {
        if (ItemState == State.OnList)
        {
            TrainingGroundController.Instance.PlayerSelectedToTrain(this);
        }
        else if (ItemState == State.SelectedToEvolve)
        {
            TrainingGroundController.Instance.BuyTraining(result => 
            {
                if(result)
                {
                }
            });
        }
    }

    public void ButtonCancelClick()
    {
        TrainingGroundController.Instance.CancelEvolve();
    }

    /// <summary>
    /// Ignored unless the card is a fuse candidate and not in the active team.
    /// </summary>
    public void ButtonItemSelectedToFuseClick()
    {
        if (ItemState == State.SelectToFuse && !playerIsInActiveTeam)
        {
            TrainingGroundController.Instance.PlayerSelectedToFuse(this);
        }
    }

    public void ButtonSkillClick()
    {
        PopupsManager.Instance.ShowPassiveSkillDetailsPopup(entity);
    }

    public void HidePlayerSkill()
    {
        PopupsManager.Instance.HidePassiveSkillDetailsPopup();
    }
}
