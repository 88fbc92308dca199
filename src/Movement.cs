/// <summary>
/// Each movement is its own bit, 1 to 0x10, so several combine with OR.
/// </summary>
public enum Movement
{
	None = 0,
	Falling = 1,
	Sliding = 2,
	Swapping = 4,
	HoleIn = 8,
	HoleOut = 0x10
}
