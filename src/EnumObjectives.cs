/// <summary>
/// Match objective kinds. Several take a numeric parameter, shown as X.
/// </summary>
public enum EnumObjectives
{
    WinTheMatch,
    DontLoseAGoal,
    EndWithDifferenceOfXGoals,
    DontUsePlayerSpecialSkills,
    UnleashSpecialSkillXTimes,
    WinTheQuickMatch,
    ScoreAtLeastXGoals,
    DrawTheMatch,
}
