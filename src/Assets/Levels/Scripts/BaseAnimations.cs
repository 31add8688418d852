/*
 * Plays a character's animation clips from a state machine keyed by AnimState and reports the
 * current state to other scripts through query members. Other components change state by sending
 * Unity messages such as OnAttack or OnIdle, and each message handler here assigns fsm.State. The
 * nested AnimationsFSM is advanced from LateUpdate and owns one enter, exec and exit handler per
 * state. Those handlers start clips, poll each clip's normalizedTime or a timer, and send the next
 * message back to this GameObject. As a result, most transitions, including the ones the FSM makes
 * itself, pass through the same message methods. Timers and one-shot flags on the FSM
 * (actionTaken, launched, lastWaterpost, launchAnimTime) carry data between states and between
 * this component and the FSM.
 */
using UnityEngine;
using DALTETEC.Core.FSM;

[AddComponentMenu("Player/BaseAnimations")]
public class BaseAnimations : MonoBehaviour {
    /// <summary>
    /// States the FSM can be in. Void (-1) is registered with no-op handlers, and Idle starts at 0
    /// with the rest numbered upward in declaration order.
    /// </summary>
    public enum AnimState {
        Void = -1,
        Idle = 0,
        Run,
        AttackCharge,
        Attack,
        AttackReturn,
        BlockStart,
        BlockLoop,
        BlockReturn,
        BlockHit,
        Grab,
        GrabReturn,
        GrabFailed,
        GrabBottle,
        Grabbed,
        Throw,
        ThrowReturn,
        Launched,
        Hit,
        HitReturn,
        HitHeavy,
        HitHeavyReturn,
        Evade,
        HappySad,
        WaterLoop,
        WaterReturn,
    };

    /// <summary>
    /// Animation component whose clips the FSM plays. It is handed to the FSM in Start, so it must
    /// be assigned before then, and every clip name used below is looked up on it.
    /// </summary>
    public Animation playerAnimation;
    #region FSM Stuff
    /// <summary>
    /// Set only by OnTimeout and cleared by Start and OnReset; the animation state is not changed
    /// by it.
    /// </summary>
    protected bool isTimeout = false;
    /// <summary>
    /// Set by OnFinished, which also moves to HappySad; nothing here clears it again.
    /// </summary>
    protected bool isFinished = false;
    protected PlayerCombatLogic combatLogic;
    protected Character character;

    /// <summary>
    /// Current FSM state. Like most queries here it dereferences fsm, so it needs Start to have
    /// run.
    /// </summary>
    public AnimState FSMState {
        get { return fsm.State; }
    }
    public bool IsTimeout {
        get { return isTimeout; }
    }
    public bool IsFinished {
        get { return isFinished; }  
    }
    public bool IsIdle() {
        return (fsm.State == AnimState.Idle);
    }
    public bool IsRunning() {
        return (fsm.State == AnimState.Run);
    }
    /// <summary>
    /// True only during the three attack states when the current move is one of the two special
    /// moves. It reads character.CurrentMovement, which OnAttackExec replaces when special move one
    /// chains into special move two.
    /// </summary>
    public bool IsSpecialMove() {
        return IsAttacking()
            && (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveOne
                || character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveTwo);
    }
    public bool IsAttackCharge() {
        return (fsm.State == AnimState.AttackCharge);
    }
    /// <summary>
    /// actionTaken is cleared on entering AttackCharge and set when the charge clip first reaches
    /// its end. This splits the charge state into before and after the clip finished; after that
    /// point the FSM waits a reply delay before moving to Attack.
    /// </summary>
    public bool IsAttackChargeStart() {
        return (fsm.State == AnimState.AttackCharge) && (fsm.actionTaken == false);
    }
    public bool IsAttackChargeEnd() {
        return (fsm.State == AnimState.AttackCharge) && (fsm.actionTaken == true);
    }
    public bool IsAttack() {
        return (fsm.State == AnimState.Attack);
    }
    public bool IsAttacking() {
        return (fsm.State == AnimState.AttackCharge || fsm.State == AnimState.Attack || fsm.State == AnimState.AttackReturn);
    }
    public bool IsAttackReturn() {
        return (fsm.State == AnimState.AttackReturn);
    }
    /// <summary>
    /// Grabbed state while the intro clip GrabbedStart is still playing. Once OnGrabbedExec
    /// switches to the Grabbed loop clip this turns false, while IsGrabbed stays true.
    /// </summary>
    public bool IsGrabbedStart() {
        return (fsm.State == AnimState.Grabbed) && (fsm.playerAnim.IsPlaying("GrabbedStart"));
    }
    public bool IsGrabbed() {
        return (fsm.State == AnimState.Grabbed);
    }
    public bool IsThrow() {
        return (fsm.State == AnimState.Throw);
    }
    public bool IsThrowReturn() {
        return (fsm.State == AnimState.ThrowReturn);
    }
    /// <summary>
    /// Exposes the FSM's shared one-shot flag. Its meaning depends on the current state: charge
    /// clip done, return clip started, ground reached, and so on.
    /// </summary>
    public bool ActionTaken() {
        return fsm.actionTaken;
    }
    /// <summary>
    /// True once the return clip has been started (actionTaken) and is past 30% of its length. It
    /// reads the return clip named by PrevMovement, while OnAttackReturnExec plays the one named by
    /// CurrentMovement.
    /// </summary>
    public bool IsEndOfAttack() {
        return (fsm.State == AnimState.AttackReturn && fsm.actionTaken
            && fsm.playerAnim[character.PrevMovement.moveData.returnAnim].normalizedTime > 0.3f);
    }
    /// <summary>
    /// BlockReturn is left out, so a block that is already winding down no longer counts as
    /// blocking.
    /// </summary>
    public bool IsBlocking() {
        return (fsm.State == AnimState.BlockStart || fsm.State == AnimState.BlockLoop || fsm.State == AnimState.BlockHit);
    }
    public bool IsBlockHit {
       get {  return fsm.State == AnimState.BlockHit; }
    }
    public bool IsBlockLoop {
        get { return fsm.State == AnimState.BlockLoop; }
    }
    public bool IsBlockReturn {
        get { return fsm.State == AnimState.BlockReturn; }
    }
    public bool IsGrab() {
        return (fsm.State == AnimState.Grab);
    }
    public bool IsGrabFailed() {
        return (fsm.State == AnimState.GrabFailed);
    }
    public bool IsHit() {
        return (fsm.State == AnimState.Hit);
    }
    public bool IsHeavyHit() {
        // The water states count as heavy hits too, so callers that test for a heavy hit also see
        // a character floating in or climbing out of a waterpost.
        return (fsm.State == AnimState.HitHeavy) || (fsm.State == AnimState.WaterLoop) || (fsm.State == AnimState.WaterReturn);
    }
    public bool IsHeavyHitReturn() {
        return (fsm.State == AnimState.HitHeavyReturn);
    }
    /// <summary>
    /// Heavy-hit states plus the first 60% of the HitHeavyReturn clip. For example, at
    /// normalizedTime 0.5 of HitHeavyReturn this is true, and at 0.7 it is false.
    /// </summary>
    public bool IsHeavyHitSafe() {
        return IsHeavyHit()
            || ((fsm.State == AnimState.HitHeavyReturn) && (fsm.playerAnim["HitHeavyReturn"].normalizedTime < 0.6f));
    }
    public bool IsHitReturn() {
        // WaterLoop is reported as a hit return as well as a heavy hit.
        return (fsm.State == AnimState.HitReturn || fsm.State == AnimState.WaterLoop);
    }

    /// <summary>
    /// The only query that tolerates a null fsm, so it can be called before Start has built the
    /// FSM.
    /// </summary>
    public bool IsWaterReturn() {
        return fsm != null && (fsm.State == AnimState.WaterReturn || fsm.State == AnimState.WaterLoop);
    }
    #endregion
    #region private stuff
    /// <summary>
    /// Built in Start. Only OnDisable and IsWaterReturn check it for null; the rest of this class
    /// assumes it exists.
    /// </summary>
    protected AnimationsFSM fsm;
    /// <summary>
    /// Set by the heavy-hit handlers when a fall goes into a waterpost. OnHitHeavyReturn consumes
    /// it to send the character into WaterLoop instead of the normal get-up.
    /// </summary>
    protected bool charWasJumpingToWaterpost = false;
    #endregion
    #region MonoBehaviour methods
    // Use this for initialization
	void Start () {
        // Character component on the same GameObject. Queries such as IsSpecialMove and
        // IsEndOfAttack read its current and previous movement.
        character = this.gameObject.GetComponent<Character>();
        // Constructing the FSM configures clip layers and speeds, registers every state and starts
        // in Idle. The tagged manager objects it looks up must therefore exist when this Start
        // runs.
        fsm = new AnimationsFSM(this, this.playerAnimation);
        isTimeout = false;
	}

    /// <summary>
    /// After this, a later landing raises dust rather than a splash, and attack-chain timing, the
    /// hit side and the launch flag start fresh. The current state itself is left unchanged.
    /// </summary>
    void OnDisable() {
        if (fsm != null) {
            fsm.lastWaterpost = null;
            fsm.OnResetAnimFsm();
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// LateUpdate runs after every Update of the frame. State changes made by messages sent during
    /// Update are therefore already applied when the exec handlers poll.
    /// </summary>
    void LateUpdate() {
        fsm.Update();
        
    }

    /// <summary>
    /// Message handler that stores the waterpost being jumped into. While it is non-null, the
    /// landing plays the waterpost splash instead of dust, and the water-return states read it.
    /// </summary>
    protected void OnJumpInWaterpostBegin(WaterPost waterpost) {
        fsm.lastWaterpost = waterpost;
    }
    /// <summary>
    /// Schedules when WaterLoop may hand over to WaterReturn: 1 s after now for a human player,
    /// 1.75 s for an NPC. For example, TotalTime 20 gives 21 for a human. A dead character gets no
    /// new time, and OnWaterLoopExec also checks IsDead, so it stays in the loop.
    /// </summary>
    protected void OnJumpInWaterpostEnd() {
        if (!this.character.IsDead && this.character.IsHumanPlayer) {
            fsm.waterToIdleTime = TimeManager.Instance.MasterSource.TotalTime + 1f;
        }
        else if (!this.character.IsDead && !this.character.IsHumanPlayer)
        {
            fsm.waterToIdleTime = TimeManager.Instance.MasterSource.TotalTime + 1.75f;
        }
    }

#endregion
    #region Messages
    /// <summary>
    /// Sent once per heavy hit by OnHitHeavyExec, when the fall clip crosses its ground threshold.
    /// With a remembered waterpost it broadcasts SplashFxPlayed from LevelRoot and plays that
    /// waterpost's splash. Otherwise it asks the EffectsManager on the GameManagers object for dust
    /// at the character's position.
    /// </summary>
    void OnNotifyHasHitTheGround()
    {
        if (fsm.lastWaterpost != null)
        {
            Debug.Log("playing splash" + gameObject.name);
            LevelRoot.Instance.BroadcastMessage("SplashFxPlayed", this.character);
            fsm.lastWaterpost.splashFx.Play();
        }
        else
        {
            EffectsManager.FxParams landingDust = new EffectsManager.FxParams(EffectsManager.FxType.Dust, this.gameObject.transform.position);
            GameObject.FindGameObjectWithTag("GameManagers").GetComponent<EffectsManager>().SendMessage("PlayFx", landingDust);
        }
    }
    #region states change messages
    /// <summary>
    /// Each of these message handlers just assigns fsm.State. The FSM's own exec handlers reach
    /// them by SendMessage to this GameObject, and several message names map to the same state
    /// (OnRun, OnMoveTo and OnEntrance all lead to Run).
    /// </summary>
    void OnRun() {
        fsm.State = AnimState.Run;
    }
    void OnMoveTo() {
        fsm.State = AnimState.Run;
    }
    void OnEntrance() {
        fsm.State = AnimState.Run;
    }
    void OnIdle() {
        fsm.State = AnimState.Idle;
    }
    void OnBlockHit() {
        fsm.State = AnimState.BlockHit;
    }
    void OnStartBlock() {
        fsm.State = AnimState.BlockStart;
    }
    /// <summary>
    /// OnEndBlock and OnBlockReturn both lead to BlockReturn; neither checks that a block was in
    /// progress.
    /// </summary>
    void OnEndBlock() {
        fsm.State = AnimState.BlockReturn;
    }
    void OnStartGrab() {
        fsm.State = AnimState.Grab;
    }
    void OnGrabFailed() {
        fsm.State = AnimState.GrabFailed;
    }
    void OnAttackCharge() {
        fsm.State = AnimState.AttackCharge;
    }
    void OnAttack() {
        fsm.State = AnimState.Attack;
    }
    void OnAttackReturn() {
        fsm.State = AnimState.AttackReturn;
    }
    void OnBlockLoop() {
        fsm.State = AnimState.BlockLoop;
    }
    void OnBlockReturn() {
        fsm.State = AnimState.BlockReturn;
    }
    void OnGrab() {
        fsm.State = AnimState.Grab;
    }
    void OnGrabReturn() {
        fsm.State = AnimState.GrabReturn;
    }
    void OnGrabbed() {
        fsm.State = AnimState.Grabbed;
    }
    /// <summary>
    /// Picks the reaction state from the hit's animation type. Heavy leads to HitHeavy. LeftRight,
    /// Back and BossChainHit share the light Hit state, where OnHitEnter chooses the clip. Grab
    /// puts the character in Grabbed. Any other type leaves the state unchanged.
    /// </summary>
    void OnHit(MovelistManager.HitData hitData) {
        switch (hitData.moveData.hitAnimType) {
            case MovelistManager.HitAnimationTypes.Heavy:
                fsm.State = AnimState.HitHeavy;
                break;
            case MovelistManager.HitAnimationTypes.LeftRight:
            case MovelistManager.HitAnimationTypes.Back:
            case MovelistManager.HitAnimationTypes.BossChainHit:
                fsm.State = AnimState.Hit;
                break;
            case MovelistManager.HitAnimationTypes.Grab:
                fsm.State = AnimState.Grabbed;
                break;
        }        
    }
    void OnHitReturn() {
        fsm.State = AnimState.HitReturn;
    }
    /// <summary>
    /// Sent by OnHitHeavyExec when the fall is done. If the fall went into a waterpost, the flag
    /// routes to WaterLoop and is cleared, so the next heavy hit gets a normal get-up.
    /// </summary>
    void OnHitHeavyReturn() {
        if (this.charWasJumpingToWaterpost) {
            fsm.State = AnimState.WaterLoop;
            this.charWasJumpingToWaterpost = false;
        }
        else {
            fsm.State = AnimState.HitHeavyReturn;
        }
    }
    void OnStartThrow() {
        fsm.State = AnimState.Throw;
    }
    void OnThrowReturn() {
        fsm.State = AnimState.ThrowReturn;
    }

    /// <summary>
    /// HappySad has no transition in its exec handler, so the character keeps the Happy clip until
    /// another message changes state.
    /// </summary>
    void OnFinished() {
        isFinished = true;
        fsm.State = AnimState.HappySad;
    }
    void OnPlayerHappy() {
        fsm.State = AnimState.HappySad;
    }

    /// <summary>
    /// launched must be set before the state change, because OnHitHeavyEnter reads it to choose
    /// HitLaunched over HitHeavy. It is cleared when HitHeavyReturn exits or on reset.
    /// </summary>
    void OnLaunched() {
        fsm.launched = true;
        fsm.State = AnimState.HitHeavy;
    }
    void OnLaunchedForced() {
        fsm.launched = true;
        fsm.State = AnimState.HitHeavy;
    }
    /// <summary>
    /// Only records the timeout; the animation state is not touched.
    /// </summary>
    void OnTimeout() {
        this.isTimeout = true;
    }
    /// <summary>
    /// Clears the timeout, re-rolls the hit side, clears the FSM timers and launch flag, and then
    /// forces Idle.
    /// </summary>
    void OnReset() {
        this.isTimeout = false;
        this.fsm.OnResetAnimFsm();
        fsm.State = AnimState.Idle;
    }
#endregion
    #endregion
    #region FSM
    /// <summary>
    /// Per-character animation FSM built on the generic Object base, keyed by AnimState. It owns
    /// the clip setup and one handler triple per registered state. Timers and one-shot flags are
    /// shared across states: launchAnimTime, nextActionTime and actionTaken are reused by several
    /// states, and the states that rely on them reset them on enter.
    /// </summary>
    protected class AnimationsFSM : Object<AnimationsFSM, AnimState> {
        protected BaseAnimations playerAnimComp;
        protected SAB2_OffgameSoundsManager offgameSoundsManager;
        protected SAB2_SoundsManager soundsManager;
        /// <summary>
        /// Boss-dance timer. OnAttackChargeEnter sets it 0.15 s ahead when a BossDanceAttack charge
        /// starts, and OnAttackChargeExec fires it once and sets it to -1. Its starting value 0
        /// fails the &gt; 0 test, so nothing spawns until it is set.
        /// </summary>
        protected float stateEnterTime = 0f;
        /// <summary>
        /// Shared deadline used for several delays: the charge-to-attack reply, the special-move
        /// chain delay, the attack-return lock, the hit-return delay and the heavy-hit get-up
        /// delay. A value of -1 means unset.
        /// </summary>
        protected float launchAnimTime = 0f;
        protected SAB2_GameManager gameManager;
        protected CameraShakeManager cameraShakeManager;
        protected Camera mainCamera;
        protected SAB2_CameraManager cameraManager;
        protected FlyerManager _flyiers;
        protected Character character;
        protected MovelistManager movelistManager;
        protected PlayerSounds playerSounds;
        protected EffectsManager fxManager;
        protected PlayerCombatLogic combatLogic;
        /// <summary>
        /// Side of the last light side hit. OnHitEnter flips it on each LeftRight hit so
        /// consecutive hits alternate, and OnHitReturnExec reads it to pick the matching return
        /// clip.
        /// </summary>
        protected bool leftHitAnim = false;
        protected int AIPunchType = 0;
        /// <summary>
        /// Throw clip chosen on entering Throw. ThrowReturn appends Return to it, so from then on
        /// it names the return clip.
        /// </summary>
        protected string lastPlayedAnimName;
        /// <summary>
        /// Progress of the last attackOne or attackTwo return clip when AttackReturn was left, or
        /// -1. OnAttackChargeEnter uses it to start an attackTwo or attackThree charge clip part
        /// way through.
        /// </summary>
        protected float lastAttackNormTime = -1f;
        /// <summary>
        /// Deadline or interval gate used by the attack states (special-move hit checks, boss loop
        /// end) and by the heavy-hit splash checks. Its reset value -1 lies before any time, so the
        /// first check passes at once.
        /// </summary>
        protected float nextActionTime = -1f;
        /// <summary>
        /// While a special-move hit has frozen its clip, the time the freeze ends; -1 while not
        /// frozen.
        /// </summary>
        protected float freezeTime = 0f;
        /// <summary>
        /// Next time a looping boss attack applies radial damage. It is paired with nextActionTime,
        /// which marks when the loop ends.
        /// </summary>
        protected float nextCheckTime = -1f;
        /// <summary>
        /// Time at which WaterLoop may switch to WaterReturn, set by
        /// BaseAnimations.OnJumpInWaterpostEnd. -1 means not scheduled, and it is cleared on
        /// leaving WaterLoop.
        /// </summary>
        public float waterToIdleTime = -1f;
        /// <summary>
        /// Second one-shot flag for BossSlamAttack, so the camera shake at 90% fires independently
        /// of the damage at 80%.
        /// </summary>
        protected bool actionTakenTwo = false;
        /// <summary>
        /// Remembers that OnGrabEnter chose the GrabGirl clip, so GrabReturn plays GrabGirlReturn.
        /// </summary>
        protected bool catchingAGirlAnim = false;
        /// <summary>
        /// Set once a launched fall has cross-faded into HitToWater. This keeps the cross-fade to a
        /// single time and lowers the ground threshold to 0.5.
        /// </summary>
        protected bool switchedToHitToWater = false;

        /// <summary>
        /// General one-shot flag shared by the states. Its meaning is given at each use, and the
        /// BaseAnimations queries read it.
        /// </summary>
        public bool actionTaken = false;
        /// <summary>
        /// Set by the launch messages before entering HitHeavy. It selects the launched fall and
        /// get-up clips and is cleared when HitHeavyReturn exits or on reset.
        /// </summary>
        public bool launched = false;
        public Animation playerAnim;
        /// <summary>
        /// Waterpost the character is jumping into, set through OnJumpInWaterpostBegin. Non-null
        /// means the landing splashes. WaterReturn reads its Center and collider, so it must still
        /// be set while that state runs.
        /// </summary>
        public WaterPost lastWaterpost;

        /// <summary>
        /// Value of the time argument when WaterReturn was entered; it holds that state for at
        /// least 0.4 s.
        /// </summary>
        protected float waterRetEnterTime = 0f;

        /// <summary>
        /// Collects references from this character and from scene objects tagged Interface,
        /// MainCamera and GameManagers, so those objects need the named components before the FSM
        /// is built. It then sets layer 0 and a playback speed on each clip the character type
        /// uses, registers handlers for each state and starts in Idle.
        /// </summary>
        public AnimationsFSM(BaseAnimations _playerAnimComp, Animation _playerAnim) {
            this.playerAnimComp = _playerAnimComp;
            this.playerAnim = _playerAnim;

            combatLogic = playerAnimComp.gameObject.GetComponent<PlayerCombatLogic>();
            offgameSoundsManager = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_OffgameSoundsManager>();
            soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_SoundsManager>();
            character = playerAnimComp.gameObject.GetComponent<Character>();
            movelistManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<MovelistManager>();
            playerSounds = playerAnimComp.gameObject.GetComponent<PlayerSounds>();
            cameraShakeManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShakeManager>();
            gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponentInChildren<SAB2_GameManager>();
            cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_CameraManager>();
            // Camera of the object carrying the camera manager, read through the GameObject camera
            // shortcut property.
            mainCamera = cameraManager.gameObject.camera;
            character = _playerAnimComp.gameObject.GetComponent<Character>();
            fxManager = gameManager.GetComponent<EffectsManager>();
#region initialize states struct
            // Rolls the initial hit side before any state runs.
            RandomizeStuff();
            // No-op handler used for all three callbacks of the Void state.
            Function empty = (a,b) => {
            };
            // Girls get only their own clips configured, and every other character gets the
            // fighter set below. Each clip named in the branch taken has to exist on the
            // Animation, because its state is used directly.
            if (character.gameObject.tag == "Girl") {
                
                playerAnim["GirlIdle"].layer = 0;
                playerAnim["GirlIdle"].speed = 1.6f;
                playerAnim["GirlRun"].layer = 0;
                playerAnim["GirlRun"].speed = 1f;
                playerAnim["GirlHit1"].layer = 0;
                playerAnim["GirlHit1"].speed = 2f;
                playerAnim["GirlHit2"].layer = 0;
                playerAnim["GirlHit2"].speed = 2f;
                playerAnim["GirlHit2"].layer = 0;
                playerAnim["GirlHit2"].speed = 2f;
                playerAnim["GirlGrabbed"].layer = 0;
                playerAnim["GirlGrabbed"].speed = 1.6f;
                playerAnim["GirlGrabbedLoop"].layer = 0;
                playerAnim["GirlGrabbedLoop"].speed = 1.6f;
                playerAnim["GirlGrabbedToIdle"].layer = 0;
                playerAnim["GirlGrabbedToIdle"].speed = 1.6f;
                
            }
            else {
                playerAnim["Idle"].layer = 0;
                // Speeds are playback multipliers: Idle at 0.8 plays slower than authored, and Run
                // at 1.6 plays faster.
                playerAnim["Idle"].speed = 0.8f;
                playerAnim["Run"].layer = 0;
                playerAnim["Run"].speed = 1.6f;

                playerAnim["AttackOneCharge"].layer = 0;
                playerAnim["AttackOneCharge"].speed = 1.75f;
                playerAnim["AttackOne"].layer = 0;
                playerAnim["AttackOne"].speed = 2.3f;
                playerAnim["AttackOneReturn"].layer = 0;
                playerAnim["AttackOneReturn"].speed = 2f;

                playerAnim["AttackTwoCharge"].layer = 0;
                playerAnim["AttackTwoCharge"].speed = 1.75f;
                playerAnim["AttackTwo"].layer = 0;
                playerAnim["AttackTwo"].speed = 2.3f;
                playerAnim["AttackTwoReturn"].layer = 0;
                playerAnim["AttackTwoReturn"].speed = 2f;

                playerAnim["AttackThreeCharge"].layer = 0;
                playerAnim["AttackThreeCharge"].speed = 1.75f;
                playerAnim["AttackThree"].layer = 0;
                playerAnim["AttackThree"].speed = 2.6f;
                playerAnim["AttackThreeReturn"].layer = 0;
                playerAnim["AttackThreeReturn"].speed = 2f;

                // NPCs get four punch variants, each with a charge, an attack and a return clip.
                if (!character.IsHumanPlayer) {
                        playerAnim["NPCPunchCharge1"].layer = 0;
                        playerAnim["NPCPunchCharge2"].layer = 0;
                        playerAnim["NPCPunchCharge3"].layer = 0;
                        playerAnim["NPCPunchCharge4"].layer = 0;
                        playerAnim["NPCPunchCharge1"].speed = 1f;
                        playerAnim["NPCPunchCharge2"].speed = 1f;
                        playerAnim["NPCPunchCharge3"].speed = 1f;
                        playerAnim["NPCPunchCharge4"].speed = 1f;

                        playerAnim["NPCPunchAttack1"].layer = 0;
                        playerAnim["NPCPunchAttack2"].layer = 0;
                        playerAnim["NPCPunchAttack3"].layer = 0;
                        playerAnim["NPCPunchAttack4"].layer = 0;
                        playerAnim["NPCPunchAttack1"].speed = 1.8f;
                        playerAnim["NPCPunchAttack2"].speed = 1.8f;
                        playerAnim["NPCPunchAttack3"].speed = 1.8f;
                        playerAnim["NPCPunchAttack4"].speed = 1.8f;

                        playerAnim["NPCPunchReturn1"].layer = 0;
                        playerAnim["NPCPunchReturn2"].layer = 0;
                        playerAnim["NPCPunchReturn3"].layer = 0;
                        playerAnim["NPCPunchReturn4"].layer = 0;
                        playerAnim["NPCPunchReturn1"].speed = 1.8f;
                        playerAnim["NPCPunchReturn2"].speed = 1.8f;
                        playerAnim["NPCPunchReturn3"].speed = 1.8f;
                        playerAnim["NPCPunchReturn4"].speed = 1.8f;
                }


                playerAnim["AttackTwo"].layer = 0;
                playerAnim["AttackTwo"].speed = 2.3f;
                playerAnim["AttackTwoReturn"].layer = 0;
                playerAnim["AttackTwoReturn"].speed = 2f;

                playerAnim["SpecialMoveOneCharge"].layer = 0;
                playerAnim["SpecialMoveOneCharge"].speed = 1.75f;
                playerAnim["SpecialMoveOne"].layer = 0;
                playerAnim["SpecialMoveOne"].speed = 1.8f;
                playerAnim["SpecialMoveOneReturn"].layer = 0;
                playerAnim["SpecialMoveOneReturn"].speed = 2f;

                playerAnim["SpecialMoveTwoCharge"].layer = 0;
                playerAnim["SpecialMoveTwoCharge"].speed = 2.1f;
                playerAnim["SpecialMoveTwo"].layer = 0;
                playerAnim["SpecialMoveTwo"].speed = 1.95f;
                playerAnim["SpecialMoveTwoReturn"].layer = 0;
                playerAnim["SpecialMoveTwoReturn"].speed = 1f;

                playerAnim["BlockStart"].layer = 0;
                playerAnim["BlockStart"].speed = 1.9f;
                playerAnim["BlockLoop"].layer = 0;
                playerAnim["BlockLoop"].speed = 0.8f;
                playerAnim["BlockReturn"].layer = 0;
                playerAnim["BlockReturn"].speed = 2.2f;
                playerAnim["BlockHit"].layer = 0;
                playerAnim["BlockHit"].speed = 1f;

                playerAnim["Grab"].layer = 0;
                playerAnim["Grab"].speed = 1.5f;
                playerAnim["GrabReturn"].layer = 0;
                playerAnim["GrabReturn"].speed = 1.5f;
                playerAnim["GrabFailed"].layer = 0;
                playerAnim["GrabFailed"].speed = 1.25f;
                playerAnim["GrabBottle"].layer = 0;
                playerAnim["GrabBottle"].speed = 1.5f;
                playerAnim["GrabBottleReturn"].layer = 0;
                playerAnim["GrabBottleReturn"].speed = 1.5f;

                playerAnim["GrabbedStart"].layer = 0;
                playerAnim["GrabbedStart"].speed = 2.4f;
                playerAnim["Grabbed"].layer = 0;
                playerAnim["Grabbed"].speed = 1f;

                playerAnim["IdleGrabbing"].layer = 0;
                // Speed 0 keeps IdleGrabbing on its current frame, giving a still pose while
                // holding something big.
                playerAnim["IdleGrabbing"].speed = 0f;
                playerAnim["RunGrabbing"].layer = 0;
                playerAnim["RunGrabbing"].speed = 1.6f;

                playerAnim["ThrowBig"].layer = 0;
                playerAnim["ThrowBig"].speed = 1.6f;
                playerAnim["ThrowBigReturn"].layer = 0;
                playerAnim["ThrowBigReturn"].speed = 2f;
                playerAnim["ThrowSmall"].layer = 0;
                playerAnim["ThrowSmall"].speed = 1.6f;
                playerAnim["ThrowCharacter"].layer = 0;
                playerAnim["ThrowCharacter"].speed = 1.15f;
                playerAnim["ThrowCharacterReturn"].layer = 0;
                playerAnim["ThrowCharacterReturn"].speed = 2f;

                playerAnim["HitLeft"].layer = 0;
                playerAnim["HitLeft"].speed = 2f;
                playerAnim["HitLeftReturn"].layer = 0;
                playerAnim["HitLeftReturn"].speed = 2f;
                playerAnim["HitRight"].layer = 0;
                playerAnim["HitRight"].speed = 2f;
                playerAnim["HitRightReturn"].layer = 0;
                playerAnim["HitRightReturn"].speed = 2f;
                playerAnim["HitBack"].layer = 0;
                playerAnim["HitBack"].speed = 2f;
                playerAnim["HitBackReturn"].layer = 0;
                playerAnim["HitBackReturn"].speed = 2f;
                playerAnim["HitHeavy"].layer = 0;
                playerAnim["HitHeavy"].speed = 1.8f;
                playerAnim["HitHeavyReturn"].layer = 0;
                playerAnim["HitHeavyReturn"].speed = 1.8f;
                playerAnim["HitLaunched"].layer = 0;
                playerAnim["HitLaunched"].speed = 2f;
                playerAnim["HitLaunchedReturn"].layer = 0;
                playerAnim["HitLaunchedReturn"].speed = 2f;
                playerAnim["HitToWater"].layer = 0;
                playerAnim["HitToWater"].speed = 1f;
                playerAnim["InWaterLoop"].layer = 0;
                playerAnim["InWaterLoop"].speed = 1.2f;
                playerAnim["WaterToIdle"].layer = 0;
                playerAnim["WaterToIdle"].speed = 1f;

                playerAnim["EvadeLeftCharge"].layer = 0;
                playerAnim["EvadeLeftCharge"].speed = 1.6f;
                playerAnim["EvadeRightCharge"].layer = 0;
                playerAnim["EvadeRightCharge"].speed = 1.6f;
                playerAnim["EvadeLeft"].layer = 0;
                playerAnim["EvadeLeft"].speed = 1.9f;
                playerAnim["EvadeRight"].layer = 0;
                playerAnim["EvadeRight"].speed = 1.9f;
                playerAnim["EvadeLeftReturn"].layer = 0;
                playerAnim["EvadeLeftReturn"].speed = 1.85f;
                playerAnim["EvadeRightReturn"].layer = 0;
                playerAnim["EvadeRightReturn"].speed = 1.85f;

                playerAnim["NPCClinchCharge"].layer = 0;
                playerAnim["NPCClinchCharge"].speed = 1f;
                playerAnim["NPCClinchAttack"].layer = 0;
                playerAnim["NPCClinchAttack"].speed = 1.8f;
                playerAnim["NPCClinchReturn"].layer = 0;
                playerAnim["NPCClinchReturn"].speed = 1f;

                // Only human players have Happy configured here, while OnHappySadEnter plays it
                // for any character that enters HappySad.
                if (character.IsHumanPlayer) {
                    playerAnim["Happy"].layer = 0;
                    playerAnim["Happy"].speed = 1.1f;
                }

                if (character.IsPianist) {
                    playerAnim["PianistIdle"].layer = 0;
                    playerAnim["PianistIdle"].speed = 1.25f;
                    playerAnim["PianistIdleVariation"].layer = 0;
                    playerAnim["PianistIdleVariation"].speed = 1.25f;
                    playerAnim["PianistHit"].layer = 0;
                    playerAnim["PianistHit"].speed = 1.2f;
                    playerAnim["PianistDead"].layer = 0;
                    playerAnim["PianistDead"].speed = 1.25f;
                }

                // Boss clips are configured by GameObject tag, with one branch per boss tag.
                if (character.gameObject.tag == "BossJailer") {
                    playerAnim["BossChainCharge"].layer = 0;
                    playerAnim["BossChainCharge"].speed = 1.05f;
                    playerAnim["BossChain"].layer = 0;
                    playerAnim["BossChain"].speed = 1f;
                    playerAnim["BossChainReturn"].layer = 0;
                    playerAnim["BossChainReturn"].speed = 1f;
                    playerAnim["BossChainHit"].layer = 0;
                    playerAnim["BossChainHitReturn"].speed = 1f;

                    playerAnim["BossTornadoCharge"].layer = 0;
                    playerAnim["BossTornadoCharge"].speed = 1.65f;
                    playerAnim["BossTornadoToLoop"].layer = 0;
                    playerAnim["BossTornadoToLoop"].speed = 1.65f;
                    playerAnim["BossTornadoLoop"].layer = 0;
                    playerAnim["BossTornadoLoop"].speed = 1.65f;
                    playerAnim["BossTornadoReturn"].layer = 0;
                    playerAnim["BossTornadoReturn"].speed = 1.6f;
                }

                if (character.gameObject.tag == "BossFinal") {
                    playerAnim["BossSlamCharge"].layer = 0;
                    playerAnim["BossSlamCharge"].speed = 0.9f;
                    playerAnim["BossSlam"].layer = 0;
                    playerAnim["BossSlam"].speed = 1.7f;
                    playerAnim["BossSlamReturn"].layer = 0;
                    playerAnim["BossSlamReturn"].speed = 1.8f;
                    playerAnim["BossRamCharge"].layer = 0;
                    playerAnim["BossRamCharge"].speed = 1f;
                    playerAnim["BossRamToLoop"].layer = 0;
                    playerAnim["BossRamToLoop"].speed = 1.9f;
                    playerAnim["BossRamLoop"].layer = 0;
                    playerAnim["BossRamLoop"].speed = 1.7f;
                    playerAnim["BossRamReturn"].layer = 0;
                    playerAnim["BossRamReturn"].speed = 1.8f;
                }

                if (character.gameObject.tag == "BossIndian") {
                    playerAnim["BossAxeCharge"].layer = 0;
                    playerAnim["BossAxeCharge"].speed = 1.05f;
                    playerAnim["BossAxe"].layer = 0;
                    playerAnim["BossAxe"].speed = 1.3f;
                    playerAnim["BossAxeReturn"].layer = 0;
                    playerAnim["BossAxeReturn"].speed = 1.75f;

                    playerAnim["BossDanceCharge"].layer = 0;
                    playerAnim["BossDanceCharge"].speed = 2.15f;
                    playerAnim["BossDanceLoop"].layer = 0;
                    playerAnim["BossDanceLoop"].speed = 1.4f;
                    playerAnim["BossDanceReturn"].layer = 0;
                    playerAnim["BossDanceReturn"].speed = 2.2f;
                }
                // RunWithGirl is only set up on girl levels; OnRunEnter plays it when the
                // character is carrying a girl.
                if (gameManager.IsGirlLevel) {
                        playerAnim["RunWithGirl"].layer = 0;
                        playerAnim["RunWithGirl"].speed = 1.05f;
                }
            }

            // Each state gets its enter, exec and exit handlers in that order.
            AddState(AnimState.Void, empty, empty, empty);
            AddState(AnimState.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
            AddState(AnimState.Run, OnRunEnter, OnRunExec, OnRunExit);
            AddState(AnimState.AttackCharge, OnAttackChargeEnter, OnAttackChargeExec, OnAttackChargeExit);
            AddState(AnimState.Attack, OnAttackEnter, OnAttackExec, OnAttackExit);
            AddState(AnimState.AttackReturn, OnAttackReturnEnter, OnAttackReturnExec, OnAttackReturnExit);
            AddState(AnimState.BlockStart, OnBlockStartEnter, OnBlockStartExec, OnBlockStartExit);
            AddState(AnimState.BlockLoop, OnBlockLoopEnter, OnBlockLoopExec, OnBlockLoopExit);
            AddState(AnimState.BlockReturn, OnBlockReturnEnter, OnBlockReturnExec, OnBlockReturnExit);
            AddState(AnimState.BlockHit, OnBlockHitEnter, OnBlockHitExec, OnBlockHitExit);
            AddState(AnimState.Grab, OnGrabEnter, OnGrabExec, OnGrabExit);
            AddState(AnimState.GrabReturn, OnGrabReturnEnter, OnGrabReturnExec, OnGrabReturnExit);
            AddState(AnimState.GrabFailed, OnGrabFailedEnter, OnGrabFailedExec, OnGrabFailedExit);
            AddState(AnimState.Grabbed, OnGrabbedEnter, OnGrabbedExec, OnGrabbedExit);
            AddState(AnimState.Hit, OnHitEnter, OnHitExec, OnHitExit);
            AddState(AnimState.HitReturn, OnHitReturnEnter, OnHitReturnExec, OnHitReturnExit);
            AddState(AnimState.HitHeavy, OnHitHeavyEnter, OnHitHeavyExec, OnHitHeavyExit);
            AddState(AnimState.HitHeavyReturn, OnHitHeavyReturnEnter, OnHitHeavyReturnExec, OnHitHeavyReturnExit);
            AddState(AnimState.Throw, OnThrowEnter, OnThrowExec, OnThrowExit);
            AddState(AnimState.ThrowReturn, OnThrowReturnEnter, OnThrowReturnExec, OnThrowReturnExit);
            AddState(AnimState.Evade, OnEvadeEnter, OnEvadeExec, OnEvadeExit);
            AddState(AnimState.WaterLoop, OnWaterLoopEnter, OnWaterLoopExec, OnWaterLoopExit);
            AddState(AnimState.WaterReturn, OnWaterReturnEnter, OnWaterReturnExec, OnWaterReturnExit);
            AddState(AnimState.HappySad, OnHappySadEnter, OnHappySadExec, OnHappySadExit);
            // Set last, so every state, including Idle, is registered before the first state is
            // chosen.
            State = AnimState.Idle;
            #endregion

        }
        /// <summary>
        /// Random.Range with int arguments returns 0 to 99, half of which are even, so leftHitAnim
        /// starts true or false with equal odds.
        /// </summary>
        protected void RandomizeStuff() {
            leftHitAnim = (UnityEngine.Random.Range(0,100) % 2) == 0 ;
        }
        #region overrides
        public Animation PlayerAnim {
            get { return this.playerAnim; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Clears the per-sequence data without changing the state: the hit side is re-rolled, and
        /// the attack timing and launch flag are reset. Callers that need a particular state set it
        /// themselves.
        /// </summary>
        public void OnResetAnimFsm() {
            RandomizeStuff();
            nextActionTime = -1f;
            lastAttackNormTime = -1f;
            launched = false;
        }
        #endregion

        #region states update functions
        #region OnIdle/Release

        /// <summary>
        /// Notifies the GameObject and resets the face to Normal, then picks the idle clip by
        /// character type. Pianists and girls also broadcast an event through LevelRoot. Fighters
        /// holding something big use IdleGrabbing with a longer 0.3 s blend.
        /// </summary>
        void OnIdleEnter(AnimationsFSM self,  float time) {
            playerAnimComp.gameObject.SendMessage("OnNotifyIdleEnter", SendMessageOptions.DontRequireReceiver);
            playerAnimComp.gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Normal, SendMessageOptions.DontRequireReceiver);
            if (character.IsPianist) {
                Debug.Log("ON IDLE PIANIST");
                playerAnim.CrossFade("PianistIdle", 0.2f);
                LevelRoot.Instance.BroadcastMessage("OnPianistIdle", SendMessageOptions.DontRequireReceiver);
            }
            else if (character.IsGirl) {
                Debug.Log("ON IDLE GIRL");
                playerAnim.CrossFade("GirlIdle", 0.2f);
                // Random idle speed on each entry: Random.Range(0, 1000) % 6 is 0 to 5, giving 1.4
                // to 2.15. For example, a roll of 3 gives 1.4 + 0.45 = 1.85.
                playerAnim["GirlIdle"].speed = 1.4f + (UnityEngine.Random.Range(0, 1000) % 6)*0.15f;
                LevelRoot.Instance.BroadcastMessage("OnGirlIdle", SendMessageOptions.DontRequireReceiver);
            }
            else {
                if (character.IsGrabbingBig) {
                    playerAnim.CrossFade("IdleGrabbing", 0.3f);
                }
                else {
                    playerAnim.CrossFade("Idle", 0.2f);
                }
            }
        }
        /// <summary>
        /// Only human players switch to Run from movement here; NPCs change between Idle and Run
        /// only through the messages they are sent.
        /// </summary>
        void OnIdleExec(AnimationsFSM self, float time) {
            if (character.IsHumanPlayer && character.isMoving) {
                playerAnimComp.SendMessage("OnRun");
            }
        }
        void OnIdleExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #region OnRun/Move

        /// <summary>
        /// Clip choice follows the same order as idle: girl run first, then carrying, then the
        /// normal run. When carrying, RunWithGirl starts at once with Play, while other held
        /// objects blend into RunGrabbing.
        /// </summary>
        void OnRunEnter(AnimationsFSM self, float time) {
            if (character.IsGirl)
            {
                playerAnim.CrossFade("GirlRun", 0.25f);

            }
            else if (character.IsGrabbingBig) {
                if (character.IsGrabbingAGirl) {
                    playerAnim.Play("RunWithGirl");
                }
                else {
                    playerAnim.CrossFade("RunGrabbing", 0.25f);
                }
                
            }
            else {
                playerAnim.CrossFade("Run", 0.25f);
            }

        }
        /// <summary>
        /// Mirror of OnIdleExec: a human player who stops moving goes back to Idle.
        /// </summary>
        void OnRunExec(AnimationsFSM self, float time) {
            if (!character.isMoving && character.IsHumanPlayer) {
                playerAnimComp.SendMessage("OnIdle");
            }
        }
        void OnRunExit(AnimationsFSM self, float time) {
        }
        #endregion
        #region OnAttackCharge
        /// <summary>
        /// Plays the move's charge clip. For attackTwo or attackThree, it starts part way in when
        /// the previous combo return clip had passed 35%. With that progress t, attackTwo starts at
        /// 0.1071 + t × 0.3571 and attackThree at t × 0.3571. For example, t = 0.7 gives 0.357 and
        /// 0.25, while t = 0.3 or the unset -1 gives 0.
        /// </summary>
        void OnAttackChargeEnter(AnimationsFSM self, float time) {
            playerAnim.Play(character.CurrentMovement.moveData.chargeAnim);
            float startNormTime = 0f;
            if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.attackTwo
                || character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.attackThree) {
                if (lastAttackNormTime <= 0.35f) {
                    startNormTime = 0f;
                }
                else {
                    if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.attackTwo) {
                        startNormTime = 0.1071f + lastAttackNormTime * 0.3571f;
                    }
                    else {
                        startNormTime = lastAttackNormTime * 0.3571f;
                    }
                }
                playerAnim[character.CurrentMovement.moveData.chargeAnim].normalizedTime = startNormTime;
            }
            // The boss dance arms the 0.15 s ShamanCloud spawn timer that OnAttackChargeExec
            // checks.
            if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossDanceAttack) {
                stateEnterTime = TimeManager.Instance.MasterSource.TotalTime + 0.15f;
            }
            // actionTaken false marks the charge as still running, which IsAttackChargeStart
            // reports.
            actionTaken = false;
        }
        /// <summary>
        /// Each frame has three steps: fire the pending boss-dance spawn once, detect the end of
        /// the charge clip and schedule the attack, then move on when that time arrives. NPCs wait
        /// 0.15 s after the charge ends, while humans and the boss dance go at once. An
        /// NPCGrabAttack turns into a grab rather than an attack.
        /// </summary>
        void OnAttackChargeExec(AnimationsFSM self, float time) {
            float tt = TimeManager.Instance.MasterSource.TotalTime;
            if (stateEnterTime > 0f && tt > stateEnterTime) {
                stateEnterTime = -1f;
                GameObject.FindGameObjectWithTag("ShamanCloud").SendMessage("Spawn", this.playerAnimComp.transform.position);
            }

            // actionTaken guards the scheduling, so launchAnimTime is computed once, from the
            // frame the clip first reaches its end.
            if (playerAnim[character.CurrentMovement.moveData.chargeAnim].normalizedTime >= 1.0f && !actionTaken) {
                actionTaken = true;
                float  replyDelay = (character.IsHumanPlayer) ? (0f) : (0.15f);
                if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossDanceAttack) {
                    replyDelay = 0f;
                }
                launchAnimTime = tt + replyDelay;
            }
            if (actionTaken && tt >= launchAnimTime) {
                if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.NPCGrabAttack) {
                    playerAnimComp.SendMessage("OnStartGrab");
                }
                else {
                    playerAnimComp.SendMessage("OnAttack");
                }
            }
        }
        void OnAttackChargeExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #region OnAttack
        /// <summary>
        /// Resets every timer used by the attack exec to -1, so checks gated on tt &gt; time pass
        /// immediately. It also restores SpecialMoveOne's speed in case an earlier hit-freeze left
        /// it at 0.
        /// </summary>
        void OnAttackEnter(AnimationsFSM self, float time) {
            playerAnim.Play(character.CurrentMovement.moveData.attackAnim);
            nextActionTime = launchAnimTime = nextCheckTime = freezeTime = -1f;
            actionTaken = actionTakenTwo = false;
            playerAnim["SpecialMoveOne"].speed = 1.8f;
        }
        /// <summary>
        /// Special move one runs its own hit loop and chains into special move two. Every other
        /// move applies any boss-specific damage, then returns when the attack clip ends or the
        /// loop deadline in nextActionTime passes.
        /// </summary>
        void OnAttackExec(AnimationsFSM self, float time) {
            float tt = TimeManager.Instance.MasterSource.TotalTime;
            if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.specialMoveOne) {
                // Past 55% of the clip, and at most every 0.1 s and never during a freeze, it asks
                // combat logic for a result. A Hit stops the clip for 0.08 s as a hit-pause. For
                // example, a hit at tt = 10 freezes until 10.08, and the next check can come after
                // 10.1.
                if (playerAnim["SpecialMoveOne"].normalizedTime > 0.55f && tt > nextActionTime && freezeTime < 0f) {
                    combatLogic.SendMessage("OnCalculateAttackResult");
                    if (combatLogic.CurrentHitType == MovelistManager.HitTypes.Hit) {
                        playerAnim["SpecialMoveOne"].speed = 0f;
                        freezeTime = tt + 0.08f;
                    }
                    nextActionTime = tt + 0.1f;
                }
                if (freezeTime > 0f && tt > freezeTime) {
                    freezeTime = -1f;
                    playerAnim["SpecialMoveOne"].speed = 1.8f;
                }
                // When the clip ends it waits 0.05 s: the first frame arms launchAnimTime and a
                // later frame acts. It then replaces both the current and previous movement with
                // special move two, zeroes the forced velocity and restarts the charge state for
                // the new move.
                if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime >= 1f) {
                    if (launchAnimTime < 0f) {
                        launchAnimTime = tt + 0.05f;
                    }
                    else if (tt > launchAnimTime) {
                        MovelistManager.Movement newMovement = new MovelistManager.Movement();
                        newMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.specialMoveTwo);
                        newMovement.forcedVelocity = Vector3.zero;
                        character.CurrentMovement = newMovement;
                        character.PrevMovement = newMovement;
                        character.ForcedVelocity = Vector3.zero;
                        playerAnimComp.SendMessage("OnAttackCharge");
                    }
                }
            }
            else {
                // BossChainAttack: once, at 65% of the clip, it damages a 1.65 radius centred 1.9
                // units in front, shakes the camera and spawns aura and dust at that point.
                if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossChainAttack) {
                    if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime > 0.65f && !actionTaken) {
                        combatLogic.CheckRadialDamage(playerAnim.transform.position + playerAnim.transform.forward*1.9f,1.65f, character, 20f, 20f);
                        actionTaken = true;
                        cameraShakeManager.SendMessage("OnCameraFixedShake", CameraShakeManager.ShakeType.BigBossShake);
                        fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Rage_aura, playerAnim.transform.position + playerAnim.transform.forward * 1.9f));
                        fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Dust, playerAnim.transform.position + playerAnim.transform.forward * 1.9f));
                    }
                }
                else if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossSlamAttack) {
                    // BossSlamAttack: damage (radius 1.3, 1.35 units ahead), effects and sound
                    // happen at 80%, then a separate camera shake at 90%, each guarded by its own
                    // flag.
                    if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime > 0.8f && !actionTaken) {
                        combatLogic.CheckRadialDamage(playerAnim.transform.position + playerAnim.transform.forward * 1.35f, 1.3f, character, 20f, 20f);
                        fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Rage_aura, playerAnim.transform.position + playerAnim.transform.forward * 1.35f));
                        fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Dust, playerAnim.transform.position + playerAnim.transform.forward * 1.35f));
                        character.gameObject.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.SpecialHit);
                        actionTaken = true;
                    }
                    if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime > 0.9f && !actionTakenTwo) {
                        cameraShakeManager.SendMessage("OnCameraFixedShake", CameraShakeManager.ShakeType.BigBossShake);
                        actionTakenTwo = true;
                    }
                }
                else if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossTornadoAttack) {
                    if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime >= 1f) {
                        playerAnim.Play("BossTornadoLoop");
                        nextActionTime = tt + 2.35f;
                        nextCheckTime = tt;
                        if (gameManager.GameOverType == SAB2_GameManager.GameOverTypes.None) {
                            Physics.IgnoreCollision(this.playerAnimComp.collider, GameObject.FindGameObjectWithTag("Player").collider, true);
                        }
                    }
                    if (nextActionTime > 0f && tt > nextCheckTime) {
                        combatLogic.CheckRadialDamage(playerAnim.transform.position, 1.9f, character, 20f, 20f);
                        nextCheckTime = tt + 0.15f;
                    }
                }
                else if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossRamAttack) {
                    if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime >= 0.25f && !actionTaken) {
                        combatLogic.CheckRadialDamage(playerAnim.transform.position, 1.9f, character, 20f, 20f);
                        actionTaken = true;
                    }
                    if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime >= 1f) {
                        playerAnim.Play("BossRamLoop");
                        nextActionTime = tt + 1.3f;
                        nextCheckTime = tt;
                        if (gameManager.GameOverType == SAB2_GameManager.GameOverTypes.None) {
                            Physics.IgnoreCollision(this.playerAnimComp.collider, GameObject.FindGameObjectWithTag("Player").collider, true);
                        }
                    }
                    if (nextActionTime > 0f && tt > nextCheckTime) {
                        combatLogic.CheckRadialDamage(playerAnim.transform.position, 1.9f, character, 20f, 20f);
                        nextCheckTime = tt + 0.15f;
                        cameraShakeManager.SendMessage("OnCameraFixedShake", CameraShakeManager.ShakeType.BlockedPunch);
                    }
                }
                // Common exit for every non-special move: either the attack clip has ended or a
                // loop deadline set above has passed.
                if (playerAnim[character.CurrentMovement.moveData.attackAnim].normalizedTime >= 1f || (nextActionTime > 0f && tt > nextActionTime)) {
                    playerAnimComp.SendMessage("OnAttackReturn");
                }
            }
            
        }
        void OnAttackExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #region OnAttackReturn
        /// <summary>
        /// Re-enables boss collision after a tornado or ram, then works out the hit result, except
        /// for boss moves that applied radial damage themselves. It then sets how long to hold
        /// before the return clip, using the move's hitLockTime, whiffLockTime or blockedLockTime
        /// according to the result.
        /// </summary>
        void OnAttackReturnEnter(AnimationsFSM self, float time) {
            float tt = TimeManager.Instance.MasterSource.TotalTime;
            if (character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossTornadoAttack
                || character.CurrentMovement.moveData.moveType == MovelistManager.MoveTypes.BossRamAttack) {
                Physics.IgnoreCollision(this.playerAnimComp.collider, GameObject.FindGameObjectWithTag("Player").collider, false);
            }
            if (character.CurrentMovement.moveData.moveType != MovelistManager.MoveTypes.BossChainAttack
                && character.CurrentMovement.moveData.moveType != MovelistManager.MoveTypes.BossTornadoAttack
                && character.CurrentMovement.moveData.moveType != MovelistManager.MoveTypes.BossRamAttack) {
                if (character.IsHumanPlayer) {
                    // SendMessage runs the handler before returning, so the CurrentHitType read
                    // below already holds this attack's result.
                    combatLogic.SendMessage("OnCalculateAttackResult");
                }
                else {
                    combatLogic.SendMessage("OnCalculateAttackResultNPC");
                }
            }
            switch (combatLogic.CurrentHitType) {
                case MovelistManager.HitTypes.Hit:
                    launchAnimTime = tt + character.CurrentMovement.moveData.hitLockTime;
                    break;
                case MovelistManager.HitTypes.Miss:
                    launchAnimTime = tt + character.CurrentMovement.moveData.whiffLockTime;
                    break;
                case MovelistManager.HitTypes.Blocked:
                    launchAnimTime = tt + character.CurrentMovement.moveData.blockedLockTime;
                    break;
            }
            actionTaken = false;
        }
        /// <summary>
        /// After the lock time, it plays the return clip and sets actionTaken, which IsEndOfAttack
        /// reads. When the return clip finishes, the character goes back to Idle.
        /// </summary>
        void OnAttackReturnExec(AnimationsFSM self, float time) {
            float tt = TimeManager.Instance.MasterSource.TotalTime;
            if (tt >= launchAnimTime) {
                playerAnim.Play(character.CurrentMovement.moveData.returnAnim);
                actionTaken = true;
            }
            if (playerAnim[character.CurrentMovement.moveData.returnAnim].normalizedTime >= 1f) {
                playerAnimComp.SendMessage("OnIdle");
            }
        }
        /// <summary>
        /// Stores how far an attackOne or attackTwo return clip got, so a follow-up charge can
        /// start part way in; any other move clears it to -1. Big bosses also announce the end of
        /// their attack through LevelRoot.
        /// </summary>
        void OnAttackReturnExit(AnimationsFSM self, float time) {
            if (character.PrevMovement.moveData.moveType == MovelistManager.MoveTypes.attackOne
                || character.PrevMovement.moveData.moveType == MovelistManager.MoveTypes.attackTwo) {
                lastAttackNormTime = playerAnim[character.PrevMovement.moveData.returnAnim].normalizedTime;
            }
            else {
                lastAttackNormTime = -1f;
            }
            if (character.IsBigBoss) {
                LevelRoot.Instance.BroadcastMessage("OnNotifyBossFinishedAttack");
            }
        }
        #endregion
        #region OnBlock
        /// <summary>
        /// Blocking runs BlockStart into BlockLoop, which lasts until OnEndBlock or OnBlockReturn
        /// arrives. A blocked hit plays BlockHit with a block sound and then returns to BlockLoop.
        /// </summary>
        void OnBlockStartEnter(AnimationsFSM self, float time) {
            playerAnim.Play("BlockStart");
        }
        void OnBlockStartExec(AnimationsFSM self, float time) {
            if (playerAnim["BlockStart"].normalizedTime >= 1.0f) {
                playerAnimComp.SendMessage("OnBlockLoop");
            }
        }
        void OnBlockStartExit(AnimationsFSM self, float time) {
            
        }

        void OnBlockLoopEnter(AnimationsFSM self, float time) {
            playerAnim.Play("BlockLoop");
        }
        /// <summary>
        /// No exit from the loop here; it waits for a message.
        /// </summary>
        void OnBlockLoopExec(AnimationsFSM self, float time) {
        }
        void OnBlockLoopExit(AnimationsFSM self, float time) {
            
        }

        void OnBlockReturnEnter(AnimationsFSM self, float time) {
            playerAnim.Play("BlockReturn");
        }
        /// <summary>
        /// BlockReturn ends in Idle once its clip finishes.
        /// </summary>
        void OnBlockReturnExec(AnimationsFSM self, float time) {
            if (playerAnim["BlockReturn"].normalizedTime >= 1f) {
                playerAnimComp.SendMessage("OnIdle");
            }
        }
        void OnBlockReturnExit(AnimationsFSM self, float time) {
            
        }

        void OnBlockHitEnter(AnimationsFSM self, float time) {
            playerSounds.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.Block);
            playerAnim.Play("BlockHit");
        }
        void OnBlockHitExec(AnimationsFSM self, float time) {
            if (playerAnim["BlockHit"].normalizedTime >= 1.0f) {
                playerAnimComp.SendMessage("OnBlockLoop");
            }
        }
        void OnBlockHitExit(AnimationsFSM self, float time) {

        }
#endregion
        #region OnGrab
        /// <summary>
        /// An NPC whose AI target is a girl character plays GrabGirl and remembers that choice.
        /// Otherwise a bottle catch plays GrabBottle, and anything else plays the plain Grab.
        /// </summary>
        void OnGrabEnter(AnimationsFSM self, float time) {
            catchingAGirlAnim = false;
            if (!character.IsHumanPlayer && character.NPC_AI_Behaviour.currentTarget.IsACharacter
                && character.NPC_AI_Behaviour.currentTarget.CharacterRef.IsGirl) {
                    playerAnim.Play("GrabGirl");
                    catchingAGirlAnim = true;
            }
            else if (character.TryToCatchBottle) {
                playerAnim.Play("GrabBottle");
            }
            else {
                playerAnim.Play("Grab");
            }
        }
        /// <summary>
        /// Moves to GrabReturn when the clip chosen on enter finishes. In the girl case GrabGirl
        /// must pass 1; otherwise Grab or GrabBottle reaching 1 counts. Because &amp;&amp; binds
        /// tighter than ||, the second half reads as (not a girl target) and (Grab or GrabBottle
        /// done).
        /// </summary>
        void OnGrabExec(AnimationsFSM self, float time) {
            if ((!character.IsHumanPlayer 
                && character.NPC_AI_Behaviour.currentTarget.IsACharacter
                && character.NPC_AI_Behaviour.currentTarget.CharacterRef.IsGirl
                && playerAnim["GrabGirl"].normalizedTime > 1f)
                ||
                !(!character.IsHumanPlayer 
                && character.NPC_AI_Behaviour.currentTarget.IsACharacter 
                && character.NPC_AI_Behaviour.currentTarget.CharacterRef.IsGirl)
                && (playerAnim["Grab"].normalizedTime >= 1f || playerAnim["GrabBottle"].normalizedTime >= 1.0f)) {
                playerAnimComp.SendMessage("OnGrabReturn");
            }
        }
        void OnGrabExit(AnimationsFSM self, float time) {
            
        }

        /// <summary>
        /// Resolves the grab through combat logic first, because SendMessage runs before the checks
        /// below, then plays the matching return clip. A grab that caught nothing and was not a
        /// bottle catch turns into GrabFailed.
        /// </summary>
        void OnGrabReturnEnter(AnimationsFSM self, float time) {
            if (character.IsHumanPlayer) {
                combatLogic.SendMessage("OnCalculateAttackResult");
            }
            else {
                combatLogic.SendMessage("OnCalculateAttackResultNPC");
            }
            
            if (catchingAGirlAnim) {

                Debug.Log("grabbing a girl" + character.IsGrabbingAGirl);
                playerAnim.Play("GrabGirlReturn");
            }
            else if (character.IsGrabbingSomething) {
                if (character.TryToCatchBottle) {
                    playerAnim.Play("GrabBottleReturn");
                }
                else {
                    playerAnim.Play("GrabReturn");
                }
            }
            else if (!character.TryToCatchBottle){
                playerAnimComp.SendMessage("OnGrabFailed");
            }
        }
        /// <summary>
        /// Each branch waits for its own return clip to finish. After GrabGirlReturn the character
        /// idles only if it still holds the girl, and otherwise sends OnAimedObjectLost.
        /// </summary>
        void OnGrabReturnExec(AnimationsFSM self, float time) {
            if (playerAnim.IsPlaying("GrabGirlReturn")) {
                if (playerAnim["GrabGirlReturn"].normalizedTime >= 1f) {
                    if (character.IsGrabbingAGirl) {
                        playerAnimComp.SendMessage("OnIdle");
                    }
                    else {
                        playerAnimComp.SendMessage("OnAimedObjectLost");
                    }

                }
            }
            else if (character.TryToCatchBottle) {
                if (playerAnim["GrabBottleReturn"].normalizedTime >= 1f) {
                    playerAnimComp.SendMessage("OnIdle");
                }
            }
            else if (playerAnim["GrabReturn"].normalizedTime >= 1f) {
                playerAnimComp.SendMessage("OnIdle");
            }
            
        }
        void OnGrabReturnExit(AnimationsFSM self, float time) {
        }
        #endregion
        #region OnGrabFailed
        void OnGrabFailedEnter(AnimationsFSM self, float time) {
            playerAnim.Play("GrabFailed");
        }
        void OnGrabFailedExec(AnimationsFSM self, float time) {
            if (playerAnim["GrabFailed"].normalizedTime >= 1f) {
                playerAnimComp.SendMessage("OnIdle");
            }
        }
        void OnGrabFailedExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #region OnGrabbed
        /// <summary>
        /// Grabbed has no exit of its own: it plays an intro clip, then switches to the holding
        /// loop, and another message must take the character out.
        /// </summary>
        void OnGrabbedEnter(AnimationsFSM self, float time) {
            if (this.character.IsGirl) {
                playerAnim.Play("GirlGrabbed");
            }
            else {
                playerAnim.Play("GrabbedStart");
            }
        }
        void OnGrabbedExec(AnimationsFSM self, float time) {
            if (character.IsGirl) {
                if (playerAnim["GirlGrabbed"].normalizedTime >= 1f) {
                    playerAnim.Stop();
                    playerAnim.Play("GirlGrabbedLoop");
                }
            }
            else {
                if (playerAnim["GrabbedStart"].normalizedTime >= 1f) {
                    playerAnim.Stop();
                    playerAnim.Play("Grabbed");
                }
            }
            
        }
        void OnGrabbedExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #region OnHit
        /// <summary>
        /// Pianists and girls have one hit clip each. Fighters choose by the hit's animation type,
        /// alternating left and right for side hits.
        /// </summary>
        void OnHitEnter(AnimationsFSM self, float time) {
            if (character.IsPianist) {
                Debug.Log("PIANIST HIT");
                playerAnim.Play("PianistHit");
            }
            else if (character.IsGirl) {
                Debug.Log("GIRL HIT");
                playerAnim.Play("GirlHit1");
            }
            else {
                switch (character.LastHitData.moveData.hitAnimType) {
                    case MovelistManager.HitAnimationTypes.Back:
                        playerAnim.Play("HitBack");
                        break;
                    case MovelistManager.HitAnimationTypes.LeftRight:
                        leftHitAnim = !leftHitAnim;
                        if (leftHitAnim) {
                            playerAnim.Play("HitLeft");
                        }
                        else {
                            playerAnim.Play("HitRight");
                        }
                        break;
                    case MovelistManager.HitAnimationTypes.BossChainHit:
                        Debug.Log("ANIM BOSS CHAIN HIT");
                        playerAnim.Play("BossChainHit");
                        break;
                }
            }
        }
        /// <summary>
        /// Pianist and girl hits go straight to Idle, while fighters go through HitReturn.
        /// </summary>
        void OnHitExec(AnimationsFSM self, float time) {
            if (character.IsPianist) {
                if (playerAnim["PianistHit"].normalizedTime >= 1f) {
                    playerAnimComp.SendMessage("OnIdle");
                }
            }
            else if (character.IsGirl) {
                if (playerAnim["GirlHit1"].normalizedTime >= 1f) {
                    playerAnimComp.SendMessage("OnIdle");
                }
            }
            else {
                if (character.LastHitData.moveData.hitAnimType == MovelistManager.HitAnimationTypes.BossChainHit) {
                    if (playerAnim["BossChainHit"].normalizedTime >= 1f) {
                        playerAnimComp.SendMessage("OnHitReturn");
                    }
                }
                else if (playerAnim["HitLeft"].normalizedTime >= 1f || playerAnim["HitRight"].normalizedTime >= 1f
                    || playerAnim["HitBack"].normalizedTime >= 1f) {
                        playerAnimComp.SendMessage("OnHitReturn");
                }
            }
        }
        void OnHitExit(AnimationsFSM self, float time) {

        }
        #endregion
        #region OnHitReturn
        /// <summary>
        /// Sets the pause before the return clip and its speed. Humans wait 0.14 s at speed 1.9;
        /// NPCs wait 0.12 s at 2.0, or 2.2 for the back hit.
        /// </summary>
        void OnHitReturnEnter(AnimationsFSM self, float time) {
            float delay, speed;
            if (character.IsHumanPlayer) {
                delay = 0.14f;
                speed = 1.9f;
                playerAnim["HitBackReturn"].speed = 1.9f;
            }
            else{
                delay = 0.12f;
                speed = 2.0f;
                playerAnim["HitBackReturn"].speed = 2.2f;
            }
            playerAnim["HitLeftReturn"].speed = speed;
            playerAnim["HitRightReturn"].speed = speed;

            launchAnimTime = TimeManager.Instance.MasterSource.TotalTime + delay;
            actionTaken = false;
        }
        /// <summary>
        /// After the delay, it plays the return clip matching the hit once, taking the side from
        /// the same leftHitAnim flag that chose the hit clip. It then idles when that clip
        /// finishes.
        /// </summary>
        void OnHitReturnExec(AnimationsFSM self, float time) {
            float tt = TimeManager.Instance.MasterSource.TotalTime;
            if (!actionTaken && tt > launchAnimTime) {
                switch (character.LastHitData.moveData.hitAnimType) {
                    case MovelistManager.HitAnimationTypes.Back:
                        playerAnim.Play("HitBackReturn");
                        break;
                    case MovelistManager.HitAnimationTypes.LeftRight:
                        if (leftHitAnim) {
                            playerAnim.Play("HitLeftReturn");
                        }
                        else {
                            playerAnim.Play("HitRightReturn");
                        }
                        break;
                    case MovelistManager.HitAnimationTypes.BossChainHit:
                        playerAnim.Play("BossChainHitReturn");
                        break;
                }
                actionTaken = true;
            }
            if (actionTaken) {
                if (character.LastHitData.moveData.hitAnimType == MovelistManager.HitAnimationTypes.BossChainHit) {
                    if (playerAnim["BossChainHitReturn"].normalizedTime >= 1f) {
                        playerAnimComp.SendMessage("OnIdle");
                    }
                }
                else if (playerAnim["HitBackReturn"].normalizedTime >= 1f || playerAnim["HitLeftReturn"].normalizedTime >= 1f
                    || playerAnim["HitRightReturn"].normalizedTime >= 1f) {
                        playerAnimComp.SendMessage("OnIdle");
                }
            }
        }
        void OnHitReturnExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #region OnHitHeavy
        /// <summary>
        /// Chooses the fall clip. Pianists play their death clip, and a launched character plays
        /// HitLaunched (girls play GirlGrabbedToIdle). A character jumping into a waterpost plays
        /// HitToWater and sets the water flag. Anyone else plays HitHeavy, at a speed varied for
        /// NPCs.
        /// </summary>
        void OnHitHeavyEnter(AnimationsFSM self, float time) {
            actionTaken = false;
            nextActionTime = -1f;
            if (character.IsPianist) {
                Debug.Log("PIANIST DEAD ANIM");
                playerAnim.Play("PianistDead");
            }
            else if (launched) {
                if (character.IsGirl) {
                    playerAnim.Play("GirlGrabbedToIdle");
                }
                else {
                    playerAnim.Play("HitLaunched");
                }
            }
            else if (character.JumpingInWaterpost) {
                playerAnim.Play("HitToWater");
                this.playerAnimComp.charWasJumpingToWaterpost = true;
            }
            else {
                if (character.IsHumanPlayer) {
                    playerAnim["HitHeavy"].speed = 1.8f;
                }
                else {
                    // NPC fall speed is 1.7 + (0..3) × 0.1, i.e. 1.7 to 2.0.
                    playerAnim["HitHeavy"].speed = 1.7f + (UnityEngine.Random.Range(0, 1000) % 4)*0.1f;
                }
                playerAnim.Play("HitHeavy");
            }
            switchedToHitToWater = false;
        }
        /// <summary>
        /// Pianists stay in this state, and girls send OnGirlGoBackToStartPos after their clip
        /// ends. For fighters it sets a ground threshold: 0.52, or 0.775 when launched, or 0.5
        /// after a launch turned into a water fall. It then deals splash damage during an early
        /// window, reports the landing once, and sends OnHitHeavyReturn when the fall clip ends.
        /// </summary>
        void OnHitHeavyExec(AnimationsFSM self, float time) {
            if (character.IsPianist) {
                return;
            }
            else if (character.IsGirl) {
                if (playerAnim["GirlGrabbedToIdle"].normalizedTime >= 1.0f) {
                    character.gameObject.SendMessage("OnGirlGoBackToStartPos");
                }
                return;
            }
            float normTimeTheshold = 0.52f;
            if (launched) {
                normTimeTheshold = 0.775f;
                // A launched character that is jumping into a waterpost blends into HitToWater
                // once and gets the water flag.
                if (character.JumpingInWaterpost && !switchedToHitToWater) {
                    playerAnim.CrossFade("HitToWater", 0.2f);
                    this.playerAnimComp.charWasJumpingToWaterpost = true;
                    this.switchedToHitToWater = true;
                }
            }
            if (switchedToHitToWater) {
                normTimeTheshold = 0.5f;
            }
            float tt = TimeManager.Instance.MasterSource.TotalTime;
            // The damage window runs from 0.11 to threshold − 0.1 of the fall clip: 0.11 to 0.42
            // for a plain heavy hit, or 0.11 to 0.675 when launched. A forced launch deals no
            // splash from HitLaunched. CheckSplashDamage is sent at most every 0.05 s.
            bool isSafeTime = (playerAnim["HitHeavy"].normalizedTime > 0.11f && playerAnim["HitHeavy"].normalizedTime < normTimeTheshold - 0.1f)
                || (playerAnim["HitLaunched"].normalizedTime > 0.11f && playerAnim["HitLaunched"].normalizedTime < normTimeTheshold - 0.1f && !character.IsForcedLaunched);
            if (isSafeTime && tt > nextActionTime) {
                nextActionTime = tt + 0.05f;
                combatLogic.SendMessage("CheckSplashDamage", character);
            }
            bool hitGround = (playerAnim.IsPlaying("HitToWater") && playerAnim["HitToWater"].normalizedTime >= normTimeTheshold)
                || (launched && playerAnim["HitLaunched"].normalizedTime >= normTimeTheshold)
                || (playerAnim["HitHeavy"].normalizedTime >= normTimeTheshold);
            // actionTaken makes the landing notification one-shot. It also gates the finish below,
            // so the state cannot end before the landing was reported.
            if (hitGround && !actionTaken) {
                playerAnimComp.SendMessage("OnNotifyHasHitTheGround");
                actionTaken = true;
            }
            bool isFinished = (playerAnim.IsPlaying("HitToWater") && playerAnim["HitToWater"].normalizedTime >= 1f)
                || (launched && playerAnim["HitLaunched"].normalizedTime >= 1f)
                || (playerAnim["HitHeavy"].normalizedTime >= 1f);
            if (actionTaken && isFinished) {
                playerAnimComp.SendMessage("OnHitHeavyReturn");
            }
        }
        void OnHitHeavyExit(AnimationsFSM self, float time) {

        }
        #endregion
        #region OnHitHeavyReturn
        /// <summary>
        /// A dead character gets launchAnimTime -1, which never passes the exec guard
        /// launchAnimTime &gt; 0, so no get-up clip plays and it starts blinking. Otherwise the
        /// get-up waits 0.27 + (0..4) × 0.08 s, i.e. 0.27 to 0.59.
        /// </summary>
        void OnHitHeavyReturnEnter(AnimationsFSM self, float time) {
            if (character.IsDead) {
                launchAnimTime = -1f;
                character.SendMessage("OnStartDeadBlink");
            }
            else {
                launchAnimTime = TimeManager.Instance.MasterSource.TotalTime + 0.27f + (UnityEngine.Random.Range(0,1000)%5)*0.08f;
            }
            actionTaken = false;
            if (character.IsHumanPlayer) {
                playerAnim["HitHeavyReturn"].speed = 1.8f;
                playerAnim["HitLaunchedReturn"].speed = 1.8f;
            }
            else {
                // NPC get-up speeds vary: HitHeavyReturn from 1.7 to 2.1 and HitLaunchedReturn
                // from 1.8 to 2.1.
                playerAnim["HitHeavyReturn"].speed = 1.7f + (UnityEngine.Random.Range(0, 1000) % 5)*0.1f;
                playerAnim["HitLaunchedReturn"].speed = 1.8f + (UnityEngine.Random.Range(0, 1000) % 4)*0.1f;
            }
        }
        /// <summary>
        /// Starts the get-up clip once (launched or plain), changes the face to Angry, and idles
        /// when that clip finishes. actionTaken keeps a clip that has not started yet from counting
        /// as finished.
        /// </summary>
        void OnHitHeavyReturnExec(AnimationsFSM self, float time) {
            float tt = TimeManager.Instance.MasterSource.TotalTime;
            if (!actionTaken && tt > launchAnimTime && launchAnimTime > 0f) {
                if (launched) {
                    playerAnim.Play("HitLaunchedReturn");
                }
                else {
                    playerAnim.Play("HitHeavyReturn");
                }
                actionTaken = true;
                playerAnimComp.gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Angry);
            }
            if (launched) {
                if (playerAnim["HitLaunchedReturn"].normalizedTime >= 1f && actionTaken) {
                    playerAnimComp.SendMessage("OnIdle");
                }
            }
            else {
                if (playerAnim["HitHeavyReturn"].normalizedTime >= 1f && actionTaken) {
                    playerAnimComp.SendMessage("OnIdle");
                }
            }
        }
        /// <summary>
        /// The launch ends here, so a later plain heavy hit uses the normal clips.
        /// </summary>
        void OnHitHeavyReturnExit(AnimationsFSM self, float time) {
            launched = false;
        }
        #endregion
        #region OnEvade
        /// <summary>
        /// Evade plays the left charge clip, then hands over to Attack when it finishes.
        /// </summary>
        void OnEvadeEnter(AnimationsFSM self, float time) {
            playerAnim.Play("EvadeLeftCharge");
            actionTaken = false;
        }
        void OnEvadeExec(AnimationsFSM self, float time) {
            if (playerAnim["EvadeLeftCharge"].normalizedTime >= 1f) {
                playerAnimComp.SendMessage("OnAttack");
            }
        }
        void OnEvadeExit(AnimationsFSM self, float time) {

        }
        #endregion
        #region OnThrow
        /// <summary>
        /// Adds 2 rage, then picks the throw clip from what is held: a grabbed character, another
        /// big object, or a small one.
        /// </summary>
        void OnThrowEnter(AnimationsFSM self, float time) {
            playerAnimComp.gameObject.SendMessage("AddToRage", 2,SendMessageOptions.DontRequireReceiver);
            if (character.IsGrabbingBig) {
                if (character.grabbedRef.IsACharacter) {
                    lastPlayedAnimName = "ThrowCharacter";
                }
                else {
                    lastPlayedAnimName = "ThrowBig";
                }
            }
            else {
                lastPlayedAnimName = "ThrowSmall";
            }
            playerAnim.Play(lastPlayedAnimName);
        }
        void OnThrowExec(AnimationsFSM self, float time) {
            if (playerAnim[lastPlayedAnimName].normalizedTime >= 1f) {
                playerAnimComp.SendMessage("OnThrowReturn");
            }
        }
        void OnThrowExit(AnimationsFSM self, float time) {

        }
        #endregion
        #region OnThrowReturn
        /// <summary>
        /// Turns the stored clip name into its return clip, e.g. ThrowBig into ThrowBigReturn, and
        /// sends OnNotifyThrow as the return starts.
        /// </summary>
        void OnThrowReturnEnter(AnimationsFSM self, float time) {
            lastPlayedAnimName += "Return";
            playerAnim.Play(lastPlayedAnimName);
            playerAnimComp.SendMessage("OnNotifyThrow");
        }
        void OnThrowReturnExec(AnimationsFSM self, float time) {
            if (playerAnim[lastPlayedAnimName].normalizedTime >= 1f) {
                playerAnimComp.SendMessage("OnIdle");
            }
        }
        void OnThrowReturnExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #region OnWaterLoop
        /// <summary>
        /// Stops any forced movement while floating; a dead character starts blinking.
        /// </summary>
        void OnWaterLoopEnter(AnimationsFSM self, float time) {
            playerAnim.Play("InWaterLoop");
            character.ForcedVelocity = Vector3.zero;
            if (character.IsDead) {
                character.SendMessage("OnStartDeadBlink");
            }
        }
        /// <summary>
        /// A dead human player's loop is frozen at speed 0. A living character moves to WaterReturn
        /// once waterToIdleTime has been set and reached, by assigning State directly rather than
        /// through a message.
        /// </summary>
        void OnWaterLoopExec(AnimationsFSM self, float time) {
            if (character.IsHumanPlayer && character.IsDead) {
                playerAnim["InWaterLoop"].speed = 0f;
            }
            if (!character.IsDead && waterToIdleTime > 0f && TimeManager.Instance.MasterSource.TotalTime >= waterToIdleTime) {
                State = AnimState.WaterReturn;
            }
        }
        /// <summary>
        /// Clears the schedule, so the next water visit needs a new OnJumpInWaterpostEnd.
        /// </summary>
        void OnWaterLoopExit(AnimationsFSM self, float time) {
            waterToIdleTime = -1f;
        }
        #endregion
        #region OnWaterReturn
        /// <summary>
        /// The time argument is recorded so the exec can require at least 0.4 s in this state on
        /// top of the clip finishing.
        /// </summary>
        void OnWaterReturnEnter(AnimationsFSM self, float time) {
            playerAnimComp.gameObject.SendMessage("OnChangeFace", FacialExpressions_Behaviour.FaceType.Angry, SendMessageOptions.DontRequireReceiver);
            waterRetEnterTime = time;
            playerAnim.Play("WaterToIdle");
        }
        /// <summary>
        /// Pushes the character forward at 2.5 each frame while climbing out. lastWaterpost must be
        /// set, because its Center is read.
        /// </summary>
        void OnWaterReturnExec(AnimationsFSM self, float time) {
            Vector3 outRight = playerAnimComp.transform.position - lastWaterpost.Center;
            outRight.y = 0f;
            outRight.Normalize();
            character.ForcedVelocity = playerAnimComp.transform.forward * 2.5f;
            if (playerAnim["WaterToIdle"].normalizedTime >= 1f && time - waterRetEnterTime > 0.4f) {
                playerAnimComp.SendMessage("OnIdle");
            }
        }
        /// <summary>
        /// Turns collision with the waterpost's box collider back on, forgets the waterpost so
        /// later landings raise dust again, and announces the end of the water sequence.
        /// </summary>
        void OnWaterReturnExit(AnimationsFSM self, float time) {
            Physics.IgnoreCollision(playerAnimComp.collider, lastWaterpost.GetComponentInChildren<BoxCollider>(), false);

            lastWaterpost = null;
            playerAnimComp.gameObject.SendMessage("OnWaterpostSeqEnd");
        }
        #endregion
        #region OnHappySad
        /// <summary>
        /// HappySad plays the Happy clip. Its exec and exit do nothing, so it lasts until a message
        /// changes state.
        /// </summary>
        void OnHappySadEnter(AnimationsFSM self, float time) {
            playerAnim.Play("Happy");
        }
        void OnHappySadExec(AnimationsFSM self, float time) {
            
        }
        void OnHappySadExit(AnimationsFSM self, float time) {
            
        }
        #endregion
        #endregion
    }
    #endregion
}
