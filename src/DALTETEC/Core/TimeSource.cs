using UnityEngine;

namespace DALTETEC.Core
{
	// A pausable clock in seconds. It drives the engine's time scale (TimeMultiplier, or 0 while paused), so the
	// engine's own clock (animations, movement, agents) slows and stops with it, and it advances by the engine's
	// scaled frame time once per frame, on the first read in that frame. Pauses nest (each popup pauses once and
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
			set
			{
				Advance();
				timeMultiplier = value;
				ApplyTimeScale();
			}
		}

		public bool IsPaused { get { return pauseCount > 0; } }

		public void Pause()
		{
			Advance();
			pauseCount++;
			if (pauseCount == 1)
			{
				ApplyTimeScale();
				Announce("OnPause");
			}
		}

		public void Resume()
		{
			if (pauseCount == 0)
				return;

			Advance();
			pauseCount--;
			if (pauseCount == 0)
			{
				ApplyTimeScale();
				Announce("OnResume");
			}
		}

		protected void Advance()
		{
			if (Time.frameCount == lastFrame)
				return;

			lastFrame = Time.frameCount;
			deltaTime = IsPaused ? 0.0f : Time.deltaTime;
			totalTime += deltaTime;
		}

		protected void ApplyTimeScale()
		{
			Time.timeScale = IsPaused ? 0.0f : timeMultiplier;
		}

		protected void Announce(string message)
		{
			if (LevelRoot.Instance != null)
				LevelRoot.Instance.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
