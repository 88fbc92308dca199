// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource and AudioListener. No
// sound is made; a source keeps its state, and a clip it plays reports playing for the clip's
// length (in real time, times pitch) and then stops, unless it loops. AudioListener.pause holds
// every source. A blank clip made by Resources.Load is 1 second long.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only timing and play state are modelled; sample data, volume and spatial settings have no
	/// effect on any result.
	/// </summary>
	public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

	public class AudioClip : Object
	{
		public AudioClip() { }

		public int samples { get; private set; } = 44100;
		public int frequency { get; private set; } = 44100;
		public int channels { get; private set; } = 1;
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public AudioClipLoadType loadType { get; private set; }
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
		public bool preloadAudioData => true;
		public bool loadInBackground => false;
		public bool ambisonic => false;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = Math.Max(0, lengthSamples), channels = Math.Max(1, channels), frequency = Math.Max(1, frequency) };

		public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
		public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
		/// <summary>
		/// GetData fills the buffer with zeros and SetData stores nothing, where Unity reads and
		/// writes the clip's samples.
		/// </summary>
		public bool GetData(float[] data, int offsetSamples) { if (data != null) Array.Clear(data, 0, data.Length); return true; }
		public bool SetData(float[] data, int offsetSamples) => data != null;
	}

	public class AudioBehaviour : Behaviour { }

	public class AudioListener : AudioBehaviour
	{
		public AudioListener() { }
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
	}

	public class AudioSource : AudioBehaviour
	{
		AudioClip _clip;
		bool _playing, _paused;
		float _time, _delay;
		float[] _oneShots = new float[0];
		int _lastUpdateFrame = -10;

		public AudioSource() { }

		public AudioClip clip { get => _clip; set { if (_clip != value) { _clip = value; _time = 0f; } } }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public float reverbZoneMix { get; set; } = 1f;
		public float dopplerLevel { get; set; } = 1f;
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isVirtual => false;

		public bool isPlaying => (_playing && !_paused) || _oneShots.Length > 0;
		public float time
		{
			get => _time;
			set => _time = Math.Max(0f, _clip != null ? Math.Min(value, _clip.length) : value);
		}
		public int timeSamples
		{
			get => _clip != null ? (int)(_time * _clip.frequency) : 0;
			set => time = _clip != null ? (float)value / _clip.frequency : 0f;
		}

		public void Play() => PlayDelayed(0f);
		public void Play(ulong delay) => PlayDelayed(delay / 44100f);

		public void PlayDelayed(float delay)
		{
			_lastUpdateFrame = Time.frameCount;
			if (_clip == null) return;
			if (!_paused) _time = 0f;
			_delay = Math.Max(0f, delay);
			_playing = true;
			_paused = false;
		}

		/// <summary>
		/// The scheduled DSP time is ignored and play starts at once, unlike Unity, which waits for
		/// that time.
		/// </summary>
		public void PlayScheduled(double time) => PlayDelayed(0f);

		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			var a = new float[_oneShots.Length + 1];
			_oneShots.CopyTo(a, 0);
			a[a.Length - 1] = clip.length;
			_oneShots = a;
		}

		public void Stop() { _playing = false; _paused = false; _time = 0f; _oneShots = new float[0]; _lastUpdateFrame = Time.frameCount; }
		public void Pause() { if (_playing) _paused = true; }
		public void UnPause() => _paused = false;

		/// <summary>
		/// Does nothing in this stub; Unity makes a temporary object with a source that plays the
		/// clip at that point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }

		internal override void EngineUpdate()
		{
			base.EngineUpdate();
			if (_lastUpdateFrame < Time.frameCount - 1 && playOnAwake && !_playing && _clip != null) PlayDelayed(0f);
			_lastUpdateFrame = Time.frameCount;
			if (AudioListener.pause && !ignoreListenerPause) return;
			float dt = Time.unscaledDeltaTime * Math.Abs(pitch);
			if (_oneShots.Length > 0)
			{
				var left = new List<float>();
				foreach (var r in _oneShots) if (r - dt > 0f) left.Add(r - dt);
				_oneShots = left.ToArray();
			}
			if (!_playing || _paused || _clip == null) return;
			if (_delay > 0f) { _delay -= dt; return; }
			_time += dt;
			float len = _clip.length;
			if (_time >= len)
			{
				if (loop && len > 0f) _time %= len;
				else { _playing = false; _time = 0f; }
			}
		}
	}
}
