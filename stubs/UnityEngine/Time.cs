// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Game time, advanced by Engine.Step.
namespace UnityEngine
{
	public static class Time
	{
		static double now;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		// FixedUpdate runs once per frame, so its step is the frame's (scaled) time.
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			fixedDeltaTime = deltaTime;
			now += deltaTime;
		}

		internal static void Reset()
		{
			now = 0;
			deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
