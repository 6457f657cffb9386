/// <summary>
/// Pass rarities, including six-pass packs, plus a separate three-tier pass type enum.
/// </summary>
public enum ScoutingPassRarity
{
    Bronze,
    Silver,
    Gold,
    SilverPack6,
    GoldPack6
}

public enum ScoutingPassType
{
    bronze,
    silver,
    gold
}
