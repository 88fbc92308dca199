using System;
using System.Linq;
using UnityEngine;

/// <summary>Text formats shared by the screens: remaining times and colours as hex text.</summary>
public static class StringHelper
{
	/// <summary>A heart charge time in milliseconds as "mm:ss".</summary>
	public static string ChargeTimeStringByMinute(long milliseconds)
	{
		var time = TimeSpan.FromMilliseconds(Math.Max(0L, milliseconds));
		return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
	}

	/// <summary>A remaining time in milliseconds as "hh:mm:ss".</summary>
	public static string ChargeTimeString(long milliseconds)
	{
		var time = TimeSpan.FromMilliseconds(Math.Max(0L, milliseconds));
		return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}

	/// <summary>A countdown in milliseconds as "hh:mm:ss"; a time already past shows "00:00:00".</summary>
	public static string ChangeTimeString(long milliseconds)
	{
		return ChargeTimeString(milliseconds);
	}

	/// <summary>A remaining time in seconds as "hh:mm:ss".</summary>
	public static string GetTimeStringBySeconds(int seconds)
	{
		return ChargeTimeString(Math.Max(0, seconds) * 1000L);
	}

	/// <summary>"RRGGBB" or "RRGGBBAA" (a leading '#' allowed) as a colour; alpha defaults to 1.</summary>
	public static Color HexToColor(string hex)
	{
		hex = hex.TrimStart('#');
		byte Part(int i) => i + 2 <= hex.Length ? Convert.ToByte(hex.Substring(i, 2), 16) : (byte)255;
		return new Color(Part(0) / 255f, Part(2) / 255f, Part(4) / 255f, Part(6) / 255f);
	}

	/// <summary>A colour as "RRGGBB".</summary>
	public static string ColorToHex(Color color)
	{
		int Part(float v) => Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
		return string.Format("{0:X2}{1:X2}{2:X2}", Part(color.r), Part(color.g), Part(color.b));
	}

	/// <summary>The digits of text, in order (product id "ruby_03" gives "03").</summary>
	public static string FilterNumbers(string text)
	{
		return new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
	}
}
