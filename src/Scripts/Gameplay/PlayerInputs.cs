using UnityEngine;

[AddComponentMenu ("Player/Inputs")]
public class PlayerInputs : MonoBehaviour {
	public float maxAngularVelocity = 90.0f ; // In degrees
	public float acceleration = 10.0f;
	public AnimationCurve angularVelocity; // For smoothing the difference in turning speed
	public float maxVelocity = 10.0f;
	public Vector3 wantedVelocity = Vector3.zero ;
	
	// Direcciones
	/// <summary>
	/// Dirección que está tomando en cuenta todos los parámetros, es la que se utiliza en los personajes
	/// </summary>
	protected Vector3 direction = Vector3.forward ;
	/// <summary>
	/// Es la dirección directa sin utilizar velocidades angulares ni nada
	/// </summary>
	protected Vector3 newDirection = Vector3.zero ;
	/// <summary>
	/// Toma la dirección previa, sólo funciona cuando el input es que no se presiona ninguna dirección 
	/// y si la dirección es diferente
	/// </summary>
	public Vector3 prevDirection = Vector3.zero;
	/// <summary>
	/// Es la última dirección diagonal que se presionó, se utiliza para cuando se suelten las teclas direccionales
	/// </summary>
	protected Vector3 lastDiagonalDirection = Vector3.zero;
	/// <summary>
	/// El tiempo en el que se presionaron las teclas direccionales
	/// </summary>
	protected float lastDiagonalTime = -1.0f;
	/// <summary>
	/// El tiempo en el que se soltaron las teclas direccionales
	/// </summary>
	protected float lastNoInputTime= -1.0f;
	public Vector3 NewDirection { get { return newDirection ; } }
	public Vector3 Direction { get { return direction ; } }

	protected bool isOnGround = false ;
	public float xPressTime = -1.0f;
	public float zPressTime = -1.0f;
	public float cPressTime = -1.0f;
	public float spPressTime = -1.0f;
	
	protected PlayerKinematics playerKinematics;
	protected PlayerCombatLogic combatLogic ;
	protected InputsPumpManager pumpManager ;
	protected Character character ;
	
	public float PumpValue { get { return pumpManager.PumpValue; } }
	public float PumpFrequency { get { return pumpManager.Frequency; } }
	
	protected bool inputsLocked = false;
	/// <summary>
	/// For unit vectors, a dot product above 0.7 means the two are less than about 45 degrees
	/// apart.
	/// </summary>
	public bool IsPressingForward(Vector3 direction)
	{
		return Vector3.Dot(direction, newDirection) > 0.7f;
	}
	
	public bool IsPressingDirections() {
		return (Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0);
	}

	protected bool stopInputs = false;
	protected bool isTimeout = false;
	protected bool isFinished = false;
	
	/// <summary>
	/// Runs only while inputs are not stopped. It records key press times, builds the raw
	/// direction, then turns and scales wantedVelocity toward it.
	/// </summary>
	void Update () {
		if(stopInputs)
			return;
		
		float delta = TimeManager.Instance.MasterSource.DeltaTime;
		float totalTimer = TimeManager.Instance.MasterSource.TotalTime;
		
		
		if(Input.GetKeyDown(KeyCode.X)) {
			xPressTime = totalTimer;
		}
		if(Input.GetKeyDown(KeyCode.Z)) {
			zPressTime = totalTimer;
		}
		if(Input.GetKeyUp(KeyCode.Z)) {
			// Z is the only key whose time is cleared on release, so zPressTime >= 0 means Z is
			// still held. The other times keep the last press.
			zPressTime = -1;
		}
		if(Input.GetKeyDown(KeyCode.C)) {
			cPressTime = totalTimer;
		}
		if(Input.GetKeyDown(KeyCode.Space))
		{
			spPressTime = totalTimer;
		}

		// apply the inputs
		float horizontal = Input.GetAxisRaw ("Horizontal");
		float vertical = Input.GetAxisRaw ("Vertical");
		
		// Movimientos inmediatos dependiento del input
		newDirection = new Vector3 (horizontal, 0.0f, vertical);
		// Normalizing gives diagonals a length of 1 instead of about 1.41. A zero input stays
		// zero.
		newDirection.Normalize();

		// Se normalizan y borran todas las velocidades no usadas
		float originalVbeloc = wantedVelocity.magnitude;
		float magInv = 1.0f;
		// A zero wantedVelocity has no direction to rotate from, so it is seeded with the facing.
		// magInv stays 1 because that vector is already unit length.
		if(originalVbeloc < float.Epsilon) {
			wantedVelocity = transform.forward;	
		} else {
			magInv = 1.0f / originalVbeloc;
		}
		
		// Se calcula la velocidad angular y la aceleración acorde al estado de movimiento del personaje
		float angularVelocity = maxAngularVelocity ;
		float acc = acceleration ;
		
		// Si no se deben aceptar inputs entonces ni se siquiera se debe de estar considerando el input
		bool noInput = Vector3.Dot (newDirection, newDirection) < float.Epsilon || inputsLocked ;
		
		// Finalmente se realizan los cálculos para la dirección actual
		if(noInput) {
			wantedVelocity = Vector3.zero;
			lastNoInputTime = totalTimer;
		} else if (Mathf.Abs(horizontal) >= 1.0f && Mathf.Abs(vertical) >= 1.0f){
			lastDiagonalTime = totalTimer;
			lastDiagonalDirection = newDirection;
			prevDirection = newDirection ;
		} else {
			prevDirection = newDirection ;
		}
		
		// checkear si está en estado vulnerable
		bool turn = combatLogic.CanTurn ;
		
		// Se actualiza la dirección del personaje que ocupa este componente
		if(!turn)
		{
			wantedVelocity = Vector3.zero ;
			newDirection = character.CurrentMovement.forcedDirection ; 
			// Turn step per frame is maxAngularVelocity * curve(speed / maxVelocity) degrees per
			// second, converted to radians and multiplied by delta. With 90, a curve value of 1
			// and delta 0.02, that is 1.8 degrees. A max magnitude change of 0 keeps the length
			// unchanged.
			direction = Vector3.RotateTowards(direction * magInv, newDirection, angularVelocity * this.angularVelocity.Evaluate(originalVbeloc / maxVelocity) * Mathf.Deg2Rad * delta, 0.0f);
			// forza la vulnerabilidad
			prevDirection = direction ;
			lastDiagonalTime = -1;
		}
		
		if(turn)
		{
			if(noInput)
			{
				// Two keys rarely lift in the same frame. Releasing within 0.15 s of a diagonal
				// snaps to that diagonal instead of ending on the axis of the last key released.
				if(totalTimer - lastDiagonalTime < 0.15f)
				{
					prevDirection = lastDiagonalDirection ;
					direction = lastDiagonalDirection ;
				}
				else
				{
					// inerciales cuando se quedan sin input, sólo en el caso de que no sea un ataque
					direction = Vector3.RotateTowards(direction * magInv, prevDirection, angularVelocity * this.angularVelocity.Evaluate(originalVbeloc / maxVelocity) * Mathf.Deg2Rad * delta, 0.0f);
				}
			}
			else
			{
				// En el caso contrario se utiliza la wantedVelocity
				direction = wantedVelocity ;
			}
		}

		// Este es para dejarlo completamente suave
		wantedVelocity = 
			Vector3.RotateTowards(wantedVelocity * magInv, newDirection, angularVelocity * this.angularVelocity.Evaluate(originalVbeloc / maxVelocity) * Mathf.Deg2Rad*delta, 0.0f);
		// The rotated vector is unit length here. Speed moves toward maxVelocity, or toward 0 with
		// no input, by acc * delta. For example, 4 with acc 10 and delta 0.02 gives 4.2.
		wantedVelocity *= Mathf.MoveTowards(originalVbeloc, noInput ? 0.0f : maxVelocity, acc * delta);

        Debug.DrawRay(transform.position, newDirection * 10, Color.red);
        Debug.DrawRay(transform.position, direction * 10, Color.green);
        Debug.DrawRay(transform.position, wantedVelocity, Color.blue);
    }
	
	void Awake() {
		playerKinematics = gameObject.GetComponent<PlayerKinematics>();
		pumpManager = gameObject.GetComponent<InputsPumpManager>();
		combatLogic = gameObject.GetComponent<PlayerCombatLogic>();
		character = gameObject.GetComponent<Character>();
		// Inputs stay stopped from creation until OnInitSession, OnStartGameplay, OnReset or
		// OnResume clears the flag.
		stopInputs = true;
	}

	#region Callbacks
	void OnExitGame() {
		stopInputs = true;
	}
	
	void OnReset() {
		stopInputs = false;
		isTimeout = false;
		isFinished = false;
	}
	
	void OnInitSession() {
		stopInputs = false;
	}
	
	void OnNotifyIdleEnter() {
		wantedVelocity = Vector3.zero;
	}
	
	void OnStartGameplay() {
		stopInputs = false;
	}
	
	void OnSlideShow() {
		stopInputs = true;
	}
	
	void OnFinished() {
		isFinished = true;
		
		if(isOnGround) {
			wantedVelocity = new Vector3(0, 0, 0);
	
			stopInputs = true;
			isFinished = false;
			isTimeout = false;
		}
	}
	
	void OnPianistIsDead() {
		stopInputs = true;
	}
	
	void OnPlayerHappy() {
		direction = (GameObject.FindGameObjectWithTag("MainCamera").transform.position - transform.position).normalized;
	}
	
	void OnGirlsGameOver() {
		stopInputs = true;
	}
	
	void OnStartFinalScene() {
		stopInputs = true;
	}
	
	void OnTimeout() {
		stopInputs = true;
	}
	
	void OnPause() {
		stopInputs = true;
	}
	
	void OnResume() {
		stopInputs = false;
	}
	
	void OnStartGrabPump() {
		// Grab pumping listens to Z alone and does not require alternating keys.
		pumpManager.checkKeys = new KeyCode[1];
		pumpManager.checkKeys[0] = KeyCode.Z;
		pumpManager.pumpIncrement = 0.15f;
		pumpManager.pumpNaturalDecrement = 0.12f;
		pumpManager.timeBeforeNaturalDecrement = 0.2f;
		pumpManager.constantNaturalDecrement = false;
		pumpManager.naturalDecrementAcc = 1.55f;
		pumpManager.maxPumpNaturalDecrement = 2.0f;
		pumpManager.mustAlternateKeys = false;
		pumpManager.frequencyBufferTimer = 1.0f;
		
		pumpManager.SendMessage("StartPump");
	}
	
	void OnStopPump() {
		pumpManager.SendMessage("StopPump");
	}
	#endregion
}
