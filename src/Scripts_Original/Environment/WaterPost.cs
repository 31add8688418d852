using UnityEngine;

// A water trough. Its trigger collider (on this object) marks the area around it: a character inside has it as
// its closerWaterPost, and loses it on leaving; a character thrown or knocked toward it jumps in (Character).
// The trough's solid part is a child BoxCollider on the "Waterposts" layer, where thrown objects crash.
public class WaterPost : MonoBehaviour {
	
	public ParticleSystem splashFx;
	
	public Vector3 Center
	{
		get
		{
			return transform.position;
		}
	}
	
	
	void OnTriggerEnter(Collider other)
	{
		Character character = other.GetComponent<Character>();
		if (character != null)
		{
			character.closerWaterPost = this;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		Character character = other.GetComponent<Character>();
		if (character != null && character.closerWaterPost == this)
		{
			character.closerWaterPost = null;
		}
	}
}
