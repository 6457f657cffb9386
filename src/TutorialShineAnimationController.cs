/*
 * Pulses a glow sprite's alpha between valueMin and valueMax with chained half-second iTween value
 * tweens. Each completion calls TutorialGlowStepFinished, which starts the opposite tween while
 * DoTutorailAnimation is set. Stopping clears the flag, so the running tween's next update or
 * completion sets alpha to 0 instead of going on.
 */
using UnityEngine;
using System.Collections;

public class TutorialShineAnimationController : MonoBehaviour {

    public tk2dBaseSprite TutorialGlowSprite;

    public float valueMin;
    public float valueMax = 0.7f;

    private bool DoTutorailAnimation;
    private bool increase;

	void Start () {
	
	}

    public void StartTutorialGlowAnimation()
    {
        if (TutorialGlowSprite == null)
        {
            return;
        }
        TutorialGlowSprite.gameObject.SetActive(true);
        DoTutorailAnimation = true;
        // increase starts false, so the first tween runs max to min. TutorialGlowDoAnimation flips
        // the flag before passing it on, so the next step runs min to max.
        increase = false;
        TutorialGlowStepFinished(increase);
    }

    public void StopTutorialGlowAnimation(bool disableSprite = true)
    {
        DoTutorailAnimation = false;
        if (disableSprite)
        {
            TutorialGlowSprite.gameObject.SetActive(false);
        }
    }

    private void TutorialGlowDoAnimation(float valueFrom, float valueTo)
    {
        // The flipped value is the completion parameter, which is what makes the direction
        // alternate.
        increase = !increase;
        Hashtable args = iTween.Hash("from", valueFrom, "to", valueTo, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "TutorialGlowColorOnUpdate", "oncompletetarget", gameObject, "oncomplete", "TutorialGlowStepFinished", "oncompleteparams", increase);
        iTween.ValueTo(gameObject, args);
    }

    void TutorialGlowStepFinished(bool doIncrease)
    {
        if (DoTutorailAnimation)
        {
            if (doIncrease)
            {
                TutorialGlowDoAnimation(valueMin, valueMax);
            }
            else
            {
                TutorialGlowDoAnimation(valueMax, valueMin);
            }
        }
        else
        {
            TutorialGlowColorOnUpdate(0.0f);
        }
    }

    /// <summary>
    /// While stopped, every update writes alpha 0, so a tween still in flight cannot bring the glow
    /// back.
    /// </summary>
    private void TutorialGlowColorOnUpdate(float value)
    {
        var color = TutorialGlowSprite.color;

        if (DoTutorailAnimation)
        {
            color.a = value;
        }
        else
        {
            color.a = 0f;
        }

        TutorialGlowSprite.color = color;
    }

    void Update() {
	
	}
}
