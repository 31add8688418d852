using UnityEngine;

// A water trough. Every character that comes within its radius (on the ground plane) has it as its
// closerWaterPost, and loses it on leaving; a character thrown or knocked toward it jumps in (Character).
// The trough's solid part is a child BoxCollider.
public class WaterPost : MonoBehaviour {
	
	public ParticleSystem splashFx;
	public float radius = 4.0f;
	
	public Vector3 Center
	{
		get
		{
			return transform.position;
		}
	}
	
	
	protected float GroundDistance(Character character)
	{
		Vector3 toCharacter = character.transform.position - Center;
		toCharacter.y = 0;
		return toCharacter.magnitude;
	}
	
	void Update()
	{
		foreach (Character character in FindObjectsOfType<Character>())
		{
			float distance = GroundDistance(character);
			
			if (distance < radius)
			{
				// the closer trough wins
				if (character.closerWaterPost == null || 
				    character.closerWaterPost == this || 
				    distance < character.closerWaterPost.GroundDistance(character))
				{
					character.closerWaterPost = this;
				}
			}
			else if (character.closerWaterPost == this)
			{
				character.closerWaterPost = null;
			}
		}
	}
}
