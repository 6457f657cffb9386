/// <summary>
/// The selectable nationalities. The final Count member equals 20, the number of nations listed
/// before it.
/// </summary>
public enum EnumNationality
{
    England,
    France,
    Italy,
    Germany,
    Spain,
    Netherlands,
    Portugal,
    Russia,
    Japan,
    SouthKorea,
    China,
    Brazil,
    Argentina,
    Chile,
    USA,
    Mexico,
    Nigeria,
    SouthAfrica,
    Ghana,
    Turkey,

    Count
}
