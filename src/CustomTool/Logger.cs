namespace CustomTool
{
	/// <summary>
	/// Logger of the in-house CustomTool helpers; it writes through the game's Logger, so its level applies.
	/// </summary>
	public static class Logger
	{
		public static void Log(string message) { global::Logger.Log(message); }
		public static void LogWarning(string message) { global::Logger.LogWarning(message); }
		public static void LogError(string message) { global::Logger.LogError(message); }
	}
}
