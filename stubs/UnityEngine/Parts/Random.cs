// Stand-in for UnityEngine.Random: deterministic (fixed seed), so runs repeat exactly.
namespace UnityEngine
{
	public static class Random
	{
		const int Seed = 20170101;
		/// <summary>
		/// Unity seeds per run; this repeats every run.
		/// </summary>
		static System.Random _rng = new System.Random(Seed);

		// [0, 1] inclusive, as Unity's
		public static float value
		{
			get { return (float)(_rng.Next(0, 16777217) / 16777216.0); }
		}

		// max exclusive (returns min when max <= min)
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return _rng.Next(min, max);
		}

		// max inclusive
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
						return p;
				}
			}
		}
	}
}
