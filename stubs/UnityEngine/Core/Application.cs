// Stand-in for the Unity engine (UnityEngine): Application (the players' Android phone; GAME_OFFLINE=1 takes its
// network away), PlayerPrefs (kept in a JSON file in the data folder, written on Save and on quit) and Debug (writes
// to standard output).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath => EngineHost.DataPath;
		public static string dataPath => Resources.AssetFolder;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => !EngineHost.HasQuit;
		public static string version => Environment.GetEnvironmentVariable("GAME_APP_VERSION") ?? "1.0.0";
		/// <summary>
		/// A fixed name in this stub; Unity returns the product name set in the player settings.
		/// </summary>
		public static string productName => "Game";
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get; set; } = Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1"
			? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Fixed to English in this stub; Unity reports the device's own language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		/// <summary>
		/// Only logs the address in this stub; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("[Application.OpenURL] " + url);
		public static void Quit() => EngineHost.Quit();
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(EngineHost.DataPath, "playerprefs.json");

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				try
				{
					if (File.Exists(FilePath))
						foreach (var kv in JObject.Parse(File.ReadAllText(FilePath)))
							prefs[kv.Key] = kv.Value.Type == JTokenType.Integer ? (object)kv.Value.Value<int>()
								: kv.Value.Type == JTokenType.Float ? kv.Value.Value<float>() : (object)kv.Value.ToString();
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
				return prefs;
			}
		}
		internal static void Drop() => prefs = null;

		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void SetFloat(string key, float value) => Prefs[key] = value;
		public static void SetString(string key, string value) => Prefs[key] = value ?? "";
		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) => Prefs.Remove(key);
		public static void DeleteAll() => Prefs.Clear();
		public static void Save()
		{
			if (prefs == null) return;
			var o = new JObject();
			foreach (var kv in prefs)
				o[kv.Key] = kv.Value is int i ? new JValue(i) : kv.Value is float f ? new JValue(f) : new JValue((string)kv.Value);
			File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static readonly object gate = new object();
		/// <summary>
		/// Always true in this stub; in Unity it is true only in development builds and in the
		/// Editor.
		/// </summary>
		public static bool isDebugBuild => true;

		static void Write(LogType type, object message)
		{
			string text = message is string s ? s : message?.ToString() ?? "Null";
			if (message is Exception)
				text = string.Join("\n", text.Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")));
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
			lock (gate) Console.Out.WriteLine(prefix + text);
		}

		public static void Log(object message) => Write(LogType.Log, message);
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
	}
}
