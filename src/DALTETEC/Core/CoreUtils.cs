/*
 * Array helpers: Shuffle is a Fisher–Yates shuffle driven by the caller's System.Random.
 */
namespace DALTETEC.Core
{
	public static class CoreUtils
	{
		// shuffles the array in place
		public static void Shuffle<T>(T[] array, System.Random rng)
		{
			for (int i = array.Length - 1; i > 0; i--)
			{
				int j = rng.Next(i + 1);
				T swap = array[i];
				array[i] = array[j];
				array[j] = swap;
			}
		}
	}
}
