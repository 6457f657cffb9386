/// <summary>
/// Pitch zones from goal to attack. Count equals 5, the number of zones.
/// </summary>
public enum PitchPosition
{
    Goalkeeping,
    Defending,
    MidFieldDefending,
    MidFieldOffense,
    Offense,

    Count
}
