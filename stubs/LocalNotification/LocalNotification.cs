// Stand-in for the Android local-notification plugin (LocalNotification): nothing is shown here; scheduled
// notifications are kept until cancelled or cleared.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public sealed class Scheduled
	{
		public int Id;
		public DateTime FireTime;
		public string Title;
		public string Message;
		public string Channel;
	}

	static readonly Dictionary<int, Scheduled> scheduled = new Dictionary<int, Scheduled>();
	static int lastId;

	public static IEnumerable<Scheduled> Pending { get { return scheduled.Values; } }

	public static int SendNotification(TimeSpan delay, string title, string message, Color bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
	{
		int id = ++lastId;
		return SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
	}

	/// <summary>
	/// The colour, sound, vibration, light, icon and sound-name arguments are ignored here, whereas
	/// the plugin passes them on to the Android notification.
	/// </summary>
	public static int SendNotification(int id, TimeSpan delay, string title, string message, Color bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
	{
		scheduled[id] = new Scheduled { Id = id, FireTime = DateTime.Now + delay, Title = title, Message = message, Channel = channel };
		return id;
	}

	public static void CancelNotification(int id) { scheduled.Remove(id); }
	public static void ClearNotifications() { scheduled.Clear(); }
}
