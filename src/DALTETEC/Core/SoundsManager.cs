/*
 * The instance registers itself in Awake and clears the static only if it is still the registered
 * one. The remembered music source lets the switch stop or restart it.
 */
using UnityEngine;

namespace DALTETEC.Core
{
	// The global sound and music switches; sounds and the music are played through it.
	public class SoundsManager : MonoBehaviour
	{
		protected static SoundsManager instance;

		public static SoundsManager Instance { get { return instance; } }

		protected bool soundsActive = true;
		protected bool musicActive = true;
		protected AudioSource musicSource;

		public bool SoundsActive
		{
			get { return soundsActive; }
			set { soundsActive = value; }
		}

		public bool MusicActive
		{
			get { return musicActive; }
			set
			{
				musicActive = value;
				if (musicSource == null)
					return;

				if (!musicActive)
					musicSource.Stop();
				else if (!musicSource.isPlaying)
					musicSource.Play();
			}
		}

		protected void Awake()
		{
			instance = this;
		}

		protected void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		/// <summary>
		/// The sounds switch only gates starting a sound; turning it off stops nothing already
		/// playing.
		/// </summary>
		public void PlaySource(AudioSource source)
		{
			if (soundsActive)
				source.Play();
		}

		public void PlayMusicSource(AudioSource source)
		{
			// Switching to another source stops the old one first, so only one music source plays.
			if (musicSource != null && musicSource != source)
				musicSource.Stop();

			musicSource = source;
			if (musicActive)
				musicSource.Play();
		}

		protected void StopMusicSource()
		{
			if (musicSource != null)
				musicSource.Stop();

			musicSource = null;
		}
	}
}
