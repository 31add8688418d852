/*
 * Drives a throwable level prop through the states idle, lifted, launched and destroyed.
 * OnNotifyGrabbed attaches it to a character's bone, and OnLaunched or OnLaunchedForced detaches
 * it and starts the flight. Update moves it until it strikes a Waterposts collider, a solid wall
 * or the ground, and then OnCrashed hides it and spawns effects and a bonus. OnReset returns it to
 * its start pose in the idle state. Start loads per-type tuning, and hits that do not break the
 * object run a short shake of gfxMdl.
 */
using UnityEngine;

public class SAB2_Object : MonoBehaviour {
	
	public enum ObjectTypes {
		table,
		barrel,
		crate,
		wheel,
		bottle,
		chair
	}
	
	public enum ObjectStates {
		idle,
		lifted,
		launched,
		destroyed
	}
	
	
	public ObjectTypes objectType;
	public ObjectStates objectState;

	
	protected Vector3 startPosition;
	protected Quaternion startRotation;
	
	public Character grabbedBy;

	protected ObjectsManager objectsManager;
	protected BonusManager bonusManager;
	protected PlayerCombatLogic combatLogic;
	protected FootprintComponent footPrintComponent;
	protected CameraShakeManager cameraShakeManager;
	protected EffectsManager fxManager;
	protected EffectsManager.FxType fxType;

	/// <summary>
	/// Tuning fields; Start overwrites most of them per object type.
	/// </summary>
	protected float verticalFallPosition;
	protected bool rotationAxisForward;
	protected float verticalAcceleration = -13.91f;
	protected float downAcc;
	protected float startDownAcc;
	protected float verticalStartingSpeed = -2.8f;
	protected float horizontalSpeed = 6.5f;
	protected float rotationSpeed;
	protected float radius;
	protected float minHeight;
	/// <summary>
	/// Acts as a flight flag: Update simulates a flight only while this is above 0, and -1 means
	/// not flying.
	/// </summary>
	protected float launchStartTime = -1.0f;
	protected bool forcedLaunch;
	protected Vector3 horizontalMoveDirection = Vector3.zero;
	protected Vector3 horizontalFallPosition = Vector3.zero;
	protected float lastSplashCheckTime;
	protected float energy;
	protected float maxEnergy;
	
	protected Vector3 grabOffsetPosition;
	protected Quaternion grabOffsetRotation;
	
	protected Character aimedBy;
	
	public Character GrabbedBy { get { return grabbedBy; } }
	public Vector3 LaunchDir { get { return horizontalMoveDirection; } } 
	public float Radius { get { return radius; } }
	public Character AimedBy { get { return aimedBy; } }
	
	
	/// <summary>
	/// OnReset also runs at the end of Start. Because the footprint is destroyed on grab and crash,
	/// it is fetched again or re-added here for non-bottles. gfxMdl is re-shown because OnCrashed
	/// hides it. downAcc goes back to the per-type value that Start saved.
	/// </summary>
	void OnReset(){
		grabbedBy = null;
		this.transform.position = startPosition;
		this.transform.rotation = startRotation;
		if(gameObject.collider!=null){
			gameObject.collider.enabled = true;
		}
		launchStartTime = -1.0f;
		downAcc = startDownAcc;
		lastSplashCheckTime = -1.0f;
		forcedLaunch = false;
		aimedBy = null;
		energy = maxEnergy;
		objectState = ObjectStates.idle;
		footPrintComponent = gameObject.GetComponent<FootprintComponent>();
		gfxMdl.SetActiveRecursively(true);
		if (null == footPrintComponent && objectType != ObjectTypes.bottle){
			footPrintComponent =  gameObject.AddComponent<FootprintComponent>();
		}
	}
	
	void OnNotifyGrabbed(Character _grabbedBy){
		
		// Only an idle object can be grabbed; lifted, flying or destroyed objects ignore the
		// message.
		if (objectState != ObjectStates.idle){
			return;
		}
		
		//swing Effect
		if(objectType != ObjectTypes.bottle){
			fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Dust, gameObject.transform.position) );
		}
		
		StopShake();
		
		grabbedBy = _grabbedBy;
		
		objectState = ObjectStates.lifted;
		
		// An NPC that had reserved this object is told it lost it, unless that NPC is the one
		// grabbing it.
		if (aimedBy != null && aimedBy != _grabbedBy){
			aimedBy.SendMessage("OnAimedObjectLost", SendMessageOptions.DontRequireReceiver);
		}
		
		aimedBy = null;
		
		if(_grabbedBy.IsHumanPlayer && objectType != ObjectTypes.bottle) {
			cameraShakeManager.SendMessage("OnCameraFixedShake", CameraShakeManager.ShakeType.PlayerPunchedEnemy);
		}
		
		Destroy(footPrintComponent);
		
		// The manager responds by re-rasterizing the grid and knocking over bottles on this
		// object; bottles themselves are ignored there.
		objectsManager.SendMessage("OnObjectHasBeenGrabbed", this);
		
		// The object is parented to the grabber's anchor bone with a per-type offset from Start,
		// so it follows the hand. Energy refills, and the collider is turned off while the object
		// is held.
		this.transform.parent = grabbedBy.objectAnchorBoneTr;
		this.transform.localPosition = grabOffsetPosition;
		this.transform.localRotation = grabOffsetRotation;

		energy = maxEnergy;

		if(gameObject.collider!=null){
			gameObject.collider.enabled = false;
		}

	}

	/// <summary>
	/// Re-parenting to the manager lets the object fly independently of the character. The 0.2 lift
	/// and the recorded ground-plane start point and height seed the flight math in Update.
	/// </summary>
	void OnLaunched(Vector3 launchDir){
		objectState = ObjectStates.launched;

		if(objectType == ObjectTypes.bottle){
			transform.localRotation = Quaternion.Euler(new Vector3(18,-25,-25));
		}
		this.transform.parent = objectsManager.transform;

		this.transform.position += new Vector3(0,0.2f,0);
		horizontalFallPosition = this.transform.position;
		horizontalFallPosition.y = 0;
		verticalFallPosition = this.transform.position.y;
		launchStartTime = TimeManager.Instance.MasterSource.TotalTime;

		// The direction is flattened but not normalized, so its length scales the horizontal speed
		// in Update.
		launchDir.y = 0;
		horizontalMoveDirection = launchDir;
		forcedLaunch = false;
	}

	/// <summary>
	/// Unlike OnLaunched, there is no lift and no bottle rotation. forcedLaunch makes Update move
	/// at 0.4 of the normal speed and skip splash checks.
	/// </summary>
	void OnLaunchedForced(Vector3 hitDir){
		objectState = ObjectStates.launched;

		this.transform.parent = objectsManager.transform;

		launchStartTime = TimeManager.Instance.MasterSource.TotalTime;

		horizontalFallPosition = this.transform.position;
		horizontalFallPosition.y = 0;
		verticalFallPosition = this.transform.position.y;
		forcedLaunch = true;
		hitDir.y = 0;
		horizontalMoveDirection = hitDir;
	}
	
	/// <summary>
	/// Chairs and bottles lose all their energy and break on their first impact. Others lose 5, so
	/// with maxEnergy 15 the third impact since the last grab breaks them.
	/// </summary>
	void OnNotifyHasHit(){
		float dmgAmount = 5;
		if(objectType == ObjectTypes.chair || objectType == ObjectTypes.bottle){
			dmgAmount = maxEnergy;
		}
		energy -= dmgAmount;
		if(energy <= 0){
			gameObject.SendMessage("OnCrashed");
		}
	}
	
	/// <summary>
	/// Chairs take 7.5 per hit and break on the second hit from 15; others take 5 and break on the
	/// third. specialMoveTwo always breaks the object. A hit that does not break the object starts
	/// a shake instead.
	/// </summary>
	void OnNotifyHit(MovelistManager.Movement movement){
		Debug.Log("hit" + energy);
		float dmgAmount = 5;
		if(objectType == ObjectTypes.chair){
			dmgAmount = 7.5f;
		}
		energy -= dmgAmount;
		Debug.Log("hit now" + energy);
		if(movement.moveData.moveType == MovelistManager.MoveTypes.specialMoveTwo){
			energy = 0;
		}
		if(energy <= 0){
			gameObject.SendMessage("OnCrashed");
			StopShake();
		} else {
			ObjectStartShake();
		}
		
	}
	
	protected float shakingStartTime = -1.0f;
	protected float timer = -1.0f;
	protected Vector3 noise = DALTETEC.Math.DALTETECVector3.zero;
	protected float shakeDuration = 0.2f;
	protected float shakeNoise = 0.15f;
	protected bool shaking;

	/// <summary>
	/// Records the start time; Update then calls ObjectShaking each frame while shaking is true.
	/// </summary>
	void ObjectStartShake(){
		shaking = true;
		timer = TimeManager.Instance.MasterSource.TotalTime;
		shakingStartTime = timer;
	}
	
	protected float noiseStrengthVel;
	protected float noiseStrength;
	protected float shakeSmoothTime;
	
	/// <summary>
	/// For shakeDuration (0.2 s), noise eases toward a random unit-sphere point raised by 0.5. The
	/// ease factor is deltaTime*12, so at 0.02 s it moves 24% of the way each frame. noiseStrength
	/// scales the offset added to the captured world-space pivot.
	/// </summary>
	void ObjectShaking(float deltaTime){
		
		if( (TimeManager.Instance.MasterSource.TotalTime - shakingStartTime) <= shakeDuration ){
			// shakeSmoothTime of 0 or less skips damping and uses the full shakeNoise strength.
			if (shakeSmoothTime > 0) {
				noiseStrength = Mathf.SmoothDamp(noiseStrength, shakeNoise, ref noiseStrengthVel,
				                                 shakeSmoothTime, 10.0f, deltaTime);
			} else {
				noiseStrength = shakeNoise;
			}
			
			if (noiseStrength > 0) {
				Vector3 noiseAux = Random.onUnitSphere;
				noiseAux += new Vector3(0,0.5f,0);
				noise += (noiseAux - noise) * deltaTime * 12.0f;
			} else {
				noise = DALTETEC.Math.DALTETECVector3.zero;
			}
		}

		gfxMdl.transform.position = objGfxPivot + (noise * noiseStrength);
				
		// After the duration ends, StopShake puts the mesh back at its captured start position.
		if ((TimeManager.Instance.MasterSource.TotalTime - shakingStartTime) >= shakeDuration){
			StopShake();
		}
		
		
	}
	
	void StopShake(){
		noise = DALTETEC.Math.DALTETECVector3.zero;
		shaking = false;
		gfxMdl.transform.position = startGfxPos;
	}

	public GameObject gfxMdl = null;
	protected Vector3 objGfxPivot;
	protected Vector3 startGfxPos;
	
	void Awake () {
		startPosition = this.transform.position;
		startRotation = this.transform.rotation;
		// The world position of the first child MeshRenderer serves both as the shake pivot and as
		// the restore point.
		startGfxPos = objGfxPivot = gameObject.GetComponentInChildren<MeshRenderer>().transform.position;

		objectsManager = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>();
		combatLogic = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCombatLogic>();
		cameraShakeManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShakeManager>();
	}
	
	void Start () {
		
		
		// The grab offsets place the object in the grabber's hand. verticalAcceleration is squared
		// in Update, and downAcc is the initial sink speed. For a barrel, downAcc grows by 2.9² =
		// 8.41 per second from 2.7 while it moves at 4 units per second horizontally.
		switch(objectType){
		case ObjectTypes.barrel:
			grabOffsetPosition = new Vector3(-1.039112f,-0.2541267f,0.3472705f);
			grabOffsetRotation = Quaternion.Euler(new Vector3(45.28279f,212.6164f,42.87134f));
			verticalAcceleration = 2.9f;
			downAcc = 2.7f;
			verticalStartingSpeed = 0.0f;
			horizontalSpeed = 4.0f;
			launchStartTime = -1.0f;
			rotationAxisForward = false;
			rotationSpeed = 420f;
			radius = 1.2f;
			minHeight = 0.3f;
			maxEnergy = 15;
			fxType = EffectsManager.FxType.Wood_big;
			break;
		case ObjectTypes.table:
			grabOffsetPosition = new Vector3(-1.393996f,0.246383f,-0.1124154f);
			grabOffsetRotation = Quaternion.Euler(new Vector3(22.49241f,337.6428f,239.914f));
			verticalAcceleration = 2.9f;
			downAcc = 5.5f;
			verticalStartingSpeed = 0.0f;
			horizontalSpeed = 3.4f;
			launchStartTime = -1.0f;
			rotationAxisForward = true;
			rotationSpeed = -360f;
			radius = 1.4f;
			minHeight = 0.25f;
			maxEnergy = 15;
			fxType = EffectsManager.FxType.Wood_big;
			break;
		case ObjectTypes.crate:
			grabOffsetPosition = new Vector3(-0.4156847f,-0.05402781f,0.09087413f);
			grabOffsetRotation = Quaternion.Euler(new Vector3(332.0627f,251.3946f,237.2719f));
			verticalAcceleration = 2.8f;
			downAcc = 2.0f;
			verticalStartingSpeed = 0.0f;
			horizontalSpeed = 6.0f;
			launchStartTime = -1.0f;
			rotationAxisForward = false;
			rotationSpeed = -420f;
			radius = 1.2f;
			minHeight = 0.3f;
			maxEnergy = 15;
			fxType = EffectsManager.FxType.Wood_big;
			break;
		case ObjectTypes.wheel:
			grabOffsetPosition = new Vector3(-0.3409432f,0.1921415f,-0.2193718f); 
			grabOffsetRotation = Quaternion.Euler(new Vector3(332.3911f,251.9691f,237.0042f));
			verticalAcceleration = 2.8f;
			downAcc = 2.5f;
			verticalStartingSpeed = 0.0f;
			horizontalSpeed = 5.0f;
			launchStartTime = -1.0f;
			rotationAxisForward = false;
			rotationSpeed = -420f;
			radius = 1.2f;
			minHeight = 0.3f;
			maxEnergy = 15;
			fxType = EffectsManager.FxType.Wood_little;
			break;
		case ObjectTypes.chair:
			grabOffsetPosition = new Vector3(-0.4342582f,-0.9950165f,-0.377057f); 
			grabOffsetRotation = Quaternion.Euler(new Vector3(334.5582f,157.0374f,21.77205f));
			verticalAcceleration = 3.5f;
			downAcc = 0.9f;
			verticalStartingSpeed = 0.0f;
			horizontalSpeed = 7.9f;
			launchStartTime = -1.0f;
			rotationAxisForward = true;
			rotationSpeed = 420f;
			radius = 0.9f;
			minHeight = 0.25f;
			maxEnergy = 15;
			fxType = EffectsManager.FxType.Wood_little;
			break;
		case ObjectTypes.bottle:
			grabOffsetPosition = new Vector3(-0.4138027f,-0.3455305f,-0.2551448f); 
			grabOffsetRotation = Quaternion.Euler(new Vector3(33.7605f,322.2102f,328.6424f));
			verticalAcceleration = 2.0f;
			downAcc = 0.8f;
			verticalStartingSpeed = 0.0f;
			horizontalSpeed = 7.75f;
			launchStartTime = -1.0f;
			rotationAxisForward = true;
			rotationSpeed = -550f;
			radius = 0.6f;
			minHeight = 0.25f;
			maxEnergy = 5;
			fxType = EffectsManager.FxType.Bottle;
			break;
		}
		bonusManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BonusManager>();
		fxManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<EffectsManager>();
		
		// The per-type downAcc is saved before OnReset, so every reset restores it.
		startDownAcc = downAcc;
		OnReset();
	}
	
	/// <summary>
	/// Clearing launchStartTime stops the flight in Update. The crash clip is requested through
	/// PlayObjectSound, a method that ObjectSounds provides.
	/// </summary>
	void OnCrashed(){
		
		launchStartTime = -1.0f;
		
		fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(fxType, gameObject.transform.position));
		gameObject.SendMessage("PlayObjectSound", ObjectSounds.ObjectSoundsType.Crash);
		if(gameObject.collider!=null){
			gameObject.collider.enabled = false;
		}
		
		Destroy(footPrintComponent);
		
		gfxMdl.SetActiveRecursively(false);
		
		objectState = ObjectStates.destroyed;
		
		if(aimedBy != null){
			aimedBy.SendMessage("OnAimedObjectLost", SendMessageOptions.DontRequireReceiver);
		}
		// Only non-bottle crashes ask the manager to check for bottles on top; the manager acts
		// only for tables, barrels and crates. These crashes also spawn a bonus and broadcast
		// OnStartSwinging through LevelRoot.
		if(objectType != ObjectTypes.bottle){
			objectsManager.SendMessage("CheckBottlesOnTables", this);
			
			bonusManager.SendMessage("CreateBonus", gameObject.transform.position);
			LevelRoot.Instance.BroadcastMessage("OnStartSwinging", transform.position, SendMessageOptions.DontRequireReceiver);
			
		}
		
	}
	
	
	/// <summary>
	/// Reservation used by ObjectsManager.GetCloserObjectForNPC so that two NPCs do not aim at the
	/// same object.
	/// </summary>
	void OnAimedBy(Character character){
		aimedBy = character;
	}

	void NoMoreAimedBy(){
		aimedBy = null;
	}

	void Update () {
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		if (launchStartTime > 0 ) {
			float timePassed = totalTime - launchStartTime;
			
			float XZSpeedMultiplierAux = 1.0f;
			if(forcedLaunch){
				XZSpeedMultiplierAux = 0.4f;
			}
			// Horizontal position is computed directly from the launch point and elapsed time, so
			// it does not drift. Height, by contrast, is integrated frame by frame from downAcc.
			Vector3 calcPosition = horizontalFallPosition + 
				((horizontalMoveDirection * horizontalSpeed * XZSpeedMultiplierAux) * timePassed);
			downAcc = downAcc + (deltaTime*verticalAcceleration*verticalAcceleration);
			float calcHeight = this.transform.position.y - (downAcc * deltaTime);
			
			Vector3 prevPosition = this.transform.position;
			this.transform.position = new Vector3(calcPosition.x, calcHeight,calcPosition.z); 
			Vector3 objDisplacementDir = this.transform.position - prevPosition;

			RaycastHit hit;
			// A sphere of half the object's radius is tested at the previous position and swept
			// along this frame's move. Any Waterposts hit crashes the object and ends the frame's
			// flight update.
			int layerMaskAux = 1 << LayerMask.NameToLayer("Waterposts");
			if((Physics.OverlapSphere(prevPosition, radius*0.5f, layerMaskAux ).Length > 0) 
			   || (Physics.SphereCast(prevPosition, radius*0.5f, objDisplacementDir, out hit, objDisplacementDir.magnitude, layerMaskAux))){
				gameObject.SendMessage("OnCrashed");
				return;
			}
			// Shifting 0.2 forward in local space, rotating, then shifting back spins the object
			// about a point 0.2 ahead of its origin. The spin per second is rotationSpeed*0.02,
			// for example 420 gives 8.4.
			this.transform.position = this.transform.TransformPoint( new Vector3(0,0, 0.2f ));
			
			Vector3 rotAxis;
			if(rotationAxisForward){
				rotAxis = (this.transform.forward);
			} else {
				rotAxis = (this.transform.up);
			}
			
			this.transform.RotateAroundLocal(rotAxis, TimeManager.Instance.MasterSource.DeltaTime * rotationSpeed * 0.02f);
			this.transform.position = this.transform.TransformPoint( new Vector3(0,0, -0.2f ));
			
			// Splash damage is requested at most every 0.05 s, and never during a forced launch.
			if(!forcedLaunch && totalTime - lastSplashCheckTime > 0.05f){
				combatLogic.SendMessage("CheckObjectSplashDamage", this);
				lastSplashCheckTime = totalTime;
			}
			
			ObjectsManager.WallData wDatas = objectsManager.WallDatas;
			// A wall counts only when it is solid and the object is more than 0.1 past it. &&
			// binds tighter than ||, so the top test pairs topZ with topSolid. The bottom wall is
			// not checked.
			bool contWall = (this.transform.position.x <= (wDatas.leftX - 0.1f) && wDatas.leftSolid) ||
				(this.transform.position.x >= (wDatas.rightX + 0.1f) && wDatas.rightSolid) ||
					this.transform.position.z >= wDatas.topZ && wDatas.topSolid;
					
			// Landing below the per-type minHeight, or passing a solid wall, shakes the camera and
			// crashes the object: a small shake for bottles and a big one for everything else.
			if(this.transform.position.y < minHeight || contWall){
				Debug.Log("hit the ground" + transform.position.y );
				if(objectType == ObjectTypes.bottle){
					cameraShakeManager.SendMessage("OnCameraRelativeShake", new CameraShakeManager.RelativeShakeMessageData(CameraShakeManager.ShakeType.ObjectCrashedSmall, this.transform.position) );
					
				} else {
					cameraShakeManager.SendMessage("OnCameraRelativeShake", new CameraShakeManager.RelativeShakeMessageData(CameraShakeManager.ShakeType.ObjectCrashedBig, this.transform.position) );
				}
				gameObject.SendMessage("OnCrashed");
			}
			
		} 
		
		// The shake runs independently of flight, so it also animates idle objects that were hit.
		if(shaking) {
			ObjectShaking(deltaTime);
		}
		
	}





}
