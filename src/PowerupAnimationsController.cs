/*
 * Plays a full-screen powerup announcement. DoPowerupAnimation stores the callback and type,
 * switches off the shared effect objects, then calls setupBG to pick and tint the background and
 * setupIcon to set the icon and label. A per-type branch then plays sounds and schedules timed
 * steps. The steps are chained through Utils.WaitForSecondsUtils delays, iTween value tweens that
 * call setBGAlpha or setShineAlpha by name, and tk2d animation events. Each branch hands control
 * to hide, either directly, after a delay or through a callback. The fields powerupType, BGSprite
 * and finishedCallback are shared state that each new call overwrites.
 */
using System;
using UnityEngine;

public class PowerupAnimationsController : MonoBehaviour
{
    /// <summary>
    /// Chosen on each call by setupBG: Shuffle gets BGSpriteShuffle and every other type gets
    /// BGSpriteClassic. hide, ShowInstantly, HideInstantly and setBGAlpha all write its alpha, so
    /// setupBG must have run before any of them.
    /// </summary>
    private tk2dSlicedSprite BGSprite;
    public tk2dSlicedSprite BGSpriteClassic;
    public tk2dSlicedSprite BGSpriteShuffle;
    public GameObject Container;
    public tk2dBaseSprite Icon;
    public tk2dBaseSprite MagicIconFrom;
    public tk2dBaseSprite MagicIconTo;
    public GameObject MagicIcon;
    public GameObject PowerupContainer;
    public tk2dTextMesh Label;
    public tk2dTextMesh LabelGlow;

    /// <summary>
    /// Read by setupBG, setupIcon, showIcon, hideIcon, hide and the animation-finished handlers, so
    /// a second DoPowerupAnimation changes the behaviour of steps still pending from the first.
    /// </summary>
    private PowerUpType powerupType;
    /// <summary>
    /// Run by finished, which hide calls. A new DoPowerupAnimation replaces any callback that has
    /// not fired yet.
    /// </summary>
    private Action finishedCallback;

    public tk2dSpriteAnimator Stars; //bg
    public tk2dSpriteAnimator Rainbow; //bg
    public tk2dSpriteAnimator Rainbow2; //bg

    public tk2dBaseSprite Glow; //icon

    public tk2dBaseSprite GlowLightening;
    public FadeInOut PowerupObjectFadeInOut;

    public tk2dSpriteAnimator Lightening0;
    public tk2dSpriteAnimator Lightening1;
    public tk2dSpriteAnimator Lightening2;
    public tk2dSpriteAnimator Lightening3;
    public tk2dSpriteAnimator LighteningSmoke;

    public Material PlayerDefaultMaterial;
    public Material PlayerTintaMaterial;
    public tk2dSpriteAnimator Spray;

    public RefereeAnimationController refereeAnimationController;
    public GameObject RefereeObject;


    public GameObject ExtraTimeParticles;
    public GameObject ExtraTimeParticlesNotMovable;
    public SpriteAlphaAnimator WhiteOverlay;

    /// <summary>
    /// Passed to Skeleton.SetShaderWithColor. setPlayerTinta switches to the tint shader for a
    /// flash, and setPlayerDefault and setPlayerInjured switch back to the default one.
    /// </summary>
    private string PlayerDefaultShaderName = "tk2d/BlendVertexColor";
    private string PlayerTintShaderName = "GUI/Text Shader";

	void Start () {
		
	}
	
	/// <summary>
	/// Number keys 3 to 7 start MagicSkill, ExtraTime, Shuffle, RedCard and Whistle. They pass a
	/// null callback, so finished does nothing for these runs.
	/// </summary>
	void Update ()
    {
	    if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            DoPowerupAnimation(PowerUpType.MagicSkill, null);
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            DoPowerupAnimation(PowerUpType.ExtraTime, null);
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            DoPowerupAnimation(PowerUpType.Shuffle, null);
        }

        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            DoPowerupAnimation(PowerUpType.RedCard, null);
        }

        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            DoPowerupAnimation(PowerUpType.Whistle, null);
        }
    }

    /// <summary>
    /// The effect objects are turned off first so nothing from a previous run stays visible.
    /// setupBG must precede the switch because it assigns BGSprite, and every branch ends in hide,
    /// which reads BGSprite.color.
    /// </summary>
    public void DoPowerupAnimation(PowerUpType type, Action callback)
    {
        finishedCallback = callback;

        Container.SetActive(true);
        powerupType = type;

        Stars.gameObject.SetActive(false);
        Rainbow.gameObject.SetActive(false);
        Rainbow2.gameObject.SetActive(false);
        GlowLightening.gameObject.SetActive(false);
        ExtraTimeParticles.SetActive(false);
        WhiteOverlay.gameObject.SetActive(false);

        setupBG();
        setupIcon();

        switch (type)
        {
            case PowerUpType.ExtraTime:
                // The particles start at local x 7 and move over 2 s with easeInBack to a fixed
                // local point. The 3 s wait below is counted from this same moment, so it fires
                // about 1 s after the move ends.
                ExtraTimeParticles.transform.localPosition = new Vector3(7f, 0, 0);
                ExtraTimeParticles.SetActive(true);
                AudioManager.Instance.PlaySFX(SoundEffects.VOCExtraTime);
                AudioManager.Instance.PlaySFX(SoundEffects.PowerupTime);
                iTween.MoveTo(ExtraTimeParticles, iTween.Hash("isLocal", true, "time", 2f, "easetype", iTween.EaseType.easeInBack.ToString(), "position", new Vector3(3.55f, 75.73334f, 0f)));

                Utils.WaitForSecondsUtils(this, 3f, () =>
                {
                    Stars.gameObject.SetActive(true);
                    Stars.Play();
                    WhiteOverlay.gameObject.SetActive(true);
                    // Only the alpha is zeroed, so the overlay keeps its existing tint but starts
                    // invisible.
                    WhiteOverlay.GetComponent<tk2dBaseSprite>().color = new Color(WhiteOverlay.GetComponent<tk2dBaseSprite>().color.r, WhiteOverlay.GetComponent<tk2dBaseSprite>().color.g, WhiteOverlay.GetComponent<tk2dBaseSprite>().color.b, 0);
                    ExtraTimeParticles.SetActive(false);

                    // The timer shine is reset to scale 1 here because shineMax grows it to 7.5 on
                    // every run.
                    GameManager.Instance.MatchTimer.TimerShine2.transform.localScale = Vector3.one;
                    GameManager.Instance.MatchTimer.TimerShine2.gameObject.SetActive(true);

                    // iTween calls onupdate and oncomplete by method name on this gameObject. If
                    // setShineAlpha or shineMax is renamed, the tween no longer reaches it and the
                    // ExtraTime flow never reaches hide.
                    var iTweenHash = iTween.Hash("from", 0f, "to", 1f, "time", .3f, "easetype", iTween.EaseType.linear.ToString(), "onupdate", "setShineAlpha", "oncompletetarget", this.gameObject, "oncomplete", "shineMax");
                    iTween.ValueTo(this.gameObject, iTweenHash);
                });
                break;   

            case PowerUpType.Whistle:
                // Range(0f, 1f) compared with <= 0.5 picks between the two whistle clips with
                // roughly even odds.
                if (UnityEngine.Random.Range(0f, 1f) <= 0.5f) //random whistle
                    AudioManager.Instance.PlaySFX(SoundEffects.PowerupFreekick1);
                else
                    AudioManager.Instance.PlaySFX(SoundEffects.PowerupFreekick2);

                AudioManager.Instance.PlaySFX(SoundEffects.VOCFreeKick);
                // setupIcon has already run showIcon for Whistle, so this call starts the shake
                // and the 0 to 1 icon fade again.
                showIcon();
                break;

            case PowerUpType.Shuffle:
                AudioManager.Instance.PlaySFX(SoundEffects.PowerupReshuffle);
                AudioManager.Instance.PlaySFX(SoundEffects.VOCReShuffle);
                // hide is handed to ShuffleOrbs as its callback instead of being scheduled here,
                // so the end of this announcement depends on that call.
                OrbsManager.Instance.ShuffleOrbs(hide);
                break;

            case PowerUpType.RedCard:
                // The fixed 3.5 s timer runs alongside the lightning chain started in setupBG, and
                // hide does not wait for the smoke's "remove" event.
                Utils.WaitForSecondsUtils(this, 3.5f, hide);
                AudioManager.Instance.PlaySFX(SoundEffects.VOCMinorInjury);
                AudioManager.Instance.PlaySFX(SoundEffects.PowerupInjury);
                break;

            case PowerUpType.MagicSkill:
                if (UnityEngine.Random.Range(0f, 1f) <= 0.5f) //random magic sound
                    AudioManager.Instance.PlaySFX(SoundEffects.PowerupMagic);
                else
                    AudioManager.Instance.PlaySFX(SoundEffects.PowerupMagic2);

                AudioManager.Instance.PlaySFX(SoundEffects.VOCMagicSkill);

                OrbColor playerOrbColor;
                playerOrbColor = GameManager.Instance.PlayersController.PlayerOrbColor;
                // The largest group of low-scoring orbs is swapped toward the player's orb colour,
                // and hide follows 1.5 s later.
                OrbsManager.Instance.SwapOrbs(OrbsManager.Instance.LargestGroupOfLowScoringOrbs(), playerOrbColor);
                Utils.WaitForSecondsUtils(this, 1.5f, () =>
                {
                    hide();
                });
                break;

            default:
                hide();
                break;
        }
    }

    /// <summary>
    /// Only the alpha changes; the shine keeps its existing r, g and b.
    /// </summary>
    private void setShineAlpha(float value)
    {
        GameManager.Instance.MatchTimer.TimerShine2.color = new Color(
            GameManager.Instance.MatchTimer.TimerShine2.color.r,
            GameManager.Instance.MatchTimer.TimerShine2.color.g,
            GameManager.Instance.MatchTimer.TimerShine2.color.b,
            value);
    }

    /// <summary>
    /// Timeline from the end of the fade-in: at 0 s the rays appear at full alpha and the shine
    /// starts growing to 7.5 times its size over 0.1 s. At 0.1 s the shine alpha fades from its
    /// current value to 0 over 0.5 s and then calls shineFinished. At 0.5 s the rays fade to 0 over
    /// 0.25 s and are switched off.
    /// </summary>
    private void shineMax()
    {
        GameManager.Instance.MatchTimer.Rays.gameObject.SetActive(true);
        GameManager.Instance.MatchTimer.Rays.color = new Color(GameManager.Instance.MatchTimer.Rays.color.r, GameManager.Instance.MatchTimer.Rays.color.g, GameManager.Instance.MatchTimer.Rays.color.b, 1);

        Utils.WaitForSecondsUtils(this, .5f, () =>
            {
                GameManager.Instance.MatchTimer.Rays.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(GameManager.Instance.MatchTimer.Rays, 0, .25f, () => { GameManager.Instance.MatchTimer.Rays.gameObject.SetActive(false); });
            });


        iTween.ScaleTo(GameManager.Instance.MatchTimer.TimerShine2.gameObject, Vector3.one * 7.5f,.1f);
        Utils.WaitForSecondsUtils(this, .1f, () =>
            {
                var iTweenHash = iTween.Hash("from", GameManager.Instance.MatchTimer.TimerShine2.color.a, "to", 0f, "time", .5f, "easetype", iTween.EaseType.linear.ToString(), "onupdate", "setShineAlpha", "oncompletetarget", this.gameObject, "oncomplete", "shineFinished");
                iTween.ValueTo(this.gameObject, iTweenHash);
            });
        
    }
    /// <summary>
    /// Ends the ExtraTime flow. This is the only place that branch reaches hide.
    /// </summary>
    private void shineFinished()
    {
        GameManager.Instance.MatchTimer.TimerShine2.gameObject.SetActive(false);
        hide();
    }

    //bg
    private void setupBG()
    {
        // Every background and lightning object is turned off so only the ones the current type
        // enables appear.
        BGSpriteClassic.gameObject.SetActive(false);
        BGSpriteShuffle.gameObject.SetActive(false);
        Lightening0.gameObject.SetActive(false);
        Lightening1.gameObject.SetActive(false);
        Lightening2.gameObject.SetActive(false);
        Lightening3.gameObject.SetActive(false);
        LighteningSmoke.gameObject.SetActive(false);

        BGSprite = powerupType == PowerUpType.Shuffle ? BGSpriteShuffle : BGSpriteClassic;
        BGSprite.gameObject.SetActive(true);

        // Only Whistle pushes the background to local z 1; every other type starts at the origin.
        if (powerupType == PowerUpType.Whistle)
            BGSprite.transform.localPosition = new Vector3(0f, 0f, 1f);
        else
            BGSprite.transform.localPosition = Vector3.zero;

        switch (powerupType)
        {
            case PowerUpType.ExtraTime:
                // The background starts at alpha 0. ExtraTime is skipped by the closing fade, so
                // its background stays invisible unless ShowInstantly raises it.
                BGSprite.color = new Color(0, 1, 0, 0);
                LabelGlow.color = new Color(0f, 1f, 0f);
                Glow.gameObject.SetActive(false);
                break;
            case PowerUpType.MagicSkill:
                BGSprite.color = new Color(1, 1, 1, 0);
                LabelGlow.color = new Color(211f / 255f, 159f / 255f, 162f / 255f);
                Glow.gameObject.SetActive(true);
                Glow.SetSprite("rainbow_bg");
                break;

            case PowerUpType.RedCard:
                // Picks opponent 1 when the list has at least two entries and that entry is
                // non-null and not injured; otherwise it picks opponent 0. Example: with two
                // opponents where the second is already injured, the index is 0. The helper
                // methods repeat this expression, so they all target the same player while
                // IsInjured is unchanged.
                int playerWhichWillBeInjured = GameManager.Instance.PlayersController.CurrentOpponents.Count < 2 || GameManager.Instance.PlayersController.CurrentOpponents[1] == null || GameManager.Instance.PlayersController.CurrentOpponents[1].IsInjured  ? 0 : 1;

                // Keeps the skeleton's x and y and sets its world z to 0.01 less than the
                // background's z.
                GameManager.Instance.PlayersController.CurrentOpponents[playerWhichWillBeInjured].Skeleton.transform.position = new Vector3(GameManager.Instance.PlayersController.CurrentOpponents[playerWhichWillBeInjured].Skeleton.transform.position.x, GameManager.Instance.PlayersController.CurrentOpponents[playerWhichWillBeInjured].Skeleton.transform.position.y, BGSprite.transform.position.z - 0.01f);

                BGSprite.color = new Color(0f, 0, 1, 0);
                LabelGlow.color = new Color(0f, 1f, 1f);
                Glow.gameObject.SetActive(false);
                Lightening0.gameObject.SetActive(true);
                Lightening1.gameObject.SetActive(true);
                Lightening2.gameObject.SetActive(true);
                Lightening3.gameObject.SetActive(true);
                LighteningSmoke.gameObject.SetActive(true);

                // Each bolt's "finished" event plays the next bolt and flashes the player with the
                // tint shader and the minor-injury pose, then restores the default shader 0.1 s
                // later. Plain assignment replaces the handler from any earlier run, so handlers
                // do not stack.
                Lightening0.AnimationEventTriggered = (anim, clip, idx) =>
                {
                    if (clip.frames[idx].eventInfo == "finished")
                    {
                        Lightening1.Play();
                        setPlayerTinta();
                        setPlayerInjury1();
                        Utils.WaitForSecondsUtils(this, .1f, setPlayerDefault);
                    }
                };
                Lightening1.AnimationEventTriggered = (anim, clip, idx) =>
                {
                    if (clip.frames[idx].eventInfo == "finished")
                    {
                        Lightening2.Play();
                        setPlayerTinta();
                        setPlayerInjury1();
                        Utils.WaitForSecondsUtils(this, .1f, setPlayerDefault);
                    }
                };
                Lightening2.AnimationEventTriggered = (anim, clip, idx) =>
                {
                    if (clip.frames[idx].eventInfo == "finished")
                    {
                        Lightening3.Play();
                        setPlayerTinta();
                        setPlayerInjury1();
                        Utils.WaitForSecondsUtils(this, .1f, setPlayerDefault);
                    }
                };
                Lightening3.AnimationEventTriggered = (anim, clip, idx) =>
                {
                    if (clip.frames[idx].eventInfo == "finished")
                    {
                        // The last bolt starts the smoke and schedules no setPlayerDefault, so the
                        // tint shader stays on until setPlayerInjured replaces it.
                        LighteningSmoke.Play();
                        setPlayerTinta();
                        setPlayerInjury1();
                    }
                };
                LighteningSmoke.AnimationEventTriggered = (anim, clip, idx) =>
                {
                    if (clip.frames[idx].eventInfo == "remove")
                    {
                        // Uses the same preference for opponent 1 as the index rule.
                        // setPlayerInjured runs before Injury, so its own index check still sees
                        // the chosen player as uninjured and tints the same one.
                        if (GameManager.Instance.PlayersController.CurrentOpponents.Count > 1 && GameManager.Instance.PlayersController.CurrentOpponents[1] != null && !GameManager.Instance.PlayersController.CurrentOpponents[1].IsInjured )
                        {
                            setPlayerInjured();
                            GameManager.Instance.PlayersController.CurrentOpponents[1].Injury();
                        }
                        else
                        {
                            if (GameManager.Instance.PlayersController.CurrentOpponents[0] != null && !GameManager.Instance.PlayersController.CurrentOpponents[0].IsInjured)
                            {
                                setPlayerInjured();
                                GameManager.Instance.PlayersController.CurrentOpponents[0].Injury();
                            }
                        }
                    }
                };
                Lightening0.Play();
                // Lightening0.Play starts the bolt chain while the background and icon flicker on
                // their own timers.
                playWithShowingHidingBG();
                break;

            case PowerUpType.Whistle:
                BGSprite.color = new Color(0.2941176f, 0.2941176f, 0.2941176f, 0f);
                LabelGlow.color = Color.blue;
                Glow.gameObject.SetActive(false);
                RefereeObject.SetActive(true);

                // Spray's "finished" event is the Whistle branch's only route to hide. Spray
                // itself starts from the referee animation's completion callback.
                Spray.AnimationEventTriggered = (anim, clip, idx) =>
                {
                    if (clip.frames[idx].eventInfo == "finished")
                    {
                        hide();
                    }
                };
                refereeAnimationController.PlayAnimation(
                    () =>
                    {
                        Spray.Play();
                    });
                break;

            case PowerUpType.Shuffle:
                LabelGlow.color = new Color(211f / 255f, 159f / 255f, 162f / 255f);
                BGSprite.SetSprite("shuffle_bg");
                BGSprite.color = new Color(1,1,1,1);
                // Spray and referee timing aside, the Shuffle background is fully opaque and
                // slides linearly from local x -150 to 150 over 2 s. The closing fade then lowers
                // its alpha from 1 to 0.75.
                BGSprite.transform.localPosition = new Vector3(-150, 0, 0);
                var iTweenHash = iTween.Hash("time", 2f, "x", 150f, "easetype", iTween.EaseType.linear.ToString());
                iTween.MoveTo(BGSprite.gameObject, iTweenHash);
                Glow.gameObject.SetActive(true);
                Glow.SetSprite("shuffle_glow");
                break;

            default:
                BGSprite.transform.localPosition = Vector3.zero;
                break;
        }

        // For Whistle, MagicSkill, Shuffle and any other type, alpha tweens from its current value
        // to 0.75 over 0.2 s through setBGAlpha. For example, MagicSkill goes from 0 to 0.75.
        if (powerupType != PowerUpType.RedCard && powerupType !=  PowerUpType.ExtraTime)
        {
            var iTweenHash = iTween.Hash("from", BGSprite.color.a, "to", .75f, "time", .2f, "easetype", iTween.EaseType.linear.ToString(), "onupdate", "setBGAlpha", "oncompletetarget", this.gameObject);
            iTween.ValueTo(this.gameObject, iTweenHash);
        }
    }

    /// <summary>
    /// Ten flickers are scheduled between 0.1 s and 1 s. Each one hides instantly and shows again
    /// after 0.075 s, or after 0.3 s for the ones at 0.4 s and 0.5 s. Because the timers overlap, a
    /// later show can land inside another hide window: the 0.4 s hide is shown again at 0.7 s,
    /// after the 0.55 s and 0.65 s flickers have started.
    /// </summary>
    private void playWithShowingHidingBG()
    {
        Utils.WaitForSecondsUtils(this, .1f, () => { HideInstantlyWithShowAfter(); });
        Utils.WaitForSecondsUtils(this, .15f, () => { HideInstantlyWithShowAfter(); });
        Utils.WaitForSecondsUtils(this, .2f, () => { HideInstantlyWithShowAfter(); });
        Utils.WaitForSecondsUtils(this, .25f, () => { HideInstantlyWithShowAfter(); });
        Utils.WaitForSecondsUtils(this, .3f, () => { HideInstantlyWithShowAfter(); });
        Utils.WaitForSecondsUtils(this, .4f, () => { HideInstantlyWithShowAfter(time: .3f); });
        Utils.WaitForSecondsUtils(this, .55f, () => { HideInstantlyWithShowAfter(); });
        Utils.WaitForSecondsUtils(this, .5f, () => { HideInstantlyWithShowAfter(time: .3f); });
        Utils.WaitForSecondsUtils(this, .65f, () => { HideInstantlyWithShowAfter(); });
        Utils.WaitForSecondsUtils(this, 1f, () => { HideInstantlyWithShowAfter(); });
    }

    /// <summary>
    /// The target index is recomputed on every call, so the pose goes to whichever opponent the
    /// rule selects at that moment.
    /// </summary>
    private void setPlayerInjury1()
    {
        int playerWhichWillBeInjured = GameManager.Instance.PlayersController.CurrentOpponents.Count < 2 || GameManager.Instance.PlayersController.CurrentOpponents[1] == null || GameManager.Instance.PlayersController.CurrentOpponents[1].IsInjured ? 0 : 1;
        GameManager.Instance.PlayersController.CurrentOpponents[playerWhichWillBeInjured].PlayMinorInjury1();
    }

    private void setPlayerTinta()
    {
        int playerWhichWillBeInjured = GameManager.Instance.PlayersController.CurrentOpponents.Count < 2 || GameManager.Instance.PlayersController.CurrentOpponents[1] == null || GameManager.Instance.PlayersController.CurrentOpponents[1].IsInjured ? 0 : 1;
        GameManager.Instance.PlayersController.CurrentOpponents[playerWhichWillBeInjured].Skeleton.SetShaderWithColor(Color.white, PlayerTintShaderName);
    }


    private void setPlayerDefault()
    {
        int playerWhichWillBeInjured = GameManager.Instance.PlayersController.CurrentOpponents.Count < 2 || GameManager.Instance.PlayersController.CurrentOpponents[1] == null || GameManager.Instance.PlayersController.CurrentOpponents[1].IsInjured ? 0 : 1;
        GameManager.Instance.PlayersController.CurrentOpponents[playerWhichWillBeInjured].Skeleton.SetShaderWithColor(Color.white, PlayerDefaultShaderName);
    }
    private void setPlayerInjured()
    {
        int playerWhichWillBeInjured = GameManager.Instance.PlayersController.CurrentOpponents.Count < 2 || GameManager.Instance.PlayersController.CurrentOpponents[1] == null || GameManager.Instance.PlayersController.CurrentOpponents[1].IsInjured ? 0 : 1;
            GameManager.Instance.PlayersController.CurrentOpponents[playerWhichWillBeInjured].Skeleton.SetShaderWithColor(new Color(0.8f, 0.8f, 0.8f), PlayerDefaultShaderName);
    }

    /// <summary>
    /// Sets the background to alpha 0.5 rather than the 0.75 the fade reaches. The icon fader is
    /// re-initialised at alpha 1 without being played.
    /// </summary>
    public void ShowInstantly()
    {
        BGSprite.color = new Color(BGSprite.color.r, BGSprite.color.g, BGSprite.color.b, 0.5f);
        PowerupObjectFadeInOut.StartAlpha = 1;
        PowerupObjectFadeInOut.Init();
    }
    public void HideInstantly()
    {
        BGSprite.color = new Color(BGSprite.color.r, BGSprite.color.g, BGSprite.color.b, 0);
        PowerupObjectFadeInOut.StartAlpha = 0;
        PowerupObjectFadeInOut.Init();
    }
    /// <summary>
    /// With the default of 0.075 s, one call makes a flicker of about 75 ms.
    /// </summary>
    public void HideInstantlyWithShowAfter(float time = 0.075f)
    {
        HideInstantly();
        Utils.WaitForSecondsUtils(this, time, () => ShowInstantly());
    }
    private void setBGAlpha(float newValue)
    {
        BGSprite.color = new Color(BGSprite.color.r, BGSprite.color.g, BGSprite.color.b, newValue);
    }
    /// <summary>
    /// Resets the container's rotation and scale before any enter animation. The Icon sprite is
    /// looked up by the enum name, so each PowerUpType needs a sprite of the same name in the
    /// collection.
    /// </summary>
    private void setupIcon()
    {
        PowerupContainer.SetActive(true);
        PowerupContainer.transform.localRotation = Quaternion.identity;
        PowerupContainer.transform.localScale = Vector3.one;

        if (powerupType == PowerUpType.MagicSkill)
        {
            Icon.gameObject.SetActive(true);
            Icon.SetSprite(powerupType.ToString());
            MagicIcon.gameObject.SetActive(false);
        }
        else
        {
            Icon.gameObject.SetActive(true);
            Icon.SetSprite(powerupType.ToString());
            MagicIcon.gameObject.SetActive(false);
        }

        // Label and LabelGlow are given the same text so the glow lines up with the label.
        Label.text = LabelGlow.text = GameGlobals.PowerupName(powerupType);

        // RedCard gets a cyan lightning glow and skips showIcon here.
        if (powerupType == PowerUpType.RedCard)
        {
            GlowLightening.color = new Color(0, 1, 1, 1);
            GlowLightening.gameObject.SetActive(true);
        }

        if (powerupType != PowerUpType.RedCard) 
        {
            showIcon();
        }
    }


    /// <summary>
    /// Whistle shakes the container by 0.25 on x and y for 3 s. Every other type plays the
    /// "MagicSkillEnter" clip on the legacy animation component. All types then fade the icon from
    /// 0 to 1 over 0.3 s.
    /// </summary>
    private void showIcon()
    {
        if (powerupType == PowerUpType.Whistle)
        {
            iTween.ShakePosition(PowerupContainer, new Vector3(0.25f, 0.25f, 0), 3);
        }
        else
        {
            animation.Play(string.Format("{0}Enter", PowerUpType.MagicSkill.ToString()));
        }
        
        PowerupObjectFadeInOut.StartAlpha = 0;
        PowerupObjectFadeInOut.Time = 0.3f;
        PowerupObjectFadeInOut.DestinationAlpha = 1;
        PowerupObjectFadeInOut.Init();
        PowerupObjectFadeInOut.Play(null);
    }
    /// <summary>
    /// Only MagicSkill plays an exit clip; every type fades the icon from 1 to 0 over 0.3 s.
    /// </summary>
    private void hideIcon()
    {
        if (powerupType == PowerUpType.MagicSkill)
        {
            animation.Play(string.Format("{0}Exit", PowerUpType.MagicSkill.ToString()));
        }
        PowerupObjectFadeInOut.StartAlpha = 1;
        PowerupObjectFadeInOut.Time = 0.3f;
        PowerupObjectFadeInOut.DestinationAlpha = 0;
        PowerupObjectFadeInOut.Init();
        PowerupObjectFadeInOut.Play(null);

        // Removes the pulse component that stuffAfterShowIcon adds for ExtraTime and resets the
        // scale, so the next run starts at scale 1.
        if (GlowLightening.gameObject.GetComponent<ScaleUpAndDownObject>() != null)
        {
            Destroy(GlowLightening.gameObject.GetComponent<ScaleUpAndDownObject>());
            GlowLightening.gameObject.transform.localScale = Vector3.one;
        }

    }

    private void stuffAfterShowIcon()
    {
        if (powerupType == PowerUpType.ExtraTime)
        {
            // ExtraTime gets a half-scale green glow with a ScaleUpAndDownObject. hideIcon later
            // removes that component.
            GlowLightening.gameObject.transform.localScale = Vector3.one * 0.5f;
            GlowLightening.gameObject.SetActive(true);
            GlowLightening.color = new Color(0, 1, 0, 1);
            GlowLightening.gameObject.AddComponent<ScaleUpAndDownObject>();
        }
    }


    private void hide()
    {
        // Shuffle fades its background over 1 s and the other types over 0.2 s. finished runs
        // straight after these calls, while both fades are still running.
        var iTweenHash = iTween.Hash("from", BGSprite.color.a, "to", 0f, "time", powerupType == PowerUpType.Shuffle ? 1 : .2f, "easetype", iTween.EaseType.linear.ToString(), "onupdate", "setBGAlpha", "oncompletetarget", this.gameObject);
        iTween.ValueTo(this.gameObject, iTweenHash);

        hideIcon();

        finished();
    }
    private void finished()
    {
        if (finishedCallback != null)
            finishedCallback();
    }


    /// <summary>
    /// Adds the ExtraTime glow, and for MagicSkill and Shuffle starts the stars and both rainbow
    /// animators.
    /// </summary>
    private void PowerupContainerEnterAnimationFinished()
    {
        stuffAfterShowIcon();
        if (powerupType == PowerUpType.MagicSkill || powerupType == PowerUpType.Shuffle)
        {
            Stars.gameObject.SetActive(true);
            Rainbow.gameObject.SetActive(true);
            Rainbow2.gameObject.SetActive(true);

            Stars.Play();
            Rainbow.Play();
            Rainbow2.Play();
        }
    }
    private void PowerupContainerExitAnimationFinished()
    {
        // DoPowerupAnimation reactivates Container, but PowerupContainer is only reactivated by
        // setupIcon.
        PowerupContainer.SetActive(false);
        Container.SetActive(false);
    }
}
