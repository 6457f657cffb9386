/*
 * Maps each PowerUpType to a fixed analytics label in two spellings, spaced words from
 * GetAnalyticsName and underscore-joined words from GetAdXAnalyticsName; both return an empty
 * string for any value outside the five listed cases.
 */
using UnityEngine;
/// <summary> This class allows us to extend the PowerUpType enum with new functionalities.
/// </summary>
public static class PowerUpTypeExtension
{
    /// <summary>
    /// Spaced label used for general analytics, so RedCard, for example, reports as MINOR INJURY
    /// rather than its enum name.
    /// </summary>
    public static string GetAnalyticsName(this PowerUpType powerUpType)
    {
        switch (powerUpType)
        {
            case PowerUpType.RedCard:
                return "MINOR INJURY";

            case PowerUpType.ExtraTime:
                return "EXTRA TIME";

            case PowerUpType.Whistle:
                return "FREE KICK";

            case PowerUpType.Shuffle:
                return "RE-SHUFFLE";

            case PowerUpType.MagicSkill:
                return "MAGIC SKILL";

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same mapping in underscore form, so Whistle gives FREE_KICK; Shuffle returns the same
    /// RE-SHUFFLE text in both methods.
    /// </summary>
    public static string GetAdXAnalyticsName(this PowerUpType powerUpType)
    {
        switch (powerUpType)
        {
            case PowerUpType.RedCard:
                return "MINOR_INJURY";

            case PowerUpType.ExtraTime:
                return "EXTRA_TIME";

            case PowerUpType.Whistle:
                return "FREE_KICK";

            case PowerUpType.Shuffle:
                return "RE-SHUFFLE";

            case PowerUpType.MagicSkill:
                return "MAGIC_SKILL";

            default:
                return string.Empty;
        }
    }
}
