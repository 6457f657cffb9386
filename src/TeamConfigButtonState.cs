/// <summary>
/// State of one formation tab button.
/// </summary>
public enum TeamConfigButtonState
{
    Active,
    Inactive,
    Disabled
}
