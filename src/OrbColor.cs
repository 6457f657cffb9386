/// <summary>
/// Orb colours on the board. Count equals 6, so valid colours run from 0 to 5.
/// </summary>
public enum OrbColor
{
    Red,
    Green,
    Blue,
    Yellow,
    Purple,
    White,

    Count
}
