/*
 * Guides the player through the first-use steps of the PVP screen, keeping the step as an int
 * under a save key. CheckTutorialSteps clears any guide, pointer or play-button glow, then shows
 * what the saved step needs. NotifyTutorialStep advances only when the given step is the current
 * one, then redraws. Reaching Finished sets a flag that stops click handling in Update and turns
 * off the PVP marker on the map.
 */
using UnityEngine;

public class PVPTutorialController : MonoBehaviour 
{
	public enum PvpTutorialSteps
	{
		FirstOpen = 0,
		ShowWeeklyCup = 1,
		WeeklyCupExplanation = 2,
		Finished = 3
	}
    
    public Transform GuideContainer;

	void Start () 
	{
    }


	void Update () 
	{
        // Each click notifies WeeklyCupExplanation and then FirstOpen, and each notification
        // redraws. At FirstOpen the second notification advances to ShowWeeklyCup. At
        // WeeklyCupExplanation the first advances to Finished. At ShowWeeklyCup a click only
        // redraws; that step moves on only through NotifyTutorialStep(ShowWeeklyCup).
        if( Input.GetMouseButtonDown(0) && !finished)
        {   
            NotifyTutorialStep(PvpTutorialSteps.WeeklyCupExplanation);
            NotifyTutorialStep(PvpTutorialSteps.FirstOpen);
        }

	}

    /// <summary>
    /// -1 means the value is not loaded yet. The first read loads the saved step, defaulting to
    /// FirstOpen, and the setter saves every change at once.
    /// </summary>
    private int _currentStep = -1;
    private int CurrentStep
    {
        get
        {
            if (_currentStep == -1)
            {
                _currentStep = SaveLoadManager.Instance.GetInt("TutorialPvpStepPrefix", (int)PvpTutorialSteps.FirstOpen);
            }
            return _currentStep;
        }
        set
        {
            _currentStep = value;
            SaveLoadManager.Instance.SetInt("TutorialPvpStepPrefix", _currentStep);
        }
    }

    public void OnPopupHide()
    {
        Clear();
    }

    public void CheckTutorialSteps()
    {
        // Clearing first means only the current step's visuals are ever shown.
        Clear();

        switch ((PvpTutorialSteps)CurrentStep)
        {
            case PvpTutorialSteps.FirstOpen:
                {
                    showGuide("ID_POSTTUTORIAL_PVPTEXT_01");
                    GlowOnPlayButton(true);

                    break;
                }
            case PvpTutorialSteps.ShowWeeklyCup:
                {
                    CreateFingerPointer(PvpPopupController.Instance.WeeklyCupTabSprite.transform.position, FingerPointerType.top);
				
                    break;
                }
            case PvpTutorialSteps.WeeklyCupExplanation:
                {
                    showGuide("ID_POSTTUTORIAL_PVPTEXT_02");
                        
				VaultManager.Instance.Tutorial("PVPTutorialStep02");
                        FlurryUnityManager.Instance.Tutorial("PVPTutorialStep02");                    

                    break;
                }
          
            case PvpTutorialSteps.Finished:
                {
                    finished = true;
                    MapMenuManager.Instance.pvpExclamationMark.SetBuildingState(false);

                    break;
                }
                
        }
    }

    public void NotifyTutorialStep(PvpTutorialSteps step)
    {
        // The increment goes through the setter, so the advance is saved immediately. Naming any
        // other step changes nothing but still redraws.
        if (CurrentStep == (int)step)
    {
            CurrentStep++;
        }

        CheckTutorialSteps();
    }

	#region Functionality

	private void Clear()
	{   
        hideguide();
        GlowOnPlayButton(false);
        HidePointer();
	}

    private GameObject currentGuide;
    private bool finished;

    private void hideguide()
    {
        if (currentGuide != null)
        {
            Destroy(currentGuide.gameObject);
            currentGuide = null;
        }
    }

    private void showGuide(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        var frame = TutorialGuideFramePosition.Strip;
        
		var tutorialGuide = Resources.Load<TutorialGuideController>("Prefabs/TutorialGuide_StripVersion");
		var guide = Instantiate(tutorialGuide) as TutorialGuideController;
        // The prefab's local position is read before reparenting, then reapplied under
        // GuideContainer with y fixed at -27.5.
        var startPos = guide.transform.localPosition;
        
        guide.transform.parent =  GuideContainer;
                
        startPos = new Vector3(startPos.x, 0 - 27.5f, startPos.z);

        guide.transform.localPosition = startPos;
        
		guide.Show(text, frame);

        currentGuide = guide.gameObject;
	}

    private TutorialFingerPointerController currentPointer;
	private void CreateFingerPointer(Vector3 targetPosition, FingerPointerType pointerType, bool move = true)
	{
		Debug.LogWarning("Create finger Pointer");
		var pointer = Instantiate(Resources.Load<TutorialFingerPointerController>("Prefabs/TutorialFingerPointer")) as TutorialFingerPointerController;
        // The pointer takes the target's world x and y, with z fixed at -17.
        pointer.transform.position = new Vector3(targetPosition.x, targetPosition.y, -17.0f );
		pointer.Init(pointerType, move);
        currentPointer = pointer;
	}

	private void HidePointer()
	{
		Debug.LogWarning("Hide pointer");
        if(currentPointer != null)
        {
            Destroy(currentPointer.gameObject);
            currentPointer = null;
        }
	}
    
    public tk2dBaseSprite RandomOpponentPlayButtonSprite;

    private bool DoTutorailAnimation;
    private bool increase;
    
	private void GlowOnPlayButton(bool show)
	{
        if( show )
        {
            StartTutoriaGlowAnimation();
        }
        else
        {
            StopTutorialGlowAnimation();
        }
    }
    
    /// <summary>
    /// Starts a fade loop on the play-button glow. Because increase starts false, the first pass
    /// fades from 0.7 to 0. Passes then alternate every half second until DoTutorailAnimation is
    /// cleared.
    /// </summary>
    public void StartTutoriaGlowAnimation()
    {
        if (RandomOpponentPlayButtonSprite == null)
            return;

        RandomOpponentPlayButtonSprite.gameObject.SetActive(true);
        DoTutorailAnimation = true;
        increase = false;
        TutorialGlowStepFinished(increase);
    }
    
    public void StopTutorialGlowAnimation()
    {
        DoTutorailAnimation = false;
        if (RandomOpponentPlayButtonSprite != null)
            RandomOpponentPlayButtonSprite.gameObject.SetActive(false);
    }
    
    void TutorialGlowDoAnimation(float valueFrom, float valueTo)
    {
        // Flipping increase before building the hash makes the completion handler run the opposite
        // direction on the next pass.
        increase = !increase;
        
        var hash = iTween.Hash("from", valueFrom,
                               "to", valueTo,
                               "time", 0.5f,
                               "easetype", iTween.EaseType.linear, 
                               "onupdatetarget", gameObject,
                               "onupdate", "TutorialGlowColorOnUpdate",
                               "oncompletetarget", gameObject,
                               "oncomplete", "TutorialGlowStepFinished",
                               "oncompleteparams", increase);

        iTween.ValueTo(gameObject, hash);
    }
    
    /// <summary>
    /// iTween calls this by name with the oncompleteparams value. Once stopped, it zeroes the alpha
    /// and hides the sprite instead of starting another pass.
    /// </summary>
    void  TutorialGlowStepFinished(bool doIncrease)
    {
        if (DoTutorailAnimation)
        {
            if (doIncrease)
            {
                TutorialGlowDoAnimation(0.0f, 0.7f);
            }
            else
            {
                TutorialGlowDoAnimation(0.7f, 0.0f);
			}
        }
        else
        {
            TutorialGlowColorOnUpdate(0.0f);
            RandomOpponentPlayButtonSprite.gameObject.SetActive(false);
        }
    }
    
    void TutorialGlowColorOnUpdate(float value)
    {
        Color alpha = RandomOpponentPlayButtonSprite.color;

        // Only the alpha changes. An update that arrives after stopping forces the alpha to 0 and
        // hides the sprite.
        if (DoTutorailAnimation)
        {
            alpha.a = value;
        }
        else
        {
            alpha.a = 0.0f;
            RandomOpponentPlayButtonSprite.gameObject.SetActive(false);
        }
        
        RandomOpponentPlayButtonSprite.color = alpha;
    }

	#endregion
}
