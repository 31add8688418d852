using UnityEngine;

/// <summary>
/// Questo coponente si occupa di vivacizzare lo schermo di gioco facendo planare sempre dalle posizioni di spawn e con direzioni sempre dalla parte verso cui è
/// rivolto il player, figurine varie che cadono verso il centro del livello.
/// </summary>
public class FlyingBottle : MonoBehaviour
{
    #region Physics Constants
    // Accelerazione di gravità applicata alla bottiglia planante
    private const float verticalAcceleration    = -1f;

    // Valore di velocità tangenziale iniziale dell'oggetto
    private const float verticalStartingSpeed   = 1.5f;

    // Lo spostamento orizzontale della figura, la velocità con cui si sposta in direzione presa dalla posizione iniziale
    private const float horizontalSpeed         = 10f;

    // Lo spin angolare della figura applicato per tutto il volo della figura
    private const float angularSpeed            = 10f;
    #endregion

    #region Variabili di stato
    // Flag che indica se l'oggetto è in caduta
    protected bool isFlying;

    // La durata temporale della figura dal momento dello scongelamento ad oggi
    protected float elapsedTime;

    // La posizione esatta a livello verticale, serve per l'integrazione dello spiazzamento verticale della figura
    protected float verticalFallPosition;

    // Proprietà di sola lettura dell'oggetto per i livelli
    protected ObjectsManager objectsManager;

	// Proprietà di sola lettura del EffectsManager
	protected EffectsManager fxManager;

    // La posizione orizzontale iniziale della bottiglia
    protected Vector3 horizontalFallPosition            = Vector3.zero;

    // La direzione orizzontale verso cui deve spostarsi la bottiglia dopo la sua pianata
    protected Vector3 horizontalMoveDirection           = Vector3.zero;
    #endregion

    #region Eventi Unity (Awake, Start, Update)
    /// <summary>
    /// Inizializzazioni di riferimenti ad oggetti esterni.
    /// </summary>
    private void Awake()
    {
        objectsManager = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>();

        // Clears the flight state so a freshly added component stays idle until OnThrow.
        Reset();
    }

	/// <summary>
    /// Inizializzazioni di riferimenti ad oggetti esterni.
    /// </summary>
	private void Start()
	{
		// Requires an object tagged "GameManagers" with EffectsManager; only StopFall uses it.
		fxManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<EffectsManager>();
	}
	
    /// <summary>
    /// Resetta tutte le variabili di stato (sì, tutte quelle di questo script).
    /// </summary>
    private void Reset()
    {
        // Clears only the flight data; the transform keeps wherever the bottle stopped.
        isFlying                = false;

        horizontalMoveDirection = Vector3.zero;
        elapsedTime             = 0f;
        horizontalFallPosition  = Vector3.zero;
        verticalFallPosition    = 0f;
    }
	
	/// <summary>
	/// Aggiornamento ad frame: se la bottiglia è in caduta la si aggiorna.
	/// </summary>
	private void Update()
	{
        if (isFlying)
            UpdateFall();
	}
    #endregion
	
    #region Logica personale
    /// <summary>
    /// Metodo evocato dal FlyingBottlesManager ogni volta che il potenziale giocatore deve innescare la sua planata sul campo.
    /// </summary>
    protected void OnThrow(BottleThowData throwData)
    {
        // Only the direction is used; the spawn position is whatever the sender set on the
        // transform beforehand.
        StartFall(throwData.direction);
    }
	
    /// <summary>
    /// La bottiglia evocata inizia il suo cammino verso il centro del livello dalla direzione indicata.
    /// </summary>
    protected void StartFall(Vector3 horizontalDirection)
	{
        // Start values are captured once. Later positions are computed from them in closed form
        // rather than accumulated, so frame-time jitter does not make the path drift.
        horizontalFallPosition  = new Vector3(transform.position.x, 0f, transform.position.z);
        verticalFallPosition    = transform.position.y;
        horizontalMoveDirection = NormalizedVectorOnHorizontalPlane(horizontalDirection);

        isFlying                = true;
    }

    /// <summary>
    /// Annulla la componente verticale del vettore indicato. Utile nel caso si usino i vettori come direzioni di planata.
    /// </summary>
    protected Vector3 NormalizedVectorOnHorizontalPlane(Vector3 inputVec)
    {
        Vector3 actualDirection = new Vector3(inputVec.x, 0, inputVec.z);

        // Vector3.Normalize returns zero for a near-zero vector, in which case the bottle only
        // rises and falls in place.
        return Vector3.Normalize(actualDirection);
    }

    /// <summary>
    /// Metodo che aggiorna la caduta della bottiglia. Si limita se la bottiglia si sta schiantando.
    /// </summary>
    protected void UpdateFall()
    {
        if (HasHitWall())
            StopFall();
        else
            ContinueFall();
    }

    /// <summary>
    /// Legge i dati di posizione della planata e muro per vedere se la statuetta è arrivata costra qualche muro e deve distruggersi.
    /// </summary>
    protected bool HasHitWall()
    {
        ObjectsManager.WallData wallRef = objectsManager.WallDatas;

        // Only walls flagged solid stop the bottle. The left and right walls get a 0.1 margin; the
        // top wall has none, and bottom is not checked.
        return transform.position.x <= wallRef.leftX   - 0.1f && wallRef.leftSolid   ||
               transform.position.x >= wallRef.rightX  + 0.1f && wallRef.rightSolid  ||
               transform.position.z >= wallRef.topZ           && wallRef.topSolid;           
    }

    /// <summary>
    /// Animazione di stop dovuta al fatto di essere arrivati ad un ostacolo dalle figurine
    /// </summary>
    protected void StopFall()
    {
		fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Bottle, transform.position));

        // Reset runs before the manager is notified, so the object goes back to the pool idle.
        Reset();
        NotifyAvailability();
    }

    protected void NotifyAvailability()
    {
        FlyingBottlesManager.Instance.SendMessage("BottleHitWall", gameObject);
    }

    /// <summary>
    /// Aggiorna la posizione della bottiglia nel caso in cui stia continuando a volare verso il centro del livello.
    /// </summary>
    protected void ContinueFall()
    {
        UpdateTime();

        transform.position = transform.TransformPoint(new Vector3(0f, 0f, 0.2f));       //guarda piu avanti di 20cm per non centrare con il centro dell'oggetto

        Spin();

        MoveHorizontally();
        MoveVertically();

        // The position formulas overwrite x, y and z, so the final position is the formula point
        // minus 0.2 along the already-rotated forward axis.
        transform.position = transform.TransformPoint(new Vector3(0f, 0f, -0.2f));      //tolgi il lookahead
    }

    /// <summary>
    /// Aggiorna il counter del tempo passato dal momento epr il quale l'oggetto è stato sbloccato.
    /// </summary>
    protected void UpdateTime()
    {
        // Time since the throw; both motion formulas take it as absolute time, not per-frame
        // delta.
        elapsedTime += TimeManager.Instance.MasterSource.DeltaTime;
    }

    protected void MoveHorizontally()
    {
        Vector3 newHorizontalPos = GetNewHorizontalPos();

        transform.position = new Vector3(newHorizontalPos.x, transform.position.y, newHorizontalPos.z);
    }

    /// <summary>
    /// Restituisce la nuova posizione del gameobject evuluata con la cinematica delle particelle.
    /// </summary>
    protected Vector3 GetNewHorizontalPos()
    {
        // Example: direction (1, 0, 0) after 0.5 s puts the bottle 5 units to the right of its
        // start.
        return horizontalFallPosition + (horizontalMoveDirection * horizontalSpeed * elapsedTime);
    }

    protected void MoveVertically()
    {
        // y = y0 + 1.5 t - 0.5 t^2. Example: at t = 1 the bottle is 1 above its start height.
        float newVerticalPos = verticalFallPosition + (verticalStartingSpeed * elapsedTime) + (0.5f * verticalAcceleration * elapsedTime * elapsedTime);
        transform.position = new Vector3(transform.position.x, newVerticalPos, transform.position.z);
    }

    /// <summary>
    /// Metodo che conferisce alla bottiglia il suo spin necessario per dare l'ilusione di spettacolo.
    /// </summary>
    protected void Spin()
    {
        // Rotation per frame scales with frame time, so the spin rate does not depend on frame
        // rate.
        transform.RotateAroundLocal(transform.right, TimeManager.Instance.MasterSource.DeltaTime * angularSpeed);
    }
	#endregion


    /// <summary>
    /// Classe di utility per impaccare i parametri di lancio della bottiglia (dove far partire la figura e la sua direzione).
    /// </summary>
    public class BottleThowData
    {
        /// <summary>
        /// Il vettore direzionale della bottiglia, che non avrà componente y.
        /// </summary>
        public Vector3 direction;

        /// <summary>
        /// (Public) Costruisce il bottle throw data caricando la direzione di partenza. NOTA che la direzione avrà componente y nulla.
        /// </summary>
        public BottleThowData (Vector3 direction)
        {
            // The value is stored as given; StartFall drops its y component.
            this.direction = direction;
        }
    }
}
