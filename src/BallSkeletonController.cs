/*
 * Plays clips on the legacy Animation component; each clip is named after a BallAnimations value.
 */
using UnityEngine;

public class BallSkeletonController : MonoBehaviour {

	public BallAnimations CurrentAnimation;
	public tk2dSprite Sprite;
	public GameObject Holder;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Without crossFade, all clips stop first. None then plays nothing, so with crossFade the
	/// current clip keeps running. queued waits for the current clips to end instead of starting
	/// now.
	/// </summary>
	public void SetAnimation(BallAnimations newAnimation, bool crossFade = true, float crossFadeLength = 0.25f, bool queued = false) {
		CurrentAnimation = newAnimation;

		if (!crossFade) {
			animation.Stop();
		}

		if (newAnimation == BallAnimations.None) {
			return;
		}

		if (crossFade) {
			if (queued) {
				animation.CrossFadeQueued(newAnimation.ToString(), crossFadeLength);
			} else {
				animation.CrossFade(newAnimation.ToString(), crossFadeLength);
			}
				
		} else {
			if (queued) {
				animation.PlayQueued(newAnimation.ToString());
			} else {	
				animation.Play(newAnimation.ToString());
			}
		}
	}
}
