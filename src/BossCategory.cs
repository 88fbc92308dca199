/// <summary>
/// None is -1; letters A through G take 0 to 6, and Star is 7.
/// </summary>
public enum BossCategory
{
	None = -1,
	A,
	B,
	C,
	D,
	E,
	F,
	G,
	Star
}
