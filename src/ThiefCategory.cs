/// <summary>
/// None is -1; ThiefA through ThiefF take 0 to 5.
/// </summary>
public enum ThiefCategory
{
	None = -1,
	ThiefA,
	ThiefB,
	ThiefC,
	ThiefD,
	ThiefE,
	ThiefF
}
