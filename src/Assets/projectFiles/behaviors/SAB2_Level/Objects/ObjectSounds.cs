/*
 * Plays a clip for each object event on an AudioSource that it adds to its own game object.
 * OnCrashed, OnNotifyGrabbed, OnLaunched and OnNotifyHit all route into PlayObjectSound. The
 * source is created in Start, so these messages need Start to have run first.
 */
using UnityEngine;

public class ObjectSounds : MonoBehaviour {
	public AudioClip launch;
	public AudioClip crash;
	public AudioClip hit;
	public AudioClip grabbed;

	public enum ObjectSoundsType {
		Launch,
		Crash,
		Hit,
		Grabbed
	}

	protected AudioSource objSource;

	void OnCrashed() {
		PlayObjectSound(ObjectSoundsType.Crash);
	}

	void OnNotifyGrabbed(Character _grabbedBy){
		PlayObjectSound(ObjectSoundsType.Grabbed);
	}

	void OnLaunched(Vector3 launchDir){
		PlayObjectSound(ObjectSoundsType.Launch);
	}

	void OnNotifyHit(MovelistManager.Movement movement) {
		PlayObjectSound(ObjectSoundsType.Hit);		
	}

	/// <summary>
	/// Hit starts a clip only when the source is silent, so a quick run of hits leaves the clip
	/// already playing alone. Every other type swaps the clip and plays at once, even over a clip
	/// still playing. SoundsManager is what actually starts the source.
	/// </summary>
	void PlayObjectSound(ObjectSoundsType objSndType) {
		bool start = true;
		switch (objSndType) {
		case ObjectSoundsType.Launch:
			objSource.clip = launch;
			break;
		case ObjectSoundsType.Crash:
			objSource.clip = crash;
			break;
		case ObjectSoundsType.Hit:
			start = !objSource.isPlaying;
			if (start){
				objSource.clip = hit;
			}
			break;
		case ObjectSoundsType.Grabbed:
			objSource.clip = grabbed;
			break;
		}
		if (start){
			SoundsManager.Instance.PlaySource(objSource);
		}
	}

	void Start () {
	
		// The source is added here rather than expected on the prefab; it is configured as a
		// one-shot that stays silent until PlayObjectSound runs.
		objSource = gameObject.AddComponent<AudioSource>();
		objSource.playOnAwake = false;
		objSource.volume = 1;
		objSource.loop = false;
		objSource.rolloffMode = AudioRolloffMode.Linear;
	}
}
