/// <summary>
/// Providers numbered 0 to 3 from IDP_UNKNOWN, with OS_ALL set to 255.
/// </summary>
public enum STAR_IDPType
{
	IDP_UNKNOWN,
	IDP_APPLE_GAME_CENTER,
	IDP_GOOGLE,
	IDP_FACEBOOK,
	OS_ALL = 255
}
