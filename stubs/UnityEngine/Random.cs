// Stand-in for the Unity engine: Random, as the scripts use it.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		// Uniform in [0, 1], both ends included.
		public static float value => generator.Next(0, (1 << 24) + 1) / (float)(1 << 24);

		// Both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// Max excluded; returns min when max <= min.
		public static int Range(int min, int max)
		{
			return max <= min ? min : generator.Next(min, max);
		}
	}
}
