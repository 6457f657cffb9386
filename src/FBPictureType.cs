/// <summary>
/// The picture variants, with logo as the default value 0.
/// </summary>
public enum FBPictureType
{
    logo,
    charactersColor,
    charactersBlack,
}
