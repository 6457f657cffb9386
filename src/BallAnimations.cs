/*
 * Names the ball animation states, numbered from 0 in declaration order. None comes last, so it is
 * 13.
 */
using UnityEngine;


//-------------------------------------------
/// <summary>
/// All Ball Animations in ball_idle.controller
/// </summary>
public enum BallAnimations
{
    kick_small_up_ball,
    kick_small_up_fail_ball,
    kick_small_up_fail_2_ball,
    kick_small_up_fail_5_ball,
    kick_small_up_fail_6_ball,
    kick_small_up_fail_7_ball_male,
    kick_small_up_fail_7_ball_female,
    idle_ball,
    Run_slow_passing_2_ball,
    Run_slow_passing_3_ball,
    kick_small_up_2_ball,
    Shoot_ball,
    kick_GK_kick_out_ball,
    None
}
