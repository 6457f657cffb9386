/*
 * Shows a building's locked or unlocked state and plays its unlock celebration. Setting IsLocked
 * applies the state at once: when locked, the padlock is visible and the building is greyed.
 * PlayUnlockAnimation starts the padlock fade right away. Once a spawned fireworks prefab reports
 * it has finished, it plays the sprite fireworks, stadium glow, yellow circle and stars, and
 * restores the building's colour. AnimationIsPlaying stays true until the yellow circle's fade
 * ends, which also notifies the tutorial.
 */
using UnityEngine;
using System.Collections;

public class BuildingController : MonoBehaviour {
	public tk2dBaseSprite PadlockIcon;
	public tk2dBaseSprite BuildingIcon;
	public tk2dUIItem BuildingButton;
	public ParticleSystem Stars;
	public tk2dSpriteAnimator[] FireworksAnimation = new tk2dSpriteAnimator[2];
	public tk2dBaseSprite yellowCircle;
	
	/// <summary>
	/// Grey tint (102 of 255) applied to the building while it is locked.
	/// </summary>
	private Color lockedColor = new Color(102f / 255f, 102f / 255f, 102f / 255f, 1f);
	[SerializeField]
	private bool isLocked;
	private bool animationIsPlaying;
	
	public bool AnimationIsPlaying{
		get{
			return animationIsPlaying;
		}
	}
	
	public bool IsLocked {
		get {
			return this.isLocked;
		}

		set {
			isLocked = value;
			SetState(isLocked);
		}
	}

	private void SetState(bool locked) {
		PadlockIcon.gameObject.SetActive( locked );
		SetBuildingSprite(locked);
		
		if(locked){
			// Resets padlock alpha to 1, because the unlock animation leaves it faded to 0.
			PadLockOnAlphaChange(1);
		}
	}
	
	private void SetBuildingSprite(bool isLocked){
		BuildingIcon.color = isLocked ? lockedColor : Color.white;
	}
	
	public void PlayUnlockAnimation() {
		this.animationIsPlaying = true;
		Utils.WaitForSecondsUtils(this, 0.5f, () => {
			AudioManager.Instance.PlaySFX(SoundEffects.MenusBuildingUnlock);
		});
		Debug.LogWarning("PlayUnlockAnimation ", this);
		PlayMoreFireworks(()=>{
			PlayFireworksAnimation(null);
			PlayStadiumGlow();
			SetBuildingSprite(false);
			PlayYellowCircleAnimation();
			Stars.Play();
		});
		
		PadUnlockAnimation();
	}
	
	private void PlayMoreFireworks(System.Action Callback){
		Stars.Play();
			
		// The prefab is parented to this building and is destroyed in its own finish callback
		// before Callback runs.
		var particle = Instantiate(Resources.Load("Prefabs/StadiumFireworks")) as GameObject;
		particle.transform.parent = this.transform;
		particle.transform.localScale = Vector3.one;
		particle.transform.localPosition = new Vector3(3,8,-0.5f);
		particle.GetComponent<StadiumFireworksController>().PlayFireworksAnimation(()=>{
			Destroy(particle);
			if(Callback != null){
				Callback();
			}
		});
	}
	
	public void PlayFireworksAnimation(System.Action callback) {
		for(int i = 0; i < FireworksAnimation.Length; i++){
			FireworksAnimation[i].gameObject.SetActive(true);
			if (i == 0) {
				// Only the first animator gets a handler: every animation event it fires hides and
				// stops all the fireworks and calls callback.
				FireworksAnimation[i].AnimationEventTriggered = (anim, clip, idx) => {
					ShowFireworks(false);
					if (callback != null) {
						callback();
					}
				};				
			}

			FireworksAnimation[i].Play();
		}
	}
	
	void ShowFireworks(bool show){
		for(int i = 0; i < FireworksAnimation.Length; i++){
			if(FireworksAnimation[i] != null){	
				FireworksAnimation[i].gameObject.SetActive(show);
			}
			
			if(!show){
				// Hiding also stops each animator.
				FireworksAnimation[i].Stop();
			}
		}
	}

	void PlayYellowCircleAnimation() {
		yellowCircle.gameObject.SetActive(true);
		YellowCircleOnAlphaChange(0.8f);
		// The circle grows from zero to double size over 1.1 seconds, with overshoot easing.
		yellowCircle.transform.localScale = Vector3.zero;
		
		Hashtable ht = iTween.Hash("islocal", true, "scale", new Vector3(2, 2, 1), "time", 1.1f, "easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(yellowCircle.gameObject, ht);
		// Alpha falls from 0.8 to 0 between 0.2 and 1.1 seconds; its completion ends the unlock
		// sequence.
		Hashtable ht2 = iTween.Hash("from", 0.8f, "to", 0f, "time", 0.9f, "delay", 0.2f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "YellowCircleOnAlphaChange", "oncompletetarget", gameObject, "oncomplete", "YellowCircleAnimationFinished");
		iTween.ValueTo(gameObject, ht2);
	}
	
	void YellowCircleOnAlphaChange(float value){
		Color mColor = yellowCircle.color;
		mColor.a = value;
		yellowCircle.color = mColor;
	}
	
	void YellowCircleAnimationFinished() {
		this.animationIsPlaying = false;
		Debug.LogWarning("sequence finished");
		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.BuildingAnimationComleted, true);
	}
	
	void PadUnlockAnimation(){
		PadlockIcon.transform.localScale = Vector3.one;
		PadlockIcon.SetSprite("lock_unlocked");
		
		Hashtable ht = iTween.Hash("islocal", true, "scale", new Vector3(2, 2, 1), "time", 2f, "easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(PadlockIcon.gameObject, ht);
		
		// The padlock fades out over the last 0.5 seconds of its 2 second grow.
		Hashtable ht2 = iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "delay", 1.5f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "PadLockOnAlphaChange");
		iTween.ValueTo(gameObject, ht2);		
	}
	
	void PadLockOnAlphaChange(float value){
		Color mColor = PadlockIcon.color;
		mColor.a = value;
		PadlockIcon.color = mColor;
	}
	
	void PlayStadiumGlow(){
		// Values rise from 0.4 to 1 over 0.9 seconds, then after a 1.4 second delay fall from 1 to
		// 0 over 0.3 seconds. Each value is sent to StadiumGlowOnAlphaChange by name.
		Hashtable ht = iTween.Hash("from", 0.4f, "to", 1f, "time", 0.9f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "StadiumGlowOnAlphaChange");
		iTween.ValueTo(gameObject, ht);
		
		Hashtable ht2 = iTween.Hash("from", 1f, "to", 0f, "time", 0.3f, "delay", 1.4f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "StadiumGlowOnAlphaChange");
		iTween.ValueTo(gameObject, ht2);
	}
	
}
