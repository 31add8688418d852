using UnityEngine;

using System.Collections.Generic;

using DALTETEC.Core;


/// <summary>
/// Questa componente si occupa di far partire un'esplosione dopo un tempo pseudo-random databile tra due limiti, cioè tra frequenze di
/// scoppio di due cannoncini che appaiono sullo schermo e fanno esplosioni verso il centro del campo.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Cannon/TimedExplosionsManager")]
public class TimedExplosionsManager : MonoBehaviour
{
	#region Public Interface
    /// <summary>
    /// Istanza unica (singleton) e relativa proprietà di lettura esposta.
    /// </summary>
    protected static TimedExplosionsManager instance = null;

    /// <summary>
    /// Null until the manager's Awake has run.
    /// </summary>
    public static TimedExplosionsManager Instance { get { return instance; } }
    #endregion

	#region Attributi inizializzabili
    // Prefissa che verrа istanziata per creare gli elementi del pool e poi copiata all'interno del pool
    public GameObject explosionPrefab;

    // Quante esplosioni verranno disponibili contemporaneamente su questo manager
    public int explosionPoolDimension;
	
	// Nella lista vengono rappresentati tutti i gameobject empty sul livello che servono come punti di spawn del laser, cioè i cannoncini che ogni tanto 
    // sparano delle loro palline verso il centro del campo.
	public List<Transform> explosionSpawnPoints;
	
	// Il tempo minimo da aspettare prima di annunicare la prossima esplosione sin dall'inizio dello spawn
	public float firstShot_min_Delay;
	
	// Il tempo massimo da aspettare prima di annunicare la prossima esplosione sin dall'inizio dello spawn
	public float firstShot_max_Delay;

	// Il tempo minimo da dopo l'ultimo spawn per il quale aspettare prima di annunciare la prossima esplosione
	public float explosion_min_DeltaTime;
	
	// Il tempo massimo dopo l'ultimo spawn per il quale aspettare prima di annunciare la prossima esplosione
	public float explosion_max_DeltaTime;
	
	// Il tempo da aspettare se finalmente dopo così tanto tempo ancora non ci sono esplosioni disponibili dal pool
	public float noExplosionsDelayTime;
	#endregion

    #region Variabili di stato
    // Classe contente un pool di palline
    protected ExplosionsPool explosionPool;

    // Contatore per i prossimi spawn della palla cannone effettiva mentre il cannon spot non è ancora esploso
    protected float timeCounter;

    // Oggetto globalmente a disposizione con i field contententi le impostazioni del Level
    protected ObjectsManager objectsManager;
    #endregion

    #region Eventi Unity (Awake, Update)
    /// <summary>
    /// Inizializzazioni di riferimenti ad oggetti esterni e dei pool di prefabs.
    /// </summary>
    public void Awake()
    {
        // A second manager in the scene fails this assert; otherwise the last one to wake wins.
        Asserts.Assert(null == instance);       // Garantisce il singleton
        instance = this;

        objectsManager  = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>();

        // Null when the dimension is zero or less or the prefab is missing; no explosion is then
        // ever produced.
        explosionPool   = InitializePool(explosionPoolDimension, explosionPrefab);

        // Only the first explosion uses the firstShot range; later ones use the explosion_* range.
        ResetTime(firstShot_min_Delay, firstShot_max_Delay);
    }

    /// <summary>
    /// Restituisce una istanza dinamica di gameobject.
    /// </summary>
    protected ExplosionsPool InitializePool(int dimension, GameObject prefab)
    {
        if (dimension <= 0 || prefab == null)       // Condizioni normali di uscita,
            return null;                            //      perfino se va in errore non crasha il gioco

        ExplosionsPool retPool = new ExplosionsPool(dimension);

        for (int i=0; i<dimension; i++)
            retPool.Add(InstatiatePrefab(prefab));

        return retPool;
    }

    /// <summary>
    /// Funzioncina di utility per istanziare un prefab, disabilitarlo nella scena e restituirlo.
    /// </summary>
    protected GameObject InstatiatePrefab(GameObject prefab)
    {
        // Created at the prefab's own position; Explode moves it before activating it.
        GameObject returnGo = (GameObject)GameObject.Instantiate(prefab);
        returnGo.SetActiveRecursively(false);                       // va spawnato da me dove voglio e così è disabilitato

        return returnGo;
    }

    /// <summary>
    /// Resetta il counter del tempo di fire e lo imposta tra due valori.
    /// </summary>
    protected void ResetTime(float minTime, float maxTime)
    {
        // Random.Range on floats may return either bound; min should not exceed max.
        timeCounter = Random.Range(minTime, maxTime);
    }

    /// <summary>
    /// Resetta il counter del tempo di fire e lo imposta ad un valore fisso.
    /// </summary>
    protected void ResetTime(float resetTime)
    {
        timeCounter = resetTime;
    }

    /// <summary>
    /// Aggiornamento per frame: se non ci sono nemici allora si resetta tutto, altrimenti si lancia nel pool un evento di fire.
    /// </summary>
    private void Update ()
    {
        UpdateTime();

        if (IsTimeToExplode())
        {
            // Finished explosions are freed only here, when the timer fires, and just before
            // taking a free one, so an explosion that ended since the last shot can be reused at
            // once.
            ReleaseFinishedExplosionsInPool(explosionPool);                    // rende attivabili le esplosini finite durante l'ultimo frame
   			GameObject newExplosion = GetUnusedObjectFromPool(explosionPool);	// prende l'esplosione avanzata che può fare boom per questo frame

            if (newExplosion != null)                                              // Se c'è una istanza pronta da tirare fuori
            {
				Explode(newExplosion);												// la prepara per l'esplosione
                
                ResetTime(explosion_min_DeltaTime, explosion_max_DeltaTime);
            }
            else
            {
                // With every explosion still busy, the next try waits the fixed
                // noExplosionsDelayTime.
                ResetTime(noExplosionsDelayTime);
            }
        }
	}

    /// <summary>
    /// Aggiorna il counter del tempo di fire.
    /// </summary>
    private void UpdateTime()
    {
        timeCounter -= TimeManager.Instance.MasterSource.DeltaTime;
    }

    protected bool IsTimeToExplode()
    {
        return (timeCounter <= 0);
    }
    #endregion
    
    #region Metodi del paradigma di pooling
    /// <summary>
    /// Metodo che scandisce il pool di esplosioni e rende attivabili quelle che hanno finito il loro tempo e hanno
    /// spento o nascosto le loro particelle.
    /// </summary>
    protected void ReleaseFinishedExplosionsInPool(ExplosionsPool pool)
    {
        Asserts.Assert(pool != null, "TimedExplosionsManager.ReleaseFinishedExplosions() - The pool is null.");
        if (pool == null)
            return;
        
		foreach (PoolObject poolObject in pool.pool)
        {
			// Each pooled object needs a ParticleSystem on its root. IsAlive(true) also counts
			// child systems, so the explosion is freed only when every part has finished.
			ParticleSystem explosionParticleSystem = poolObject.Object.GetComponent<ParticleSystem>();

			if (explosionParticleSystem == null)
				Asserts.Assert(false, "TimedExplosionsManager.ReleaseFinishedExplosions() Found an object in the cannonExplosionPool that does not have a particle system.");
			else
				if (!explosionParticleSystem.IsAlive(true))
                	ReleaseGameObjectInPool(pool, poolObject.Object);
		}
	}
	
    /// <summary>
    /// Rende disponibile gameobject in pool e lo disabilita nella scena.
    /// </summary>
	protected void ReleaseGameObjectInPool(ExplosionsPool pool, GameObject obj)
	{
        if (pool == null)
            return;
        
        pool.SetFree(obj);
		// Deactivated so it is hidden until Explode reactivates it.
		obj.SetActiveRecursively(false);
	}

    /// <summary>
    /// Metodo che restituisce l'elemento succesivo che sarebbe disponibile al prossimo update. IMPORTANTE: questo metodo
    /// deve sempre essere richiamato subito dopo che si è scandito il pool delle esplosioni, per evitare bug dovuti alla mancanza di update.
    /// </summary>
    protected GameObject GetUnusedObjectFromPool(ExplosionsPool pool)
    {
        if (pool == null)                       // Uscita di emergenza se il pool non è valido
            return null;
		
        // Returns the first free entry and marks it busy.
        return pool.GetFree();                      // Prendi il primo disponibile (iterativamente)
	}
    #endregion
	
    #region Logica personale
    /// <summary>
    /// Metodo per "sbloccare" l'esplosione cannone non disponibile, così che al prossimo update possa ricominciare l'animazione.
    /// </summary>
	protected void Explode(GameObject explosion)
	{
        // Positioned before activation so the particles start at the spawn point.
        explosion.transform.position = GetRandomSpawnPoint().position;
        explosion.SetActiveRecursively(true);
	}

    /// <summary>
    /// Funzione per individuare un punto di spawn da cui far partire la prossima palla cannone.
    /// </summary>
    protected Transform GetRandomSpawnPoint()
    {
        int numSpawnPoints = explosionSpawnPoints.Count;

        // The integer Random.Range excludes the upper bound, so the modulo keeps the index between
        // 0 and n - 1. Example: 3 points draw from 0 to 29999, mod 3. The list must be non-empty,
        // since 0 % 0 throws.
        int randomIndex = Random.Range(0, 10000 * numSpawnPoints) % numSpawnPoints;

        // Controllo di debugging per evitare out of bound exception
        Asserts.Assert(randomIndex >= 0 && randomIndex < numSpawnPoints, "TimedExplosionsManager.GetRandomSpawnPoint() - numSpawnPoints: " + numSpawnPoints + ", randomIndex: " + randomIndex);

        return explosionSpawnPoints[randomIndex];
    }
    #endregion


    /// <summary>
    /// Classe di utility per incapsulare il pool e i metodi che servono per la gestione del pooling.
    /// </summary>
    protected class ExplosionsPool
    {
        /// <summary>
        /// Pool di gameobject.
        /// </summary>
        public List<PoolObject> pool;

        /// <summary>
        /// Costruttore di default che alloca la memoria giusta per il numero di oggetti richiesti.
        /// </summary>
        public ExplosionsPool(int poolDim)
        {
            pool = new List<PoolObject>(poolDim);
        }

        /// <summary>
        /// Aggiunge un gameobject al pool.
        /// </summary>
        public void Add(GameObject go)
        {
            pool.Add(new PoolObject(go));
        }

        /// <summary>
        /// Restituisce il prossimo pool object disponibile.
        /// </summary>
        public GameObject GetFree()
        {
            // Linear scan that returns the first free entry and marks it busy in the same step.
            foreach (PoolObject poolObject in pool)
            {
                if (poolObject.isFree)
                {
                    poolObject.isFree = false;
                    return poolObject.Object;
                }
            }

            return null;
        }

        /// <summary>
        /// Imposta il gameobject come disponibile.
        /// </summary>
        public void SetFree(GameObject freedObj)
        {
            foreach (PoolObject poolObject in pool)
            {
                // An object that is not in the pool is silently ignored.
                if (poolObject.Object == freedObj)
                {
                    poolObject.isFree = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Classe generica per il pooling contenente il gameobject e un flags che immagazzina la sua disponibilità.
    /// </summary>
    protected class PoolObject
    {
        private GameObject gameObject;

        public bool isFree;

        public PoolObject(GameObject go)
        {
            gameObject  = go;
            // New entries start free, so a freshly filled pool can be handed out at once.
            isFree      = true;
        }

        public GameObject Object
        {
            get
            {
                return gameObject;
            }
        }
    }

}
