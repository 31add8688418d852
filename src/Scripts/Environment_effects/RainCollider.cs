/*
 * Stops the "Rain" particle system and the ambient sounds while the object named "PlayerGO" is
 * inside this trigger, and restarts both when it leaves. The rain object is only looked up on the
 * OnSlideShow message, so the trigger handlers rely on that message having arrived first.
 */
using UnityEngine;

public class RainCollider : MonoBehaviour {
	
	protected GameObject rainObject;
	protected SAB2_SoundsManager soundsManager;
	
	void OnSlideShow() {
		rainObject = GameObject.Find("Rain");
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.collider.name == "PlayerGO") {
			rainObject.GetComponent<ParticleSystem>().Stop();
			soundsManager.SendMessage("StopAmbientSounds");
		}
	}

	void OnTriggerExit(Collider other) {
		if(other.collider.name == "PlayerGO") {
			rainObject.GetComponent<ParticleSystem>().Play();
			soundsManager.SendMessage("PlayAmbientSounds");
		}
	}

	/// <summary>
	/// Looks up the sounds manager on the camera tagged "MainCamera"; both trigger handlers send
	/// their ambient-sound messages through it.
	/// </summary>
	void Start () {
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_SoundsManager>();
	}
}
