/*
 * Shows an exclamation mark with a pulsing glow while the flag saved in PlayerPrefs under
 * savePrefix is 1, and hides it otherwise. Setting the flag through SetBuildingState saves it and
 * checks the state again at once.
 */
using UnityEngine;
using System.Collections;

public class BuildingExlamationMarkController : MonoBehaviour {

	public tk2dBaseSprite ExclamationMarkSprite;
	public tk2dBaseSprite GlowSprite;
	public string savePrefix;
	private bool DoAnimation;
	private bool increase;
	
	// Use this for initialization
	void Start () {
		CheckBuildingStatus();
	}	
	
	public void SetBuildingState(bool notOpenedYet){
		ExclamationActive = notOpenedYet;
	}
	
	private bool ExclamationActive {
		get { return PlayerPrefs.GetInt(savePrefix, 0) == 0 ? false : true; }
		set { 
			int valueToSave = value ? 1 : 0;
			PlayerPrefs.SetInt(savePrefix, valueToSave); 
			CheckBuildingStatus();
		}
	}	
	
	
	public void CheckBuildingStatus() {	
		if(string.IsNullOrEmpty(savePrefix)){
			Debug.LogError("Save prefix is null!!!!!!!!!!!!");
		}
		
		if (ExclamationActive) {
			// DoAnimation stops a second chain of tweens from starting while one is already
			// running.
			if(!DoAnimation){
				StartExclamationAnimation();
			}
		}else{
			StopAnimation();
		}	
	}
		
	void StartExclamationAnimation() {
		Debug.Log("StartExclamationAnimation");
		if(GlowSprite == null || ExclamationMarkSprite == null){
			return;
		}
		
		GlowSprite.gameObject.SetActive(true);
		ExclamationMarkSprite.gameObject.SetActive(true);
		DoAnimation = true;
		increase = false;
		StepFinished(increase);
	}
	
	void StopAnimation(){
		DoAnimation = false;
		ExclamationMarkSprite.gameObject.SetActive (false);		
		GlowSprite.gameObject.SetActive (false);
	}
	
	void ExclamationDoAnimation(float valueFrom, float valueTo) {
		increase = !increase;
		// Example of the ping-pong: the start passes false, which gives a 0.7 to 0 fade and sets
		// increase to true. That completion gives a 0 to 0.7 fade and sets increase back to false.
		// Each half takes 0.5 seconds.
		Hashtable ht = iTween.Hash("from", valueFrom, "to", valueTo, "time", .5f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "onupdate", "OnUpdate", "oncompletetarget", gameObject, "oncomplete", "StepFinished", "oncompleteparams", increase);
		iTween.ValueTo(gameObject, ht);
	}
	
	void StepFinished(bool doIncrease){
		if(DoAnimation){
			if(doIncrease){
				ExclamationDoAnimation(0f, 0.7f);
			}else{
				ExclamationDoAnimation(0.7f, 0f);
			}
		}else{
			GlowSprite.gameObject.SetActive (false);
			OnUpdate(0);
		}	
	}
	
	void OnUpdate(float value) {
		Color mColor = GlowSprite.color;
		if(DoAnimation){
			mColor.a = value;
		}else{
			mColor.a = 1;
		}
		GlowSprite.color = mColor;
	}
}
