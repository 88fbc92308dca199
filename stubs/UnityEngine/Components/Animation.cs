// Stand-in for the Unity engine (UnityEngine): the legacy Animation component, AnimationState,
// AnimationClip and AnimationEvent. Nothing is drawn: a state's time advances by Time.deltaTime
// times its speed, a clip plays for its length and then stops (unless it loops), and the clip's
// events are sent to the GameObject's scripts when their time passes. The clips wired to an
// Animation in the editor are not known here, so a clip asked for by name is made on first use
// as a blank clip of that name (1 second long, or up to its last event), as the prefab would
// have had it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public float time { get; set; }
		public string stringParameter { get; set; } = "";
		public int intParameter { get; set; }
		public float floatParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;
		public AnimationState animationState { get; internal set; }
		public bool isFiredByLegacy => animationState != null;
		public bool isFiredByAnimator => animatorStateInfo.fullPathHash != 0;
		public AnimatorStateInfo animatorStateInfo { get; internal set; }

		public AnimationEvent() { }

		internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();

		// Sends the event as Unity does: to every script of the GameObject that has a method of
		// that name, with the argument its parameter asks for (none, float, int, string, Object
		// or the AnimationEvent itself).
		internal static void Send(GameObject target, AnimationEvent e)
		{
			if (target == null || string.IsNullOrEmpty(e.functionName)) return;
			bool received = false;
			foreach (var mb in target.GetComponents<MonoBehaviour>())
			{
				if (mb == null) continue;
				for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = null;
					foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == e.functionName && c.GetParameters().Length <= 1) { m = c; break; }
					if (m == null) continue;
					var ps = m.GetParameters();
					object[] args;
					if (ps.Length == 0) args = Array.Empty<object>();
					else
					{
						var pt = ps[0].ParameterType;
						if (pt == typeof(AnimationEvent)) args = new object[] { e };
						else if (pt == typeof(float)) args = new object[] { e.floatParameter };
						else if (pt == typeof(int)) args = new object[] { e.intParameter };
						else if (pt == typeof(string)) args = new object[] { e.stringParameter };
						else if (pt.IsEnum) args = new object[] { Enum.ToObject(pt, e.intParameter) };
						else if (typeof(Object).IsAssignableFrom(pt)) args = new object[] { e.objectReferenceParameter };
						else continue;
					}
					received = true;
					try { m.Invoke(mb, args); }
					catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
					break;
				}
			}
			if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
				Debug.LogError("'" + target.name + "' AnimationEvent '" + e.functionName + "' has no receiver!");
		}
	}

	public class AnimationClip : Object
	{
		/// <summary>
		/// A new clip is 1 second long here, and AddEvent stretches it to its last event, while in
		/// Unity a clip without curves has length 0 and events never change its length.
		/// </summary>
		internal float _length = 1f;
		readonly List<AnimationEvent> _events = new List<AnimationEvent>();

		public AnimationClip() { }

		public float length => _length;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; } = WrapMode.Default;
		public bool legacy { get; set; } = true;
		public bool empty => true;
		public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
		public Bounds localBounds { get; set; }

		public AnimationEvent[] events
		{
			get { var a = new AnimationEvent[_events.Count]; for (int i = 0; i < a.Length; i++) a[i] = _events[i].Copy(); return a; }
			set { _events.Clear(); if (value != null) foreach (var e in value) AddEvent(e); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			if (evt == null) return;
			var copy = evt.Copy();
			int i = 0;
			while (i < _events.Count && _events[i].time <= copy.time) i++;
			_events.Insert(i, copy);
			if (copy.time > _length) _length = copy.time;
		}

		internal List<AnimationEvent> EventList => _events;

		/// <summary>
		/// Does nothing here, since clips hold no curves, while Unity poses the GameObject as the
		/// clip is at that time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
		public void ClearCurves() { }
		public void EnsureQuaternionContinuity() { }

		internal static AnimationClip Placeholder(string name) => new AnimationClip { name = name };
	}

	public class AnimationState
	{
		internal Animation owner;
		internal float lastEventTime = -1f;
		internal bool queued;
		float _time;

		public AnimationState() { }

		public string name { get; set; } = "";
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; } = WrapMode.Default;
		public AnimationBlendMode blendMode { get; set; }
		public float length => clip != null ? clip.length : 0f;
		public float time { get => _time; set { _time = value; lastEventTime = value - 1e-6f; if (value <= 0f) lastEventTime = -1f; } }
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
		public float normalizedSpeed { get => length > 0f ? speed / length : 0f; set => speed = value * length; }
		public void AddMixingTransform(Transform mix, bool recursive = true) { }
		public void RemoveMixingTransform(Transform mix) { }

		internal WrapMode EffectiveWrap()
		{
			var w = wrapMode;
			if (w == WrapMode.Default && clip != null) w = clip.wrapMode;
			if (w == WrapMode.Default && owner != null) w = owner.wrapMode;
			return w;
		}

		internal void SetTimeRaw(float t) => _time = t;
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();
		AnimationClip _clip;
		int _lastUpdateFrame = -10;

		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; } = WrapMode.Default;
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public Bounds localBounds { get; set; }

		// Instantiate copies the list but not the states in it, so a copy makes its own states
		// the first time it touches them.
		List<AnimationState> States
		{
			get
			{
				for (int i = 0; i < _states.Count; i++)
				{
					var s = _states[i];
					if (!ReferenceEquals(s.owner, this))
						_states[i] = new AnimationState { owner = this, name = s.name, clip = s.clip, speed = s.speed, layer = s.layer, wrapMode = s.wrapMode, blendMode = s.blendMode, weight = s.weight, enabled = s.enabled, lastEventTime = s.lastEventTime, queued = s.queued };
					if (!ReferenceEquals(s.owner, this)) _states[i].SetTimeRaw(s.time);
				}
				return _states;
			}
		}

		public AnimationClip clip
		{
			get
			{
				if (_clip == null && States.Count > 0) _clip = States[0].clip;
				// With no clip at all this makes a blank clip named after the GameObject and adds
				// it, where Unity's clip property is null.
				if (_clip == null) { _clip = AnimationClip.Placeholder(gameObject != null ? gameObject.name : "Take 001"); AddClip(_clip, _clip.name); }
				return _clip;
			}
			set { _clip = value; if (value != null && FindState(value.name) == null) AddClip(value, value.name); }
		}

		public bool isPlaying { get { foreach (var s in States) if (s.enabled) return true; return false; } }

		public AnimationState this[string name] => GetState(name);

		AnimationState FindState(string name)
		{
			foreach (var s in States) if (s.name == name) return s;
			return null;
		}

		AnimationState GetState(string name)
		{
			if (name == null) return null;
			var s = FindState(name);
			// For a name it does not have, Unity's indexer and GetClip give null and Play returns
			// false; here each of them gets a newly made state instead.
			if (s == null) { AddClip(AnimationClip.Placeholder(name), name); s = FindState(name); }
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null || newName == null) return;
			var s = FindState(newName);
			if (s == null) { s = new AnimationState { owner = this, name = newName }; States.Add(s); }
			s.clip = clip;
		}

		/// <summary>
		/// firstFrame, lastFrame and addLoopFrame are ignored, so the whole clip is added under the
		/// new name, where Unity cuts that frame range out as its own clip.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) => AddClip(clip, newName);

		public void RemoveClip(string clipName)
		{
			var s = FindState(clipName);
			if (s != null) States.Remove(s);
			if (_clip != null && _clip.name == clipName) _clip = null;
		}

		public void RemoveClip(AnimationClip clip) => States.RemoveAll(s => s.clip == clip);

		public AnimationClip GetClip(string name) => string.IsNullOrEmpty(name) ? null : GetState(name).clip;
		public int GetClipCount() => States.Count;

		public bool Play() => Play(PlayMode.StopSameLayer);
		public bool Play(PlayMode mode) => Play(clip.name, mode);
		public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

		public bool Play(string animation, PlayMode mode)
		{
			var s = GetState(animation);
			if (s == null) return false;
			foreach (var o in States)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) StopState(o);
			// A state already playing goes on from where it is (Rewind restarts it).
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
			s.queued = false;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored, so the state plays at full weight at once, where Unity fades the
		/// weights over fadeLength.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
		/// <summary>
		/// The weight is set at once and nothing else is faded, where Unity moves this state toward
		/// targetWeight over fadeLength.
		/// </summary>
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { var s = GetState(animation); s.enabled = true; s.weight = targetWeight; }

		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			var s = GetState(animation);
			if (queue == QueueMode.PlayNow || !isPlaying) { Play(animation, mode); return s; }
			// Unity's PlayQueued makes and returns a new copy of the state, so one clip can be
			// queued more than once; here the state itself is marked and returned, and it starts
			// only when no state is still playing.
			s.queued = true;
			return s;
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) => PlayQueued(animation, queue, mode);

		static void StopState(AnimationState s) { s.enabled = false; s.queued = false; s.time = 0f; }

		public void Stop() { foreach (var s in States) StopState(s); }
		public void Stop(string name) { var s = FindState(name); if (s != null) StopState(s); }
		public void Rewind() { foreach (var s in States) s.time = 0f; }
		public void Rewind(string name) { var s = FindState(name); if (s != null) s.time = 0f; }
		/// <summary>
		/// Empty here, while Unity applies the current states to the GameObject right away.
		/// </summary>
		public void Sample() { }
		public void SyncLayer(int layer) { }
		public bool IsPlaying(string name) { var s = FindState(name); return s != null && s.enabled; }

		public IEnumerator GetEnumerator() => new List<AnimationState>(States).GetEnumerator();

		internal override void EngineUpdate()
		{
			base.EngineUpdate();
			// Not updated last frame means the object was just activated or enabled: play the
			// default clip as Unity does when playAutomatically is set.
			if (_lastUpdateFrame < Time.frameCount - 1 && playAutomatically && _clip != null && !isPlaying) Play(_clip.name);
			_lastUpdateFrame = Time.frameCount;
			float dt = Time.deltaTime;
			bool finished = false;
			foreach (var s in States.ToArray())
				if (s.enabled && Advance(s, dt)) finished = true;
			if (finished && !isPlaying)
				foreach (var s in States)
					if (s.queued) { Play(s.name); break; }
		}

		// Moves a state on by one frame and sends the events passed; true when it ended.
		bool Advance(AnimationState s, float dt)
		{
			float len = s.length;
			float from = s.time, to = from + dt * s.speed;
			var wrap = s.EffectiveWrap();
			if (len <= 0f) { Fire(s, -1f, 0f); StopState(s); return true; }
			// PingPong is run as Loop, so time jumps back to 0 at the end instead of running
			// backward as in Unity.
			if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong)
			{
				if (s.speed >= 0f)
				{
					while (to >= len && s.enabled)
					{
						Fire(s, s.lastEventTime, len);
						to -= len; s.lastEventTime = -1f;
					}
					if (!s.enabled) return false;
					Fire(s, s.lastEventTime, to);
				}
				else if (to < 0f) { to %= len; if (to < 0f) to += len; }
				s.SetTimeRaw(to);
				return false;
			}
			if (wrap == WrapMode.ClampForever)
			{
				if (to > len) to = len;
				Fire(s, s.lastEventTime, to);
				s.SetTimeRaw(to);
				return false;
			}
			Fire(s, s.lastEventTime, Math.Min(to, len));
			if (!s.enabled) return false;
			if (to >= len || to < 0f) { StopState(s); return true; }
			s.SetTimeRaw(to);
			return false;
		}

		void Fire(AnimationState s, float after, float upTo)
		{
			if (s.clip == null) { s.lastEventTime = upTo; return; }
			var list = s.clip.EventList;
			if (list.Count == 0) { s.lastEventTime = upTo; return; }
			foreach (var e in list.ToArray())
			{
				if (e.time > after && e.time <= upTo)
				{
					s.lastEventTime = e.time;
					s.SetTimeRaw(Math.Min(e.time, s.length));
					var sent = e.Copy();
					sent.animationState = s;
					AnimationEvent.Send(gameObject, sent);
					if (!s.enabled || this == null) return;
				}
			}
			s.lastEventTime = upTo;
		}
	}
}
