using UnityEngine;

// The Indian boss's cloud, on the object tagged "ShamanCloud": his dance spawns it ("Spawn"), and after a
// short while it strikes every character but the shaman himself ("OnShamanCloudAttack": each character takes the
// hit if it is close enough). The object stays active so the boss can find it by tag: only its renderers show or hide.
public class ShamanCloud : MonoBehaviour {
	
	public float attackDelay = 1.0f;
	
	protected float attackTime = -1;
	
	
	void Spawn(Vector3 position)
	{
		transform.position = position;
		Show(true);
		
		attackTime = TimeManager.Instance.MasterSource.TotalTime + attackDelay;
	}
	
	protected void Show(bool visible)
	{
		foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
		{
			r.enabled = visible;
		}
	}
	
	void OnReset()
	{
		attackTime = -1;
		Show(false);
	}
	
	void Start()
	{
		Show(false);
	}
	
	void Update()
	{
		if (attackTime < 0 || TimeManager.Instance.MasterSource.TotalTime < attackTime)
			return;
		
		attackTime = -1;
		
		foreach (PlayerCombatLogic combatLogic in FindObjectsOfType<PlayerCombatLogic>())
		{
			Character character = combatLogic.GetComponent<Character>();
			if (character != null && character.IsShaman)
				continue;
			
			combatLogic.gameObject.SendMessage("OnShamanCloudAttack", transform.position);
		}
		
		Show(false);
	}
}
