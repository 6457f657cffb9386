/*
 * Plays a scripted reveal of a newly scouted player, step by step. StartAnimations resets
 * overlays, texts and step objects, then runs DoAnimation(0). Each step starts tweens or
 * child-controller sequences whose completion calls StepFinished(n), which runs DoAnimation(n +
 * 1), so the chain moves from step 0 to step 7. The AnimatiodEnabled flag gates every step, and
 * AnimationObjectHide clears it to halt the chain. The skip button jumps straight to step 6, and
 * step 6 subscribes DisableShareButton to the social post event, which the two exit buttons
 * unsubscribe again.
 */
using System;
using System.Collections;
using UnityEngine;

public class NewPlayersAnimationController : MonoBehaviour
{
	/// <summary>
	/// Root objects of the visual stages, shown through HideSteps and ShowStep. DoAnimation step
	/// numbers do not map one-to-one onto these indices: steps 1 and 2 both use Steps[1], steps 3
	/// and 4 use Steps[2], step 6 uses Steps[3] and step 7 uses Steps[4].
	/// </summary>
	public GameObject[]					Steps = new GameObject[5];
	
	public GameObject					AnimationObject;
	
	public tk2dBaseSprite				scoutingPassIcon;
	public tk2dTextMesh					scoutingPassTypeLabel;
	
	public tk2dTextMesh					talentLocalisationTextMesh;
	public tk2dBaseSprite				countryIcon;
	public tk2dTextMesh					countryNameTextMesh;
	public Animation					CloudsAnimation;
	public MapAirplaneAnimationController MapAirplaneController;
	/// <summary>
	/// Set from the player's nationality in StartAnimations and handed to the map's continent
	/// animation in step 2.
	/// </summary>
	private Continent					continent;
	public BinocularAnimationController	binocularLeft;
	public BinocularAnimationController	binocularRight;
	public tk2dBaseSprite				TalentHunter;
	public tk2dBaseSprite				TalentHunterFaceSprite;
	public Transform					TalentHunterParent;
	public GameObject					SpinnersParent;
	public GameObject					ExclamationMarkParent;
	/// <summary>
	/// Every entry gets the same alpha from ExclamationMarkOnAlhaChange, so all marks fade
	/// together.
	/// </summary>
	public tk2dBaseSprite[]				ExclamationMarks = new tk2dBaseSprite[2];
	public tk2dBaseSprite				BlackOverlay;
	public tk2dBaseSprite				WhiteOverlay;
	
	private PlayerEntity				newPlayerEntity;
	/// <summary>
	/// When false, DoAnimation returns at once, so late callbacks cannot restart the sequence after
	/// the object is hidden.
	/// </summary>
	private bool						AnimatiodEnabled;
	
	public tk2dUIItem					SkipButton;
	
	public tk2dUIItem						ShareButton;
	public tk2dBaseSprite					ShareButtonSprite;
	public tk2dTextMesh						ShareButtonText;
	public tk2dBaseSprite					ShareButtonLogo;
	/// <summary>
	/// Set by DisableShareButton and cleared by EnableShareButton; ShareButtonAction posts only
	/// while it is false.
	/// </summary>
	private bool							alreadyShared;

	public NewPlayersPlayerController		newPlayersPlayerController;
	public ContractAnimationController		contractAnimationController;
	
	/// <summary>
	/// Kept from StartAnimations until step 7, where the contract animation needs it.
	/// </summary>
	private ScoutingPassType				passType;
	
	public void AnimationObjectHide()
	{
		// The flag is cleared first, so any callback still pending after the tweens are stopped
		// ends at DoAnimation's guard.
		AnimatiodEnabled = false;
		AnimationObject.SetActive(false);
		newPlayersPlayerController.UnloadAllCollectionData();
		StopItween();
	}

	/// <summary>
	/// Starts the animations.
	/// </summary>
	/// <param name="scoutingPassType">Scouting pass type - bronze, silver or gold.</param>
	/// <param name="playerEntity">New player.</param>
	public void StartAnimations(ScoutingPassType scoutingPassType, PlayerEntity playerEntity)
	{
		// Must be stored before any step runs, because text type 3 and steps 6 and 7 read the
		// player from this field.
		newPlayerEntity = playerEntity;

		// Type 0 hides the talent text, country icon and country name left over from an earlier
		// run.
		ShowTalentLocalisationText(0);

		// Makes the white flash fully transparent until a step calls PlayWhiteOverlayBlink.
		WhiteOverlayOnAlphaChange(0f);
		countryIcon.SetSprite("flag_" + playerEntity.Nationality.ToString().ToLower());
		BlackOverlay.gameObject.SetActive(false);
		ExclamationMarkParent.gameObject.SetActive(false);
		SpinnersParent.gameObject.SetActive(false);
		// Must be set before DoAnimation(0), which would otherwise return without doing anything.
		AnimatiodEnabled = true;

		continent = CountryToContinet(playerEntity.Nationality);

		// With the default index of -1, every step object is hidden and none is turned back on.
		HideSteps();
		AnimationObject.SetActive(true);

		// A pass type other than these three leaves the label text and icon sprite from the
		// previous run.
		if(scoutingPassType == ScoutingPassType.bronze)
		{
			scoutingPassTypeLabel.text = Localization.instance.Get("ID_NEW_PLAYER_ANIM_BRONZE");
			scoutingPassIcon.SetSprite("Binoculars_1");
		}
		else if(scoutingPassType == ScoutingPassType.silver)
		{
			scoutingPassTypeLabel.text = Localization.instance.Get("ID_NEW_PLAYER_ANIM_SILVER");	
			scoutingPassIcon.SetSprite("Binoculars_2");
		}
		else if(scoutingPassType == ScoutingPassType.gold)
		{
			scoutingPassTypeLabel.text = Localization.instance.Get("ID_NEW_PLAYER_ANIM_GOLD");
			scoutingPassIcon.SetSprite("Binoculars_3");
		}

		passType = scoutingPassType;

		DoAnimation(0);
	}

	/// <summary>
	/// Stops the tweens on each object animated here or by the child controllers. The fades run as
	/// value tweens on this gameObject, so stopping it also ends the overlay and exclamation fades
	/// and the completion messages they would send.
	/// </summary>
	private void StopItween()
	{
		iTween.Stop(scoutingPassIcon.gameObject);
		iTween.Stop(gameObject);
		iTween.Stop(ExclamationMarkParent);
		iTween.Stop(TalentHunterParent.gameObject);
		iTween.Stop(MapAirplaneController.gameObject);
		iTween.Stop(MapAirplaneController.MapAnimation.gameObject);
		iTween.Stop(binocularLeft.PlayerShadow.gameObject);
		iTween.Stop(binocularLeft.gameObject);
		iTween.Stop(binocularRight.PlayerShadow.gameObject);
		iTween.Stop(binocularRight.gameObject);
		newPlayersPlayerController.StopItween();
		contractAnimationController.StopAnimation();
	}

	private string ContinentTypeToString(Continent continent)
	{
		// Stays empty for a continent with no case below, and that empty string is returned.
		var continentName = string.Empty;

		switch(continent)
		{
		case Continent.Africa:
			continentName = Localization.instance.Get("ID_CONTINENT_AFRICA");
			break;
		case Continent.Asia:
			continentName = Localization.instance.Get("ID_CONTINENT_ASIA");
			break;
		case Continent.Europe:
			continentName = Localization.instance.Get("ID_CONTINENT_EUROPE");
			break;
		case Continent.NorthAmerica:
			continentName = Localization.instance.Get("ID_CONTINENT_NORTH_AMERICA");
			break;
		case Continent.SouthAmerica:
			continentName = Localization.instance.Get("ID_CONTINENT_SOUTH_AMERICA");
			break;

		default:
			break;
		}

		return continentName;
	}

	/// <summary>
	/// England and any nationality not listed fall back to Europe.
	/// </summary>
	private Continent CountryToContinet(EnumNationality nationality)
	{
		// Europe is the starting value, so any nationality not matched by a branch below maps to
		// Europe. For example, Mexico maps to NorthAmerica, Russia to Asia, and an unlisted
		// nationality to Europe.
		var result = Continent.Europe;

		if(nationality == EnumNationality.England ||
            nationality == EnumNationality.France || 
            nationality == EnumNationality.Italy || 
		    nationality == EnumNationality.Germany || 
		    nationality == EnumNationality.Spain ||
		    nationality == EnumNationality.Netherlands || 
		    nationality == EnumNationality.Portugal || 
		    nationality == EnumNationality.Turkey)
		{
			result = Continent.Europe;
		}
		else if(nationality == EnumNationality.Russia || 
                nationality == EnumNationality.Japan || 
                nationality == EnumNationality.SouthKorea || 
		        nationality == EnumNationality.China)
		{
			result = Continent.Asia;
		}
		else if(nationality == EnumNationality.Brazil || 
                nationality == EnumNationality.Argentina || 
		        nationality == EnumNationality.Chile)
		{
			result = Continent.SouthAmerica;
		}
		else if(nationality == EnumNationality.USA || 
                nationality == EnumNationality.Mexico)
		{
			result = Continent.NorthAmerica;
		}
		else if(nationality == EnumNationality.Nigeria || 
                nationality == EnumNationality.SouthAfrica || 
		        nationality == EnumNationality.Ghana)
		{
			result = Continent.Africa;
		}
		return result;
	}

	public void HideSteps(int exceptIndex = -1)
	{
		// Every step is turned off first. For example, HideSteps(2) leaves only Steps[2] active,
		// and exceptIndex must be below Steps.Length.
		for(int i = 0; i < Steps.Length; i++)
		{
			Steps[i].SetActive(false);	
		}

		if(exceptIndex > -1)
		{
			Steps[exceptIndex].SetActive(true);	
		}
	}

	private void ShowStep(int step)
	{
		Steps[step].SetActive(true);
	}
	
	private void HideStep(int step)
	{
		Steps[step].SetActive(false);
	}

	private void DoAnimation(int step)
	{
		// Guard against callbacks that arrive after AnimationObjectHide or before StartAnimations.
		if(!AnimatiodEnabled)
		{
			return;
		}
		// The skip button jumps to step 6, so it is shown only for steps 0 to 5.
		if(step >= 6)
		{
			SkipButton.gameObject.SetActive(false);
		}
		else
		{
			SkipButton.gameObject.SetActive(true);
		}

		switch(step)
		{
		case 0:
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerTransitionWoosh01);
			HideSteps(0);
			// The icon starts at zero scale and grows to full size over 2 seconds. iTween then
			// sends StepFinished with the value 0 to this object, which starts step 1.
			scoutingPassIcon.transform.localScale = Vector3.zero;
			Hashtable scaleHashtableFirst = iTween.Hash("islocal", true,
                                                    "scale", Vector3.one,
			                                        "time", 2f,
			                                        "oncompletetarget", gameObject,
			                                        "oncomplete", "StepFinished",
			                                        "oncompleteparams", 0);
			iTween.ScaleTo(scoutingPassIcon.gameObject, scaleHashtableFirst);
			break;

		// Nothing in this case calls StepFinished. Steps 1 and 2 advance only when the public
		// StepFinished is called with 1 or 2.
		case 1:
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerContractUnfold);
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerTransitionWoosh02);
			ShowTalentLocalisationText(1);
			PlayWhiteOverlayBlink();
			HideSteps(1);
			CloudsAnimation.Play();
			MapAirplaneController.PlayMapAnimation();
			break;

		case 2:
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerTransitionWoosh03);
			PlayWhiteOverlayBlink();
			// Keeps Steps[1] (the map) and adds the country name and flag, while the map flies to
			// the player's continent.
			HideSteps(1);
			ShowTalentLocalisationText(3);
			MapAirplaneController.PlayContinentAnimation(continent);
			break;

		case 3:
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerTransitionWoosh04);
			PlayWhiteOverlayBlink();
			// Resets the hunter scale, which steps 4 and 5 enlarge to 1.3 and 2.
			TalentHunterParent.localScale = Vector3.one;
			TalentHunterFaceSprite.gameObject.SetActive(false);
			HideSteps(2);
			// Only the left binocular's completion advances to step 4; the right one gets null and
			// only plays in parallel.
			binocularLeft.PlaySequenceOne(()=>{StepFinished(3);});
			binocularRight.PlaySequenceOne(null);
			break;

		case 4:
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerScoutSurprised);
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerRun01);
			PlayWhiteOverlayBlink();
            TalentHunterParent.localScale = new Vector3(1.3f, 1.3f, 1f);
			TalentHunterFaceSprite.gameObject.SetActive(true);
			HideSteps(2);
			SpinnersParent.gameObject.SetActive(true);

            // The exclamation marks start 0.2 seconds after this step begins, through the Utils
            // delay helper running on this component.
            Utils.WaitForSecondsUtils(this, 0.2f, ExclamationmarkAnimation);
			binocularLeft.PlaySequenceTwo(()=>{StepFinished(4);});
			binocularRight.PlaySequenceTwo(null);
			break;

		case 5:
			AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerCheer);
			// Advances through the scale tween's completion, which sends StepFinished with the
			// value 5.
			LastTalentHunterAnimation();
			break;

		case 6:
			HideSteps(3);
			EnableShareButton();
			// Makes a completed post grey out the share button. EditSquadButtonAction and
			// ToScoutingButtonAction remove this handler again.
			FacebookUnityManager.Instance.OnMessagePostedEvent += DisableShareButton;
			// When the player controller finishes, it calls NewPlayerAnimationFinished, which
			// leads to step 7.
			newPlayersPlayerController.StartSequence(newPlayerEntity, NewPlayerAnimationFinished);
			break;

		case 7:
			// ShowStep does not hide the other steps, so Steps[3] stays visible under the
			// contract.
			ShowStep(4);
            contractAnimationController.Init(passType, newPlayerEntity.CurrentStars);

			// After 5 seconds the tutorial is notified and the contract step is hidden. This
			// callback does not check AnimatiodEnabled.
			Utils.WaitForSecondsUtils(this, 5f, () => {
                WholeAnimationFinished();
                HideStep(4);
            });
			break;
		}
	}

	/// <summary>
	/// Raises the new players animation finished event. The animation section from the top to the end.
	/// </summary>
	private void NewPlayerAnimationFinished()
	{
		// Hands the end of the player controller's sequence to the normal step chain, which runs
		// step 7.
		StepFinished(6);
	}

	/// <summary>
	/// Wholes the animation finished. Whole animation of the player choosing screen.
	/// </summary>
	public void WholeAnimationFinished()
	{
		Debug.Log("Whole sequence finished");
		// Tells the tutorial system that the whole scouting pass sequence is done.
		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.FinishScoutingPassSequence, true);
	}

	/// <summary>
	/// Steps the finished. Animation steps.
	/// </summary>
	/// <param name="step">Step.</param>
	public void StepFinished(int step)
	{
		Debug.Log("step finished " + step);
		// Each step n from 0 to 6 leads to DoAnimation(n + 1). Any other value is only logged, so
		// step 7 ends the chain.
		switch(step)
		{
		case 0:
			DoAnimation(1);
			break;

		case 1:
			DoAnimation(2);
			break;

		case 2:
			DoAnimation(3);			
			break;

		case 3:
			DoAnimation(4);
			break;

		case 4:
			DoAnimation(5);
			break;

		case 5:
			DoAnimation(6);
			break;

		case 6:
			DoAnimation(7);
			break;
		}
	}
	
	/// <summary>
	/// Shows the talent localisation text. 
	/// Text type: 0-Nothing, 1-talent text, 2-continent name, 3-country name and icon.
	/// </summary>
	/// <param name="textType">Text type.</param>
	public void ShowTalentLocalisationText(int textType)
	{
		// Types 1 and 3 only turn their own elements on and never hide the others. So after steps
		// 1 and 2 the talent text and the country name are both visible. Values outside 0 to 3
		// change nothing.
		if(textType == 0)
		{
			talentLocalisationTextMesh.gameObject.SetActive(false);
			countryIcon.gameObject.SetActive(false);
			countryNameTextMesh.gameObject.SetActive(false);
		}
		else if(textType == 1)
		{
			talentLocalisationTextMesh.gameObject.SetActive(true);
			talentLocalisationTextMesh.text = Localization.instance.Get("ID_NEW_PLAYER_TALENT");
		}
		else if(textType == 2)
		{
			talentLocalisationTextMesh.gameObject.SetActive(true);
			// The continent is looked up again from the stored player, and an unmapped continent
			// gives an empty string.
			talentLocalisationTextMesh.text = ContinentTypeToString(CountryToContinet(newPlayerEntity.Nationality)).ToUpper();
		}
		else if(textType == 3)
		{
			// The flag sprite itself was chosen in StartAnimations; here it is only made visible.
			countryIcon.gameObject.SetActive(true);
			countryNameTextMesh.gameObject.SetActive(true);
			countryNameTextMesh.text = GameGlobals.NationalityToLocalizedString(newPlayerEntity.Nationality);
		}
	}

	/// <summary>
	/// Exclamationmarks the animation.
	/// </summary>
	private void ExclamationmarkAnimation()
	{
		// Scale and alpha are reset first, because an earlier run leaves the marks at scale 1.2
		// and alpha 0.
		ExclamationMarkParent.SetActive(true);
		ExclamationMarkParent.transform.localScale = new Vector3(1f, 1f, 1f);
		ExclamationMarkOnAlhaChange(1f);
		// Fades from 1 to 0 over 1 second after a 0.3 second delay. Each frame, iTween sends the
		// current value to the method named in onupdate, so that name must match the method below.
		Hashtable alphaHashtable = iTween.Hash("from", 1f,
                                             "to", 0f,
			                                 "time", 1f,
			                                 "delay", 0.3f,
			                                 "easetype", iTween.EaseType.linear,
			                                 "onupdatetarget", gameObject,
			                                 "onupdate", "ExclamationMarkOnAlhaChange");
		iTween.ValueTo(gameObject, alphaHashtable);

		// Grows the marks to 1.2 over 1.1 seconds, running next to the fade.
		Hashtable scaleHashtable = iTween.Hash("islocal", true,
                                             "scale", new Vector3(1.2f, 1.2f, 1f),
			                                 "time", 1.1f);
		iTween.ScaleTo(ExclamationMarkParent, scaleHashtable);
	}
	
	private void ExclamationMarkOnAlhaChange(float value)
	{
		// Only the alpha changes, so each mark keeps its own colour.
		for(int i = 0; i < ExclamationMarks.Length; i++)
		{
			Color color =ExclamationMarks[i].color;
			color.a = value;
			ExclamationMarks[i].color = color;
		}
	}

	/// <summary>
	/// Lasts the talent hunter animation.
	/// </summary>
	private void LastTalentHunterAnimation()
	{
		// Enlarges the hunter to double size over 0.6 seconds and then sends StepFinished with the
		// value 5 to this object.
		Hashtable scaleHashtableLastStep = iTween.Hash("islocal", true,
                                                     "scale", new Vector3(2f, 2f, 1f),
			                                         "time", 0.6f,
			                                         "oncompletetarget", gameObject,
			                                         "oncomplete", "StepFinished",
			                                         "oncompleteparams", 5);
		iTween.ScaleTo(TalentHunterParent.gameObject, scaleHashtableLastStep);
		
		// The black overlay fades in over 0.4 seconds, so it is fully opaque before the 0.6 second
		// scale finishes.
		BlackOverlay.gameObject.SetActive(true);
		BlackOverlayOnAlphaChange(0f);
		Hashtable blackOverlayTurnOnHashtableLastStep = iTween.Hash("from", 0f,
                                                                  "to", 1f,
			                                                      "time", 0.4f,
			                                                      "easetype", iTween.EaseType.linear,
			                                                      "onupdatetarget", gameObject,
			                                                      "onupdate", "BlackOverlayOnAlphaChange");
		iTween.ValueTo(gameObject, blackOverlayTurnOnHashtableLastStep);
	}
	
	private void BlackOverlayOnAlphaChange(float value)
	{
		// Color is a struct, so it is changed as a copy and written back.
		Color color = BlackOverlay.color;
		color.a = value;
		BlackOverlay.color = color;
	}
	
	public void PlayWhiteOverlayBlink(bool halfBlink = false)
	{
		// A full blink starts at alpha 1 and a half blink at 0.5. Either way it fades to 0 over
		// 0.2 seconds through WhiteOverlayOnAlphaChange.
		var startValue = halfBlink ? 0.5f : 1f;
		WhiteOverlayOnAlphaChange(startValue);
		Hashtable blackOverlayTurnOnHashtableLastStep = iTween.Hash("from", startValue,
		                                                            "to", 0f,
		                                                            "time", 0.2f,
		                                                            "easetype", iTween.EaseType.linear,
		                                                            "onupdatetarget", gameObject,
		                                                            "onupdate", "WhiteOverlayOnAlphaChange");
		iTween.ValueTo(gameObject, blackOverlayTurnOnHashtableLastStep);
	}
	
	private void WhiteOverlayOnAlphaChange(float value)
	{
		Color color = WhiteOverlay.color;
		color.a = value;
		WhiteOverlay.color = color;
	}
	
	public void SkipButtonAction()
	{
		// Tweens are stopped first, so their completion messages cannot run later and move the
		// chain again after the jump.
		StopItween();
		DoAnimation(6);
	}
	
	public void EditSquadButtonAction()
	{
		HUDManager.Instance.HidePopup();
        // The squad screen opens 0.5 seconds after the popup is hidden, through the delay helper
        // running on this component.
        Utils.WaitForSecondsUtils(this, 0.5f, () => 
            MapMenuManager.Instance.SquadButtonClick());
		// Removes the handler added in step 6 so later posts do not touch this button.
		FacebookUnityManager.Instance.OnMessagePostedEvent -= DisableShareButton;
	}

	public void ShareButtonAction()
	{
		// Presses are ignored while a post is still being sent.
		if (FacebookUnityManager.Instance.PostMessageInProgress)
		{
			return;
		}

		if(!alreadyShared)
		{
			// Without a login, the connect popup is shown and nothing is posted. The user has to
			// press the button again after connecting.
			if(!FacebookUnityManager.Instance.IsLoggedIn)
			{
				PopupsManager.Instance.ShowConnectToFBPopup();
				return;
			}
			
			// The team name falls back to "MyTeam" when no saved name exists. The button is greyed
			// out only by the post event handler, not here.
			FacebookMessageController.PostMessagePlayerReveal(newPlayerEntity.Name, SaveLoadManager.Instance.GetString("Save_TeamName","MyTeam"),
				newPlayerEntity.CurrentStars);
			
			VaultManager.Instance.SocialEvent("Share", FacebookUnityManager.Instance.User.FBId, "N/a");
			FlurryUnityManager.Instance.SocialEvent("Share");
		}
	}

	public void DisableShareButton()
	{
		//Change all button to disabled state
		tk2dBaseSprite[] buttonSprites = ShareButton.transform.GetComponentsInChildren<tk2dBaseSprite>();
		foreach(tk2dBaseSprite s in buttonSprites)
		{
			// Half grey at full alpha marks the button as used.
			s.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}

		ShareButton.GetComponent<tk2dBaseSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
		ShareButtonText.text = Localization.instance.Get("ID_BUTTON_RESULT_SHARED_ALREADY");
		ShareButtonText.color = new Color(0.5f, 0.5f, 0.5f, 1f);

		// Disabling the UI item stops it from taking any more presses.
		ShareButton.GetComponent<tk2dUIItem>().enabled = false;
		alreadyShared = true;
	}

	private void EnableShareButton()
	{
		// Undoes DisableShareButton. Step 6 calls it, so each reveal starts with a button that can
		// be pressed.
		tk2dBaseSprite[] buttonSprites = ShareButton.transform.GetComponentsInChildren<tk2dBaseSprite>();
		foreach(tk2dBaseSprite s in buttonSprites)
		{
			s.color = Color.white;
		}
		
		ShareButton.GetComponent<tk2dBaseSprite>().color = Color.white;
		ShareButtonText.text = Localization.instance.Get("ID_NEW_PLAYER_SHARE");
		ShareButtonText.color = Color.white;
		
		ShareButton.GetComponent<tk2dUIItem>().enabled = true;
		// Clearing the flag lets ShareButtonAction post again for the new player.
		alreadyShared = false;
	}
	
	public void ToScoutingButtonAction()
	{
		// Leaves the reveal, then removes the post handler added in step 6.
		NewPlayersController.Instance.BackFromNewPlayerAnimation();

		FacebookUnityManager.Instance.OnMessagePostedEvent -= DisableShareButton;
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
}
