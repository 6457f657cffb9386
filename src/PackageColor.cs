/// <summary>
/// Package colours numbered 1 to 7. The default value 0 matches no named colour.
/// </summary>
public enum PackageColor
{
	PackageColorGreen = 1,
	PackageColorYellow = 2,
	PackageColorOrange = 3,
	PackageColorPink = 4,
	PackageColorPurple = 5,
	PackageColorBlue = 6,
	PackageColorMarineBlue  = 7
}
