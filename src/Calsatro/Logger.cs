namespace Calsatro.Logger
{
	/// <summary>
	/// Logger of the in-house Calsatro UI helpers; it writes through the game's Logger, so its level applies.
	/// </summary>
	public static class Logger
	{
		public static void Log(object message) { global::Logger.Log(message); }
		public static void LogWarning(object message) { global::Logger.LogWarning(message); }
		public static void LogError(object message) { global::Logger.LogError(message); }
	}
}
