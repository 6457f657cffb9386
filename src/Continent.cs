/// <summary>
/// The five continents, numbered 0 to 4 in declaration order.
/// </summary>
public enum Continent
{
    Europe,
    NorthAmerica,
    SouthAmerica,
    Asia,
    Africa
}
