// Stand-in for UnityEngine's math types: Random (one shared, seedable System.Random).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int s_Seed;

		public static void InitState(int seed) { s_Seed = seed; rng = new System.Random(seed); }
		public static int seed { get { return s_Seed; } set { InitState(value); } }

		// [0, 1] with both ends included.
		public static float value { get { return rng.Next(0, 16777217) / 16777216f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		public static Vector3 insideUnitSphere
		{
			get { while (true) { Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
		}
		public static Vector2 insideUnitCircle
		{
			get { while (true) { Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
		}
		public static Vector3 onUnitSphere
		{
			get { while (true) { Vector3 v = insideUnitSphere; if (v.sqrMagnitude > 1e-4f) return v.normalized; } }
		}
		public static Quaternion rotation
		{
			get
			{
				while (true)
				{
					Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float d = Quaternion.Dot(q, q);
					if (d > 1e-4f && d <= 1f) return q.normalized;
				}
			}
		}
	}
}
