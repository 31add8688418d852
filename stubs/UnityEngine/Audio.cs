// Stand-in for the Unity engine (UnityEngine): headless, nothing is heard. Audio sources keep their play state.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

	// No sound data exists: a clip is a name and a length in seconds (a blank clip lasts one second).
	public class AudioClip : Object
	{
		public float length = 1f;

		public AudioClip() { }

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0f);
		}
	}

	// A source plays for its clip's length (1 s without a clip) unless it loops.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float time;

		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			time = 0f;
			playing = true;
		}

		public void Stop()
		{
			time = 0f;
			playing = false;
		}

		void OnEnable()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		void OnDisable() { Stop(); }

		// A copy made by Instantiate is silent until it plays.
		protected internal override void AfterClone() { Stop(); }

		internal override void EngineUpdate(float dt)
		{
			if (!playing)
				return;
			time += dt;
			float length = clip != null ? clip.length : 1f;
			if (time < length)
				return;
			if (loop)
				time = length > 0f ? Mathf.Repeat(time, length) : 0f;
			else
				Stop();
		}
	}
}
