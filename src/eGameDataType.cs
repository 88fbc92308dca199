/// <summary>
/// Ten value kinds numbered 0 to 9, from Int through Bool.
/// </summary>
public enum eGameDataType
{
	Int,
	Float,
	Text,
	Vector2,
	Vector3,
	UnityObject,
	Color,
	Enum,
	EnumFlag,
	Bool
}
