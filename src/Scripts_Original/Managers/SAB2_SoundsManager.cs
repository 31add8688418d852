/*
 * Awake fills each missing clip with a silent one of a set length. It then builds the sources:
 * looped music and ambient, a jingle, a whistle-bomb source and three shared sources for the other
 * general sounds. Each handler sets a clip where needed and passes the source to SoundsManager to
 * play. Stops go straight to the sources, and music is also stopped through SoundsManager's
 * StopMusicSource message.
 */
using UnityEngine;

// The in-game sounds, on the MainCamera: music, ambient loop, jingle and the general game sounds.
// Everything is played through the global SoundsManager, which honours the sound and music switches.
public class SAB2_SoundsManager : MonoBehaviour {
	
	public enum GeneralGameSounds
	{
		ready,
		go,
		hurry_up,
		energy_low,
		whistle_bomb,
		explosion
	}
	
	public AudioClip ingameMusic;
	public AudioClip negJingle;
	public AudioClip ambientSounds;
	// indexed by GeneralGameSounds
	public AudioClip[] generalGameSounds = new AudioClip[6];
	
	protected AudioSource musicSource;
	protected AudioSource jingleSource;
	protected AudioSource ambientSource;
	protected AudioSource whistleBombSource;
	protected AudioSource[] generalSources;
	
	
	void PlayGeneralGameSound(GeneralGameSounds sound)
	{
		AudioSource source;
		if (sound == GeneralGameSounds.whistle_bomb)
		{
			// The whistle has a source of its own, so StopWhistleBombSound can stop it without
			// cutting other sounds.
			source = whistleBombSource;
		}
		else
		{
			source = GetFreeSource();
		}
		
		// The clip is set on each play because the shared sources carry no fixed clip.
		source.clip = generalGameSounds[(int)sound];
		SoundsManager.Instance.PlaySource(source);
	}
	
	void PlayIngameMusic()
	{
		// Restores the volume that CheatMusicVolumeOff may have set to 0.
		musicSource.volume = 1.0f;
		SoundsManager.Instance.PlayMusicSource(musicSource);
		PlayAmbientSounds();
	}
	
	void StopAllSources()
	{
		SoundsManager.Instance.SendMessage("StopMusicSource");
		musicSource.Stop();
		jingleSource.Stop();
		ambientSource.Stop();
		whistleBombSource.Stop();
		foreach (AudioSource source in generalSources)
		{
			source.Stop();
		}
	}
	
	void PlayNegJingle()
	{
		// Music and ambient are stopped before the jingle plays.
		SoundsManager.Instance.SendMessage("StopMusicSource");
		musicSource.Stop();
		ambientSource.Stop();
		SoundsManager.Instance.PlaySource(jingleSource);
	}
	
	void PlayAmbientSounds()
	{
		if (!ambientSource.isPlaying)
		{
			SoundsManager.Instance.PlaySource(ambientSource);
		}
	}
	
	void StopAmbientSounds()
	{
		ambientSource.Stop();
	}
	
	void StopWhistleBombSound()
	{
		whistleBombSource.Stop();
	}
	
	void CheatMusicVolumeOff()
	{
		musicSource.volume = 0.0f;
	}
	
	
	protected AudioSource GetFreeSource()
	{
		foreach (AudioSource source in generalSources)
		{
			if (!source.isPlaying)
				return source;
		}
		// When all three are busy, the first is reused, and the sound on it is cut off by the new
		// clip.
		return generalSources[0];
	}
	
	protected AudioSource CreateSource(AudioClip clip, bool loop)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = loop;
		source.volume = 1.0f;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.clip = clip;
		return source;
	}
	
	// no art: a blank clip of the given length where none is set
	protected AudioClip BlankIfMissing(AudioClip clip, string clipName, float length)
	{
		// The length sets the sample count at 44100 Hz in mono; for example, 3 s gives 132300
		// samples.
		return (clip != null) ? clip : AudioClip.Create(clipName, (int)(length * 44100), 1, 44100, false, false);
	}
	
	void Awake()
	{
		ingameMusic = BlankIfMissing(ingameMusic, "ingame_music", 60.0f);
		negJingle = BlankIfMissing(negJingle, "neg_jingle", 3.0f);
		ambientSounds = BlankIfMissing(ambientSounds, "ambient_sounds", 20.0f);
		
		AudioClip[] clips = new AudioClip[6];
		for (int i = 0; i < clips.Length; i++)
		{
			// An Inspector array shorter than six gets blank clips for the rest, and entries past
			// six are dropped.
			AudioClip clip = (i < generalGameSounds.Length) ? generalGameSounds[i] : null;
			// A blank clip is named after its enum value, for example "hurry_up".
			clips[i] = BlankIfMissing(clip, ((GeneralGameSounds)i).ToString(), 1.0f);
		}
		generalGameSounds = clips;
		
		musicSource = CreateSource(ingameMusic, true);
		jingleSource = CreateSource(negJingle, false);
		ambientSource = CreateSource(ambientSounds, true);
		// These sources start with no clip; PlayGeneralGameSound sets one before each play.
		whistleBombSource = CreateSource(null, false);
		
		generalSources = new AudioSource[3];
		for (int i = 0; i < generalSources.Length; i++)
		{
			generalSources[i] = CreateSource(null, false);
		}
	}
}
