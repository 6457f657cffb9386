/*
 * Handles one stadium's visuals: the colour tint, the dimmed and padlocked locked look, fireworks,
 * and the unlock sequence. `PlayStadiumUnlockedAnimation` starts the padlock animation
 * immediately. It also spawns a fireworks prefab from `Resources`. When that prefab reports
 * completion, it is destroyed, and the local fireworks, glow, undimmed sprite, yellow circle and
 * stars start. iTween `ValueTo` calls the `*OnAlphaChange` and completion methods by their string
 * names, so those names must stay in step. The circle's completion sets the owning
 * `MapStadiumController` to active and notifies `TutorialManager`.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapStadiumPrefabController : MonoBehaviour
{
    /// <summary>
    /// Back-reference assigned by `MapStadiumController.Init`. Animation endings use it to change
    /// the stadium state.
    /// </summary>
    public MapStadiumController StadiumController;

    public tk2dBaseSprite StadiumSprite;
    public tk2dBaseSprite StadiumColorSprite;
    public tk2dBaseSprite StadiumSpriteGlow;
    public tk2dBaseSprite PadLock;

    public ParticleSystem Stars;

    public tk2dBaseSprite yellowCircle;

    public StadiumAvatarContainerController AvatarsContainerController;

    /// <summary>
    /// `ShowFireworks` skips null entries in this array.
    /// </summary>
    public tk2dSpriteAnimator[] FireworksAnimation = new tk2dSpriteAnimator[2];

    public void SetStadiumColor(Color color)
    {
        StadiumColorSprite.color = color;
    }

    /// <summary>
    /// Locking resets the padlock sprite, scale and alpha, undoing a previous unlock animation.
    /// Unlocking only hides the padlock.
    /// </summary>
    public void SetStadiumLockState(bool isLocked)
    {
        if (isLocked)
        {
            PadLock.SetSprite("lock_locked");
            PadLock.transform.localScale = Vector3.one;
            PadLockOnAlphaChange(1);
        }

        SetStadiumSprite(isLocked);

        PadLock.gameObject.SetActive(isLocked);
    }

    /// <summary>
    /// The locked look hides the colour overlay and dims RGB to 0.25 while keeping alpha.
    /// </summary>
    private void SetStadiumSprite(bool isLocked)
    {
        StadiumColorSprite.gameObject.SetActive(!isLocked);

        Color stadiumColor = StadiumSprite.color;
        stadiumColor.r = isLocked ? 0.25f : 1;
        stadiumColor.g = isLocked ? 0.25f : 1;
        stadiumColor.b = isLocked ? 0.25f : 1;
               
        StadiumSprite.color = stadiumColor;
    }

    private void Start()
    {
        ShowFireworks(false);
        yellowCircle.gameObject.SetActive(false);
        StadiumSpriteGlow.gameObject.SetActive(false);
    }

    private void ShowFireworks(bool show)
    {
        for (int i = 0; i < FireworksAnimation.Length; i++)
        {
            if (FireworksAnimation[i] != null)
            {
                FireworksAnimation[i].gameObject.SetActive(show);
            }

            if (!show && FireworksAnimation[i] != null)
            {
                FireworksAnimation[i].Stop();
            }
        }
    }

    public void PlayFireworksAnimation(Action callback)
    {
        for (int i = 0; i < FireworksAnimation.Length; i++)
        {
            FireworksAnimation[i].gameObject.SetActive(true);

            if (i == 0)
            {
                // Only the first animator gets a handler. Its animation event hides the fireworks,
                // sets the stadium to done and runs the callback.
                FireworksAnimation[i].AnimationEventTriggered = (anim, clip, idx) =>
                {
                    ShowFireworks(false);

                    StadiumController.SetStadiumState(StadiumState.done);

                    if (callback != null)
                    {
                        callback();
                    }
                };
            }

            FireworksAnimation[i].Play();
        }
    }

    private void PlayMoreFireworks(Action Callback)
    {
        Stars.Play();

        // Spawned as a child at (3, 8, −0.5) and destroyed when its own animation reports
        // completion.
        GameObject fireworks = Instantiate(Resources.Load("Prefabs/StadiumFireworks")) as GameObject;
        fireworks.transform.parent = transform;
        fireworks.transform.localScale = Vector3.one;
        fireworks.transform.localPosition = new Vector3(3, 8, -0.5f);

        fireworks.GetComponent<StadiumFireworksController>().PlayFireworksAnimation(() =>
        {
            Destroy(fireworks);
            if (Callback != null)
            {
                Callback();
            }
        });
    }

    public void PlayStadiumUnlockedAnimation()
    {
        PlayMoreFireworks(() => 
        {
            PlayFireworksAnimation(null);
            PlayStadiumGlow();
            SetStadiumSprite(false);
            PlayYellowCircleAnimation();
            Stars.Play();
        });

        PadUnlockAnimation();
    }

    /// <summary>
    /// The circle grows from 0 to 2× over 1.1 s while alpha falls from 0.8 to 0 between 0.2 s and
    /// 1.1 s, so both end together. Completion sets the stadium active.
    /// </summary>
    private void PlayYellowCircleAnimation()
    {
        yellowCircle.gameObject.SetActive(true);

        YellowCircleOnAlphaChange(0.8f);

        yellowCircle.transform.localScale = Vector3.zero;

        Hashtable scaleHash = new Hashtable();
        scaleHash.Add("islocal", true);
        scaleHash.Add("scale", new Vector3(2, 2, 1));
        scaleHash.Add("time", 1.1f);
        scaleHash.Add("easetype", iTween.EaseType.easeOutBack);

        iTween.ScaleTo(yellowCircle.gameObject, scaleHash);

        Hashtable alphaHash = new Hashtable();
        alphaHash.Add("from", 0.8f);
        alphaHash.Add("to", 0f);
        alphaHash.Add("time", 0.9f);
        alphaHash.Add("delay", 0.2f);
        alphaHash.Add("easetype", iTween.EaseType.linear);

        alphaHash.Add("onupdatetarget", gameObject);
        alphaHash.Add("onupdate", "YellowCircleOnAlphaChange");

        alphaHash.Add("oncompletetarget", gameObject);
        alphaHash.Add("oncomplete", "YellowCircleAnimationFinished");

        iTween.ValueTo(gameObject, alphaHash); 
    }

    private void YellowCircleOnAlphaChange(float value)
    {
        Color color = yellowCircle.color;
        color.a = value;
        yellowCircle.color = color;
    }

    private void YellowCircleAnimationFinished()
    {
        StadiumController.SetStadiumState(StadiumState.active);
        TutorialManager.Instance.NotifyStadiumUnlockAnimationFinished();
    }

    /// <summary>
    /// The padlock grows to 2× over 2 s and fades out from 1.5 s to 2.0 s, so it disappears as the
    /// scale-up ends.
    /// </summary>
    private void PadUnlockAnimation()
    {
        PadLock.transform.localScale = Vector3.one;
        PadLock.SetSprite("lock_unlocked");

        Hashtable scaleHash = new Hashtable();
        scaleHash.Add("islocal", true);
        scaleHash.Add("scale", new Vector3(2, 2, 1));
        scaleHash.Add("time", 2f);
        scaleHash.Add("easetype", iTween.EaseType.easeOutBack);

        iTween.ScaleTo(PadLock.gameObject, scaleHash);

        Hashtable alphaHash = new Hashtable();
        alphaHash.Add("from", 1f);
        alphaHash.Add("to", 0f);
        alphaHash.Add("time", 0.5f);
        alphaHash.Add("delay", 1.5f);
        alphaHash.Add("easetype", iTween.EaseType.linear);

        alphaHash.Add("onupdatetarget", gameObject);
        alphaHash.Add("onupdate", "PadLockOnAlphaChange");

        iTween.ValueTo(gameObject, alphaHash);
    }

    private void PadLockOnAlphaChange(float value)
    {
        Color color = PadLock.color;
        color.a = value;
        PadLock.color = color;
    }

    /// <summary>
    /// Two tweens drive the same alpha. It rises from 0.4 to 1 over 0.9 s, holds at 1, then falls
    /// from 1 to 0 between 1.4 s and 1.7 s.
    /// </summary>
    private void PlayStadiumGlow()
    {
        StadiumGlowOnAlphaChange(0.4f);
        StadiumSpriteGlow.gameObject.SetActive(true);

        Hashtable alphaHash = new Hashtable();
        alphaHash.Add("from", 0.4f);
        alphaHash.Add("to", 1f);
        alphaHash.Add("time", 0.9f );
        alphaHash.Add("easetype", iTween.EaseType.linear);

        alphaHash.Add("onupdatetarget", gameObject);
        alphaHash.Add("onupdate", "StadiumGlowOnAlphaChange");

        iTween.ValueTo(gameObject, alphaHash);

        Hashtable alphaHash2 = new Hashtable();
        alphaHash2.Add("from", 1f);
        alphaHash2.Add("to", 0f);
        alphaHash2.Add("time", 0.3f);
        alphaHash2.Add("delay", 1.4f);
        alphaHash2.Add("easetype", iTween.EaseType.linear);

        alphaHash2.Add("onupdatetarget", gameObject);
        alphaHash2.Add("onupdate", "StadiumGlowOnAlphaChange");

        iTween.ValueTo(gameObject, alphaHash2);
    }

    private void StadiumGlowOnAlphaChange(float value)
    {
        Color color = StadiumSpriteGlow.color;
        color.a = value;
        StadiumSpriteGlow.color = color;
    }

    private void Update()
    {
    }
}
