/// <summary>
/// Orb selection state, with None as the third option (value 2).
/// </summary>
public enum OrbState
{
    Selected,
    Unselected,
    None
}
