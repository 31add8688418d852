using UnityEngine;

// On the entering and the exit collider of a RainIndoorController (its children): the player crossing one tells the controller.
public class RainIndoorTrigger : MonoBehaviour {
	
	void OnTriggerEnter(Collider other) {
		if(other.collider.name == "PlayerGO") {
			SendMessageUpwards("PlayerCollided");
		}
	}
}
