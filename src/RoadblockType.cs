/// <summary>
/// The reasons progress can be blocked: lack of either energy kind, or unmet requirements.
/// </summary>
public enum RoadblockType
{
    Energy,
    PVPEnergy,
    Requirements
}
