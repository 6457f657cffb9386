/// <summary>
/// Sort orders of the squad swap list; SortClick cycles through all six.
/// </summary>
public enum SquadSortType
{
    sort_by_BestForPosition,
    sort_by_HighestStars,
    sort_by_HighestLevel,
    sort_by_HighestStamina,
    sort_by_Name,
    sort_by_NewestFirst
}
