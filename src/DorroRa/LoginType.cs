namespace DorroRa
{
	/// <summary>
	/// The account provider a player signs in with.
	/// </summary>
	public enum LoginType
	{
		Unknown = 0,
		Guest,
		Google,
		GameCenter,
		Facebook
	}
}
