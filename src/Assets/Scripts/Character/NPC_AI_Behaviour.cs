/*
 * Drives a non-player fighter's choices: what to target (the human player, another NPC, the
 * pianist, a girl or a pickable object), which move to prepare next, and whether to block, attack
 * or close in. Messages from other components (OnHit, OnNotifyHit, OnAttackCharge, OnEndBlock,
 * OnMoveTo and others) switch the nested AI_FSM between Idle, MoveTo, Hit, Block, Attack and
 * Entrance. LateUpdate ticks the FSM and then runs TakeAIDecision once nextDecisionTime has
 * passed. Entering Idle schedules that time; MoveTo, Hit, Block and Entrance clear it. The shared
 * wantedMovement holds the prepared move: SetupNextAttack and the aiming helpers write it, the FSM
 * reads its attack range, and OnExecuteMovement receives it.
 */
using UnityEngine;
using DALTETEC.Core.FSM;

[AddComponentMenu("Player/BaseAnimations")]
public class NPC_AI_Behaviour : MonoBehaviour
{

    protected bool isTimeout, isFinished;
    /// <summary>
    /// All times are TimeManager master-source TotalTime values, and -1 means not set. A negative
    /// nextDecisionTime turns off TakeAIDecision in LateUpdate. The other three feed cooldowns: 5 s
    /// between blocks for blockers facing the player, 2 s between NPC-versus-NPC attacks, and a 1 s
    /// window after a hit in which an NPC may block.
    /// </summary>
    protected float nextDecisionTime = -1, lastExitBlockTime = -1, lastAttackTime = -1, lastHitTime = -1;
    /// <summary>
    /// Reset to -1 whenever MoveTo is entered with the human player as target.
    /// </summary>
    public float activateTime = -1;
    /// <summary>
    /// Time of the boss's last signature attack (tornado, dance or ram), stamped in OnAttackEnter.
    /// SetupNextAttack compares it against per-boss cooldowns of 15, 10 and 12 seconds. Starting at
    /// -1 makes the first comparison pass early.
    /// </summary>
    protected float lastTornadoAttack = -1;
    protected PlayerCombatLogic combatLogic;
    protected MovelistManager movelistManager;
    protected ObjectsManager objectsManager;
    protected NPCsManager npcsManager;
    protected Character character;

    public Target currentTarget;
    /// <summary>
    /// This NPC's own Target. OnNotifyHit uses it to check whether another NPC is currently aiming
    /// at this one.
    /// </summary>
    public Target myTargetRef;
    /// <summary>
    /// One-shot start orders. The first ChooseNewTarget call consumes them and resets them to None.
    /// TakeAIDecision also reads startAITarget to decide whether this NPC may act during WaitStart.
    /// </summary>
    protected NPCsWaves.AiTarget startAITarget;
    protected NPCsWaves.AiItemAction startItemAction;
    /// <summary>
    /// Move type of the latest attack, recorded in OnAttackEnter. SetupNextAttack uses it to
    /// alternate each boss's two moves, and treats none as "no attack yet".
    /// </summary>
    protected MovelistManager.MoveTypes lastAttackType;

    protected SAB2_GameManager gameManager;
    protected Target humanTargetRef;
    protected Character humanCharacterRef;
    /// <summary>
    /// The single prepared move. Its moveData is chosen by SetupNextAttack, AimAnObject and the
    /// grab or block handlers, and forcedDirection is set just before execution. Its
    /// attackStartRange decides when MoveTo stops and whether TakeAIDecision attacks or closes in.
    /// </summary>
    protected MovelistManager.Movement wantedMovement;
    /// <summary>
    /// Seconds an NPC may spend on non-player targets before TakeAIDecision forces it back to the
    /// player. Start sets it to 17 + (0..999 % 10), giving 17 to 26, and sets 6 for bosses.
    /// </summary>
    protected float timeWithoutTargetingPlayerdelay;

    protected AI_FSM fsm;

    /// <summary>
    /// Grows in LateUpdate while the target is another NPC or an object. It resets whenever the
    /// target is the player, a girl or the pianist.
    /// </summary>
    protected float timeWithoutTargetingPlayer;

    /// <summary>
    /// Void is registered with empty handlers. The numeric values only matter where the FSM library
    /// uses them.
    /// </summary>
    public enum AIState
    {
        Void = -1,
        Idle = 0,
        Hit = 1,
        MoveTo = 2,
        Block = 3,
        Entrance = 4,
        Attack = 5
    }

    /// <summary>
    /// These members read fsm, which is created in Start, so they need Start to have run.
    /// </summary>
    public NPC_AI_Behaviour.AIState FSMState { get { return fsm.State; } }
    public bool IsTimeout { get { return isTimeout; } }
    public bool IsFinished { get { return isFinished; } }

    public bool IsIdle() { return fsm.State == AIState.Idle; }
    public bool IsEntrance() { return fsm.State == AIState.Entrance; }
    public bool IsAttack() { return fsm.State == AIState.Attack; }
    public bool IsMovingTo() { return fsm.State == AIState.MoveTo; }
    public Vector3 Direction { get { return fsm.direction; } }
    public Target CurrentTarget { get { return currentTarget; } set { currentTarget = value; } }
    public NPCsWaves.AiTarget StartAITarget
    {
        set { startAITarget = value; }
        get { return startAITarget; }
    }
    public NPCsWaves.AiItemAction StartAIItemAction
    {
        set { startItemAction = value; }
        get { return startItemAction; }
    }

    /// <summary>
    /// A blocked hit goes through the same retargeting rules as a landed hit.
    /// </summary>
    private void OnNotifyHasBlocked(MovelistManager.HitData hitData)
    {
        OnNotifyHit(hitData);
    }
    private void OnNotifyHit(MovelistManager.HitData hitData)
    {
        // Decides whether to turn toward the attacker. It never does so for an unknown hitter or
        // while carrying a girl, and always does so when the human hit us. A boss busy with the
        // human, or a hit from a boss, gives a 1-in-4 chance: Random.Range(0, 1000) yields 0..999,
        // and 250 of those are divisible by 4. Any other NPC hitter is always retargeted.
        bool retargetToAttacker;
        if (hitData.hitByWho == null || character.IsGrabbingAGirl)
        {
            retargetToAttacker = false;
        }
        else if (hitData.hitByWho.IsHumanPlayer)
        {
            retargetToAttacker = true;
        }
        else if (character.IsBigBoss && currentTarget != null && currentTarget.IsHumanPlayer)
        {
            retargetToAttacker = (Random.Range(0, 1000) % 4 == 0);
        }
        else if (hitData.hitByWho.IsBigBoss)
        {
            retargetToAttacker = (Random.Range(0, 1000) % 4 == 0);
        }
        else
        {
            retargetToAttacker = true;
        }


        // The dead check comes after the decision but before any state change. A dead NPC
        // therefore keeps its target and skips the distance refresh.
        if (character.IsDead)
            return;
        if (retargetToAttacker && hitData.hitByWho.GetComponent<Target>() != currentTarget)
        {


            if (currentTarget != null)
            {
                // A targeted object is told it is no longer aimed at. DontRequireReceiver keeps
                // the call quiet if no receiver exists.
                if (!currentTarget.IsACharacter)
                    currentTarget.gameObject.SendMessage("NoMoreAimedBy", SendMessageOptions.DontRequireReceiver);
                else
                {
                    bool targetIsPianist = (currentTarget.IsACharacter && CurrentTarget.CharacterRef.IsPianist);
                    bool targetIsGirl = (currentTarget.IsACharacter && CurrentTarget.CharacterRef.IsGirl);
                    // If the human struck us while our old target is an NPC aiming back at us (not
                    // the pianist or a girl), that NPC is told to pick a new target. Otherwise it
                    // would keep attacking an opponent that has turned to the player.
                    if (hitData.hitByWho.IsHumanPlayer && !currentTarget.IsHumanPlayer && currentTarget.CharacterRef.NPC_AI_Behaviour.currentTarget == myTargetRef && !targetIsPianist && !targetIsGirl)
                    {
                        Debug.Log("HIJACKED TARGET" + gameObject.name);
                        currentTarget.SendMessage("ChooseNewTarget");
                    }
                }
            }

            // The attacker becomes the target, and SetupNextAttack re-picks the move for it; for
            // example, a punch for a character.
            currentTarget = hitData.hitByWho.GetComponent<Target>();
            SetupNextAttack();
        }
        // The distance is refreshed on every survived hit, because MoveTo and TakeAIDecision read
        // DistanceFromTarget against the new target.
        character.SendMessage("UpdateDistanceFromTarget");
    }
    /// <summary>
    /// Used by the MoveTo stuck check. It needs currentTarget to be non-null, because the first
    /// line reads it before switching to the player.
    /// </summary>
    private void TargetPlayer()
    {
        if (!currentTarget.IsACharacter)
            currentTarget.SendMessage("NoMoreAimedBy");
        currentTarget = humanTargetRef;
        SetupNextAttack();
        SendMessage("OnMoveTo");
    }
    private void ChooseNewTarget()
    {
        float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;

        // Priority order: a pending start item action first, then a pending start target, then the
        // generic choice. Each start order is cleared after use, so it affects only one call.
        // Among item actions, only Catch aims at anything; any other action is simply cleared.
        if (StartAIItemAction != NPCsWaves.AiItemAction.None)
        {
            if (StartAIItemAction == NPCsWaves.AiItemAction.Catch)
            {
                // With something in hand, the NPC picks a character to hit with it; with empty
                // hands, it picks an object to pick up.
                if (character.IsGrabbingSomething)
                    AimACharacter();
                else
                    AimAnObject();
            }
            StartAIItemAction = NPCsWaves.AiItemAction.None;
            character.SendMessage("UpdateDistanceFromTarget");
            gameObject.SendMessage("OnMoveTo");
        }
        else if (startAITarget != NPCsWaves.AiTarget.None)
        {
            switch (startAITarget)
            {
                case NPCsWaves.AiTarget.Player: currentTarget = humanTargetRef; break;
                case NPCsWaves.AiTarget.Pianist:
                    Debug.Log("GO CATCH TH PIANIST");
                    currentTarget = npcsManager.PianistTarget; 
                    break;
                // If no girl is free, the NPC falls back to the player rather than leaving the
                // target empty.
                case NPCsWaves.AiTarget.Girl:
                    Debug.Log("GO CATCH A GIRL");
                    currentTarget = npcsManager.GetAGirlTarget(character); 
                    if (currentTarget == null)
                    {
                        Debug.Log("NO GIRL AVAILABLE");
                        currentTarget = humanTargetRef;
                    }
                    break;
                case NPCsWaves.AiTarget.CloserAi: currentTarget = combatLogic.GetCloserNPC(character).GetComponent<Target>(); break;
                case NPCsWaves.AiTarget.RandomAi: currentTarget = combatLogic.GetRandomNPC(character).GetComponent<Target>(); break;
            }
            SetupNextAttack();

            // Reset so that TakeAIDecision's timeout does not immediately override the start
            // target chosen here.
            timeWithoutTargetingPlayer = 0;

            startAITarget = NPCsWaves.AiTarget.None;
            character.SendMessage("UpdateDistanceFromTarget");
            // Movement starts only when a target was found; otherwise the NPC stays in its current
            // state.
            if(currentTarget != null)
                gameObject.SendMessage("OnMoveTo");
        }
        else
        {
            if (character.IsGrabbingSomething)
            {

                // Holding the human player means the player is thrown at once along this NPC's
                // forward direction. Holding a girl means heading to an escape target. Holding
                // anything else means choosing someone to throw it at.
                if (character.grabbedRef.IsHumanPlayer)
                {
                    MovelistManager.Movement thrown = new MovelistManager.Movement();
                    thrown.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.throwAnNPC);
                    thrown.forcedDirection = transform.forward;
                    character.SendMessage("OnExecuteMovement", thrown);
                }
                else if (character.grabbedRef.IsACharacter && character.grabbedRef.CharacterRef.IsGirl)
                {
                    currentTarget = npcsManager.GetAGirlEscapeTarget();
                }
                else
                    AimACharacterToHitWithThrow();
            }
            else if (npcsManager.CanTargetPlayer(character))
            {
                Debug.Log("CANNOT TARGET PLAYER");
                currentTarget = humanTargetRef;
                SetupNextAttack();
            }
            else
                AimAnObject();
            character.SendMessage("UpdateDistanceFromTarget");
            if (currentTarget != null)
                gameObject.SendMessage("OnMoveTo");
            else
                Debug.Log("errore nella choose target non ho un target");
        }
    }
    /// <summary>
    /// Picks a throw target for an NPC holding something. A held character gives 50/50 between the
    /// player and the closest NPC (500 of the 1000 values are even). Pianist levels give 50/50
    /// between the player and the pianist. Girl levels give the player if allowed, otherwise a
    /// random NPC. Otherwise the player has a 334-in-1000 chance, and only while fewer than two
    /// enemies are on them. Any null result falls back to the player.
    /// </summary>
    private void AimACharacterToHitWithThrow()
    {
        if (character.grabbedRef.IsACharacter)
        {
            if (Random.Range(0, 1000) % 2 == 0)
                currentTarget = humanTargetRef;
            else currentTarget = combatLogic.GetCloserNPC(character).GetComponent<Target>();
        }
        else if (gameManager.IsPianistLevel)
        {
            if (Random.Range(0, 1000) % 2 == 0)
                currentTarget = humanTargetRef;
            else currentTarget = npcsManager.PianistTarget;
        }
        else if (gameManager.IsGirlLevel)
        {
            if (npcsManager.CanTargetPlayer(character))
                currentTarget = humanTargetRef;
            else currentTarget = combatLogic.GetRandomNPC(character).GetComponent<Target>();
        }
        else if (Random.Range(0, 1000) % 3 == 0 && npcsManager.EnemiesOnPlayerCount() < 2)
        {
            currentTarget = humanTargetRef;
        }
        else
        {
            currentTarget = combatLogic.GetRandomNPC(character).GetComponent<Target>();
        }
        if (currentTarget == null)
            currentTarget = humanTargetRef;
    }
    /// <summary>
    /// Unlike AimAnObject, this does not change wantedMovement, so callers that need a matching
    /// move call SetupNextAttack. On pianist levels, the player is chosen only when the coin flip
    /// succeeds and targeting is allowed; otherwise the pianist is chosen.
    /// </summary>
    private void AimACharacter()
    {
        if (gameManager.IsPianistLevel)
        {
            if (Random.Range(0, 1000) % 2 == 0 && npcsManager.CanTargetPlayer(character))
                currentTarget = humanTargetRef;
            else currentTarget = npcsManager.PianistTarget;
        }
        else
            if (npcsManager.CanTargetPlayer(character))
            currentTarget = humanTargetRef;
        else currentTarget = combatLogic.GetCloserNPC(character).GetComponent<Target>();

    }
    /// <summary>
    /// Aims at the closest object this NPC may take and prepares NPCGrabItem. TryToCatchBottle is
    /// set true only when that object is a bottle. When no object is available, it falls back to a
    /// character and rebuilds the move to fit that character.
    /// </summary>
    private void AimAnObject()
    {
        SAB2_Object closer = objectsManager.GetCloserObjectForNPC(character);
        if (closer != null)
        {
            currentTarget = closer.GetComponent<Target>();
            wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCGrabItem);
            character.TryToCatchBottle = closer.objectType == SAB2_Object.ObjectTypes.bottle;
            GameObject.Find("testSphere1").transform.position = currentTarget.transform.position;
        }
        else
        {
            Debug.Log("NO OBJECTS TO AIM");
            AimACharacter();
            SetupNextAttack();
        }
    }

    private void OnNotifyDeath(Character whoIsDead)
    {
        // A death notice for this NPC only drops its target. The death of its target also
        // schedules a decision for now, so the next LateUpdate with advanced time calls
        // TakeAIDecision, which then runs ChooseNewTarget because the target is null.
        if (character == whoIsDead)
        {
            CurrentTarget = null;
        } else if (whoIsDead.GetComponent<Target>() == CurrentTarget)
        {
            CurrentTarget = null;
            nextDecisionTime = TimeManager.Instance.MasterSource.TotalTime;
        }
    }


    private void TakeAIDecision()
    {
        // Pianists and girls never make combat decisions. They only move through messages.
        if (character.IsDead || character.IsPianist || character.IsGirl)
            return;
        // During WaitStart, an NPC returns without deciding if its start target is None, Player,
        // Girl or Pianist, or if its class is Sudist or Nordist.
        if (gameManager.GameState == SAB2_GameManager.GameStates.WaitStart && (startAITarget == NPCsWaves.AiTarget.None || startAITarget == NPCsWaves.AiTarget.Player || startAITarget == NPCsWaves.AiTarget.Girl || startAITarget == NPCsWaves.AiTarget.Pianist || character.characterClass == Character.CharacterClasses.Sudist || character.characterClass == Character.CharacterClasses.Nordist))
            return;


        float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;

        // The decision is consumed here. The branches below either re-arm nextDecisionTime or
        // depend on a state change, such as entering Idle, to schedule the next one.
        nextDecisionTime = -1;


        float actualTimeWithoutPlayerDelay = timeWithoutTargetingPlayerdelay;
        bool attackBigBoss = (CurrentTarget != null && CurrentTarget.IsACharacter && CurrentTarget.CharacterRef.IsBigBoss);
        // While fighting a big boss, the player timeout shortens to 5 + (0..999 % 5), which gives
        // 5 to 9 seconds.
        if (attackBigBoss)
            actualTimeWithoutPlayerDelay = 5 + Random.Range(0, 1000) % 5;
        // After spending too long on other targets, the NPC returns to the player and starts
        // moving, unless it is carrying a girl. The timer restarts at zero.
        if (timeWithoutTargetingPlayer > actualTimeWithoutPlayerDelay && !character.IsGrabbingAGirl)
        {
            currentTarget = humanTargetRef;
            character.SendMessage("UpdateDistanceFromTarget");
            gameObject.SendMessage("OnMoveTo");
            timeWithoutTargetingPlayer = 0;
            return;
        }

        if (currentTarget == null)
        {
            ChooseNewTarget();
        }
        else
        {
            if (currentTarget != null)
            {
                bool canAttackPlayer = npcsManager.CanAttackPlayer(character);
                bool block = false;
                // Blocking is considered only against a character and only with empty hands.
                // Against the human, only blockers block, and only 5 s after their last block. A
                // 1-in-3 roll (or not being allowed to attack) then leads to a 50% roll, about
                // 16.7% in total. Against an NPC, the NPC must have been hit within 1 s and be 2 s
                // past its last block, then win a 1-in-3 roll; bosses never block NPCs, and no NPC
                // blocks the pianist.
                if (currentTarget.IsACharacter && !character.IsGrabbingSomething)
                {
                    if (currentTarget.IsHumanPlayer)
                    {

                        if (character.IsBlocker && elapsedTime - lastExitBlockTime > 5)
                        {
                            if (Random.Range(0, 1000) % 3 == 0 || !canAttackPlayer)
                            {
                                block = (Random.Range(0, 1000) % 2) == 0;
                            }
                        }
                        
                    }
                    else
                    {
                        block = elapsedTime - lastHitTime < 1 && elapsedTime - lastExitBlockTime > 2 && Random.Range(0, 1000) % 3 == 0 && !character.IsBigBoss && !CurrentTarget.CharacterRef.IsPianist;
                    }
                }
                if (block)
                {
                    // The block move overwrites the prepared attack in wantedMovement. OnEndBlock
                    // later calls SetupNextAttack to rebuild it.
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.block);
                    gameObject.SendMessage("OnExecuteMovement", wantedMovement);
                }
                else
                {
                    

                    bool attack;
                    // The pianist gets 15% extra reach. For example, an attackStartRange of 2 lets
                    // the attack start from 2.3.
                    bool mustGetCloserBeforeAttack = character.DistanceFromTarget > wantedMovement.moveData.attackStartRange;
                    if (currentTarget.IsACharacter && currentTarget.CharacterRef.IsPianist)
                    {

                        mustGetCloserBeforeAttack = character.DistanceFromTarget > wantedMovement.moveData.attackStartRange * 1.15f;
                    }
                    if (currentTarget.IsHumanPlayer)
                    {
                        // Against the player, the NPCs manager must allow an attack, unless the
                        // NPC is holding something to throw. In both cases the player must be in
                        // range.
                        attack = (canAttackPlayer || character.IsGrabbingSomething) && !mustGetCloserBeforeAttack;

                    }
                    else if (!currentTarget.IsACharacter)
                    {
                        
                        // For an object, the prepared move (NPCGrabItem from AimAnObject) runs
                        // regardless of distance.
                        attack = true;
                    }
                    else if (character.IsGrabbingSomething)
                    {
                        attack = !mustGetCloserBeforeAttack;
                    }
                    else if (character.IsBigBoss)
                    {
                        // Bosses attack NPCs only every 3 s. Other NPCs (below) attack every 2 s,
                        // and only if the target is not already IsAttackingForNPC.
                        attack = elapsedTime - lastAttackTime > 3 && !mustGetCloserBeforeAttack;
                    }
                    else if (currentTarget.CharacterRef.IsPianist)
                    {
                        attack = npcsManager.CanAttackPianist() && !mustGetCloserBeforeAttack;
                    }
                    else
                        attack = elapsedTime - lastAttackTime > 2 && !mustGetCloserBeforeAttack && !currentTarget.CharacterRef.IsAttackingForNPC;

                    if (attack)
                    {
                        // The NPC aims straight at the target at the moment of execution.
                        wantedMovement.forcedDirection = character.ToTargetDir;

                        if (CurrentTarget.IsHumanPlayer)
                            npcsManager.SendMessage("OnNotifyAttackPlayer");
                        gameObject.SendMessage("OnExecuteMovement", wantedMovement);
                    }
                    else
                    {
                        if (mustGetCloserBeforeAttack)
                        {
                            // When the target is out of range, the NPC stays idle and re-enters
                            // MoveTo after 0.45 + (0..4) × 0.01 s, so 0.45 to 0.49 s, or 0.2 s for
                            // bosses. OnIdleExec sends OnMoveTo once fsm.nextActionTime passes.
                            float randomTime = 0.45f + (Random.Range(0, 1000) % 5) * 0.01f;
                            if (character.IsBigBoss)
                                randomTime = 0.2f;
                            fsm.nextActionTime = elapsedTime + randomTime;
                            nextDecisionTime = -1;
                        }
                        else
                        {
                            // When in range but held back by a cooldown or permission, the NPC
                            // retries in 0.5 s, or 0.2 s against the pianist.
                            nextDecisionTime = elapsedTime + 0.5f;
                            if (currentTarget.IsACharacter && currentTarget.CharacterRef.IsPianist)
                            {
                                nextDecisionTime = elapsedTime + 0.2f;
                            }
                            
                        }
                    }
                }

            }
        }
    }
    void Awake()
    {
        // Created in Awake, so the object exists before any handler or SetupNextAttack writes its
        // fields.
        wantedMovement = new MovelistManager.Movement();

    }
    void Start()
    {
        combatLogic = gameObject.GetComponent<PlayerCombatLogic>();
        // Managers are found by tag, so objects tagged GameManagers, NPCsManager, ObjectsManager
        // and Player must be in the scene.
        movelistManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<MovelistManager>();
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();
        npcsManager = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<NPCsManager>();
        objectsManager = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>();
        character = gameObject.GetComponent<Character>();

        GameObject humanPlayer = GameObject.FindGameObjectWithTag("Player");
        humanTargetRef = humanPlayer.GetComponent<Target>();
        humanCharacterRef = humanPlayer.GetComponent<Character>();
        myTargetRef = gameObject.GetComponent<Target>();
        // The FSM is built last because its constructor reads components on this GameObject and
        // the Player-tagged character.
        fsm = new AI_FSM(this);
        isTimeout = false;
        lastAttackTime = -1f;
        // For example, a roll of 734 gives 734 % 10 = 4 and a delay of 21 s. Bosses use a fixed 6
        // s instead.
        timeWithoutTargetingPlayerdelay = 17 + Random.Range(0, 1000) % 10;
        if (character.IsBigBoss)
            timeWithoutTargetingPlayerdelay = 6;
    }


    void LateUpdate()
    {
        // The FSM runs first, so any state entered in this frame (for example, Idle scheduling
        // nextDecisionTime) is seen by the decision check below.
        fsm.Update();
        float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;

        float deltatime = TimeManager.Instance.MasterSource.DeltaTime;

        // The comparison is strict, so a time set to "now" triggers on a later frame.
        if (nextDecisionTime >= 0 && elapsedTime > nextDecisionTime)
        {
            TakeAIDecision();
        }

        // The timeout only counts while a target exists and the match has started.
        if (CurrentTarget != null && gameManager.GameState != SAB2_GameManager.GameStates.WaitStart)
        {
            if (currentTarget.IsHumanPlayer || (currentTarget.IsACharacter && CurrentTarget.CharacterRef.IsGirl) || (currentTarget.IsACharacter && CurrentTarget.CharacterRef.IsPianist))
                timeWithoutTargetingPlayer = 0;
            else
                timeWithoutTargetingPlayer += deltatime;
        }
        if(character.IsGirl)
        {
            // A girl past z 2.8 is marked out once. The girlIsOut flag keeps OnOneGirlOut from
            // being broadcast again.
            if(transform.position.z > 2.8f && !character.girlIsOut)
            {
                character.girlIsOut = true;
                LevelRoot.Instance.BroadcastMessage("OnOneGirlOut", transform.position);
            }
        }
    }

    private void OnAimedObjectLost()
    {

        // The aimed object is gone: a holding NPC turns to a character, and an empty-handed NPC
        // looks for another object, then moves.
        if (character.IsGrabbingSomething)
        {
            AimACharacter();
        }
        else
        {
            AimAnObject();
        }
        character.SendMessage("UpdateDistanceFromTarget");

        SendMessage("OnMoveTo");
    }
    private void OnGirlGoBackToStartPos()
    {
        // For a girl, OnMoveTo sets MoveTo directly, and MoveTo's entry sends her to her start
        // position.
        Debug.Log("GIRL GO BACK MSG");
        SendMessage("OnMoveTo");
    }

    void SetupNextAttack()
    {
        float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;

        // Each boss alternates two moves, and each boss's signature move waits on a cooldown from
        // lastTornadoAttack. Other classes pick a move from what they hold and what they target.
        switch (character.characterClass)
        {
            case Character.CharacterClasses.BossJailer:
                // Jailer: a chain attack opens and also follows a tornado; otherwise a tornado
                // comes once 15 s have passed since the last one. For example, last tornado at t=3
                // and now t=20 gives 17 > 15, so a tornado.
                if(lastAttackType == MovelistManager.MoveTypes.none)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossChainAttack);
                }
                else if(lastAttackType == MovelistManager.MoveTypes.BossTornadoAttack)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossChainAttack);
                }
                else
                {
                    if(elapsedTime - lastTornadoAttack > 15)
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossTornadoAttack);
                    else
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossChainAttack);

                }
                break;
            case Character.CharacterClasses.BossIndian:
                // Indian: a dance opens and is followed by the axe; otherwise a dance comes after
                // 10 s, else the axe.
                if (lastAttackType == MovelistManager.MoveTypes.none)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossDanceAttack);
                }
                else if (lastAttackType == MovelistManager.MoveTypes.BossDanceAttack)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossAxeAttack);
                }
                else
                {
                    if (elapsedTime - lastTornadoAttack > 10)
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossDanceAttack);
                    else
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossAxeAttack);

                }
                break;
            case Character.CharacterClasses.BossFinal:
                // Final boss: a ram opens and is followed by a slam; otherwise a ram comes after
                // 12 s, else a slam.
                if (lastAttackType == MovelistManager.MoveTypes.none)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossRamAttack);
                }
                else if (lastAttackType == MovelistManager.MoveTypes.BossRamAttack)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossSlamAttack);
                }
                else
                {
                    if (elapsedTime - lastTornadoAttack > 12)
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossRamAttack);
                    else
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.BossSlamAttack);

                }
                break;
            default:
                // Default classes throw whatever they hold (big or small throw by object size),
                // grab a targeted girl, punch any other character, and otherwise prepare
                // NPCGrabItem for an object or a null target.
                if (character.IsGrabbingSomething)
                {
                    if (character.IsGrabbingBig)
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCThrowBigObject);
                    else
                        wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCThrowSmallObject);
                }

                else if (currentTarget != null && currentTarget.IsACharacter && currentTarget.CharacterRef.IsGirl)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCGrabAttack);
                }
                else if (currentTarget != null && currentTarget.IsACharacter)
                {
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCPunchAttack);
                }
                else
                    wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCGrabItem);
                break;
        }
        // The distance is refreshed because callers often change the target just before this call.
        character.SendMessage("UpdateDistanceFromTarget");

    }
    private void OnEndBlock()
    {
        // Restores an attack move after TakeAIDecision replaced wantedMovement with the block
        // move.
        SetupNextAttack();
    }
    private void CounterAttack()
    {
        SetupNextAttack();
        // Sent by OnBlockExec; the counter is aimed at the player specifically, not at
        // currentTarget.
        wantedMovement.forcedDirection = character.ToPlayerDir;
        character.SendMessage("OnExecuteMovement", wantedMovement);
    }

    void OnNotifyHasGrabbed()
    {
        // The target is cleared so the next decision goes through ChooseNewTarget's holding
        // branch.
        currentTarget = null;

        if (character.grabbedRef.IsACharacter && character.grabbedRef.CharacterRef.IsGirl)
        {
            // Collision with the Wall_top object is switched off while carrying a girl, and OnHit
            // switches it back on.
            Physics.IgnoreCollision(collider, GameObject.FindGameObjectWithTag("Wall_top").collider, true);
            LevelRoot.Instance.BroadcastMessage("OnGirlHasBeenGrabbed", SendMessageOptions.DontRequireReceiver);
        }
        
    }
    void SetTargetToGirl()
    {
        // If no girl is free, the NPC aims at an object instead. SetupNextAttack then prepares a
        // grab attack or a grab-item move to match.
        currentTarget = npcsManager.GetAGirlTarget(character);
        if (currentTarget == null)
        {
            AimAnObject();
        }
        SetupNextAttack();
        character.SendMessage("UpdateDistanceFromTarget");

        SendMessage("OnMoveTo");
    }
    void OnGirlBeingGrabbed(Target girlTarget)
    {
        // When someone else grabs our girl target, the NPC switches to another girl. This does not
        // apply if this NPC is the one carrying a girl.
        if (girlTarget == currentTarget && !character.IsGrabbingAGirl)
        {
            Debug.Log("SHOULD CHANGE HERE");
            SetTargetToGirl();
        }
    }
    void OnNotifyHasGrabbedObject()
    {
        // The target is cleared and the throw move is prepared, sized by the held object.
        currentTarget = null;
        if (character.IsGrabbingBig)
            wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCThrowBigObject);
        else
            wantedMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.NPCThrowSmallObject);
    }
    void OnNotifyThrow()
    {
        SetupNextAttack();
    }
    void OnLaunchedForced()
    {
        SetupNextAttack();
    }

    void OnMoveTo()
    {
        
        // Girls always enter MoveTo, which sends them back to their start position.
        if (character.IsGirl)
        {
            fsm.State = AIState.MoveTo;
        }
        else
        {
            if (CurrentTarget == null)
            {
                SendMessage("OnIdle");
            }
            else
            {

                // When the player is the target but the NPCs manager allows no more NPCs on them,
                // the NPC is redirected. A holding NPC picks a character. On girl levels, an
                // empty-handed NPC goes after a girl 25% of the time. Otherwise it goes for an
                // object.
                if (CurrentTarget.IsHumanPlayer && !npcsManager.CanTargetPlayer(character))
                {
                    if (character.IsGrabbingSomething)
                    {

                        AimACharacter();
                    }
                    else if (gameManager.IsGirlLevel && Random.Range(0, 1000) % 4 == 0)
                    {
                        SetTargetToGirl();
                    }
                    else
                    {
                        AimAnObject();
                    }
                }
                character.SendMessage("UpdateDistanceFromTarget");
                fsm.State = AIState.MoveTo;
            }
        }
    }
    void OnEntrance()
    {
        fsm.State = AIState.Entrance;
    }
    void OnIdle()
    {
        fsm.State = AIState.Idle;
    }
    void OnHit()
    {
        // Pianists and girls never enter Hit. For others, the Wall_top collision is switched back
        // on, undoing the girl-carry change.
        if (character.IsPianist || character.IsGirl)
            return;
        fsm.State = AIState.Hit;
        Physics.IgnoreCollision(collider, GameObject.FindGameObjectWithTag("Wall_top").collider, false);
    }
    void OnStartBlock()
    {
        fsm.State = AIState.Block;
    }
    void OnExitBlock()
    {
        // Starts the cooldowns that TakeAIDecision checks before blocking again.
        lastExitBlockTime = TimeManager.Instance.MasterSource.TotalTime;
    }
    void OnAttackCharge()
    {
        fsm.State = AIState.Attack;
        // Bosses pick their next combo move while the current one is still charging.
        if (character.IsBigBoss)
            SetupNextAttack();

    }
    void OnStartThrow()
    {
        fsm.State = AIState.Attack;
    }
    void OnReset()
    {
        // Clears the cooldown timestamps, so the next attack and block checks pass at once.
        lastAttackTime = -1;
        lastHitTime = -1;
    }

    private void OnThrow()
    {
        fsm.State = AIState.Attack;
    }
    void OnSteeringRequestSucceeded()
    {
        // An entrance ends when navigation reports arrival at the door target. Idle then schedules
        // the first decision.
        if (fsm.State == AIState.Entrance)
        {
            fsm.State = AIState.Idle;
        }
    }

    /// <summary>
    /// Each state has enter, exec and exit handlers, and exec runs from fsm.Update in LateUpdate.
    /// direction is the facing exposed through Direction. Each state turns it toward
    /// wantedDirection at 10, 30 or 40 radians per second, multiplied by delta time in
    /// Vector3.RotateTowards.
    /// </summary>
    protected class AI_FSM : FSM.Object<AI_FSM, AIState>
    {
        protected NPC_AI_Behaviour npcAIComp;

        protected NavigationAgentComponent navigationAgentComp;
        protected SteeringAgentComponent steeringAgentComp;
        protected BaseAnimations animComp;
        protected CharacterController characterController;
        protected Character humanCharacter;
        protected Character humanCharacterRef;

        protected float lastAttackNormTime = -1;
        protected float stateEnterTime = 0;

        /// <summary>
        /// The time at which Idle sends OnMoveTo, set by TakeAIDecision when the target is out of
        /// reach. A value of -1 means none.
        /// </summary>
        public float nextActionTime = -1;
        protected SAB2_GameManager gameManager;
        protected SAB2_CameraManager cameraManager;
        protected Character character;
        protected float randomRange;
        protected PlayerCombatLogic combatLogic;
        /// <summary>
        /// A value of -1 means the NPC is not slowed. Otherwise it holds the time the NPC's
        /// controller speed first dropped to 1 or below during MoveTo.
        /// </summary>
        protected float stuckTimer;
        /// <summary>
        /// The steering top speed is captured once, so MoveTo can restore it after the 1.1 cap used
        /// while carrying a girl.
        /// </summary>
        protected float baseRunSpeed;

        public bool actionTaken = false;
        public bool launched;
        public Vector3 direction;
        protected Vector3 wantedDirection;
        public Animation playerAnim;
        public Animation PlayerAnim { get { return playerAnim; } }

        public AI_FSM(NPC_AI_Behaviour _npcAIComp)
        {
            npcAIComp = _npcAIComp;
            navigationAgentComp = npcAIComp.gameObject.GetComponent<NavigationAgentComponent>();
            steeringAgentComp = npcAIComp.gameObject.GetComponent<SteeringAgentComponent>();
            combatLogic = npcAIComp.gameObject.GetComponent<PlayerCombatLogic>();
            animComp = npcAIComp.gameObject.GetComponent<BaseAnimations>();
            character = npcAIComp.gameObject.GetComponent<Character>();
            characterController = npcAIComp.GetComponent<CharacterController>();
            
            humanCharacterRef = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
            // Read before any state runs, so it is the configured speed and not a slowed one.
            baseRunSpeed = steeringAgentComp.m_maxSpeed;


            // Void is registered with empty handlers.
            AddState(AIState.Void, delegate { }, delegate { }, delegate { });


            AddState(AIState.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
            AddState(AIState.Hit, OnHitEnter, OnHitExec, OnHitExit);
            AddState(AIState.MoveTo, OnMoveToEnter, OnMoveToExec, OnMoveToExit);
            AddState(AIState.Block, OnBlockEnter, OnBlockExec, OnBlockExit);
            AddState(AIState.Attack, OnAttackEnter, OnAttackExec, OnAttackExit);
            AddState(AIState.Entrance, OnEntranceEnter, OnEntranceExec, OnEntranceExit);

            gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponentInChildren<SAB2_GameManager>();
            cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_CameraManager>();
            character = npcAIComp.gameObject.GetComponent<Character>();

            direction = npcAIComp.transform.forward;
            wantedDirection = npcAIComp.transform.forward;

            RandomizeStuff();
            

        }

        protected void RandomizeStuff()
        {
            
        }
        /// <summary>
        /// Clears pending movement and attack timing.
        /// </summary>
        public void OnResetAnimFsm()
        {

            RandomizeStuff();
            nextActionTime = -1;
            lastAttackNormTime = -1;
        }

        private void OnIdleEnter(AI_FSM self, float time)
        {
            // The pianist faces a fixed direction and leaves nextDecisionTime unchanged.
            if (character.IsPianist)
            {
                direction = new Vector3(-0.38f, 0, 0.5f);
                direction.Normalize();
            }
            else
            {
                wantedDirection = npcAIComp.transform.forward;
                direction = wantedDirection;
                // Navigation stops, and a decision is scheduled after 0.05 + (0..9) × 0.01 s, so
                // 0.05 to 0.14 s. Bosses decide at once. An NPC holding the human player waits 0.1
                // + (1..5) × 0.1 s, so 0.2 to 0.6 s; an NPC holding anything else decides at once.
                navigationAgentComp.CancelActiveRequest();
                float randomDelay = 0.05f + (Random.Range(1, 1000) % 10) * 0.01f;
                if(character.IsBigBoss)
                    randomDelay = 0;
                if (character.IsGrabbingSomething)
                {
                    if (character.grabbedRef.IsHumanPlayer)
                        randomDelay = 0.1f+Random.Range(1, 6)*0.1f;
                    else
                        randomDelay = 0;
                }

                npcAIComp.nextDecisionTime = TimeManager.Instance.MasterSource.TotalTime + randomDelay;
                // Cleared so Idle does not re-enter MoveTo until TakeAIDecision asks for it.
                nextActionTime = -1;
            }
            

        }
        private void OnIdleExec(AI_FSM self, float time)
        {
            float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;
            if (character.IsPianist || character.IsGirl)
                return;

            // With no target, the NPC faces the player, unless it carries a big object, in which
            // case it keeps its heading. Otherwise it turns toward the target.
            if (npcAIComp.currentTarget == null)
            {
                wantedDirection = ((humanCharacterRef.transform.position - npcAIComp.transform.position)).normalized;
                if (character.IsGrabbingBig)
                    wantedDirection = npcAIComp.transform.forward;
            }

            else
            {

                wantedDirection = character.ToTargetDir;
            }
            float deltatime = TimeManager.Instance.MasterSource.DeltaTime;
            direction = Vector3.RotateTowards(direction, wantedDirection, deltatime * 10, 0);

            // Starts moving again once the re-approach time set by TakeAIDecision arrives.
            if (nextActionTime >= 0 && elapsedTime >= nextActionTime)
            {
                npcAIComp.SendMessage("OnMoveTo");
            }
        }
        private void OnIdleExit(AI_FSM self, float time)
        {
        }

        private void OnMoveToEnter(AI_FSM self, float time)
        {
            stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
            // A girl walks back to her start position, and the NPCs manager is told she is free.
            if (character.IsGirl)
            {
                Debug.Log("girl will move to" + character.startPosition + "now is at" + character.transform.position);
                navigationAgentComp.MoveToPosition(character.startPosition, 0.5f);
                npcAIComp.npcsManager.SendMessage("OnGirlFreed");

            }
            else
            {
                if (character.IsGrabbingAGirl)
                {
                    steeringAgentComp.m_maxSpeed = 1.1f;
                }
                else
                {
                    steeringAgentComp.m_maxSpeed = baseRunSpeed;
                }
                if (npcAIComp.currentTarget == null)
                {
                    Debug.Log("null qui");
                    npcAIComp.SendMessage("OnIdle");
                    return;
                }
                if (npcAIComp.currentTarget.IsACharacter && !npcAIComp.currentTarget.CharacterRef.IsPianist)
                {
                    // Stops short by a random 5–20% of the attack range for non-pianist
                    // characters. For example, with a range of 2, randomRange is 0.1 to 0.4, so
                    // the NPC stops at a distance of 1.9 to 1.6. This spreads attackers around a
                    // target.
                    randomRange = npcAIComp.wantedMovement.moveData.attackStartRange * 0.05f * (Random.Range(0, 1000) % 4 + 1);
                }
                else
                    randomRange = 0;
                if (npcAIComp.currentTarget.IsHumanPlayer)
                    npcAIComp.activateTime = -1;
                // No decisions run while moving. Arrival, handled by switching to Idle, schedules
                // the next one.
                npcAIComp.nextDecisionTime = -1;
                navigationAgentComp.MoveToGameObject(npcAIComp.currentTarget.gameObject, 0.5f);
                
                direction = npcAIComp.gameObject.transform.forward;
                stuckTimer = -1f;
            }
        }
        private void OnMoveToExec(AI_FSM self, float time)
        {
            float deltatime = TimeManager.Instance.MasterSource.DeltaTime;
            float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;
            // The NPC faces along the steering velocity.
            wantedDirection = steeringAgentComp.m_wantedVelocity.normalized;
            direction = Vector3.RotateTowards(direction, wantedDirection, deltatime * 30, 0);
            if (character.IsGirl)
            {
                Vector3 wantedPosition = character.startPosition - npcAIComp.transform.position;

                float lengthToTarget = wantedPosition.magnitude;
                // A girl stops within 0.3 of her start position, or when steering has stopped
                // after more than 1 s in the state.
                if (lengthToTarget < 0.3f || (steeringAgentComp.m_wantedVelocity.magnitude <= 0 && elapsedTime - stateEnterTime > 1))
                {
                    npcAIComp.gameObject.transform.BroadcastMessage("OnIdle");
                }
            }
            else
            {
                float currentDistance = character.DistanceFromTarget;


                // The stop range is the move's start range minus this approach's random offset.
                // The pianist gets 5% more.
                float attackRange = npcAIComp.wantedMovement.moveData.attackStartRange - randomRange;

                if (npcAIComp.currentTarget != null && npcAIComp.currentTarget.IsACharacter && npcAIComp.currentTarget.CharacterRef.IsPianist)
                    attackRange *= 1.05f;
                if (currentDistance <= attackRange)
                {
                    // A girl carrier in range sends OnFinishedBlinking for both the girl and
                    // itself instead of going idle.
                    if (character.IsGrabbingAGirl)
                    {
                        npcAIComp.npcsManager.SendMessage("OnFinishedBlinking",character.grabbedRef.gameObject);
                        npcAIComp.npcsManager.SendMessage("OnFinishedBlinking", character.gameObject);
                    }
                    else
                    {
                        npcAIComp.gameObject.transform.BroadcastMessage("OnIdle");
                    }

                }
                else
                {
                    
                    // Moving at speed 1 or below for more than 0.5 s counts as stuck. The NPC then
                    // goes back to the player, or, if the player is dead, to the closest NPC.
                    if (characterController.velocity.magnitude <= 1 && !character.IsGrabbingAGirl)
                    {
                        if (stuckTimer < 0)
                        {
                            stuckTimer = elapsedTime;
                        }
                        else
                        {
                            if (elapsedTime - stuckTimer > 0.5f)
                            {
                                Debug.Log("casino"+ npcAIComp.gameObject.name);
                                if (npcAIComp.humanTargetRef.CharacterRef.IsDead)
                                {
                                    npcAIComp.currentTarget = combatLogic.GetCloserNPC(character).GetComponent<Target>();
                                    Debug.Log("QUIQUI"+ npcAIComp.currentTarget); ;
                                }
                                else
                                    npcAIComp.SendMessage("TargetPlayer");
                            }
                        }
                    }
                    else
                    {   
                        stuckTimer = -1f;
                    }
                }
            }


        }
        private void OnMoveToExit(AI_FSM self, float time)
        {
            if (character.IsGirl)
                Debug.Log("GIRL MOVE TO EXIT");
        }

        private void OnHitEnter(AI_FSM self, float time)
        {
            // Decisions and navigation stop during a hit stun, and the hit time is recorded for
            // the NPC-versus-NPC block window.
            npcAIComp.nextDecisionTime = -1;
            navigationAgentComp.CancelActiveRequest();
            direction = npcAIComp.gameObject.transform.forward;
            npcAIComp.lastHitTime = TimeManager.Instance.MasterSource.TotalTime;
            if (character.IsGrabbed)
                return;
            // Back hits and boss chain hits keep the current facing. Other hits turn the NPC
            // toward a known attacker, or keep its forward direction when the attacker is unknown.
            if (character.LastHitData.moveData.hitAnimType == MovelistManager.HitAnimationTypes.Back || character.LastHitData.moveData.hitAnimType == MovelistManager.HitAnimationTypes.BossChainHit)
            {
                wantedDirection = direction;
            }
            else if (character.LastHitData.hitByWho != null)
            {
                Vector3 directionTarget = (character.LastHitData.hitByWho.transform.position - npcAIComp.gameObject.transform.position);
                directionTarget.Normalize();
                wantedDirection = directionTarget;

            }
            else
            {
                wantedDirection = npcAIComp.gameObject.transform.forward;
            }
        }
        private void OnHitExec(AI_FSM self, float time)
        {
            float deltatime = TimeManager.Instance.MasterSource.DeltaTime;

            // While grabbed, the facing follows the transform and does not rotate.
            if (character.IsGrabbed)
            {
                direction = wantedDirection = character.transform.forward;
                return;
            }
            direction = Vector3.RotateTowards(direction, wantedDirection, deltatime * 40, 0);
            if (character.IsGrabbed)
                return;

        }
        private void OnHitExit(AI_FSM self, float time)
        {
        }

        private void OnAttackEnter(AI_FSM self, float time)
        {
            // Navigation stops, and the NPC faces the target. The NPCs manager is told about
            // attacks on the player or the pianist.
            navigationAgentComp.CancelActiveRequest();
            if (npcAIComp.currentTarget == null)
            {
                Debug.Log("VUOTA NELLA ONATTACK");
            }
            else
                wantedDirection = (npcAIComp.currentTarget.transform.position - npcAIComp.gameObject.transform.position).normalized;
            if (npcAIComp.currentTarget != null && npcAIComp.currentTarget.IsHumanPlayer)
                npcAIComp.npcsManager.SendMessage("OnNotifyAttackPlayer");
            if(npcAIComp.currentTarget != null && npcAIComp.currentTarget.IsACharacter && npcAIComp.currentTarget.CharacterRef.IsPianist)
            {
                npcAIComp.npcsManager.SendMessage("OnNotifyAttackPianist");
            }
            // These stamps drive the cooldowns in TakeAIDecision and the boss alternation in
            // SetupNextAttack.
            npcAIComp.lastAttackTime = TimeManager.Instance.MasterSource.TotalTime;
            npcAIComp.lastAttackType = npcAIComp.wantedMovement.moveData.moveType;
            if(npcAIComp.wantedMovement.moveData.moveType == MovelistManager.MoveTypes.BossTornadoAttack ||
               npcAIComp.wantedMovement.moveData.moveType == MovelistManager.MoveTypes.BossDanceAttack ||
               npcAIComp.wantedMovement.moveData.moveType == MovelistManager.MoveTypes.BossRamAttack)
            {
                npcAIComp.lastTornadoAttack = TimeManager.Instance.MasterSource.TotalTime;
            }
        }
        private void OnAttackExec(AI_FSM self, float time)
        {
            bool isChargedAttack;
            // For charged boss moves (chain, slam), steering continues through the charge loop;
            // for other moves, only during the charge start. Throws steer in both cases.
            if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossChainAttack
                || character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossSlamAttack)
                isChargedAttack = true;
            else
                isChargedAttack = false;

            if (isChargedAttack ? animComp.IsAttackCharge() || animComp.IsThrow() : animComp.IsAttackChargeStart() || animComp.IsThrow())
            {
                Vector3 wantedDirection = character.ToTargetDir;
                this.wantedDirection = wantedDirection;
                float deltatime = TimeManager.Instance.MasterSource.DeltaTime;
                direction = Vector3.RotateTowards(direction, wantedDirection, deltatime * 40, 0);
                // While steering, the NPC pushes toward the target with chargeAdvanceForce until
                // within 1.1, then holds still.
                if (character.DistanceFromTarget > 1.1f)
                {
                    character.ForcedVelocity = direction * character.CurrentMovement.moveData.chargeAdvanceForce;
                }
                else
                {
                    character.ForcedVelocity = Vector3.zero;
                }
            }
            else
            {
                // Outside the steering phase, the NPC drives straight ahead with the move's
                // advanceForce.
                direction = npcAIComp.gameObject.transform.forward;
                character.ForcedVelocity = direction * character.CurrentMovement.moveData.advanceForce;
            }

        }
        private void OnAttackExit(AI_FSM self, float time)
        {
        }

        private void OnBlockEnter(AI_FSM self, float time)
        {
            // Decisions and navigation stop while blocking, and the entry time is recorded for the
            // 2 s minimum block.
            npcAIComp.nextDecisionTime = -1;
            navigationAgentComp.CancelActiveRequest();
            direction = npcAIComp.gameObject.transform.forward;
            stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
        }
        private void OnBlockExec(AI_FSM self, float time)
        {
            float deltatime = TimeManager.Instance.MasterSource.DeltaTime;
            float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;


            wantedDirection = character.ToTargetDir;
            direction = Vector3.RotateTowards(direction, wantedDirection, deltatime * 10, 0);
            bool isHumanAttacking = (humanCharacterRef.IsAttacking || humanCharacterRef.IsAttackingCharge) && character.DistanceFromPlayer < 2;
            // Blocking an attackThree within the last 0.5 s while in the block loop triggers a
            // counter-attack.
            if (elapsedTime - character.LastBlockedHitTime < 0.5f && character.IsBlockLoop && character.LastBlockedHitData.moveData.moveType == MovelistManager.MoveTypes.attackThree)
            {
                npcAIComp.gameObject.SendMessage("CounterAttack");
            }
            else
            {

                float timeElapsed = elapsedTime - stateEnterTime;
                // The block ends after 2 s, but only once the player is not attacking within 2
                // units.
                if (timeElapsed > 2 && !isHumanAttacking)
                {
                    npcAIComp.gameObject.SendMessage("OnEndBlock");
                }
            }


        }
        private void OnBlockExit(AI_FSM self, float time)
        {
            // Stamps lastExitBlockTime for the block cooldowns.
            npcAIComp.SendMessage("OnExitBlock");
        }

        private void OnEntranceEnter(AI_FSM self, float time)
        {
            npcAIComp.nextDecisionTime = -1;

            character.transform.SendMessage("OnStartEntrance", SendMessageOptions.DontRequireReceiver);
            // Both wall colliders are ignored during the entrance and restored on exit.
            Physics.IgnoreCollision(npcAIComp.collider, GameObject.FindGameObjectWithTag("Wall_top").collider, true);
            Physics.IgnoreCollision(npcAIComp.collider, GameObject.FindGameObjectWithTag("Wall_bottom").collider, true);
            int entranceIndex = 0;
            // Counts other NPCs still entering, to choose a door slot: 0 is the center, 1 left, 2
            // right. With 3 or more, the spawn position is kept.
            foreach(Character npcInList in npcAIComp.npcsManager.ActiveNpcs)
            {
                if (npcInList.IsEntrance && npcInList != character)
                    ++entranceIndex;
            }
            switch(entranceIndex)
            {
                case 0: npcAIComp.transform.position = npcAIComp.npcsManager.EntrancePositionsData.entranceDoorCenter; break;
                case 1: npcAIComp.transform.position = npcAIComp.npcsManager.EntrancePositionsData.entranceDoorLeft; break;
                case 2: npcAIComp.transform.position = npcAIComp.npcsManager.EntrancePositionsData.entranceDoorRight; break;
            }
            // Bosses override the door slot with their own spawn point and walk to the boss door
            // target; the Jailer also broadcasts OnDoorSlam. Others walk to the object tagged
            // EntranceDoorTarget. Arrival ends the state in OnSteeringRequestSucceeded.
            switch (character.characterClass)
            {
                case Character.CharacterClasses.BossJailer:
                    npcAIComp.transform.position = new Vector3(6.887959f, 0, 6.186124f);
                    LevelRoot.Instance.BroadcastMessage("OnDoorSlam", SendMessageOptions.DontRequireReceiver);
                    navigationAgentComp.MoveToGameObject(GameObject.Find("entranceDoor_target_boss"), 0.5f);
                    break;
                case Character.CharacterClasses.BossIndian:
                    npcAIComp.transform.position = new Vector3(8.966807f, 0, 4.401437f);
                    navigationAgentComp.MoveToGameObject(GameObject.Find("entranceDoor_target_boss"), 0.5f);
                    break;
                case Character.CharacterClasses.BossFinal:
                    npcAIComp.transform.position = new Vector3(2.955048f, 0, 5.386125f);
                    navigationAgentComp.MoveToGameObject(GameObject.Find("entranceDoor_target_boss"), 0.5f);
                    break;
                default:
                    navigationAgentComp.MoveToGameObject(GameObject.FindGameObjectWithTag("EntranceDoorTarget"), 0.5f);
                    break;
            }
            direction = npcAIComp.gameObject.transform.forward;
            stuckTimer = -1f;
        }
        private void OnEntranceExec(AI_FSM self, float time)
        {
            float deltatime = TimeManager.Instance.MasterSource.DeltaTime;
            float elapsedTime = TimeManager.Instance.MasterSource.TotalTime;
            // The NPC faces along the steering velocity while walking in.
            wantedDirection = steeringAgentComp.m_wantedVelocity.normalized;
            direction = Vector3.RotateTowards(direction, wantedDirection, deltatime * 30, 0);
            

        }
        private void OnEntranceExit(AI_FSM self, float time)
        {
            Debug.Log("entrance exit"+npcAIComp.name);
            // Restores the wall collisions turned off on entrance and signals OnEndEntrance.
            Physics.IgnoreCollision(npcAIComp.collider, GameObject.FindGameObjectWithTag("Wall_top").collider, false);
            Physics.IgnoreCollision(npcAIComp.collider, GameObject.FindGameObjectWithTag("Wall_bottom").collider, false);
            character.transform.SendMessage("OnEndEntrance", SendMessageOptions.DontRequireReceiver);
        }
    }

}
