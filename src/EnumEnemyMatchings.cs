/// <summary>
/// Opponent move patterns, the "1_pp".."4_pp" keys of ai_matching_data. The value is also the power
/// multiplier of the opponent's move, so the first one is 1.
/// </summary>
public enum EnumEnemyMatchings
{
    Standard_3_4_3 = 1,
    Standard_4_4_2 = 2,
    Tournament_3_4_3 = 3,
    Tournament_4_4_2 = 4
}
