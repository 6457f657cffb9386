/// <summary>
/// Squad entry requirement kinds. Names containing X or Y take numeric parameters, such as a level,
/// a count, a star rating or a skill total.
/// </summary>
public enum EnumRequirements
{
    BeLevelXOrAbove,
    WholeSquadFromCountry,
    AtLeastXPlayersFromCountry,
    TotalSquadSkillAboveX,
    TotalSquadSkillBelowX,
    TotalSquadStaminaAboveX,
    TotalSquadStaminaBelowX,
    TotalPowerSkillXAboveY,
    TotalPowerSkillXBelowY,

    /// <summary>
    /// From here on the checks concern star ratings, formation slots and passive skills instead of
    /// squad totals.
    /// </summary>
    OnlyXStarPlayersAndAbove,
    OnlyXStarPlayersAndBelow,
    XPlayersWithYStarsOrAbove,
    XPlayersWithYStarsOrBelow,
    FormationWith2OnXPosition,
    AtLeast1PlayerWithAPassiveSkill
}
