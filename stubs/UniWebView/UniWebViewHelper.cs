// Stand-in for UniWebView's helper (UniWebViewHelper); the rest of UniWebView that the game uses is in src.
public static class UniWebViewHelper
{
	public static int screenHeight { get { return UnityEngine.Screen.height; } }
}
