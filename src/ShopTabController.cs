using UnityEngine;
using System;
using System.Collections;

public class ShopTabController : MonoBehaviour {
	private tk2dBaseSprite sprite;
	private bool mSelected = false;

	private Action onChangeCallback;

	public GameObject ShopFrame;
	public tk2dTextMesh tabLabel;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private void Start() {
		// ChangeTabState needs this sprite, so it must not be called before Start runs.
		sprite = this.GetComponent<tk2dBaseSprite>();
	}

	/// <summary>
	/// Changes the tab state.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	/// <param name="callback">Callback.</param>
	public void ChangeTabState(bool active, System.Action callback = null) {
		// Repeating the current state does nothing, so its callback is dropped and never run.
		if (active == mSelected) {
			return;
		}

		onChangeCallback = callback;

		mSelected = active;

		if (mSelected) {
			sprite.SetSprite("tab_on");

		}
		else {
			sprite.SetSprite("tab_off");
		}

		Vector3 localPosition = this.transform.localPosition;
		localPosition.y = mSelected ? 0.78f : 0f;
		localPosition.z = mSelected ? 1.1f : 3.1f;
		this.transform.localPosition = localPosition;

		localPosition = tabLabel.transform.localPosition;
		localPosition.y = mSelected ? -0.1f : 0.3f;
		tabLabel.transform.localPosition = localPosition;

		// The callback runs right away, before the frame animation starts, not when the animation
		// finishes.
		OnComplete();

		ShowShopFrame(mSelected);
	}

	/// <summary>
	/// Shows the shop frame.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	private void ShowShopFrame(bool show) {
		if (show == true) {
			// The frame is activated before scaling so it is visible while it grows.
			ShopFrame.SetActive(true);
		}

		Vector3 scaleTo = show ? new Vector3(1, 1, 1) : new Vector3(0, 0, 0);
		Hashtable itweenHash = iTween.Hash(
			"ignoretimescale", true, 
			"islocal", true,
			"scale", scaleTo,
			"time", (show==true) ? 0.2f : 0,
			"oncomplete", "OnCompleteShowPopup",
			"oncompletetarget", this.gameObject,
			"oncompleteparams", show);
		iTween.ScaleTo(ShopFrame, itweenHash);
	}

	/// <summary>
	/// Raises the complete event.
	/// </summary>
	private void OnComplete() {
		if (onChangeCallback != null) {
			onChangeCallback();
		}
	}

	/// <summary>
	/// Raises the complete show popup event.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	private void OnCompleteShowPopup(bool show) {
		if (GameGlobals.IsDebugBuild) { 
			Debug.Log("OnComplete"); 
		}

		// Only hiding deactivates the frame, after its zero-time scale-down completes; the show
		// flag arrives through oncompleteparams.
		if (show == false) {
			ShopFrame.SetActive(false);
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
	
	}
	
}
