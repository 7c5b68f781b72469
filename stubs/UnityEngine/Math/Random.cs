// Stand-in for UnityEngine.Random (Unity engine): global xorshift128 generator with Unity's range rules.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly object s_Lock = new object();
		static uint s_X, s_Y, s_Z, s_W;

		static Random()
		{
			InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
		}

		// Seeds the generator (Unity's API); the host may call it for reproducible runs.
		public static void InitState(int seed)
		{
			lock (s_Lock)
			{
				s_X = (uint)seed;
				s_Y = s_X * 1812433253u + 1u;
				s_Z = s_Y * 1812433253u + 1u;
				s_W = s_Z * 1812433253u + 1u;
			}
		}

		static uint NextUInt()
		{
			lock (s_Lock)
			{
				uint t = s_X ^ (s_X << 11);
				s_X = s_Y;
				s_Y = s_Z;
				s_Z = s_W;
				s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
				return s_W;
			}
		}

		// Random number in [0, 1], both ends inclusive.
		public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

		// Float in [min, max], both inclusive.
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return (1f - t) * minInclusive + t * maxInclusive;
		}

		// Int in [min, max) when min < max; min when equal; (max, min] when min > max.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				ulong span = (ulong)((long)maxExclusive - minInclusive);
				return (int)((long)minInclusive + (long)(NextUInt() % span));
			}
			if (minInclusive > maxExclusive)
			{
				ulong span = (ulong)((long)minInclusive - maxExclusive);
				return (int)((long)minInclusive - (long)(NextUInt() % span));
			}
			return minInclusive;
		}
	}
}
