/// <summary>
/// None is -1; three collect kinds take 0 to 2, and MAX equals 3.
/// </summary>
public enum CollectCategory
{
	None = -1,
	JCollect01,
	JCollect02,
	JCollect03,
	MAX
}
