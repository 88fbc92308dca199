/// <summary>
/// OS_UNKNOWN is zero; four platforms take 1 to 4, OS_ALL is 255.
/// </summary>
public enum STAR_OSType
{
	OS_UNKNOWN,
	OS_IOS,
	OS_ANDROID,
	OS_WINDOWS,
	OS_FACEBOOK,
	OS_ALL = 255
}
