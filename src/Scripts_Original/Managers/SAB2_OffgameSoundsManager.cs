/*
 * Plays the sounds of the screens outside the game. Awake adds four AudioSources with blank clips,
 * and the message handlers pass them to the global SoundsManager to play. Music is stopped through
 * the SoundsManager, and the jingle is stopped on its own source.
 */
using UnityEngine;

public class SAB2_OffgameSoundsManager : MonoBehaviour
{
	protected AudioSource clickSource;
	protected AudioSource goOffgameSource;
	protected AudioSource musicSource;
	protected AudioSource jingleSource;
	
	void Awake()
	{
		clickSource = CreateSource("offgame_click", false);
		goOffgameSource = CreateSource("offgame_go", false);
		musicSource = CreateSource("offgame_music", true);
		jingleSource = CreateSource("offgame_endgame", false);
	}
	
	// no sound art exists: each source gets a blank clip of one second
	private AudioSource CreateSource(string clipName, bool loop)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = AudioClip.Create(clipName, 44100, 1, 44100, false, false);
		source.playOnAwake = false;
		source.loop = loop;
		source.volume = 1.0f;
		return source;
	}
	
	void PlayClick()
	{
		SoundsManager.Instance.PlaySource(clickSource);
	}
	
	void PlayGoOffgame()
	{
		SoundsManager.Instance.PlaySource(goOffgameSource);
	}
	
	void PlayMusic()
	{
		// A music call while the music is already playing does not restart it.
		if(!musicSource.isPlaying)
			SoundsManager.Instance.PlayMusicSource(musicSource);
	}
	
	void StopMusic()
	{
		// Stops music through the SoundsManager's StopMusicSource message, not on musicSource
		// itself.
		SoundsManager.Instance.SendMessage("StopMusicSource");
	}
	
	void PlayEndGame()
	{
		SoundsManager.Instance.PlaySource(jingleSource);
	}
	
	void StopJingleSource()
	{
		// Stops the jingle on its own source, without the SoundsManager.
		jingleSource.Stop();
	}
}
