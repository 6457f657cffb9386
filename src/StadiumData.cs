/// <summary>
/// Stadium sizes as stored in the int Stadium_Type of the level data.
/// </summary>
public static class StadiumData
{
    public const int Small_Stadium = 0;
    public const int Medium_Stadium = 1;
    public const int Large_Stadium = 2;
}
