// Stand-in for the Unity engine (UnityEngine): Screen (a 720x1280 portrait screen unless
// SetResolution or the host changes it), Resolution, SystemInfo (this machine; the device id is
// stable for a data folder, or set by GAME_DEVICE_ID) and AndroidJavaClass (no Java here: calls
// do nothing and return defaults).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate);
	}

	public sealed class Screen
	{
		static int w = 720, h = 1280;
		static ScreenOrientation forced = ScreenOrientation.AutoRotation;

		public static int width => w;
		public static int height => h;
		public static float dpi => 320f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution => new Resolution { width = w, height = h, refreshRate = 60 };

		// Setting a fixed orientation turns the screen to it (width and height swap as needed);
		// AutoRotation reports the orientation that the screen's shape gives.
		public static ScreenOrientation orientation
		{
			get => forced != ScreenOrientation.AutoRotation ? forced : w > h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
			set
			{
				forced = value;
				bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if ((landscape && w < h) || (portrait && w > h)) { int t = w; w = h; h = t; }
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width <= 0 || height <= 0) return;
			w = width; h = height; fullScreen = fullscreen;
		}
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);

		internal static void Reset() { w = 720; h = 1280; forced = ScreenOrientation.AutoRotation; sleepTimeout = SleepTimeout.SystemSetting; fullScreen = true; }
	}


	public sealed class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";
		static string deviceId;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (deviceId != null) return deviceId;
				string env = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
				if (!string.IsNullOrEmpty(env)) return deviceId = env;
				string seed = Environment.MachineName + "|" + Path.GetFullPath(EngineHost.DataPath);
				using (var md5 = MD5.Create())
				{
					var sb = new StringBuilder();
					foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(seed))) sb.Append(b.ToString("x2"));
					return deviceId = sb.ToString();
				}
			}
		}
		public static string deviceName => Environment.MachineName;
		public static string deviceModel => "PC";
		public static string operatingSystem => RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

		internal static void Reset() => deviceId = null;
	}


	public class AndroidJavaClass : IDisposable
	{
		public AndroidJavaClass(string className) { this.className = className; }
		readonly string className;
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default(ReturnType);
		public void Dispose() { }
		public override string ToString() => className;
	}
}
