/// <summary>
/// None is -1; Land, Fall, Slide and Bounce take 0 to 3.
/// </summary>
public enum JewelState
{
	None = -1,
	Land,
	Fall,
	Slide,
	Bounce
}
