/// <summary>
/// Three values: None is -1, then Ratio is 0 and Turn is 1.
/// </summary>
public enum CupCakeCategory
{
	None = -1,
	Ratio,
	Turn
}
