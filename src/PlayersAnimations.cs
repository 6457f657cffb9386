/*
 * Names the animation states in the listed controller, numbered from 0: eight tackle clips, then
 * the goal and pass clips. Count equals 12, the number of clips, so arrays sized by Count hold one
 * slot per clip.
 */
using UnityEngine;

//-------------------------------------------
/// <summary>
/// All Player Animations in playes_animations_idle.controller
/// </summary>
public enum PlayersAnimations
{
    // TACKLING
    //-------------------------------------------
    // SAVED
    TackleSequence_saved_jump_2,
    TackleSequence_saved_new_1,
    TackleSequence_saved_jump,
    TackleSequence_saved_new,
    // SUCCESS
    TackleSequence_success,
    TackleSequence_success_jump,
    TackleSequence_success_new,
    TackleSequence_success_new_2,

    goal_ok,
    goal_fail,
    Pass_the_ball_low,
    Pass_the_ball_top,
    Count
}
