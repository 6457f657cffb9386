/*
 * Fills and slides the player detail panel. Initialize must run first: it stores the entity, pitch
 * slot and squad controller, then fills the labels, shows the skeleton matching the gender, and
 * arranges the stat containers. Show slides the panel in from x 60 to 0, and Hide slides it out to
 * -60 and then deactivates it. iTween carries each caller's callback as oncompleteparams to
 * showComplete or hideComplete. ButtonChangeClick relies on the state saved by Initialize to
 * either swap a player at once or open the swap panel.
 */
using System;
using UnityEngine;

public class PlayerDetailsUIController : MonoBehaviour
{
    public tk2dBaseSprite[] StarsIcons;
    public tk2dTextMesh NameText;
    public tk2dBaseSprite SpecializationSprite;
    public tk2dTextMesh SpecializationText;
    public tk2dTextMesh SkillTitleText;
    public tk2dTextMesh SkillDescriptionText;
    public tk2dTextMesh SkillOrbsRequiredText;
    public tk2dTextMesh SkillTitleButtonText;
    public tk2dBaseSprite SkillOrbRequired;
    public tk2dBaseSprite MajorStatSprite;
    public tk2dBaseSprite MinorStatSprite;
    public tk2dTextMesh MajorStatText;
    public tk2dTextMesh MinorStatText;
    public tk2dTextMesh StaminaStatText;

    public tk2dTextMesh SwapPlayerButtonText;
    public tk2dBaseSprite SwapPlayerButtonSprite;

    public GameObject SkillContainer;
    public GameObject MajorStatContainer;
    public GameObject MinorStatContainer;
    public GameObject StaminaStatContainer;

    public PlayerSkeletonController SkeletonMale;
    public PlayerSkeletonController SkeletonFemale;
    public tk2dBaseSprite Flag;

    public GameObject PlayerSkillDetails;

    public bool IsVisible;
    public PlayerEntity entity;
    private SquadController squadController;
    private int pitchPosition;
    private int pitchDepth;
    /// <summary>
    /// Saved only to hand to the swap controller in ButtonChangeClick.
    /// </summary>
    private int numberOfPlayersOnLane;

    /// <summary>
    /// Slot 1 and slot 2 positions for the major and minor stat containers. The alternate values
    /// are used by reward popups when the player has no minor stat.
    /// </summary>
    private Vector3 initialStat1Position = new Vector3(7.241883f, 0f, 0f);
    private Vector3 initialStat2Position = new Vector3(14.42689f, 0f, 0f);
    private Vector3 initialStaminaPosition = new Vector3(0f, 0f, 0f);

    private Vector3 alternateStat1Position = new Vector3(12f, 0f, 0f);
    private Vector3 alternateStaminaPosition = new Vector3(3f, 0f, 0f);

    public GameObject SwapBtnGameObject;
    public GameObject CancelBtnGameObject;
    public GameObject PortraitContainer;

    // Use this for initialization
    void Start()
    {
        IsVisible = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Reset()
    {
        ResetPosition();
        IsVisible = false;
        PlayerSkillDetails.SetActive(false);
    }

    public void ResetPosition()
    {
        IsVisible = false;

        // Parks the panel off screen on the right, where Show starts its slide.
        this.transform.localPosition = new Vector3(60, 0, 0);
    }

    public void ButtonChangeClick()
    {
        // When the squad already has a selected swap item, the swap uses that item's depth,
        // position and entity ID, and the swap panel is not toggled.
        if (squadController.SquadSwapPlayerDetailsSelectedItem != null)
        {
            squadController.SwapPlayersController.SwapPlayer(squadController.SquadSwapPlayerDetailsSelectedItem.pitchDepth, squadController.SquadSwapPlayerDetailsSelectedItem.pitchPosition, squadController.SquadSwapPlayerDetailsSelectedItem.entity.ID);
        }
        else
        {
            // Otherwise the swap panel is toggled. Before showing it, its context is copied from
            // this panel's Initialize values.
            if (squadController.SwapPlayersController.IsVisible == false)
            {
                squadController.UnloadAllCollectionDataOnSwap();

                squadController.SwapPlayersController.SelectedPlayerEntity = entity;
                squadController.SwapPlayersController.SelectedPitchPositionPlayer = pitchPosition;
                squadController.SwapPlayersController.NumberOfPlayersOnLane = numberOfPlayersOnLane;
                squadController.SwapPlayersController.PitchDepth = pitchDepth;

                squadController.SwapPlayersController.Show();
            }
            else
            {
                squadController.SwapPlayersController.Hide();
            }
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

    public void Initialize(PlayerEntity entity, int pitchPosition, int pitchDepth, int numberOfPlayersOnLane, SquadController squadController, bool alternateEvolutionCalculation = false, bool rewardPopup = false)
    {
        this.entity = entity;
        this.pitchDepth = pitchDepth;
        this.pitchPosition = pitchPosition;
        this.squadController = squadController;
        this.numberOfPlayersOnLane = numberOfPlayersOnLane;

        NameText.text = entity.Name;
        GameGlobals.SetStars(StarsIcons, entity, alternateEvolutionCalculation);

        if (entity.Gender == GenderType.Male)
        {
            SkeletonMale.SetupFromEntity(entity);
            SkeletonMale.gameObject.SetActive(true);
            SkeletonFemale.gameObject.SetActive(false);
        }
        else
        {
            SkeletonFemale.SetupFromEntity(entity);
            SkeletonFemale.gameObject.SetActive(true);
            SkeletonMale.gameObject.SetActive(false);
        }

        // The flag sprite name is built from the lowercased nationality, "flag_" followed by the
        // enum name.
        Flag.SetSprite(string.Format("flag_{0}", entity.Nationality.ToString().ToLower()));

        PitchPosition _pitchPosition = (PitchPosition)pitchPosition;

        MajorStatSprite.SetSprite(string.Format("{0}_orb", entity.MajorStat.Orb.ToString().ToLower()));
        MinorStatSprite.SetSprite(string.Format("{0}_orb", entity.MinorStat.Orb.ToString().ToLower()));

        MajorStatText.text = entity.MajorStat.Value.ToString();
        MinorStatText.text = entity.MinorStat.Value.ToString();
        StaminaStatText.text = entity.Stats[PlayerStats.Stamina].ToString();

        // The raw int is used both for the label text and in the sprite name. For example, 2 gives
        // "SquadSetup_Label_2".
        SpecializationText.text = GameGlobals.PlayerTypeToSpecialization(pitchPosition);
        SpecializationSprite.SetSprite("SquadSetup_Label_" + pitchPosition);

        if (entity.Skill != PlayerSkillType.None)
        {
            SkillContainer.SetActive(true);

            string title = Localization.instance.Get("ID_SKILL_NAME_BTN");
            SkillTitleText.text = title;
            SkillTitleButtonText.text = title;

            // Shows the computed required count with an "x" prefix.
            SkillOrbsRequiredText.text = string.Format("x{0}", PlayerSkillManager.Instance.GetPlayerSkill(entity.Skill).RequiredMatchCalculated(entity).ToString());
            // The skill's orb icon reuses the major stat's orb color.
            SkillOrbRequired.SetSprite(string.Format("{0}_orb", entity.MajorStat.Orb.ToString().ToLower()));

            // The description field may be left unset on some panels, so it is only filled when
            // present.
            if (SkillDescriptionText != null)
            {
                SkillDescriptionText.text = GameGlobals.TypeToSkillDescription(entity.Skill);
            }
        }
        else
        {
            SkillContainer.SetActive(false);
        }

        // If the major stat's orb is not the color of this position's most valuable stat, the two
        // stat containers swap slots and the minor stat takes slot 1.
        if (entity.MajorStat.Orb != GameGlobals.PlayerStatToOrbColor(GameGlobals.PitchPositionToBestValuableStat((PitchPosition)pitchPosition)))
        {
            this.MajorStatContainer.transform.localPosition = this.initialStat2Position;
            this.MinorStatContainer.transform.localPosition = this.initialStat1Position;
        }
        else
        {
            this.MajorStatContainer.transform.localPosition = this.initialStat1Position;
            this.MinorStatContainer.transform.localPosition = this.initialStat2Position;
        }
        this.StaminaStatContainer.transform.localPosition = this.initialStaminaPosition;
        // A minor stat of 0 or less hides its container. Its slot position is still set above.
        if (entity.MinorStat.Value <= 0)
        {
            this.MinorStatContainer.SetActive(false);
        }
        else
        {
            this.MinorStatContainer.SetActive(true);
        }

        //for rewards we show different positions
        if (rewardPopup && entity.MinorStat.Value <= 0)
        {
            this.MajorStatContainer.transform.localPosition = this.alternateStat1Position;
            this.StaminaStatContainer.transform.localPosition = this.alternateStaminaPosition;
        }
    }

    public void Show(Action callback = null)
    {
        IsVisible = true;
        this.transform.localPosition = new Vector3(60, 0, 0);

        // With no oncompletetarget, iTween calls showComplete on this object. An empty Action
        // replaces a null callback.
        iTween.MoveTo(this.gameObject, iTween.Hash(
            "time", 0.15f,
            "isLocal", true,
            "x", 0f, 
            "oncomplete", "showComplete", 
            "oncompleteparams", callback == null ? new Action(() => { }) : callback));
    }

    void showComplete(Action callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    public void Hide(Action callback = null)
    {
        // When the panel is not visible, nothing moves and the callback is never invoked.
        if (IsVisible)
        {
            iTween.MoveTo(this.gameObject, iTween.Hash(
                "time", 0.15f,
                "isLocal", true,
                "x", -60f,
                "oncomplete", "hideComplete",
                "oncompleteparams", callback == null ? new Action(() => { }) : callback));
        }
    }

    void hideComplete(Action callback)
    {
        // The panel ends inactive, so it has to be activated again before it can show.
        IsVisible = false;
        this.gameObject.SetActive(false);

        if (callback != null)
        {
            callback();
        }
    }
}
