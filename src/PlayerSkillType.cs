/// <summary>
/// Player skills. Count equals 12, and None follows it with value 13, outside the range 0 to 11 of
/// real skills.
/// </summary>
public enum PlayerSkillType
{
    DefeatHater,
    IronHands,
    Regeneration,
    MultiTask,
    AllOutOffence,
    FleetOfFeet,
    Energetic,
    HardHitter,
    PiercingShoot,
    TheDefender,
    ManagersMove,
    BlingTing,

    Count,
    None
}
