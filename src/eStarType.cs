/// <summary>
/// Unknown is zero; the smaller and larger star objects are 1 and 2.
/// </summary>
public enum eStarType
{
	eStarType_Unknown,
	eStarType_SmallerStarObject,
	eStarType_LargerStarObject
}
