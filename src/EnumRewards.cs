/// <summary>
/// The reward kinds a player can receive, numbered 0 to 13.
/// </summary>
public enum EnumRewards
{
    Coins,
    Diamonds,
    PvpTicket,
    Boost1,
    Boost2,
    Boost3,
    Boost4,
    Boost5,
    Player,
    Experience,
    ScoutingBronze,
    ScoutingSilver,
    ScoutingGold,
    Energy
}
