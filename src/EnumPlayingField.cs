/// <summary>
/// Playing surface types, with grass as the default value 0.
/// </summary>
public enum EnumPlayingField
{
    Grass,
    Snow,
    Sand,
}
