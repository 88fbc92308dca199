using UnityEngine;

/// <summary>
/// Opens the game's community pages from the settings popup in the system browser.
/// </summary>
public static class SnsUrlOpener
{
	// Placeholder addresses, like the game's other external links.
	public const string FacebookPageUrl = "https://facebook.example/community";
	public const string InstagramPageUrl = "https://instagram.example/community";

	public static void OpenFacebookPage()
	{
		Application.OpenURL(FacebookPageUrl);
	}

	public static void OpenInstagramPage()
	{
		Application.OpenURL(InstagramPageUrl);
	}
}
