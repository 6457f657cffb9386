/// <summary>
/// Coin-toss side: Home lands at 0 degrees, Away at 180.
/// </summary>
public enum TossResult
{
    Home,
    Away
}
