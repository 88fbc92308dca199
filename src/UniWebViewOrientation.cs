/// <summary>
/// Portrait is the zero default, and LandScape is 1.
/// </summary>
public enum UniWebViewOrientation
{
	Portrait,
	LandScape
}
