// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe. Evaluate interpolates
// between keys with cubic Hermite splines from the keys' tangents (an infinite tangent holds the
// left key's value, as a stepped curve), and outside the keys follows pre/postWrapMode (clamp by
// default, Loop and PingPong repeat the curve).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keyframes here carry only time, value and two tangents, with none of Unity's tangent weights
	/// or weighted mode, so every segment is an unweighted Hermite spline.
	/// </summary>
	[Serializable]
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
		}

		public float time { get => m_Time; set => m_Time = value; }
		public float value { get => m_Value; set => m_Value = value; }
		public float inTangent { get => m_InTangent; set => m_InTangent = value; }
		public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
	}

	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { if (keys != null) { m_Keys.AddRange(keys); Sort(); } }

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public Keyframe[] keys
		{
			get => m_Keys.ToArray();
			set { m_Keys.Clear(); if (value != null) m_Keys.AddRange(value); Sort(); }
		}
		public int length => m_Keys.Count;
		public Keyframe this[int index] => m_Keys[index];

		void Sort() => m_Keys.Sort((a, b) => a.time.CompareTo(b.time));

		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (m_Keys[i].time == key.time) return -1;
				if (m_Keys[i].time > key.time) { m_Keys.Insert(i, key); return i; }
			}
			m_Keys.Add(key);
			return m_Keys.Count - 1;
		}
		public int MoveKey(int index, Keyframe key)
		{
			m_Keys.RemoveAt(index);
			int i = AddKey(key);
			return i < 0 ? AddKeyReplacing(key) : i;
		}
		int AddKeyReplacing(Keyframe key)
		{
			int i = m_Keys.FindIndex(k => k.time == key.time);
			m_Keys[i] = key;
			return i;
		}
		public void RemoveKey(int index) => m_Keys.RemoveAt(index);
		/// <summary>
		/// The weight argument is ignored: both tangents of the key become the straight slope
		/// between its two neighbours, where Unity's result depends on weight; first and last keys
		/// are left unchanged.
		/// </summary>
		public void SmoothTangents(int index, float weight)
		{
			if (index <= 0 || index >= m_Keys.Count - 1) return;
			Keyframe p = m_Keys[index - 1], k = m_Keys[index], n = m_Keys[index + 1];
			float t = (n.value - p.value) / (n.time - p.time);
			k.inTangent = t; k.outTangent = t;
			m_Keys[index] = k;
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_Keys[0].value;
			float start = m_Keys[0].time, end = m_Keys[n - 1].time, span = end - start;
			if (time < start) time = Wrap(time, start, span, preWrapMode);
			else if (time > end) time = Wrap(time, start, span, postWrapMode);
			if (time <= start) return m_Keys[0].value;
			if (time >= end) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			return Interpolate(m_Keys[i - 1], m_Keys[i], time);
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
			if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
			return time;
		}

		static float Interpolate(Keyframe a, Keyframe b, float time)
		{
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
			return h00 * a.value + h10 * a.outTangent * dt + h01 * b.value + h11 * b.inTangent * dt;
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public bool Equals(AnimationCurve other)
		{
			if (other is null) return false;
			if (ReferenceEquals(this, other)) return true;
			if (other.m_Keys.Count != m_Keys.Count || preWrapMode != other.preWrapMode || postWrapMode != other.postWrapMode) return false;
			for (int i = 0; i < m_Keys.Count; i++) if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
			return true;
		}
		public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
		public override int GetHashCode() => m_Keys.Count;
	}
}
