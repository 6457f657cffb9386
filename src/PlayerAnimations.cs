/*
 * Names the player animation states. Each name's value is its position in the list counted from 0,
 * so chear_9, declared before chear_8, gets the lower number. Adding or moving an entry shifts the
 * values of every entry after it. None separates the general clips from the win and fast-run
 * groups that follow.
 */
using UnityEngine;

//-------------------------------------------
/// <summary>
/// All Player Animations in all_characters.controller
/// </summary>
public enum PlayerAnimations
{
    //IDLE
    Idle_0,
    Idle_1,
    Idle_2,
    Idle_3,
    Idle_4,
    Idle_4_1,
    Idle_4_2,

    //RUN
    Run_new_1,
    Run_new_1_1,
    Run_new_1_2,
    Run_rush,
    Run_shoot,
    Run_shoot_2,

    //SHOOT
    Shoot,
    Shoot_2,

    //TACKLING
    Slide_tackle,
    Standing_tackle_1,
    Standing_tackle_2,
    Standing_tackle_5,

    Run_shoot_ground,
    Run_shoot_high,
    Run_shoot_high_1,

    Run_pass,
    Run_pass_jump,

    kick_small_up,
    kick_small_up_fail,
    kick_small_up_fail_5,
    kick_small_up_fail_2,
    kick_small_up_fail_6,
    kick_small_up_fail_7,
    kick_small_up_1,
    kick_small_up_2,

    hesitate_1,
    hesitate_2,

    goalkeeper_catch,
    goalkeeper_catch_1,
    goalkeeper_catch_pass,
    goalkeeper_idle,
    goalkeeper_idle_1,
    goalkeeper_idle_dizzy,
    goalkeeper_jump_air,
    goalkeeper_jump_sad,
    goalkeeper_jump_sad_1,
    goalkeeper_knock_out,

    hesitate_dizzy,
    laugh,

    chear,
    chear_1,
    chear_2,
    chear_3,
    chear_4,
    chear_5,
    chear_6,
    chear_7,
    chear_9,
    chear_8,


    Run_slow_passing,
    Run_slow_passing_1,
    Run_slow_passing_2,
    Run_slow,
    Run_back_4,
    Sad_man,
    Sad_man_2,
    Sad_man_3,
    Sad_man_7,

    Run_shoot_jump,
    minor_injury_1,
    minor_injury_2,
    receiving_on_chest_2,

    Run_jump_no,
    Run_jump_ok,
    Run_new_pick_up_ball,
    Run_pass_look_up,
    Run_pass_look_up_stop,
    interceptor,
    shoot_receiving_on_chest,
    goalkeeper_kick_out_2,

    /// <summary>
    /// Entries after None continue the numbering. Placing a new general clip before None shifts the
    /// values of every win and fast-run entry.
    /// </summary>
    None,

    //WIN (each group's members must stay contiguous)
    win_idle_30,
    win_idle_31,
    win_idle_32,
    win_idle_33,
    win_idle_34,
    win_idle_35,
    win_sad,
    win_sad_1,
    win_sad_2,

    //RUN FAST
    Run_fast_1,
    Run_fast_2,
    Run_fast_3
}
