/// <summary>
/// Two stage kinds: Turn is the zero default, and Time is 1.
/// </summary>
public enum StageType
{
	Turn,
	Time
}
