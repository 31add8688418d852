using UnityEngine;

public class HairReleaser : MonoBehaviour
{
	public GameObject owner;
	
	/// <summary>
	/// Clearing owner first stops a second release for the same character.
	/// </summary>
	protected void DeadCharacterFinishedBlinking(GameObject deadCharacter)
	{
		if(deadCharacter == owner)
		{
			owner = null;
			//Transferring the hair back to the pool manager
			HairManager.Instance.SendMessage("OnHairReleased", gameObject);
		}
	}
}
