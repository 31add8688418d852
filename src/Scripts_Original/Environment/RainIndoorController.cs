/*
 * Switches rain and ambient sound each time PlayerCollided arrives; Start finds the sounds manager
 * on the MainCamera-tagged object.
 */
using UnityEngine;

public class RainIndoorController : MonoBehaviour {

	public GameObject enteringCollider;
	public GameObject exitCollider;
	public GameObject rainObject;
	
	protected SAB2_SoundsManager soundsManager;
	
	
	protected bool isEntering;
	
	void PlayerCollided () {
		// Alternates: the first, third and later odd calls stop rain and sound, and even calls
		// restart them.
		isEntering = !isEntering;
		
		if (isEntering) {
			rainObject.particleSystem.Stop();
			soundsManager.SendMessage("StopAmbientSounds");
		} else {
			rainObject.particleSystem.Play();
			soundsManager.SendMessage("PlayAmbientSounds");
		}
	}
	
	void Start () 
	{
		isEntering = false;
		
		soundsManager = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<SAB2_SoundsManager>();
	}
	
	
}
