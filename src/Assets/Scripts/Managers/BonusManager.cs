using UnityEngine;
using System.Collections.Generic;

// On "GameManagers": spawns a bonus where a prop broke ("CreateBonus") and, when the player walks over one,
// takes it away and tells the level "OnBonusHit".
public class BonusManager : MonoBehaviour {
	
	public float pickupRadius = 0.8f;
	
	protected List<Bonus.BonusObject> bonuses = new List<Bonus.BonusObject>();
	protected GameObject player;
	
	
	void CreateBonus(Vector3 position)
	{
		// one in three is a medkit
		Bonus.BonusTypes type = (Random.Range(0, 3) == 0) ? Bonus.BonusTypes.MedKit : Bonus.BonusTypes.Money;
		
		GameObject bonusObj = new GameObject("Bonus_" + type);
		bonusObj.transform.parent = LevelRoot.Instance.transform;
		bonusObj.transform.position = new Vector3(position.x, 0, position.z);
		
		bonuses.Add(new Bonus.BonusObject(type, bonusObj));
	}
	
	void OnLevelStarted()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		bonuses.Clear();
	}
	
	void OnReset()
	{
		foreach (Bonus.BonusObject bonus in bonuses)
		{
			if (bonus.bonusObj != null)
				Destroy(bonus.bonusObj);
		}
		bonuses.Clear();
	}
	
	void Update()
	{
		if (bonuses.Count == 0 || player == null)
			return;
		
		Vector3 playerPos = player.transform.position;
		
		for (int i = bonuses.Count - 1; i >= 0; i--)
		{
			Bonus.BonusObject bonus = bonuses[i];
			
			Vector3 toPlayer = playerPos - bonus.bonusObj.transform.position;
			toPlayer.y = 0;
			
			if (toPlayer.magnitude < pickupRadius)
			{
				bonuses.RemoveAt(i);
				
				LevelRoot.Instance.BroadcastMessage("OnBonusHit", bonus, SendMessageOptions.DontRequireReceiver);
				
				Destroy(bonus.bonusObj);
			}
		}
	}
}
