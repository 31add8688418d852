/*
 * Runs one fighter, the human player or an NPC, as a set of Unity message handlers plus a
 * per-frame Update. Awake and Start cache sibling components and scene managers. Setup, which must
 * come after Awake because it reads the CharacterFx that Awake adds, sets each class's grab, block
 * and health rules. Each Update picks a velocity from animation state, forced pushes, input or
 * steering, and keeps a grabbed body pinned to its grabber. OnNotifyHit decides whether a hit
 * lands and which reaction plays. The handlers share state through grabbedRef, grabbedBy,
 * forcedVelocity, currentMovement and lastHitData.
 */
using UnityEngine;

/// <summary>
/// These are the components attached to the PREFABs of BOTH Human Player and NPCs.
/// 
/// The main components are:
/// * inputs [Human Character only]
/// * NPC_AI_Behaviour [NPC only]
/// </summary>

public class Character : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Setup sets the class. Player is the only value that IsHumanPlayer recognises, and Setup's
    /// switch gives each value its grab, block and maximum-health rules.
    /// </summary>
    public enum CharacterClasses
    {
        Player,
        Cowboy,
        Bandit,
        Mexican,
        BigMexican,
        Indian,
        Sudist,
        Nordist,
        Girl,
        Inmate,
        Pianist,
        BossJailer,
        BossIndian,
        BossFinal
    };

    // this is true only for HUMAN
    protected PlayerInputs inputs;
    /// <summary>
    /// These four ability flags are overwritten per class by Setup; canBlock is published as
    /// IsBlocker.
    /// </summary>
    protected bool canGrabObjects = true;
    protected bool canGrabCharacters = true;
    protected bool canBeGrabbed = true;
    protected BaseAnimations animComp;
    protected bool canBlock;

    // this may be valid for BOTH HUMAN and NPC
    public GrabbableItem grabbedRef;
    /// <summary>
    /// Who is holding this character. A Grab hit in OnNotifyHit sets it, and OnLaunched or
    /// OnLaunchedForced clears it; while it is set, Update calls UpdatePositionWhenGrabbed.
    /// </summary>
    public Character grabbedBy;

    // object grabbale, assigned now, only to girlfriend
    public GrabbableItem myGrabbableItem;

    protected NPC_AI_Behaviour npcAIBehaviour;
    protected HealthManager healthManager;
    protected MovelistManager movelistManager;
    protected CameraShakeManager cameraShakeManager;
    protected SAB2_GameManager gameManager;

    /// <summary>
    /// The object tagged "Player", looked up in Awake; UpdateDistanceFromPlayer measures from it.
    /// </summary>
    protected GameObject humanPlayerRef;

    /// <summary>
    /// Flattened unit vector toward the player; NPC Updates refresh it along with distanceToPlayer
    /// and angleToPlayer.
    /// </summary>
    protected Vector3 toPlayerDir;
    public float distanceToPlayer;
    public float angleToPlayer;

    protected bool setAnchorOffset;
    /// <summary>
    /// Offset from the grabber's position that the body is pulled toward during the grabbed-start
    /// animation; Setup sets it to (0.1, -0.15, 0).
    /// </summary>
    protected Vector3 grabbedOffsetStart = Vector3.zero;
    /// <summary>
    /// Added to the grab anchor after the grabbed-start phase; no shown code changes it from zero.
    /// </summary>
    protected Vector3 extraOffsetAnchor = Vector3.zero;

    public float energy = 100f;
    public float superEnergy;
    public bool isMoving = true;
    public int id;
    protected bool tryToCatchBottle;

    public Character.CharacterClasses characterClass;
    protected NPCsManager npcsManager;
    protected SteeringAgentComponent steeringAgentComp;

    protected MovelistManager.Movement currentMovement;
    protected MovelistManager.Movement prevMovement;

    // speed and acceleration
    public Vector3 characterVelocity = Vector3.zero;
    /// <summary>
    /// Push set by moves, hits, blocks and the waterpost pull. UpdateVelocity copies its horizontal
    /// part into characterVelocity while a forced-movement state is active.
    /// </summary>
    protected Vector3 forcedVelocity = Vector3.zero;

    protected NPC_Blink npcBlink;

    /// <summary>
    /// Read by OnNotifyHit for the previous reaction type, by OnNotifyHasHitTheGround to find the
    /// grabber, and by OnNotifyDeath; OnReset fills it with a LeftRight default.
    /// </summary>
    protected MovelistManager.HitData lastHitData;
    protected MovelistManager.HitData lastBlockedHitData;
    /// <summary>
    /// -1 means no block has landed yet; otherwise it holds the master-clock time of the last
    /// block.
    /// </summary>
    protected float lastBlockHitTime = -1f;

    protected bool isBigBoss;
    protected bool isShaman;
    protected bool launched = false;
    protected bool forcedLaunched = false;
    /// <summary>
    /// Time of the last accepted boss-move hit on a big boss; OnNotifyHit drops further boss-move
    /// hits that arrive within 0.3 seconds of it.
    /// </summary>
    protected float lastBossHeavyChangeTime = -1f;

    public float distanceFromTarget;
    protected Vector3 toTargetDir;
    public float angleToTarget;

    public Transform hatAnchorBoneTr;
    public Transform objectAnchorBoneTr;

    protected bool isDead = false;
    protected bool isDeadBlinking = false;

    public Vector3 startPosition;

	/// <summary>
	/// State of an active jump into a waterpost: the flag is set by OnJumpInWaterpostBegin and
	/// cleared by OnJumpInWaterpostEnd or OnDisable.
	/// </summary>
	protected bool jumpingInWaterpost = false;
	protected WaterPost jumpWaterpost;

    /// <summary>
    /// Decided by ShouldThrowInWaterpost and consumed by OnNotifyThrow, which sends the thrown item
    /// toward waterpostTarget.
    /// </summary>
    protected bool willLaunchInWaterpost = false;
    protected WaterPost waterpostTarget;

    public bool girlIsOut;

    /// <summary>
    /// Set by the end-of-game messages; while true, OnNotifyHit returns before any health, rage or
    /// animation change.
    /// </summary>
    protected bool isInvul = false;

    #endregion

    #region Properties
	
    public float DistanceFromPlayer
    {
        get { return distanceToPlayer; } 
    }

    public Vector3 ToPlayerDir
    {
        get { return toPlayerDir; }
    }

    public float AngleToPlayer
    {
        get { return angleToPlayer; }
    }

    public bool CanBeGrabbed
    {
        get { return canBeGrabbed; }
    }

    public GrabbableItem MyGrabbableItem
    {
        get { return myGrabbableItem; }
    }

    public bool IsGrabbingSomething
    {
        get { return grabbedRef != null; }
    }

    public bool IsGrabbingAGirl
    {
        // True only when the held item wraps a character whose class is Girl.
        get { return grabbedRef != null ? grabbedRef.IsACharacter && grabbedRef.CharacterRef.IsGirl : false; }
    }

    public bool IsGrabbingBig
    {
        // Counts every grabbable type other than ObjectSmall, so held characters count as big.
        get { return grabbedRef != null ? grabbedRef.grabbableType != GrabbableItem.GrabbableTypes.ObjectSmall : false; }
    }

    public bool IsGrabbingSmall
    {
        get { return grabbedRef != null ? grabbedRef.grabbableType == GrabbableItem.GrabbableTypes.ObjectSmall : false; }
    }

    public bool IsGrabbed
    {
        get { return grabbedBy != null; }
    }

    public bool IsBigBoss
    {
        get { return isBigBoss; }
    }
	 
	public bool IsShaman
	{
		get { return isShaman; }
	}
	 
    public bool IsABoss
    {
        // BossIndian sets both flags in Awake, so all three boss tags make this true.
        get { return isBigBoss || isShaman; }
    }

    public bool IsPianist
    {
        get { return characterClass == CharacterClasses.Pianist; }
    }

    public bool IsGirl
    {
        get { return characterClass == CharacterClasses.Girl; }
    }

    public bool IsBlocker
    {
        get { return canBlock; }
    }

    public bool IsThrowing
    {
        // This and the other animation queries below go straight to the BaseAnimations found in
        // Awake.
        get { return animComp.IsThrow() || animComp.IsThrowReturn(); }
    }

    public bool IsEntrance
    {
        // Reads the NPC_AI_Behaviour found in Awake, so it needs that component on the object.
        get { return npcAIBehaviour.IsEntrance(); }
    }

    public bool IsHeavyHit
    {
        get { return animComp.IsHeavyHit(); }
    }

    public bool IsHeavyHitReturn
    {
        get { return animComp.IsHeavyHitReturn(); }
    }

    public bool IsHeavyHitSafe
    {
        get { return animComp.IsHeavyHitSafe(); }
    }
    
    public bool IsDoingSpecialMove
    {
        get { return animComp.IsSpecialMove(); }
    }

    public bool IsHumanPlayer
    {
        get { return characterClass == CharacterClasses.Player; }
    }
    
    public Vector3 CharacterVelocity
    {
        get { return characterVelocity; }
    }

    public bool IsAttacking
    {
        get { return animComp.IsAttack(); }
    }

    public bool IsAttackingCharge
    {
        get { return animComp.IsAttackCharge(); }
    }

    public bool IsAttackingForNPC
    {
        // Wider than IsAttacking: it also counts the charge and return phases of an attack.
        get { return animComp.IsAttack() || animComp.IsAttackCharge() || animComp.IsAttackReturn(); }
    }

    public MovelistManager.Movement CurrentMovement
    {
        get { return currentMovement; }
        set { currentMovement = value; }
    }

    public MovelistManager.Movement PrevMovement
    {
        get { return prevMovement; }
        set { prevMovement = value; }
    }

    public MovelistManager.HitData LastHitData
    {
        get { return lastHitData; }
    }

    public MovelistManager.HitData LastBlockedHitData
    {
        get { return lastBlockedHitData; }
    }

    public float LastBlockedHitTime
    {
        get { return lastBlockHitTime; }
    }

    public bool IsBlocking
    {
        get { return animComp.IsBlocking(); }
    }

    public bool IsBlockLoop
    {
        get { return animComp.IsBlockLoop; }
    }

    public bool IsBlockHit
    {
        get { return animComp.IsBlockHit; }
    }

    public bool IsLaunched
    {
        get { return launched; }
    }

    public bool IsForcedLaunched
    {
        get { return forcedLaunched; }
    }

    public Vector3 ForcedVelocity
    {
        get { return forcedVelocity; }
        set { forcedVelocity = value; }
    }

    public bool IsDead
    {
        get { return isDead; }
    }

    public bool IsDeadBlinking
    {
        get { return isDeadBlinking; }
    }

    public bool IsIdle
    {
        get { return animComp.IsIdle(); }
    }

    public bool IsRunning
    {
        get { return animComp.IsRunning(); }
    }

    public float DistanceFromTarget
    {
        get { return distanceFromTarget; } 
    }

    public Vector3 ToTargetDir
    {
        get { return toTargetDir; }
    }

    public float AngleToTarget
    {
        get { return angleToTarget; }
    }

    public bool TryToCatchBottle
    {
        get { return tryToCatchBottle; }
        set { tryToCatchBottle = value; }
    }

    public NPC_AI_Behaviour NPC_AI_Behaviour
    {
        get { return npcAIBehaviour; }
    }

    public bool JumpingInWaterpost
    {
		get { return jumpingInWaterpost; }
    }

	#endregion

	#region Private


	/// <summary>
	/// Pulls the character across the ground toward the waterpost centre. The speed comes from an
	/// easing call whose time input, Max(0, 4 - dist), is 0 at four or more units and grows as the
	/// centre nears. Within 0.33 units it zeroes the push and broadcasts OnJumpInWaterpostEnd. It
	/// needs jumpWaterpost to be set.
	/// </summary>
	protected void UpdateJumpInWaterpost()
	{
        Vector3 toCenter = jumpWaterpost.Center;
        toCenter -= this.transform.position;
        toCenter.y = 0;

        float dist = toCenter.magnitude;

        // At zero distance the division below is skipped, and forcedVelocity keeps last frame's
        // value.
        if (dist < float.Epsilon) return;
            
        toCenter /= dist;

        // The easing input is 1.5 at 2.5 units away, is 0 at 5 units, and reaches about 3.67 at
        // the 0.33 stop radius.
        float speed = SBS.Math.SBSEasing.EaseOutQuad(Mathf.Max(0f, 4f - dist), 16.0f, -12.0f, 4f);
	
		forcedVelocity = toCenter * speed;

		if (dist < 0.33f)
		{
			// The Vector2 zero converts implicitly to a zero Vector3.
			forcedVelocity = Vector2.zero;

			// waypoint reached
            gameObject.BroadcastMessage("OnJumpInWaterpostEnd");
        }
	}

    /// <summary>
    /// Picks this frame's velocity by priority. The end of an attack charge stops the character; a
    /// forced state uses the horizontal forcedVelocity; a return phase slows toward zero; the human
    /// follows input; other NPCs follow steering. The girl skips all of this and uses steering.
    /// </summary>
    protected void UpdateVelocity()
    {
        // don't update if I'm the girl
        if (IsGirl)
        {
            // Returning here means the girl never runs the waterpost pull or the forced and return
            // branches below.
            characterVelocity = steeringAgentComp.m_wantedVelocity;
            return;
        }

		// This runs before the checks below, so the pull it writes into forcedVelocity is applied
		// this same frame through forceFwMovement.
		if (jumpingInWaterpost) UpdateJumpInWaterpost();
    


        float now = TimeManager.Instance.MasterSource.TotalTime;
        // Boss chain and slam attacks are left out of isInReturn, so their return phase does not
        // slow the boss down.
        bool isBossSpecialAttacking = CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossChainAttack || CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossSlamAttack;
        bool isCharginAttack = animComp.IsAttackChargeEnd();
        bool isInReturn = (animComp.IsAttackReturn() && !isBossSpecialAttacking) || animComp.IsGrabFailed() || animComp.IsHitReturn();

        // A forced push applies while launched, in a waterpost jump or water return, or in any hit
        // or block-hit reaction. It also applies during an attack or grab when the target is more
        // than one unit away, for the human, or for boss tornado and ram attacks. For example, an
        // NPC punching a target 0.8 units away is not pushed and falls through to steering, while
        // at 1.5 units it advances on forcedVelocity.
        bool forceFwMovement = (launched ||
            jumpingInWaterpost ||
            animComp.IsWaterReturn()) ||
            ((animComp.IsAttack() || animComp.IsGrab()) && 
              (distanceFromTarget > 1.0f || IsHumanPlayer || CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossTornadoAttack || CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossRamAttack)) ||
            (animComp.IsHit() ||
             animComp.IsHeavyHit() ||
             animComp.IsBlockHit) ||
            (animComp.IsAttackChargeStart() && !IsHumanPlayer && distanceFromTarget > 1.0f);


        // Branch order sets precedence: the end of a charge beats a forced push, and a forced push
        // beats a return slowdown.
        if (isCharginAttack)
        {
            characterVelocity = Vector3.zero;
        }

        else if (forceFwMovement)
        {
            // attack forward
            characterVelocity = new Vector3(forcedVelocity.x, 0f, forcedVelocity.z);
        }

		else if (isInReturn)
		{
			// return
			characterVelocity = Vector3.MoveTowards(characterVelocity, Vector3.zero, 0.0046f * now);
		}

		else if (IsHumanPlayer)
        {
            // Input direction scaled by the length of the wanted velocity; with no input the
            // magnitude is zero and the human stops.
            characterVelocity = inputs.NewDirection * inputs.wantedVelocity.magnitude;
        }

        else
        {
            characterVelocity = steeringAgentComp.m_wantedVelocity;
        }
    }

    /// <summary>
    /// During the grabbed-start animation, the body eases toward the grabber's position plus
    /// grabbedOffsetStart at 2.8 units per second. It turns at 420 degrees per second toward the
    /// grabber's rotation spun 180 degrees about Y, so the two end up face to face. After that
    /// phase it snaps onto the grab anchor every frame.
    /// </summary>
    protected void UpdatePositionWhenGrabbed()
    {
        float dt = TimeManager.Instance.MasterSource.DeltaTime;

        if (animComp.IsGrabbedStart())
        {
            Vector3 grabbedStartPos = grabbedBy.transform.position + grabbedOffsetStart;
            
            transform.position = Vector3.MoveTowards(transform.position, grabbedStartPos, dt * 2.8f);
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, grabbedBy.transform.localRotation * Quaternion.Euler(0, -180, 0), dt * 420f);

            setAnchorOffset = false;
        }
        else
        {
            // This reduces to the anchor's world position lowered by two units, plus
            // extraOffsetAnchor. With the grabber at the origin and its anchor at (0, 3.5, 1), the
            // body lands at (0, 1.5, 1).
            Vector3 anchorOffset = grabbedBy.grabAnchorTr.position - grabbedBy.transform.position + new Vector3(0, -2f, 0f) + extraOffsetAnchor;
            transform.position = grabbedBy.transform.position + anchorOffset;

            transform.localRotation = grabbedBy.transform.localRotation * Quaternion.Euler(0, -180, 0);
        }

        // This keeps the human's forced direction matched to the facing imposed by the grabber, so
        // a push after release follows it.
        if (IsHumanPlayer)
            currentMovement.forcedDirection = transform.forward;
    }

    /// <summary>
    /// Ground-plane reading toward the player. For example, the player at (3, 5, 4) seen from the
    /// origin flattens to (3, 0, 4), which gives distance 5. The angle to forward is taken before
    /// normalising, which Vector3.Angle does not need.
    /// </summary>
    protected void UpdateDistanceFromPlayer()
    {
        toPlayerDir = humanPlayerRef.transform.position - transform.position;
        toPlayerDir.y = 0;

        distanceToPlayer = toPlayerDir.magnitude;

        angleToPlayer = Vector3.Angle(toPlayerDir, transform.forward);

        toPlayerDir.Normalize();
    }

    protected void UpdateDistanceFromTarget()
    {
        // With no target, this reports forward with zero distance and angle. A distance of 0 keeps
        // the "farther than one unit" forced-attack condition in UpdateVelocity false.
        if (npcAIBehaviour.CurrentTarget == null)
        {
            toTargetDir = transform.forward;
            distanceFromTarget = 0f;
            angleToTarget = 0f;
            return;
        }
        
        toTargetDir = npcAIBehaviour.CurrentTarget.transform.position - transform.position;
        toTargetDir.y = 0;

        distanceFromTarget = toTargetDir.magnitude;

        angleToTarget = Vector3.Angle(toTargetDir, transform.forward);

        toTargetDir.Normalize();
    }
    #endregion

    #region API

    // this typically goes in the PREFAB, at character creation!
    public void Setup(CharacterClasses newClass)
    {
        characterClass = newClass;

        // The grabbed-start offset is reset here because Awake's OnReset does not touch it.
        grabbedOffsetStart = new Vector3(0.1f, -0.15f, 0f);

        isDead = false;
        forcedLaunched = false;

        grabbedRef = null;

        isDeadBlinking = false;

        // Every NPC class is also registered with the NPCsManager object through a SendMessage.
        if (characterClass != CharacterClasses.Player)
        {
            npcsManager.SendMessage("SetupCharacter", gameObject);
        }
          

        // enable for all, because the dead is excluded
        collider.enabled = true;

        // Gives each class its abilities and health cap. Player is the only class that leaves
        // MaxHealthValue untouched apart from BigMexican, and BigMexican is the only NPC class
        // that can grab characters. The three boss classes and the Pianist cannot be grabbed.
        switch (newClass)
        {
            case CharacterClasses.Player:
                canGrabObjects = true;
                canGrabCharacters = true; // this is false for associated to the PC
                canBeGrabbed = true;
                canBlock = true;
                break;
            case CharacterClasses.Cowboy:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = false;
                healthManager.MaxHealthValue = 160;
                break;
            case CharacterClasses.Bandit:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = true;
                healthManager.MaxHealthValue = 350;
                break;
            case CharacterClasses.Inmate:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = false;
                healthManager.MaxHealthValue = 200;
                break;
            case CharacterClasses.Nordist:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = true;
                healthManager.MaxHealthValue = 120;
                break;
            case CharacterClasses.Sudist:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = false;
                healthManager.MaxHealthValue = 200;
                break;
            case CharacterClasses.Indian:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = false;
                healthManager.MaxHealthValue = 160;
                break;
            case CharacterClasses.BossIndian:
                canGrabObjects = false;
                canGrabCharacters = false;
                canBeGrabbed = false;
                canBlock = false;
                healthManager.MaxHealthValue = 800;
                break;
            case CharacterClasses.Mexican:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = false;
                healthManager.MaxHealthValue = 180;
                break;
            case CharacterClasses.Pianist:
                canGrabObjects = false;
                canGrabCharacters = false;
                canBeGrabbed = false;
                canBlock = false;
                healthManager.MaxHealthValue = 100;
                // The pianist registers its Target with the NPCsManager and announces itself
                // through a PianistReady broadcast from LevelRoot.
                npcsManager.PianistTarget = GetComponent<Target>();
                LevelRoot.Instance.BroadcastMessage("PianistReady", this);
                break;
            case CharacterClasses.Girl:
                canGrabObjects = false;
                canGrabCharacters = false;
                canBeGrabbed = true;
                canBlock = false;
                healthManager.MaxHealthValue = 100;
                break;
            case CharacterClasses.BigMexican:
                canGrabObjects = true;
                canGrabCharacters = true;
                canBeGrabbed = true;
                canBlock = false;
                break;

            case CharacterClasses.BossJailer:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = false;
                canBlock = false;
                healthManager.MaxHealthValue = 800;
                break;

            case CharacterClasses.BossFinal:
                canGrabObjects = true;
                canGrabCharacters = false;
                canBeGrabbed = false;
                canBlock = false;
                healthManager.MaxHealthValue = 900;
                break;
        }

        // This relies on the CharacterFx that Awake added. All four anchors are cleared first, so
        // the Girl, whose case sets nothing, ends with null anchors.
        CharacterFx characterFx = gameObject.GetComponent<CharacterFx>();

        characterFx.head = null;
        characterFx.leftHand = null;
        characterFx.rightHand = null;
        characterFx.back = null;

        switch (characterClass)
        {
            case CharacterClasses.Girl:
                break;

            case CharacterClasses.BossJailer:
                // The jailer boss uses a rig rooted under "enemy_boss/boss"; FindChild returns
                // null if a path is not present in the hierarchy.
                characterFx.head = transform.FindChild("enemy_boss/boss/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 Head");
                characterFx.leftHand = transform.FindChild("enemy_boss/boss/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand");
                characterFx.rightHand = transform.FindChild("enemy_boss/boss/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand");
                characterFx.back = transform.FindChild("enemy_boss/boss/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2");
        
                break;

            default:
                // Every other class shares the "player" rig paths, the same ones Awake uses for
                // the human.
                characterFx.head = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 Head");
                characterFx.leftHand = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand");
                characterFx.rightHand = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand");
                characterFx.back = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2");
                break;
        }
    }
    #endregion

    /// <summary>
    /// Reports whether a throw now would head into the nearest waterpost: true when it lies within
    /// 45 degrees of forward. For example, a waterpost 30 degrees off forward qualifies and one 60
    /// degrees off does not. The flag is reset on each call, and a true result stores
    /// waterpostTarget for OnNotifyThrow. With no nearby waterpost the out vector stays
    /// Vector3.forward.
    /// </summary>
    public bool ShouldThrowInWaterpost(out Vector3 toWaterpost)
    {
        toWaterpost = Vector3.forward;
        willLaunchInWaterpost = false;
        // check if we are trying to throw toward a close waterpost
        if (closerWaterPost != null)
        {
            toWaterpost = closerWaterPost.Center - transform.position;
            toWaterpost.y = 0f;
            toWaterpost.Normalize();

            float angle = Vector3.Angle(transform.forward, toWaterpost);
            if (angle < 45f)
            {
                willLaunchInWaterpost = true;
                waterpostTarget = closerWaterPost;
            }
        }
        return willLaunchInWaterpost;
    }



    #region Messages

    /// <summary>
    /// For the human only, this builds a synthetic TimeOut hit with no attacker and a backward
    /// direction, and feeds it through OnNotifyHit. There, TimeOut always passes the human's
    /// canBeHit check and adds no rage.
    /// </summary>
    void OnTimeout()
    {
        if (IsHumanPlayer)
        {
            Debug.Log("TIME OUT QUI");
            MovelistManager.Movement timeOutMovement = new MovelistManager.Movement();
            timeOutMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.TimeOut);

            MovelistManager.HitData timeOutHit = new MovelistManager.HitData();
            timeOutHit.moveData = timeOutMovement.moveData;
            timeOutHit.hitByWho = null;
            timeOutHit.whoWasHit = this;
            timeOutHit.hitDirection = -transform.forward;

            gameObject.SendMessage("OnNotifyHit", timeOutHit);
        }
    }

    void OnNotifyHit(MovelistManager.HitData hitData)
    {
        float now = TimeManager.Instance.MasterSource.TotalTime;
        // Sampled before this hit reaches the health bar, so comparing it with isDead further down
        // detects the exact killing blow.
        bool wasDead = healthManager.HealthValue <= 0;

        // An invulnerable character leaves even lastHitData untouched.
        if (isInvul)
            return;




        // These boss moves are thrown objects or NPCs landing on a big boss.
        bool isBossMove = IsBigBoss && (
            hitData.moveData.moveType == MovelistManager.MoveTypes.NPCThrowBigObject ||
            hitData.moveData.moveType == MovelistManager.MoveTypes.throwBigObject ||
            hitData.moveData.moveType == MovelistManager.MoveTypes.throwAnNPC
        );

        // This debounces repeated throw hits on a boss. If one lands at 10.0 s, another at 10.2 s
        // is ignored and one at 10.35 s is accepted. A boss that is already dead is not debounced.
        if (now - lastBossHeavyChangeTime < 0.3f && isBossMove && !wasDead)
        {
            return;
        }



        bool isGrabbed = false;
        // The previous reaction is saved before lastHitData is overwritten; the LeftRight case
        // uses it to avoid two back hits in a row.
        MovelistManager.HitAnimationTypes prevHitAnim = lastHitData.moveData.hitAnimType;
       
        lastHitData = hitData;

        bool forceHeavy = hitData.moveData.hitAnimType == MovelistManager.HitAnimationTypes.Heavy;
        bool takesHit;
        bool canBeHit;

        bool isSpecialMove = hitData.moveData.moveType == MovelistManager.MoveTypes.specialMoveOne ||
                hitData.moveData.moveType == MovelistManager.MoveTypes.specialMoveTwo;

        // Because && binds tighter than ||, splatOnGround always gets through, and for the human
        // TimeOut does too. Otherwise the character must not be grabbed or in a heavy-hit-safe
        // state, and the human must also not be in a special move or heavy-hit return. Special
        // moves on NPCs are stopped only by a current heavy hit or by being grabbed.
        if (IsHumanPlayer)
            canBeHit = !IsDoingSpecialMove &&
                       !IsHeavyHitSafe &&
                       !IsGrabbed &&
                       !animComp.IsHeavyHitReturn() ||
                      hitData.moveData.moveType == MovelistManager.MoveTypes.splatOnGround ||
                      hitData.moveData.moveType == MovelistManager.MoveTypes.TimeOut;

        else if (isSpecialMove)
            canBeHit = !IsHeavyHit &&
                       !IsGrabbed;
        else
            canBeHit = !IsHeavyHitSafe &&
                       !IsGrabbed ||
                       hitData.moveData.moveType == MovelistManager.MoveTypes.splatOnGround;

        // A hit that cannot land produces no health, rage, shake or FX.
        if (!canBeHit) return;

        if (IsHumanPlayer)
        {
            // A human mid-attack shrugs off normal hits; only a forced-heavy hit interrupts the
            // attack, and only when not already in a heavy hit or special move.
            bool isAttackingP = animComp.IsAttackCharge() || animComp.IsAttack();
            takesHit = (!isAttackingP || forceHeavy && !IsHeavyHit && !IsDoingSpecialMove) &&
                        !IsHeavyHit &&
                        !IsGrabbed;
        }
        else
        {
            // NPCs ignore hits while already in a heavy hit or grabbed. A big boss that is
            // charging or attacking also ignores everything except special moves.
            takesHit = !IsHeavyHit &&
                        !IsGrabbed &&
                        !(IsBigBoss && (animComp.IsAttackCharge() || animComp.IsAttack()) && !isSpecialMove);
        }

        // The debounce clock starts only once a boss-move hit has passed the canBeHit check.
        if (isBossMove)
        {
            lastBossHeavyChangeTime = now;
        }

        // make the girl sad for now
        gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Sad);

        // The girl has no health bar update, so her health value is not changed by this path.
        if (!IsGirl)
        {
            healthManager.SendMessage("OnNotifyHitHealthBar", hitData);
        }

        if (hitData.moveData.moveType != MovelistManager.MoveTypes.TimeOut)
        {
            // Rage grows by the damage cast to int, so 12.7 damage adds 12.
            gameObject.SendMessage("AddToRage", (int)hitData.moveData.damage, SendMessageOptions.DontRequireReceiver);
        }

        isDead = healthManager.HealthValue <= 0;

        // The death broadcast fires once, on the hit that takes health to zero or below. That hit
        // then plays as a heavy reaction even if the target was blocking.
        if (isDead && !wasDead)
        {
            LevelRoot.Instance.BroadcastMessage("OnNotifyDeath", this);

            hitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.Heavy;
            takesHit = true;
        }





        // Thrown big objects and small objects count as bonus hits, and they shake the camera even
        // when the human is not involved.
        bool isFromBonusHit = hitData.moveData.moveType == MovelistManager.MoveTypes.NPCThrowBigObject ||
                              hitData.moveData.moveType == MovelistManager.MoveTypes.throwSmallObject;

        bool isHumanNotified = IsHumanPlayer ||
            (hitData.hitByWho != null && hitData.hitByWho.IsHumanPlayer) || 
            isFromBonusHit;

        // A bonus throw landing on an NPC shakes relative to the victim's position; every other
        // notified hit uses a fixed shake.
        if (isHumanNotified)
        {
            if (isFromBonusHit && !IsHumanPlayer)
            {
                cameraShakeManager.SendMessage("OnCameraRelativeShake",
                    new CameraShakeManager.RelativeShakeMessageData(
                        hitData.moveData.shakeType, transform.position));
            }

            else
                cameraShakeManager.SendMessage("OnCameraFixedShake",
                    hitData.moveData.shakeType);
        }



        // if we are blocking
        if (!takesHit)
        {
            // A blocked or ignored hit still plays its hit effects, but it returns before any
            // push, drop or reaction animation.
            gameObject.BroadcastMessage("OnHitFx", hitData);
            return;
        }

        // The reaction starts from the current facing; the Heavy case may turn it to face the
        // incoming hit.
        currentMovement.forcedDirection = transform.forward;

        // this changes the heavy anim to an uppercut one... It could be nice!
        if (isBigBoss && currentMovement.moveData.moveType == MovelistManager.MoveTypes.BossChainAttack)
        {
            // A boss hit during the return of its chain attack gets the BossChainHit reaction,
            // unless this blow killed it or the hit is a special move.
            if (animComp.IsAttackReturn() && !isDead && !isSpecialMove)
            {
                hitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.BossChainHit;
                lastHitData = hitData;
                gameObject.BroadcastMessage("OnHit", hitData);
            }
        }

        // A living pianist always reacts with LeftRight, whatever the hit asked for.
        if (IsPianist && !isDead)
        {
            Debug.Log("PIANIST NOT DEAD");
            hitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.LeftRight;
            lastHitData = hitData;
        }

        if (IsGirl)
        {
            // Read as IsGrabbed || (IsMovingTo && not Grab). A grabbed girl, or one walking to a
            // destination, ignores everything but a Grab. Any other hit on her becomes LeftRight.
            if (IsGrabbed || npcAIBehaviour.IsMovingTo() && hitData.moveData.hitAnimType != MovelistManager.HitAnimationTypes.Grab)
            {
                return;
            }
            else if (hitData.moveData.hitAnimType != MovelistManager.HitAnimationTypes.Grab)
            {
                hitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.LeftRight;
                lastHitData = hitData;
            }
        }

        // A holder that takes a hit drops what it holds, sending it flying along the hit
        // direction; an NPC then asks its AI for its next attack.
        if (IsGrabbingSomething)
        {
            grabbedRef.SendMessage("OnLaunchedForced", hitData.hitDirection, SendMessageOptions.DontRequireReceiver);
            grabbedRef = null;

            if (!IsHumanPlayer)
            {
                npcAIBehaviour.SendMessage("SetupNextAttack");
            }
        }

        switch (hitData.moveData.hitAnimType)
        {
            case MovelistManager.HitAnimationTypes.LeftRight:
                // The push is hitDirection times hitPushForce; for example, a direction of (1, 0,
                // 0) with force 2 gives (2, 0, 0).
                forcedVelocity = hitData.hitDirection * hitData.moveData.hitPushForce;

                // The hit counts as from behind when the reversed hit direction is more than 100
                // degrees from forward. For example, a blow travelling along this character's
                // forward gives 180 degrees. Consecutive back hits and back hits on the pianist
                // are prevented.
                bool changeToBackHit = Vector3.Angle(-hitData.hitDirection, transform.forward) > 100f &&
                                        prevHitAnim != MovelistManager.HitAnimationTypes.Back &&
                                        !IsPianist;

                
                if (changeToBackHit)
                {
                    hitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.Back;
                    lastHitData = hitData;
                }
                
                if (!IsHumanPlayer && !hitData.hitByWho.IsHumanPlayer && !isBigBoss && !IsPianist && !IsGirl)
                {
                    // 250 of the 1000 possible values are multiples of 4, so exactly one in four
                    // hits between NPCs escalates to Heavy.
                    int rnd = UnityEngine.Random.Range(0, 1000);
                    if (rnd % 4 == 0)
                    {
                        hitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.Heavy;
                    }

                    lastHitData = hitData;
                }

                gameObject.BroadcastMessage("OnHit", hitData);
                
                break;

            case MovelistManager.HitAnimationTypes.Heavy:
                // The push has a floor of 0.75, so a hitPushForce of 0.4 becomes 0.75 while 2
                // stays 2.
                float pushForce = Mathf.Max(0.75f, hitData.moveData.hitPushForce);

                // A heavy hit aimed within 45 degrees of the nearest waterpost starts the jump
                // sequence instead of a knockback. The pull is then driven by
                // UpdateJumpInWaterpost.
                if (closerWaterPost != null)
                {
                    Vector3 toWaterpost = closerWaterPost.Center - transform.position;
                    toWaterpost.y = 0f;
                    toWaterpost.Normalize();

                    float angle = Vector3.Angle(hitData.hitDirection, toWaterpost);
                    if (angle < 45f)
                    {
                        gameObject.BroadcastMessage("OnJumpInWaterpostBegin", closerWaterPost);
                    }
                    else
                    {
                        forcedVelocity = hitData.hitDirection * pushForce;
                        // The character turns to face where the blow came from.
                        currentMovement.forcedDirection = -hitData.hitDirection;
                    }
                }
                else
                {
                    forcedVelocity = hitData.hitDirection * pushForce;
                    currentMovement.forcedDirection = -hitData.hitDirection;
                }


                isGrabbed = false;

                // A living big boss downgrades non-special heavy hits to a LeftRight flinch.
                if (IsBigBoss && !isDead && 
                    hitData.moveData.moveType != MovelistManager.MoveTypes.specialMoveOne && 
                    hitData.moveData.moveType != MovelistManager.MoveTypes.specialMoveTwo)
                {
                    hitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.LeftRight;
                    lastHitData = hitData;
                }

                gameObject.BroadcastMessage("OnHit", hitData);
                break;

            case MovelistManager.HitAnimationTypes.Grab:
                isGrabbed = true;
                // The attacker becomes the holder; from the next Update, UpdatePositionWhenGrabbed
                // pins this body to it.
                grabbedBy = hitData.hitByWho;

                gameObject.BroadcastMessage("OnHit", hitData);
                break;
        }
        
        // this allows the Grabbed character to walk "through" the characters that are grabbing it
        if (isGrabbed)
        {
            // Collision with the grabber stays off until OnNotifyHasHitTheGround turns it back on
            // after the splat.
            Physics.IgnoreCollision(transform.collider, lastHitData.hitByWho.collider, true);
        }
    }

    /// <summary>
    /// Stores the victim's own GrabbableItem as what this character now holds; grabbing the girl is
    /// announced level-wide.
    /// </summary>
    void OnNotifyHasGrabbed(MovelistManager.HitData hitData)
    {
        grabbedRef = hitData.whoWasHit.myGrabbableItem;

        // if I'm grabbing the girl, I need to notify that I've just grabbed her
        if (IsGrabbingAGirl)
        {
            LevelRoot.Instance.BroadcastMessage("OnGirlBeingGrabbed", grabbedRef.CharacterRef.GetComponent<Target>(), SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The object is told it was grabbed only when it carries a GrabbableItem; otherwise grabbedRef
    /// stays null.
    /// </summary>
    void OnNotifyHasGrabbedObject(SAB2_Object grabbedObject)
    {
        grabbedRef = grabbedObject.GetComponent<GrabbableItem>();

        if (grabbedRef != null)
        {
            grabbedObject.SendMessage("OnNotifyGrabbed", this);
        }
    }

    /// <summary>
    /// A successful block plays the block-hit animation, pushes by blockPushForce along the hit,
    /// and turns to face the attacker. It also stamps the block time and shows an angry face.
    /// </summary>
    void OnNotifyHasBlocked(MovelistManager.HitData hitData)
    {
        animComp.SendMessage("OnBlockHit");

        if (hitData.hitByWho.IsHumanPlayer || IsHumanPlayer)
            cameraShakeManager.SendMessage("OnCameraFixedShake", CameraShakeManager.ShakeType.BlockedPunch);

        // The push is blockPushForce along the hit direction, so a direction of (0, 0, 1) with
        // force 1.5 gives (0, 0, 1.5).
        forcedVelocity = hitData.hitDirection * hitData.moveData.blockPushForce;
        currentMovement.forcedDirection = -hitData.hitDirection;

        lastBlockedHitData = hitData;
        lastBlockHitTime = TimeManager.Instance.MasterSource.TotalTime;

        gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Angry);
    }

    /// <summary>
    /// Every character receives this broadcast, so each check first matches whoIsDead against this.
    /// The last wave's death sets Finished, and a pianist's death sets PianistDead. The human's
    /// death sets PlayerDead only while no game-over type is set yet, so an earlier result keeps
    /// priority.
    /// </summary>
    void OnNotifyDeath(Character whoIsDead)
    {
        if (whoIsDead == this && npcsManager.GetComponent<NPCsWaves>().CheckIsLast())
        {
            gameManager.GameOverType = SAB2_GameManager.GameOverTypes.Finished;
            LevelRoot.Instance.BroadcastMessage("OnStartFinalScene");
        }

        if (whoIsDead == this && whoIsDead.IsPianist)
        {
            Debug.Log("pianist is dead");
            gameManager.GameOverType = SAB2_GameManager.GameOverTypes.PianistDead;
            LevelRoot.Instance.BroadcastMessage("OnForceHideEnergyBar");
            LevelRoot.Instance.BroadcastMessage("OnPianistIsDead");
        }

        if (whoIsDead == this && whoIsDead.IsHumanPlayer && gameManager.GameOverType == SAB2_GameManager.GameOverTypes.None)
        {
            gameManager.GameOverType = SAB2_GameManager.GameOverTypes.PlayerDead;
            LevelRoot.Instance.BroadcastMessage("OnPlayerDead", lastHitData);
        }
    }

    void OnPianistIsDead()
    {
        // This handler and the two below make the character ignore hits. The first two also move
        // the human far out along negative x.
        isInvul = true;
        if (IsHumanPlayer)
        {
            transform.position = new Vector3(-100f, 0f, 0f);
        }
    }

    void OnGirlsGameOver()
    {
        isInvul = true;
        if (IsHumanPlayer)
        {
            transform.position = new Vector3(-100f, 0f, 0f);
        }
    }

    void OnStartFinalScene()
    {
        isInvul = true;
    }

    /// <summary>
    /// Turning the collider off takes the dying body out of physics. NPCs also start their blink;
    /// the human skips it.
    /// </summary>
    void OnStartDeadBlink()
    {
        collider.enabled = false;
        isDeadBlinking = true;

        if (IsHumanPlayer) return;

        // else
        npcBlink.SendMessage("StartBlinking");
    }

    /// <summary>
    /// Stores the move and starts its animation phase. An attack or the first special move first
    /// flings anything held backward. A random variant is picked for the NPC punch. Finally the
    /// move's advance push is set.
    /// </summary>
    void OnExecuteMovement(MovelistManager.Movement movement)
    {
        currentMovement = movement;

        switch (movement.moveData.moveType)
        {
            case MovelistManager.MoveTypes.attackOne:
            case MovelistManager.MoveTypes.attackTwo:
            case MovelistManager.MoveTypes.attackThree:
			case MovelistManager.MoveTypes.specialMoveOne:
                if (IsGrabbingSomething)
                {
                    grabbedRef.SendMessage("OnLaunchedForced",
                                            -transform.forward,
                                            SendMessageOptions.DontRequireReceiver);
							
                    grabbedRef = null;
                }

			    animComp.SendMessage("OnAttackCharge");
                gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Angry);
			    break;


            case MovelistManager.MoveTypes.BossChainAttack:
            case MovelistManager.MoveTypes.BossTornadoAttack:
            case MovelistManager.MoveTypes.BossAxeAttack:
            case MovelistManager.MoveTypes.BossDanceAttack:
            case MovelistManager.MoveTypes.BossSlamAttack:
            case MovelistManager.MoveTypes.BossRamAttack:
                animComp.SendMessage("OnAttackCharge");
                gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Angry);
                break;

            case MovelistManager.MoveTypes.NPCPunchAttack:

                // Random.Range with int bounds excludes 1000, so the remainder plus one picks
                // variant 1, 2 or 3; for example, 47 % 3 + 1 = 3.
                int rnd = UnityEngine.Random.Range(0, 1000) % 3 + 1;
                currentMovement.moveData.chargeAnim = "NPCPunchCharge" + rnd;
                currentMovement.moveData.attackAnim = "NPCPunchAttack" + rnd;
                currentMovement.moveData.returnAnim = "NPCPunchReturn" + rnd;
			    animComp.SendMessage("OnAttackCharge");
                gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Angry);
                break;

            case MovelistManager.MoveTypes.block:
                animComp.SendMessage("OnStartBlock");
                break;

            case MovelistManager.MoveTypes.grab:
			case MovelistManager.MoveTypes.NPCGrabItem:
			case MovelistManager.MoveTypes.NPCGrabAttack:
                animComp.SendMessage("OnStartGrab");
                break;

            case MovelistManager.MoveTypes.throwAnNPC:
			case MovelistManager.MoveTypes.throwSmallObject:
			case MovelistManager.MoveTypes.throwBigObject:
			case MovelistManager.MoveTypes.NPCThrowBigObject:
			case MovelistManager.MoveTypes.NPCThrowSmallObject:
                gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Angry);
                animComp.SendMessage("OnStartThrow");
                break;
        }

        prevMovement = movement;

        // The push direction is normalised first, so only advanceForce sets speed. A direction of
        // (0, 0, 2) with advanceForce 3 gives (0, 0, 3).
        forcedVelocity = movement.forcedDirection.normalized * movement.moveData.advanceForce;
    }

    /// <summary>
    /// Called from Awake. It resets the hit records and gives lastHitData a LeftRight reaction, so
    /// the first OnNotifyHit has a defined previous reaction to compare.
    /// </summary>
    void OnReset()
    {
        grabbedRef = null;
        girlIsOut = false;

        lastBlockedHitData = new MovelistManager.HitData();
        lastHitData = new MovelistManager.HitData();
        lastHitData.moveData.hitAnimType = MovelistManager.HitAnimationTypes.LeftRight;

    }

    void OnNotifyThrow()
    {
        if (grabbedRef != null)
        {
            // The held item is launched along this character's current forward.
            grabbedRef.SendMessage("OnLaunched", transform.forward);
        }

        // This uses the choice stored by the last ShouldThrowInWaterpost call, which has to run
        // before the throw is notified.
        if (willLaunchInWaterpost)
        {
            grabbedRef.SendMessage("OnJumpInWaterpostBegin", waterpostTarget);

            willLaunchInWaterpost = false;
            waterpostTarget = null;
        }

        grabbedRef = null;
    }

    /// <summary>
    /// OnLaunched comes from a normal throw; OnLaunchedForced comes from being dropped by a hit or
    /// an attack. Both free the character from its holder and mark it airborne until it hits the
    /// ground.
    /// </summary>
    void OnLaunched()
    {
        grabbedBy = null;
        launched = true;
        forcedLaunched = false;
    }

    void OnLaunchedForced()
    {
        grabbedBy = null;
        launched = true;
        forcedLaunched = true;
    }

    /// <summary>
    /// Landing ends the launch and turns the collider back on. If the last hit was a grab, it
    /// applies a splatOnGround hit credited to the grabber; that move type always passes canBeHit.
    /// It then restores collision with that grabber.
    /// </summary>
    void OnNotifyHasHitTheGround()
    {
        launched = false;
        transform.collider.enabled = true;
        LevelRoot.Instance.BroadcastMessage("OnStartSwinging",
            transform.position,
            SendMessageOptions.DontRequireReceiver);

        if (lastHitData.moveData.moveType == MovelistManager.MoveTypes.grab)
        {
            MovelistManager.Movement splatMove = new MovelistManager.Movement();
            splatMove.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.splatOnGround);

            MovelistManager.HitData splatHit = new MovelistManager.HitData();
            splatHit.moveData = splatMove.moveData;
            splatHit.hitByWho = lastHitData.hitByWho;
            splatHit.whoWasHit = this;
            splatHit.hitDirection = Vector3.zero;

            OnNotifyHit(splatHit);
            Physics.IgnoreCollision(transform.collider, lastHitData.hitByWho.collider, false);
        }
    }
    
    void OnBonusHit(Bonus.BonusObject bonusType)
    {
    }

    /// <summary>
    /// While the jump runs, collision with the waterpost's box collider is disabled, so the pull
    /// can reach the centre; UpdateVelocity then drives the movement each frame.
    /// </summary>
    void OnJumpInWaterpostBegin(WaterPost waterpost)
    {
        Debug.Log("### OnJumpInWaterpostBegin");

        jumpingInWaterpost = true;
        jumpWaterpost = waterpost;

        Physics.IgnoreCollision(
            collider,
            jumpWaterpost.GetComponentInChildren<BoxCollider>(),
            true);

        gameObject.SendMessage("OnWaterpostSeqStart");
    }

    /// <summary>
    /// Clearing the waterpost stops UpdateVelocity from calling UpdateJumpInWaterpost.
    /// </summary>
    void OnJumpInWaterpostEnd()
    {
        jumpingInWaterpost = false;
        jumpWaterpost = null;
        Debug.Log("### OnJumpInWaterpostEnd");
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Caches sibling components and the objects tagged Player, NPCsManager and MainCamera.
    /// Components that are not on the prefab come back null.
    /// </summary>
    void Awake()
    {
        inputs = gameObject.GetComponent<PlayerInputs>();
        humanPlayerRef = GameObject.FindGameObjectWithTag("Player");

        animComp = gameObject.GetComponent<BaseAnimations>();

        myGrabbableItem = gameObject.GetComponent<GrabbableItem>();

        npcsManager = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<NPCsManager>();

        npcAIBehaviour = gameObject.GetComponent<NPC_AI_Behaviour>();

        steeringAgentComp = gameObject.GetComponent<SteeringAgentComponent>();

        healthManager = gameObject.GetComponent<HealthManager>();

        cameraShakeManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShakeManager>();

        npcBlink = gameObject.GetComponent<NPC_Blink>();

        // Boss status comes from the object's tag, not from characterClass. BossIndian is both a
        // big boss and the shaman.
        isBigBoss = gameObject.tag == "BossJailer" ||
                    gameObject.tag == "BossFinal" ||
                    gameObject.tag == "BossIndian";

        isShaman = gameObject.tag == "BossIndian";

        OnReset();

        // CharacterFx is added here and later read by Setup, so Setup has to run after Awake.
        CharacterFx characterFx = gameObject.AddComponent<CharacterFx>();

        // Only the human gets its effect anchors here; NPCs get theirs in Setup.
        if (humanPlayerRef == gameObject)
        {
            characterFx.head = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 Head");
            characterFx.leftHand = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand");
            characterFx.rightHand = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand");
            characterFx.back = transform.FindChild("player/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2");
        }
    }

    /// <summary>
    /// Both managers live on the object tagged GameManagers. Handlers that use them, such as
    /// OnTimeout, OnNotifyHasHitTheGround and OnNotifyDeath, need Start to have run.
    /// </summary>
    void Start()
    {
        movelistManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<MovelistManager>();
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();
    }

    /// <summary>
    /// Velocity is computed before the grabbed position is applied, and the grab pinning then
    /// overrides the transform for that frame. Only NPCs refresh the player and target readings;
    /// the human's values stay as they were.
    /// </summary>
    void Update()
    {
        float dt = TimeManager.Instance.MasterSource.DeltaTime;

		UpdateVelocity();

		if (IsGrabbed)
			UpdatePositionWhenGrabbed();

		if (IsHumanPlayer)
		{
			// only if the human player is moving, the play is NOT idle
			isMoving = inputs.wantedVelocity.sqrMagnitude > float.Epsilon;
        }
        else
        {
            // NPC always awake
            isMoving = true;

            UpdateDistanceFromPlayer();
            UpdateDistanceFromTarget();
        }
    }

    /// <summary>
    /// Clears all waterpost state, so a re-enabled character does not resume a jump or throw into a
    /// stale waterpost.
    /// </summary>
    void OnDisable()
    {
        closerWaterPost = null;

        jumpingInWaterpost = false;
        jumpWaterpost = null;

        willLaunchInWaterpost = false;
        waterpostTarget = null;
    }

    #endregion

    /// <summary>
    /// The holder's grab anchor; UpdatePositionWhenGrabbed places a held character two units below
    /// it.
    /// </summary>
    public Transform grabAnchorTr;
    /// <summary>
    /// The nearest waterpost, read by ShouldThrowInWaterpost and by heavy hits, and cleared by
    /// OnDisable.
    /// </summary>
    public WaterPost closerWaterPost;
}
