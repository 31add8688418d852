/*
 * Each character's four spawn-point transforms are held here. Hits are mapped to a named effect,
 * which the shared CharacterFxManager found on GameManagers plays: Heavy gives "HeavyHit",
 * LeftRight gives "SimpleHitPlayer" or "SimpleHit" depending on whether the attacker is a Player,
 * and Back gives "BackHit". A block plays "Block". Each name must match a CharacterHitFx.name in
 * the manager's list.
 */
using UnityEngine;

[AddComponentMenu("SaloonBrawl_2/Player/CharacterFx")]
public class CharacterFx : MonoBehaviour
{
	/// <summary>
	/// The manager reads these as spawn points; a missing one makes it log and play nothing.
	/// </summary>
	public Transform head;
	public Transform leftHand;
	public Transform rightHand;
	public Transform back;

	private CharacterFxManager fxManager;
	private Character chara;

	private void Start()
	{
		 fxManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<CharacterFxManager>();
		chara = gameObject.GetComponent<Character>();
	}

	private void OnHitFx(MovelistManager.HitData hitData)
	{
		OnHit(hitData);
	}

	private void OnHit(MovelistManager.HitData hitData)
	{
		string fx = null;
		switch (hitData.moveData.hitAnimType)
		{
			case MovelistManager.HitAnimationTypes.Heavy:
				fx = "HeavyHit";
				break;
	
			case MovelistManager.HitAnimationTypes.LeftRight:
				if (hitData.hitByWho.characterClass == Character.CharacterClasses.Player)
				{
					fx = "SimpleHitPlayer";
				}
				else
				{
					fx = "SimpleHit";
				}
				break;

			case MovelistManager.HitAnimationTypes.Back:
				fx = "BackHit";
				break;
		}
	
		// Hit animation types without a case produce no effect.
		if (null == fx)
		{
			return;
		}
	
		fxManager.PlayCharacterFx(chara, this, fx);
	}
	
	private void OnNotifyHasBlocked(MovelistManager.HitData hitData)
	{
		fxManager.PlayCharacterFx(chara, this, "Block");
	}
}
