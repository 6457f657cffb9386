/// <summary>
/// Where the coach's speech frame is shown. The numbers are those of "coachTextPosition"
/// in tutorial_data.
/// </summary>
public enum TutorialGuideFramePosition
{
    Top = 0,
    Middle = 1,
    Bottom = 2,
    Bottom2 = 3,
    Strip = 4
}
