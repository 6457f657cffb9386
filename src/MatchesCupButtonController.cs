/*
 * Holds a cup button's state and icon. The ButtonState setter only stores the value, since every
 * case of its switch is empty, and a trophy click only logs in debug builds.
 */
using UnityEngine;

public class MatchesCupButtonController : MonoBehaviour {

	public tk2dSprite icon;

	public enum CupButtonState {
		Available,
		Locked,
		Fail,
		Pass
	}

	private CupButtonState _state;
	private Color locekdIconColor = Color.black;
	private Color failIconColor = Color.red;

	public CupButtonState ButtonState {
		get {
			return this._state;
		}
		set {
			this._state = value;
			switch (this._state) {
			case CupButtonState.Available:
				break;

			case CupButtonState.Locked:
				break;

			case CupButtonState.Fail:
				break;

			case CupButtonState.Pass:
				break;
			}
		}
	}

	// Use this for initialization
	void Start () {
	}

	public void OnTrophyClick() {
		if(GameGlobals.IsDebugBuild) Debug.Log("OnTrophyClick");
	}

	// Update is called once per frame
	void Update () {
	}
}
