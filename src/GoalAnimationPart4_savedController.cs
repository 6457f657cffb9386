/*
 * Plays the saved-shot variant of the fourth stage. Play stores a callback, starts the default
 * clip and plays the stadium's saved sound, and Finished stops tweens, calls back and deactivates
 * the object.
 */
using UnityEngine;

public class GoalAnimationPart4_savedController : MonoBehaviour {
    private bool blinkingBG = false;
    private System.Action animationCallback = null;

    // Use this for initialization
    void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	}
	
	public void Play(System.Action callback) {
        animationCallback = callback;
        animation.Play();
        AudioManager.Instance.PlaySaved(GameManager.TemporaryCurrentStadiumIndex);
    }

    public void Finished() {

        iTween.Stop(this.gameObject);
        if (animationCallback != null) {
            animationCallback();
        }
		gameObject.SetActive(false);
    }

}
