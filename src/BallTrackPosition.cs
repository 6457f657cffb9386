/// <summary>
/// Marks on the six-step ball track (GameManager.CurrentPitchPosition): 0 is the player's own goal
/// end, 5 the opponent's; a goal lies outside 0..5. After a goal by the player play restarts at 2,
/// after one by the opponent at 3.
/// </summary>
public enum BallTrackPosition
{
    OwnGoal = 0,
    CenterOwnerPlayers = 2,
    CenterOwnerOpponents = 3,
    OpponentGoal = 5
}
