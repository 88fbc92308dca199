// Stand-in for ClockStone's Audio Toolkit (AudioController, global namespace). No sound is played:
// the controller is a singleton component that keeps what is playing as state, so code that reads it
// back sees what was set. A sound effect counts as playing for one second (its clip is a placeholder),
// music until it is stopped or replaced; a fade-out keeps a sound playing until the fade ends.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioObject
{
	internal float startTime, endTime = float.MaxValue;
	internal bool paused;

	internal AudioObject(string audioID, float volume, float startTime, float length)
	{
		this.audioID = audioID;
		this.volume = volume;
		this.startTime = startTime;
		endTime = startTime + length;
	}

	public string audioID { get; }
	public float volume { get; set; }

	public bool IsPlaying()
	{
		float now = AudioController.Now;
		return !paused && now >= startTime && now < endTime;
	}

	public void Stop() { Stop(0f); }
	public void Stop(float fadeOutLength) { endTime = Math.Min(endTime, AudioController.Now + fadeOutLength); }
}

public class AudioController : MonoBehaviour
{
	const float EffectLength = 1f;

	static AudioController instance;
	readonly List<AudioObject> sounds = new List<AudioObject>();
	readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	AudioObject music;

	internal static float Now => Time.unscaledTime;

	// The live controller (one the scene holds, or else a new one).
	public static AudioController Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<AudioController>();
			if (instance == null)
				instance = new GameObject("AudioController").AddComponent<AudioController>();
			return instance;
		}
	}

	public static bool DoesInstanceExist() => instance != null || FindObjectOfType<AudioController>() != null;

	AudioObject Begin(string audioID, float volume, float delay, float length)
	{
		sounds.RemoveAll(s => s.endTime <= Now);
		var sound = new AudioObject(audioID, volume, Now + delay, length);
		sounds.Add(sound);
		return sound;
	}

	public static AudioObject Play(string audioID) => Play(audioID, 1f, 0f, 0f);
	public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f) => Instance.Begin(audioID, volume, delay, EffectLength);

	public static AudioObject PlayMusic(string audioID) => PlayMusic(audioID, 1f, 0f, 0f);

	public static AudioObject PlayMusic(string audioID, float volume, float delay = 0f, float startTime = 0f)
	{
		var self = Instance;
		self.music?.Stop();
		self.music = self.Begin(audioID, volume, delay, float.MaxValue);
		return self.music;
	}

	public static bool StopMusic() => StopMusic(0f);

	public static bool StopMusic(float fadeOut)
	{
		var music = Instance.music;
		if (music == null || !music.IsPlaying())
			return false;
		music.Stop(fadeOut);
		return true;
	}

	public static bool PauseMusic(float fadeOut = 0f)
	{
		var music = Instance.music;
		if (music == null || !music.IsPlaying())
			return false;
		music.paused = true;
		return true;
	}

	public static bool UnpauseMusic(float fadeIn = 0f)
	{
		var music = Instance.music;
		if (music == null || !music.paused)
			return false;
		music.paused = false;
		return true;
	}

	public static bool Stop(string audioID) => Stop(audioID, 0f);

	public static bool Stop(string audioID, float fadeOut)
	{
		bool any = false;
		foreach (var s in Instance.sounds)
			if (s.audioID == audioID && s.endTime > Now)
			{
				s.Stop(fadeOut);
				any = true;
			}
		return any;
	}

	public static void StopAll() { StopAll(0f); }

	public static void StopAll(float fadeOut)
	{
		foreach (var s in Instance.sounds)
			s.Stop(fadeOut);
	}

	public static bool IsPlaying(string audioID) => Instance.sounds.Exists(s => s.audioID == audioID && s.IsPlaying());

	public static void SetCategoryVolume(string name, float volume) { Instance.categoryVolumes[name] = volume; }

	public static float GetCategoryVolume(string name) => Instance.categoryVolumes.TryGetValue(name, out float v) ? v : 1f;
}
