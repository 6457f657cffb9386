/// <summary>
/// The kinds of item a purchasable bundle can contain, from currency and passes to extra inventory
/// or formation slots.
/// </summary>
public enum BundleComponentType
{
    Reshuffle,
    MagicSkill,
    ExtraTime,
    MinorInjury,
    FreeKick,
    PVPTickets,
    Gems,
    ScoutingPassBronze,
    ScoutingPassSilver,
    ScoutingPassGold,
    ScoutingPassSilverPack,
    ScoutingPassGoldPack,
    EnergyRefill,
    ExtraSlotInFormations,
    ExtraSlotInInventory
}
