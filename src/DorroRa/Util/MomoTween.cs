using System;
using UnityEngine;

namespace DorroRa.Util
{
	/// <summary>
	/// A Vector3 tween driven by the component's own Update: after the delay the play-start callback
	/// runs, the value goes from "from" to "to" over the time given, then the completion runs.
	/// Subclasses say what the value moves.
	/// </summary>
	public abstract class MomoTween : MonoBehaviour
	{
		public enum Mode
		{
			Linear,
			EaseInOut,
		}

		protected Vector3 _from;
		protected Vector3 _to;
		float _time;
		float _delay;
		float _elapsed;
		Mode _mode;
		bool _playing;
		bool _started;

		Action _onPlayStart;
		Action _onComplete;
		bool _keepOnComplete;

		public bool IsPlaying { get { return _playing; } }

		public void SetOnPlayStart(Action onPlayStart)
		{
			_onPlayStart = onPlayStart;
		}

		/// <summary>
		/// keep false: the callback runs for the next completion only, then is dropped.
		/// </summary>
		public void SetOnComplete(Action onComplete, bool keep)
		{
			_onComplete = onComplete;
			_keepOnComplete = keep;
		}

		public void Play(Vector3 from, Vector3 to, float time, float delay, Mode mode)
		{
			_from = from;
			_to = to;
			_time = time;
			_delay = delay;
			_elapsed = 0f;
			_mode = mode;
			_playing = true;
			_started = false;
			if (_delay <= 0f)
				Begin();
		}

		/// <summary>
		/// Stops where it is, without the completion.
		/// </summary>
		public virtual void Stop()
		{
			_playing = false;
		}

		/// <summary>
		/// t is the eased progress, 0 to 1.
		/// </summary>
		protected abstract void Apply(float t);

		protected virtual void OnBegin() { }

		protected virtual void OnFinish() { }

		void Begin()
		{
			_started = true;
			_onPlayStart?.Invoke();
			OnBegin();
			Apply(0f);
		}

		protected virtual void Update()
		{
			if (!_playing)
				return;

			float dt = Time.deltaTime;
			if (!_started)
			{
				_delay -= dt;
				if (_delay > 0f)
					return;
				dt = -_delay;
				Begin();
			}

			_elapsed += dt;
			float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
			Apply(_mode == Mode.EaseInOut ? t * t * (3f - 2f * t) : t);
			if (t >= 1f)
				Complete();
		}

		void Complete()
		{
			_playing = false;
			OnFinish();
			var onComplete = _onComplete;
			if (!_keepOnComplete)
				_onComplete = null;
			onComplete?.Invoke();
		}
	}
}
