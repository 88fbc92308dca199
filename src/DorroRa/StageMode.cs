namespace DorroRa
{
	/// <summary>
	/// The kind of stage a start popup item is shown for; the numbers are GameMode's.
	/// </summary>
	public enum StageMode
	{
		None,
		Normal,
		Bonus,
		Event,
		Tutorial
	}
}
