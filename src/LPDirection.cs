/// <summary>
/// None is -1; six directions take 0 to 5, North first, South last.
/// </summary>
public enum LPDirection
{
	None = -1,
	North,
	NorthWest,
	NorthEast,
	SouthWest,
	SouthEast,
	South
}
