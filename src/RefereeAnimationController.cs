/*
 * Shows the referee sprite, plays its animation, then shrinks it to three quarters and lifts it
 * over half a second before running the caller's callback; HideRefeere fades it out afterwards.
 * The callback passed to PlayAnimation is held in onFinishAction until the scale tween's
 * completion message reaches moveAndRefereeFinished, so OnFinished must run after PlayAnimation
 * for that callback to fire.
 */
using UnityEngine;
using System;

public class RefereeAnimationController : MonoBehaviour 
{
	public tk2dBaseSprite refereeSprite;
	public Animation animation;
	private Action onFinishAction;
	// Use this for initialization
	void Start () {
	
	}

	public void BaseInit() {
		refereeSprite.gameObject.SetActive(true);
		refereeSprite.SetSprite("free_kick_referee_1");
	}
	
	public void ChangeRefereeSprite() {
		refereeSprite.SetSprite("free_kick_referee_2");
	}
	
	public void PlayAnimation(Action callback) {
		onFinishAction = callback;
		// Undo the 0.75 shrink that OnFinished leaves behind, so a replay starts at full size.
		refereeSprite.transform.localScale = Vector3.one;
		animation.Play();
	}
	
	public void OnFinished()
	{
		// Only this tween names an oncomplete, so the callback fires once; both tweens last 0.5s
		// and finish together.
		iTween.ScaleTo(refereeSprite.gameObject, iTween.Hash("isLocal", true, "time", .5f, "easetype", iTween.EaseType.linear.ToString(),
                                                "scale", Vector3.one * .75f, "oncompletetarget", gameObject, "oncomplete", "moveAndRefereeFinished"));

        iTween.MoveBy(refereeSprite.gameObject, iTween.Hash("isLocal", true, "time", .5f, "easetype", iTween.EaseType.linear.ToString(),
                                                 "y" , 4.7333336f, "oncompletetarget", gameObject));
	}
	
	public void HideRefeere() {
		refereeSprite.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(refereeSprite, 0f, .5f, () => {
			// Restore full colour after the fade so the next BaseInit shows an opaque sprite.
			refereeSprite.color = Color.white;
			refereeSprite.gameObject.SetActive(false);
		});
	}
	
	/// <summary>
	/// Reached by name through iTween's "oncomplete" string, so renaming it silently stops the
	/// callback.
	/// </summary>
	private void moveAndRefereeFinished() {
		if(onFinishAction != null) {
			onFinishAction();	
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
