// Stand-in for the Toast SDK core and Toast Logger (Toast, Toast.Internal, Toast.Logger): the SDK's user id, the
// result and message types src/Toast refers to, and the remote logger, whose calls send nothing here.
using System;
using System.Collections.Generic;

namespace Toast
{
	public static class ToastSdk
	{
		public static bool IsInitialized { get; private set; }
		public static string UserId { get; set; }
		public static void Initialize() { IsInitialized = true; }
	}

	public class ToastResult
	{
		public bool IsSuccessful { get; set; }
		public int Code { get; set; }
		public string Message { get; set; }
		public ToastResult() { }
		public ToastResult(bool isSuccessful, int code, string message) { IsSuccessful = isSuccessful; Code = code; Message = message; }
	}
}

namespace Toast.Internal
{
	public class MethodCall
	{
		public string Uri { get; set; }
		public string TransactionId { get; set; }
		public Dictionary<string, object> Payload { get; set; } = new Dictionary<string, object>();
	}
}

namespace Toast.Logger
{
	// ServiceZone is the game's Toast.Logger.ToastServiceZone, which lives in src.
	public class ToastLoggerConfiguration
	{
		public string ProjectKey { get; set; }
		public Enum ServiceZone { get; set; }
		public bool EnableCrashReporter { get; set; }
		public bool EnableCrashErrorLog { get; set; }
	}

	// Collects nothing: log and crash reports would go to the Toast server.
	public static class ToastLogger
	{
		public static bool IsInitialized { get; private set; }
		public static ToastLoggerConfiguration Configuration { get; private set; }

		public static void Initialize(ToastLoggerConfiguration configuration) { Configuration = configuration; IsInitialized = configuration != null; }
		public static void Log(Enum level, string message, Dictionary<string, string> userFields = null) { }
		public static void Warn(string message, Dictionary<string, string> userFields = null) { }
		public static void Error(string message, Dictionary<string, string> userFields = null) { }
	}
}

namespace Toast.Logger.Scripts
{
	public class LogEntry
	{
		public string LogType { get; set; }
		public string LogLevel { get; set; }
		public string Message { get; set; }
		public DateTime CreateTime { get; set; }
		public Dictionary<string, string> UserFields { get; set; } = new Dictionary<string, string>();
	}

	public class LogFilter
	{
		public string Name { get; set; }
	}
}
