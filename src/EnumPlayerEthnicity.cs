/// <summary>
/// Player ethnicities, in the order of the SkinColor groups; a nationality's "ethnicities"
/// weights are read in this order.
/// </summary>
public enum EnumPlayerEthnicity
{
    White,
    Black,
    Red,
    Yellow,
    Dark,

    /// <summary>
    /// 5, the number of ethnicities; keep it last.
    /// </summary>
    Count
}
