namespace DorroRa
{
	/// <summary>
	/// How an achievement's count is held against its goal.
	/// </summary>
	public enum AchievementComp
	{
		Always,
		Equals,
		GreaterOrEquals,
		Less
	}
}
