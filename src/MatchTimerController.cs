/*
 * Counts match time down one unit per turn and drives the timer text and a cutoff-based progress
 * bar. SetMatchTime arms the countdown with a finish callback. Each increaseTimeByTurn spends a
 * unit with a half-second tween, or spends an extra-time chance (shown as dots) once time is gone.
 * When time runs out, Update enters extra time in normal matches. The callback fires once, from
 * Update when GameManager's ForcedChangePossessionOfBall flag is raised, or from
 * ForceFinishMatchWhileExtraTime; it is then cleared. A separate loop pulses a tutorial glow's
 * alpha.
 */
using UnityEngine;
using System;
using System.Collections;

public class MatchTimerController : MonoBehaviour {

    public float timeLeft;

    public tk2dTextMesh TimeText;
    public tk2dTextMesh ExtraTimeText;
    public GameObject ProgressSprite;

    /// <summary>
    /// -1 means not in extra time. Otherwise it holds 1 or 0 for whether the player had the ball
    /// when time ran out.
    /// </summary>
    private int possessionOfBall;

    public tk2dBaseSprite TimerShine;
    public tk2dBaseSprite TimerShine2;

    public tk2dBaseSprite Rays;
    public GameObject TimeSeparator;
    public GameObject Dots;
    public tk2dBaseSprite[] DotsArray;

	public GameObject TutorialMask;
	public tk2dBaseSprite TutorialGlowSprite;

    public int ExtraTimeChances;
    private bool isQuick;
    private Action callbackOnTimeFinished;
    /// <summary>
    /// Set while a time-bar tween runs. Update ignores the finish checks until updateTimeFinished
    /// clears it, so the callback cannot fire mid-tween.
    /// </summary>
    private bool isWhileTimeUpdate;

    private bool DoTutorailAnimation;
    private bool increase;

	private void Start () {
        // A cutoff of 1 matches what updateTime would produce for zero elapsed time before
        // clamping.
        ProgressSprite.renderer.material.SetFloat("_Cutoff", 1f);
	}
    
    private void Update() {
        if (timeLeft <= 0 && callbackOnTimeFinished != null && !isWhileTimeUpdate) {
            // Runs only on the first frame after time is gone, because possessionOfBall stops
            // being -1 here.
            if (possessionOfBall == -1) {
                possessionOfBall = GameManager.Instance.IsPlayerInPossessionOfBall ? 1 : 0;
                if (!isQuick) {
                        AudioManager.Instance.PlaySFX(SoundEffects.VOCExtraTime);
                        // Extra time starts with ExtraTimeMoves chances.
                        ExtraTimeChances = PowerupsManager.Instance.ExtraTimeMoves;
                        ToggleExtraTime(true);
                } else {
                        GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation = true;
                }
            } else if (GameManager.Instance.ForcedChangePossessionOfBall) {
                GameManager.Instance.ForcedChangePossessionOfBall = false;
                GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation = false;
                if (callbackOnTimeFinished != null) {
                        callbackOnTimeFinished();
                }
                callbackOnTimeFinished = null;
            }
        } else if (timeLeft <= 1 && callbackOnTimeFinished != null && !isWhileTimeUpdate && GameManager.Instance.ForcedChangePossessionOfBall) {
            GameManager.Instance.ForcedChangePossessionOfBall = false;
            GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation = false;
            if (callbackOnTimeFinished != null) {
                callbackOnTimeFinished();
            }
            callbackOnTimeFinished = null;
        }
    }
    
    public void ToggleExtraTime(bool value) {
        if (value) {
            // The timer text is made fully transparent rather than deactivated, and the extra-time
            // label and dots are shown in its place.
            TimeText.color = new Color(0, 0, 0, 0);
            ExtraTimeText.gameObject.SetActive(true);
            Dots.SetActive(true);
            updateDots();
        } else {
            TimeText.color = Color.white;
            ExtraTimeText.gameObject.SetActive(false);
            Dots.SetActive(false);
            ExtraTimeChances = PowerupsManager.Instance.ExtraTimeMoves;
        }
    }
    
	public void ResetExtraTime() {
		// Guarantees at least one chance before the dots are redrawn.
		if (ExtraTimeChances < 1) {
			ExtraTimeChances = 1;
		}
		updateDots();
    }

    private void updateDots() {
        // Dot i is white while i is below ExtraTimeChances. For example, 2 chances with 3 dots
        // give white, white, black.
        for (int i = 0; i < DotsArray.Length; i++) {
            if (i < ExtraTimeChances) {
                DotsArray[i].color = Color.white;
            } else {
                DotsArray[i].color = Color.black;
            }
        }
    }

    public void SetInitialTime(float time, bool IsQuickMatch = false) {
		// Shows MatchHalfTime as two digits whatever time is passed in.
		TimeText.text = Constants.MatchHalfTime.ToString("D2");
		TimeSeparator.SetActive(!IsQuickMatch);
    }
    
    public void SetMatchTime(float time, Action callback = null, bool IsQuickMatch = false) {
        ExtraTimeChances = 0;
        isQuick = IsQuickMatch;
        possessionOfBall = -1;
        
        callbackOnTimeFinished = callback;
        timeLeft = time;
        TimeText.color = Color.white;
        // ToggleExtraTime(false) replaces the zero set above with ExtraTimeMoves.
        ToggleExtraTime(false);
        
        SetInitialTime(time, IsQuickMatch);
    }

    public void increaseTimeByTurn() {
        PlayerSkillManager Instance = PlayerSkillManager.Instance;
        
        // A free-turn skill consumes no time. Otherwise a unit is spent while any remain, and
        // after that an extra-time chance is spent.
        if (Instance && Instance.ActiveInGame && Instance.TurnDoNotCostTime) {
            Instance.UseTurnDoNotCostTime();
        } else if (timeLeft > 0) {
            timeLeft--;
            // barValue is total elapsed units across both halves. With a half of 10 in the second
            // half and 7 left, it is 10 + 3 = 13, and the bar tweens from 12 to 13.
            float barValue = GameManager.Instance.CurrentHalf == 1 ? 0 : Constants.MatchHalfTime;
            barValue += Constants.MatchHalfTime - timeLeft;
            float barValueFrom = barValue - 1;

            isWhileTimeUpdate = true;
            Hashtable iTweenProperties = iTween.Hash(
                                "from", barValueFrom,
                                "to", barValue,
                                "time", 0.5f,
                                "onupdate", "updateTime",
                                "oncomplete", "updateTimeFinished"
            );
            iTween.ValueTo(this.gameObject, iTweenProperties);
        } else if (ExtraTimeChances > 0) {
            ExtraTimeChances--;
            updateDots();
        }
    }
    
    public void UseExtraTimePowerup() {
        float AmountOfTime = PowerupsManager.Instance.ExtraTimeMoves;
        // Quick matches always take this path, even at zero time, so they gain time rather than
        // chances.
        if (timeLeft > 0 || GameManager.Instance.IsQuickMatch) {
	        float barValue = GameManager.Instance.CurrentHalf == 1 ? 0 : Constants.MatchHalfTime;
            barValue += Constants.MatchHalfTime - timeLeft;

			// The tween runs backward, rewinding the bar by the added time.
			float barValueTo = barValue - AmountOfTime;
			timeLeft += AmountOfTime;

            isWhileTimeUpdate = true;
			Hashtable iTweenProperties3 = iTween.Hash(
                                "from", barValue,
                                "to", barValueTo,
                                "time", 0.5f,
                                "onupdate", "updateTime",
                                "oncomplete", "updateTimeFinished"
            );
            iTween.ValueTo(this.gameObject, iTweenProperties3);

            iTween.PunchScale(TimeText.gameObject, new Vector3(0.5f, 0.5f, 0.0f), 1.0f);
        } else {
            // Caps chances at ExtraTimeMoves. For example, with a cap of 3 and 2 held, only 1 is
            // added.
            if (ExtraTimeChances + AmountOfTime > PowerupsManager.Instance.ExtraTimeMoves) {
                AmountOfTime = PowerupsManager.Instance.ExtraTimeMoves - ExtraTimeChances;
            }
            ExtraTimeChances += (int)AmountOfTime;
            updateDots();
        }
    }

    private void updateTime(float newValue) {
        // newValue is elapsed units. In a normal match's second half the half length is added
        // back, so a half of 10 with 13 elapsed shows 07.
        float value = Constants.MatchHalfTime - newValue;
        if (!isQuick && GameManager.Instance.CurrentHalf == 2) {
            value += Constants.MatchHalfTime;
        }
        TimeText.text = ((int)value).ToString("D2");
        
        // Progress is 1 minus elapsed over total match length, clamped to 0.02–0.97. For example,
        // a quick match with a half of 10 and 5 elapsed gives 0.5.
        float progress = isQuick ? Constants.MatchHalfTime : Constants.MatchHalfTime * 2;
        progress = 1 - (newValue / progress);
        if (progress <= 0.02f) {
            progress = 0.02f;
        }
        if (progress >= 0.97f) {
            progress = 0.97f;
        }
        ProgressSprite.renderer.material.SetFloat("_Cutoff", progress);
    }

    private void updateTimeFinished() {
        isWhileTimeUpdate = false;
    }

    public bool IsAnyTimeLeft() {
        return timeLeft > 0;
    }

	public bool IsAnyTimeLeftForNewAction(){
		// A new action needs more than one unit left.
		return timeLeft > 1;
	}

    public bool IsWhileExtraTime() {
        return possessionOfBall != -1;
    }

    public void ForceFinishMatchWhileExtraTime() {
        // Clears the extra-time marker first, so IsWhileExtraTime is false when the callback runs.
        possessionOfBall = -1;
        if (GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation) {
            GameManager.Instance.PlayersController.HidePlayers();
        }
        GameManager.Instance.ForcedChangePossessionOfBall = false;
        GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation = false;
        if (callbackOnTimeFinished != null) {
            callbackOnTimeFinished();
        }
        callbackOnTimeFinished = null;
    }
	
	public void StartTutorialGlowAnimation(){
		if(TutorialGlowSprite == null){
			return;
		}

		TutorialGlowSprite.gameObject.SetActive(true);
		// Starting with increase false fades from 0.7 to 0. TutorialGlowDoAnimation flips increase
		// and passes it as the completion parameter, so steps alternate fading up and down every
		// 0.5s until DoTutorailAnimation is cleared.
		DoTutorailAnimation = true;
		increase = false;
		TutorialGlowStepFinished(increase);
	}
	
	public void StopTutorialGlowAnimation(){
		DoTutorailAnimation = false;
		TutorialGlowSprite.gameObject.SetActive(false);
	}


	private void TutorialGlowDoAnimation(float from, float to){
		increase = !increase;

		Hashtable iTweenProperties = iTween.Hash("from", from, "to", to, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TutorialGlowColorOnUpdate",
		                                         "oncompletetarget", this.gameObject, "oncomplete", "TutorialGlowStepFinished", "oncompleteparams", increase);
		iTween.ValueTo(gameObject, iTweenProperties);
	}
	
	private void TutorialGlowStepFinished(bool doIncrease){

		if(DoTutorailAnimation){
			if(doIncrease){
				TutorialGlowDoAnimation(0, 0.7f);
			}else{
				TutorialGlowDoAnimation(0.7f, 0);
			}
		}else{
			// After the loop is stopped, the final step forces the glow's alpha to 0.
			TutorialGlowColorOnUpdate(0);
		}
	}
	
	private void TutorialGlowColorOnUpdate(float value){
		Color newColor = TutorialGlowSprite.color;

		if(DoTutorailAnimation){
			newColor.a = value;
		}else{
			newColor.a = 0;
		}

		TutorialGlowSprite.color = newColor;
	}
}
