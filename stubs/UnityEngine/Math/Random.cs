// Stand-in for the Unity engine (UnityEngine): Random, a seedable xorshift128 generator like
// Unity's. Range(int, int) excludes max, Range(float, float) and value include both ends; state
// can be saved and restored (its fields serialize as s0..s3 as in Unity). The first seed comes
// from the clock unless the environment variable GAME_RANDOM_SEED fixes it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			[SerializeField] internal int s0;
			[SerializeField] internal int s1;
			[SerializeField] internal int s2;
			[SerializeField] internal int s3;
		}

		static uint x, y, z, w;
		static readonly object Gate = new object();

		static Random()
		{
			string env = Environment.GetEnvironmentVariable("GAME_RANDOM_SEED");
			InitState(int.TryParse(env, out int seed) ? seed : Environment.TickCount);
		}

		public static void InitState(int seed)
		{
			lock (Gate)
			{
				unchecked
				{
					x = (uint)seed;
					y = x * 1812433253u + 1u;
					z = y * 1812433253u + 1u;
					w = z * 1812433253u + 1u;
				}
			}
		}

		public static int seed { get => (int)x; set => InitState(value); }

		public static State state
		{
			get { lock (Gate) return new State { s0 = (int)x, s1 = (int)y, s2 = (int)z, s3 = (int)w }; }
			set { lock (Gate) { x = (uint)value.s0; y = (uint)value.s1; z = (uint)value.s2; w = (uint)value.s3; } }
		}

		static uint NextUInt()
		{
			lock (Gate)
			{
				uint t = x ^ (x << 11);
				x = y; y = z; z = w;
				w = w ^ (w >> 19) ^ t ^ (t >> 8);
				return w;
			}
		}

		// A float in [0, 1], both ends included.
		public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + (int)(NextUInt() % (uint)((long)max - min));
			return min - (int)(NextUInt() % (uint)((long)min - max));
		}

	}
}
