using UnityEngine;

[RequireComponent (typeof (CharacterController))]
[AddComponentMenu ("Player/Kinematics")]
public class PlayerKinematics : MonoBehaviour {
	protected FiniteStateMachine cameraFsm;
	protected CharacterController controller;
	protected PlayerCombatLogic combatLogic;
	protected SAB2_CameraManager cameraManager;
	protected PlayerInputs inputs;
	protected NPC_AI_Behaviour npcAIBehaviour ;
	
	public Vector3 velocity = Vector3.zero;
	
	protected ObjectsManager.WallData wallDatas ;
	protected Character character ;
	
	protected bool isTimeout = false;
	protected bool isFinished = false;
	
	public float jumpHeight = 1;
	
	public float separationWeight = 0.0f ;
	public bool cheatStartPosition = true;
	
	protected bool inWaterpostSequence = false;
	private bool isEntrance = false;
	
	void Awake() {
		cameraFsm = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FiniteStateMachine>();
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_CameraManager>();
		controller = gameObject.GetComponent<CharacterController>();
		combatLogic = gameObject.GetComponent<PlayerCombatLogic>();
		character = gameObject.GetComponent<Character>() ;
	}
	
	void Start () {
		wallDatas = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>().WallDatas ;
		// Height is forced to 0 before OnPlayerOnGround is broadcast.
		transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
		LevelRoot.Instance.BroadcastMessage("OnPlayerOnGround");
		if(character.IsHumanPlayer)
		{
			inputs = gameObject.GetComponent<PlayerInputs>();
		}
		else
		{
			npcAIBehaviour = gameObject.GetComponent<NPC_AI_Behaviour>() ;
		}
	}
	
	void OnDisable() {
		inWaterpostSequence = false;
	}
	
	void FixedUpdate () {
		// Dead-blinking and pianist characters skip all physics movement, including the launch
		// velocity below.
		if(character.IsDeadBlinking || character.IsPianist)
			return ;
		
		// Tiempo de frame del juego
		float delta = Time.fixedDeltaTime ;
		float totalTimer =TimeManager.Instance.MasterSource.TotalTime;
		
		// check if the character is launched
		if(character.IsLaunched && !inWaterpostSequence)
		{
			float launchZ ;
			
			// si no viene de un atauqe forzado 
			if(!character.IsForcedLaunched)
				launchZ = 5.9f ;
			else
				launchZ = 2.0f ;
			
			Vector3 launchVelocity = -transform.forward  ;
			character.ForcedVelocity = launchVelocity * launchZ;
		}
		
		// Si el personaje está agarrado no se procesa el movimiento
		if(character.IsGrabbed)
			  return ;
		
		// se debe utilizar el character velocity recordar el character.ForcedVelocity siempre va añadido a la charactervelocity
		velocity = character.CharacterVelocity ;
		
		// Separation weight cross product up and forward
		if(Mathf.Abs(separationWeight) > 0.0f)	
			velocity += Vector3.Cross(transform.forward, Vector3.up) * Mathf.Sign(separationWeight) * 0.5f;
	
		// la velocidad se pasa al character controller
		Vector3 move = velocity * delta;
		controller.Move(move);

        float x = transform.position.x;
        float z = transform.position.z;

        // En la entrada al evento se quitaron los límites de la caja en donde el personaje puede moverse
        if (!isEntrance)
        {
            x = Mathf.Clamp(transform.position.x,
                wallDatas.leftX + 1.2f, wallDatas.rightX - 1.2f);
            z = Mathf.Clamp(transform.position.z,
                wallDatas.bottomZ + 0.62f, wallDatas.topZ - 1.2f);
        }

        // Height is pinned to 0.025 after every move, so any vertical part of the controller
        // movement is discarded.
        transform.position = new Vector3(x, 0.025f, z);
        
		// Esto sirve para actualizar la camara ANTES del update ya que de lo contrario 
		// queda retrasada un frame
		cameraFsm.ForceUpdate();
	}
	
	#region Callbacks
	void OnStartEntrance() {
        isEntrance = true;
	}
	
	void OnEndEntrance() {
        isEntrance = false;
	}
	
	void OnNpcSeparation(float _separationWeight) {
		separationWeight = _separationWeight ;
	}
	#endregion
	
	void Update () {
		// Tiempo de frame del juego
		if(character.IsGrabbed)
			return ;
		
		float delta = TimeManager.Instance.MasterSource.DeltaTime ;
		
		// el actual es para realizar el giro del personahe
		Vector3 direction ;
		direction = new Vector3(0, 0, 0) ;
		
		if(character.IsHumanPlayer)
			direction = new Vector3(inputs.Direction.x, 0, inputs.Direction.z);
		else
			direction = new Vector3(npcAIBehaviour.Direction.x, 0, npcAIBehaviour.Direction.z);
		
		// LookAt toward the character's own position has no defined facing, so a zero direction
		// keeps the current rotation.
		if(Vector3.Dot(direction, direction) > float.Epsilon) {
			transform.LookAt(transform.position + direction, Vector3.up);
		}
	}
	
	void OnWaterpostSeqStart() {
		inWaterpostSequence = true;
	}
	
	void OnWaterpostSeqEnd() {
		inWaterpostSequence = false;
	}
	
	void OnFinished() {
		isFinished = true;
		velocity = Vector3.zero;
		// Faces +Z.
		transform.LookAt(transform.position + new Vector3(0, 0, 1));

		isFinished = false;
		isTimeout = false;
	}
	
	void OnControllerColliderHit( ControllerColliderHit hit) {
	}
	
	void OnTimeout() {
		isTimeout = true;
		OnFinished();
	}
	
	void OnInitSession() {
		SetReset();
	}
	
	void SetReset() {
		cheatStartPosition = false ;
		velocity = new Vector3 (0, 0, 1);
		separationWeight = 0.0f ;
	}
	
	void OnReset() {
		isTimeout = false;
		isFinished = false;
	}
	
	void OnPumpValueMax(){
		Debug.Log("AAAAAAAAAAAAAA");
	}
}
