// Stand-in for UnityEngine.Random (Unity engine): a seedable pseudo-random generator.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random();

		public static void InitState(int seed) => s_random = new System.Random(seed);

		/// <summary>A random float in [0, 1], both inclusive.</summary>
		public static float value => s_random.Next(0, 16777217) / 16777216f;

		/// <summary>A random float in [minInclusive, maxInclusive].</summary>
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		/// <summary>A random int in [minInclusive, maxExclusive); minInclusive when they are equal.</summary>
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) return s_random.Next(minInclusive, maxExclusive);
			if (minInclusive == maxExclusive) return minInclusive;
			return maxExclusive + 1 + s_random.Next(minInclusive - maxExclusive);
		}
	}
}
