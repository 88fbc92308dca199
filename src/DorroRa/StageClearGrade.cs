namespace DorroRa
{
	/// <summary>
	/// A stage's medal, as saved in clear_medal: 0 not cleared, then bronze, silver and gold; graded
	/// values are compared as numbers. None stands for no medal to look at.
	/// </summary>
	public enum StageClearGrade
	{
		None = -1,
		NotCleared = 0,
		Bronze = 1,
		Silver = 2,
		Gold = 3
	}
}
