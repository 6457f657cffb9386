/// <summary>
/// Builds the SaveLoadManager keys for an achievement's progress, reward-claimed and completed
/// state by appending the enum value's name to a per-field prefix from Constants.
/// </summary>
public static class AchievementTypeExtension
{
	public static string GetSaveNameProgress(this AchievementType at)
	{
		return Constants.AchievementsPrefixProgress + at;
	}

	public static string GetSaveNameRewardClaimed(this AchievementType at)
	{
		return Constants.AchievementsPrefixRewardClaimed + at;
	}

	public static string GetSaveNameCompleted(this AchievementType at)
	{
		return Constants.AchievementsPrefixCompleted + at;
	}
}
