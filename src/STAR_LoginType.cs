/// <summary>
/// Four login kinds numbered 0 to 3, GUEST being the zero default.
/// </summary>
public enum STAR_LoginType
{
	GUEST,
	GAME_CENTER,
	GOOGLE_PLAY,
	FACEBOOK
}
