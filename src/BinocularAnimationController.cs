/*
 * Moves a shadow sprite through timed iTween moves and fades in two sequences. PlaySequenceOne
 * slides the shadow and fades it out, then calls its callback. PlaySequenceTwo slides it back in
 * and, when that move ends, goes straight into a third step: a blink, a brightening and an exit
 * move, followed by the second callback. Each iTween completion passes its step number to
 * SequenceFinished, which sends it to the matching callback or the next step.
 */
using UnityEngine;
using System.Collections;

public class BinocularAnimationController : MonoBehaviour {

	public tk2dBaseSprite PlayerShadow;
	public tk2dSpriteAnimator BlinkAnimation;
	public NewPlayersAnimationController newPlayersAnimationController;
	public tk2dBaseSprite smallSpinner;
	
	private System.Action OnFirstSequenceFinishedCallback;
	private System.Action OnSecondSequenceFinishedCallback;
	
	/// <summary>
	/// Dark grey (51 of 255) set at the start of each shadow move; OnColorValueChange later
	/// brightens it toward white.
	/// </summary>
	private Color ShadowBlackColor = new Color(51f / 255f, 51f / 255f, 51f / 255f, 1);
	private Color ShadowWhiteColor = new Color(1, 1, 1, 1);
	// Use this for initialization
	void Start () {
	
	}
	
	public void PlaySequenceOne(System.Action OnFinishCallback = null){
		if (smallSpinner != null) {
			// The spinner is hidden here and shown again only in step three.
			smallSpinner.gameObject.SetActive(false);		
		}		
		OnFirstSequenceFinishedCallback = OnFinishCallback;
		ShadowMove(1);
	}
	
	public void PlaySequenceTwo(System.Action OnFinishCallback = null){
		OnSecondSequenceFinishedCallback = OnFinishCallback;
		ShadowMove(2);
	}
	
	void ShadowMove(int step){
		if(step == 1){
			PlayerShadow.transform.localPosition = new Vector3(0.05f, 0, 0);
			PlayerShadow.transform.localScale = new Vector3(-1, 1, 1);
			PlayerShadow.color = ShadowBlackColor;

			Hashtable ht = iTween.Hash("islocal", true, "position", new Vector3(-1.1f, 0, 0), "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "SequenceFinished", "oncompleteparams", 1);
			iTween.MoveTo(PlayerShadow.gameObject, ht);

			// Alpha fades from 1 to 0 between 0.9 and 1.4 seconds, so the shadow is gone before
			// the 1.5 second move ends.
			Hashtable ht2 = iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "delay", 0.9f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "OnAplphaValueChange");
			iTween.ValueTo(gameObject, ht2);
		}else if(step == 2){
			// Restores full alpha, because sequence one leaves the shadow transparent.
			OnAplphaValueChange(1);
			PlayerShadow.transform.localPosition = new Vector3(-3.2f, 0, 0);
			PlayerShadow.transform.localScale = new Vector3(1, 1, 1);
			PlayerShadow.color = ShadowBlackColor;
				
			Hashtable ht = iTween.Hash("islocal", true, "position", new Vector3(-1.3f, 0, 0), "time", 1.5f, "oncompletetarget", gameObject, "oncomplete", "SequenceFinished", "oncompleteparams", 2);
			iTween.MoveTo(PlayerShadow.gameObject, ht);			
		}else if(step == 3){
			newPlayersAnimationController.PlayWhiteOverlayBlink(true);
			Hashtable ht = iTween.Hash("islocal", true, "position", new Vector3(-1.1f, 0, 0), "time", 1.3f);
				
			iTween.MoveTo(PlayerShadow.gameObject, ht);
			BlinkAnimation.Play();
			if (smallSpinner != null) {
				smallSpinner.gameObject.SetActive(true);

				// The spinner fades out between 0.6 and 1.1 seconds after it appears.
				Hashtable ht3 = iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "delay", 0.6f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "OnSpinnerAplphaValueChange");
				iTween.ValueTo(gameObject, ht3);
			}
			
			// The shadow brightens from 0.2 grey to full white between 0.2 and 0.5 seconds.
			Hashtable ht2 = iTween.Hash("from", 0.2f, "to", 1f, "time", 0.3f, "delay", 0.2f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "OnColorValueChange");
			iTween.ValueTo(gameObject, ht2);
			
			// The 1.32 second delay starts this exit move just after the 1.3 second move above
			// ends; its completion reports step 3.
			Hashtable ht4 = iTween.Hash("islocal", true, "position", new Vector3(4, 0, 0), "time", 0.3f, "delay", 1.32f, "oncompletetarget", gameObject, "oncomplete", "SequenceFinished", "oncompleteparams", 3);
			iTween.MoveTo(PlayerShadow.gameObject, ht4);		
		}
	}
	
	void OnSpinnerAplphaValueChange(float value){
		if(smallSpinner != null){
			Color mColor = smallSpinner.color;
			mColor.a = value;
			smallSpinner.color = mColor;
		}	
	}

	void OnAplphaValueChange(float value){
		Color mColor = PlayerShadow.color;
		mColor.a = value;
		PlayerShadow.color = mColor;
	}
	
	void SequenceFinished(int step){
		Debug.Log("Binocular sequence finished " + step);
		if(step == 1){
			if(OnFirstSequenceFinishedCallback != null){
				OnFirstSequenceFinishedCallback();
			}
		}
		
		// Step 2 has no callback of its own: it starts step 3, and the end of step 3 calls the
		// second-sequence callback.
		if(step == 2){
			ShadowMove(3);
		}
		
		if(step == 3){
			if(OnSecondSequenceFinishedCallback != null){
				OnSecondSequenceFinishedCallback();
			}
		}
	}
	
		void OnColorValueChange(float value){
		Color mColor = PlayerShadow.color;
		// Using the same value for r, g and b keeps the tint grey; alpha is left as it is.
		mColor.r = value;
		mColor.g = value;
		mColor.b = value;
		PlayerShadow.color = mColor;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
