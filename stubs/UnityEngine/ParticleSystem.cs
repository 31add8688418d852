// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Particle systems as timers.
namespace UnityEngine
{
	// Alive while playing: a looping system until stopped, another one for its duration.
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		public float playbackSpeed = 1f;
		public float time;

		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { Play(true); }
		public void Stop() { Stop(true); }
		public void Clear() { Clear(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				ps.playing = true;
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.playing = false;
				ps.time = 0f;
			}
		}

		// Removes the live particles; the play state is kept.
		public void Clear(bool withChildren) { }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps.playing) return true;
			return false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		void OnEnable()
		{
			time = 0f;
			playing = true;
		}

		// A copy made by Instantiate is still until it plays.
		protected internal override void AfterClone()
		{
			playing = false;
			time = 0f;
		}

		internal override void EngineUpdate(float dt)
		{
			if (!playing)
				return;
			time += dt * playbackSpeed;
			if (time < duration)
				return;
			if (loop)
				time = duration > 0f ? Mathf.Repeat(time, duration) : 0f;
			else
			{
				playing = false;
				time = 0f;
			}
		}
	}
}
