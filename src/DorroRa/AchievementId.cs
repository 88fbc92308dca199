namespace DorroRa
{
	/// <summary>
	/// An achievement's id as the achievement table keys it (a number the code casts in).
	/// </summary>
	public enum AchievementId
	{
	}

	public static class AchievementIdExtensions
	{
		public static int id(this AchievementId achievementId)
		{
			return (int)achievementId;
		}
	}
}
