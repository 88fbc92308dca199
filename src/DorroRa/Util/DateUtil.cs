using System;
using System.Linq;

namespace DorroRa.Util
{
	/// <summary>
	/// Epoch-millisecond conversions used by the server data and the logs, and a few fixed numbers of
	/// the lobby map.
	/// </summary>
	public static class DateUtil
	{
		/// <summary>Map nodes of a chapter; the lobby map tool accepts a stage position from 0 up to this.</summary>
		public const int CHAPTER_STAGE_COUNT = 15;

		/// <summary>The lobby camera's size, as OrientationController keeps it in portrait.</summary>
		public const float CameraOrthographicSize = 1f;

		/// <summary>Epoch milliseconds as a UTC time.</summary>
		public static DateTime FromUnixEpochTime(long milliseconds)
		{
			return DateTime.UnixEpoch.AddMilliseconds(milliseconds);
		}

		/// <summary>Milliseconds since the epoch; a time of unspecified kind counts as local.</summary>
		public static long FromUnixEpochTime(DateTime time)
		{
			return (long)(time.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;
		}

		/// <summary>
		/// The 0-based place of a vehicle in the garage list, which shows the vehicles ordered by id;
		/// -1 when no vehicle has that id.
		/// </summary>
		public static int GetTransportIndexByID(int id)
		{
			return Config.Game.CarTable.list.OrderBy(c => c.id).ToList().FindIndex(c => c.id == id);
		}
	}
}
