// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Seedable random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// Setting the seed restarts the sequence.
		public static int seed
		{
			set { rng = new System.Random(value); }
		}

		// Between 0 and 1, both included.
		public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded.
		public static int Range(int min, int max) { return max > min ? min + rng.Next(max - min) : min; }

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), t = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(t), r * Mathf.Sin(t), z);
			}
		}
	}
}
