/*
 * Shows and hides a popup by scaling its object between full size and zero X/Y, either with a 0.3
 * second iTween that ignores time scale or instantly, while fading an overlay sprite and toggling
 * its collider. Callbacks are kept in fields and run when iTween sends ShowCompleted or
 * HideCompleted by name, or they are called directly on the immediate paths.
 */
using UnityEngine;
using System;

public class PopupController : MonoBehaviour {

	public SpriteAlphaAnimator Overlay;

	/// <summary>
	/// Held until the show tween's completion message arrives; a second Show before then replaces
	/// it.
	/// </summary>
	private Action _showCallback;
	private Action _hideCallback;

	public void Show(Action callback = null, bool immediate = false){
		// The object is activated before tweening because the scale tween runs on this object.
		this.gameObject.SetActive (true);
		this._showCallback = callback;

		if(!immediate){
			AudioManager.Instance.PlaySFX(SoundEffects.MenusPopupOn);

			// Scales to 1 with overshoot over 0.3 s; iTween then calls ShowCompleted on this
			// object by string, so renaming that method silently drops the callback.
			var parameters0 = iTween.Hash("ignoretimescale", true, "islocal", true, "scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", .3f, "oncompletetarget", this.gameObject, "oncomplete", "ShowCompleted");
			iTween.ScaleTo(this.gameObject, parameters0);

			if(this.Overlay != null){
				this.Overlay.gameObject.SetActive(true);
				this.Overlay.ChangeAlpha(this.Overlay.GetComponent<tk2dBaseSprite>(), 0.75f, .3f);

				if(this.Overlay.GetComponent<BoxCollider>() != null){
					this.Overlay.GetComponent<BoxCollider>().enabled = true;
				}
			}
		}else{
			// Jumps straight to the end state, sets the overlay alpha with zero duration, and runs
			// the completion handler synchronously, so the callback fires before Show returns.
			this.gameObject.transform.localScale = Vector3.one;

			if(this.Overlay != null){
				this.Overlay.gameObject.SetActive(true);
				this.Overlay.ChangeAlpha(this.Overlay.GetComponent<tk2dBaseSprite>(), 0.75f, 0f);

				if(this.Overlay.GetComponent<BoxCollider>() != null){
					this.Overlay.GetComponent<BoxCollider>().enabled = true;
				}
			}

			this.ShowCompleted();
		}
	}

	public void Hide(Action callback = null, bool immediate = false){

		if(!immediate){
			AudioManager.Instance.PlaySFX(SoundEffects.MenusPopupOff);

			// Z stays 1 so only X and Y collapse; HideCompleted is invoked by name once the 0.3 s
			// easeInBack tween ends.
			var parameters0 = iTween.Hash("ignoretimescale", true, "islocal", true, "scale", new Vector3(0,0,1), "easetype", iTween.EaseType.easeInBack, "time", .3f, "oncompletetarget", this.gameObject, "oncomplete", "HideCompleted");
			iTween.ScaleTo(this.gameObject, parameters0);

			// Stored only for the animated path; an immediate hide deactivates the popup and runs
			// its callback directly.
			this._hideCallback = callback;
		}else{
			this.gameObject.transform.localScale = new Vector3(0,0,1);

			if(this.Overlay != null){
				var sprite = this.Overlay.GetComponent<tk2dBaseSprite>();
				// The alpha is set directly to 0 with no animation, and RGB is kept.
				sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,0);

				if(this.Overlay.GetComponent<BoxCollider>() != null){
					this.Overlay.GetComponent<BoxCollider>().enabled = false;
				}
			}

			this.gameObject.SetActive (false);

			if (callback != null) {
				callback ();
			}
		}
	}

	private void ShowCompleted()
	{
		if (this._showCallback != null) {
			this._showCallback ();
		}
	}

	private void HideCompleted()
	{

		if (this.Overlay != null) {
			// The overlay fades out over 0.3 s and is deactivated only in the fade's completion
			// action, not right away.
			this.Overlay.ChangeAlpha(this.Overlay.GetComponent<tk2dBaseSprite>(), 0.0f, .3f, ()=>{
				this.Overlay.gameObject.SetActive(false);
			});

			if(this.Overlay.GetComponent<BoxCollider>() != null){
				this.Overlay.GetComponent<BoxCollider>().enabled = false;
			}
		}

		// Deactivated before the callback runs, so the callback sees the popup already inactive.
		this.gameObject.SetActive (false);

		if (this._hideCallback != null) 
		{
			this._hideCallback();
		}
	}

}
