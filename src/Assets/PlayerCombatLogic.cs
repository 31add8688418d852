using UnityEngine;
using System.Collections.Generic;

// Combat logic of the player and of the npcs.
public class PlayerCombatLogic : MonoBehaviour 
{	
	// PlayerInputs script reference
	protected PlayerInputs inputs;
	
	// The animations component
	protected BaseAnimations animComp;
	
	// Controls the player physics
	protected PlayerKinematics kinematics;
	
	// movelist manager script ref
	protected MovelistManager movelistManager;
	protected CameraShakeManager cameraShakeManager;	
	protected NPCsManager npcsManager;
	protected Character character; // script ref
	protected Character humanPlayerRef; // only used by the NPCs
	protected NPC_AI_Behaviour npcAIBehaviour; // only used by the NPCs
	protected ObjectsManager objectsManager;
	
	protected RageController rageCtrl;
	
	// Flag indicating when we're able to rotate the player model
	protected bool canTurn;
	
	// The speed vector of the player, in local space
	protected Vector3 playerVelocity = Vector3.zero;
	
	// The speed vector to override the inputed one (for impacts from behind)
	protected Vector3 forcedVelocity = Vector3.zero;
	
	// type of hit ( hit or blocked )
	protected MovelistManager.HitTypes currentHitType = MovelistManager.HitTypes.Miss;
	
	// read-only accessors
	public bool CanTurn { get { return canTurn; } }
	public Vector3 PlayerVelocity { get { return playerVelocity; } }
	public MovelistManager.HitTypes CurrentHitType { get { return currentHitType; } }
	
	// called at the end of the attack animation
	// checks if we need to inflict damages (or play special behaviours)
	private void OnCalculateAttackResult()
	{		
		// current movement being executed
		MovelistManager.Movement currentMovement = character.PrevMovement;
		
		// range and angle
		float range = currentMovement.moveData.range;
		float angle = currentMovement.moveData.angle;
		
		// special move target boolean
		bool isSpecialMove = (currentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveOne ||
								currentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveTwo);
		
		// Reset before every evaluation. Past this point Blocked is sticky: once any target
		// blocks, later hits and objects never turn it back into Hit.
		currentHitType = MovelistManager.HitTypes.Miss;
		
		// if it's the big boss special move
		if(currentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveTwo)
		{
			// Only the second special move ends the rage animation and triggers the big boss
			// camera shake, whether or not anything is hit.
			rageCtrl.SendMessage( "OnRageAnimationFinished" );
			cameraShakeManager.SendMessage("OnCameraFixedShake", CameraShakeManager.ShakeType.BigBossShake );
		}
		
		// Single-target moves resolve here and return. The bottle catch, flagged when the grab
		// started, takes priority over characters, and characters take priority over other
		// objects.
		if(!currentMovement.moveData.canHitMultipleTargets)
		{			
			if ( character.TryToCatchBottle == true )
			{				
				SAB2_Object closerBottle = objectsManager.GetCloserBottle( currentMovement.moveData.range,character );

				if ( closerBottle != null )
				{
					// hasGrabbedObject should be a character script message
					// but this way we can re-use the existing code
					transform.gameObject.SendMessage( "OnNotifyHasGrabbedObject", closerBottle );
				}
			}
			else
			{
				// Picks the candidate with the smallest angle to our facing, not the nearest one.
				Character closerNpc = GetCloserNPCInRange(currentMovement.moveData.range, currentMovement.moveData.angle, currentMovement.moveData);
				
				// notify that we hit it
				if(closerNpc != null)
				{
					// create the hit data struct
					MovelistManager.HitData hitData = new MovelistManager.HitData();				
					hitData.moveData = currentMovement.moveData;
					hitData.hitByWho = character;
					hitData.whoWasHit = closerNpc;
					hitData.hitDirection = (closerNpc.transform.position - character.transform.position).normalized;
				
					// send a message to the npc that was hit
					closerNpc.gameObject.SendMessage( "OnNotifyHit", hitData );
					
					// if its a grab, we also notify back
					if(currentMovement.moveData.moveType == MovelistManager.MoveTypes.grab)
					{
						// SendMessage runs synchronously, so the target has already handled
						// OnNotifyHit when we are told about the grab.
						transform.gameObject.SendMessage( "OnNotifyHasGrabbed", hitData );
					}
				}
				else
				{
					SAB2_Object closerObjet = objectsManager.GetCloserActiveObjectInRange( currentMovement.moveData.range,
																		currentMovement.moveData.angle,
																		character,
																		false );

					if ( closerObjet != null )
					{
						transform.gameObject.SendMessage( "OnNotifyHasGrabbedObject", closerObjet );
					}
					
				}
			}
			
			return;
		}
		
		// Iterating a copy lets message handlers change the manager's list without invalidating
		// this loop.
		List<Character> activeNpcs = new List<Character>(npcsManager.ActiveNpcs);
		
		// iterate over active npcs
		foreach(Character npc in activeNpcs)
		{			
			// cannot hit Characters in the hit safe state
			bool cannotHit;
			// Special moves ignore whether the target is attacking but skip pianists. Normal moves
			// skip attacking targets unless they are the big boss.
			if(isSpecialMove)
				cannotHit = npc.IsHeavyHitSafe || npc.IsGrabbed || npc.IsDead || npc.IsPianist || npc.IsGirl;
			else
				cannotHit = npc.IsHeavyHitSafe || (npc.IsAttacking&& !npc.IsBigBoss) || npc.IsGrabbed || npc.IsDead || npc.IsGirl;
				
			float finalRange = range; 
			// The big boss gets extra reach, so a 1.5 range reaches it at 1.7.
			if(npc.IsBigBoss)
				finalRange += 0.2f;			
			
			if(cannotHit || npc.distanceToPlayer > finalRange)
				continue;
				
			Vector3 toTarget = (npc.transform.position-character.transform.position).normalized;
			float angleToTarget = Vector3.Angle(transform.forward,toTarget);
			
			// Targets nearer than 0.5 are hit whatever their angle.
			if(angleToTarget <= angle || npc.distanceToPlayer < 0.5f)
			{
				// create the hit data struct
				MovelistManager.HitData hitData = new MovelistManager.HitData();				
				hitData.moveData = currentMovement.moveData;
				hitData.hitByWho = character;
				hitData.whoWasHit = npc;
				hitData.hitDirection = toTarget;
				
				// send a message to the npc that was hit
				if(npc.IsBlocking && !currentMovement.moveData.unblockable)
				{
					currentHitType = MovelistManager.HitTypes.Blocked;
					npc.gameObject.SendMessage( "OnNotifyHasBlocked", hitData );
				}
				else
				{
					// unless something blocked, count it as a hit
					if ( currentHitType != MovelistManager.HitTypes.Blocked )
					{
						currentHitType = MovelistManager.HitTypes.Hit;
					}
					// send hit message
					npc.gameObject.SendMessage( "OnNotifyHit", hitData );
				}
				
				
				// The first special move stops at the first target it reaches in list order.
				if(currentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveOne)
					break;
			}
		}
			
		// Objects are checked after characters. A found object can turn Miss into Hit but never
		// overrides Blocked.
		bool foundObject = objectsManager.CheckAttack( currentMovement ,transform.position );
		if ( foundObject && currentHitType != MovelistManager.HitTypes.Blocked )
		{
			currentHitType = MovelistManager.HitTypes.Hit;
		}
		
		// A complete miss still gives 2 rage. DontRequireReceiver avoids an error when nothing
		// handles AddToRage.
		if (currentHitType == MovelistManager.HitTypes.Miss)
			gameObject.SendMessage("AddToRage", 2, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// NPC version. An object target returns early. A character target is resolved first, then the
	/// human player is always checked too, so one swing can reach both.
	/// </summary>
	private void OnCalculateAttackResultNPC() 
	{
		// current movement being executed
		MovelistManager.MoveData chosenMoveData = character.PrevMovement.moveData;
		
		// range and angle
		float range = chosenMoveData.range;
		float angle = chosenMoveData.angle;
		
		Target currentTarget = npcAIBehaviour.CurrentTarget;
		if(currentTarget == null)
			return;
		
		currentHitType = MovelistManager.HitTypes.Miss;

		// object case
		if(!currentTarget.IsACharacter)
		{
			SAB2_Object target = currentTarget.GetComponent<SAB2_Object>();
			
			// The object must still be idle when the attack lands. Otherwise the AI is told it
			// lost its aim and nothing is grabbed.
			if(target == null || target.objectState != SAB2_Object.ObjectStates.idle)
			{
				Debug.Log("ERROR TARGET IS NOT IDLE ANYMORE");
				SendMessage("OnAimedObjectLost");
				return;
			}
			
			transform.gameObject.SendMessage( "OnNotifyHasGrabbedObject", target );
			return;
		}
		else
			// negative character target case
			if(!currentTarget.IsHumanPlayer)
			{		
				float targetRange = range;
				
				if(currentTarget.IsACharacter && currentTarget.CharacterRef.IsPianist)
					targetRange += targetRange * 17 / 100f;
				
				// fix for the bigboss
				if(currentTarget.CharacterRef.IsBigBoss)
					targetRange += 0.2f;
				
				if(character.distanceFromTarget <= targetRange)
				{
					// create the hit data struct
					MovelistManager.HitData hitData = new MovelistManager.HitData();				
					hitData.moveData = chosenMoveData;				
					hitData.hitByWho = character;
					hitData.hitDirection = character.ToTargetDir;
					hitData.whoWasHit = currentTarget.CharacterRef;
					
					// send a message to the npc that was hit
					if(currentTarget.CharacterRef.IsBlocking && !chosenMoveData.unblockable)
					{
						currentHitType = MovelistManager.HitTypes.Blocked;
						currentTarget.gameObject.SendMessage( "OnNotifyHasBlocked", hitData );
					}
					else
					{
						currentHitType = MovelistManager.HitTypes.Hit;
						currentTarget.gameObject.SendMessage( "OnNotifyHit", hitData );
						
						// check if we grabbed the girl
						if((hitData.moveData.moveType == MovelistManager.MoveTypes.NPCGrabAttack) && currentTarget.IsACharacter && currentTarget.CharacterRef.IsGirl)
						{
							// Counts as a grab only if, after OnNotifyHit ran synchronously, the
							// girl ended up grabbed by this character.
							if(currentTarget.CharacterRef.IsGrabbed && currentTarget.CharacterRef.grabbedBy == character)
							{
								transform.gameObject.SendMessage( "OnNotifyHasGrabbed", hitData );	
							}
							else
								Debug.Log("MISSED GIRL DURING GRAB");
						}
					}
				}
			}
		
		// player case		
		
		bool cannotHitPlayer = humanPlayerRef.IsHeavyHitSafe || humanPlayerRef.IsDoingSpecialMove || chosenMoveData.moveType == MovelistManager.MoveTypes.NPCGrabAttack;
		
		// The player gets a 20% wider angle than other targets: a 60 degree move accepts up to 72
		// degrees.
		if(!cannotHitPlayer && character.DistanceFromPlayer <= range && character.AngleToPlayer <= angle*1.2f && chosenMoveData.moveType != MovelistManager.MoveTypes.NPCGrabItem )
		{			
			// create the hit data struct
			MovelistManager.HitData hitData = new MovelistManager.HitData();				
			hitData.moveData = character.PrevMovement.moveData;
			hitData.hitByWho = character;
			hitData.whoWasHit = humanPlayerRef;
			hitData.hitDirection = (humanPlayerRef.transform.position-character.transform.position).normalized;
			
			// send a message to the npc that was hit
			if(humanPlayerRef.IsBlocking && !hitData.moveData.unblockable)
			{
				currentHitType = MovelistManager.HitTypes.Blocked;
				humanPlayerRef.gameObject.SendMessage( "OnNotifyHasBlocked", hitData );
			}
			else
			{
				// Keeps a Blocked result from the character target checked above.
				if ( currentHitType != MovelistManager.HitTypes.Blocked )
				{
					currentHitType = MovelistManager.HitTypes.Hit;
				}
				
				humanPlayerRef.gameObject.SendMessage( "OnNotifyHit", hitData );
				
				// if its a grab, we also notify back
				if ( hitData.moveData.moveType == MovelistManager.MoveTypes.NPCGrabAttack )
				{
					transform.gameObject.SendMessage( "OnNotifyHasGrabbed", hitData );
				}
			}
		}		
	}
	
	// a thrown char has hit its target
	// check if we have splashed other characters
	private void CheckSplashDamage(Character thrownCharacter)
	{
		// splash hit data
		MovelistManager.Movement splashData = new MovelistManager.Movement();
		splashData.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCSplash);
		
		List<Character> activeNpcs = new List<Character>(npcsManager.ActiveNpcs);
		
		// The human player becomes a candidate only when someone other than the player was thrown.
		if(!thrownCharacter.IsHumanPlayer)
			activeNpcs.Add(humanPlayerRef);
		
		// iterate over the characters
		foreach(Character character in activeNpcs)
		{			
			bool wontHit = character.IsHeavyHitSafe || character.IsGrabbed ||	// cannot hit Characters in the hit safe state
							thrownCharacter.LastHitData.hitByWho == character;	// or the guy who threw it
			
			if(wontHit)
				continue;
			
			Vector3 toTarget = character.transform.position - thrownCharacter.transform.position;
			
			float distance = toTarget.magnitude;
			toTarget.Normalize();
			
			if(distance > splashData.moveData.range)
				continue;
				
			// The cone is centred on the thrown character's backward direction. The test is
			// strict, so a target exactly on the edge is missed.
			float angleToTarget = Vector3.Angle(-thrownCharacter.transform.forward,toTarget);
			if(angleToTarget < splashData.moveData.angle)
			{
				// create the hit data struct
				MovelistManager.HitData hitData = new MovelistManager.HitData();
				hitData.moveData = splashData.moveData;
				hitData.hitByWho = thrownCharacter.LastHitData.hitByWho;
				hitData.whoWasHit = character;
				hitData.hitDirection = thrownCharacter.ForcedVelocity.normalized;
				
				character.gameObject.SendMessage( "OnNotifyHit", hitData );
			}
		}
		
		// send the message to check on objects
		objectsManager.SendMessage("OnNotifySplashDamage", thrownCharacter.transform.position);
	}
	
	private void CheckObjectSplashDamage(SAB2_Object	thrownObject)
	{
		// splash hit data
		MovelistManager.Movement splashData = new MovelistManager.Movement();
		
		// The move data depends on who threw the object (player or NPC) and on whether it is a
		// bottle (small) or anything else (big).
		if(thrownObject.GrabbedBy.IsHumanPlayer)
		{
			if(thrownObject.objectType == SAB2_Object.ObjectTypes.bottle)
				splashData.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.throwSmallObject);
			else
				splashData.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.throwBigObject);
		}
		else
		{
			if(thrownObject.objectType == SAB2_Object.ObjectTypes.bottle)
				splashData.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCThrowSmallObject);
			else
				splashData.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCThrowBigObject);
		}
		
		List<Character> activeNpcs = new List<Character>(npcsManager.ActiveNpcs);
		
		if(!thrownObject.GrabbedBy.IsHumanPlayer)
			activeNpcs.Add(humanPlayerRef);
		
		Vector3 hitPos = thrownObject.transform.position;
		
		// iterate over the characters
		foreach(Character character in activeNpcs)
		{			
			bool wontHit = character.IsHeavyHitSafe || character.IsGrabbed ||	// cannot hit Characters in the hit safe state
							thrownObject.GrabbedBy == character;			// or the guy who threw it
			
			if(wontHit)
				continue;
			
			// Measures from the object's ground point, so an object still in the air is treated as
			// if it were on the floor.
			hitPos.y = 0;
			Vector3 toTarget = character.transform.position - hitPos;
			
			float distance = toTarget.magnitude;
			toTarget.Normalize();

			float rad = thrownObject.Radius;

			// extend the radius for proximity hit (head on collision)
			float headCollisionDistance = (character.transform.position - thrownObject.GrabbedBy.transform.position).magnitude;
			// Targets within 1.0 of the thrower get a wider radius: 0.8 becomes 1.36.
			if(headCollisionDistance < 1.0f)
				rad *= 1.7f;
				
			
			if(distance > rad)
				continue;
			
			// create the hit data struct
			MovelistManager.HitData hitData = new MovelistManager.HitData();
			hitData.moveData = splashData.moveData;
			hitData.hitByWho = thrownObject.GrabbedBy;
			hitData.whoWasHit = character;
			hitData.hitDirection = thrownObject.LaunchDir;
			
			Debug.Log("QUI" + character.IsBlocking + "unblocka" + splashData.moveData.moveType);
				
			if(character.IsBlocking && !splashData.moveData.unblockable)
				character.gameObject.SendMessage( "OnNotifyHasBlocked", hitData );
			else
				character.gameObject.SendMessage( "OnNotifyHit", hitData );
			
			// Sent once for each character reached, so a throw that hits three characters sends it
			// three times.
			thrownObject.SendMessage("OnNotifyHasHit");
		}
		
		// Only non-bottle objects splash onto other objects.
		if(thrownObject.objectType != SAB2_Object.ObjectTypes.bottle)
			// send the message to check on objects
			objectsManager.SendMessage("OnNotifySplashDamage", thrownObject.transform.position);
	}
	
	/// <summary>
	/// Checks only this component's own character against the cloud, with a fixed radius of 1.65
	/// and no attacker.
	/// </summary>
	private void OnShamanCloudAttack(Vector3 cloudPosition)
	{
		bool wontHit = character.IsHeavyHit || character.IsHeavyHitReturn || character.IsGrabbed || character.IsDead;
		
		if(wontHit)
			return;
		
		Vector3 toTarget = character.transform.position - cloudPosition;
			
		float distance = toTarget.magnitude;
		toTarget.Normalize();
		
		if(distance < 1.65f)
		{
			MovelistManager.Movement splashData = new MovelistManager.Movement();
			splashData.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.RadialSplash);
		
			// create the hit data struct
			MovelistManager.HitData hitData = new MovelistManager.HitData();
			hitData.moveData = splashData.moveData;
			hitData.hitByWho = null;
			hitData.whoWasHit = character;
			hitData.hitDirection = toTarget;
			
			character.gameObject.SendMessage( "OnNotifyHit", hitData );
			
		}
	}
	
	// called when a bottle hits something
	public void CheckRadialDamage(Vector3	impactPos, float radius, Character whoMadeIt, float damageToPlayer, float damageToNpcs)
	{
		List<Character> activeChars = new List<Character>(npcsManager.ActiveNpcs);
		// The human player is always a candidate here, unless it is the one who made the impact.
		activeChars.Add(humanPlayerRef);
		
		impactPos.y = 0;
		
		// radial damage message		
		MovelistManager.Movement radialData = new MovelistManager.Movement();
		radialData.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.RadialSplash);
		
		foreach(Character character in activeChars)
		{			
			bool wontHit = character.IsHeavyHit || character.IsHeavyHitReturn || character.IsGrabbed ||	// cannot hit Characters in the hit safe state
							whoMadeIt == character;													// or the guy who threw it
			
			if(wontHit)
				continue;
			
			Vector3 toTarget = character.transform.position - impactPos;
			
			// Both points are flattened, so the radius is a horizontal distance. The test at 480
			// includes the edge.
			toTarget.y = 0;
			
			float distance = toTarget.magnitude;
			toTarget.Normalize();
			
			if(distance <= radius)
			{
				// create the hit data struct
				MovelistManager.HitData hitData = new MovelistManager.HitData();
				hitData.moveData = radialData.moveData;
				hitData.hitByWho = whoMadeIt;
				hitData.whoWasHit = character;
				
				// Pushes along the thrower's facing when there is one, otherwise outward from the
				// impact point.
				if(whoMadeIt != null)
					hitData.hitDirection = whoMadeIt.transform.forward;
				else
					hitData.hitDirection = toTarget;
				
				character.gameObject.SendMessage( "OnNotifyHit", hitData );
			}
		}
		
		objectsManager.OnNotifySplashDamageRadial(impactPos, radius);
	}
	
	void Awake()
	{
		inputs = gameObject.GetComponent<PlayerInputs>();
		animComp = gameObject.GetComponent<BaseAnimations>();
		kinematics = gameObject.GetComponent<PlayerKinematics>();
		npcAIBehaviour = gameObject.GetComponent<NPC_AI_Behaviour>();
		// Requires objects tagged NPCsManager, Player and ObjectsManager with these components. A
		// missing tag makes Awake throw.
		npcsManager = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<NPCsManager>();
		character = gameObject.GetComponent<Character>();
		humanPlayerRef = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
		objectsManager = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>();
		
		rageCtrl = gameObject.GetComponent<RageController>();
	}
	
	void Start()
	{
		// reference for the movelist manager
		movelistManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<MovelistManager>();
		cameraShakeManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShakeManager>();
	}
	
	void UpdateCanTurn()
	{
		bool isEndOfAttack = animComp.IsEndOfAttack();
		
		canTurn = animComp.IsIdle() || animComp.IsRunning() || isEndOfAttack;
	}
	
	// look for the closer npc in range (optimized by using the angle within the distance range)
	protected Character GetCloserNPCInRange( float range, float angle, MovelistManager.MoveData moveData )
	{
		// list of valid npcs
		List<Character> npcsInRange = new List<Character>();
		Character closerNpc = null;
		
		// forcing physical attacks only to hit npc cowboys since
		// they can avoid attacks and we can confuse the player about being hit or not
		
		bool excludeGirls = !(moveData.moveType == MovelistManager.MoveTypes.grab) || character.IsHumanPlayer;
				
        foreach(Character npcTmp in npcsManager.ActiveNpcs)
		{
			bool cannotGrab = moveData.moveType == MovelistManager.MoveTypes.grab && !npcTmp.CanBeGrabbed;
			// Range is measured with distanceToPlayer, not distance to this transform.
			bool tooFar = npcTmp.distanceToPlayer > range;
			
			if(cannotGrab || tooFar || npcTmp.IsHeavyHitSafe|| npcTmp.IsGrabbed || npcTmp.IsDead || npcTmp.IsPianist || ( npcTmp.IsGirl && excludeGirls ))
				continue;
			
			npcsInRange.Add(npcTmp);
		}
		
		// Starting at the limit angle rejects anything wider. An equal angle replaces the earlier
		// pick, so ties go to the later NPC in the list.
		float lastAngle = angle;
		foreach(Character npc in npcsInRange)
		{
			Vector3	toTarget = npc.transform.position - transform.position;
			float currAngle = Vector3.Angle(toTarget, transform.forward);
			
			if( currAngle <= lastAngle )
			{
				closerNpc = npc;
				lastAngle = currAngle;
			}
		}
		
		return closerNpc;
	}
	
	public Character GetCloserNPC( Character fromNpc )
	{
		Character closerNpc = null;
		
		List<Character> npcsInRange = new List<Character>();
		
		// Nordists and Sudists target each other. Any other class leaves Player, which disables
		// the faction filter. A dead human player also disables it.
		Character.CharacterClasses enemyClass = Character.CharacterClasses.Player;
		if(fromNpc.characterClass == Character.CharacterClasses.Nordist)
			enemyClass = Character.CharacterClasses.Sudist;
		
		if(fromNpc.characterClass == Character.CharacterClasses.Sudist)
			enemyClass = Character.CharacterClasses.Nordist;
		
		foreach(Character npc in npcsManager.ActiveNpcs)
		{
			bool isNotEnemyFaction = npc.characterClass != enemyClass && enemyClass != Character.CharacterClasses.Player && !humanPlayerRef.IsDead;
			
			if((npc.IsGrabbed && npc.myGrabbableItem == fromNpc.grabbedRef) ||
				(npc == fromNpc || npc.IsDead || npc.IsEntrance || npc.IsPianist || isNotEnemyFaction))
				continue;
			
			npcsInRange.Add(npc);
		}
		
		Vector3	toTarget;
		// NPCs 10000 or more away are never picked. With no candidate the human player is
		// returned.
		float lastDist = 10000;
		
		foreach(Character npc in npcsInRange)
		{
			toTarget = npc.transform.position - transform.position;
			toTarget.y = 0;
			
			float dist = toTarget.magnitude;
			if(dist < lastDist)
			{
				lastDist = dist;
				closerNpc = npc;
			}
				
		}
		
		if(closerNpc == null)
		{
			Debug.Log("NO NPCS AVAILABLE");
			return humanPlayerRef;
		}
		
		return closerNpc;
	}
	
	public Character GetRandomNPC(Character fromNpc)
	{
		Character randomNpc = null;
		
		List<Character> npcsInRange = new List<Character>();
		
		foreach(Character npc in npcsManager.ActiveNpcs)
		{
			if((npc.IsGrabbed && npc.myGrabbableItem == fromNpc.grabbedRef) ||
				(npc == fromNpc || npc.IsDead || npc.IsEntrance || npc.IsPianist || npc.IsGrabbingAGirl || npc.IsGirl))
				continue;
			
			npcsInRange.Add(npc);
		}
		
		if(npcsInRange.Count > 0)
		{
			// Random.Range with ints excludes 1000, giving 0 to 999. With 3 candidates the index
			// is 0, 1 or 2.
			int randomNpcIndex = Random.Range(0, 1000) % npcsInRange.Count;
			
			randomNpc = npcsInRange[randomNpcIndex];
		}
		else
			randomNpc = humanPlayerRef;
		
		return randomNpc;
	}	
	
	protected SAB2_Object GetCloserObjectInRange( float range, float angle, MovelistManager.MoveData moveData )
	{
		return null;
	}
		
	protected bool HandleAttacks()
	{
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		// The first attack must be pressed within 0.15 s. A combo follow-up accepts 0.22 s.
		bool pressedAttackButton = ( time - inputs.xPressTime ) < 0.15f;
		bool pressedAttacKButtonForAttack2 = ( time - inputs.xPressTime ) < 0.22f;
		
		// attack 2 or attack 3?
		bool canAttack2 = ( animComp.IsAttackReturn()  &&
							animComp.ActionTaken() &&
							(character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.attackOne ||
							character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.attackTwo) );
										
		bool canAttack = ( animComp.IsIdle() ||
							animComp.IsRunning() ||
							canAttack2 ) && 
							!character.IsGrabbingSomething; // we can't attack if we're still holding a girl or a throwable
		
		// combo attacks get a longer input window
		bool pressedAttack = canAttack2 ? pressedAttacKButtonForAttack2 : pressedAttackButton;
							
		// attack move
		if( pressedAttack && canAttack )
		{
			MovelistManager.Movement mm = new MovelistManager.Movement();
			// to enforce the player direction
			mm.forcedDirection = inputs.prevDirection;
			
	
			// Only the first attack auto-aims, toward an NPC within 1.9 and 100 degrees, else an
			// object within 1.5 and 90 degrees. Combo hits keep the current direction.
			if ( !canAttack2 )
			{	
				Character closerNpc = GetCloserNPCInRange( 1.9f,100.0f, mm.moveData);
				if ( closerNpc != null )
				{
					// Reversing the NPC's ToPlayerDir faces the player toward that NPC.
					mm.forcedDirection = closerNpc.ToPlayerDir * -1;
				}
				else
				{
					SAB2_Object item = objectsManager.GetCloserActiveObjectInRange( 1.5f,
																			  90,
																			  character,
																			  false );
					if ( item != null )
					{
						mm.forcedDirection = (item.transform.position - character.transform.position).normalized;
	
					}
				}
			}
			
			// choose the correct attack type
			if ( canAttack2 )
			{
				
				// if the last attack wasn't an attack 2
				if( character.CurrentMovement.moveData.moveType != MovelistManager.MoveTypes.attackTwo )
					mm.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.attackTwo);
				else
					mm.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.attackThree);
			}
			else
			{
				// just use attack one
				mm.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.attackOne);
			}
			
			// notify the attack
			gameObject.SendMessage("OnExecuteMovement", mm);
			
			// Consumes the press: with -1 the elapsed time exceeds every window, so the same press
			// cannot start another attack.
			inputs.xPressTime = -1;
			
			return true;
		}
	
		return false;
	}
	
	void LateUpdate()
	{
		// stop if we're an NPC hs
		if(!character.IsHumanPlayer)
			return;
	
		UpdateCanTurn();
		
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		// attack handling
		bool pressedAttackButton = ( time - inputs.xPressTime ) < 0.15f;
		bool pressedBlockInThisFrame = ( time - inputs.zPressTime ) < 0.15f;
		bool pressedSpecialMove = ( time - inputs.spPressTime ) < 0.22f;
		// Block counts as held for as long as zPressTime is positive.
		bool isPressingBlockButton = inputs.zPressTime > 0;
		bool pressedGrabThisFrame = ( time - inputs.cPressTime ) < 0.15f;	
		var isGrabbingSomething = character.IsGrabbingSomething;
		
		// rage move, higher priority than attacks
		if( pressedSpecialMove )
		{			
			// bool for special moves
			bool canPerformSpecialMove = ( rageCtrl.RageReady ) &&
										 ( animComp.IsIdle() ||
										animComp.IsRunning() ||
										animComp.IsAttackCharge() ||
										animComp.IsEndOfAttack() ||
										animComp.IsHitReturn() ||
										animComp.IsBlockReturn);
			
			// Blocks re-triggering while a special move is already attacking or charging.
			bool cannotPerfornSpecialanymore = ( character.IsAttacking ||	character.IsAttackingCharge ) &&
											   ( character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveOne 
											   ||  character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveTwo );
			
			// special case, we want to interrupt a generic attack
			
			if(canPerformSpecialMove && !cannotPerfornSpecialanymore)
			{
				Debug.Log("space pressed");
				
				MovelistManager.Movement mm = new MovelistManager.Movement();
				
				mm.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.specialMoveOne);
				
				// avoid changing direction
				mm.forcedDirection = transform.forward;
				
				gameObject.SendMessage("OnExecuteMovement", mm);
							
				rageCtrl.SendMessage("OnDepletedRage");
				
				return;
			}
		}
		
		// A started attack ends the frame, so block and grab are not evaluated.
		if ( HandleAttacks() )
		{
			return;
		}
		
		// check if the player is blocking
		if(isPressingBlockButton)
		{
			bool canBlock = ( animComp.IsIdle() ||
							animComp.IsRunning() ||
							( animComp.IsAttackCharge() && !character.IsDoingSpecialMove )||
							animComp.IsEndOfAttack() ) && !isGrabbingSomething;
			
			MovelistManager.Movement mm = new MovelistManager.Movement();
			if(canBlock)
			{
				mm.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.block);
				mm.forcedDirection = transform.forward;
				
				gameObject.SendMessage("OnExecuteMovement", mm);
			}
		}
		else if(animComp.IsBlocking())
	    {
		  // Releasing the block button ends an ongoing block.
		  gameObject.SendMessage("OnEndBlock");
		}		
		
		// check if the player is grabbing
		if( pressedGrabThisFrame || pressedAttackButton || pressedBlockInThisFrame )
		{			
			bool canGrab = ( animComp.IsIdle() ||
							animComp.IsRunning() ||
							animComp.IsEndOfAttack() ) && !isGrabbingSomething;
							
			if(canGrab && pressedGrabThisFrame) 
			{
				MovelistManager.Movement mm = new MovelistManager.Movement();
				mm.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.grab);
				
				// Cleared before the search and set only when the chosen object is a bottle.
				// OnCalculateAttackResult reads it when the grab lands.
				character.TryToCatchBottle = false;
				Character closerNpc = GetCloserNPCInRange( 1.5f,120.0f, mm.moveData);
				if ( closerNpc != null )
				{
					// hit the closer npc
					mm.forcedDirection = closerNpc.ToPlayerDir * -1;					
				}
				else
				{	
					SAB2_Object closerObject = objectsManager.GetCloserActiveObjectInRange( mm.moveData.range,
																					     mm.moveData.angle,
																					     character,
																						 true );
					if ( closerObject != null )
					{
						Debug.Log( "closer object is" + closerObject.objectType );
						mm.forcedDirection = (closerObject.transform.position - character.transform.position).normalized;
						character.TryToCatchBottle = closerObject.objectType == SAB2_Object.ObjectTypes.bottle;
					}
					else
						mm.forcedDirection = transform.forward;
				}
				
				gameObject.SendMessage("OnExecuteMovement", mm);
			}
			else if(isGrabbingSomething)
			{
				// throw another npc or object
				if(character.IsIdle || character.IsRunning)
				{
					MovelistManager.Movement mm = new MovelistManager.Movement();
					mm.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.throwAnNPC);
						
					Vector3 triggerPosition;
					
					// overwrite throw data with location based data for the desert strip and railroad tracks
					if ( character.grabbedRef.IsACharacter && 
						 character.ShouldThrowInWaterpost( out triggerPosition ) )
					{
						// For a character throw, a waterpost trigger overrides all other aiming.
						mm.forcedDirection = triggerPosition;
					}
					else
					{
						// chose default behaviour, throw next to an NPC
						Character closerNpc = GetCloserNPCInRange( 5.0f,
																  100.0f,
																  mm.moveData );
						if ( closerNpc != null )
						{					
							// hit the closer npc
							mm.forcedDirection = closerNpc.ToPlayerDir * -1;
						}
						else
						{
							// otherwise look for a close object in front of the player
							SAB2_Object closerObject = objectsManager.GetCloserActiveObjectInRange( 2,
																									30,
																									character,
																									false );					
							if ( closerObject != null )
							{
								// target the object
								mm.forcedDirection = (closerObject.transform.position - character.transform.position).normalized;
							}
							else
							{
								// no target, throw forward
								mm.forcedDirection = transform.forward;
							}
						}
					}
	
					// send the message
					gameObject.SendMessage("OnExecuteMovement", mm);
				}
			}
		}
	}
};
