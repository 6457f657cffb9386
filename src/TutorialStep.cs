/// <summary>
/// Tutorial step indices (positions in tutorial_data) that other code tests against.
/// </summary>
public enum TutorialStep
{
    BuyFirstCoinBooster = 30
}
