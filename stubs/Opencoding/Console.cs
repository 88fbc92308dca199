// Stand-in for the Opencoding TouchConsole Pro console (Opencoding.Console): the console's visibility flag and the
// logger the game's files alias, writing through UnityEngine.Debug.
namespace Opencoding.Console
{
	public static class DebugConsole
	{
		public static bool IsVisible { get; set; }
	}

	public static class Logger
	{
		public static void Log(string message) { UnityEngine.Debug.Log(message); }
		public static void LogWarning(string message) { UnityEngine.Debug.LogWarning(message); }
		public static void LogError(string message) { UnityEngine.Debug.LogError(message); }
	}
}
