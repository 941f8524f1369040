// Stand-in for UnityEngine.Random: a seeded pseudo-random source. It starts from a fixed seed so that runs repeat; InitState reseeds it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		// xorshift128, seeded as Unity seeds it from one int
		static uint s_x, s_y, s_z, s_w;

		static Random() { InitState(0); }

		public static void InitState(int seed)
		{
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y; s_y = s_z; s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// 0.0 .. 1.0, both ends included
		public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; } }

		// min included, max included
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min included, max excluded; max when min == max; the range runs downwards when max < min
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max > min) return min + (int)(Next() % (uint)(max - min));
			return min - (int)(Next() % (uint)(min - max));
		}
	}
}
