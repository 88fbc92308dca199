using UnityEngine;

namespace DorroRa
{
	/// <summary>
	/// Settings kept on this device only (login type, database folder, notification ids, one-time
	/// event marks), stored through PlayerPrefs.
	/// </summary>
	public class LocalPrefs
	{
		private static LocalPrefs _instance;
		public static LocalPrefs Instance => _instance ?? (_instance = new LocalPrefs());

		public bool HasKey(string key) => PlayerPrefs.HasKey(key);

		public void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}

		public bool GetBool(string key, bool defaultValue) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;

		public int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);

		public string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);

		public void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}

		public void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
			PlayerPrefs.Save();
		}
	}
}
