using UnityEngine;

namespace Momo
{
	/// <summary>
	/// The game's saved marks (new transports, sound tracks, review state, event once-keys), stored
	/// through PlayerPrefs.
	/// </summary>
	public static class MomoPrefs
	{
		public static bool HasKey(string key) => PlayerPrefs.HasKey(key);

		public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);

		public static string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
			PlayerPrefs.Save();
		}
	}
}
