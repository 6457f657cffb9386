/// <summary>
/// Enumerations for achievements: AchievementReward holds the three reward tiers, and
/// AchievementType names each achievement, with values numbered from 0 in the order they are
/// declared.
/// </summary>
public enum AchievementReward
{
    Gold,
    Silver,
    Bronze
}

/// <summary>
/// Each name's numeric value is its position in this list, counted from 0. Inserting or reordering
/// entries changes the numbers of every entry after that point, including any numbers that are
/// already stored.
/// </summary>
public enum AchievementType
{
    GreatStart,
    HatTrick,
    YouShallNotPass,
    False9,
    BounceBack,
    GoldenGoal,
    LastStand,
    SuperStrike,
    ChainReaction,
    SpeedofLight,
    IronWall,
    PowerWithin,
    Unstoppable,
    FindersKeepers,
    GreatCatch,
    MyPRECIOUS,
    SkillfulScout,
    MasterHeadhunter,
    SoccerWizard,
    Rewind,
    ShakenNotStirred,
    UnFortunateAccident,
    PrererableTreatment,
    FirstSteps,
    ClimbingTheLadder,
    MiddleManagement,
    LegendaryLeader,
    BronzeBalls,
    SilverBalls,
    GoldenBalls,
    HeadToHead,
    CantTouchThis,
    InItToWinIt,
    RegionalChamp,
    WinWinSituation,
    WorldDomination,
    OnARoll,
    Flawless,
    OutOfThisWorld,
    FriendlyRivalry,
    BestFoesForever,
    IGot5OnIt,
    SilverJubilee,
    Centennial,
    Trainee,
    Evolution,
    TheresNoLimit,
    FullPotential,
    ItsOver9000,
    UltimateEndurance,
    StrikeTeamAlpha,
    QuickAndDangerous,
    TheIronKeep,
    GoldenGloves,
    Multicultural,
    EpicSquad,
    LegendarySquad,
    GodSquad,
    GirlPower,
    Underdogs,
    Qualified,
    TheWinnerTakesItAll
}
