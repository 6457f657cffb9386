/*
 * Fades an overlay sprite in or out over 0.25 seconds through a SpriteAlphaAnimator. Its
 * BoxCollider is turned on when shown and off when hidden.
 */
using UnityEngine;

public class BoardOverlayController : MonoBehaviour {

	public tk2dSprite Sprite;

	private SpriteAlphaAnimator _colorAnimator;

	// Use this for initialization
	void Start () {

		findComponents();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void findComponents() {
		_colorAnimator = GetComponent<SpriteAlphaAnimator>();
	}

	public void Show() {
		// The default overlay alpha is 0.6.
		this.Show(0.6f);
	}

	public void Hide(System.Action callback = null) {
		// Looked up lazily because Show or Hide may run before Start has cached the component.
		if (_colorAnimator == null) {
			findComponents();
		}
		
		_colorAnimator.ChangeAlpha(this.Sprite, 0f, 0.25f, callback);

		BoxCollider collider = GetComponent<BoxCollider>();
		if (collider != null) {
			collider.enabled = false;
		}
	}

	public void Show(float alpha, System.Action callback = null) {
		if (_colorAnimator == null) {
			findComponents();
		}
		
		_colorAnimator.ChangeAlpha(this.Sprite, alpha, 0.25f, callback);

		BoxCollider collider = GetComponent<BoxCollider>();
		if (collider != null) {
			collider.enabled = true;
		}
	}
}
