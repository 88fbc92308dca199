using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Helpers over the base library: emptiness and index checks, dictionary access that never throws,
/// list shuffling and popping, number text, and epoch time conversions.
/// </summary>
public static class CSharpExtension
{
	public static bool IsNullOrEmpty(this string text)
	{
		return string.IsNullOrEmpty(text);
	}

	public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
	{
		return items == null || !items.Any();
	}

	public static bool IsValidIndex<T>(this IList<T> list, int index)
	{
		return list != null && index >= 0 && index < list.Count;
	}

	/// <summary>A number with thousands separators: 1234567 gives "1,234,567".</summary>
	public static string CommaString(this int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string CommaString(this long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>The enum value named by text (case ignored), or defaultValue when it names none.</summary>
	public static T ParseEnum<T>(this string text, T defaultValue) where T : struct
	{
		T value;
		return Enum.TryParse(text, true, out value) ? value : defaultValue;
	}

	/// <summary>The localized string of a string-table key.</summary>
	public static string Get(this string key)
	{
		return Momo.Localization.Get(key);
	}

	public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
	{
		return dict.SafeGetValue(key, default(TValue));
	}

	public static TValue SafeGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
	{
		TValue value;
		return dict != null && key != null && dict.TryGetValue(key, out value) ? value : defaultValue;
	}

	/// <summary>Adds the key or overwrites its value.</summary>
	public static void Set<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
	{
		dict[key] = value;
	}

	public static TKey[] KeyArray<TKey, TValue>(this IDictionary<TKey, TValue> dict)
	{
		return dict.Keys.ToArray();
	}

	public static IEnumerable<T> WhereX<T>(this IEnumerable<T> items, Func<T, bool> predicate)
	{
		return items.Where(predicate);
	}

	/// <summary>Calls action on each item in order while it returns true; false stops the loop.</summary>
	public static void ForLoop<T>(this IEnumerable<T> items, Func<T, bool> action)
	{
		foreach (var item in items)
		{
			if (!action(item))
				break;
		}
	}

	/// <summary>Shuffles the list in place (Fisher-Yates on the engine's random) and returns it.</summary>
	public static IList<T> Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			var temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
		return list;
	}

	/// <summary>Removes the last item and returns it.</summary>
	public static T PopLast<T>(this IList<T> list)
	{
		var last = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return last;
	}

	/// <summary>Epoch milliseconds as local time.</summary>
	public static DateTime FromEpochMilliseconds(this long milliseconds)
	{
		return DateTime.UnixEpoch.AddMilliseconds(milliseconds).ToLocalTime();
	}

	/// <summary>Milliseconds since the epoch; a time of unspecified kind counts as local.</summary>
	public static long GetEpochMilliseconds(this DateTime time)
	{
		return (long)(time.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;
	}

	/// <summary>The local time that lies span after the epoch.</summary>
	public static DateTime ConvertEpochToLocalTime(TimeSpan span)
	{
		return DateTime.UnixEpoch.Add(span).ToLocalTime();
	}

	/// <summary>The time from the epoch to a local time.</summary>
	public static TimeSpan ConvertLocalToEpochTime(DateTime time)
	{
		return time.ToUniversalTime() - DateTime.UnixEpoch;
	}

	public static bool IsNearlyZero(this float value)
	{
		return Math.Abs(value) < 1e-6f;
	}
}
