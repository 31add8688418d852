// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. The size of the (virtual) player window.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; } = 760;
		public static int height { get; } = 500;
		public static bool showCursor { get; set; } = true;
	}
}
