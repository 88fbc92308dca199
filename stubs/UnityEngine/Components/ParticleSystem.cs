// Stand-in for the Unity engine (UnityEngine): ParticleSystem with its MainModule and
// EmissionModule, MinMaxCurve/MinMaxGradient, and ParticleSystemRenderer. No particle is
// simulated: a played system's time advances by Time.deltaTime times simulationSpeed; it reports
// playing for its duration and then stops unless it loops; what it emitted stays alive for the
// start lifetime. Module values live on the system itself, as in Unity where the modules are
// views onto it. Defaults are Unity's (duration 5, loop and playOnAwake on).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Modules hold only a reference back to the system, so reads and writes reach its fields
	/// directly; Play, Stop, Pause, Clear and Simulate act on the system and, when asked, on its
	/// children, while EngineUpdate advances time once per frame and starts playOnAwake systems.
	/// </summary>
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
	public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
	public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
	public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode { get; set; }
			public float constant { get => constantMax; set { constantMax = value; constantMin = value; } }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float curveMultiplier { get; set; }
			public AnimationCurve curve { get; set; }
			public AnimationCurve curveMin { get; set; }
			public AnimationCurve curveMax { get; set; }
			public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; this.constant = constant; curveMultiplier = 1f; }
			public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
			public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
			public float Evaluate(float time) => Evaluate(time, 1f);
			public float Evaluate(float time, float lerpFactor)
			{
				switch (mode)
				{
					case ParticleSystemCurveMode.TwoConstants: return constantMin + (constantMax - constantMin) * lerpFactor;
					case ParticleSystemCurveMode.Curve: return curve != null ? curve.Evaluate(time) * curveMultiplier : curveMultiplier;
					case ParticleSystemCurveMode.TwoCurves:
						float a = curveMin != null ? curveMin.Evaluate(time) : 0f, b = curveMax != null ? curveMax.Evaluate(time) : 0f;
						return (a + (b - a) * lerpFactor) * curveMultiplier;
					default: return constantMax;
				}
			}
			internal float Max => mode == ParticleSystemCurveMode.Curve || mode == ParticleSystemCurveMode.TwoCurves ? curveMultiplier : Math.Max(constantMin, constantMax);
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode { get; set; }
			public Color color { get => colorMax; set { colorMax = value; colorMin = value; } }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }
			public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; this.color = color; }
			public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
			/// <summary>
			/// Time is ignored and colorMax always comes back, whereas Unity evaluates the gradient
			/// in the gradient modes; this struct keeps no gradient at all.
			/// </summary>
			public Color Evaluate(float time) => colorMax;
			public Color Evaluate(float time, float lerpFactor) => mode == ParticleSystemGradientMode.TwoColors
				? new Color(colorMin.r + (colorMax.r - colorMin.r) * lerpFactor, colorMin.g + (colorMax.g - colorMin.g) * lerpFactor,
					colorMin.b + (colorMax.b - colorMin.b) * lerpFactor, colorMin.a + (colorMax.a - colorMin.a) * lerpFactor)
				: colorMax;
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public float duration { get => ps._duration; set { if (!ps.isPlaying) ps._duration = Math.Max(0.05f, value); } }
			public bool loop { get => ps._loop; set => ps._loop = value; }
			public bool prewarm { get => ps._prewarm; set => ps._prewarm = value; }
			public bool playOnAwake { get => ps._playOnAwake; set => ps._playOnAwake = value; }
			public MinMaxGradient startColor { get => ps._startColor; set => ps._startColor = value; }
			public MinMaxCurve startLifetime { get => ps._startLifetime; set => ps._startLifetime = value; }
			/// <summary>
			/// Setting any of these multipliers replaces the whole curve with a constant of that
			/// value, so a curve mode is lost; Unity keeps the mode and changes only the
			/// multiplier.
			/// </summary>
			public float startLifetimeMultiplier { get => ps._startLifetime.Max; set => ps._startLifetime = value; }
			public MinMaxCurve startSpeed { get => ps._startSpeed; set => ps._startSpeed = value; }
			public float startSpeedMultiplier { get => ps._startSpeed.Max; set => ps._startSpeed = value; }
			public MinMaxCurve startSize { get => ps._startSize; set => ps._startSize = value; }
			public float startSizeMultiplier { get => ps._startSize.Max; set => ps._startSize = value; }
			public MinMaxCurve startDelay { get => ps._startDelay; set => ps._startDelay = value; }
			public float startDelayMultiplier { get => ps._startDelay.Max; set => ps._startDelay = value; }
			public MinMaxCurve startRotation { get => ps._startRotation; set => ps._startRotation = value; }
			public MinMaxCurve gravityModifier { get => ps._gravity; set => ps._gravity = value; }
			public float simulationSpeed { get => ps._simulationSpeed; set => ps._simulationSpeed = value; }
			public bool useUnscaledTime { get => ps._unscaled; set => ps._unscaled = value; }
			public int maxParticles { get => ps._maxParticles; set => ps._maxParticles = Math.Max(0, value); }
			public ParticleSystemSimulationSpace simulationSpace { get => ps._space; set => ps._space = value; }
			public ParticleSystemScalingMode scalingMode { get => ps._scaling; set => ps._scaling = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps._emissionEnabled; set => ps._emissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => ps._rateOverTime; set => ps._rateOverTime = value; }
			public float rateOverTimeMultiplier { get => ps._rateOverTime.Max; set => ps._rateOverTime = value; }
			public MinMaxCurve rateOverDistance { get => ps._rateOverDistance; set => ps._rateOverDistance = value; }
			public int burstCount => 0;
		}

		internal float _duration = 5f;
		internal bool _loop = true, _prewarm, _playOnAwake = true, _unscaled;
		internal MinMaxGradient _startColor = new MinMaxGradient(Color.white);
		internal MinMaxCurve _startLifetime = 5f, _startSpeed = 5f, _startSize = 1f, _startDelay = 0f, _startRotation = 0f, _gravity = 0f;
		internal float _simulationSpeed = 1f;
		internal int _maxParticles = 1000;
		internal ParticleSystemSimulationSpace _space;
		internal ParticleSystemScalingMode _scaling = ParticleSystemScalingMode.Local;
		internal bool _emissionEnabled = true;
		internal MinMaxCurve _rateOverTime = 10f, _rateOverDistance = 0f;

		bool _playing, _paused, _emitting, _everPlayed;
		float _time, _sinceEmitted = float.PositiveInfinity, _totalTime;
		int _lastUpdateFrame = -10;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public bool isPlaying => _playing && !_paused;
		public bool isPaused => _paused;
		public bool isStopped => !_playing && !_paused && !HasParticles;
		public bool isEmitting => _emitting && !_paused;
		public float time { get => _time; set => _time = Math.Max(0f, value); }
		public float totalTime => _totalTime;
		/// <summary>
		/// This is an estimate of rate times lifetime, at least 1 while anything is alive, rather
		/// than Unity's count of live particles; for example, rate 10 and lifetime 5 give 50,
		/// capped by maxParticles.
		/// </summary>
		public int particleCount => HasParticles ? Math.Min(_maxParticles, Math.Max(1, (int)(_rateOverTime.Max * _startLifetime.Max))) : 0;
		public bool useAutoRandomSeed { get; set; } = true;
		public uint randomSeed { get; set; }

		bool HasParticles => _everPlayed && _emissionEnabled && (_emitting || _sinceEmitted < _startLifetime.Max);

		List<ParticleSystem> Systems(bool withChildren)
		{
			var l = new List<ParticleSystem>();
			if (withChildren)
			{
				foreach (var p in GetComponentsInChildren<ParticleSystem>(true))
					if (!l.Contains(p)) l.Add(p);
			}
			if (!l.Contains(this)) l.Insert(0, this);
			return l;
		}

		public void Play() => Play(true);
		public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.PlaySelf(); }

		void PlaySelf()
		{
			if (_paused) { _paused = false; return; }
			if (_playing) return;
			_playing = true;
			_emitting = true;
			_everPlayed = true;
			_time = 0f;
			_sinceEmitted = float.PositiveInfinity;
			_lastUpdateFrame = Time.frameCount;
		}

		public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
		public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (var p in Systems(withChildren))
			{
				if (p._emitting) p._sinceEmitted = 0f;
				p._playing = false;
				p._paused = false;
				p._emitting = false;
				p._time = 0f;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p._sinceEmitted = float.PositiveInfinity;
				// A system stopped before its first update no longer plays on awake.
				if (p._lastUpdateFrame < Time.frameCount) p._lastUpdateFrame = Time.frameCount;
			}
		}

		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) if (p._playing) p._paused = true; }
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) { foreach (var p in Systems(withChildren)) p._sinceEmitted = float.PositiveInfinity; }
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) { foreach (var p in Systems(withChildren)) if (p._playing || p.HasParticles) return true; return false; }
		/// <summary>
		/// The count is ignored, where Unity adds that many particles: Emit only keeps the system
		/// alive for one start lifetime, and particleCount still reports the rate-based estimate.
		/// </summary>
		public void Emit(int count) { _everPlayed = true; if (!_emitting) _sinceEmitted = 0f; }

		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
		{
			foreach (var p in Systems(withChildren))
			{
				if (restart) { p._playing = false; p._emitting = false; p._time = 0f; p._sinceEmitted = float.PositiveInfinity; }
				p._everPlayed = true;
				p._emitting = true;
				p._playing = true;
				p.Advance(t);
				if (p._playing) p._paused = true;
			}
		}

		void Advance(float dt)
		{
			if (_paused) return;
			if (!_playing) { if (_sinceEmitted < float.PositiveInfinity) _sinceEmitted += dt; return; }
			_time += dt;
			_totalTime += dt;
			float end = _startDelay.Max + _duration;
			if (_time >= end)
			{
				if (_loop) _time -= _duration;
				else { _playing = false; _emitting = false; _sinceEmitted = _time - end; _time = _duration; }
			}
		}

		internal override void EngineUpdate()
		{
			base.EngineUpdate();
			// A frame without update means the object was just activated: playOnAwake starts it.
			if (_lastUpdateFrame < Time.frameCount - 1 && _playOnAwake && !_playing) PlaySelf();
			_lastUpdateFrame = Time.frameCount;
			Advance((_unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * _simulationSpeed);
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderer() { }
		public ParticleSystemRenderMode renderMode { get; set; }
		public float sortingFudge { get; set; }
		public float lengthScale { get; set; } = 2f;
		public float velocityScale { get; set; }
		public float maxParticleSize { get; set; } = 0.5f;
		public Material trailMaterial { get; set; }
	}
}
