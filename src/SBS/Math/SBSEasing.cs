namespace SBS.Math
{
	public static class SBSEasing
	{
		// Penner's quadratic ease-out: from b (t = 0) to b + c (t = d), slowing down at the end
		public static float EaseOutQuad(float t, float b, float c, float d)
		{
			t /= d;
			return -c * t * (t - 2.0f) + b;
		}
	}
}
