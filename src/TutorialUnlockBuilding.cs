/// <summary>
/// The building a tutorial step unlocks; the names are sent as analytics event names. The
/// numbers are those of "BuildingToUnlock" in tutorial_data.
/// </summary>
public enum TutorialUnlockBuilding
{
    Unlock_NewPlayersBuilding = 0,
    Unlock_SquadBuilding = 1,
    Unlock_ShopBuilding = 2,
    Unlock_AchievementsBuilding = 3,
    Unlock_TrainingBuilding = 4,
    Unlock_PvpBuilding = 5,

    /// <summary>
    /// Unlocks nothing; keep it last.
    /// </summary>
    Count = 6
}
