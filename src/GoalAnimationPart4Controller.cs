/*
 * Runs the fourth goal stage, in which a goal label, speed streaks, a glow and a darkening overlay
 * play over either a goal clip or a miss clip. Play tints the label highlight green for the
 * player's side or red otherwise, resets the three effect alphas, starts the clip chosen by
 * BallInGoal and plays stadium-specific goal audio plus a net-hit sound. Update keeps the
 * real-time blink and glow cycles, and iTween fades drive the speed, glow and background alpha
 * through named callbacks. Finished stops tweens before calling back and deactivating.
 */
using UnityEngine;

public class GoalAnimationPart4Controller : MonoBehaviour {
    private float deltaTime;
    private float runningTime;
    private float lastRealTime;
    public GameObject WhiteRectangle;
    public tk2dBaseSprite Effect1Sprite;
    public tk2dBaseSprite Effect2Sprite;
    private bool blinkingBG = false;
    public tk2dBaseSprite Effect_DarkBG;

    private System.Action animationCallback = null;

    /// <summary>
    /// RGB 118, 218, 118 out of 255, with alpha left at the Color constructor's default of 1.
    /// </summary>
    private Color goalGreenColor = new Color(118f / 255f, 218f / 255f, 118f / 255f);
    private Color goalRedColor = new Color(218f / 255f, 118f / 255f, 118f / 255f);
    public GameObject OrangeObjects;
    public GameObject GoalLabelContainer;
    public tk2dTextMesh GoalLabel;
    public tk2dTextMesh GoalLabelHighlight;
    public tk2dBaseSprite Effect_Speed;

    public tk2dBaseSprite Effect_Glow;

    private float timer = 0.0f;
    private float timerGlow = 0.0f;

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
        // Pressing A starts the two-second darkening fade from Update.
        if (Input.GetKeyDown(KeyCode.A))
        {
            DarkerBackground();
        }
    }
	
	/// <summary>
	/// isPlayer only affects the highlight tint; BallInGoal picks GoalAnimation_Part4 or
	/// GoalAnimation_Part4_2.
	/// </summary>
	public void Play(bool BallInGoal, System.Action callback, bool isPlayer) {

        if (isPlayer) {
            GoalLabelHighlight.color = goalGreenColor;
        }
        else {
            GoalLabelHighlight.color = goalRedColor;
        }

        // Alphas are reset here because Finished can stop fades midway. Without this reset, a
        // replay could begin with the speed streaks hidden or the glow and dark overlay already
        // visible.
        Effect_Speed.color = new Color(Effect_Speed.color.r, Effect_Speed.color.g, Effect_Speed.color.b, 1f);
        Effect_Glow.color = new Color(Effect_Glow.color.r, Effect_Glow.color.g, Effect_Glow.color.b, 0f);
        Effect_DarkBG.color = new Color(Effect_DarkBG.color.r, Effect_DarkBG.color.g, Effect_DarkBG.color.b, 0f);
        animationCallback = callback;
        if (BallInGoal) {
            animation.Play("GoalAnimation_Part4");
        }
        else {
            animation.Play("GoalAnimation_Part4_2");
        }
        // The goal audio is chosen by GameManager.TemporaryCurrentStadiumIndex, read at play time.
        AudioManager.Instance.PlayGoal(GameManager.TemporaryCurrentStadiumIndex);
        AudioManager.Instance.PlaySFX("Goal_HitNet_Spin");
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

        timerGlow -= deltaTime;
        if (timerGlow <= 0) {
            glowID++;
            glowID %= 2;
            // Alternates ball_glow_02 and ball_glow_01 every 0.1 s.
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

    /// <summary>
    /// The speed streaks fade from fully opaque, as set by Play, to clear over 1 s.
    /// </summary>
    public void FadeOutSpeed() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 1f,
			"ignoretimescale", true,
			"from", 1f,
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "speedAlphaUpdate"
			));
    }

    /// <summary>
    /// The dark overlay goes from clear, as set by Play, to opaque over 2 s of unscaled time.
    /// </summary>
    public void DarkerBackground() {
        iTween.ValueTo(gameObject, iTween.Hash(
            "isLocal", true,
            "time", 2f,
            "ignoretimescale", true,
            "from", 0f,
            "to", 1f,
            "onupdatetarget", gameObject,
            "onupdate", "darkBGUpdate"
            ));
    }
    

    // ***********************************************

    private void glowAlphaUpdate(float value) {
        alphaUpdate(value, Effect_Glow);
    }

    private void speedAlphaUpdate(float value) {
        alphaUpdate(value, Effect_Speed);
    }

    private void darkBGUpdate(float value) {
        alphaUpdate(value, Effect_DarkBG);
    }

    private void alphaUpdate(float value, tk2dBaseSprite sprite) {
		// The same alpha-only rewrite serves every fade in this stage.
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
	}

    public void Finished() {

        iTween.Stop(this.gameObject);
        if (animationCallback != null) {
            animationCallback();
        }
		gameObject.SetActive(false);
    }

    public void OrangeObjectOn() {
        // OrangeObjects is toggled as one group.
        OrangeObjects.SetActive(true);
    }

    public void OrangeObjectOff() {
        OrangeObjects.SetActive(false);
    }
}
