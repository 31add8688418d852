using UnityEngine;

/// <summary>
/// Comportamento di una mina rappresentata sul terreno durante la figura di gioco del cannone
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Cannon/CannonSpot_Behaviour")]
public class CannonSpot_Behaviour : MonoBehaviour
{
	#region Campi
	// Durata in secondi del riempimento della mina
	public float actionTime;
	
	// Raggio minimo del cerchio rosso che individua la mina mentre si riempe
	public float spot_min_radius;
	
	// Raggio massimo del cerchio rosso che individua la mina mentre si riempe
	public float spot_max_radius;
	
    /// <summary>
    /// Seconds to wait after OnCannonSpotSpawn before the spot shows and starts filling; actionTime
    /// starts counting only once this has run out.
    /// </summary>
    public float cannonSpotDelay;

    // Il player per accedere ad alcune funzioni fondamentali contenute nella sua classe
    protected PlayerCombatLogic combatLogic;

    /// <summary>
    /// Counts down from cannonSpotDelay. It keeps going below zero, and DelayTimeHasElapsed only
    /// tests for &lt;= 0.
    /// </summary>
    protected float delayTimeCounter;

	/// <summary>
	/// Counts down from actionTime to zero; CompletionPerc and the moment of explosion are both
	/// derived from it.
	/// </summary>
	protected float timeCounter;
	
	// Posizione iniziale e finale: la prima è la posizione in cui spawna la palla, la seconda è la posizione reale della spot
	protected Vector3 startPos, targetPos;
	
	// Un semaforo che permette di smettere di aggiornare le informazioni del cannone spot quando la palla che continua a fare shrink, arrivata alla grandezza finale
	// si distrugge al prossimo update (che sarebbe stato l'ultimo in assenza di questo semaforo).
	protected bool stopUpdating;
	
	/// <summary>
	/// Ensures one spawn attempt per activation, even when the pool had no ball to give.
	/// </summary>
	protected bool ballWasSpawned;

    protected SAB2_SoundsManager soundsManager;
	#endregion

	#region Interfaccia Pubblica
    /// <summary>
    /// Paragonabile a Start().
    /// Deve essere chiamata quando la mina viene evocata perchè è in questa occasione che vengono riposizionati i suoi dati importanti
    /// destinati ad essere utilizzati durante l'update. Infatti la mina può essere riutilizzata e quindi i dati specifici
    /// devono essere cambiati, ma lo script rimane il medesimo.
    /// </summary>
    /// <param name="realTargetPos">Posizione reale a cui il cannonSpot deve tendere</param>
    protected void OnCannonSpotSpawn(Vector3 realTargetPos)
	{
		// The component is reused across spawns, so both flags must be cleared here or a reused
		// spot would stay frozen or never spawn its ball.
		stopUpdating = false;								// all'inizio deve aggiornarsi sempre
		ballWasSpawned = false;
		
		ResetTime();
		ResetPositions(realTargetPos);						// aggiono gli oggetti da consderare
	}

    /// <summary>
    /// Resetta il counter del tempo di azione.
    /// </summary>
    private void ResetTime()
    {
        timeCounter         = actionTime;
        delayTimeCounter    = cannonSpotDelay;
    }

    /// <summary>
    /// Resetta la posizione reale della mina, quella dove è la palla e la posizione reale della palla, cioè quella a cui deve tendere
    /// la mina durante il suo riempimento.
    /// </summary>
    /// <param name="realTargetPos">Posizione in cui deve autocollocrsi la palla nello spazio 3D</param>
    private void ResetPositions(Vector3 realTargetPos)
    {
		startPos			= transform.position;		// inizialmente la posizione è la posizione della mina con la sua scala normale
		targetPos			= realTargetPos;            // posizione reale della palla che tende il cannon spot nell'update
	}
	#endregion
	
	#region Eventi Unity (Awake, Update)

    /// <summary>
    /// Inizializzazioni di riferimenti ad oggetti esterni
    /// </summary>
    private void Awake()
    {
        // Requires an object tagged "Player" carrying PlayerCombatLogic at Awake time.
        combatLogic = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCombatLogic>();
    }

    /// <summary>
    /// Inizializzazioni di riferimenti ad oggetti esterni (ritardate rispetto all'Awake, quindi nello Start).
    /// </summary>
    private void Start()
    {
        // Requires an object tagged "MainCamera" with SAB2_SoundsManager; used by SpawnCannonBall
        // and Explode.
        soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_SoundsManager>();
    }

    /// <summary>
    /// Aggiornamento per frame: se la deflagrazione è finita, allora tutto come prima. Se no, si aggiorna.
    /// </summary>
    private void Update()
    {
        if (stopUpdating)
            return;

        // Timers advance before the checks, so the frame on which the delay runs out already shows
        // the spot and spawns the ball.
        UpdateTime();
        
        if (DelayTimeHasElapsed())
        {
            if (!IsVisible())
                renderer.enabled = true;
        
            if (!ballWasSpawned)
                SpawnCannonBall();

		    UpdateGraphics();

		    if (IsTimeToExplode())
			    Explode();
        }
    } 
	#endregion

	#region Logica Personale
    /// <summary>
    /// Aggiorna il counter del tempo di azione.
    /// </summary>
    private void UpdateTime()
    {
        // The delay is tested before it is decremented. On the frame where the delay crosses zero,
        // no fill time is consumed, so the ball below is handed the full actionTime.
        if (DelayTimeHasElapsed())
            timeCounter     -= TimeManager.Instance.MasterSource.DeltaTime;
        delayTimeCounter    -= TimeManager.Instance.MasterSource.DeltaTime;
    }

    protected bool DelayTimeHasElapsed()
    {
        return (delayTimeCounter <= 0);
    }

    /// <summary>
    /// Informa se la mina cannone è visibile o no.
    /// </summary>
    protected bool IsVisible()
    {
        return renderer.enabled;
    }

	/// <summary>
    /// Chiede al CannonShotManager di evocare una delle sue palle in maniera casuale.
    /// </summary>
	private void SpawnCannonBall()
	{
		GameObject ball = CannonShotManager.Instance.GetUnusedBall();
			
		if (ball != null)
		{
			// The ball gets the remaining fill time. On the first visible frame this still equals
			// actionTime, because UpdateTime skipped the fill countdown on that frame.
			ball.GetComponent<CannonBall_Behaviour>().ResetBall(startPos, targetPos, timeCounter);
			ball.SetActiveRecursively(true);
		}
		
		// Set even when the pool returned null, so a missing ball is not retried every frame.
		ballWasSpawned = true;
		
		soundsManager.SendMessage("PlayGeneralGameSound", SAB2_SoundsManager.GeneralGameSounds.whistle_bomb);
	}
	
    /// <summary>
    /// Aggiorna scala e posizione della mina.
    /// </summary>
	protected void UpdateGraphics()
	{
		Shrink();
		MoveToRealPos();
	}

    protected float CompletionPerc
    {
        // Goes from 0 at the start to 1 when timeCounter reaches 0, and slightly above 1 on the
        // last frame if timeCounter overshoots. actionTime must be non-zero. Example: actionTime 2
        // and timeCounter 0.5 give 0.75.
        get { return 1f - (timeCounter / actionTime); }
    }

    /// <summary>
    /// Decresce di scala dinamicamente in modo che alla fine il cerchio abbia circa le stesse dimensioni della palla della mina che gli
    /// sta sopra e che si deve collocare nel centro del cerchio.
    /// </summary>
    protected void Shrink()
    {
        // Quadratic ease from spot_max_radius to spot_min_radius. Example: max 3, min 1 and 50%
        // completion give 0.25 * (1 - 3) + 3 = 2.5. The same value is applied to all three axes.
        float xz_Scale = CompletionPerc * CompletionPerc * (spot_min_radius - spot_max_radius) + spot_max_radius;

		transform.localScale = new Vector3(xz_Scale, xz_Scale, xz_Scale);
    }

    /// <summary>
    /// Aggiorna la posizione della palla che sta sopra il cerchio, in modo che raggiunga il centro alla fine.
    /// </summary>
    protected void MoveToRealPos()
    {
		// Same squared ease as Shrink. At 50% completion the spot has covered only a quarter of
		// the path from startPos to targetPos.
		transform.position = CompletionPerc * CompletionPerc * (targetPos - startPos) + startPos;
    }
	
    protected bool IsTimeToExplode()
    {
		return (timeCounter <= 0);
    }

    protected void Explode()
    {
        // Set first so every later Update returns immediately; only OnCannonSpotSpawn clears it
        // again.
        stopUpdating = true;
        // Damage is centred on the current transform position, not on targetPos.
        combatLogic.CheckRadialDamage(transform.position, 2.5f, null, 20f, 20f);
        NotifyAvailability();

        soundsManager.SendMessage("StopWhistleBombSound");
        soundsManager.SendMessage("PlayGeneralGameSound", SAB2_SoundsManager.GeneralGameSounds.explosion);
    }

    protected void NotifyAvailability()
    {
        // Hands this spot back to the manager so it can be reused.
        CannonShotManager.Instance.SendMessage("OnSpotExplosion", gameObject);
	}
	#endregion
}
