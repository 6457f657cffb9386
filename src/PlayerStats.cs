/// <summary>
/// Player stat categories. Count equals 6, the number of stats.
/// </summary>
public enum PlayerStats
{
    Goalkeeping,
    MidFieldDefense,
    MidFieldOffense,
    Stamina,
    Defense,
    Offense,

    Count
}
