using System;
using System.Collections.Generic;
using UnityEngine;

namespace Momo
{
	/// <summary>
	/// The player's sound effect and music mute switches, saved across runs. A linked callback gets
	/// the current state at once and again on every change, for as long as its GameObject lives.
	/// </summary>
	public static class Settings
	{
		private const string SoundMuteKey = "Momo_SoundMute";
		private const string BgmMuteKey = "Momo_BgmMute";

		private static readonly List<KeyValuePair<GameObject, Action<bool>>> sfxLinks = new List<KeyValuePair<GameObject, Action<bool>>>();
		private static readonly List<KeyValuePair<GameObject, Action<bool>>> bgmLinks = new List<KeyValuePair<GameObject, Action<bool>>>();

		public static bool SoundMute
		{
			get => MomoPrefs.GetInt(SoundMuteKey, 0) != 0;
			set
			{
				MomoPrefs.SetInt(SoundMuteKey, value ? 1 : 0);
				Notify(sfxLinks, value);
			}
		}

		public static bool BgmMute
		{
			get => MomoPrefs.GetInt(BgmMuteKey, 0) != 0;
			set
			{
				MomoPrefs.SetInt(BgmMuteKey, value ? 1 : 0);
				Notify(bgmLinks, value);
			}
		}

		public static void ToggleSoundMute() => SoundMute = !SoundMute;

		public static void ToggleBgmMute() => BgmMute = !BgmMute;

		public static void LinkSfxVolume(GameObject owner, Action<bool> onSoundMute) => Link(sfxLinks, owner, onSoundMute, SoundMute);

		public static void LinkBgmVolume(GameObject owner, Action<bool> onBgmMute) => Link(bgmLinks, owner, onBgmMute, BgmMute);

		private static void Link(List<KeyValuePair<GameObject, Action<bool>>> links, GameObject owner, Action<bool> callback, bool current)
		{
			if (callback == null)
				return;
			links.Add(new KeyValuePair<GameObject, Action<bool>>(owner, callback));
			callback(current);
		}

		private static void Notify(List<KeyValuePair<GameObject, Action<bool>>> links, bool mute)
		{
			// A destroyed owner equals null: its link ends with it.
			links.RemoveAll(link => link.Key == null);
			foreach (var link in links.ToArray())
				link.Value(mute);
		}
	}
}
