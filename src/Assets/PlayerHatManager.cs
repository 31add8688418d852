/*
 * Takes an unused player hat from the shared HatManager pool at start and on each respawn message,
 * and puts it on the hat anchor bone. On death, FlyAway goes down this object's hierarchy, which
 * includes the hat.
 */
using UnityEngine;


[AddComponentMenu("SaloonBrawl_2/Player/PlayerHatManager")]
public class PlayerHatManager : MonoBehaviour 
{	
	void Start()
	{				
		PutHatOn();
	}
	
	// event from the player's script when he respawns
	protected void RespawnPlayer()
	{
		PutHatOn();
	}
	
	protected void PutHatOn()
	{
		GameObject hat = HatManager.Instance.GetUnusedHat( Character.CharacterClasses.Player );
		
		// If no free hat is returned, the player stays bareheaded.
		if(hat != null)
		{
			hat.transform.parent = gameObject.GetComponent<Character>().hatAnchorBoneTr;
		
			// hardcoded pos
			hat.transform.localPosition = new Vector3( -0.01629536f, 0.006287969f, 0);
			hat.transform.localRotation = Quaternion.Euler(12.68846f, 270, 180);
			
			hat.SetActiveRecursively(true);
		}
	}
	
	protected void OnPlayerDead( MovelistManager.HitData hitData )
	{
		 gameObject.BroadcastMessage( "FlyAway", hitData.hitDirection );		 
	}
}
