// Stands in for UnityEngine.Random: one seedable generator for the whole game.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed) { generator = new System.Random(seed); }

		// Between 0 and 1, both included.
		public static float value { get { return (float)(generator.Next(0x1000001) / (double)0x1000000); } }

		// Between min and max, both included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// From min included to max excluded; min when max is not above it.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = generator.NextDouble() * 2.0 * Math.PI;
				double r = Math.Sqrt(generator.NextDouble());
				return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
			}
		}
	}
}
