/// <summary>
/// eUnknown is -1; four shapes follow, numbered 0 to 3.
/// </summary>
public enum eStarShape
{
	eUnknown = -1,
	eShapeStar,
	eShapeBigCircle,
	eShapeSmallCircle,
	eShapeConnectionLine
}
