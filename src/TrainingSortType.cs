/// <summary>
/// Sort orders of the training-ground player list. SortClick cycles through the first four only;
/// sort_by_LowestRequiredXP is set by the tutorial.
/// </summary>
public enum TrainingSortType
{
    sort_by_NewestFirst,
    sort_by_HighestStars,
    sort_by_HighestLevel,
    sort_by_Position,
    sort_by_LowestRequiredXP,

    /// <summary>
    /// Not a sort: stands for "no forced sort"; keep it last.
    /// </summary>
    Count
}
