/// <summary>
/// None is -1, then CupCake is 0 and WormHole is 1.
/// </summary>
public enum ExitCategory
{
	None = -1,
	CupCake,
	WormHole
}
