using UnityEngine;

namespace DALTETEC.Core
{
	// A pausable clock in seconds. It advances from the engine's frame time once per frame, on the first read in
	// that frame, scaled by TimeMultiplier; while paused it stands still. Pauses nest (each popup pauses once and
	// resumes once); the level hears "OnPause" when the clock stops and "OnResume" when it runs again.
	public class TimeSource
	{
		protected float totalTime = 0.0f;
		protected float deltaTime = 0.0f;
		protected float timeMultiplier = 1.0f;
		protected int pauseCount = 0;
		internal int lastFrame = -1;

		public float TotalTime
		{
			get
			{
				Advance();
				return totalTime;
			}
		}

		public float DeltaTime
		{
			get
			{
				Advance();
				return IsPaused ? 0.0f : deltaTime;
			}
		}

		public float TimeMultiplier
		{
			get { return timeMultiplier; }
			set
			{
				Advance();
				timeMultiplier = value;
			}
		}

		public bool IsPaused { get { return pauseCount > 0; } }

		public void Pause()
		{
			Advance();
			pauseCount++;
			if (pauseCount == 1)
				Announce("OnPause");
		}

		public void Resume()
		{
			if (pauseCount == 0)
				return;

			Advance();
			pauseCount--;
			if (pauseCount == 0)
				Announce("OnResume");
		}

		protected void Advance()
		{
			if (Time.frameCount == lastFrame)
				return;

			lastFrame = Time.frameCount;
			deltaTime = IsPaused ? 0.0f : Time.deltaTime * timeMultiplier;
			totalTime += deltaTime;
		}

		protected void Announce(string message)
		{
			if (LevelRoot.Instance != null)
				LevelRoot.Instance.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
