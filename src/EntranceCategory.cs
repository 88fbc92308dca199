/// <summary>
/// None is -1; Normal, WormHole and Bomb take 0, 1 and 2.
/// </summary>
public enum EntranceCategory
{
	None = -1,
	Normal,
	WormHole,
	Bomb
}
