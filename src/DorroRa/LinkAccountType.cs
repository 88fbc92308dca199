namespace DorroRa
{
	/// <summary>
	/// Identity providers the game server links to an account; the value travels as an sbyte key.
	/// </summary>
	public enum LinkAccountType
	{
		FACEBOOK = 1
	}
}
