// Stand-in for Unity's Random (the engine is not available here): seeded, so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		const int Seed = 12345;
		static System.Random rng = new System.Random(Seed);

		public static float value { get { return (float)rng.NextDouble(); } }

		// max is exclusive; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return rng.Next(min, max);
		}

		internal static void Reseed()
		{
			rng = new System.Random(Seed);
		}
	}
}
