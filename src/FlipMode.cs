/// <summary>
/// Two directions: RightToLeft is the zero default, and LeftToRight is 1.
/// </summary>
public enum FlipMode
{
	RightToLeft,
	LeftToRight
}
