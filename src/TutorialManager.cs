/*
 * Runs a step-by-step tutorial as one singleton. Steps are loaded from a JSON resource into
 * TutorialSteps, and a persisted counter indexes them. ApplyTutorialStep performs the current
 * step's actions, sets up the orb board, shows the coach guide and starts the step's condition
 * handling. Input polling in LateUpdate and the Notify methods called by game screens advance the
 * step through IncreaseTutorialStep once the step's condition is met; it undoes the old actions
 * before applying the new step. Many boolean gates report whether the current step locks a
 * feature, and all of them report unlocked once the tutorial is completed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// IsInitialTutorialCompleted compares against this step index, FinishInitialTutorial writes it
	/// to the save key, and CreateAdditionalStateFromSave only rebuilds a placeholder when the
	/// loaded step is at or beyond it.
	/// </summary>
	const int StepToFinishInitialTutorial = 20;
	
	#region FIELDS

	/// <summary>
	/// Only the first Awake sets this; a later TutorialManager finds it non-null, returns early and
	/// never runs Init.
	/// </summary>
	private static TutorialManager _instance = null;
	
	public static TutorialManager Instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// AllTutorialStadiumsAreUnlocked checks the last tutorial stadium, index TutorialStadiumsCount
	/// - 1, which is 2 with the value 3.
	/// </summary>
	public const int TutorialStadiumsCount = 3;
	/// <summary>
	/// TextValidation keeps a typed character unchanged only when this font can render it; any
	/// other character is converted or dropped.
	/// </summary>
	public tk2dFontData standardFontData;

	private System.Action CoachFirstSpeechEndCallback;
	/// <summary>
	/// These templates are cloned for the segments joining highlighted orbs; the end renderer is
	/// used only for the final segment.
	/// </summary>
	public LineRenderer TutorialLineRenderer, TutorialLineEndRenderer;

	private Rect debugRect = new Rect(0, 0, 30, 20);
	/// <summary>
	/// Most guide placements in showGuide parent the guide instance under this container.
	/// </summary>
	public GameObject Container;
	/// <summary>
	/// Out-of-game guides show this overlay, and hideguide hides it again when outgameOverlay was
	/// set.
	/// </summary>
	public BoardOverlayController Overlay;
    /// <summary>
    /// showGuide sets this for placements that treat the guide as out of game, and hideguide reads
    /// it to decide whether to call Overlay.Hide.
    /// </summary>
    private bool outgameOverlay;

	/// <summary>
	/// SetupOrbs and SetupAndHighlightOrbs set this to true. showGuide resets it to false and
	/// restores true only for an "ingame" guide that has highlighted orbs. When it is true on a
	/// Wait step, showGuide turns orb controls off until the tap.
	/// </summary>
	public bool IsWhileInGameTutorial = true;

    /// <summary>
    /// Filled in order by Init, so a list index is a step number. CreateAdditionalStateFromSave may
    /// replace one entry in place.
    /// </summary>
    public List<TutorialStepEntity> TutorialSteps;
    
    #region STEP_PROPERTIES

    /// <summary>
    /// -1 means the counter has not been read yet; the CurrentStep getter then loads it lazily from
    /// the save key. LoadLastSavedStep sets it back to -1 to force that reload.
    /// </summary>
    private int currentStep = -1;
    /// <summary>
    /// Set when a placeholder step was built from the save. OnLevelWasLoaded clears it and applies
    /// that step once the map scene loads.
    /// </summary>
    bool LoadAdditionalTutorialStep = false;
	
    /// <summary>
    /// The CurrentStep setter sends tutorial events only when the new step is in this list; steps
    /// not listed send nothing.
    /// </summary>
    List<int> metricRelevantSteps = new List<int>()
    {0, 4, 8, 12, 16, 23, 35, 41, 48, 49, 56, 64, 67, 75, 82, 89, 99, 113, 125, 138, 150, 160};

    #endregion
    
    #region OTHER_PROPERTIES

    /// <summary>
    /// Set while a TapDelay invoke is pending so that further taps are ignored; DelayTap clears it.
    /// </summary>
    private bool delayActivated = false;
	
    /// <summary>
    /// Holds the touch keyboard opened for name entry. It is null whenever no entry is pending, and
    /// updateKeyboard does nothing while it is null.
    /// </summary>
    private TouchScreenKeyboard keybord = null;
    /// <summary>
    /// Copy of the entered name taken before the confirmation popup opens, because keybord is set
    /// to null before the popup's callback runs.
    /// </summary>
    private string inputName = string.Empty;

    /// <summary>
    /// The guide currently on screen. Auto-hide timers compare against it so that a timer started
    /// for an older guide does not remove a newer one.
    /// </summary>
    private GameObject currentGuide;

    /// <summary>
    /// NotifyChangePosition sets this and NotifyMoveFinished consumes it. A FinishChangePosition
    /// step therefore advances only on the first finished move after a position change.
    /// </summary>
    bool changedPosition;
	
    /// <summary>
    /// Orbs in highlight order. The first is unlocked for dragging, and their positions form the
    /// finger pointer path and the line segments.
    /// </summary>
    public List<Orb> TutorialHighlightedOrbs;
    public List <LineRenderer> HighlightRenderers;
    /// <summary>
    /// World points, one per highlighted orb, that the looping orbs pointer travels along.
    /// </summary>
    List<Vector3> FingerPointerPath;

    /// <summary>
    /// Last keyboard text seen by updateKeyboard, after validation. A difference from keybord.text
    /// means the player edited the name.
    /// </summary>
    private string TextToChange = string.Empty;

    /// <summary>
    /// The looping pointer over highlighted orbs. DisableOrbsFingerPointer stops and destroys it.
    /// </summary>
    private TutorialFingerPointerController orbsPointer;
    /// <summary>
    /// While true, the move and fade callbacks keep restarting the pointer loop; clearing it ends
    /// the loop at the next callback.
    /// </summary>
    private bool DoPointerMoveOnPath = false;

    /// <summary>
    /// Pointer attached to a stadium on the map, removed by DeleteStadiumPointer.
    /// </summary>
    private TutorialFingerPointerController currentMapPointer;
    /// <summary>
    /// Newest pointer made by CreateFingerPointer; HidePointer destroys it when the step advances.
    /// </summary>
    private TutorialFingerPointerController currentPointer;

    #endregion

    #endregion
    
    #region PROPERTIES

    /// <summary>
    /// CheckDailyReward and CheckPlayerReward set these to false when they register their map
    /// callbacks.
    /// </summary>
    private bool _tutorialDailyRewardsChecked = true;
    private bool _tutorialPlayerRewardsChecked = true;

    /// <summary>
    /// Only the first instance registers itself and loads the steps.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
        {
            return;
        }

        _instance = this;
        _instance.Init();
    }

    void OnGUI()
    {
    }

    /// <summary>
    /// Loads the tutorial_data text asset and decodes it with MiniJSON. The root must be a JSON
    /// array: otherwise the cast yields null and the loop throws. Each element is a Hashtable
    /// converted into one TutorialStepEntity, so array position equals step number.
    /// </summary>
    private void Init()
    {
        TutorialSteps = new List<TutorialStepEntity>();
        string json = Resources.Load<TextAsset>("DefaultJsonFiles/tutorial_data").text;
        ArrayList steps = MiniJSON.JsonDecode(json) as ArrayList;

        for (int i = 0; i < steps.Count; i++)
        {
            TutorialSteps.Add(TutorialStepEntity.CreateFromJSON(steps[i] as Hashtable));
        }
    }

    #region COMPLETED_TUTORIAL_CHECK_METHODS
    /// <summary>
    /// The last list entry acts as the finished state and is never applied. With 170 entries, the
    /// tutorial counts as completed once CurrentStep reaches 169. The cheat flag forces completion.
    /// Reading this can trigger the lazy load in CurrentStep.
    /// </summary>
    public bool TutorialIsCompleted
    {
        get
        {
			return CurrentStep >= TutorialSteps.Count - 1 || ParametersManager.Instance.TutorialDisabledCheat;
        }
    }
	
    /// <summary>
    /// Same test against the fixed step 20: a counter of 20 or more, or the cheat flag, means the
    /// initial part is done.
    /// </summary>
    public bool IsInitialTutorialCompleted
    {
        get
        {
            return CurrentStep >= StepToFinishInitialTutorial || ParametersManager.Instance.TutorialDisabledCheat;
        }
    }
    #endregion
    
    /// <summary>
    /// Runs once, when the counter is first loaded from the save. For a loaded step at or past 20
    /// and before the finished state, it swaps that step's entry for a placeholder whose actions
    /// are all TutorialStepAction.Count, which no performTutorialAction case handles. The
    /// placeholder's Wait condition and 0.4 s TimeToHide make it advance on its own. currentStep is
    /// already set when this runs, so the CurrentStep reads inside it do not recurse into the
    /// loader.
    /// </summary>
    private void CreateAdditionalStateFromSave(int step)
    {
        // No more tutorial on the 20th step
        if (currentStep < StepToFinishInitialTutorial)
        {
            return;   
        }

        if (this.CurrentStep >= this.TutorialSteps.Count - 1) 
        {
            return;
        }

        TutorialStepEntity entity = new TutorialStepEntity();
        entity.TutorialAction = TutorialStepAction.Count;
        entity.TutorialAction2 = TutorialStepAction.Count;
        entity.TutorialActions = new TutorialStepAction[1];
        entity.TutorialActions[0] = TutorialStepAction.Count;
        entity.Condition = TutorialStepCondition.Wait;
        entity.TimeToHide = 0.4f;

        // Overwrites the loaded entry, so the JSON actions of the saved step are not replayed
        // after a restart; the step after it is applied normally.
        TutorialSteps[step] = entity;

        // The step is not applied here; the map scene load applies it.
        LoadAdditionalTutorialStep = true;
    }

    void HackData()
    {

    }

    /// <summary>
    /// Only a load of the map scene applies the pending placeholder step, and the flag is cleared
    /// first so that it runs once.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName != "MapScene")
        {
            return;
        }

        if (LoadAdditionalTutorialStep)
        {
            LoadAdditionalTutorialStep = false;
            ApplyTutorialStep();
        }
    }

    /// <summary>
    /// The getter loads lazily. On first access it reads the save key, defaulting to -1. A result
    /// of -1 means a new player, so it starts at 0, sends the tutorial-start report and saves 0.
    /// Either way, CreateAdditionalStateFromSave then gets a chance to rebuild state for a resumed
    /// game.
    /// </summary>
    public int CurrentStep
    {
        get
        {
            if(currentStep == -1)
            {
                currentStep = SaveLoadManager.Instance.GetInt("TutorialStepPrefix", -1);

                if(currentStep == -1)
                {
                    currentStep = 0;
					
					SwrveManager.Instance.ReportTutorialStart();

                    SaveLoadManager.Instance.SetInt("TutorialStepPrefix", currentStep);
                }
                CreateAdditionalStateFromSave(currentStep);
            }

            return currentStep;
        }
        // The setter does not persist. Only SaveCurrentStep, FinishInitialTutorial,
        // SaveNextSavingStep and the first-load path write the save key. Setting 4 sends events
        // because 4 is listed; setting 5 sends none.
        set
        {
            currentStep = value;

			if ( this.metricRelevantSteps.Contains(this.currentStep) )
			{
				VaultManager.Instance.Tutorial("TutorialStep" + currentStep.ToString());
				FlurryUnityManager.Instance.Tutorial(currentStep.ToString());
				SwrveManager.Instance.ReportTutorial(currentStep);
			}
        }
    }

    #region SPECIFIC_STEP_BAHAVIOURS

    /// <summary>
    /// Every boost is locked on a BlockBoostsButtons step. On a Force_UseBoostN step, every boost
    /// except the forced one is locked. For example, on a Force_UseBoost2 step a Shuffle request
    /// fails the first check, then matches Force_UseBoost2 with a different type and returns true;
    /// an ExtraTime request passes all checks and returns false.
    /// </summary>
    public bool BoostIsLockedInTutorial(PowerUpType powerupType)
    {
        if (this.TutorialIsCompleted)
        {
            return false;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.BlockBoostsButtons))
        {
            return true;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Force_UseBoost1) && powerupType != PowerUpType.Shuffle)
        {
            return true;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Force_UseBoost2) && powerupType != PowerUpType.ExtraTime)
        {
            return true;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Force_UseBoost3) && powerupType != PowerUpType.MagicSkill)
        {
            return true;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Force_UseBoost4) && powerupType != PowerUpType.Whistle)
        {
            return true;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Force_UseBoost5) && powerupType != PowerUpType.RedCard)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// These gates share one pattern: unlocked once the tutorial is completed, otherwise locked
    /// exactly when any of the current step's three action slots holds the matching action.
    /// </summary>
    public bool SurrenderIsLocked
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return false;
            }

            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.SurrenderOptionLocked))
            {
                return true;
            }

            return false;
        }
    }
    
    public bool PauseMenuIsLocked
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return false;
            }
		
            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.BlockPauseMenu))
            {
                return true;
            }

            return false;
        }
    }

    public bool HideMatchIntroLowerContent
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return false;
            }
		
            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.HideLowerCoachOnMatchIntro))
            {
                return true;
            }

            return false;
        }
    }

    public bool BlockExtraTimePowerupButton
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return false;
            }
		
            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Block_ExtraTimePowerupButton))
            {
                return true;
            }

            return false;
        }
    }

    public bool BlockStadiumAnimation
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return false;
            }
		
            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Force_DontShowStadiumAnimation))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// This gate is inverted: buildings stay available unless the current step carries
    /// BlockAllBuildingsButtons.
    /// </summary>
    public bool BuildingsButtonsAvailable
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return true;
            }

            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.BlockAllBuildingsButtons))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Only the first step that names the building counts. Before that step the building is locked,
    /// after it the building is unlocked, and on that step it stays locked only while the step runs
    /// the unlock animation. For example, with the building named at step 30: step 29 is locked,
    /// step 30 with ShowBuildingUnlockAnimation is locked, and step 31 is unlocked. A building that
    /// no step names stays locked, and there is no completion check.
    /// </summary>
    public bool BuildingIsLocked(TutorialUnlockBuilding building)
    {
        for (int i = 0; i < this.TutorialSteps.Count; i++)
        {
            if (this.TutorialSteps[i].BuildingToUnlock == building)
            {
                if (this.CurrentStep > i)
                {
                    return false;
                }
                else if (this.CurrentStep == i)
                {
                    if (this.StepContainsAction(i, TutorialStepAction.ShowBuildingUnlockAnimation))
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        return true;
    }
		
	/// <summary>
	/// Stadiums unlock in order, so this checks only the last tutorial stadium.
	/// </summary>
	public bool AllTutorialStadiumsAreUnlocked
	{
		get
		{
			if (this.TutorialIsCompleted)
			{
				return true;
			}

		    if (StadiumIsLocked(TutorialStadiumsCount - 1))
		    {
		        return false;
		    }

		    return true;
		}
	}

    /// <summary>
    /// A stadium counts as unlocked when any step strictly before the current one carried its
    /// unlock action; the current step itself does not count. For example, with
    /// Force_UnlockStadium_2 at step 40, stadium 1 is locked at step 40 and unlocked at step 41. An
    /// index outside 0 to 3 keeps the stadium 1 action as its default.
    /// </summary>
    public bool StadiumIsLocked(int stadiumIndex)
    {
		TutorialStepAction lockAction = TutorialStepAction.Force_UnlockStadium_1;
        switch (stadiumIndex)
        {
            case 0:
				lockAction = TutorialStepAction.Force_UnlockStadium_1;
                break;
            case 1:
				lockAction = TutorialStepAction.Force_UnlockStadium_2;
                break;
            case 2:
				lockAction = TutorialStepAction.Force_UnlockStadium_3;
                break;
            case 3:
				lockAction = TutorialStepAction.Force_UnlockStadium_4;
                break;
        }

        for (int i = 0; i < this.CurrentStep; i++)
        {
            if (this.StepContainsAction(i, lockAction))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Tells the surrender flow whether it may roll back to the saved step through
    /// LoadLastSavedStep.
    /// </summary>
    public bool SurrenderLoadLastSavedStepIsAvailable
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return false;
            }
		
            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.SurrenderLoadLastSavedStep))
            {
                return true;
            }

            return false;
        }
    }

	/// <summary>
	/// The next CurrentStep read reloads the counter from the save key. Because the setter never
	/// saves, this can move the tutorial back to the last saved step, and it runs
	/// CreateAdditionalStateFromSave again.
	/// </summary>
	public void LoadLastSavedStep()
    {
        this.currentStep = -1;
    }

    public bool BlockOrbsAfterValidMove
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return false;
            }
		
            if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.BlockOrbsAfterValidMove))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Checks the two single action slots first, then the optional array, which may be null. step
    /// must be a valid index into TutorialSteps.
    /// </summary>
    private bool StepContainsAction(int step, TutorialStepAction action)
    {
        if (this.TutorialSteps[step].TutorialAction == action || this.TutorialSteps[step].TutorialAction2 == action)
        {
            return true;
        }

        if (this.TutorialSteps[step].TutorialActions != null)
        {
            for (int i = 0; i < this.TutorialSteps[step].TutorialActions.Length; i++) 
            {
                if (this.TutorialSteps[step].TutorialActions[i] == action)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same three-slot check as StepContainsAction, written inline for
    /// Force_StopAfterMatchFinished: a step holding that action stops the flow after the match.
    /// </summary>
    public bool GoFurtherAfterMatchFinished
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return true;
            }

            if (this.TutorialSteps[this.CurrentStep].TutorialAction == TutorialStepAction.Force_StopAfterMatchFinished || this.TutorialSteps[this.CurrentStep].TutorialAction2 == TutorialStepAction.Force_StopAfterMatchFinished)
            {
                return false;
            }

            if (this.TutorialSteps[this.CurrentStep].TutorialActions != null)
            {
                for (int i = 0; i < this.TutorialSteps[this.CurrentStep].TutorialActions.Length; i++) 
                {
                    if (this.TutorialSteps[this.CurrentStep].TutorialActions[i] == TutorialStepAction.Force_StopAfterMatchFinished)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Three-slot check for Force_DontShowResultScreen; the result screen is shown unless the
    /// current step holds it.
    /// </summary>
    public bool ResultScreenIsAvailable
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return true;
            }

            if (this.TutorialSteps[this.CurrentStep].TutorialAction == TutorialStepAction.Force_DontShowResultScreen || this.TutorialSteps[this.CurrentStep].TutorialAction2 == TutorialStepAction.Force_DontShowResultScreen)
            {
                return false;
            }

            if (this.TutorialSteps[this.CurrentStep].TutorialActions != null)
            {
                for (int i = 0; i < this.TutorialSteps[this.CurrentStep].TutorialActions.Length; i++) 
                {
                    if (this.TutorialSteps[this.CurrentStep].TutorialActions[i] == TutorialStepAction.Force_DontShowResultScreen)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Three-slot check for Force_BlockLevelUpPopup; the level-up popup is allowed unless the
    /// current step holds it.
    /// </summary>
    public bool LevelUpPopupIsAvailable
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return true;
            }

            if (this.TutorialSteps[this.CurrentStep].TutorialAction == TutorialStepAction.Force_BlockLevelUpPopup || this.TutorialSteps[this.CurrentStep].TutorialAction2 == TutorialStepAction.Force_BlockLevelUpPopup)
            {
                return false;
            }

            if (this.TutorialSteps[this.CurrentStep].TutorialActions != null)
            {
                for (int i = 0; i < this.TutorialSteps[this.CurrentStep].TutorialActions.Length; i++) 
                {
                    if (this.TutorialSteps[this.CurrentStep].TutorialActions[i] == TutorialStepAction.Force_BlockLevelUpPopup)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// The top bar opens together with the shop building, so this follows that building's lock
    /// state.
    /// </summary>
    public bool TopBarButtonsAvailable
    {
        get
        {
            if (this.TutorialIsCompleted)
            {
                return true;
            }

            return !this.BuildingIsLocked(TutorialUnlockBuilding.Unlock_ShopBuilding);
        }
    }

    #endregion
    
    #endregion
    
    #region STEP_MANIPULATION_METHODS

    /// <summary>
    /// The order of steps matters here.
    /// </summary>
    public void IncreaseTutorialStep()
    {
        // Captured before advancing so the end report fires only on the call that makes the
        // tutorial complete.
        bool r_tutorialIsComplete = this.TutorialIsCompleted;

        // The undo runs while CurrentStep still points at the old step, so each action the old
        // step applied gets reverted.
        this.undoTutorialAction(this.TutorialSteps[this.CurrentStep].TutorialAction);
        this.undoTutorialAction(this.TutorialSteps[this.CurrentStep].TutorialAction2);
        
        if (this.TutorialSteps[this.CurrentStep].TutorialActions != null)
        {
            for (int i = 0; i < this.TutorialSteps[this.CurrentStep].TutorialActions.Length; i++)
            {
                this.undoTutorialAction(this.TutorialSteps[this.CurrentStep].TutorialActions[i]);
            }
        }

        this.HidePointer();

        // Advancing does not save; only the completion branch below persists the counter.
        this.CurrentStep++;

        // On the transition to completion, ApplyTutorialStep returns at once because the finished
        // state is never applied.
        this.ApplyTutorialStep();

        if (this.TutorialIsCompleted)
        {
            this.SaveCurrentStep();
            
            if (!r_tutorialIsComplete)
            {
				SwrveManager.Instance.ReportTutorialEnd();
            }
        }

		// The map may not be loaded, for example during a match; building locks are refreshed only
		// when it is.
		if (MapMenuManager.Instance != null)
		{
			MapMenuManager.Instance.CheckLockedBuildings();
		}
    }

    /// <summary>
    /// Writes step 20 to the save key whatever the in-memory step is. A restart then loads 20, and
    /// because 20 is not below the threshold, CreateAdditionalStateFromSave replaces step 20 with
    /// the placeholder.
    /// </summary>
    public void FinishInitialTutorial()
    {
        SaveLoadManager.Instance.SetInt("TutorialStepPrefix", StepToFinishInitialTutorial);
    }

    /// <summary>
    /// Persists the in-memory counter; the Save_TutorialProgress action calls this.
    /// </summary>
    public void SaveCurrentStep()
    {
        SaveLoadManager.Instance.SetInt("TutorialStepPrefix", CurrentStep);
    }

    #endregion

    /// <summary>
    /// Sets the board first, then runs the step's actions in slot order, then shows the guide, and
    /// only then handles the condition. A GoFurther step advances inside this call, so a chain of
    /// GoFurther steps runs through in one call.
    /// </summary>
    public void ApplyTutorialStep()
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        // A result-screen step is skipped without showing anything when the player is logged in
        // through FacebookUnityManager.
        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.DoSomethingOnResultScreen && FacebookUnityManager.Instance.IsLoggedIn)
        {
            this.NotifyTutorialStep(TutorialStepCondition.DoSomethingOnResultScreen);
            return;
        }

        this.showTutorialOrbs();

        this.performTutorialAction(this.TutorialSteps[this.CurrentStep].TutorialAction);
        this.performTutorialAction(this.TutorialSteps[this.CurrentStep].TutorialAction2);

        if (this.TutorialSteps[this.CurrentStep].TutorialActions != null)
        {
            for (int i = 0; i < this.TutorialSteps[this.CurrentStep].TutorialActions.Length; i++)
            {
                this.performTutorialAction(this.TutorialSteps[this.CurrentStep].TutorialActions[i]);
            }
        }

        this.showGuide(this.TutorialSteps[this.CurrentStep].CoachTextLocID, this.TutorialSteps[this.CurrentStep].FramePosition);
        
        // ChooseName opens the keyboard, and updateKeyboard drives the rest of the name entry.
        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.ChooseName)
        {
            this.ChooseName();
        }

        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.Wait)
        {
            this.WaitInSeconds();
        }

        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.GoFurther)
        {
            this.NotifyTutorialStep(TutorialStepCondition.GoFurther);
        }
    }

    /// <summary>
    /// A TimeToHide of -1 means the step waits only for a tap. Otherwise the step notifies Wait
    /// after the delay. The captured step number stops a late timer from advancing: if a tap
    /// already moved the tutorial from step 12 to 13, a timer started at 12 finds 13 and does
    /// nothing.
    /// </summary>
    private void WaitInSeconds()
    {
        if (this.TutorialSteps[this.CurrentStep].TimeToHide != -1)
        {
            int r_waitStep = this.CurrentStep;
            Utils.WaitForSecondsUtils(this, this.TutorialSteps[this.CurrentStep].TimeToHide, () => {
                if (this.CurrentStep == r_waitStep)
                {
                    this.NotifyTutorialStep(TutorialStepCondition.Wait);
                }
            });
        }
    }

	/// <summary>
	/// Touches are blocked on every Wait step until the tutorial is complete, so a tap can only
	/// advance the step.
	/// </summary>
	public bool TutorialBlocked2DTkTouches
	{
		get
		{
			if (this.TutorialIsCompleted) 
			{
				return false;
			}

			if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.Wait) 
			{
				return true;
			}

			return false;
		}
	}

    /// <summary>
    /// LateUpdate polls this every frame, and only Wait steps react to input. Step 0 is ignored
    /// outside a match, and nothing happens while the game is paused. A mouse-down advances at
    /// once, or after 0.1 s on a TapDelay step.
    /// </summary>
    public void CheckConditions()
    {
        switch (TutorialSteps[CurrentStep].Condition)
        {
            case TutorialStepCondition.Wait:
                {
                    if (GameManager.Instance == null && this.CurrentStep == 0)
                    {
                        break;
                    }

                    if (GameManager.Instance != null && GameManager.Instance.IsGamePaused)
                    {
                        break;
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        // Taps arriving during the pending delay are dropped, so one tap advances
                        // only one step.
                        if (this.delayActivated)
                        {
                            break;
                        }

                        if (StepContainsAction(CurrentStep, TutorialStepAction.TapDelay))
                        {
                            this.delayActivated = true;
                            Invoke("DelayTap", 0.1f);
                        }
                        else
                        {
                            Debug.LogError("CheckConditions tap ");
                            // The flag is read before IncreaseTutorialStep because afterwards
                            // CurrentStep points at the next step.
                            bool r_turnOnAvailabilityAfterCondition = this.TutorialSteps[this.CurrentStep].TurnOnAvailabilityAfterCondition;
                            this.hideguide();
                            this.IncreaseTutorialStep();

                            if (r_turnOnAvailabilityAfterCondition)
                            {
                                // Orb input is handed back to the player after the step that asked
                                // for it.
                                OrbsManager.Instance.TurnOnAvailability(false);
                                this.IsWhileInGameTutorial = false;
                            }
                        }
                    }

                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Runs through Invoke after the 0.1 s TapDelay. It repeats the tap branch, reading the flag of
    /// the step that is current at invoke time, and clears the guard last.
    /// </summary>
    private void DelayTap()
    {
        bool r_turnOnAvailabilityAfterCondition = this.TutorialSteps[this.CurrentStep].TurnOnAvailabilityAfterCondition;
        this.hideguide();
        this.IncreaseTutorialStep();

        if (r_turnOnAvailabilityAfterCondition)
        {
            OrbsManager.Instance.TurnOnAvailability(false);
            this.IsWhileInGameTutorial = false;
        }
        this.delayActivated = false;
    }

    /// <summary>
    /// The keyboard opens only before step 20. Afterwards keybord stays null, so updateKeyboard
    /// ignores it.
    /// </summary>
    public void ChooseName()
    {
        this.keybord = null;

        if (!Instance.IsInitialTutorialCompleted)
        {
            this.keybord = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NamePhonePad, false, false, false);
        }
    }

    /// <summary>
    /// Trims the name to 10 characters, then keeps each character the font can render. Any other
    /// character is replaced by its simplified form, or dropped when the conversion returns
    /// char.MinValue. A 12-character name keeps its first 10, and any of those without a renderable
    /// form are removed, so the result can be shorter than 10.
    /// </summary>
    private void TextValidation()
    {
        if (!string.IsNullOrEmpty(this.TextToChange) && this.TextToChange.Length > 10)
        {
            this.TextToChange = this.TextToChange.Substring(0, 10);
        }
        if (!string.IsNullOrEmpty(this.TextToChange))
        {
            string result = string.Empty;

            for (int i = 0; i < this.TextToChange.Length; i++)
            {
                if (Utils.DoesFontIncludeCharacter(this.standardFontData, this.TextToChange[i]))
                {
                    result += this.TextToChange[i];
                }
                else
                {
                    char convertedCharacter = Utils.ConvertCharacterToSimplified(this.TextToChange[i]);
                    if (convertedCharacter != char.MinValue)
                    {
                        result += convertedCharacter;
                    }
                }
            }

            this.TextToChange = result;
        }
    }

    /// <summary>
    /// Called each frame while the tutorial runs, and does nothing when keybord is null. The
    /// branches are checked in order: text edited, done with a name, done blank, and keyboard
    /// dismissed. An edit is validated and written back, so the next frame sees equal text and can
    /// reach the later branches.
    /// </summary>
    private void updateKeyboard()
    {
        if (this.keybord != null)
        {
            if (this.TextToChange != this.keybord.text)
            {
                this.TextToChange = this.keybord.text;

                this.TextValidation();

                this.keybord.text = this.TextToChange;
            }
            else if (this.keybord.done && !string.IsNullOrEmpty(this.keybord.text) && keybord.text.Replace(" ", string.Empty).Length > 0 && !this.keybord.active)
            {
                this.inputName = this.keybord.text;
                this.hideguide();
                // Confirming saves the name under Save_TeamName and advances through
                // NotifyChooseName. Going back calls ApplyTutorialStep again, which shows the
                // guide and reopens the keyboard through the ChooseName condition.
                PopupsManager.Instance.ShowConfirmationGenericPopup(this.keybord.text, Localization.instance.Get("ID_TUTORIAL_TEXT_11"), Localization.instance.Get("ID_TUTORIAL_BUTTON_BACK"), Localization.instance.Get("ID_TUTORIAL_BUTTON_CONFIRM"), (result) =>
                    {
                        if (result)
                        {
                            SaveLoadManager.Instance.SetString("Save_TeamName", this.inputName);
                            this.NotifyChooseName(this.inputName);
                        }
                        else
                        {
                            this.ApplyTutorialStep();
                        }
                    }, switchOptions: false);
                // Cleared before the popup is answered, so the branches above do not run again
                // during the popup.
                this.keybord = null;
            }
            else if (this.keybord.done && (string.IsNullOrEmpty(this.keybord.text) || keybord.text.Replace(" ", string.Empty).Length == 0) && !this.keybord.active)
            {
                // Finishing with an empty or blank name simply reopens the keyboard.
                this.ChooseName();
            }
            else if (!TouchScreenKeyboard.visible && !this.keybord.active)
            {
                // Closing the keyboard without finishing also reopens it.
                this.ChooseName();
            }
        }
    }
    /// <summary>
    /// A step without Orbs leaves the board alone. With Orbs but no Highlighted, the board is only
    /// rearranged. With highlighted orbs, availability is turned off first, and then the chosen
    /// orbs are highlighted.
    /// </summary>
    private void showTutorialOrbs()
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        if (string.IsNullOrEmpty(this.TutorialSteps[this.CurrentStep].Orbs))
        {
            return;
        }

        if (string.IsNullOrEmpty(this.TutorialSteps[this.CurrentStep].Highlighted))
        {
            this.SetupOrbs(this.TutorialSteps[this.CurrentStep].Orbs);
        }
        else
        {
            if (OrbsManager.Instance != null)
            {
                OrbsManager.Instance.TurnOffAvailability(true, true);
            }
            this.SetupAndHighlightOrbs(this.TutorialSteps[this.CurrentStep].Orbs, this.TutorialSteps[this.CurrentStep].Highlighted);
        }
    }

    /// <summary>
    /// OrbsPreposition holds 6 rows joined by '+', each with at least 7 single-digit characters.
    /// Digit x of row y lands in [y, x], so "0123456+..." puts 3 at [0, 3]. Returns null when the
    /// tutorial is done or the step has no preposition. Fewer rows, shorter rows or non-digit
    /// characters throw.
    /// </summary>
    public int[,] SpecificPrePositionnedBoard()
    {
        if (this.TutorialIsCompleted)
        {
            return null;
        }

        if (string.IsNullOrEmpty(this.TutorialSteps[this.CurrentStep].OrbsPreposition))
        {
            return null;
        }

        string orbsSetup = this.TutorialSteps[this.CurrentStep].OrbsPreposition;
        int[,] preposition = new int[6, 7];
        string[] spl = orbsSetup.Split('+');

        for (int y = 0; y < 6; y++)
        {
            for (int x = 0; x < 7; x++)
            {
                preposition[y, x] = int.Parse(spl[y][x].ToString());
            }
        }

        return preposition;
    }

    /// <summary>
    /// The saved keys are deleted first, and the managers reload afterwards so their in-memory
    /// values match the deleted saves.
    /// </summary>
    void BaseReset()
    {
        ES2.Delete("Energy");
        ES2.Delete("EnergyDate");

        ES2.Delete("HardCurrency");
        ES2.Delete("SoftCurrency");

        ES2.Delete("PVPEnergy");
        ES2.Delete("PVPEnergyDate");

        ES2.Delete("XpKey");

        EnergyManager.Instance.LoadFromSave();
        ParametersManager.Instance.LoadParameters();
        XpLevelManager.Instance.Load();
    }

    #region SAVE_INSTANTIATION_METHODS

    /// <summary>
    /// Saves the index of the first step at or after the current one that holds
    /// Save_TutorialProgress in any slot. A restart then resumes there instead of at the current
    /// step. For example, at step 30 with the next save step at 34, the key becomes 34. If no such
    /// step follows, nothing is written.
    /// </summary>
    void SaveNextSavingStep()
    {
        if (this.TutorialIsCompleted)
            {return;}

        for (int i = this.CurrentStep; i < this.TutorialSteps.Count; i++)
        {
            if (this.TutorialSteps[i].TutorialAction == TutorialStepAction.Save_TutorialProgress || this.TutorialSteps[i].TutorialAction2 == TutorialStepAction.Save_TutorialProgress)
            {
                SaveLoadManager.Instance.SetInt("TutorialStepPrefix", i);
                return;
            }

            if (this.TutorialSteps[i].TutorialActions != null)
            {
                for (int j = 0; j < this.TutorialSteps[i].TutorialActions.Length; j++)
                {
                    if (this.TutorialSteps[i].TutorialActions[j] == TutorialStepAction.Save_TutorialProgress)
                    {
                        SaveLoadManager.Instance.SetInt("TutorialStepPrefix", i);
                        return;
                    }
                }
            }
        }
    }
    #endregion
	
	/// <summary>
	/// Counts unevolved MidFieldOffense players in the inventory and adds MIDOFF2 players until
	/// there are 2. With 1 present it adds 1; with 3 present it adds none. The inventory is saved
	/// and the formation reinitialized in every case.
	/// </summary>
	private void CheckPlayerInventoryBeforeTraining()
	{
        string playerID = "MIDOFF2";
        PitchPosition position = PitchPosition.MidFieldOffense;
        int requiredPlayers = 2;

        int playersInInventoryCount = 0;
        List<int> SelectedIndex  = new List<int>();
        foreach (KeyValuePair<int, PlayerEntity> kvp in FormationManager.Instance.GlobalInventory)
        {
            if (kvp.Value.PlayerType == position && kvp.Value.EvolutionLevel == 0)
            {
                playersInInventoryCount++;
            }
        }

        if (playersInInventoryCount < requiredPlayers)
        {
            for (int i = 0; i < requiredPlayers - playersInInventoryCount; i++)
            {
                PlayerEntity playerToAdd = GameGlobals.CreateEntityBasingOnID(playerID, true, 0);
                GameGlobals.AddNewPlayerToInventory(playerToAdd);
            }
        }

        FormationManager.Instance.SaveCurrentGameInventory();
        FormationManager.Instance.ReinitializeFormationManager();
    }
    
	/// <summary>
	/// Acts only on a StartTrainingEvolvePlayer step: it stores the player id and advances.
	/// </summary>
	public void SaveEvolvedPlayerID(int id)
	{
        if (!this.TutorialIsCompleted && this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.StartTrainingEvolvePlayer)
        {
            this.EvolvedPlayerId = id;
            this.NotifyTutorialStep(TutorialStepCondition.StartTrainingEvolvePlayer, true);
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs, so it survives restarts; -1 means no id has been stored.
    /// </summary>
    private int EvolvedPlayerId
	{
		set { PlayerPrefs.SetInt("TutEvolvedPlayerID", value); }
		get { return PlayerPrefs.GetInt("TutEvolvedPlayerID", -1); }
        
    }

    /// <summary>
    /// Acts only when the first MidFieldOffense player of the selected formation has no skill (None
    /// or Count). It makes sure an evolved MIDOFF2 player exists, creating one at evolution level 1
    /// when the stored id is not in the inventory. It then puts that player into slot 3 and moves
    /// the previous player to slot 7.
    /// </summary>
    private void CheckPlayerFormationAfterTraining()
    {
        int currentPosition = 3;
        if (FormationManager.Instance.GetSelectedFormation.Players[PitchPosition.MidFieldOffense][0].Skill == PlayerSkillType.None
            || FormationManager.Instance.GetSelectedFormation.Players[PitchPosition.MidFieldOffense][0].Skill == PlayerSkillType.Count)
        {
            bool alreadyAdded = false;
            foreach (KeyValuePair<int, PlayerEntity> kvp in FormationManager.Instance.GlobalInventory)
            {
                if (kvp.Value.ID == this.EvolvedPlayerId)
                {
                    alreadyAdded = true;
                }
            }
            
            if (!alreadyAdded)
            {
                PlayerEntity evolvedPlayer = GameGlobals.CreateEntityBasingOnID("MIDOFF2", true, 0);
                evolvedPlayer.EvolutionLevel = 1;
                evolvedPlayer.RefreshPlayerAfterEvolve();
                this.EvolvedPlayerId = evolvedPlayer.ID;
                GameGlobals.AddNewPlayerToInventory(evolvedPlayer);
                FormationManager.Instance.SaveCurrentGameInventory();
                FormationManager.Instance.ReinitializeFormationManager();
            }
            
            int currentLane = 1;
            // The target slot is 5 * currentLane + currentPosition - currentLane, which is 5 + 3 -
            // 1 = 7. The old player is moved to slot 7 before the evolved player takes slot 3.
            FormationManager.Instance.ChangePlayerInFormation(FormationManager.Instance.SelectedFormation, 5 * currentLane + currentPosition - currentLane, FormationManager.Instance.GetSelectedFormation.Players[PitchPosition.MidFieldOffense][0].ID);
            FormationManager.Instance.ChangePlayerInFormation(FormationManager.Instance.SelectedFormation, currentPosition, this.EvolvedPlayerId);
            FormationManager.Instance.ReinitializeFormationManager();
        }
    }
    #region PERFORM_TUTORIAL_ACTION_METHOD

    /// <summary>
    /// Does nothing once the tutorial is complete. An action without a case here, including Count,
    /// is ignored. Most cases show a mask or a pointer that undoTutorialAction reverts when the
    /// step advances; others set static flags read by other screens.
    /// </summary>
    private void performTutorialAction(TutorialStepAction action)
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        switch (action)
        {
            case TutorialStepAction.ResetAll:
                this.BaseReset();
                break;
            // Disables the UI items and makes the sprites fully transparent on the elements locked
            // for the kick-off step, then points at the kick-off button.
            case TutorialStepAction.Force_KickOff:
                this.toggleObjectsActivity(MapMenuManager.Instance.MatchIntroPopup.Tutorial_ElementsToLockOnKickOffStep, false);
                this.CreateFingerPointer(MatchIntroMenuManager.Instance.KickOffFingerPointerShadow.transform, FingerPointerType.right);
                break;
            case TutorialStepAction.Force_CoinTossWin:
                CoinsController.ForceCoinRotationWin = true;
                break;
            case TutorialStepAction.Highlight_Yellow:
                GameManager.Instance.PlayersController.CurrentPlayerHUDController.TutorialSkillShine.StartTutorialGlowAnimation();
                break;
            case TutorialStepAction.Unlock_AllOrbsAndTurnTutorialMatchRequirement:
                Instance.IsWhileInGameTutorial = false;
                Instance.TutorialHighlightedOrbs = null;
                OrbsManager.Instance.ToggleLockState(false);
                break;
            case TutorialStepAction.Force_WinningScore:
                GameManager.IsForcedWinningScore = true;
                break;
            case TutorialStepAction.Force_NewPlayersBuilding:
                MapMenuManager.Instance.AllowScroll(false);
                this.CreateFingerPointer(MapMenuManager.Instance.NewPlayersBuilding.transform, FingerPointerType.bottom);
                break;
            case TutorialStepAction.Force_UseSilverPass:
                MapMenuManager.Instance.NewPlayers.scoutingPassItems[1].TutorialMask.SetActive(true);
                this.CreateFingerPointer(MapMenuManager.Instance.NewPlayers.scoutingPassItems[1].BuyButtonContent.transform, FingerPointerType.top);
                break;
            case TutorialStepAction.Force_ScoutingPassScoutingTab:
                NewPlayersController.currentlySelectedTab = 0;
                break;
            // Grants a silver pass only when the player has none, so applying the step again does
            // not stack passes.
            case TutorialStepAction.Add_ScoutingPassSilver:
				if (ParametersManager.Instance.ScoutingSilverCurrency <= 0)
                {
					ParametersManager.Instance.AddScoutingSilverCurrency(1);
                }
                break;
            case TutorialStepAction.Force_ScrollToMapBuildings:
                MapMenuManager.Instance.ScrollToBuildingsOnMap();
                break;
            case TutorialStepAction.Force_SquadManagementBuilding:
                MapMenuManager.Instance.AllowScroll(false);
                this.CreateFingerPointer(MapMenuManager.Instance.SquadBuilding.transform, FingerPointerType.bottom);
                break;
            case TutorialStepAction.Force_PressOnhighlightedPlayerInSquad:
                List<int> pos = new List<int>();
                for (int i = 0; i < FormationManager.Instance.GetSelectedInventory.Count; i++)
                {
                    PlayerEntity player = FormationManager.Instance.GetSelectedInventory[i];

                    pos.Add((int)GameGlobals.OrbColorToPitchPosition(player.MajorStat.Orb));
                }
                // Targets the lane matching the green orb colour and its first secondary child.
                // The mask and pointer appear only when that child is an empty portrait.
                SquadMiniPortraitsLaneController lane = MapMenuManager.Instance.Squad.FieldController.PitchLanes[(int)GameGlobals.OrbColorToPitchPosition(OrbColor.Green)];

                if (lane.ContainerSecondary != null && lane.ContainerSecondary.transform.childCount > 0)
                {
                    SquadEmptyMiniPortraitController emptySquadPortrait = lane.ContainerSecondary.transform.GetChild(0).GetComponent<SquadEmptyMiniPortraitController>();
                    if (emptySquadPortrait != null)
                    {
                        emptySquadPortrait.TutorialMask.SetActive(true);
                        // The pointer is created 0.5 s after the mask appears.
                        Utils.WaitForSecondsUtils(this, 0.5f, () => {
                            this.CreateFingerPointer(emptySquadPortrait.TutorialMask.transform, FingerPointerType.bottom);
                        });
                    }
                }
                
            break;
            case TutorialStepAction.Force_PressOnSwapPlayerItem:
                MapMenuManager.Instance.Squad.SwapPlayersController.PromoObject.gameObject.SetActive(false);

                MapMenuManager.Instance.Squad.SwapPlayersController.ScrollableArea.enabled = false;
                MapMenuManager.Instance.Squad.SwapPlayersController.SquadList[0].TutorialMask.SetActive(true);
                Utils.WaitForSecondsUtils(this, 0.5f, () => {
                    // This pointer is placed at a fixed world point rather than on a transform.
                    this.CreateFingerPointer(new Vector3(0, 16.5f, -17), FingerPointerType.bottom);
                });
                break;
            case TutorialStepAction.Force_SwapSelectedPlayer:
                MapMenuManager.Instance.Squad.SwapPlayersController.SquadList[0].TutorialIsUnselectItemLocked = true;
                MapMenuManager.Instance.Squad.SwapPlayersController.ScrollableArea.enabled = false;
                MapMenuManager.Instance.Squad.SwapPlayersController.SquadList[0].TutorialMaskConfirm.SetActive(true);
                this.CreateFingerPointer(MapMenuManager.Instance.Squad.SwapPlayersController.SquadList[0].TutorialMaskConfirm.transform, FingerPointerType.bottom);
                break;
			case TutorialStepAction.Force_LockAllOrbs:
                OrbsManager.Instance.ToggleLockState(true);
                break;
            case TutorialStepAction.Force_PressOnCloseSquadManagement:
                MapMenuManager.Instance.Squad.TutorialMask_Close.SetActive(true);
                this.CreateFingerPointer(MapMenuManager.Instance.Squad.TutorialMask_Close.transform, FingerPointerType.bottom);
                break;
            case TutorialStepAction.Highlight_AutoPick:
                MapMenuManager.Instance.Squad.TutorialMask_AutoPick.SetActive(true);
                MapMenuManager.Instance.Squad.TutorialShineAutoPick.StartTutorialGlowAnimation();
                break;
            case TutorialStepAction.Force_PressOnShopBuilding:
                MapMenuManager.Instance.AllowScroll(false);
                this.CreateFingerPointer(MapMenuManager.Instance.ShopBuilding.transform, FingerPointerType.bottom);
                break;
            case TutorialStepAction.Force_PressOnBoostTab:
                ShopManager.Instance.TutorialMask_BoostTab.SetActive(true);
                Utils.WaitForSecondsUtils(this, 0.5f, () => {
                    this.CreateFingerPointer(ShopManager.Instance.TutorialMask_BoostTab.transform, FingerPointerType.bottom);
                });
                break;
            case TutorialStepAction.Force_BuyBoost1:
                ShopPowerupsManager.Instance.PowerupsList[0].TutorialMask_Buy.SetActive(true);
                ShopPowerupsManager.Instance.PowerupsScrollableArea.enabled = false;
                Utils.WaitForSecondsUtils(this, 0.5f, () => {
                    this.CreateFingerPointer(ShopPowerupsManager.Instance.PowerupsList[0].BuyButton.transform, FingerPointerType.bottom);
                });
                break;
            case TutorialStepAction.Force_CloseResultScreen:
                if (ResultsPopupController.Instance.IsVisible)
                {
                    ResultsPopupController.Instance.CloseButton();
                }
                break;
            case TutorialStepAction.Force_UseBoost1:
                this.CreateFingerPointer(PowerupHUDController.Instance.powerUpButtons[0].transform, FingerPointerType.top);
                break;
            case TutorialStepAction.Force_UseBoost2:
                PowerupHUDController.Instance.TutorialMask_Boost2.SetActive(true);
                PowerupsManager.Instance.OnIsControllAvailableChange();
                this.CreateFingerPointer(PowerupHUDController.Instance.powerUpButtons[1].transform, FingerPointerType.top);
                break;
            case TutorialStepAction.Force_UseBoost3:
                PowerupHUDController.Instance.TutorialMask_Boost3.SetActive(true);
                this.CreateFingerPointer(PowerupHUDController.Instance.powerUpButtons[2].transform, FingerPointerType.top);
                break;
            case TutorialStepAction.Force_UseBoost4:
                PowerupHUDController.Instance.TutorialMask_Boost4.SetActive(true);
                this.CreateFingerPointer(PowerupHUDController.Instance.powerUpButtons[3].transform, FingerPointerType.top);
                break;
            case TutorialStepAction.Force_UseBoost5:
                PowerupHUDController.Instance.TutorialMask_Boost5.SetActive(true);
                this.CreateFingerPointer(PowerupHUDController.Instance.powerUpButtons[4].transform, FingerPointerType.top);
                break;
            case TutorialStepAction.Force_BuyBoost2:
                ShopPowerupsManager.Instance.PowerupsList[1].TutorialMask_Buy.SetActive(true);
                ShopPowerupsManager.Instance.PowerupsScrollableArea.enabled = false;
                break;
			case TutorialStepAction.Force_PressOnTrainingBuilding:
                MapMenuManager.Instance.AllowScroll(false);
				this.CreateFingerPointer(MapMenuManager.Instance.TrainingGroundsBuilding.transform, FingerPointerType.bottom);
				break;
			case TutorialStepAction.Force_FreeBuyBoost1:
                // FreeBoost selects which shop entry is free: 0 here, 1 for the second boost, and
                // -1 after undo.
                ShopPowerupsManager.FreeBoost = 0;
                ShopPowerupsManager.Instance.PowerupsList[0].ShowTutorialBuyButton(true);
                break; 
            case TutorialStepAction.Force_FreeBuyBoost2:
                ShopPowerupsManager.FreeBoost = 1;
                ShopPowerupsManager.Instance.PowerupsList[1].ShowTutorialBuyButton(true);
                break;
			case TutorialStepAction.Force_PressTrainOnBestPlayer:
                TrainingGroundController.Instance.FirstItemOnTrainingList.TutorialMask_Train.SetActive(true);
				TrainingGroundController.Instance.ListScrollableArea.enabled = false;
                this.CreateFingerPointer(TrainingGroundController.Instance.FirstItemOnTrainingList.TutorialMask_Train.transform, FingerPointerType.bottom);
				break;
			case TutorialStepAction.Force_SelectPlayerToSacrifice:
                TrainingGroundController.Instance.FirstItemToSacrifice.TutorialMask_Fuse.SetActive(true);
                this.CreateFingerPointer(TrainingGroundController.Instance.FirstItemToSacrifice.TutorialMask_Fuse.transform, FingerPointerType.bottom);
				break;
			case TutorialStepAction.Force_TrainPlayer:
                TrainingGroundController.Instance.selectedPlayer.TutorialMask_TrainWithCost.SetActive(true);
                this.CreateFingerPointer(TrainingGroundController.Instance.selectedPlayer.TutorialMask_TrainWithCost.transform, FingerPointerType.top);
				break;
			case TutorialStepAction.Force_PrepareTrainingGroundSortByLowestXPRequired:
                TrainingGroundController.ForcedSortType = TrainingSortType.sort_by_LowestRequiredXP;
				break;
			case TutorialStepAction.Force_PrepareTrainingGroundSacrificeByMostValuable:
                TrainingGroundController.ForceAddOnlyOnePlayerToEvolveCurrentlySelected = true;
				break;
			case TutorialStepAction.Force_CloseScoutingPass:
                NewPlayersController.Instance.TutorialMask_CloseButton.SetActive(true);
                this.CreateFingerPointer(NewPlayersController.Instance.CloseButton.transform, FingerPointerType.bottom);
                // Closing the scouting pass also writes -1 into formation slot 7 and reinitializes
                // the formation.
                FormationManager.Instance.ChangePlayerInFormation(FormationManager.Instance.SelectedFormation, 7, -1);
                FormationManager.Instance.ReinitializeFormationManager();
                break;
			// Persists the current step.
			case TutorialStepAction.Save_TutorialProgress:
				this.SaveCurrentStep ();
				break;
			case TutorialStepAction.Force_HideScoutingCloseButton:
                NewPlayersController.Instance.CloseButton.SetActive(false);
                break;
            case TutorialStepAction.Force_HideShop:
                ShopManager.Instance.TutorialMask_CloseButton.SetActive(true);
                this.CreateFingerPointer(ShopManager.Instance.TutorialMask_CloseButton.transform, FingerPointerType.bottom);
				break;
			case TutorialStepAction.Force_ScrollToLastUnlockedStadium:
				MapMenuManager.Instance.ShowCurrentStadiumOnMapButton();
                break;
			case TutorialStepAction.Enable_PowerUps_Buttons:
				GameManager.Instance.PowerupHUD.Enable ();
				break;
			case TutorialStepAction.SilverPassAddMIDDOFFPlayer:
				NewPlayersController.ForcePlayerToAdd = "MIDOFF2";
				break;
			case TutorialStepAction.Force_ShowStaminaBar:
				GameManager.Instance.PlayersController.CurrentPlayerHUDController.ShowTutorialMaskStamina();
				GameManager.Instance.PlayersController.CurrentPlayerHUDController.StaminaBar.StartTutorialStaminaAnimation();
				break;
			case TutorialStepAction.Force_ShowResultScreen:
				MapMenuManager.Instance.ShowResultScreen (true);
				break;
            case TutorialStepAction.Force_StopAnimation:
                // A time scale of 0 freezes scaled time until the undo sets it back to 1.
                Time.timeScale = 0;
				break;
            case TutorialStepAction.Force_ResetSquad:
                // Deletes the saved inventory and every PlayerFormation key from 0 to 999, then
                // rebuilds the formation manager from the empty saves.
                ES2.Delete("GlobalInventory");
                for (int i = 0; i < 1000; i++)
                {
                    if (ES2.Exists("PlayerFormation" + i))
                    {
                        ES2.Delete("PlayerFormation" + i);
                    }
                }
                FormationManager.Instance.Init();
				break;
			case TutorialStepAction.Force_ContinueAfterMatchFinished:
				GameManager.Instance.BackToMapSceneAfterMatchFinished ();
				break;
			case TutorialStepAction.Force_ShowLevelUpPopup:
				XpLevelManager.Instance.HandleLevelUP ();
				break;
			case TutorialStepAction.Force_ShowXPAnimationOnResultScreen:
				break;
			case TutorialStepAction.Hide_ButtonsOnResultScreen:
				ResultsPopupController.Instance.EnableAllButtonsTutorial (false);
				break;
			case TutorialStepAction.Reset_Boost1_TutoState:
				// Each Reset_Boost action buys one of its boost only when the player has fewer
				// than one, guaranteeing the forced boost can be used.
				if (PowerupsManager.Instance.GetPowerUp (PowerUpType.Shuffle).quantity < 1) 
				{
					PowerupsManager.Instance.GetPowerUp (PowerUpType.Shuffle).Buy (1);
				}
				break;
			case TutorialStepAction.Reset_Boost2_TutoState:
				if (PowerupsManager.Instance.GetPowerUp (PowerUpType.ExtraTime).quantity < 1) 
				{
					PowerupsManager.Instance.GetPowerUp (PowerUpType.ExtraTime).Buy (1);
				}
				break;
			case TutorialStepAction.Reset_Boost3_TutoState:
				if (PowerupsManager.Instance.GetPowerUp (PowerUpType.MagicSkill).quantity < 1) 
				{
					PowerupsManager.Instance.GetPowerUp (PowerUpType.MagicSkill).Buy (1);
				}
				break;
			case TutorialStepAction.Reset_Boost4_TutoState:
				if (PowerupsManager.Instance.GetPowerUp (PowerUpType.Whistle).quantity < 1) 
				{
					PowerupsManager.Instance.GetPowerUp (PowerUpType.Whistle).Buy (1);
				}
				break;
			case TutorialStepAction.Reset_Boost5_TutoState:
				if (PowerupsManager.Instance.GetPowerUp (PowerUpType.RedCard).quantity < 1) 
				{
					PowerupsManager.Instance.GetPowerUp (PowerUpType.RedCard).Buy (1);
				}
				break;
            case TutorialStepAction.Force_BlockNewPlayersButtons:
                NewPlayersController.Instance.TutorialTouchBlocker.SetActive(true);
                break;
			case TutorialStepAction.Force_SaveNextSavingStep:
				this.SaveNextSavingStep ();
				break;
			case TutorialStepAction.Hide_LowerCoachOnResultScreen:
				ResultsPopupController.Instance.ShowCoachAndHintParent (false);
				break;
			// Runs only when the step names a building; Count means none. The map overlay stays on
			// until the next guide hides it.
			case TutorialStepAction.ShowBuildingUnlockAnimation:
				if (this.TutorialSteps[this.CurrentStep].BuildingToUnlock != TutorialUnlockBuilding.Count)
                {
					SwrveManager.Instance.ReportBuildingUnlocked(this.TutorialSteps[this.CurrentStep].BuildingToUnlock);
					MapMenuManager.Instance.ShowUnlockBuildingAnimation(this.TutorialSteps[this.CurrentStep].BuildingToUnlock);
                    MapMenuManager.Instance.Tutorial_MapOverlay.SetActive(true);
                }
				break;
			case TutorialStepAction.Force_ShowTimer:
				GameManager.Instance.MatchTimer.TutorialMask.SetActive(true);
				GameManager.Instance.MatchTimer.StartTutorialGlowAnimation ();
				break;
			case TutorialStepAction.ShowPlayerGlow:
				GameManager.Instance.PlayersController.ShowTutorialGlowOnPlayer ();
				break;
			// Each stadium action forces the unlock animation and limits clicks to that stadium;
			// stadium 4 gets no click allowance.
			case TutorialStepAction.Force_UnlockStadium_1:
				this.ForceShowStadiumUnlockAnimation (0);
				MapMenuManager.Instance.TutorialAllowClickOnOneStadium (0);
				break;
			case TutorialStepAction.Force_UnlockStadium_2:
				this.ForceShowStadiumUnlockAnimation (1);
				MapMenuManager.Instance.TutorialAllowClickOnOneStadium (1);
				break;
			case TutorialStepAction.Force_UnlockStadium_3:
				this.ForceShowStadiumUnlockAnimation (2);
				MapMenuManager.Instance.TutorialAllowClickOnOneStadium (2);
				break;
			case TutorialStepAction.Force_UnlockStadium_4:
				this.ForceShowStadiumUnlockAnimation (3);
				break;
			case TutorialStepAction.HideButtonShareOnResulScreen:
				ResultsPopupController.Instance.EnableShareButtonTutorial (false);
				break;
			case TutorialStepAction.HideLowerCoachOnMatchIntro:
				break;
			case TutorialStepAction.Show_pointerOnResultScreen:
				break;
			case TutorialStepAction.HideTrainingCloseButton:
				TrainingGroundController.Instance.TutorialHideCloseButton ();
				break;
			case TutorialStepAction.BlockTouchesInTrainingGround:
				TrainingGroundController.Instance.TutorialTouchBlocker.SetActive (true);
				break;
			case TutorialStepAction.FillInventoryBeforeTraining:
				this.CheckPlayerInventoryBeforeTraining ();
				break;
			case TutorialStepAction.Force_TapOnPlayerSkill:
				TrainingGroundController.Instance.evolveAnimationController.buttonSkillMask.SetActive(true);
                this.CreateFingerPointer(TrainingGroundController.Instance.evolveAnimationController.SkillBtn.transform, FingerPointerType.bottom);
				break;
			case TutorialStepAction.CheckPlayerFormationAfterTraining:
				this.CheckPlayerFormationAfterTraining ();
				break;
			case TutorialStepAction.ShowAchievementsExclamationMark:
				MapMenuManager.Instance.achievementsExclamationMark.SetBuildingState (true);
				break;
			case TutorialStepAction.ShowPvpExclamationMark:
				MapMenuManager.Instance.pvpExclamationMark.SetBuildingState (true);
				break;
			case TutorialStepAction.BlockAllStadiumsButtons:
				MapMenuManager.Instance.TutorialAllStadiumsButtonsLocked ();
				break;
			// Stores the last match's scores, map, XP before the match, skill count and both
			// currencies. LoadMatchResults restores them later to rebuild the result screen.
			case TutorialStepAction.SaveMatchResults:
				PlayerPrefs.SetInt ("TutLastMatchPlayerScore", SharedManager.Instance.LastMatchPlayerScore);
				PlayerPrefs.SetInt ("TutLastMatchOpponentScore", SharedManager.Instance.LastMatchOpponentScore);
				PlayerPrefs.SetInt ("TutLastMapDataID", SharedManager.Instance.CurrentMapData.ID);
				PlayerPrefs.SetInt ("TutXPBeforeLastMatch", XpLevelManager.Instance.Xp);
				PlayerPrefs.SetInt ("TutPlayerSpecialSkillUsedCounter", GameManager.Instance.PlayerSpecialSkillUsedCounter);
				PlayerPrefs.SetInt ("TutSoftCurrency", ParametersManager.Instance.SoftCurrency);
				PlayerPrefs.SetInt ("TutHardCurrency", ParametersManager.Instance.HardCurrency);
				break;
			// Restores the SaveMatchResults values, using defaults when keys are missing: map 1,
			// 100 soft currency, 10 hard currency and 0 for the rest. It marks the game as a
			// regular match, recomputes objectives and, when loaded level 5 is active, shows the
			// result screen after 0.5 s.
			case TutorialStepAction.LoadMatchResults:
				SharedManager.Instance.LastMatchPlayerScore = PlayerPrefs.GetInt ("TutLastMatchPlayerScore", 0);
				SharedManager.Instance.LastMatchOpponentScore = PlayerPrefs.GetInt ("TutLastMatchOpponentScore", 0);
				SharedManager.Instance.PlayerSpecialSkillUsedCounter = PlayerPrefs.GetInt ("TutPlayerSpecialSkillUsedCounter", 0);
				SharedManager.Instance.CurrentMapData = MapsData.GetLevel (PlayerPrefs.GetInt ("TutLastMapDataID", 1));
				MapMenuManager.LoadResultScreen = true;
				SharedManager.Instance.IsCurrentGamePVP = false;
				SharedManager.Instance.IsCurrentGameTournament = false;
				ParametersManager.Instance.SoftCurrency = PlayerPrefs.GetInt ("TutSoftCurrency", 100);
				ParametersManager.Instance.HardCurrency = PlayerPrefs.GetInt ("TutHardCurrency", 10);
				XpLevelManager.Instance.HackSetXp = PlayerPrefs.GetInt ("TutXPBeforeLastMatch", 0);
				this.CheckMatchObjectives ();
				if (Application.loadedLevel == 5) 
				{
					Utils.WaitForSecondsUtils (this, 0.5f, (()=>{MapMenuManager.Instance.ShowResultScreen(false);}));
				}
				break;
			case TutorialStepAction.ShowGlowOnXPBar:
				HUDManager.Instance.TutorialGlowOnXPBar.StartTutorialGlowAnimation();
				break;
			case TutorialStepAction.HideGlowOnXPBar:
				HUDManager.Instance.TutorialGlowOnXPBar.StopTutorialGlowAnimation (true);
				break;
			case TutorialStepAction.ShowGlowOnSkillButton:
				TrainingGroundController.Instance.evolveAnimationController.TutorialGlowOnSkillButton.StartTutorialGlowAnimation();
				break;
			case TutorialStepAction.HideGlowOnSkillButton:
				TrainingGroundController.Instance.evolveAnimationController.TutorialGlowOnSkillButton.StopTutorialGlowAnimation (true);
				break;
			case TutorialStepAction.BlockTouchesInMainMenu:
				if (MapMenuManager.Instance != null)
				{
					MapMenuManager.Instance.TutorialTouchBlocker.SetActive (true);
				}
				break;
			case TutorialStepAction.CheckDailyReward:
				this.CheckDailyReward ();
				break;
			case TutorialStepAction.Force_AchievementsBuildingOverlay:
				MapMenuManager.Instance.Tutorial_AchievementsMask.SetActive (true);
				break;
			case TutorialStepAction.Force_NewPlayersBuildingOverlay:
				MapMenuManager.Instance.Tutorial_NewPlayersMask.SetActive (true);
				break;
			case TutorialStepAction.Force_SquadBuildingOverlay:
				MapMenuManager.Instance.Tutorial_SquadManagementMask.SetActive (true);
				break;
			case TutorialStepAction.Force_ShopBuildingOverlay:
				MapMenuManager.Instance.Tutorial_ShopMask.SetActive (true);
				break;
			case TutorialStepAction.Force_PvpBuildingOverlay:
				MapMenuManager.Instance.Tutorial_PvpMask.SetActive (true);
				break;
			case TutorialStepAction.Force_TrainingBuildingOverlay:
				MapMenuManager.Instance.Tutorial_TrainingMask.SetActive (true);
				break;
        }
    }

    /// <summary>
    /// A map with no objectives gets one default objective so the result screen has something to
    /// evaluate. Each objective is then evaluated with a null result, its isPassed is stored, and
    /// the list is written back to the map data.
    /// </summary>
    public void CheckMatchObjectives()
    {
        bool? result = null;
        List<MapObjectiveEntity> objectives = SharedManager.Instance.CurrentMapData.Objectives;
        if (objectives.Count == 0) 
		{
			objectives.Add (new MapObjectiveEntity());
		}

        int passedObjectives = 0;
        for (int i = 0; i < objectives.Count; ++i)
        {
            objectives[i].isPassed = GameGlobals.MapObjectiveReached(objectives[i], result, true);
            if (objectives[i].isPassed)
            {
                ++passedObjectives;
            }
        }
        SharedManager.Instance.CurrentMapData.Objectives = objectives;
    }

    /// <summary>
    /// Adds a pointer on the result screen's continue button only when the current step carries
    /// Show_pointerOnResultScreen.
    /// </summary>
    public void ShowResulsScreenPointer()
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Show_pointerOnResultScreen))
        {
            this.CreateFingerPointer(ResultsPopupController.Instance.ContinueButton.transform, FingerPointerType.bottom);
        }
    }

    #endregion

    #region UNDO_PERFORM_TUTORIAL_ACTION_METHOD

    /// <summary>
    /// Called by IncreaseTutorialStep for each action of the step being left. It reverses masks,
    /// scroll locks, glows and static flags set by performTutorialAction. Actions without a case
    /// here keep their effect, for example Force_CoinTossWin and Force_WinningScore.
    /// </summary>
    private void undoTutorialAction(TutorialStepAction action)
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        switch (action)
        {
            case TutorialStepAction.Force_KickOff:
                this.toggleObjectsActivity(MapMenuManager.Instance.MatchIntroPopup.Tutorial_ElementsToLockOnKickOffStep, true);
                break;
            case TutorialStepAction.Highlight_Yellow:
                GameManager.Instance.PlayersController.CurrentPlayerHUDController.TutorialSkillShine.StopTutorialGlowAnimation (true);
                GameManager.Instance.PlayersController.CurrentPlayerHUDController.HideTutorialMask ();
                break;
            case TutorialStepAction.Force_NewPlayersBuilding:
                MapMenuManager.Instance.AllowScroll(true);
                break;
			case TutorialStepAction.Force_UseSilverPass:
                MapMenuManager.Instance.NewPlayers.scoutingPassItems[1].TutorialMask.SetActive(false);
                break;
            case TutorialStepAction.Force_SquadManagementBuilding:
                MapMenuManager.Instance.AllowScroll(true);
                break;
            case TutorialStepAction.Force_PressOnSwapPlayerItem:
                MapMenuManager.Instance.Squad.SwapPlayersController.ScrollableArea.enabled = true;
                MapMenuManager.Instance.Squad.SwapPlayersController.SquadList[0].TutorialMask.SetActive(false);
                break;
            case TutorialStepAction.Force_SwapSelectedPlayer:
                MapMenuManager.Instance.Squad.SwapPlayersController.ScrollableArea.enabled = true;
                break;
            case TutorialStepAction.Highlight_AutoPick:
                MapMenuManager.Instance.Squad.TutorialMask_AutoPick.SetActive(false);
                MapMenuManager.Instance.Squad.TutorialShineAutoPick.StopTutorialGlowAnimation(true);
                break;
            case TutorialStepAction.Force_PressOnCloseSquadManagement:
                MapMenuManager.Instance.Squad.TutorialMask_Close.SetActive(false);
                break;
            case TutorialStepAction.Force_PressOnShopBuilding:
                MapMenuManager.Instance.AllowScroll(true);
                break;
            case TutorialStepAction.Force_PressOnTrainingBuilding:
                MapMenuManager.Instance.AllowScroll(true);
                break;
            case TutorialStepAction.Force_PressOnBoostTab:
                ShopManager.Instance.TutorialMask_BoostTab.SetActive(false);
                break;
			case TutorialStepAction.Force_FreeBuyBoost1:
                ShopPowerupsManager.FreeBoost = -1;
                ShopPowerupsManager.Instance.PowerupsList[0].ShowTutorialBuyButton(false);
                break;
            case TutorialStepAction.Force_FreeBuyBoost2:
                ShopPowerupsManager.FreeBoost = -1;
                ShopPowerupsManager.Instance.PowerupsList[1].ShowTutorialBuyButton(false);
                break; 
            case TutorialStepAction.Force_UseBoost1:
				PowerupHUDController.Instance.TutorialMask_Boost1.SetActive(false);
                break;
            case TutorialStepAction.Force_UseBoost2:
                PowerupHUDController.Instance.TutorialMask_Boost2.SetActive(false);
                break;
            case TutorialStepAction.Force_UseBoost3:
                PowerupHUDController.Instance.TutorialMask_Boost3.SetActive(false);
                break;
            case TutorialStepAction.Force_UseBoost4:
                PowerupHUDController.Instance.TutorialMask_Boost4.SetActive(false);
                break;
            case TutorialStepAction.Force_UseBoost5:
                PowerupHUDController.Instance.TutorialMask_Boost5.SetActive(false);
                break;
            case TutorialStepAction.Force_BuyBoost1:
                ShopPowerupsManager.Instance.PowerupsList[0].TutorialMask_Buy.SetActive(false);
                ShopPowerupsManager.Instance.PowerupsScrollableArea.enabled = true;
                break;
            case TutorialStepAction.Force_BuyBoost2:
                ShopPowerupsManager.Instance.PowerupsList[1].TutorialMask_Buy.SetActive(false);
                ShopPowerupsManager.Instance.PowerupsScrollableArea.enabled = true;
                break;
			case TutorialStepAction.Force_CloseScoutingPass:
                NewPlayersController.Instance.TutorialMask_CloseButton.SetActive(false);
                break;
			case TutorialStepAction.Force_PrepareTrainingGroundSortByLowestXPRequired:
				// Count acts as no forced sort order.
				TrainingGroundController.ForcedSortType = TrainingSortType.Count;
				break;
			case TutorialStepAction.Force_SelectPlayerToSacrifice:
                TrainingGroundController.Instance.FirstItemToSacrifice.TutorialMask_Fuse.SetActive(false);
				break;
			case TutorialStepAction.Force_HideScoutingCloseButton:
                NewPlayersController.Instance.CloseButton.SetActive(true);
                break;
            case TutorialStepAction.Force_HideShop:
                ShopManager.Instance.TutorialMask_CloseButton.SetActive(false);
				break;
			case TutorialStepAction.Force_PressTrainOnBestPlayer:
				TrainingGroundController.Instance.ListScrollableArea.enabled = true;
				break;
			case TutorialStepAction.SilverPassAddMIDDOFFPlayer:
				NewPlayersController.ForcePlayerToAdd = string.Empty;
				break;
			case TutorialStepAction.Force_ShowStaminaBar:
				GameManager.Instance.PlayersController.CurrentPlayerHUDController.HideTutorialMaskStamina();
				GameManager.Instance.PlayersController.CurrentPlayerHUDController.StaminaBar.StopTutorialStaminaAnimation();
				break;
            case TutorialStepAction.Force_StopAnimation:
                // Restores normal time after Force_StopAnimation.
                Time.timeScale = 1;
				break;
			case TutorialStepAction.Force_ShowXPAnimationOnResultScreen:
				break;
			case TutorialStepAction.Hide_ButtonsOnResultScreen:
				ResultsPopupController.Instance.EnableAllButtonsTutorial (true);
				break;
            case TutorialStepAction.Force_BlockNewPlayersButtons:
                NewPlayersController.Instance.TutorialTouchBlocker.SetActive(false);
                break;
            case TutorialStepAction.Hide_LowerCoachOnResultScreen:
                break;
            case TutorialStepAction.Force_ShowTimer:
				GameManager.Instance.MatchTimer.TutorialMask.SetActive (false);
				GameManager.Instance.MatchTimer.StopTutorialGlowAnimation ();
				break;
			case TutorialStepAction.ShowPlayerGlow:
				GameManager.Instance.PlayersController.HideTutorialGlow ();
				break;
			case TutorialStepAction.HideButtonShareOnResulScreen:
				break;
			case TutorialStepAction.Force_ScrollToLastUnlockedStadium:
				break;
			case TutorialStepAction.HideTrainingCloseButton:
				TrainingGroundController.Instance.TutorialShowCloseButton ();
				break;
			case TutorialStepAction.BlockTouchesInTrainingGround:
				TrainingGroundController.Instance.TutorialTouchBlocker.SetActive (false);
				break;
			case TutorialStepAction.Force_TapOnPlayerSkill:
				TrainingGroundController.Instance.evolveAnimationController.buttonSkillMask.SetActive(false);
				break;
			case TutorialStepAction.BlockAllStadiumsButtons:
				MapMenuManager.Instance.TutorialUnlockAllStadiumsButtons ();
				break;
			case TutorialStepAction.BlockTouchesInMainMenu:
				if (MapMenuManager.Instance != null)
				{
					MapMenuManager.Instance.TutorialTouchBlocker.SetActive (false);
				}
				break;
			case TutorialStepAction.Force_AchievementsBuildingOverlay:
				MapMenuManager.Instance.Tutorial_AchievementsMask.SetActive (false);
				break;
			case TutorialStepAction.Force_NewPlayersBuildingOverlay:
				MapMenuManager.Instance.Tutorial_NewPlayersMask.SetActive (false);
				break;
			case TutorialStepAction.Force_SquadBuildingOverlay:
				MapMenuManager.Instance.Tutorial_SquadManagementMask.SetActive (false);
				break;
			case TutorialStepAction.Force_ShopBuildingOverlay:
				MapMenuManager.Instance.Tutorial_ShopMask.SetActive (false);
				break;
			case TutorialStepAction.Force_PvpBuildingOverlay:
				MapMenuManager.Instance.Tutorial_PvpMask.SetActive (false);
				break;
			case TutorialStepAction.Force_TrainingBuildingOverlay:
				MapMenuManager.Instance.Tutorial_TrainingMask.SetActive (false);
				break;
			default:
				break;
        }
    }

    #endregion

    /// <summary>
    /// Marks the given index as the current unlocked map and the one before it as the last
    /// unlocked, so index 0 gives -1. It then flags a new unlock and plays the map's show, ball and
    /// avatar sequence.
    /// </summary>
    private void ForceShowStadiumUnlockAnimation(int stadiumIndex)
    {
        ParametersManager.Instance.CurrentlyUnlockedMapIndex = stadiumIndex;
		ParametersManager.Instance.LastUnlockedStadiumIndex = stadiumIndex - 1;
        SharedManager.Instance.IsNewStadiumUnlocked = true;
        MapMenuManager.Instance.ShowStadiumOnMap(ParametersManager.Instance.CurrentlyUnlockedMapIndex, false);
        MapMenuManager.Instance.MoveBallOnPath();
        MapMenuManager.Instance.ShowFBAvatars();
    }

    /// <summary>
    /// Enables or disables each element's tk2dUIItem and sets its sprite alpha to 1 or 0 while
    /// keeping the colour. Elements missing either component are partly skipped, but null elements
    /// throw.
    /// </summary>
    private void toggleObjectsActivity(GameObject[] elements, bool value)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            tk2dUIItem item = elements[i].GetComponent<tk2dUIItem>();
            if (item != null)
            {
                item.enabled = value;
            }

            tk2dBaseSprite img = elements[i].GetComponent<tk2dBaseSprite>();
            if (img != null)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, value ? 1.0f : 0.0f);
            }
        }
    }

    /// <summary>
    /// Does nothing when no guide is shown. The shared overlay is hidden only if the guide was
    /// placed as out of game.
    /// </summary>
    private void hideguide()
    {
        if (this.currentGuide != null)
        {
            Destroy(this.currentGuide.gameObject);
            this.currentGuide = null;
            if (this.outgameOverlay)
            {
                this.Overlay.Hide(null);
            }
        }
    }

    /// <summary>
    /// Returns early when the step has no coach text. GuidePlace must not be null. Prefixes
    /// "strip", "in_game_top" and "in_game_bottom" pick alternate prefabs and force the Strip
    /// frame. Exact names then set overlay variants, the parent and the height. For example,
    /// "in_game_top_halfoverlay" gets the InGameTop prefab, the half overlay instead of the full
    /// one, the Container parent and y 8.6.
    /// </summary>
    private void showGuide(string text, TutorialGuideFramePosition position)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        string path = "Prefabs/TutorialGuide";
        if (this.TutorialSteps[this.CurrentStep].GuidePlace.Length >= 5 && this.TutorialSteps[this.CurrentStep].GuidePlace.Substring(0, 5) == "strip")
        {
            path = "Prefabs/TutorialGuide_StripVersion";
            position = TutorialGuideFramePosition.Strip;
        }
        else if (this.TutorialSteps[this.CurrentStep].GuidePlace.Length >= 11 && this.TutorialSteps[this.CurrentStep].GuidePlace.Substring(0, 11) == "in_game_top")
        {
            path = "Prefabs/TutorialGuide_InGameTop";
            position = TutorialGuideFramePosition.Strip;
        }
        else if (this.TutorialSteps[this.CurrentStep].GuidePlace.Length >= 14 && this.TutorialSteps[this.CurrentStep].GuidePlace.Substring(0, 14) == "in_game_bottom")
        {
            path = "Prefabs/TutorialGuide_InGameBottom";
            position = TutorialGuideFramePosition.Strip;
        }
		TutorialGuideController prefab = Resources.Load<TutorialGuideController>(path);
        TutorialGuideController instance = Instantiate(prefab) as TutorialGuideController;

        Vector3 currentTransformLocalPosition = instance.transform.localPosition;

        if (this.TutorialSteps[this.CurrentStep].GuidePlace == "in_game_top_no_overlay")
        {
            if (instance.Overlay != null) 
            {
                instance.Overlay.SetActive(false);
            }
        }
        else if (this.TutorialSteps[this.CurrentStep].GuidePlace == "in_game_top_halfoverlay")
        {
            if (instance.Overlay != null) 
            {
                instance.Overlay.SetActive(false);
            }
            if (instance.HalfOverlay != null) 
            {
                instance.HalfOverlay.SetActive(true);
            }
        }
        else if (this.TutorialSteps[this.CurrentStep].GuidePlace == "in_game_bottom_halfoverlay")
        {
            if (instance.Overlay != null) 
            {
                instance.Overlay.SetActive(false);
            }
            if (instance.HalfOverlayBottom != null) 
            {
                instance.HalfOverlayBottom.SetActive(true);
            }
        }

        if (MapMenuManager.Instance != null)
        {
            // Any map overlay left by a building unlock animation is cleared whenever a new guide
            // appears.
            MapMenuManager.Instance.Tutorial_MapOverlay.SetActive(false);
        }

        BoardOverlayController currentOverlay = null;
        // Both flags are reset here, and each placement below sets them again as needed.
        this.IsWhileInGameTutorial = false;
        this.outgameOverlay = false;
        switch (this.TutorialSteps[this.CurrentStep].GuidePlace)
        {
            case "in_game_top":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, 8.6f, currentTransformLocalPosition.z);
                break;
            case "in_game_top_no_overlay":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, 8.6f, currentTransformLocalPosition.z);
                break;
            case "in_game_top_halfoverlay":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, 8.6f, currentTransformLocalPosition.z);
                break;
            case "in_game_bottom_halfoverlay":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -25.4f, currentTransformLocalPosition.z);
                break;
            case "strip_outgame_top":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, 11f, currentTransformLocalPosition.z);
                break;
            case "strip_ingame_top":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, 11f, currentTransformLocalPosition.z);
                break;
            case "strip_mid_screen":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, 7f, currentTransformLocalPosition.z);
                break;
            case "strip_center":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -3.5f, currentTransformLocalPosition.z);
                break;
            case "strip_mid_grid":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -15.75f, currentTransformLocalPosition.z);
                break;
            case "strip_bottom":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -25f, currentTransformLocalPosition.z);
                break;
            case "strip_bottom_2":
                instance.transform.parent = Container.transform;
                currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -27.5f, currentTransformLocalPosition.z);
                break;
            // Board guides sit in the orbs tutorial container and use the board overlay. In-game
            // tutorial mode is on only when the step highlights orbs.
            case "ingame":
                if (!string.IsNullOrEmpty(this.TutorialSteps[this.CurrentStep].Highlighted))
                {
                    this.IsWhileInGameTutorial = true;
                }
                instance.transform.parent = OrbsManager.Instance.TutorialContainer.transform;
                currentOverlay = OrbsManager.Instance.BoardOverlay;
                break;
            case "resultscreen":
				instance.transform.parent = Container.transform;
				currentOverlay = this.Overlay;
				currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -25, currentTransformLocalPosition.z);
				this.outgameOverlay = true;
                break;
			case "resultscreen2":
				instance.transform.parent = Container.transform;
				currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -25, currentTransformLocalPosition.z);
                break;
            case "choosename":
				instance.transform.parent = Container.transform;
                currentOverlay = this.Overlay;
                this.outgameOverlay = true;
                break;
            case "ingameboost":
                instance.transform.parent = OrbsManager.Instance.TutorialContainer.transform;
                currentOverlay = this.Overlay;
				this.outgameOverlay = true;
				currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, 10, -106f);
                break;
			// These placements show no overlay here but still set outgameOverlay, so hideguide
			// later calls Overlay.Hide.
			case "matchintro":
			case "levelup":
				instance.transform.parent = Container.transform;
				currentOverlay = null;
				this.outgameOverlay = true;
				currentTransformLocalPosition = new Vector3(-2, -25, currentTransformLocalPosition.z);
				break;
			case "outgame_bottom":
				instance.transform.parent = Container.transform;
				currentOverlay = this.Overlay;
				currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -27.5f, currentTransformLocalPosition.z);
				this.outgameOverlay = true;
				break;
            default:
				instance.transform.parent = Container.transform;
				currentOverlay = this.Overlay;
				currentTransformLocalPosition = new Vector3(currentTransformLocalPosition.x, -25, currentTransformLocalPosition.z);
				this.outgameOverlay = true;
				break;
        }

        instance.transform.localPosition = currentTransformLocalPosition;

        instance.Show(text, position);
        this.currentGuide = instance.gameObject;

        // Auto-hides after TimeToHide unless it is -1. The identity check hides only this guide,
        // not one shown by a later step.
        if (this.TutorialSteps[this.CurrentStep].TimeToHide != -1)
        {
            GameObject r_guide = instance.gameObject;
            Utils.WaitForSecondsUtils(this, this.TutorialSteps[this.CurrentStep].TimeToHide, () => {
                if (this.currentGuide == r_guide)
                {
                    this.hideguide();
                }
            });
        }
        // The dimming overlay is shown only on steps without an orb setup.
        if (string.IsNullOrEmpty(this.TutorialSteps[this.CurrentStep].Orbs) && currentOverlay != null)
        {
            currentOverlay.Show(0.6f, null);
        }
		// On a Wait step in tutorial mode, orb input is blocked until the tap.
		if (TutorialSteps[CurrentStep].Condition == TutorialStepCondition.Wait && IsWhileInGameTutorial)
		{
			OrbsManager.Instance.IsControlsAvailable = false;
		}
    }

    /// <summary>
    /// Builds the tutorial match on level 0 with opponent set 0 and pitch position 4 for the
    /// current, previous and new positions. It hides the referee through alpha 0 and presets a won
    /// duel. The step is applied only after the ball has moved and the board is prepared, so its
    /// orb setup finds a ready board.
    /// </summary>
    public void CreateGameTutorial()
    {
        SharedManager.Instance.CurrentMapData = MapsData.GetLevel(0);
        GameManager.UseSharedManagerFormation = true;
        SharedManager.Instance.CurrentOpponentsFormation = OpponentsData.GetOpponentsFormation(0);
        SharedManager.Instance.AIGKPowerPerLevel = OpponentsData.GetAIGKPowerPerLevel(0);
        SharedManager.Instance.AIPowerPerLevel = OpponentsData.GetAIPowerPerLevel(0);
        GameManager.Instance.GameBaseInit(true);
        GameManager.Instance.CurrentPitchPosition = 4;
        GameManager.Instance.PreviousPitchPosition = GameManager.Instance.CurrentPitchPosition;
        GameManager.Instance.NewPitchPosition = GameManager.Instance.CurrentPitchPosition;
        GameManager.Instance.Background.SetInitPosition();
        GameManager.Instance.PlayersController.LoadPlayerPrefab();
        GameManager.Instance.Referee.color = new Color(1f, 1f, 1f, 0f);
        GameManager.Instance.RefereeShadow.color = new Color(1f, 1f, 1f, 0f);
        GameManager.Instance.Background.PuzzleBoardAlpha(1f);
        GameManager.Instance.CurrentDuelResult = DuelResult.Win;
        GameManager.Instance.BallController.MoveBallToNewPitchPosition(() =>
        {
            GameManager.Instance.PowerupHUD.Disable();
            GameManager.Instance.SpawnInitialPlayers(false);
            OrbsManager.Instance.PrepareBoard(() =>
            {
                GameManager.Instance.FirstHalfStartAndGiveControlToOrbsManagerState();
                this.ApplyTutorialStep();
            }, false, null, true, false, true);
        }, false, true);
    }

    void Start()
    {
    }
	
    /// <summary>
    /// Debug keys: Y and U load a fixed board with a highlight path, W opens the name keyboard, and
    /// T logs the current step, condition and first action.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            this.SetupAndHighlightOrbs("0033535+3133535+3133335+4533454+3533333+3333510", "4.0+5.0+5.1+5.2+5.3+4.2+3.2+2.2+2.3+2.4+3.3+4.3+4.4+4.5+4.6");
        }
        else if (Input.GetKeyDown(KeyCode.U))
        {
            this.SetupAndHighlightOrbs("0033535+3133535+3133335+4533454+3533333+3333510", "4.0+5.0+5.1+5.2+5.3+4.2+3.2+2.2+2.3+2.4+3.3+4.3+4.4+4.5+4.6");
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            this.ChooseName();
        }
        else if (Input.GetKeyDown(KeyCode.T))
        {
            Debug.LogError("CURRENT TUTORIAL STEP = " + this.CurrentStep);
            Debug.LogError("CURRENT TUTORIAL CONDITION = " + this.TutorialSteps[this.CurrentStep].Condition.ToString());
            Debug.LogError("CURRENT TUTORIAL ACTION = " + this.TutorialSteps[this.CurrentStep].TutorialAction.ToString());
        }
	}
	
    /// <summary>
    /// Skips loaded level 0 and stops polling once the tutorial is complete.
    /// </summary>
    void LateUpdate()
    {
        if (Application.loadedLevel == 0)
        {
            return;
        }

        if (!this.TutorialIsCompleted)
        {
            this.CheckConditions();
            this.updateKeyboard();
        }
	}
	
    /// <summary>
    /// On board steps the guide is hidden on any release; only a FinishMovingOrb step advances.
    /// </summary>
    public void NotifyOrbReleased()
    {
        if (!this.TutorialIsCompleted)
        {
            if (!string.IsNullOrEmpty(this.TutorialSteps[this.CurrentStep].Orbs))
            {
                this.hideguide();
            }

            this.NotifyTutorialStep(TutorialStepCondition.FinishMovingOrb, true);
        }
    }

    /// <summary>
    /// A FinishMove step advances on any finished move. A FinishChangePosition step advances only
    /// if a position change was reported first, and the flag is consumed.
    /// </summary>
    public void NotifyMoveFinished()
    {
        if ( this.TutorialIsCompleted )
        {
            return;
        }
        
        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.FinishMove)
        {
            this.IncreaseTutorialStep();
        }
        else if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.FinishChangePosition && this.changedPosition)
		{
			this.changedPosition = false;
			this.IncreaseTutorialStep ();
		}
    }

    /// <summary>
    /// An ExtraTimePowerupIsAvailable step advances once the match timer shows under 2 seconds.
    /// </summary>
    public void NotifyOnControllAvailable()
    {
        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.ExtraTimePowerupIsAvailable)
        {
			int seconds = GameManager.Instance.IsQuickMatch ? SharedManager.Instance.CurrentMapData.MatchTime : SharedManager.Instance.CurrentMapData.MatchTime / 2;
			if (GameManager.Instance.MatchTimer.timeLeft < 2)
            {
                this.IncreaseTutorialStep();
            }
        }
    }

    /// <summary>
    /// Only records the change; NotifyMoveFinished does the advancing.
    /// </summary>
    public void NotifyChangePosition()
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.FinishChangePosition)
        {
            this.changedPosition = true;
        }
    }

	/// <summary>
	/// On the ChooseName step it advances and writes step 20 to the save key. The profile name is
	/// sent in every case.
	/// </summary>
	public void NotifyChooseName(string newName)
    {
		if (!this.TutorialIsCompleted && this.TutorialSteps [this.CurrentStep].Condition == TutorialStepCondition.ChooseName) 
		{
			this.IncreaseTutorialStep ();
			Instance.FinishInitialTutorial();
		}
		NetworkManagerUnity.Instance.UpdateProfileName (newName);
    }

    /// <summary>
    /// Shared gate for the notifications: the step advances only when the reported condition equals
    /// the current step's condition, so a stale or repeated notification is ignored.
    /// </summary>
    public void NotifyTutorialStep(TutorialStepCondition condition, bool hideGuide = true)
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        if (this.TutorialSteps[this.CurrentStep].Condition== condition)
        {
            if (hideGuide)
            {
                this.hideguide();
            }
            this.IncreaseTutorialStep();
        }
    }

    /// <summary>
    /// Parses the same 6 by 7 '+'-separated digit format as SpecificPrePositionnedBoard.
    /// </summary>
    public void SetupOrbs(string orbsSetup)
    {
        int[,] preposition = new int[6, 7];
        string[] spl = orbsSetup.Split('+');

        for (int y = 0; y < 6; y++)
        {
            for (int x = 0; x < 7; x++)
            {
                preposition[y, x] = int.Parse(spl[y][x].ToString());
            }
        }

        this.SetupOrbs(preposition);
    }

    /// <summary>
    /// PrepareBoard is told whether the board differs from the one on screen, and controls are
    /// enabled once it is ready.
    /// </summary>
    public void SetupOrbs(int[,] preparedBoard)
    {
		Instance.IsWhileInGameTutorial = true;
		OrbsManager.Instance.PrepareBoard(() => {
			OrbsManager.Instance.IsControlsAvailable = true;
		}, !IsTheSameBoard(preparedBoard), preparedBoard, true, false, true);
    }

    /// <summary>
    /// Highlighted orbs are '+'-separated "row.column" pairs, so "4.0+5.0" gives (4, 0) and then
    /// (5, 0). Their order sets the highlight order and the pointer path.
    /// </summary>
    public void SetupAndHighlightOrbs(string orbsSetup, string highlightedOrbs)
    {
        int[,] preposition = new int[6, 7];
        string[] spl = orbsSetup.Split('+');

        for (int y = 0; y < 6; y++)
        {
            for (int x = 0; x < 7; x++)
            {
                preposition[y, x] = int.Parse(spl[y][x].ToString());
            }
        }

        string[] spl2 = highlightedOrbs.Split('+');
        
		TupleInt[] highlightedOrbsData = new TupleInt[spl2.Length];
        for (int i = 0; i < spl2.Length; i++)
        {
            string[] spl3 = spl2[i].Split('.');
            highlightedOrbsData[i] = new TupleInt(int.Parse(spl3[0].ToString()), int.Parse(spl3[1].ToString()));
        }
        this.SetupAndHighlightOrbs(preposition, highlightedOrbsData);
    }

    /// <summary>
    /// Compares each of the 6 by 7 cells by the numeric value of its orb colour.
    /// </summary>
    private bool IsTheSameBoard(int[,] newBoard) {
        for (int i=0; i<6; ++i) {
            for (int j=0; j<7; ++j) {
                if ((int)OrbsManager.Instance.Board[i,j].Color != newBoard[i,j]) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Shows the board overlay first. Once the board is ready, it staggers the highlight masks
    /// across 0.75 s, each orb delayed by i * 0.75 / n: with 15 orbs they start 0.05 s apart and
    /// the last at 0.7 s. It then starts the pointer loop, unlocks only the first orb and enables
    /// controls. The highlight list must not be empty.
    /// </summary>
    public void SetupAndHighlightOrbs(int[,] preparedBoard, TupleInt[] highlightedOrbs)
    {
        Instance.IsWhileInGameTutorial = true;
        OrbsManager.Instance.BoardOverlay.Show(0.6f, () => {
            OrbsManager.Instance.PrepareBoard(() =>
            {
                this.TutorialHighlightedOrbs = new List<Orb>();
                float _highlightTimeTotal = 0.75f;
                float _highlightTime = _highlightTimeTotal / highlightedOrbs.Length;
                for (int i = 0; i < highlightedOrbs.Length; i++)
                {
                    OrbsManager.Instance.Board[highlightedOrbs[i].Val1, highlightedOrbs[i].Val2].ShowTutorialMask(i * _highlightTime);
                    this.TutorialHighlightedOrbs.Add(OrbsManager.Instance.Board[highlightedOrbs[i].Val1, highlightedOrbs[i].Val2]);
                    if (i < highlightedOrbs.Length - 1)
                    {
                        Utils.WaitForSecondsUtils(this, i * _highlightTime + 0.1f, () =>
                            {
                            });
                    }
                }
                this.StartPointerOnHighlightedOrbs();

                this.TutorialHighlightedOrbs[0].IsLocked = false;
                OrbsManager.Instance.IsControlsAvailable = true;
            }, !IsTheSameBoard(preparedBoard), preparedBoard, true, true, true);
        });
    }

    /// <summary>
    /// Destroys the segment objects and empties the list, so the list can be reused.
    /// </summary>
    public void RemoveLinesToHighlightedOrbs()
    {
        if (this.HighlightRenderers != null)
        {
            for (int i = 0; i < this.HighlightRenderers.Count; i++)
            {
                Destroy(this.HighlightRenderers[i].gameObject);
            }
            this.HighlightRenderers.Clear();
        }
    }

    /// <summary>
    /// n orbs get n - 2 normal segments and one end segment, so n - 1 in all, each joining
    /// consecutive orbs 15 units closer on z. With 4 orbs, segments 0-1 and 1-2 are normal and 2-3
    /// uses the end renderer.
    /// </summary>
    public void AddLinesToHighlightedOrbs()
    {
        this.HighlightRenderers = new List<LineRenderer>();
        for (int i = 0; i < this.TutorialHighlightedOrbs.Count - 2; i++)
        {
            this.HighlightRenderers.Add(Instantiate(Instance.TutorialLineRenderer) as LineRenderer);
        }
        this.HighlightRenderers.Add(Instantiate(Instance.TutorialLineEndRenderer) as LineRenderer);
        Orb previousOrb = this.TutorialHighlightedOrbs[0];
        for (int i = 1; i < this.TutorialHighlightedOrbs.Count; i++)
        {
            Orb currentOrb = this.TutorialHighlightedOrbs[i];
            LineRenderer currentRenderer = this.HighlightRenderers[i-1];
            currentRenderer.SetPosition(0, new Vector3(previousOrb.transform.position.x, previousOrb.transform.position.y, previousOrb.transform.position.z - 15f));
            currentRenderer.SetPosition(1, new Vector3(currentOrb.transform.position.x, currentOrb.transform.position.y, currentOrb.transform.position.z - 15f));

            previousOrb = this.TutorialHighlightedOrbs[i];
        }
    }

    /// <summary>
    /// Appends the next segment, from orb count - 1 to orb count after adding. It uses the end
    /// renderer once count reaches n - 2. With 4 orbs, the first two calls add normal segments and
    /// the third adds the end segment from orb 2 to orb 3. HighlightRenderers must already exist.
    /// </summary>
    private void AddNextLineToHighlightedOrbs()
    {
        bool secondToLast = true;
        if (this.HighlightRenderers == null)
        {
            secondToLast = false;
        }
        else if (this.HighlightRenderers.Count < this.TutorialHighlightedOrbs.Count - 2)
        {
            secondToLast = false;
        }

        this.HighlightRenderers.Add(secondToLast ? Instantiate(Instance.TutorialLineEndRenderer) as LineRenderer : Instantiate(Instance.TutorialLineRenderer) as LineRenderer);

        Orb previousOrb = TutorialHighlightedOrbs[this.HighlightRenderers.Count - 1];
        Orb currentOrb = TutorialHighlightedOrbs[this.HighlightRenderers.Count];
        LineRenderer currentRenderer = this.HighlightRenderers[this.HighlightRenderers.Count - 1];
        currentRenderer.SetPosition(0, new Vector3(previousOrb.transform.position.x, previousOrb.transform.position.y, previousOrb.transform.position.z - 15f));
        currentRenderer.SetPosition(1, new Vector3(currentOrb.transform.position.x, currentOrb.transform.position.y, currentOrb.transform.position.z - 15f));
    }

    /// <summary>
    /// Path points sit 55 units closer on z than each orb so the pointer draws in front.
    /// </summary>
    private void StartPointerOnHighlightedOrbs()
    {
        this.FingerPointerPath = new List<Vector3>();
        for (int i = 0; i < this.TutorialHighlightedOrbs.Count; i++)
        {
            this.FingerPointerPath.Add(new Vector3(this.TutorialHighlightedOrbs[i].transform.position.x, this.TutorialHighlightedOrbs[i].transform.position.y, this.TutorialHighlightedOrbs[i].transform.position.z - 55f));
        }

        TutorialFingerPointerController prefab = Resources.Load<TutorialFingerPointerController>("Prefabs/TutorialFingerPointer");
        TutorialFingerPointerController instance = Instantiate(prefab) as TutorialFingerPointerController;

        instance.transform.position = Vector3.zero;
        instance.Init(FingerPointerType.bottom, false);
        this.orbsPointer = instance;

        this.DoPointerMoveOnPath = true;
        this.FingerPointerMoveOnPath();
    }
    /// <summary>
    /// Travel time is 0.3 s per path point, so 15 points take 4.5 s. iTween calls
    /// FingerPointerMoveFinished by name on completion, which fades the pointer; the fade restarts
    /// the move while DoPointerMoveOnPath holds.
    /// </summary>
    private void FingerPointerMoveOnPath()
    {
        this.orbsPointer.SetPointerVisible();
        float delayTimePerJump = 0.3f;
        float timeToMove = FingerPointerPath.Count * delayTimePerJump;

        this.orbsPointer.transform.position = this.FingerPointerPath[0];
        Hashtable hash = iTween.Hash("movetopath", false, "islocal", true, "path", this.FingerPointerPath.ToArray(), "easetype", iTween.EaseType.linear.ToString(), "time", timeToMove,
                                     "oncompletetarget", this.gameObject, "oncomplete", "FingerPointerMoveFinished");
        iTween.MoveTo(this.orbsPointer.gameObject, hash);
    }

    private void FingerPointerMoveFinished()
    {
        if (this.DoPointerMoveOnPath)
        {
            this.orbsPointer.FadeOut(this.FingerPointerFadeOutFinished);
        }
    }

    private void FingerPointerFadeOutFinished()
    {
        if (this.DoPointerMoveOnPath)
        {
            this.FingerPointerMoveOnPath();
        }
    }

    /// <summary>
    /// The flag is cleared first so a pending move or fade callback does not restart the loop.
    /// </summary>
    public void DisableOrbsFingerPointer()
    {
        if (this.orbsPointer != null)
        {
            this.DoPointerMoveOnPath = false;
            this.orbsPointer.StopItween();
            iTween.Stop(this.orbsPointer.gameObject);
            Destroy(this.orbsPointer.gameObject);
            this.orbsPointer = null;
        }
    }

    /// <summary>
    /// Replaces any existing stadium pointer with one on the newly unlocked stadium, but only on a
    /// Force_ScrollToLastUnlockedStadium step.
    /// </summary>
    public void NotifyStadiumUnlockAnimationFinished()
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        if (this.StepContainsAction(this.CurrentStep, TutorialStepAction.Force_ScrollToLastUnlockedStadium))
        {
            this.DeleteStadiumPointer();
            this.ShowFingerPointerOnStadium();
        }
    }

    /// <summary>
    /// Parented to the stadium graphic at zero local offset, so the pointer follows the stadium as
    /// the map scrolls.
    /// </summary>
    public void ShowFingerPointerOnStadium()
    {
        Transform target = MapMenuManager.Instance.MapStadiums[ParametersManager.Instance.CurrentlyUnlockedMapIndex].GraphicController.transform;

        TutorialFingerPointerController prefab = Resources.Load<TutorialFingerPointerController>("Prefabs/TutorialFingerPointer");
        TutorialFingerPointerController instance = Instantiate(prefab) as TutorialFingerPointerController;

        instance.transform.parent = target;
        instance.transform.localPosition = Vector3.zero;
        instance.Init(FingerPointerType.bottom, true);

        this.currentMapPointer = instance;
    }

    /// <summary>
    /// Pointers are placed at z -17 whatever the target's depth.
    /// </summary>
    private void CreateFingerPointer(Vector3 targetPosition, FingerPointerType pointerType, bool move = true)
    {
        TutorialFingerPointerController prefab = Resources.Load<TutorialFingerPointerController>("Prefabs/TutorialFingerPointer");
        TutorialFingerPointerController instance = Instantiate(prefab) as TutorialFingerPointerController;

        instance.transform.position = new Vector3(targetPosition.x, targetPosition.y, -17f);
        instance.Init(pointerType, move);

        this.currentPointer = instance;
    }

    private void CreateFingerPointer(Transform target, FingerPointerType pointerType, bool move = true)
    {
        this.CreateFingerPointer(target.position, pointerType, move);
    }

    private void HidePointer()
    {
        if (this.currentPointer != null)
        {
            Destroy(this.currentPointer.gameObject);
            this.currentPointer = null;
        }
    }

    private void DeleteStadiumPointer()
    {
        if (this.currentMapPointer != null)
        {
            Destroy(this.currentMapPointer.gameObject);
            this.currentMapPointer = null;
        }
    }

    /// <summary>
    /// After a results popup closes on a level-up step, the daily reward check chain starts.
    /// </summary>
    public void OnResultsPopupClose()
    {
        if (this.TutorialIsCompleted)
        {
            return;
        }

        if (this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.LevelUp_ToLevel3 ||
            this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.LevelUp_ToLevel4 ||
            this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.LevelUp_ToLevel5 ||
            this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.LevelUp_ToLevel6 ||
            this.TutorialSteps[this.CurrentStep].Condition == TutorialStepCondition.LevelUp_ToLevel7)
        {
            this.CheckDailyReward();
        }
    }

    public bool TutorialDailyRewardsChecked
    {
        get
        {
            return this._tutorialDailyRewardsChecked;
        }
        set
        {
            this._tutorialDailyRewardsChecked = value;
        }
    }

    /// <summary>
    /// Starts the reward chain: the map calls DailyRewardChecked, which starts CheckPlayerReward;
    /// its callback then notifies the DailyRewardChecked condition.
    /// </summary>
    public void CheckDailyReward()
    {
        if (MapMenuManager.Instance != null)
        {
            MapMenuManager.Instance.DailyRewardCheckedAction = this.DailyRewardChecked;
        }
        this.TutorialDailyRewardsChecked = false;
    }

    public void DailyRewardChecked()
    {
        this.CheckPlayerReward();
    }

    public bool TutorialPlayerRewardsChecked
    {
        get
        {
            return this._tutorialPlayerRewardsChecked;
        }
        set
        {
            this._tutorialPlayerRewardsChecked = value;
        }
    }

    /// <summary>
    /// Registers the second callback of the reward chain; MapMenuManager must exist here.
    /// </summary>
    public void CheckPlayerReward()
    {
        MapMenuManager.Instance.PlayerRewardCheckedAction = this.PlayerRewardChecked;
        this.TutorialPlayerRewardsChecked = false;
    }

    public void PlayerRewardChecked()
    {
        this.NotifyTutorialStep(TutorialStepCondition.DailyRewardChecked);
    }
}
