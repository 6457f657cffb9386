/*
 * Drives the first stage of a goal sequence. Play stores a completion callback and starts the
 * object's default Animation clip, and public parameterless methods show a white flash, start
 * background blinking, play the kick sound and fade effect sprites in or out. Every fade goes
 * through iTween.ValueTo, which calls a private per-sprite method by name with each tweened value,
 * and each of those methods funnels into alphaUpdate. Update measures unscaled real time, so
 * blinking keeps its pace under any Time.timeScale. SetupSkeleton copies left-leg sprites from a
 * player skeleton, and Finished stops tweens, runs the callback and hides the object.
 */
using UnityEngine;

public class GoalAnimationPart1Controller : MonoBehaviour {
	/// <summary>
	/// Real seconds between the last two Update calls, read from Time.realtimeSinceStartup, so it
	/// does not change with Time.timeScale; updateSlowMotion consumes it.
	/// </summary>
	private float deltaTime;
	private float runningTime;
	private float lastRealTime;
	/// <summary>
	/// Shown and hidden as a whole by ShowWhiteFlash and HideWhiteFlash.
	/// </summary>
	public GameObject WhiteRectangle;
    /// <summary>
    /// Effect1Sprite and Effect2Sprite are flipped together while blinking. If one starts active
    /// and the other inactive, they alternate; if both start the same, they blink in unison.
    /// </summary>
    public tk2dBaseSprite Effect1Sprite;
    public tk2dBaseSprite Effect2Sprite;
    public tk2dBaseSprite Effect_Circle_1;
    public tk2dBaseSprite Effect_Circle_2;
    public tk2dBaseSprite Effect_Ray_1;
    public tk2dBaseSprite Effect_Ray_2;
    public tk2dBaseSprite Effect_Boom;
    /// <summary>
    /// Bone and cloth sprites for the male left leg. SetupSkeleton enables this set and disables
    /// the Woman set, or the reverse.
    /// </summary>
    public tk2dBaseSprite LeftLeg0;
    public tk2dBaseSprite LeftLeg1;
    public tk2dBaseSprite LeftLeg2;
    public tk2dBaseSprite LeftLegCloth0;
    public tk2dBaseSprite LeftLegCloth1;
    public tk2dBaseSprite LeftLegCloth2;

    /// <summary>
    /// The Woman set mirrors the male set one to one and receives the same skeleton sprites.
    /// </summary>
    public tk2dBaseSprite LeftLegWoman0;
    public tk2dBaseSprite LeftLegWoman1;
    public tk2dBaseSprite LeftLegWoman2;
    public tk2dBaseSprite LeftLegClothWoman0;
    public tk2dBaseSprite LeftLegClothWoman1;
    public tk2dBaseSprite LeftLegClothWoman2;

    /// <summary>
    /// Set only by StartBGBlinking and never cleared in this class, so blinking continues until the
    /// object is deactivated.
    /// </summary>
    private bool blinkingBG = false;
	/// <summary>
	/// Stored by Play and invoked by Finished; it may be null.
	/// </summary>
	private System.Action animationCallback = null;

    /// <summary>
    /// Countdown for the blink toggle. Because it starts at 0, the first Update after
    /// StartBGBlinking toggles at once, and later toggles follow every maxTimer (0.1 s) of real
    /// time.
    /// </summary>
    private float timer = 0.0f;
    private float maxTimer = .1f;

    // Use this for initialization
    void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		// lastRealTime is advanced after both subtractions, so the next frame measures from this
		// moment.
		deltaTime = Time.realtimeSinceStartup - lastRealTime;
		runningTime += Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		
		updateSlowMotion();
	}
	
	/// <summary>
	/// A later Play overwrites the callback from an earlier one. animation.Play() with no name
	/// plays the Animation component's default clip.
	/// </summary>
	public void Play(System.Action callback) {
		animationCallback = callback;
		animation.Play();
	}

    /// <summary>
    /// Bone sprites take only a sprite id, so they resolve in this sprite's own collection. Cloth
    /// sprites also take the skeleton's Collection, so clothing can come from another collection.
    /// For example, if skeleton.SpriteLeftLegCloth1 is inactive, LeftLegCloth1 ends up inactive
    /// too.
    /// </summary>
    public void SetupSkeleton(PlayerSkeletonController skeleton, bool isWoman = false)
    {
        if (!isWoman)
        {
            LeftLegWoman0.gameObject.SetActive(false);
            LeftLegWoman1.gameObject.SetActive(false);
            LeftLegWoman2.gameObject.SetActive(false);
            LeftLegClothWoman0.gameObject.SetActive(false);
            LeftLegClothWoman1.gameObject.SetActive(false);
            LeftLegClothWoman2.gameObject.SetActive(false);
            LeftLeg0.gameObject.SetActive(true);
            LeftLeg1.gameObject.SetActive(true);
            LeftLeg2.gameObject.SetActive(true);
            LeftLeg0.SetSprite(skeleton.SpriteLeftLeg0.spriteId);
            LeftLeg1.SetSprite(skeleton.SpriteLeftLeg1.spriteId);
            LeftLeg2.SetSprite(skeleton.SpriteLeftLeg2.spriteId);
            LeftLegCloth0.SetSprite(skeleton.SpriteLeftLegCloth0.Collection, skeleton.SpriteLeftLegCloth0.spriteId);
            LeftLegCloth1.SetSprite(skeleton.SpriteLeftLegCloth1.Collection, skeleton.SpriteLeftLegCloth1.spriteId);
            LeftLegCloth2.SetSprite(skeleton.SpriteLeftLegCloth2.Collection, skeleton.SpriteLeftLegCloth2.spriteId);

            LeftLegCloth0.gameObject.transform.localPosition = skeleton.SpriteLeftLegCloth0.gameObject.transform.localPosition;
            LeftLegCloth1.gameObject.transform.localPosition = skeleton.SpriteLeftLegCloth1.gameObject.transform.localPosition;
            LeftLegCloth2.gameObject.transform.localPosition = skeleton.SpriteLeftLegCloth2.gameObject.transform.localPosition;

            // Each piece follows the skeleton's own activeSelf flag rather than its hierarchy
            // state, so a cloth piece hidden on the skeleton stays hidden here.
            LeftLegCloth0.gameObject.SetActive(skeleton.SpriteLeftLegCloth0.gameObject.activeSelf);
            LeftLegCloth1.gameObject.SetActive(skeleton.SpriteLeftLegCloth1.gameObject.activeSelf);
            LeftLegCloth2.gameObject.SetActive(skeleton.SpriteLeftLegCloth2.gameObject.activeSelf);
        }
        else
        {
            // This branch hides the whole male set, cloth included, then fills the Woman set the
            // same way the other branch fills the male set.
            LeftLeg0.gameObject.SetActive(false);
            LeftLeg1.gameObject.SetActive(false);
            LeftLeg2.gameObject.SetActive(false);
            LeftLegCloth0.gameObject.SetActive(false);
            LeftLegCloth1.gameObject.SetActive(false);
            LeftLegCloth2.gameObject.SetActive(false);
            LeftLegWoman0.gameObject.SetActive(true);
            LeftLegWoman1.gameObject.SetActive(true);
            LeftLegWoman2.gameObject.SetActive(true);

            LeftLegWoman0.SetSprite(skeleton.SpriteLeftLeg0.spriteId);
            LeftLegWoman1.SetSprite(skeleton.SpriteLeftLeg1.spriteId);
            LeftLegWoman2.SetSprite(skeleton.SpriteLeftLeg2.spriteId);
            LeftLegClothWoman0.SetSprite(skeleton.SpriteLeftLegCloth0.Collection, skeleton.SpriteLeftLegCloth0.spriteId);
            LeftLegClothWoman1.SetSprite(skeleton.SpriteLeftLegCloth1.Collection, skeleton.SpriteLeftLegCloth1.spriteId);
            LeftLegClothWoman2.SetSprite(skeleton.SpriteLeftLegCloth2.Collection, skeleton.SpriteLeftLegCloth2.spriteId);

            LeftLegClothWoman0.gameObject.transform.localPosition = skeleton.SpriteLeftLegCloth0.gameObject.transform.localPosition;
            LeftLegClothWoman1.gameObject.transform.localPosition = skeleton.SpriteLeftLegCloth1.gameObject.transform.localPosition;
            LeftLegClothWoman2.gameObject.transform.localPosition = skeleton.SpriteLeftLegCloth2.gameObject.transform.localPosition;

            LeftLegClothWoman0.gameObject.SetActive(skeleton.SpriteLeftLegCloth0.gameObject.activeSelf);
            LeftLegClothWoman1.gameObject.SetActive(skeleton.SpriteLeftLegCloth1.gameObject.activeSelf);
            LeftLegClothWoman2.gameObject.SetActive(skeleton.SpriteLeftLegCloth2.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Subtracts real frame time from timer. When timer reaches 0 or below, both effect sprites
    /// flip and timer reloads to 0.1, so a long frame causes one flip rather than several.
    /// </summary>
    private void updateSlowMotion() {
        if (blinkingBG) {
            timer -= deltaTime;
            if (timer <= 0) {                
                Effect1Sprite.gameObject.SetActive(!Effect1Sprite.gameObject.activeSelf);
                Effect2Sprite.gameObject.SetActive(!Effect2Sprite.gameObject.activeSelf);
                timer = maxTimer;
            }
        }
    }

    public void PlaySFX() {        
        // The sound is requested from AudioManager.Instance by its key.
        AudioManager.Instance.PlaySFX("Gameplay_Goal_Kick");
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

    public void FadeInCircle_1() {
        // iTween tweens a float from 0 to 1 over 0.1 s, ignoring Time.timeScale, and calls
        // circle1AlphaUpdate on this object by name with each value. The name must match the
        // private method exactly. The fade-outs here run for 0.25 s.
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.1f,
			"ignoretimescale", true,
			"from", 0f, 
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "circle1AlphaUpdate"
			));
    }

    public void FadeOutCircle_1() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.25f,
			"ignoretimescale", true,
			"from", 1f, 
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "circle1AlphaUpdate"
			));
    }

    public void FadeInCircle_2() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.1f,
			"ignoretimescale", true,
			"from", 0f, 
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "circle2AlphaUpdate"
			));
    }

    public void FadeOutCircle_2() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.25f,
			"ignoretimescale", true,
			"from", 1f, 
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "circle2AlphaUpdate"
			));
    }

    

    public void FadeInRay_1() {
        // This fade-in runs for 0.25 s, while the other fade-ins in this class run for 0.1 s.
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.25f,
			"ignoretimescale", true,
			"from", 0f, 
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "ray1AlphaUpdate"
			));
    }

    public void FadeOutRay_1() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.25f,
			"ignoretimescale", true,
			"from", 1f, 
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "ray1AlphaUpdate"
			));
    }

    public void FadeInRay_2() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.1f,
			"ignoretimescale", true,
			"from", 0f, 
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "ray2AlphaUpdate"
			));
    }

    public void FadeOutRay_2() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.25f,
			"ignoretimescale", true,
			"from", 1f, 
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "ray2AlphaUpdate"
			));
    }

    public void FadeInBoom() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.1f,
			"ignoretimescale", true,
			"from", 0f, 
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "boomAlphaUpdate"
			));
    }
    
    public void FadeOutBoom() {
        iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.25f,
			"ignoretimescale", true,
			"from", 1f, 
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "boomAlphaUpdate"
			));
    }

    // ***********************************************

    private void circle1AlphaUpdate(float value) {
        // Each handler exists because iTween's onupdate names a single method that takes only the
        // value; the handler binds that value to one sprite.
        alphaUpdate(value, Effect_Circle_1);
    }
    
    private void circle2AlphaUpdate(float value) {
		alphaUpdate(value, Effect_Circle_2);
    }
    
    private void ray1AlphaUpdate(float value) {
        alphaUpdate(value, Effect_Ray_1);
    }
    
    private void ray2AlphaUpdate(float value) {
        alphaUpdate(value, Effect_Ray_2);
    }
    
    private void boomAlphaUpdate(float value) {
        alphaUpdate(value, Effect_Boom);
    }

    private void alphaUpdate(float value, tk2dBaseSprite sprite) {
		// Color is a struct returned through a property, so its alpha cannot be assigned in place.
		// A new Color that keeps r, g and b replaces the old one.
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
	}

    public void Finished() {

        // Stopping tweens first keeps a running fade from writing alpha after the stage ends.
        iTween.Stop(this.gameObject);
        if (animationCallback != null) {
            // The callback runs before deactivation, so it executes while this object is still
            // active.
            animationCallback();
        }
		// Deactivating the object also halts Update, which ends the blinking.
		gameObject.SetActive(false);
    }

}
