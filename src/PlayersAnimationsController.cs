/*
 * Plays scripted two-sided player scenes: Play picks a man or woman skeleton for each of up to
 * four on-screen slots, copies the look of the matching in-game players onto them, mirrors the
 * whole rig when flipX is set and starts a legacy Animation clip named after the PlayersAnimations
 * value. While the clip runs, the parameterless LeftPlayer_ and RightPlayer_ methods switch the
 * selected slot skeletons between poses and faces through one shared helper, and the ChangeSpeedTo
 * methods forward fixed time-scale pairs to SharedManager. When animationFinished runs, the stored
 * callback fires once and IsWhileAnimation is cleared unless that callback started a new scene.
 * Separately, Space toggles a slow-motion backdrop whose sprites fade through iTween and flicker
 * on a real-time timer measured in Update.
 */
using System;
using UnityEngine;
using System.Linq;

public class PlayersAnimationsController : MonoBehaviour
{
    /// <summary>
    /// Set true by Play and cleared only in animationFinished, after a callback that did not start
    /// another scene, so other code can read it to know a scene is still running.
    /// </summary>
    public bool IsWhileAnimation;

    /// <summary>
    /// Eight prebuilt skeletons, a man and a woman for each of the four slots; Play deactivates all
    /// of them and re-enables only the chosen ones.
    /// </summary>
    public PlayerSkeletonController LeftMan;
    public PlayerSkeletonController RightMan;
    public PlayerSkeletonController LeftWoman;
    public PlayerSkeletonController RightWoman;
    public PlayerSkeletonController LeftMan2;
    public PlayerSkeletonController RightMan2;
    public PlayerSkeletonController LeftWoman2;
    public PlayerSkeletonController RightWoman2;

    /// <summary>
    /// True from ShowSlowMotionBackground until completeAlphaHide, not until
    /// HideSlowMotionBackground is called, so the flicker keeps running through the fade-out.
    /// </summary>
    private bool isSlowMotionVisible;
    public GameObject BallObject;

    /// <summary>
    /// The slot skeletons chosen by the latest Play; every pose and face method acts on these, so
    /// Play must run first or they must be set another way. LeftPlayer and RightPlayer are used
    /// without null checks, the second pair only after one.
    /// </summary>
    public PlayerSkeletonController LeftPlayer;
    public PlayerSkeletonController RightPlayer;
    public PlayerSkeletonController LeftPlayer2;
    public PlayerSkeletonController RightPlayer2;
    public tk2dBaseSprite Effect1Sprite;
    public tk2dBaseSprite Effect2Sprite;
    public tk2dBaseSprite EffectColorSprite;

    /// <summary>
    /// Real seconds between the two latest Update calls, unaffected by Time.timeScale, so the
    /// flicker speed stays the same while the ChangeSpeedTo methods slow the game.
    /// </summary>
    private float deltaTime;

    /// <summary>
    /// Seconds between flicker toggles: at 0.05 the two effect sprites swap about twenty times per
    /// real second.
    /// </summary>
    private float maxTimer = 0.05f;
    private float runningTime;
    private float lastRealTime;
    /// <summary>
    /// Stored by Play and taken once by animationFinished.
    /// </summary>
    private Action animationCallback;

    /// <summary>
    /// Colour put on EffectColorSprite when the backdrop is shown; its alpha is then overwritten by
    /// the fade.
    /// </summary>
    public Color AdditionalBackgroundColor = Color.white;
    private float timer;

    private void Awake()
    {
        // Seeds the real-time clock so the first Update measures one frame rather than the whole
        // time since startup.
        lastRealTime = Time.realtimeSinceStartup;
    }

    public void LeftPlayer_Idle()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Idle_0);
    }
    /// <summary>
    /// Also sets the second left slot running when one is selected; most other wrappers move only
    /// LeftPlayer.
    /// </summary>
    public void LeftPlayer_Run()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_new_1);
        if (LeftPlayer2 != null)
        {
            playAnimation(LeftPlayer2, PlayerAnimations.Run_new_1);

        }
    }
    public void LeftPlayer_RunRush()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_rush);
    }

    public void LeftPlayer_RunShoot()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_shoot);
    }
	
    public void LeftPlayer_Shoot()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Shoot);
    }

    public void LeftPlayer_Shoot_1()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Shoot_2);
    }
    public void LeftPlayer_Shoot_2()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Shoot_2);
    }

    /// <summary>
    /// During the tackle the second left slot keeps running rather than tackling.
    /// </summary>
    public void LeftPlayer_Slide_Tackle()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Slide_tackle);
        if (LeftPlayer2 != null)
        {
            playAnimation(LeftPlayer2, PlayerAnimations.Run_new_1);
        }
    }

    public void LeftPlayer_Standing_Tackle_1()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Standing_tackle_1);
    }

    public void LeftPlayer_Standing_Tackle_2()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Standing_tackle_2);
    }

    public void LeftPlayer_Run_shoot_ground()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_shoot_ground);
    }
    public void LeftPlayer_Run_shoot_high()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_shoot_high);
    }
    public void LeftPlayer_Run_shoot_high_1()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_shoot_high_1);
    }
    public void LeftPlayer_Run_pass()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_pass);
    }
	
	public void LeftPlayer_Run_pass_jump()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_pass_jump);
    }

    public void LeftPlayer_Kick_Small_Up()
    {
        playAnimation(LeftPlayer, PlayerAnimations.kick_small_up);
    }
    public void LeftPlayer_Kick_Small_Up_1()
    {
        playAnimation(LeftPlayer, PlayerAnimations.kick_small_up_1);
    }
    public void LeftPlayer_Hesitate_1()
    {
        playAnimation(LeftPlayer, PlayerAnimations.hesitate_1);
    }
    public void LeftPlayer_Hesitate_2()
    {
        playAnimation(LeftPlayer, PlayerAnimations.hesitate_2);
    }
    public void LeftPlayer_Goalkeeper_Catch()
    {
        playAnimation(LeftPlayer, PlayerAnimations.goalkeeper_catch);
    }
    public void LeftPlayer_Goalkeeper_Catch_1()
    {
        playAnimation(LeftPlayer, PlayerAnimations.goalkeeper_catch_1);
    }
    public void LeftPlayer_Goalkeeper_Catch_Pass()
    {
        playAnimation(LeftPlayer, PlayerAnimations.goalkeeper_catch_pass);
    }
    public void LeftPlayer_Goalkeeper_Idle()
    {
        playAnimation(LeftPlayer, PlayerAnimations.goalkeeper_idle);
    }
    public void LeftPlayer_Goalkeeper_Idle_Dizzy()
    {
        playAnimation(LeftPlayer, PlayerAnimations.goalkeeper_idle_dizzy);
    }
    public void LeftPlayer_Goalkeeper_Jump_Air()
    {
        playAnimation(LeftPlayer, PlayerAnimations.goalkeeper_jump_air);
    }
    public void LeftPlayer_Goalkeeper_Jump_Sad()
    {
        playAnimation(LeftPlayer, PlayerAnimations.goalkeeper_jump_sad);
    }
    public void LeftPlayer_Run_shoot_jump()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_shoot_jump);
    }
    public void LeftPlayer_Run_jump_ok()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_jump_ok);
    }
    public void LeftPlayer_Run_jump_no()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_jump_no);
    }
    public void LeftPlayer_Receiving_on_chest()
    {
        playAnimation(LeftPlayer, PlayerAnimations.receiving_on_chest_2);
    }
    public void LeftPlayer_Run_new_pick_up_ball()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_new_pick_up_ball);
    }
    public void LeftPlayer_Run_pass_look_up()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_pass_look_up);
    }
    public void LeftPlayer_Run_pass_look_up_stop()
    {
        playAnimation(LeftPlayer, PlayerAnimations.Run_pass_look_up_stop);
    }

    /// <summary>
    /// The face methods change both left slots together; the second is skipped when null, but
    /// LeftPlayer itself must be set.
    /// </summary>
    public void LeftPlayer_FaceDefault()
    {
        LeftPlayer.FaceDefault();
        if (LeftPlayer2 != null)
        {
            LeftPlayer2.FaceDefault();
        }
    }

    public void LeftPlayer_FaceSuprised()
    {
        LeftPlayer.FaceSuprised();
        if (LeftPlayer2 != null)
        {
            LeftPlayer2.FaceSuprised();
        }
    }

    public void LeftPlayer_FaceHappy()
    {
        LeftPlayer.FaceHappy();
        if (LeftPlayer2 != null)
        {
            LeftPlayer2.FaceHappy();
        }
    }

    public void LeftPlayer_FaceSad()
    {
        LeftPlayer.FaceSad();
        if (LeftPlayer2 != null)
        {
            LeftPlayer2.FaceSad();
        }
    }

    /// <summary>
    /// The RightPlayer_ methods mirror the LeftPlayer_ set slot for slot; this side adds
    /// interceptor and has no Run_pass_jump.
    /// </summary>
    public void RightPlayer_Idle()
    {
        playAnimation(RightPlayer, PlayerAnimations.Idle_0);
    }
    public void RightPlayer_Run()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_new_1);
        if (RightPlayer2 != null)
        {
            playAnimation(RightPlayer2, PlayerAnimations.Run_new_1);

        }
    }
    public void RightPlayer_RunRush()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_rush);
    }

    public void RightPlayer_RunShoot()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_shoot);
    }

    public void RightPlayer_Shoot()
    {
        playAnimation(RightPlayer, PlayerAnimations.Shoot);
    }

    public void RightPlayer_Shoot_1()
    {
        playAnimation(RightPlayer, PlayerAnimations.Shoot_2);
    }

    public void RightPlayer_Shoot_2()
    {
        playAnimation(RightPlayer, PlayerAnimations.Shoot_2);
    }
	
    public void RightPlayer_Slide_Tackle()
    {
        playAnimation(RightPlayer, PlayerAnimations.Slide_tackle);
        if (RightPlayer2 != null)
        {
            playAnimation(RightPlayer2, PlayerAnimations.Run_new_1);
        }
    }

    public void RightPlayer_Standing_Tackle_1()
    {
        playAnimation(RightPlayer, PlayerAnimations.Standing_tackle_1);
    }

    public void RightPlayer_Standing_Tackle_2()
    {
        playAnimation(RightPlayer, PlayerAnimations.Standing_tackle_2);
    }

    public void RightPlayer_Run_shoot_ground()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_shoot_ground);
    }
    public void RightPlayer_Run_shoot_high()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_shoot_high);
    }
    public void RightPlayer_Run_shoot_high_1()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_shoot_high_1);
    }
    public void RightPlayer_Run_pass()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_pass);
    }

    public void RightPlayer_Kick_Small_Up()
    {
        playAnimation(RightPlayer, PlayerAnimations.kick_small_up);
    }
    public void RightPlayer_Kick_Small_Up_1()
    {
        playAnimation(RightPlayer, PlayerAnimations.kick_small_up_1);
    }
    public void RightPlayer_Hesitate_1()
    {
        playAnimation(RightPlayer, PlayerAnimations.hesitate_1);
    }
    public void RightPlayer_Hesitate_2()
    {
        playAnimation(RightPlayer, PlayerAnimations.hesitate_2);
    }
    public void RightPlayer_Goalkeeper_Catch()
    {
        playAnimation(RightPlayer, PlayerAnimations.goalkeeper_catch);
    }
    public void RightPlayer_Goalkeeper_Catch_1()
    {
        playAnimation(RightPlayer, PlayerAnimations.goalkeeper_catch_1);
    }
    public void RightPlayer_Goalkeeper_Catch_Pass()
    {
        playAnimation(RightPlayer, PlayerAnimations.goalkeeper_catch_pass);
    }
    public void RightPlayer_Goalkeeper_Idle()
    {
        playAnimation(RightPlayer, PlayerAnimations.goalkeeper_idle);
    }
    public void RightPlayer_Goalkeeper_Idle_Dizzy()
    {
        playAnimation(RightPlayer, PlayerAnimations.goalkeeper_idle_dizzy);
    }
    public void RightPlayer_Goalkeeper_Jump_Air()
    {
        playAnimation(RightPlayer, PlayerAnimations.goalkeeper_jump_air);
    }
    public void RightPlayer_Goalkeeper_Jump_Sad()
    {
        playAnimation(RightPlayer, PlayerAnimations.goalkeeper_jump_sad);
    }
    public void RightPlayer_Run_shoot_jump()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_shoot_jump);
    }
    public void RightPlayer_Run_jump_ok()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_jump_ok);
    }
    public void RightPlayer_Run_jump_no()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_jump_no);
    }
    public void RightPlayer_Receiving_on_chest()
    {
        playAnimation(RightPlayer, PlayerAnimations.receiving_on_chest_2);
    }
    public void RightPlayer_Run_new_pick_up_ball()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_new_pick_up_ball);
    }
    public void RightPlayer_Run_pass_look_up()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_pass_look_up);
    }
    public void RightPlayer_Run_pass_look_up_stop()
    {
        playAnimation(RightPlayer, PlayerAnimations.Run_pass_look_up_stop);
    }
    public void RightPlayer_interceptor()
    {
        playAnimation(RightPlayer, PlayerAnimations.interceptor);
    }

    public void RightPlayer_FaceDefault()
    {
        RightPlayer.FaceDefault();
        if (RightPlayer2 != null)
        {
            RightPlayer2.FaceDefault();
        }
    }

    public void RightPlayer_FaceSuprised()
    {
        RightPlayer.FaceSuprised();
        if (RightPlayer2 != null)
        {
            RightPlayer2.FaceSuprised();
        }
    }

    public void RightPlayer_FaceHappy()
    {
        RightPlayer.FaceHappy();
        if (RightPlayer2 != null)
        {
            RightPlayer2.FaceHappy();
        }
    }

    public void RightPlayer_FaceSad()
    {
        RightPlayer.FaceSad();
        if (RightPlayer2 != null)
        {
            RightPlayer2.FaceSad();
        }
    }

    /// <summary>
    /// Each ChangeSpeedTo method passes a fixed pair to SharedManager.ChangeTimeScale: the scale
    /// from the first part of its name (125 for 1.25, 05 for 0.5, 005 for 0.05) and the second
    /// value from the part before Second (1, 05 for 0.5, 025 for 0.25).
    /// </summary>
    public void ChangeSpeedTo125_1Second()
    {
        SharedManager.Instance.ChangeTimeScale(1.25f, 1f);
    }

    public void ChangeSpeedTo1_1Second()
    {
        SharedManager.Instance.ChangeTimeScale(1f, 1f);
    }

    public void ChangeSpeedTo05_1Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.5f, 1f);
    }

    public void ChangeSpeedTo025_1Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.25f, 1f);
    }

    public void ChangeSpeedTo005_1Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.05f, 1f);
    }

    public void ChangeSpeedTo125_05Second()
    {
        SharedManager.Instance.ChangeTimeScale(1.25f, 0.5f);
    }

    public void ChangeSpeedTo1_05Second()
    {
        SharedManager.Instance.ChangeTimeScale(1.00f, 0.5f);
    }

    public void ChangeSpeedTo05_05Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.5f, 0.5f);
    }

    public void ChangeSpeedTo025_05Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.25f, 0.5f);
    }

    public void ChangeSpeedTo005_05Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.05f, 0.5f);
    }
    public void ChangeSpeedTo125_025Second()
    {
        SharedManager.Instance.ChangeTimeScale(1.25f, 0.25f);
    }

    public void ChangeSpeedTo1_025Second()
    {
        SharedManager.Instance.ChangeTimeScale(1f, 0.25f);
    }

    public void ChangeSpeedTo05_025Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.5f, 0.25f);
    }

    public void ChangeSpeedTo025_025Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.25f, 0.25f);
    }

    public void ChangeSpeedTo005_025Second()
    {
        SharedManager.Instance.ChangeTimeScale(0.05f, 0.25f);
    }

    public void PlayShootingMediumSFX()
    {
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
        // Length - 1 and the array must not be empty.
        AudioManager.Instance.PlaySFX(SoundEffects.ShootingMedium[UnityEngine.Random.Range(0, SoundEffects.ShootingMedium.Length)]);
    }

    /// <summary>
    /// Every pose wrapper goes through this helper, so all of them call SetAnimation with the same
    /// three extra arguments; a change here affects every pose.
    /// </summary>
    private void playAnimation(PlayerSkeletonController skeleton, PlayerAnimations playerAnimation)
    {
        skeleton.SetAnimation(playerAnimation, true, 0.25f, false);
    }

    /// <summary>
    /// leftPlayer, rightPlayer and their second-slot partners are in-game players whose skeletons
    /// supply the look, while the Woman flags pick which prebuilt skeleton fills each slot.
    /// </summary>
    public void Play(PlayersAnimations animationClip, bool flipX = false, Action callback = null, PlayerController leftPlayer = null,
                     PlayerController rightPlayer = null, bool isLeftWoman = false, bool isRightWoman = false, bool possesionOfBall = false, bool redCardUsed = false,
                     PlayerController leftPlayer2 = null, bool isLeftWoman2 = false, PlayerController rightPlayer2 = null, bool isRightWoman2 = false, bool passAnimation = false)
    {
        Debug.LogWarning(">>>>>>>>>>>>>PlayersAnimation " + animationClip);

        // Disabling playAutomatically and deactivating all eight skeletons resets the rig, so
        // nothing from the previous scene stays visible; the code below re-enables the chosen
        // ones.
        LeftMan.animation.playAutomatically = false;
        RightMan.animation.playAutomatically = false;
        LeftWoman.animation.playAutomatically = false;
        RightWoman.animation.playAutomatically = false;

        LeftMan.gameObject.SetActive(false);
        RightMan.gameObject.SetActive(false);
        LeftWoman.gameObject.SetActive(false);
        RightWoman.gameObject.SetActive(false);

        LeftMan2.animation.playAutomatically = false;
        LeftWoman2.animation.playAutomatically = false;
        RightMan2.animation.playAutomatically = false;
        RightWoman2.animation.playAutomatically = false;

        LeftMan2.gameObject.SetActive(false);
        LeftWoman2.gameObject.SetActive(false);
        RightMan2.gameObject.SetActive(false);
        RightWoman2.gameObject.SetActive(false);

        // OpenEyes is called on the in-game skeletons before their look is copied onto the slots
        // below.
        if (leftPlayer != null) leftPlayer.Skeleton.OpenEyes();
        if (rightPlayer != null) rightPlayer.Skeleton.OpenEyes();
        if (leftPlayer2 != null) leftPlayer2.Skeleton.OpenEyes();
        if (rightPlayer2 != null) rightPlayer2.Skeleton.OpenEyes();

        // Both branches swap the woman flags of each pair when flipX is set, whatever
        // possesionOfBall holds. Example: flipX true, isLeftWoman false, isRightWoman true gives
        // LeftPlayer = LeftWoman, which below copies rightPlayer, so the body type still matches
        // the player it stands for.
        if (possesionOfBall)
        {
            if (flipX)
            {
                var tmp = isLeftWoman;
                isLeftWoman = isRightWoman;
                isRightWoman = tmp;

                var tmp2 = isLeftWoman2;
                isLeftWoman2 = isRightWoman2;
                isRightWoman2 = tmp2;
            }
        }
        else
        {
            if (flipX)
            {
                var tmp = isLeftWoman;
                isLeftWoman = isRightWoman;
                isRightWoman = tmp;

                var tmp2 = isLeftWoman2;
                isLeftWoman2 = isRightWoman2;
                isRightWoman2 = tmp2;
            }
        }

        // Selection runs after the swap, and all four slot fields are reassigned here, so the
        // second slots are never null after Play even when no second player was given.
        if (isLeftWoman)
            LeftPlayer = LeftWoman;
        else
            LeftPlayer = LeftMan;

        if (isRightWoman)
            RightPlayer = RightWoman;
        else
            RightPlayer = RightMan;

        if (isLeftWoman2)
            LeftPlayer2 = LeftWoman2;
        else
            LeftPlayer2 = LeftMan2;

        if (isRightWoman2)
            RightPlayer2 = RightWoman2;
        else
            RightPlayer2 = RightMan2;

        // The main slots always show; a second slot shows only when its in-game player was given
        // and is not injured. Example: rightPlayer2 null leaves RightPlayer2 hidden.
        LeftPlayer.gameObject.SetActive(true);
        RightPlayer.gameObject.SetActive(true);
        LeftPlayer2.gameObject.SetActive(leftPlayer2 != null && !leftPlayer2.IsInjured);
        RightPlayer2.gameObject.SetActive(rightPlayer2 != null && !rightPlayer2.IsInjured);

        // Looks are copied only when both main players are given; otherwise the slots keep
        // whatever look they last had.
        if (leftPlayer != null && rightPlayer != null)
        {
            if (!flipX)
            {
                LeftPlayer.SetupBasingOnOtherSkeleton(leftPlayer.Skeleton);
                RightPlayer.SetupBasingOnOtherSkeleton(rightPlayer.Skeleton);


                // An injured main player with a healthy partner is replaced: LeftPlayer first
                // copied leftPlayer, is then overwritten with leftPlayer2's look, and the second
                // slot is hidden, so one figure stands for the pair.
                if (leftPlayer.IsInjured && leftPlayer2 != null && !leftPlayer2.IsInjured)
                {
                    LeftPlayer.SetupBasingOnOtherSkeleton(leftPlayer2.Skeleton);
                    LeftPlayer2.gameObject.SetActive(false);
                }
                else if (leftPlayer2 != null)
                {
                    // Otherwise the second slot copies its own player; if leftPlayer2 is injured
                    // its slot was already hidden above.
                    LeftPlayer2.SetupBasingOnOtherSkeleton(leftPlayer2.Skeleton);

                }

                if (rightPlayer.IsInjured && rightPlayer2 != null && !rightPlayer2.IsInjured)
                {
                    RightPlayer.SetupBasingOnOtherSkeleton(rightPlayer2.Skeleton);
                    RightPlayer2.gameObject.SetActive(false);
                }
                else if (rightPlayer2 != null)
                {
                    RightPlayer2.SetupBasingOnOtherSkeleton(rightPlayer2.Skeleton);

                }
            }
            else
            {
                // Mirrored case: each slot copies the opposite in-game player, matching the
                // localScale flip below that mirrors the slot positions.
                LeftPlayer.SetupBasingOnOtherSkeleton(rightPlayer.Skeleton);
                RightPlayer.SetupBasingOnOtherSkeleton(leftPlayer.Skeleton);

                // Active states of the second slots are swapped to follow the crossed copies.
                // Example: only leftPlayer2 given and healthy, so LeftPlayer2 was active and
                // RightPlayer2 not; after the swap RightPlayer2 shows with leftPlayer2's look.
                // This branch does no injured-player substitution.
                var leftPlayer2Enabled = LeftPlayer2.gameObject.activeSelf;
                LeftPlayer2.gameObject.SetActive(RightPlayer2.gameObject.activeSelf);
                RightPlayer2.gameObject.SetActive(leftPlayer2Enabled);



                if (rightPlayer2 != null)
                {
                    LeftPlayer2.SetupBasingOnOtherSkeleton(rightPlayer2.Skeleton);
                }

                if (leftPlayer2 != null)
                {
                    RightPlayer2.SetupBasingOnOtherSkeleton(leftPlayer2.Skeleton);
                }
            }
        }
        IsWhileAnimation = true;
        if (flipX)
        {
            // Math.Abs sets the sign instead of toggling it, so repeated Plays never undo each
            // other. Example: x 2 becomes -2 when flipped and stays -2 on a second flipped Play;
            // an unflipped Play restores 2.
            gameObject.transform.localScale = new Vector3(Math.Abs(gameObject.transform.localScale.x)*-1, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
        }
        else
        {
            gameObject.transform.localScale = new Vector3(Math.Abs(gameObject.transform.localScale.x), gameObject.transform.localScale.y, gameObject.transform.localScale.z);
        }
        // Storing the callback drops any callback of an unfinished earlier scene.
        animationCallback = callback;
        // The clip is looked up by the enum member's name, so each PlayersAnimations value used
        // needs a clip of exactly that name on this object's Animation component.
        animation.Play(animationClip.ToString());
    }

    /// <summary>
    /// When Play was given no callback the body is skipped, so IsWhileAnimation stays true after
    /// the clip.
    /// </summary>
    private void animationFinished()
    {
        // The callback is cleared before its first call, so later calls do nothing and a scene it
        // chains keeps its own callback. It runs before IsWhileAnimation is cleared, so the
        // callback still sees it as true.
        if (animationCallback != null)
        {
            var callback = animationCallback;
            animationCallback = null;
            callback();
            // A callback that called Play again has stored a new callback and set the flag, so the
            // flag is cleared only when nothing new was started.
            if (animationCallback == null)
                IsWhileAnimation = false;
        }
    }

    private void Update()
    {
        // The flicker step reads deltaTime before this frame's value is computed below, so it uses
        // the previous frame's real interval.
        if (isSlowMotionVisible)
        {
            updateSlowMotion();
        }
        // Space toggles the backdrop. Because isSlowMotionVisible stays true through the fade-out,
        // pressing Space during it starts another hide, not a show.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (!isSlowMotionVisible)
            {
                ShowSlowMotionBackground();
            }
            else
            {
                HideSlowMotionBackground();
            }
        }
        // Both values come from realtimeSinceStartup before lastRealTime is advanced, so
        // runningTime accumulates real seconds across frames.
        deltaTime = Time.realtimeSinceStartup - lastRealTime;
        runningTime += Time.realtimeSinceStartup - lastRealTime;
        lastRealTime = Time.realtimeSinceStartup;
    }

    public void TackleGetBall()
    {
    }

    /// <summary>
    /// Counts down in real time; at zero both effect sprites invert their active state, and since
    /// Show starts them as one on and one off, they alternate.
    /// </summary>
    private void updateSlowMotion()
    {
        timer -= deltaTime;

        if (timer <= 0)
        {
            Effect1Sprite.gameObject.SetActive(!Effect1Sprite.gameObject.activeSelf);
            Effect2Sprite.gameObject.SetActive(!Effect2Sprite.gameObject.activeSelf);
            // The timer is reset to the full period rather than carrying the overshoot, so a long
            // frame lengthens that cycle.
            timer = maxTimer;
        }
    }

    public void ShowSlowMotionBackground()
    {
        isSlowMotionVisible = true;
        // Effect1 starts on and Effect2 off, and the timer is reset, so the first swap comes one
        // full period later.
        Effect1Sprite.gameObject.SetActive(true);
        Effect2Sprite.gameObject.SetActive(false);
        EffectColorSprite.gameObject.SetActive(true);
        EffectColorSprite.color = AdditionalBackgroundColor;
        timer = maxTimer;


        // ignoretimescale keeps the 0.5 second fade in real time even while the game is slowed;
        // iTween calls alphaUpdate by name each step with a value going from 0 to 0.9.
        iTween.ValueTo(gameObject, iTween.Hash("isLocal", true, "time", 0.5f, "ignoretimescale", true, "from", 0f, "to", 0.9f,
                                               "onupdatetarget", gameObject, "onupdate", "alphaUpdate"));
    }

    public void HideSlowMotionBackground()
    {
        // Fades from 0.9 to 0 and then calls completeAlphaHide, which is what ends the flicker and
        // hides the sprites.
        iTween.ValueTo(gameObject,
                       iTween.Hash("isLocal", true, "time", 0.5f, "ignoretimescale", true, "from", 0.9f, "to", 0f,
                                   "onupdatetarget", gameObject, "onupdate", "alphaUpdate", "oncompletetarget", gameObject, "oncomplete", "completeAlphaHide"));
    }

    private void alphaUpdate(float value)
    {
        // Both flicker sprites get Effect1's RGB with the new alpha. The colour sprite follows
        // only below 0.7: on fade-in it stops at the last value under 0.7, and on fade-out it
        // holds until the value drops under 0.7, then follows down to 0.
        Effect1Sprite.color = Effect2Sprite.color = new Color(Effect1Sprite.color.r, Effect1Sprite.color.g, Effect1Sprite.color.b, value);
        if (value < 0.7f)
        {
            EffectColorSprite.color = new Color(EffectColorSprite.color.r, EffectColorSprite.color.g, EffectColorSprite.color.b,
                                                value);
        }
    }

    private void completeAlphaHide()
    {
        // Runs when the fade-out ends; clearing the flag stops updateSlowMotion, and all three
        // sprites are deactivated until the next show.
        isSlowMotionVisible = false;
        Effect1Sprite.gameObject.SetActive(false);
        Effect2Sprite.gameObject.SetActive(false);
        EffectColorSprite.gameObject.SetActive(false);
    }
}
