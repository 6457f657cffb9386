/// <summary>
/// Reward pool rarities. MapRewardEntity maps the JSON keys Pool1 to Pool7 onto them in this
/// order.
/// </summary>
public enum EnumRarity
{
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary,
    Mystic,
    Unreal,

    /// <summary>
    /// 7, the number of rarities; keep it last.
    /// </summary>
    Count
}
