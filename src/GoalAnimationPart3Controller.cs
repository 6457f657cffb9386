/*
 * Runs the third goal stage, which shows a right-side player figure built from another skeleton
 * and plays either a goal clip or a saved clip. SetupSkeleton chooses the man or woman figure,
 * activates only that one and records the choice in _IsWoman. The four face methods use _IsWoman
 * to route expressions to the visible figure. Play resets both figures' positions, stores the
 * callback and picks the clip from the goal flag. Update runs the same real-time blinking and
 * two-frame glow cycle as the other stages, and Finished stops tweens, calls back and deactivates
 * the object.
 */
using UnityEngine;

public class GoalAnimationPart3Controller : MonoBehaviour {
    private float deltaTime;
    private float runningTime;
    private float lastRealTime;	
	public GameObject WhiteRectangle;
    /// <summary>
    /// Defaults to false, so face calls reach RightMan if SetupSkeleton was never called.
    /// </summary>
    private bool _IsWoman;
    public tk2dBaseSprite Effect1Sprite;
    public tk2dBaseSprite Effect2Sprite;
    private bool blinkingBG = false;
    public tk2dBaseSprite Effect_Glow;

    private System.Action animationCallback = null;
    
    public PlayerSkeletonController RightMan;
    public PlayerSkeletonController RightWoman;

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
	}
	
	public void Play(System.Action callback, bool goal = true) {
        // Both figures, the hidden one included, are placed at the same local position on every
        // play, so whichever figure is active starts from a known spot.
        RightWoman.transform.localPosition = new Vector3(100, 100, 10);
        RightMan.transform.localPosition = new Vector3(100, 100, 10);
        animationCallback = callback;
        if (goal) {
            animation.Play("GoalAnimation_Part3");
        }
        else {
            animation.Play("GoalAnimation_Part3_saved");
        }
    }

    /// <summary>
    /// Call this before Play and before any face method, so _IsWoman matches the active figure. The
    /// chosen figure copies its look from the source skeleton through SetupBasingOnOtherSkeleton.
    /// </summary>
    public void SetupSkeleton(PlayerSkeletonController skeleton, bool isWoman = false) {
        _IsWoman = isWoman;
        if (!isWoman) {
            RightWoman.gameObject.SetActive(false);
            RightMan.gameObject.SetActive(true);
            RightMan.SetupBasingOnOtherSkeleton(skeleton);
        }
        else
        {
            RightMan.gameObject.SetActive(false);
            RightWoman.gameObject.SetActive(true);
            RightWoman.SetupBasingOnOtherSkeleton(skeleton);
        }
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

        // The glow cycles every 0.1 s of real time whether or not blinking has started.
        timerGlow -= deltaTime;
        if (timerGlow <= 0) {
            glowID++;
            glowID %= 2;
            // glowID starts at 0 and is incremented before use, so the frames run ball_glow_02,
            // ball_glow_01, ball_glow_02, and so on.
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

        iTween.Stop(this.gameObject);
        if (animationCallback != null) {
            animationCallback();
        }
		gameObject.SetActive(false);
    }


    /// <summary>
    /// Routes to the figure chosen by the last SetupSkeleton call.
    /// </summary>
    public void SetFaceSad() {
        if (_IsWoman) {
            RightWoman.FaceSad();
        }
        else {
            RightMan.FaceSad();
        }
    }

    public void SetfaceHappy() {
        if (_IsWoman) {
            RightWoman.FaceHappy();
        }
        else {
            RightMan.FaceHappy();
        }
    }

    public void SetFaceDefault() {
        if (_IsWoman) {
            RightWoman.FaceDefault();
        }
        else {
            RightMan.FaceDefault();
        }
    }

    public void SetFaceSuprised() {
        if (_IsWoman) {
            RightWoman.FaceSuprised();
        }
        else {
            RightMan.FaceSuprised();
        }
    }
}
