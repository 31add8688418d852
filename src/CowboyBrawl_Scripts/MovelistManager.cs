/*
 * Builds a fixed table of move parameters keyed by move type when the component wakes, and hands
 * out copies of its entries by key. Awake fills the protected dictionary by reusing a single
 * MoveData variable: it sets fields and adds the value once per move type. Because MoveData is a
 * struct, each Add keeps its own snapshot, but any field a block leaves unset carries over from
 * the move before it. The enums and structs describe a move (damage, reach, push forces, lock
 * times, clip names, camera shake) and a hit event that carries that data. Lookups have to come
 * after Awake and may only use move types that Awake registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovelistManager : MonoBehaviour {
	
	#region Enums for moves and animations

	/// <summary>
	/// Keys of the movelist dictionary; Awake registers every member except none, so
	/// GetMoveData(MoveTypes.none) throws.
	/// </summary>
	public enum MoveTypes {

		none,
		attackOne,
		attackTwo,
		attackThree,
		specialMoveOne,
		specialMoveTwo,
		evade,
		block,
		grab,
		splatOnGround,
		throwAnNPC,
		throwSmallObject,
		throwBigObject,
		NPCPunchAttack,
		NPCSplash,
		NPCGrabItem,
		NPCThrowBigObject,
		NPCThrowSmallObject,
		NPCGrabAttack,
		BossChainAttack,
		BossTornadoAttack,
		BossAxeAttack,
		BossDanceAttack,
		BossSlamAttack,
		BossRamAttack,
		RadialSplash,
		TimeOut,
		
	};

	/// <summary>
	/// Reaction chosen per move through MoveData.hitAnimType; block and splatOnGround use None, and
	/// the heavier moves use Heavy.
	/// </summary>
	public enum HitAnimationTypes {

		LeftRight,
		Back,
		Grab,
		BossChainHit,
		None,
		Heavy,

	};

	public enum HitTypes {

		Hit,
		Miss,
		Blocked

	};
	#endregion

	#region Structs

	/// <summary>
	/// Pairs a move's parameters with a direction and a velocity to impose on the mover.
	/// </summary>
	public struct Movement {
		
		public MoveData moveData;
		public Vector3 forcedDirection;
		public Vector3 forcedVelocity;


	};

	/// <summary>
	/// Tuning record for one move. As a struct, every copy is independent, so a value returned by
	/// GetMoveData cannot change the stored entry. Any field a block in Awake does not assign keeps
	/// whatever the shared builder variable last held.
	/// </summary>
	public struct MoveData {
		
		public float damage;
		public float range;
		public float angle;
		public float advanceForce;
		public float chargeAdvanceForce;
		public float attackStartRange;
		public float hitPushForce;
		public float blockPushForce;
		/// <summary>
		/// One lock time per outcome named in the field; for example, attackOne uses 0.06, 0.08 and
		/// 0.16.
		/// </summary>
		public float whiffLockTime;
		public float hitLockTime;
		public float blockedLockTime;
		public MoveTypes moveType;
		public HitAnimationTypes hitAnimType;
		public CameraShakeManager.ShakeType shakeType;
		public bool canHitMultipleTargets;
		public bool unblockable;

		/// <summary>
		/// Clip names; moves without their own clips, such as block, grab, the throws and the
		/// splashes, store string.Empty.
		/// </summary>
		public string chargeAnim;
		public string attackAnim;
		public string returnAnim;

	
	};

	/// <summary>
	/// Event record for one hit: the attacker, the target, the direction and a copy of the move's
	/// data.
	/// </summary>
	public struct HitData{
		public Character hitByWho;
		public Character whoWasHit;
		public Vector3 hitDirection;
		public MoveData moveData;
		
	};

	#endregion 

	#region Movelist Data

	/// <summary>
	/// Populated only in Awake and read through GetMoveData; it is empty until Awake has run.
	/// </summary>
	protected Dictionary<MoveTypes, MoveData> movelist = new Dictionary<MoveTypes, MoveData>();
	
	/// <summary>
	/// Returns a copy of the entry. Any unregistered key, such as none, or any call made before
	/// Awake throws KeyNotFoundException.
	/// </summary>
	public MoveData GetMoveData(MoveTypes moveType){
		
		return movelist[moveType];
	}

	#endregion

	#region Unity Functions

	/// <summary>
	/// Each block mutates the same data variable and then calls Add. Add stores a copy, so later
	/// edits don't reach entries already stored. Adding the same moveType twice throws
	/// ArgumentException, so each type gets exactly one block.
	/// </summary>
	void Awake () {



		#region Normal attacks

		//first strike (left fist)
		MoveData data = new MoveData();

		// The new struct starts with every field at zero, null or the first enum value.
		// attackStartRange is first assigned at NPCPunchAttack, so it stays 0 for every player
		// move before that.
		data.damage = 20;
		data.range = 1.4f;
		data.angle = 45;
		data.advanceForce = 0.56f;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0;
		data.blockPushForce = 0;

		data.whiffLockTime = 0.06f;
		data.hitLockTime = 0.08f;
		data.blockedLockTime = 0.16f;
		
		data.moveType = MoveTypes.attackOne;
		data.attackAnim   = "AttackOne";
		data.chargeAnim   = "AttackOneCharge";
		data.returnAnim   = "AttackOneReturn";
		data.hitAnimType = HitAnimationTypes.LeftRight;
		data.canHitMultipleTargets = true;
		data.unblockable = false;

		data.shakeType =  CameraShakeManager.ShakeType.PlayerPunchedEnemy;
		
		// Stores a snapshot; the attackTwo edits below start from these attackOne values.
		movelist.Add(data.moveType, data);


		//second strike (Right fist)
		data.damage = 30;
		data.range = 1.4f;
		data.angle = 50.5f;
		data.advanceForce = 0.45f;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0;
		// Against attackOne, this raises damage from 20 to 30, the angle from 45 to 50.5 and the
		// blocked lock from 0.16 to 0.2.
		data.blockPushForce = 0.05f;

		data.whiffLockTime = 0.06f;
		data.hitLockTime = 0.1f;
		data.blockedLockTime = 0.2f;
		
		data.moveType = MoveTypes.attackTwo;
		data.attackAnim   = "AttackTwo";
		data.chargeAnim   = "AttackTwoCharge";
		data.returnAnim   = "AttackTwoReturn";
		data.hitAnimType = HitAnimationTypes.LeftRight;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerPunchedEnemy;
		
		movelist.Add(data.moveType, data);
		
		//======================================================

		//hook (left fist)
		data.damage = 50;
		data.range = 1.5f;
		data.angle = 55f;
		data.advanceForce = 0.62f;
		data.chargeAdvanceForce = 0;
		// The first normal attack that pushes on hit (0.62), paired with the Heavy reaction and
		// the strong shake.
		data.hitPushForce = 0.62f;
		data.blockPushForce = 0.1f;

		data.whiffLockTime = 0.06f;
		data.hitLockTime = 0.12f;
		data.blockedLockTime = 0.225f;
		
		data.moveType = MoveTypes.attackThree;
		data.attackAnim   = "AttackThree";
		data.chargeAnim   = "AttackThreeCharge";
		data.returnAnim   = "AttackThreeReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerPunchedEnemyStrong;
		movelist.Add(data.moveType, data);
		
		//======================================================
		
		#endregion

		#region Special moves

		//Spinning van damme
		data.damage = 80;
		data.range = 2.15f;
		data.angle = 95f;
		data.advanceForce = 0.78f;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0.75f;
		data.blockPushForce = 0.1f;

		data.whiffLockTime = 0.06f;
		data.hitLockTime = 0.12f;
		data.blockedLockTime = 0.225f;
		
		data.moveType = MoveTypes.specialMoveOne;
		data.attackAnim   = "SpecialMoveOne";
		data.chargeAnim   = "SpecialMoveOneCharge";
		data.returnAnim   = "SpecialMoveOneReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		// Both special moves are unblockable, unlike the three normal attacks.
		data.unblockable = true;
		
		data.shakeType =  CameraShakeManager.ShakeType.PlayerPunchedEnemy;
		
		movelist.Add(data.moveType, data);
		
		//======================================================
		
		
		//Spinning back kick

		data.damage = 60;
		data.range = 2.6f;
		// 360 is the widest angle in the table, shared only with BossDanceAttack, and advanceForce
		// 0 means this kick has no advance value.
		data.angle = 360f;
		data.advanceForce = 0;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0.72f;
		data.blockPushForce = 0.1f;

		data.whiffLockTime = 0.06f;
		data.hitLockTime = 0.12f;
		data.blockedLockTime = 0.225f;
		
		data.moveType = MoveTypes.specialMoveTwo;
		data.attackAnim   = "SpecialMoveTwo";
		data.chargeAnim   = "SpecialMoveTwoCharge";
		data.returnAnim   = "SpecialMoveTwoReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerPunchedEnemyStrong;
		movelist.Add(data.moveType, data);
		
		//======================================================
		
		#endregion

		#region Evade

		data.damage = 20;
		// Evade sets neither hitPushForce nor shakeType, so it stores 0.72 and
		// PlayerPunchedEnemyStrong from specialMoveTwo.
		data.range = 1.4f;
		data.angle = 50;
		data.advanceForce = 0.4f;
		data.blockPushForce = 0;
		data.chargeAdvanceForce = 0;
		
		data.whiffLockTime = 0.06f;
		data.hitLockTime = 0.17f;
		data.blockedLockTime = 0.19f;
		
		data.moveType = MoveTypes.evade;
		data.attackAnim   = "EvadeLeft";
		data.chargeAnim   = "EvadeLeftCharge";
		data.returnAnim   = "EvadeLeftReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		movelist.Add(data.moveType, data);
		//======================================================
		
		#endregion

		#region Block

		data.damage = 0;
		// Block zeroes reach, forces and locks but not hitPushForce or shakeType, so it stores
		// 0.72 and PlayerPunchedEnemyStrong, carried through from evade.
		data.range = 0;
		data.angle = 0;
		data.advanceForce = 0;
		data.chargeAdvanceForce = 0;
		data.blockPushForce = 0;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.block;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.None;
		data.canHitMultipleTargets = false;
		data.unblockable = false;
		movelist.Add(data.moveType, data);
		//======================================================
		
		#endregion

		#region Grab

		data.damage = 0;
		// Grab assigns shakeType but not hitPushForce, so it still holds 0.72.
		data.range = 1.5f;
		data.angle = 100;
		data.advanceForce = 0.28f;
		data.chargeAdvanceForce = 0;
		data.blockPushForce = 0;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.grab;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Grab;
		data.canHitMultipleTargets = false;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerPunchedEnemy;
		data.unblockable = true;
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region ThrowAnNPC

		data.damage = 20;
		// No shakeType is assigned here, so throwAnNPC keeps PlayerPunchedEnemy from grab.
		data.range = 1f;
		data.angle = 100;
		data.advanceForce = 0.28f;
		data.hitPushForce = 0.66f;
		data.chargeAdvanceForce = 0;
		data.blockPushForce = 0;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.throwAnNPC;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region ThrowBigObject

		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 65;
		data.range = 1;
		data.angle = 0;
		data.advanceForce = 0;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0.66f;
		// The big object pushes 0.66 on hit and 0.5 on block, against 0 and 0.1 for the small
		// object below.
		data.blockPushForce = 0.5f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.throwBigObject;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.HitByBigObject;
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region ThrowSmallObject
		
		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 50;
		data.range = 1;
		data.angle = 0;
		data.advanceForce = 0;
		data.chargeAdvanceForce = 0;
		// The small throw deals 50 damage with no hit push and is blockable, while the big one
		// deals 65, pushes and is unblockable.
		data.hitPushForce = 0.0f;
		data.blockPushForce = 0.1f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.throwSmallObject;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.LeftRight;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		data.shakeType =  CameraShakeManager.ShakeType.HitBySmallOBject;
		movelist.Add(data.moveType, data);

		#endregion

		#region NPC Move List

		#region NPC Punch Attack

		data.damage = 10;
		data.range = 1.45f;
		// From this entry on attackStartRange is set. For the punch it is 1.7, above its 1.45
		// range, and every later move that skips this field inherits the last value assigned.
		data.attackStartRange = 1.7f;
		data.angle = 45;
		data.advanceForce = 0.88f;
		// The first nonzero chargeAdvanceForce, 0.26; NPCSplash does not set it, so it inherits
		// 0.26.
		data.chargeAdvanceForce = 0.26f;
		data.blockPushForce = 0.3f;
		data.hitPushForce = 0.35f;

		data.whiffLockTime = 0.08f;
		data.hitLockTime = 0.12f;
		data.blockedLockTime = 0.19f;

		data.moveType = MoveTypes.NPCPunchAttack;
		data.chargeAnim   = "NPCPunchCharge";
		data.attackAnim   = "NPCPunchAttack";
		data.returnAnim   = "NPCPunchReturn";
		data.hitAnimType = HitAnimationTypes.LeftRight;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerIsHitByPunch;
		movelist.Add(data.moveType, data);

		#endregion

		#region NPC Splaying on ground
		
		//range is actually the distancef the object will go
		//so bigger range = farther thrown
		data.damage = 20;
		// NPCSplash leaves attackStartRange and chargeAdvanceForce unset, so it stores 1.7 and
		// 0.26 from the punch.
		data.range = 1;
		data.angle = 45;
		data.advanceForce = 0;
		data.blockPushForce = 0;
		data.hitPushForce = 0.65f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.NPCSplash;
		data.chargeAnim   = string.Empty;
		data.attackAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerIsHitByPunch;
		movelist.Add(data.moveType, data);
		
		#endregion

		#region NPC PunchGrab

		data.damage = 0;
		// The grab attack starts at 1.3 and reaches 1.25, shorter than the punch's 1.45, and it
		// deals no damage.
		data.range = 1.25f;
		data.attackStartRange = 1.3f;
		data.angle = 45;
		data.advanceForce = 0.85f;
		data.chargeAdvanceForce = 0.25f;
		data.blockPushForce = 0;
		data.hitPushForce = 0f;
		
		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;

		data.moveType = MoveTypes.NPCGrabAttack;
		data.chargeAnim   = string.Empty;
		data.attackAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Grab;
		data.canHitMultipleTargets = false;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerIsHitByPunch;
		movelist.Add(data.moveType, data);
		
		#endregion

		#region NPC Grab item

		// No shakeType is assigned here, so NPCGrabItem keeps PlayerIsHitByPunch from
		// NPCGrabAttack.
		data.damage = 0;
		data.range = 1.7f;
		data.attackStartRange = 1.7f;
		data.angle = 45;
		data.advanceForce = 0.85f;
		data.chargeAdvanceForce = 0.25f;
		data.blockPushForce = 0;
		data.hitPushForce = 0f;
		
		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;

		data.moveType = MoveTypes.NPCGrabItem;
		data.chargeAnim   = string.Empty;
		data.attackAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Grab;
		data.canHitMultipleTargets = false;
		data.unblockable = true;
		movelist.Add(data.moveType, data);

		#endregion

		#region NPC Throwing big object

		data.damage = 20;
		data.range = 1.7f;
		// NPC throws start at 2 with ranges of 1.7 and 1.65, while the player's throw entries use
		// range 1.
		data.attackStartRange = 2f;
		data.angle = 0;
		data.advanceForce = 0;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0.66f;
		data.blockPushForce = 0.5f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.NPCThrowBigObject;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		data.shakeType =  CameraShakeManager.ShakeType.HitByBigObject;
		movelist.Add(data.moveType, data);
		//======================================================

		#endregion

		#region NPC Throwing small object

		data.damage = 20;
		data.range = 1.65f;
		data.attackStartRange = 2f;
		data.angle = 0;
		data.advanceForce = 0;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0.0f;
		data.blockPushForce = 0.1f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.NPCThrowSmallObject;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.LeftRight;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerIsHitByPunch;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		movelist.Add(data.moveType, data);
		//======================================================

		#endregion

		#endregion

		#region Nemesis and Boss moves

		#region Splat on the ground
		
		data.damage = 35;
		// splatOnGround sets neither hitPushForce nor attackStartRange, so it stores 0 and 2 from
		// NPCThrowSmallObject.
		data.range = 0;
		data.angle = 0;
		data.advanceForce = 0;
		data.chargeAdvanceForce = 0;
		data.blockPushForce = 0.0f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.splatOnGround;
		data.attackAnim   = string.Empty;
		data.chargeAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.None;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerIsHitByPunch;
		data.canHitMultipleTargets = false;
		data.unblockable = true;
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region Boss Chain attack
		
		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 20;
		data.range = 2.85f;
		data.attackStartRange = 2.5f;
		data.angle = 45;
		data.advanceForce = 0.5f;
		data.chargeAdvanceForce = 0;
		// 3.7 is the largest hitPushForce in the table; no player move exceeds 0.75.
		data.hitPushForce = 3.7f;
		data.blockPushForce = 0.3f;
		
		// Boss locks are long: a whiff holds 0.3 and a block 0.6, against 0.06 and at most 0.225
		// for player attacks.
		data.whiffLockTime = 0.3f;
		data.hitLockTime = 0.17f;
		data.blockedLockTime = 0.6f;
		
		data.moveType = MoveTypes.BossChainAttack;
		data.chargeAnim   = "BossChainCharge";
		data.attackAnim   = "BossChain";
		data.returnAnim   = "BossChainReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.ObjectCrashedBig;
		
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region Boss Tornado attack

		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 20;
		// Here range 1.9 is below the 2.6 start range, whereas the chain attack's 2.85 range
		// exceeds its 2.5 start.
		data.range = 1.9f;
		data.attackStartRange = 2.6f;
		data.angle = 180;
		data.advanceForce = 2.4f;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0.0f;
		data.blockPushForce = 0.3f;

		data.whiffLockTime = 0.3f;
		data.hitLockTime = 0.17f;
		data.blockedLockTime = 0.6f;
		
		data.moveType = MoveTypes.BossTornadoAttack;
		data.chargeAnim   = "BossTornadoCharge";
		data.attackAnim   = "BossTornadoToLoop";
		data.returnAnim   = "BossTornadoReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.ObjectCrashedBig;
		
		movelist.Add(data.moveType, data);
		//======================================================
		
		#endregion

		#region Boss Ram attack

		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 20;
		data.range = 3.9f;
		data.attackStartRange = 2.7f;
		data.angle = 180;
		// 6.3 is the largest advanceForce in the table, paired with the longest range, 3.9.
		data.advanceForce = 6.3f;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0.0f;
		data.blockPushForce = 0.3f;

		data.whiffLockTime = 0.3f;
		data.hitLockTime = 0.17f;
		data.blockedLockTime = 0.6f;
		
		data.moveType = MoveTypes.BossRamAttack;
		data.chargeAnim   = "BossRamCharge";
		data.attackAnim   = "BossRamToLoop";
		data.returnAnim   = "BossRamReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.ObjectCrashedBig;
		
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region Boss axe attack
		
		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 20;
		data.range = 1.7f;
		data.attackStartRange = 2.2f;
		data.angle = 45;
		data.advanceForce = 1.4f;
		data.chargeAdvanceForce = 0.15f;
		data.hitPushForce = 1f;
		data.blockPushForce = 0.7f;

		// The only Boss move left blockable; its whiff and blocked locks are 0 while a hit still
		// locks for 0.17.
		data.whiffLockTime = 0;
		data.hitLockTime = 0.17f;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.BossAxeAttack;
		data.chargeAnim   = "BossAxeCharge";
		data.attackAnim   = "BossAxe";
		data.returnAnim   = "BossAxeReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = false;
		data.shakeType =  CameraShakeManager.ShakeType.ObjectCrashedBig;
		
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region Boss dance attack
		
		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 20;
		// Range 0 with attackStartRange 5, the largest start range in the table, and no push or
		// locks at all.
		data.range = 0;
		data.attackStartRange = 5f;
		data.angle = 360;
		data.advanceForce = 0f;
		data.chargeAdvanceForce = 0;
		data.hitPushForce = 0f;
		data.blockPushForce = 0f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.BossDanceAttack;
		data.chargeAnim   = "BossDanceCharge";
		data.attackAnim   = "BossDanceLoop";
		data.returnAnim   = "BossDanceReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.ObjectCrashedBig;
		
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region Boss slam attack

		//range is actually the distance the object will go
		//so bigger range = farther thrown
		data.damage = 20;
		data.range = 2.85f;
		data.attackStartRange = 2.7f;
		data.angle = 45;
		data.advanceForce = 1.6f;
		// The only negative chargeAdvanceForce in the table. RadialSplash and TimeOut do not set
		// this field, so they inherit -0.5, along with attackStartRange 2.7.
		data.chargeAdvanceForce = -0.5f;
		data.hitPushForce = 3f;
		data.blockPushForce = 0f;
		
		data.whiffLockTime = 0.3f;
		data.hitLockTime = 0.17f;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.BossSlamAttack;
		data.chargeAnim   = "BossSlamCharge";
		data.attackAnim   = "BossSlam";
		data.returnAnim   = "BossSlamReturn";
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.ObjectCrashedBig;
		
		movelist.Add(data.moveType, data);
		//======================================================
		#endregion

		#region RadialSplash
		
		data.damage = 20;
		// RadialSplash matches NPCSplash in range, angle and clips but pushes 1.7 instead of 0.65.
		data.range = 1;
		data.angle = 45;
		data.advanceForce = 0;
		data.hitPushForce = 1.7f;
		data.blockPushForce = 0.0f;

		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.RadialSplash;
		data.chargeAnim   = string.Empty;
		data.attackAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = true;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerIsHitByPunch;
		movelist.Add(data.moveType, data);
		//======================================================

		//======================================================

		
		#endregion

		data.damage = 100;
		// TimeOut deals 100, the most damage in the table. Apart from damage,
		// canHitMultipleTargets and shakeType, it repeats RadialSplash's values.
		data.range = 1;
		data.angle = 45;
		data.advanceForce = 0;
		data.hitPushForce = 1.7f;
		data.blockPushForce = 0.0f;
		
		data.whiffLockTime = 0;
		data.hitLockTime = 0;
		data.blockedLockTime = 0;
		
		data.moveType = MoveTypes.TimeOut;
		data.chargeAnim   = string.Empty;
		data.attackAnim   = string.Empty;
		data.returnAnim   = string.Empty;
		data.hitAnimType = HitAnimationTypes.Heavy;
		data.canHitMultipleTargets = false;
		data.unblockable = true;
		data.shakeType =  CameraShakeManager.ShakeType.PlayerPunchedEnemy;
		movelist.Add(data.moveType, data);

		#endregion
	}


	void Start () {

	
	}
	

	void Update () {
	
	}
	#endregion
}
