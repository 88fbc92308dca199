/// <summary>
/// Five statuses numbered 0 to 4, Locked being the zero default.
/// </summary>
public enum ZoneStatus
{
	Locked,
	InProgress,
	Completed,
	Cleared,
	Opened
}
