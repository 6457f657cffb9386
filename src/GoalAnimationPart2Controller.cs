/*
 * Runs the second goal stage. Play stores a callback, starts the default Animation clip and plays
 * a ball-spin sound. Update then advances blinking and glow swapping on real time, independent of
 * Time.timeScale. The glow sprite alternates between two frames every 0.1 s from the first frame
 * on, while background blinking waits for StartBGBlinking. FadeInGlow and FadeOutGlow tween the
 * glow's alpha through iTween, and Finished stops tweens, invokes the callback and deactivates the
 * object.
 */
using UnityEngine;

public class GoalAnimationPart2Controller : MonoBehaviour {
    private float deltaTime;
    private float runningTime;
    private float lastRealTime;
    public GameObject WhiteRectangle;
    public tk2dBaseSprite Effect1Sprite;
    public tk2dBaseSprite Effect2Sprite;
    private bool blinkingBG = false;
    public tk2dBaseSprite Effect_Glow;

    private System.Action animationCallback = null;

    private float timer = 0.0f;
    private float timerGlow = 0.0f;

    /// <summary>
    /// Toggles between 0 and 1; the sprite name uses glowID + 1.
    /// </summary>
    private int glowID = 0;

    private float maxTimerGlow = .1f;
    private float maxTimer = .1f;

    // Use this for initialization
    void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		deltaTime = Time.realtimeSinceStartup - lastRealTime;
		runningTime += Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		
		updateSlowMotion();
	}
	
	public void Play(System.Action callback) {
        animationCallback = callback;
        animation.Play();
        AudioManager.Instance.PlaySFX("Goal_BallSpin");
    }

    private void updateSlowMotion() {

        if (blinkingBG) {
            timer -= deltaTime;
            if (timer <= 0) {                
                Effect1Sprite.gameObject.SetActive(!Effect1Sprite.gameObject.activeSelf);
                Effect2Sprite.gameObject.SetActive(!Effect2Sprite.gameObject.activeSelf);
                timer = maxTimer;
            }
        }

        // Glow swapping does not depend on blinkingBG. Trace: glowID 0 becomes 1 and loads
        // ball_glow_02; on the next tick 2 % 2 = 0 loads ball_glow_01.
        timerGlow -= deltaTime;
        if (timerGlow <= 0) {
            glowID++;
            glowID %= 2;
            Effect_Glow.SetSprite(string.Format("ball_glow_0{0}", (glowID + 1).ToString()));
            timerGlow = maxTimerGlow;
        }
        
    }

    public void ShowWhiteFlash() {
        WhiteRectangle.SetActive(true);
    }

    public void HideWhiteFlash() {
        WhiteRectangle.SetActive(false);
    }

    public void StartBGBlinking() {
        blinkingBG = true;
    }

    public void FadeInGlow() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", .25f,
			"ignoretimescale", true,
			"from", 0f, 
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "glowAlphaUpdate"
			));
    }

    public void FadeOutGlow() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", .25f,
			"ignoretimescale", true,
			"from", 1f, 
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "glowAlphaUpdate"
			));
    }

    // ***********************************************

    private void glowAlphaUpdate(float value) {
        alphaUpdate(value, Effect_Glow);
    }

    private void alphaUpdate(float value, tk2dBaseSprite sprite) {
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
	}

    public void Finished() {

        // Stops glow fades before the callback, so alpha is not written after the stage ends.
        iTween.Stop(this.gameObject);
        if (animationCallback != null) {
            animationCallback();
        }
		gameObject.SetActive(false);
    }

}
