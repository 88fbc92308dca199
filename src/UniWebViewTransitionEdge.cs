/// <summary>
/// None is zero; Top, Left, Bottom and Right take 1 to 4.
/// </summary>
public enum UniWebViewTransitionEdge
{
	None,
	Top,
	Left,
	Bottom,
	Right
}
