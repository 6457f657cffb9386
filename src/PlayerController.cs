/*
 * Drives one player's figure on the pitch. SetPlayer must run first: it stores the side, pitch
 * position, index and entity, creates a skeleton under SkeletonHolder, sizes and places it by
 * gender, side and Index, and starts an endless blink loop. SetPlayerOnInitialPosition computes
 * the base X and Y, which PlayerEnterAnimation then reads. The Play methods set skeleton
 * animations, often paired with a ball animation, and only act while the skeleton object is
 * active. Enter and exit moves use iTween and keep their callbacks in fields that the named
 * completion methods invoke, so a new call before completion replaces the stored callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PlayerController : MonoBehaviour {

    public bool IsAI;
    public PitchPosition Type; // primary type
    public PitchPosition SecondaryType;
    public PlayerState State = PlayerState.Iddle;

    private PlayerEntity entity;
    public PlayerSkeletonController Skeleton;
    /// <summary>
    /// Local offset and scale given to every newly created skeleton; the negative X scale mirrors
    /// it horizontally.
    /// </summary>
    private Vector3 defaultSkeletonPosition = new Vector3(0, -0.5069611f, 0);
    private Vector3 defaultSkeletonSkale = new Vector3(-0.72f, 0.72f, 0.72f);
    public GameObject SkeletonHolder;
    public int Index;
    /// <summary>
    /// Base Y set by SetPlayerOnInitialPosition and reused as the Y target for both enter and exit
    /// moves.
    /// </summary>
    private float _positionY;
    /// <summary>
    /// Base X derived from GameManager.NewPitchPosition; PlayerEnterAnimation places the player at
    /// a distance from it.
    /// </summary>
    private float _initialXPosition;

    public int MaxStamina;
    public bool IsInjured;

    /// <summary>
    /// Callbacks and the remove flag are kept in fields because iTween finishes later and calls
    /// PlayerEnterAnimationFinished or PlayerExitAnimationFinished by name, with no arguments.
    /// </summary>
    private Action _helperCallback;
    private Action _playerExitAnimationHelperCallback;
    private bool _removeAtTheExitAnimationEnd;

    #region Tutorial Variables
    /// <summary>
    /// Glow state: DoTutorailAnimation keeps the pulse going, and increase flips on each step to
    /// choose the next fade direction.
    /// </summary>
    private tk2dBaseSprite TutorialPlayerGlow;
    private bool DoTutorailAnimation;
    private bool increase;
    #endregion

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public Dictionary<PlayerStats, int> Stats
    {
        get { return entity.Stats; }
    }

    public PlayerEntity Entity
    {
        get
        {
            return entity;
        }
    }

    /// <summary>
    /// The entity parameter defaults to null, but the method reads its Gender right away, so
    /// callers must pass one. When forAnimationOnly is true, the MaxStamina lookup in the formation
    /// is skipped.
    /// </summary>
    public void SetPlayer(bool _isAI, PitchPosition _pitchPosition, int _index,
        PlayerEntity entity = null, bool forAnimationOnly = false)
    {
        this.Index = _index;
        this.IsAI = _isAI;
        this.Type = _pitchPosition;
        // Must be assigned before initialSetupSkeletonFromEntity, which reads Entity.Gender to
        // pick the prefab.
        this.entity = entity;
        this.SecondaryType = GameGlobals.PlayerSecondaryType(this.Type);

        // skeleton
        initialSetupSkeletonFromEntity();
        // Female figures get a 1.05 holder scale and a fixed Y of 8.46. Male figures only have
        // their scale reset, and their holder position is left as it was.
        if (entity.Gender == GenderType.Female)
        {
            SkeletonHolder.transform.localScale = new Vector3(1.05f, 1.05f, 1f);
            SkeletonHolder.transform.localPosition = new Vector3(SkeletonHolder.transform.localPosition.x, 8.46f, SkeletonHolder.transform.localPosition.z);
        }
        else
        {
            SkeletonHolder.transform.localScale = Vector3.one;
        }

        // if it's AI, then flip him around
        if (IsAI)
        {
            // The mirror multiplies the scale set just above, so a female AI ends up with a holder
            // scale of (-1.05, 1.05, 1).
            SkeletonHolder.transform.localScale = new Vector3(SkeletonHolder.transform.localScale.x * -1f, SkeletonHolder.transform.localScale.y, SkeletonHolder.transform.localScale.z);

            // AI stamina should only be set at match
            if (forAnimationOnly == false)
            {
                // Stamina comes from the opponent formation slot [_pitchPosition][_index], not
                // from the entity passed in.
                MaxStamina = GameManager.Instance.PlayersController
                .InGameOpponentFormation.Players[_pitchPosition][_index].Stats[PlayerStats.Stamina];
            }
        }
        // player stamina should always be set
        else if (forAnimationOnly == false)
        {
            MaxStamina = GameManager.Instance.PlayersController
            .InGamePlayerFormation.Players[_pitchPosition][_index].Stats[PlayerStats.Stamina];
        }

        // GK should be front in mesh for front players
        if (Index > 0)
        {
            // Each step of Index shrinks the figure by 10% and adds 0.04 to Z. For example, Index
            // 2 multiplies the scale by 0.8 and adds 0.08 to Z.
            Skeleton.transform.localScale = Skeleton.transform.localScale * (1 - Index * 0.1f);
            SkeletonHolder.transform.localPosition = new Vector3(SkeletonHolder.transform.localPosition.x, SkeletonHolder.transform.localPosition.y, SkeletonHolder.transform.localPosition.z + Index * 0.04f);
        }

        // Skinning happens after all the transform changes; the face is then reset, and the blink
        // loop starts.
        Skeleton.SetupFromEntity(entity);

        // initial setup
        Skeleton.FaceDefault();

        // OpenEye and CloseEye reschedule each other with no stop condition, so the loop runs for
        // as long as its scheduled callbacks do.
        OpenEye();
    }

    private void initialSetupSkeletonFromEntity()
    {
        // Male entities load "PlayerSkeleton"; any other gender loads "PlayerSkeletonWoman".
        PlayerSkeletonController prefab = Resources.Load<PlayerSkeletonController>("Prefabs/Players/" + (Entity.Gender == GenderType.Male ? "PlayerSkeleton" : "PlayerSkeletonWoman"));
        // Creates a new instance, parents it under the holder, then applies the default local
        // position and scale.
        this.Skeleton = Instantiate(prefab) as PlayerSkeletonController;
        this.Skeleton.transform.parent = SkeletonHolder.transform;
        this.Skeleton.transform.localPosition = defaultSkeletonPosition;
        this.Skeleton.transform.localScale = defaultSkeletonSkale;
    }

    public void SetPlayerOnInitialPosition()
    {
        this._positionY = 6.942222f;

        // With d being the pitch element spacing, x = -(NewPitchPosition - 3) * d - 0.5 * d. For
        // example, NewPitchPosition 3 and d 10 give -5.
        this._initialXPosition = -(GameManager.Instance.NewPitchPosition - 3) * GameManager.Instance.Background.GetDistanceBetweenPitchElements() - GameManager.Instance.Background.GetDistanceBetweenPitchElements() * 0.5f;

        // The starting spot is 23.666666 units out from the base X, toward each side's own half.
        // With a base of -5, the player starts at -28.67 and the AI at 18.67.
        Vector3 position = new Vector3(this._initialXPosition + 23.666666f * (IsAI ? 1 : -1), this._positionY, this.Skeleton.transform.localPosition.z);
        this.gameObject.transform.localPosition = position;
    }

    public PlayerSkillType Skill
    {
        get
        {
            return this.entity.Skill;
        }
    }

    /// <summary>
    /// No animation plays here; the callback is only invoked, if non-null, after a 0.25 s wait.
    /// </summary>
    public void PlayerPassBallAnimation(Action callback)
    {
        Utils.WaitForSecondsUtils(this, 0.25f, delegate
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void Remove()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// IsInjured is set even when the skeleton is inactive, although PlayMinorInjury2 then shows
    /// nothing.
    /// </summary>
    public void Injury()
    {
        IsInjured = true;
        PlayMinorInjury2();
    }

    #region Eye blinking
    void CloseEye()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.CloseEyes();
        }
        // Closed eyes stay closed for a random 0.1 to 0.3 s before reopening.
        Utils.WaitForSecondsUtils(this, UnityEngine.Random.Range(0.1f, 0.3f), delegate {
            OpenEye();
        });
    }

    void OpenEye()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.OpenEyes();
        }
        // Eyes stay open for a random 2 to 4 s. The timer is rescheduled even while the skeleton
        // is inactive, so blinking resumes once it is active again.
        Utils.WaitForSecondsUtils(this, UnityEngine.Random.Range(2.0f, 4.0f), delegate {
            CloseEye();
        });
    }
    #endregion

    public void PlayIddle(float delay = 0f)
    {
        // With a positive delay, State stays unchanged until the timer fires.
        if (delay <= 0)
        {
            State = PlayerState.Iddle;
            if (this.Skeleton.gameObject.activeSelf)
            {
                this.Skeleton.PlayIdle(true);
            }
        }
        else
        {
            Utils.WaitForSecondsUtils(this, delay, delegate
            {
                State = PlayerState.Iddle;
                if (this.Skeleton.gameObject.activeSelf)
                {
                    this.Skeleton.PlayIdle(true);
                }
            });
        }
    }

    public void PlayVictory()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            // The integer max of Random.Range is exclusive, hence the +1 so that win_idle_35 can
            // be picked. Every integer between the two enum values is cast to PlayerAnimations.
            PlayerAnimations animation = (PlayerAnimations)UnityEngine.Random.Range((int)PlayerAnimations.win_idle_30, (int)PlayerAnimations.win_idle_35 + 1);
            this.Skeleton.SetAnimation(animation, true);
        }
    }

    public void PlayMinorInjury1()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.minor_injury_1, true);
        }
    }

    public void PlayMinorInjury2()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.minor_injury_2, true);
            this.Skeleton.MinorInjuryStars.gameObject.SetActive(true);
            this.Skeleton.MinorInjuryStars.Play();

            //play sfx

            AudioManager.Instance.PlaySFX(SoundEffects.PowerupInjuryStars);
        }
    }

    public void PlaySad()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            // 0 to 2, added to win_sad, which picks win_sad or one of the two enum values after
            // it.
            int number = UnityEngine.Random.Range(0, 3);

            this.Skeleton.SetAnimation((PlayerAnimations)((int)PlayerAnimations.win_sad + number), true);
        }
    }

    public void PlayFail()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.goalkeeper_jump_sad_1, true);
        }
    }

    public void PlayShoot(Action callbackLegNearBall = null, Action callbackFinished = null)
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            // The callbacks are stored on the skeleton for it to invoke. If the skeleton is
            // inactive, they are never handed over.
            this.Skeleton.CallbackShootLegNearBall = callbackLegNearBall;
            this.Skeleton.CallbackShootFinished = callbackFinished;
            this.Skeleton.SetAnimation(PlayerAnimations.Shoot, true);
        }
    }

    public void PlayKickUpSmall()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.kick_small_up_2, true);

            GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.kick_small_up_2_ball, true);
        }
    }

    public void PlayKickUpSmallFail()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            // Picks fail_6 or fail_7 with equal chance, then plays the ball animation that matches
            // the choice.
            PlayerAnimations animation = (PlayerAnimations)UnityEngine.Random.Range((int)PlayerAnimations.kick_small_up_fail_6, (int)PlayerAnimations.kick_small_up_fail_7 + 1);

            this.Skeleton.SetAnimation(animation, true);

            switch (animation)
            {
                case PlayerAnimations.kick_small_up_fail_6:
                    GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.kick_small_up_fail_6_ball, true);
                    break;
                case PlayerAnimations.kick_small_up_fail_7:
                    {
                        // For fail_7, the ball animation depends on the gender of the skeleton's
                        // own entity.
                        if (Skeleton.Entity.Gender == GenderType.Male)
                        {
                            GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.kick_small_up_fail_7_ball_male, true);
                        }
                        else
                        {
                            GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.kick_small_up_fail_7_ball_female, true);
                        }
                    }
                    break;
            }
        }
    }

    public void PlayHesitate()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            if (Type == PitchPosition.Goalkeeping)
            {
                this.Skeleton.SetAnimation(PlayerAnimations.goalkeeper_idle_1, true);
            }
            else
            {
                this.Skeleton.SetAnimation(PlayerAnimations.hesitate_2, true);
            }
        }
    }

    public void PlayDizzy()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            if (Type == PitchPosition.Goalkeeping)
            {
                this.Skeleton.SetAnimation(PlayerAnimations.goalkeeper_idle_dizzy, true);
            }
            else
            {
                this.Skeleton.SetAnimation(PlayerAnimations.hesitate_dizzy, true);
            }
        }
    }

    public void PlayLaugh()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.laugh, true);
        }
    }

    public void PlayRunAnimation()
    {
        // State becomes Run even when the skeleton is inactive and no animation plays.
        State = PlayerState.Run;

        if (this.Skeleton.gameObject.activeSelf)
        {
            // Picks one of Run_fast_1 to Run_fast_3 inclusive, using the same exclusive-max +1 as
            // above.
            this.Skeleton.SetAnimation((PlayerAnimations)UnityEngine.Random.Range((int)PlayerAnimations.Run_fast_1, (int)PlayerAnimations.Run_fast_3 + 1), true);
        }
    }

    public void PlayerRunSlowPassingAnimation()
    {
        State = PlayerState.Run;

        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.Run_slow_passing_1, true);
            GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.Run_slow_passing_2_ball, true);
        }
    }

    public void PlayerRunSlowPassing2Animation()
    {
        // Unlike PlayerRunSlowPassingAnimation, this one leaves State unchanged.
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.Run_slow_passing_2, true);
            GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.Run_slow_passing_3_ball, true);
        }
    }

    public void PlayerShoot(int type = 0) // 0, -1
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            // Only 0 gives the normal shot. Any other value plays the chest-receive animation with
            // the goalkeeper kick-out ball animation.
            if (type == 0)
            {
                this.Skeleton.SetAnimation(PlayerAnimations.Shoot, true);
                GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.Shoot_ball, true);
            }
            else
            {
                this.Skeleton.SetAnimation(PlayerAnimations.shoot_receiving_on_chest, true);
                GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.kick_GK_kick_out_ball, true);
            }
        }
    }

    public void PlayerGoalKnockOut(int type = 0)// 0 = right, 1 = left
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            // Any value other than 0 plays goalkeeper_kick_out_2.
            if (type == 0)
            {
                this.Skeleton.SetAnimation(PlayerAnimations.goalkeeper_knock_out, true);
            }
            else
            {
                this.Skeleton.SetAnimation(PlayerAnimations.goalkeeper_kick_out_2, true);
            }
        }
    }

    public void PlayerStandingTackle2()
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.Standing_tackle_2, true);
        }
    }

    public void PlayerBackwardRun(float delay = 0f)
    {
        if (delay <= 0)
        {
            if (this.Skeleton.gameObject.activeSelf)
            {
                this.Skeleton.SetAnimation(PlayerAnimations.Run_back_4, true);
            }
        }
        else
        {
            Utils.WaitForSecondsUtils(this, delay, delegate
            {
                if (this.Skeleton.gameObject.activeSelf)
                {
                    this.Skeleton.SetAnimation(PlayerAnimations.Run_back_4, true);
                }
            });
        }
    }

    public void PlayerRunSlowAnimation(float delay = 0f)
    {
        if (delay <= 0)
        {
            State = PlayerState.Run;

            if (this.Skeleton.gameObject.activeSelf)
            {
                this.Skeleton.SetAnimation(PlayerAnimations.Run_slow, true);
            }
        }
        else
        {
            Utils.WaitForSecondsUtils(this, delay, delegate
            {
                State = PlayerState.Run;

                if (this.Skeleton.gameObject.activeSelf)
                {
                    this.Skeleton.SetAnimation(PlayerAnimations.Run_slow, true);
                }
            });
        }
    }

    public void PlayerTackleStanding(Action callback = null)
    {
        if (this.Skeleton.gameObject.activeSelf)
        {
            this.Skeleton.SetAnimation(PlayerAnimations.Standing_tackle_5, true);
        }
    }

    public void PlayerEnterAnimation(Action callback, bool forceNoAnimation = false, float delay = 0f)
    {
        // Players further forward end up closer to the centre and higher. Index 2 gives a distance
        // of 10.142858 - 7.1 = 3.042858 and a Y raised by 2 * 1.5777775 ≈ 3.1556.
        float distanceFromCenter = 10.142858f;
        float y = _positionY;
        if (Index > 0)
        {
            distanceFromCenter -= Index * 35.5f * 0.1f;
            y += Index * 63.11111f * 0.025f; //move forward players a bit forward
        }

        // Depends on _initialXPosition and _positionY from SetPlayerOnInitialPosition. Before that
        // call, both are 0.
        Vector3 position;
        if (IsAI)
        {
            // AI
            position = new Vector3(this._initialXPosition + distanceFromCenter, y, this.Skeleton.transform.localPosition.z);
        }
        else
        {
            // player
            position = new Vector3(this._initialXPosition - distanceFromCenter, y, this.Skeleton.transform.localPosition.z);
        }

        // Stored before branching because both branches end in PlayerEnterAnimationFinished, which
        // reads it.
        _helperCallback = callback;

        // Goalkeepers and forced calls snap into place and finish at once; delay is ignored in
        // this branch.
        if (Type == PitchPosition.Goalkeeping || forceNoAnimation)
        {
            this.Skeleton.PlayIdle(false);

            this.gameObject.transform.localPosition = position;
            PlayerEnterAnimationFinished();
        }
        else
        {
            // The run animation starts right away, while the move itself waits delay seconds.
            PlayRunAnimation();
            Hashtable moveParams = iTween.Hash(
                "islocal", true,
                "position", position,
                "time", 0.75f,
                "oncompletetarget", this.gameObject,
                "easetype", iTween.EaseType.linear.ToString(),
                "oncomplete", "PlayerEnterAnimationFinished",
                "delay", delay
                );

            iTween.MoveTo(this.gameObject, moveParams);
        }
    }

    public void PlayerExitAnimation(Action callback, bool increasedTime = false, bool removeAtTheEnd = false)
    {
        PlayerBackwardRun();

        // Uses CurrentPitchPosition, not the NewPitchPosition that set _initialXPosition, so the
        // exit is measured from the current pitch spot.
        float initialXPosition = -(GameManager.Instance.CurrentPitchPosition - 3) * GameManager.Instance.Background.GetDistanceBetweenPitchElements() - GameManager.Instance.Background.GetDistanceBetweenPitchElements() * 0.5f;
        // Farther out than the 23.666666 starting offset.
        float distance = 26.625f; //this value is currently fixed

        Vector3 position;
        if (IsAI)
        {
            // AI
            position = new Vector3(initialXPosition + distance, _positionY, this.Skeleton.transform.localPosition.z);
        }
        else
        {
            // player
            position = new Vector3(initialXPosition - distance, _positionY, this.Skeleton.transform.localPosition.z);
        }

        Hashtable moveParams = iTween.Hash(
            "islocal", true,
            "position", position,
            "time", 1f,
            "easetype", iTween.EaseType.linear,
            "oncompletetarget", this.gameObject,
            "oncomplete", "PlayerExitAnimationFinished"
            );
        iTween.MoveTo(this.gameObject, moveParams);

        _removeAtTheExitAnimationEnd = removeAtTheEnd;
        _playerExitAnimationHelperCallback = callback;
    }

    /// <summary>
    /// The callback runs before Remove, so it can still use this object. Destroy takes effect later
    /// in Unity's frame.
    /// </summary>
    private void PlayerExitAnimationFinished()
    {
        if (_playerExitAnimationHelperCallback != null)
        {
            _playerExitAnimationHelperCallback();
        }

        if (_removeAtTheExitAnimationEnd)
        {
            Remove();
        }
    }

    private void PlayerEnterAnimationFinished()
    {
        // Returning to idle first also sets State to Iddle before the caller's callback sees it.
        PlayIddle();

        if (_helperCallback != null)
        {
            _helperCallback();
        }
    }

    #region Tutorial
    public void ShowTutorialGlow()
    {
        Debug.Log("ShowTutorialGlow");

        tk2dBaseSprite prefab = Resources.Load<tk2dBaseSprite>("Prefabs/Players/TutorialPlayerOverlay");
        // Each call creates a new overlay. HideTutroialGlow destroys the one currently referenced.
        TutorialPlayerGlow = Instantiate(prefab) as tk2dBaseSprite;
        TutorialPlayerGlow.transform.parent = SkeletonHolder.transform;
        TutorialPlayerGlow.transform.localPosition = new Vector3(0.43f, -1.37f, 0.1f);

        DoTutorailAnimation = true;
        // Starting with false makes the first step fade from 1 down to 0.3.
        increase = false;

        TutorialGlowStepFinished(increase);
    }

    public void HideTutroialGlow()
    {
        DoTutorailAnimation = false;

        if (TutorialPlayerGlow != null)
        {
            Destroy(TutorialPlayerGlow.gameObject);
        }
    }

    private void TutorialGlowDoAnimation(float valueFrom, float valueTo)
    {
        // Flipped before being passed as oncompleteparams, so the directions alternate. A fade
        // down passes true, which makes the next step fade up from 0.3 to 1.
        increase = !increase;

        Hashtable moveParams = iTween.Hash(
                "from", valueFrom,
                "to", valueTo,
                "time", 0.5f,
                "easetype", iTween.EaseType.linear,
                "onupdatetarget", this.gameObject,
                "onupdate", "TutorialGlowColorOnUpdate",
                "oncompletetarget", this.gameObject,
                "oncomplete", "TutorialGlowStepFinished",
                "oncompleteparams", increase
            );

        iTween.ValueTo(this.gameObject, moveParams);
    }

    void TutorialGlowStepFinished(bool doIncrease)
    {
        // Once hidden, the chain stops at the next step and alpha is forced back to 1.
        if (DoTutorailAnimation)
        {
            if (doIncrease)
            {
                TutorialGlowDoAnimation(0.3f, 1f);
            }
            else
            {
                TutorialGlowDoAnimation(1f, 0.3f);
            }
        }
        else
        {
            TutorialGlowColorOnUpdate(1f);
        }
    }

    void TutorialGlowColorOnUpdate(float value)
    {
        // The overlay may already be destroyed while a tween from the pulse is still calling back.
        if (TutorialPlayerGlow == null)
        {
            return;
        }

        Color tempColor = TutorialPlayerGlow.color;
        if (DoTutorailAnimation)
        {
            tempColor.a = value;
        }
        else
        {
            tempColor.a = 1f;
        }
        TutorialPlayerGlow.color = tempColor;
    }
    #endregion

}
