/*
 * Drives a stamina display made of two stacked progress bars and a "value/max" label, which can be
 * set at once or tweened with iTween. SetStaminaWithAnimation tweens only the red bar and leaves
 * the main bar at its old value. SetStaminaWithAnimationHeal first aligns the main bar to the red
 * bar and then tweens the main bar. Both paths store their target in shared fields and end in
 * SetStaminaWithAnimationFinished, which snaps both bars and runs the stored callback. A separate
 * loop pulses the tutorial glow's alpha between 0 and 0.7 until it is stopped.
 */
using System.Collections;
using UnityEngine;
using System;

public class StaminaBarController : MonoBehaviour {
	//special visual enhancement
	public const float minVisualValue = 0.15f;

	public tk2dUIProgressBar ProgressBar;

	public tk2dUIProgressBar ProgressRedBar;

	public tk2dTextMesh StaminaLabel;

	public tk2dBaseSprite IconSprite;

	public tk2dBaseSprite TutorialStaminaGlow;

	// Use this for initialization
	void Start () {
	
	}

	int _helpValue; //for label
	int _maxValue; //for label
	
	int _destValue; //for bars
	int _realDestValue; //for label
	
	float _destinationValue;
	float _diffValue;
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetStamina(int value, int maxValue)
	{
		if (value > 0) 
		{
			// Positive stamina fills at least 15% of the bar. For example, 1 of 20 is 0.05, which
			// is raised to 0.15. Zero or negative values are shown unchanged.
			ProgressBar.Value = Math.Max(minVisualValue,(float)value/(float)maxValue);
			ProgressRedBar.Value = ProgressBar.Value;
		} 
		else 
		{
			ProgressBar.Value = ((float)value/(float)maxValue);
			ProgressRedBar.Value = ProgressBar.Value;
		}
		StaminaLabel.text = string.Format("{0}/{1}",value , maxValue);
	}

	Action staminaAnimationCallback;
	public void SetStaminaWithAnimation(int value , int maxValue , float time = 0.5f, Action callback = null)
	{
		staminaAnimationCallback = callback;
		_destinationValue = (float) value/(float)maxValue;

		_helpValue = (int)(_destinationValue * maxValue);
		_maxValue = maxValue;

		_destValue = value;
		_realDestValue = value;
		_diffValue = ProgressBar.Value - _destinationValue;

		if (value > 0) 
		{
			_destinationValue = Math.Max(minVisualValue,_destinationValue);
		}

		// iTween calls SetProgressBar by name with each interpolated value, and
		// SetStaminaWithAnimationFinished on this GameObject at the end, so those method names
		// must stay in step with these strings.
		Hashtable hashValues = iTween.Hash("from", ProgressRedBar.Value, "to", _destinationValue, "time", time, "onupdate", "SetProgressBar", "oncompletetarget", this.gameObject, "oncomplete", "SetStaminaWithAnimationFinished");
		iTween.ValueTo(this.gameObject, hashValues);

		// The label shows the target value at first, then is overwritten every frame as the tween
		// runs.
		StaminaLabel.text = string.Format("{0}/{1}",_helpValue,_maxValue);
	}

	public void SetStaminaWithAnimationHeal(int value , int maxValue , float time = 0.5f, Action callback = null)
	{
		staminaAnimationCallback = callback;
		_destinationValue = (float) value/(float)maxValue;
		
		_helpValue = (int)(_destinationValue * maxValue);
		_maxValue = maxValue;
		
		_destValue = value;
		_realDestValue = value;
		_realDestValue = value;
		
		if (value > 0) 
		{
			_destinationValue = Math.Max(minVisualValue,_destinationValue);
		}

		ProgressBar.Value = ProgressRedBar.Value;

		Hashtable hashValues = iTween.Hash("from", ProgressBar.Value, "to", _destinationValue, "time", time, "onupdate", "SetProgressBarHeal", "oncompletetarget", this.gameObject, "oncomplete", "SetStaminaWithAnimationFinished");
		iTween.ValueTo(this.gameObject, hashValues);
		
		StaminaLabel.text = string.Format("{0}/{1}",_helpValue,_maxValue);
	}

	void SetProgressBarHeal(float newValue)
	{
		_helpValue = (int)(newValue * _maxValue);	
		StaminaLabel.text = string.Format("{0}/{1}",_helpValue,_maxValue);
		ProgressBar.Value = newValue;
	}

	void SetProgressBar(float newValue)
	{
		// The label is derived from the clamped visual fraction. For example, a target of 1 of 20
		// tweens toward 0.15 and reads 3/20, until the finish handler writes the real 1/20.
		_helpValue = (int)(newValue * _maxValue);
		StaminaLabel.text = string.Format("{0}/{1}",_helpValue,_maxValue);
		ProgressRedBar.Value = newValue;	
	}

	/// <summary>
	/// Both bars are recomputed from the stored target rather than the tween's last value, using
	/// the same 15% floor, and the label uses the exact integer.
	/// </summary>
	void SetStaminaWithAnimationFinished()
	{ 
		float value = ((float)_destValue/(float)_maxValue);
		if(value > 0)
		{
			value = Math.Max(minVisualValue,value);
		}
		ProgressBar.Value = value;
		ProgressRedBar.Value = ProgressBar.Value;
		StaminaLabel.text = string.Format("{0}/{1}",_realDestValue,_maxValue);

		if(staminaAnimationCallback != null)
		{
			staminaAnimationCallback();
		}
	}

	private bool DoTutorailAnimation;
	/// <summary>
	/// Clearing increase and passing it makes the first step fade alpha from 0.7 down to 0.
	/// </summary>
	public void StartTutorialStaminaAnimation()
	{
		if(TutorialStaminaGlow == null) return;
		this.TutorialStaminaGlow.gameObject.SetActive(true);
		DoTutorailAnimation  = true;
		increase = false;
		TutorialStaminaStepFinished(increase);
	}

	public void StopTutorialStaminaAnimation()
	{
		this.TutorialStaminaGlow.gameObject.SetActive(false);
		// The tween already running still completes. Its completion then sees the cleared flag and
		// stops the loop.
		DoTutorailAnimation  = false;
	}

	private bool increase;
	void TutorialStaminaDoAnimation(float valueFrom , float valueTo)
	{
		// Each step flips increase and passes the new value as the completion parameter, so the
		// next step runs in the opposite direction.
		increase = !increase;
		Hashtable hashValues = iTween.Hash("from", valueFrom, "to", valueTo, "time", 0.5f, "easetype",iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TutorialStaminaColorOnUpdate", "oncompletetarget", this.gameObject, "oncomplete", "TutorialStaminaStepFinished", "oncompleteparams", increase);
		iTween.ValueTo(this.gameObject, hashValues);
	}

	void TutorialStaminaStepFinished(bool doIncrease)
	{
		if(DoTutorailAnimation)
		{
			if(doIncrease)
			{
				TutorialStaminaDoAnimation(0.0f,0.7f);
			}
			else
			{
				TutorialStaminaDoAnimation(0.7f,0.0f);
			}
		}
		else
		{
			this.TutorialStaminaGlow.gameObject.SetActive(false);
			// With the flag cleared, the alpha is set to 1, not to the 0 passed here.
			TutorialStaminaColorOnUpdate(0.0f);
		}
	}

	void TutorialStaminaColorOnUpdate(float value)
	{
		Color newColor = TutorialStaminaGlow.color;
		if(DoTutorailAnimation == true)
		{
			newColor.a = value;
		}
		else
		{
			newColor.a = 1;
		}
		TutorialStaminaGlow.color = newColor;
	}
}
