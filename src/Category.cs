/// <summary>
/// Seven colors numbered 0 to 6, then MAX as 7 and Random as 8.
/// </summary>
public enum Category
{
	None = -1,
	Yellow,
	Brown,
	Green,
	Blue,
	White,
	Pink,
	Red,
	MAX,
	Random
}
