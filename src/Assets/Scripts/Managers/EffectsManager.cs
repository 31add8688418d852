/*
 * Holds one inspector-assigned prefab per FxType and spawns copies of them. PlayFx resolves the
 * prefab through GetEffect, creates an instance at the given position using the prefab's own
 * rotation, and destroys it 5 seconds later.
 */
using UnityEngine;

public class EffectsManager : MonoBehaviour
{
	public GameObject wood_little;
	public GameObject wood_big;
	public GameObject bottle;
	public GameObject dust;
	public GameObject rage_aura;
	public GameObject bonus_money;
	public GameObject bonus_medKit;
	
	public enum FxType
	{
		Dust,
		Wood_little,
		Wood_big,
		Bottle,
		Rage_aura,
		Bonus_money,
		Bnus_medKit
	}
	
	/// <summary>
	/// Bundles the effect kind and the world position into a single argument for PlayFx.
	/// </summary>
	public struct FxParams
	{
		public FxType type;
		public Vector3 position;
		
		public FxParams(FxType t, Vector3 p)
		{
			type = t;
			position = p;
		}
	}
	
	public GameObject GetEffect(FxType type)
	{
		GameObject result;
		
		switch(type)
		{
			case FxType.Dust: 
				result = dust; 
				break;
			case FxType.Bottle: 
				result = bottle; 
				break;
			case FxType.Wood_big:
				result = wood_big;
				break;
			case FxType.Wood_little:
				result = wood_little;
				break;
			case FxType.Rage_aura:
				result = rage_aura;
				break;
			case FxType.Bonus_money:
				result = bonus_money;
				break;
			case FxType.Bnus_medKit:
				result = bonus_medKit;
				break;
			// Reached only by values outside the declared names, such as a cast integer; these
			// fall back to wood_little.
			default:
				result = wood_little;
				break;
		}
		
		return result;
	}
	
	private void PlayFx(FxParams parameters)
	{ 
		GameObject effect = GetEffect(parameters.type);
		
		// An unassigned prefab field spawns nothing.
		if(null == effect)
		{
			return;
		}
		
		GameObject obj = Instantiate(effect, parameters.position, effect.transform.rotation) as GameObject;
		
		// The copy is removed after 5 seconds whether or not its effect has finished.
		Destroy(obj.gameObject, 5);		
	}
}
