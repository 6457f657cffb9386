/*
 * Plays a colored banner announcing a passive skill, then flies its orb icon to the HUD element
 * the skill affects and hides the banner. Play resets every sprite and label to its start pose and
 * starts the white blast. That clip's frame event starts whiteBlastFinished, and iTween
 * completions then chain by method name through showIconFinished, an iconGoesTo method,
 * goesToFinished and shrinkIconFinished to hideFinished. color, type, callback, useParticle and
 * spritesToShine are stored per play and read by later steps, so a new Play during a running
 * sequence overwrites them.
 */
using UnityEngine;
using System.Collections;
using System;

public class PassiveSkillAnimationController : MonoBehaviour {
	public GameObject Container;
	public tk2dSprite Icon;
	public tk2dSpriteAnimator IconAnimator;
	public tk2dSpriteAnimator WhiteBlastAnimator;
	public tk2dSpriteAnimator WhiteShineAnimator;
	public tk2dSprite BG;
	public tk2dTextMesh ValueLabel;
	public tk2dTextMesh TextLabel;

	/// <summary>
	/// Local x targets: whiteBlastFinished slides TextLabel to XText and ValueLabel to XValue from
	/// XInitial, where Play also places Icon; XInitialBG is the bar's start x.
	/// </summary>
	float XValue = -12.0f;
	float XText = -4.5f;
	float XInitial = -7.5f;
	float XInitialBG = -7.117178f;

	/// <summary>
	/// Set by Play and read later: color picks the icon clip, type picks the flight target, and
	/// callback runs from CallCallback.
	/// </summary>
	OrbColor color;
	PlayerSkillType type;
	Action callback;
	/// <summary>
	/// When true, goesToFinished plays PassiveParticles; Play clears it, and only iconGoesToBall
	/// and iconGoesToGloves set it.
	/// </summary>
	bool useParticle;
	public ParticleSystem PassiveParticles;
	/// <summary>
	/// HUD sprites whose alpha setShineAlpha animates; when null, goesToFinished skips the shine
	/// fade.
	/// </summary>
	private System.Collections.Generic.List<tk2dBaseSprite> spritesToShine;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Sprite names come from the lower-cased color name, so a color named Red gives bar_red and
	/// red_orb_a0017. Labels and BG start with x and z scale 0 so whiteBlastFinished can grow them
	/// sideways, and BG alpha goes back to 1 because Hide fades it to 0.
	/// </summary>
	public void Play(OrbColor color, PlayerSkillType type, string value, string text, Action callback = null) {
		AudioManager.Instance.PlaySFX (SoundEffects.PassivePower);
        GameManager.Instance.PlayerSpecialSkillUsedCounter++;

        this.callback = callback;
		this.color = color;
		this.type = type;
		useParticle = false;

		BG.SetSprite(string.Format("bar_{0}", color.ToString().ToLower()));
		Icon.SetSprite(string.Format("{0}_orb_a0017", color.ToString().ToLower()));
		Icon.transform.localPosition = new Vector3(XInitial, 0f, Icon.transform.localPosition.z);
		BG.gameObject.transform.localPosition = new Vector3(XInitialBG, BG.gameObject.transform.localPosition.y, BG.gameObject.transform.localPosition.z);

		Container.SetActive (true);
		Container.transform.localScale = Vector3.one;

		ValueLabel.text = value;
		TextLabel.text = string.Format(Localization.instance.Get("ID_SKILL_TRIGGERED_TITLE"), text);

		TextLabel.transform.localPosition = new Vector3(XInitial, 0f, TextLabel.transform.localPosition.z);
		ValueLabel.transform.localPosition = new Vector3(XInitial, 0f, ValueLabel.transform.localPosition.z);

		TextLabel.transform.localScale = new Vector3(0f, 1f, 0f);
		ValueLabel.transform.localScale = new Vector3(0f, 1f, 0f);

		BG.color = new Color(BG.color.r, BG.color.g, BG.color.b, 1f);

		BG.transform.localScale = new Vector3(0f, 1f, 0f);
		Icon.transform.localScale = Vector3.zero;

		// The handler is assigned, not added, so repeated plays replace it instead of stacking;
		// the rest of the banner appears only at the clip frame whose event info is showRest.
		WhiteBlastAnimator.AnimationEventTriggered = (anim, clip, idx) => {
			if (clip.frames [idx].eventInfo == "showRest") {
				whiteBlastFinished();
			}
		};
		WhiteBlastAnimator.Play ();
	}

	/// <summary>
	/// The bar scales in 0.4 s and the icon in 0.2 s; only the icon's completion continues the
	/// chain. The oncomplete strings are sent by name to this gameObject, so renaming a target
	/// method breaks the sequence without a compile error.
	/// </summary>
	void whiteBlastFinished() {
		WhiteShineAnimator.Play ();

		iTween.ScaleTo (BG.gameObject, iTween.Hash("isLocal", true, "scale", Vector3.one, "time", 0.4f, "easetype", iTween.EaseType.linear.ToString(),"oncompletetarget", gameObject, "oncomplete", "showBarFinished"));
		iTween.ScaleTo (Icon.gameObject, iTween.Hash("isLocal", true, "scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.linear.ToString(),"oncompletetarget", gameObject, "oncomplete", "showIconFinished"));

		iTween.ScaleTo (TextLabel.gameObject, iTween.Hash("isLocal", true, "scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.linear.ToString()));
		iTween.ScaleTo (ValueLabel.gameObject, iTween.Hash("isLocal", true, "scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.linear.ToString()));

		iTween.MoveTo (TextLabel.gameObject, iTween.Hash("isLocal", true, "x", XText, "time", 0.2f, "easetype", iTween.EaseType.linear.ToString()));
		iTween.MoveTo (ValueLabel.gameObject, iTween.Hash("isLocal", true, "x", XValue, "time", 0.2f, "easetype", iTween.EaseType.linear.ToString()));
	}

	/// <summary>
	/// Completion handler of the bar scale tween; its body is empty, so the bar finishing has no
	/// effect on the sequence.
	/// </summary>
	void showBarFinished() {
	}

    /// <summary>
    /// Two seconds after the icon animation starts, the caller's callback runs first, then type
    /// chooses the destination; any type not listed goes to the stat sprite.
    /// </summary>
    void showIconFinished()
    {
        IconAnimator.Play(string.Format("{0}_icon_anim", color.ToString().ToLower()));

        Utils.WaitForSecondsUtils(this, 2f,
            delegate () {
	            CallCallback();

                switch (type) {
                    case PlayerSkillType.Regeneration:
                        iconGoesToStamina();
                        break;

                    case PlayerSkillType.Energetic:
                        iconGoesToBoard();
                        break;

                    case PlayerSkillType.PiercingShoot:
                        iconGoesToBall();
                        break;

                    case PlayerSkillType.FleetOfFeet:
                        iconGoesToTimer();
                        break;
                        
                    default:
                        iconGoesToStat();
                        break;
                }
            }
        );
    }

    /// <summary>
    /// Each iconGoesTo method moves the icon in world space to its target's x and y, keeping the
    /// icon's own z, and ends in goesToFinished. Hide is called at the same time, so the banner
    /// leaves while the icon flies.
    /// </summary>
    void iconGoesToStat() {
	    spritesToShine = new System.Collections.Generic.List<tk2dBaseSprite>();
	    spritesToShine.Add(GameManager.Instance.PlayersController.CurrentPlayerHUDController.StatShine);
        iTween.MoveTo(Icon.gameObject, iTween.Hash("isLocal", false, 
            "position", new Vector3(GameManager.Instance.PlayersController.CurrentPlayerHUDController.PowerSprite.transform.position.x, 
                GameManager.Instance.PlayersController.CurrentPlayerHUDController.PowerSprite.transform.position.y, Icon.transform.position.z), 
            "time", 0.4f, 
            "easetype", iTween.EaseType.easeInCirc.ToString(), 
            "oncompletetarget", gameObject, 
            "oncomplete", "goesToFinished"
        ));
        
        // Only this destination also turns the icon to the power sprite's rotation, over the same
        // 0.4 s as the move.
        iTween.RotateTo(Icon.gameObject, iTween.Hash("isLocal", false, 
            "rotation", GameManager.Instance.PlayersController.CurrentPlayerHUDController.PowerSprite.transform.rotation.eulerAngles,
            "time", 0.4f, 
            "easetype", iTween.EaseType.easeInCirc.ToString()
        ));

        Hide();
    }

    void iconGoesToStamina() {
	    spritesToShine = new System.Collections.Generic.List<tk2dBaseSprite>();
	    spritesToShine.Add(GameManager.Instance.PlayersController.CurrentPlayerHUDController.StaminaShine);
        iTween.MoveTo(Icon.gameObject, iTween.Hash("isLocal", false, 
            "position", new Vector3(GameManager.Instance.PlayersController.CurrentPlayerHUDController.StaminaBar.IconSprite.transform.position.x, 
                GameManager.Instance.PlayersController.CurrentPlayerHUDController.StaminaBar.IconSprite.transform.position.y, Icon.transform.position.z), 
            "time", 0.4f, 
            "easetype", iTween.EaseType.easeInCirc.ToString(), 
            "oncompletetarget", gameObject, 
            "oncomplete", "goesToFinished"
        ));

        Hide();
    }

    void iconGoesToTimer() {
	    spritesToShine = new System.Collections.Generic.List<tk2dBaseSprite>();
	    spritesToShine.Add(GameManager.Instance.MatchTimer.TimerShine);
        iTween.MoveTo(Icon.gameObject, iTween.Hash("isLocal", false, 
            "position", new Vector3(GameManager.Instance.MatchTimer.TimeText.transform.position.x, 
                GameManager.Instance.MatchTimer.TimeText.transform.position.y, Icon.transform.position.z), 
            "time", 0.4f, 
            "easetype", iTween.EaseType.easeInCirc.ToString(), 
            "oncompletetarget", gameObject, 
            "oncomplete", "goesToFinished"
        ));

        Hide();
    }

    /// <summary>
    /// Targets the left arm sprite of the first current player and places the particles there
    /// before the flight starts.
    /// </summary>
    void iconGoesToGloves () {
	    useParticle = true;
	    spritesToShine = null;
	    
        PassiveParticles.transform.position = new Vector3(
	        GameManager.Instance.PlayersController.CurrentPlayers[0].Skeleton.SpriteLeftArm2.transform.position.x,
            GameManager.Instance.PlayersController.CurrentPlayers[0].Skeleton.SpriteLeftArm2.transform.position.y,
            PassiveParticles.transform.position.z);
	    
        iTween.MoveTo(Icon.gameObject, iTween.Hash("isLocal", false, 
            "position", new Vector3(GameManager.Instance.PlayersController.CurrentPlayers[0].Skeleton.SpriteLeftArm2.transform.position.x, 
                GameManager.Instance.PlayersController.CurrentPlayers[0].Skeleton.SpriteLeftArm2.transform.position.y, Icon.transform.position.z), 
            "time", 0.4f, 
            "easetype", iTween.EaseType.easeInCirc.ToString(), 
            "oncompletetarget", gameObject, 
            "oncomplete", "goesToFinished"
        ));

        Hide();
    }  

    void iconGoesToBall() {
	    useParticle = true;
	    spritesToShine = null;
        // Idle animations start first and the ball holder's position is read only after 0.5 s, so
        // the icon aims at where the holder is after that wait; Hide below is not delayed.
        GameManager.Instance.PlayersController.CurrentPlayers[0].PlayIddle(0);
        GameManager.Instance.BallController.Ball.SetAnimation (BallAnimations.idle_ball, true, 0.25f);

        Utils.WaitForSecondsUtils(this, 0.5f,
            delegate() {
                PassiveParticles.transform.position = new Vector3(
                    GameManager.Instance.BallController.Ball.Holder.transform.position.x,
                    GameManager.Instance.BallController.Ball.Holder.transform.position.y,
                    PassiveParticles.transform.position.z);
	            
                iTween.MoveTo(Icon.gameObject, iTween.Hash("isLocal", false,
                    "position", new Vector3(GameManager.Instance.BallController.Ball.Holder.transform.position.x,
                        GameManager.Instance.BallController.Ball.Holder.transform.position.y, Icon.transform.position.z),
                    "time", 0.4f,
                    "easetype", iTween.EaseType.easeInCirc.ToString(),
                    "oncompletetarget", gameObject,
                    "oncomplete", "goesToFinished"
                ));
            }
        );

        Hide();
    }

    void iconGoesToBoard() {
	    spritesToShine = null;
        // A fixed world point rather than a HUD sprite, with no shine and no particles.
        iTween.MoveTo(Icon.gameObject, iTween.Hash("isLocal", false, 
            "position", new Vector3(0f, -18.933334f, Icon.transform.position.z), 
            "time", 0.4f, 
            "easetype", iTween.EaseType.easeInCirc.ToString(), 
            "oncompletetarget", gameObject, 
            "oncomplete", "goesToFinished"
        ));

        Hide();
    }

    /// <summary>
    /// The icon shrinks to zero over 0.4 s while the shine alpha rises from 0 to 1 over the same
    /// time.
    /// </summary>
    void goesToFinished () {
        iTween.ScaleTo (Icon.gameObject, iTween.Hash("isLocal", true, "scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInCirc.ToString(),"oncompletetarget", gameObject, "oncomplete", "shrinkIconFinished"));

		if (spritesToShine != null) {
			Hashtable shine = iTween.Hash ("from", 0f, "to", 1f, "time", 0.4f, "easetype", iTween.EaseType.easeInCirc.ToString(), "onupdate", "setShineAlpha", "oncompletetarget", gameObject, "oncomplete", "shineMax");
			iTween.ValueTo(gameObject, shine);
		}
		if (useParticle) {
			PassiveParticles.Play ();
		}
    }

    /// <summary>
    /// Holds full shine for 0.4 s, then fades it to 0 over 0.2 s; that fade has no completion
    /// handler.
    /// </summary>
    void shineMax () {
        Utils.WaitForSecondsUtils(this, 0.4f,
            delegate() {
                Hashtable shine = iTween.Hash ("from", 1f, "to", 0f, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc.ToString(), "onupdate", "setShineAlpha", "oncompletetarget", gameObject);
			    iTween.ValueTo(gameObject, shine);
            }
        );
    }

    /// <summary>
    /// iTween calls this on each update with the tweened value; each sprite keeps its RGB and only
    /// alpha changes. It is reached only when spritesToShine was non-null in goesToFinished.
    /// </summary>
    void setShineAlpha(float newValue) {
	    for (int i=0; i<spritesToShine.Count; i++) {
		    spritesToShine[i].color = new Color(spritesToShine[i].color.r, spritesToShine[i].color.g, spritesToShine[i].color.b, newValue);
	    }
    }

    /// <summary>
    /// The shine started with the shrink lasts 0.4 + 0.4 + 0.2 = 1.0 s, ending 0.6 s after the
    /// shrink, inside this 1.5 s wait before the container turns off.
    /// </summary>
    void shrinkIconFinished () {
        Utils.WaitForSecondsUtils(this, 1.5f, new Action(() => hideFinished()));
    }

    /// <summary>
    /// Moves are relative: BG and TextLabel slide 35.5 units right, ValueLabel 35.5 left, and BG
    /// fades to alpha 0 in 0.25 s; Play undoes all of this by resetting positions and alpha.
    /// </summary>
    void Hide() {
	    iTween.MoveBy (BG.gameObject, iTween.Hash("isLocal", true, "x", 35.5f, "easetype", iTween.EaseType.easeInCirc.ToString(), "time", 0.4f));
		iTween.MoveBy (TextLabel.gameObject, iTween.Hash("isLocal", true, "x", 35.5f, "easetype", iTween.EaseType.easeInCirc.ToString(), "time", 0.4f));
		iTween.MoveBy (ValueLabel.gameObject, iTween.Hash("isLocal", true, "x", -35.5f, "easetype", iTween.EaseType.easeInCirc.ToString(), "time", 0.4f));
        BG.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(BG, 0f, 0.25f, null);
    }

    void hideFinished () {
        Container.SetActive(false);
    }

    /// <summary>
    /// callback is null when Play was called without one, since that parameter defaults to null.
    /// </summary>
    void CallCallback() {
        if (callback != null) {
            callback.Invoke();
        }
    }
}
