namespace DorroRa
{
	/// <summary>
	/// How the last stage session stands.
	/// </summary>
	public enum StagePlayStatus
	{
		InProgress,
		Success,
		Fail,
		Quit
	}
}
