/*
 * Fills one row of a player-swap list with a candidate player's name, stars, skeleton, flag, orb
 * stats and skill. Each stat is marked up or down against the player picked in
 * SquadSwapPlayersController at the time of filling. Only one row is meant to be selected:
 * SelectItem asks the owning controller to unselect all rows before highlighting this one and
 * showing its accept button. ClickAccept passes this row's pitch depth, position and player ID to
 * the controller's SwapPlayer. Initialize must run before selection or accept, because both use
 * the controller and entity it stores.
 */
using System;
using UnityEngine;

public class SwapPlayerDetailsUIController : MonoBehaviour
{
	public tk2dBaseSprite[] StarsIcons;
	public tk2dTextMesh NameText;
	public PlayerSkeletonController SkeletonMale;
	public PlayerSkeletonController SkeletonFemale;
	
	public GameObject PlayerSkillDetails;
	public GameObject PortraitContainer;
	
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
	
	public tk2dSlicedSprite BackgroundSprite;
	public tk2dBaseSprite IndicatorMajorStat;
	public tk2dBaseSprite IndicatorMinorStat;
	public tk2dBaseSprite IndicatorStaminaStat;	
	

	public tk2dBaseSprite Flag;
	
	public GameObject MajorStatContainer;
	public GameObject MinorStatContainer;
	
	public GameObject StaminaStatContainer;
	
	public GameObject ButtonSkill;
	public GameObject ButtonAccept;
	public GameObject ButtonCancel;
	
	SquadSwapPlayersController squadSwapPlayersController;
	
	public PlayerEntity entity;
	PlayerEntity selectedEntity;
	
	public int pitchPosition;
	public int pitchDepth;
	
	public bool isSelected = false;
	
	public GameObject TutorialMask;
	public GameObject TutorialMaskConfirm;
	public bool justEnabled;
	public bool justDisabled;
	/// <summary>
	/// The attribute applies to the next declaration, TutorialIsUnselectItemLocked. When that flag
	/// is true, a second click cannot unselect a selected row.
	/// </summary>
	[HideInInspector]
	
	public bool TutorialIsUnselectItemLocked;
	
	/// <summary>
	/// Used until Initialize supplies the row's own unselected background name.
	/// </summary>
	string UnselectedBackgroundSpriteName = "squad_setup_box_color1";

	Vector3 initialStat1Position = new Vector3(4.266499f, 2.313255f, 0f);
	Vector3 initialStat2Position = new Vector3(12.56917f, 2.313255f, 0f);
	
	// Use this for initialization
	void Start ()
	{
		// UnselectItem guards against a null entity, so this works whether or not Initialize has
		// run yet.
		TutorialIsUnselectItemLocked = false;
		UnselectItem();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void ButtonSkillClick()
	{
		PopupsManager.Instance.ShowPassiveSkillDetailsPopup(this.entity);
		// If the row is already selected, SelectItem unselects it unless the tutorial lock is set.
		SelectItem();
	}
	
	public void HidePlayerSkill()
	{
		PopupsManager.Instance.HidePassiveSkillDetailsPopup();
	}
	
	public void Initialize(PlayerEntity entity, int pitchPosition, int pitchDepth, int numberOfPlayersInLane, SquadSwapPlayersController squadSwapPlayersController, string unselectedSpriteName)
	{
		this.entity = entity;
		this.pitchDepth = pitchDepth;
		this.pitchPosition = pitchPosition;
		// The comparison player is read once here, so later selection changes do not refresh the
		// indicators.
		this.selectedEntity = squadSwapPlayersController.SelectedPlayerEntity;
		this.squadSwapPlayersController = squadSwapPlayersController;
		
		
		//name
		this.NameText.text = this.entity.Name;
		
		//stars
		GameGlobals.SetStars(StarsIcons, this.entity, false);
		
		//skeleton
		if(this.entity.Gender == GenderType.Male)
		{
			this.SkeletonMale.SetupSkinColor(this.entity.Skin, this.entity.Gender);

			// Only the male skeleton has its hair repositioned by skin.
			this.SkeletonMale.SpriteHair.gameObject.transform.localPosition = GameGlobals.DefaultHairPosition((int)this.entity.Skin , this.SkeletonMale.SpriteHair.gameObject.transform.localPosition.z);
			
			this.SkeletonMale.SetHairVisible(EvolutionManager.Instance.GetIsHairVisible((int)this.entity.PlayerType, this.entity.Variant - 1, this.entity.EvolutionLevel));
			
			this.SkeletonMale.gameObject.SetActive(true);
			this.SkeletonFemale.gameObject.SetActive(false);
		}
		else
		{	
			this.SkeletonFemale.SetupSkinColor(this.entity.Skin, this.entity.Gender);
			
			this.SkeletonFemale.SetHairVisible(EvolutionManager.Instance.GetIsHairVisible((int)this.entity.PlayerType, this.entity.Variant - 1, this.entity.EvolutionLevel));
			
			this.SkeletonFemale.gameObject.SetActive(true);
			this.SkeletonMale.gameObject.SetActive(false);
		}
		
		//flag
		this.Flag.SetSprite(string.Format("flag_{0}", this.entity.Nationality.ToString().ToLower()));
		
		//major and minor stat
		PitchPosition pitchPositionEnum = (PitchPosition)pitchPosition;
		OrbColorStat MajorStat = entity.MajorStat;
		OrbColorStat MinorStat = entity.MinorStat;
		
		bool isSwapped = false;
		// When the major orb differs from the position's orb color, the two stats trade roles for
		// display. The stats shown and the skill orb icon then use the swapped pair.
		if(MajorStat.Orb != GameGlobals.PitchPositionToOrbColor(pitchPositionEnum))
		{
			//swap major and minor stats this is becouse the minor orb cannot be major for this position
			OrbColorStat _NewMinorStat = MajorStat;
			OrbColorStat _NewMajorStat = MinorStat;
			
			MajorStat = _NewMajorStat;
			MinorStat = _NewMinorStat;
			
			isSwapped = true;
		}
		
		this.MajorStatSprite.SetSprite(string.Format("{0}_orb", MajorStat.Orb.ToString().ToLower()));
		this.MinorStatSprite.SetSprite(string.Format("{0}_orb", MinorStat.Orb.ToString().ToLower()));
		
		//stats
		int majorStatInt = MajorStat.Value;
		int minorStatInt = MinorStat.Value;
		
		int staminaStatInt = entity.Stats[PlayerStats.Stamina];
		
		// With no selected player, every comparison value is 0, so any positive stat shows an up
		// arrow.
		int majorStatIntSelected = (this.selectedEntity == null) ? 0 : this.selectedEntity.MajorStat.Value;
		int minorStatIntSelected = (this.selectedEntity == null) ? 0 : this.selectedEntity.MinorStat.Value;
		
		int staminaStatIntSelected = (this.selectedEntity == null) ? 0 : this.selectedEntity.Stats[PlayerStats.Stamina];
		
		this.MajorStatText.text = majorStatInt.ToString();
		this.MinorStatText.text = minorStatInt.ToString();
		this.StaminaStatText.text = entity.Stats[PlayerStats.Stamina].ToString();
		
		this.IndicatorMajorStat.gameObject.SetActive(true);
		this.IndicatorMinorStat.gameObject.SetActive(true);
		this.IndicatorStaminaStat.gameObject.SetActive(true);

		// The indicator shows up if higher, down if lower, and is hidden when equal. Stamina
		// follows the same rule.
		if(majorStatInt > majorStatIntSelected)
		{
			this.IndicatorMajorStat.SetSprite("stat_up");
		}
		else if(majorStatInt < majorStatIntSelected)
		{
			this.IndicatorMajorStat.SetSprite("stat_down");
		}
		else
		{
			this.IndicatorMajorStat.gameObject.SetActive(false);
		}

		if(minorStatInt > minorStatIntSelected)
		{
			this.IndicatorMinorStat.SetSprite("stat_up");
		}
		else if(minorStatInt < minorStatIntSelected)
		{
			this.IndicatorMinorStat.SetSprite("stat_down");
		}
		else
		{
			this.IndicatorMinorStat.gameObject.SetActive(false);
		}
		
		
		if(staminaStatInt > staminaStatIntSelected)
		{
			this.IndicatorStaminaStat.SetSprite("stat_up");
		}
		else if(staminaStatInt < staminaStatIntSelected)
		{
			this.IndicatorStaminaStat.SetSprite("stat_down");
		}
		else
		{
			this.IndicatorStaminaStat.gameObject.SetActive(false);
			// The equal sprite is set but the indicator stays hidden.
			this.IndicatorStaminaStat.SetSprite("stat_equal");
		}

		if(this.entity.Skill != PlayerSkillType.None)
		{
			ButtonSkill.SetActive(true);
			this.SkillTitleText.text = Localization.instance.Get("ID_SKILL_NAME_BTN");
			this.SkillTitleButtonText.text = this.SkillTitleText.text;
			// Shows the required match count as "x" followed by the number computed for this
			// entity.
			this.SkillOrbsRequiredText.text = string.Format("x{0}", PlayerSkillManager.Instance.GetPlayerSkill(this.entity.Skill).RequiredMatchCalculated(this.entity).ToString());
			this.SkillOrbRequired.SetSprite(string.Format("{0}_orb", MajorStat.Orb.ToString().ToLower()));
			this.SkillDescriptionText.text = GameGlobals.TypeToSkillDescription(this.entity.Skill);

		}
		else
		{
			ButtonSkill.SetActive(false);
		}

		// A row with no positive minor stat hides that container, and nothing in this class shows
		// it again.
		if(minorStatInt <= 0)
		{
			MinorStatContainer.SetActive(false);
		}

		UnselectedBackgroundSpriteName = unselectedSpriteName;
		this.BackgroundSprite.SetSprite(UnselectedBackgroundSpriteName);
	}
	
	public void UnselectItem()
	{
		this.isSelected = false;
		
		if(entity != null)
		{
			if(this.entity.Skill != PlayerSkillType.None)
			{
				ButtonSkill.SetActive(true);
			}
		}
		
		ButtonAccept.SetActive(false);
		this.BackgroundSprite.SetSprite(UnselectedBackgroundSpriteName);
	}
	
	public void SelectItem()
	{
		if(!this.isSelected)
		{
			// Every row is cleared through the controller before this one is marked selected.
			this.squadSwapPlayersController.UnselectAllItems();

			this.isSelected = true;

			if(this.entity.Skill != PlayerSkillType.None)
			{
				ButtonSkill.SetActive(false);
			}
			
			ButtonAccept.SetActive(true);
			this.BackgroundSprite.SetSprite("SquadSetup_Slot_green_fill");
			squadSwapPlayersController.SquadController_.ToggleSwapItemSelected(true , this);

			TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.SelectSquadManagementPlayerToSwap, true);
		}
		else
		{
			// A second click on a selected row unselects it and reports the cleared selection,
			// unless the tutorial lock is set.
			if(TutorialIsUnselectItemLocked == false)
			{
				UnselectItem();
				squadSwapPlayersController.SquadController_.ToggleSwapItemSelected(false , null);
			}
		}
	}

	public void ClickAccept()
	{
		// Hands this row's depth, position and player ID to the swap list controller.
		squadSwapPlayersController.SwapPlayer(pitchDepth, pitchPosition , entity.ID , true);
		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.SwapPlayers, true);
	}
	
	public void ClickCancel()
	{
		UnselectItem();
	}	
}
