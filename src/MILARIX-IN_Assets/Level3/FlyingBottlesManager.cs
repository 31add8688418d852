using UnityEngine;

using System.Collections.Generic;

using DALTETEC.Core;

/// <summary>
/// Questo componente se messo in un gameobject mantiene un pool di bottigliette che ogni tanto vengono sbloccate e cominciano a planare dolcemente dall'alto 
/// in direzione del centro del campo.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Pools/FlyingBottlesManager")]
public class FlyingBottlesManager : MonoBehaviour
{
    /// <summary>
    /// Enumerativo indicante in quale metà del livello il player è collocato quando è il momento di sbloccare la prossima figura.
    /// </summary>
    public enum PlayerArea { Left, Center, Right };

	#region Public Interface
    /// <summary>
    /// Istanza unica (singleton) e relativa proprietà di lettura esposta.
    /// </summary>
    protected static FlyingBottlesManager instance = null;

    /// <summary>
    /// Null until the manager's Awake has run.
    /// </summary>
    public static FlyingBottlesManager Instance { get { return instance; } }
    #endregion

	#region Attributi inizializzabili
    // Prefissa che verrа istanziata per creare gli elementi del pool e poi copiata all'interno del pool
    public GameObject BottlePrefab;

    // Quante bottiglie giranti verranno disponibili contemporaneamente su questo manager
    public int numBottles;

    // Le possibili decorazioni assegnabili alle statuine di sfondo
    public List<Material> BottleMaterials;
	
	// Il tempo minimo da aspettare prima di annunicare il prossimo lancio di una bottiglia
	public float throw_min_DeltaTime;
	
	// Il tempo massimo da aspettare prima di annunicare il prossimo lancio di una bottiglia
	public float throw_max_DeltaTime;
	
	// Il tempo da aspettare se finalmente dopo così tanto tempo ancora non ci sono statuine disponibili dal pool
	public float noBottleDelayTime;

    // Numero di divisioni che indicizzano le mutli aree di planata del livello
    public float levelWidthDivisions;

    // Punti di coordinate in 3d per indicare braccio del player a seconda dei suoi possibili movimenti
    // nel momento in cui bisogna lanciare la prossima bottiglia
    public Vector3 spawn_Bottle_DL;
    public Vector3 spawn_Bottle_DR;

    public Vector3 spawn_Bottle_UL;
    public Vector3 spawn_Bottle_UR;

    // Massima inclinazione di planata orizzontale della figura
    public float throwDirectionNoiseFactor;
	#endregion

    #region Variabili di stato
    // Classe che contiene un pool di bottiglie planati
    protected FlyingBottlesPool pool;
	
	// Delta time per evocare il prossimo lancio di una bottiglia
	protected float timeCounter;

    // La lista degli indici dei materiali assegnabili alla prossima figura
    protected List<int> materialsIndices;

    // Indicizza dalla lista il prossimo materiale da dare alla bottiglia
    protected int nextBottleMaterialIndex = -1;

    // "Enviroment" per accesso a variaibili di stato dati sul livello
    protected ObjectsManager objectsManager;

    protected GameObject player;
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
        player          = GameObject.FindGameObjectWithTag("Player");

        InitializePool();
        InitializeMaterialsIndices();
        // The first throw waits a random time from the same range used between later throws.
        ResetTime(throw_min_DeltaTime, throw_max_DeltaTime);
    }

    /// <summary>
    /// Inizializza il pool di bottiglie con il prefab ricevuto in input.
    /// </summary>
    protected void InitializePool()
    {
        if (numBottles <= 0 || !IsBottlePrefabAvailable())       // Condizioni normali di uscita,
        {
            // With no pool, GetUnusedBottle always returns null, so Update keeps rescheduling
            // after noBottleDelayTime and never throws.
            pool    = null;                             //      perfino se va in errore non crasha il gioco
            
        }
		else
		{
			pool    = new FlyingBottlesPool(numBottles);

			for (int i=0; i<numBottles; i++)
				pool.Add(InstatiateBottle());
		}
    }

    /// <summary>
    /// Restituisce wheter la proprietà BottlePrefab è disponibile.
    /// </summary>
    protected bool IsBottlePrefabAvailable()
    {
        return null != BottlePrefab;
    }

    /// <summary>
    /// Istanzia il prefab della bottiglia assegnato all'interno del manager.
    /// </summary>
    protected GameObject InstatiateBottle()
    {
        // Istanzia la bottiglia da lanciare
        GameObject returnGo = (GameObject)GameObject.Instantiate(BottlePrefab, Vector3.zero, Quaternion.identity);

        // FlyingBottle is added at runtime, so the prefab does not need it.
        returnGo.AddComponent<FlyingBottle>();
        // Kept inactive until ThrowBottle activates it.
        returnGo.SetActiveRecursively(false);                       // va spawnato da me dove voglio e così è disabilitato

        return returnGo;
    }

    /// <summary>
    /// Funzione di inizializzazione per la lista degli indici dei materiali assegnabili alla prossima bottiglia.
    /// </summary>
    protected void InitializeMaterialsIndices()
    {
        // BottleMaterials must be assigned; an empty list only disables the material swap in
        // ThrowBottle.
        materialsIndices = new List<int>(BottleMaterials.Count);

        for (int i = 0; i < BottleMaterials.Count; i++)
            materialsIndices.Add(i);
    }

    /// <summary>
    /// Resetta il counter del tempo di lancio e lo imposta tra due valori.
    /// </summary>
    protected void ResetTime(float minTime, float maxTime)
    {
        timeCounter = Random.Range(minTime, maxTime);
    }

    /// <summary>
    /// Resetta il counter del tempo di lancio e lo imposta ad un valore fisso.
    /// </summary>
    protected void ResetTime(float resetTime)
    {
        timeCounter = resetTime;
    }
    #endregion

    #region Metodi del pool con paradigma di pooling
    /// <summary>
    /// Metodo che restituisce la prossima bottiglia volante disponibile.
    /// </summary>
    public GameObject GetUnusedBottle()
    {
        if (pool == null)
            return null;
        // The returned bottle is marked busy and comes back only through BottleHitWall.
        return pool.GetFree();
	}
	
    /// <summary>
    /// Metodo evocato quando una statuetta raggiunge uno degli ostacoli. Viene disabilitata la bottiglia e resa disponibile nel pool per 
    /// una successiva attivazione (paradigma di pooling).
    /// </summary>
    protected void BottleHitWall(GameObject bottle)
    {
        if (pool == null)
            return;

        // An object that is not in the pool is ignored by SetFree but is still deactivated.
        pool.SetFree(bottle);
        bottle.SetActiveRecursively(false);
    }

    /// <summary>
    /// Metodo cheat per far planare una bottiglia dal punto indicato col vettore direzionale indicato
    /// </summary>
    protected void CheatFlyingBottle()
    {
        Vector3 posCheat = new Vector3(10f, 2.5f, 0f);
        Vector3 dirCheat = new Vector3(-5f, 0f, 0f);

        GameObject bottle = GetUnusedBottle();

        if (bottle != null)
        {
            bottle.transform.position = posCheat;
            bottle.SetActiveRecursively(true);

            bottle.SendMessage("OnThrow", new FlyingBottle.BottleThowData(dirCheat));
        }
    }
	#endregion
	
    #region Logica personale
    /// <summary>
    /// Aggiornamento per frame: se non ci sono nemici allora si resetta tutto, altrimenti si lancia nel pool un evento di fire.
    /// </summary>
    private void Update()
    {
        UpdateTime();

        if (IsTimeToThrow())
        {
            GameObject figure = GetUnusedBottle();		// prende la figurina avanzata disponibile che può planare per questo frame

            if (figure != null)                         // Se c'è una figurina pronta da lanciare
            {                                
                ThrowBottle(figure);					// la prepara per la planata
                
                ResetTime(throw_min_DeltaTime, throw_max_DeltaTime);
            }
            else
            {
                // With every bottle in flight, the next try uses the fixed noBottleDelayTime
                // instead of the random range.
                ResetTime(noBottleDelayTime);
            }
        }
    }
	
    /// <summary>
    /// Aggiorna il counter del tempo di lancio.
    /// </summary>
    private void UpdateTime()
    {
        timeCounter -= TimeManager.Instance.MasterSource.DeltaTime;
    }

    protected bool IsTimeToThrow()
    {
        return timeCounter <= 0;
    }

    /// <summary>
    /// Metodo che prepara lo spawn della bottiglia volante nella parte coreetta dello schermo in cui si trova il giocatore e
    /// da questa posizione lo fa planare lungo la direzione "anticipo"
    /// </summary>
    protected void ThrowBottle(GameObject bottle)
    {
        // Index 0 holds the spawn point, index 1 the unnormalised direction between two corners.
        Vector3[] throwData = GetSpawnAndDirectionForArea(DetectPlayerArea());

        Vector3 spawnPos        = throwData[0];
        Vector3 throwDirection  = GetNoisyThrowDirection(throwData[1]);

        bottle.SetActiveRecursively(true);

        bottle.transform.position = spawnPos;
        // Aims local forward along the throw. FlyingBottle spins about local right and applies its
        // 0.2 offset along forward, so both depend on this orientation.
        bottle.transform.LookAt(spawnPos + throwDirection, Vector3.up);

        // With no materials, the prefab's own material is kept.
        if (materialsIndices.Count > 0)
            bottle.renderer.sharedMaterial = GetNextMaterial();

        bottle.SendMessage("OnThrow", new FlyingBottle.BottleThowData(throwDirection));
    }

    /// <summary>
    /// Individua in quale zona di lancio delle bottiglie si trova il player.
    /// </summary>
    protected PlayerArea DetectPlayerArea()
    {
        ObjectsManager.WallData wallRef = objectsManager.WallDatas;
        Vector3 playerPos               = player.transform.position;

        float half_x        = (wallRef.leftX + wallRef.rightX) / 2f;
        float half_z        = (wallRef.bottomZ + wallRef.topZ) / 2f;

        // The centre band is one division wide. Example: leftX -10, rightX 10 and 4 divisions give
        // width 5, so divL = -2.5 and divR = 2.5.
        float divisionWidth = (wallRef.rightX - wallRef.leftX) / levelWidthDivisions;

        float divL          = (wallRef.rightX + wallRef.leftX - divisionWidth) / 2;
        float divR          = (wallRef.rightX + wallRef.leftX + divisionWidth) / 2;

        // The lower half only splits into Left and Right at the midpoint; the centre band applies
        // only in the upper half.
        if (playerPos.z < half_z)				// siamo in basso
        {
            if (playerPos.x < half_x)
                return PlayerArea.Left;

            return PlayerArea.Right;
        }
        else				// siamo in alto
        {
            if (playerPos.x < divL)
                return PlayerArea.Left;

            if (playerPos.x >= divR)
                return PlayerArea.Right;

            return PlayerArea.Center;
        }
    }
	
    /// <summary>
    /// Metodo che restutuisce la coppia di vettori di spawn punto e direzione a seconda di dove si trova il player nel campo.
    /// </summary>
    protected Vector3[] GetSpawnAndDirectionForArea(PlayerArea area)
    {
        switch (area)
        {
            case PlayerArea.Left:
                // The integer Random.Range excludes the upper bound, so this is a 50/50 pick
                // between 0 and 1.
                if (Random.Range(0, 2) == 0)
                    return new Vector3[] { spawn_Bottle_DR, spawn_Bottle_UL - spawn_Bottle_DR };
                else
                    return new Vector3[] { spawn_Bottle_UR, spawn_Bottle_DL - spawn_Bottle_UR };

            case PlayerArea.Right:
                if (Random.Range(0, 2) == 0)
                    return new Vector3[] { spawn_Bottle_DL, spawn_Bottle_UR - spawn_Bottle_DL };
                else
                    return new Vector3[] { spawn_Bottle_UL, spawn_Bottle_DR - spawn_Bottle_UL };

            case PlayerArea.Center:
                // Centre: any of the four diagonals, each with a 1 in 4 chance.
                int rand = Random.Range(0, 4);

                if (rand == 0)
                    return new Vector3[] { spawn_Bottle_DR, spawn_Bottle_UL - spawn_Bottle_DR };
                else if (rand == 1)
                    return new Vector3[] { spawn_Bottle_UR, spawn_Bottle_DL - spawn_Bottle_UR };
                else if (rand == 2)
                    return new Vector3[] { spawn_Bottle_DL, spawn_Bottle_UR - spawn_Bottle_DL };
                else
                    return new Vector3[] { spawn_Bottle_UL, spawn_Bottle_DR - spawn_Bottle_UL };

            default:
                // Not reachable with the three PlayerArea values; it falls back to the first Left
                // diagonal.
                return new Vector3[] { spawn_Bottle_DR, spawn_Bottle_UL - spawn_Bottle_DR };
        }
    }

    /// <summary>
    /// Aggiunge una componente alla direzione di planata delle figurine.
    /// </summary>
    protected Vector3 GetNoisyThrowDirection(Vector3 direction)
    {
        // Noise is added to the raw corner-to-corner vector, so the same noise factor bends the
        // angle less as the corners get further apart. The y component is forced to 0.
        float newX = direction.x + Random.Range(-throwDirectionNoiseFactor, throwDirectionNoiseFactor);
        float newZ = direction.z + Random.Range(-throwDirectionNoiseFactor, throwDirectionNoiseFactor);

        return new Vector3(newX, 0f, newZ);
    }

    /// <summary>
    /// Metodo per individuarte il materiale della prossima figura tra la lista dei materiali disponibili.
    /// </summary>
    protected Material GetNextMaterial()
    {
        if (materialsIndices.Count <= 0)
            return null;

        // Starts from -1, so the first cycle uses the materials in list order and the shuffle only
        // happens after a full cycle.
        nextBottleMaterialIndex++;

        if (nextBottleMaterialIndex >= materialsIndices.Count)          // Nuovo giro di materials
        {
            nextBottleMaterialIndex = 0;
            ShuffleMaterialsIndices();
        }

        return BottleMaterials[materialsIndices[nextBottleMaterialIndex]];
    }

    /// <summary>
    /// Metodo per mescolare la lista degli indici dei materiali delle bottiglie dopo che la loro lista è stata totalmente scandita.
    /// </summary>
    protected void ShuffleMaterialsIndices()
    {
        // Swapping only with a later slot (i + 1 and up) moves every index off its slot, so no
        // material keeps its position in the next cycle. With a single material the loop does not
        // run.
        for (int i = 0; i < materialsIndices.Count - 1; i++)
        {
            int fromIndex = Random.Range(i + 1, materialsIndices.Count);

            int tmp = materialsIndices[i];

            materialsIndices[i] = materialsIndices[fromIndex];
            materialsIndices[fromIndex] = tmp;
        }
    }
    #endregion


    /// <summary>
    /// Classe di utility per incapsulare il pool e i metodi che servono per la gestione del pooling.
    /// </summary>
    protected class FlyingBottlesPool
    {
        /// <summary>
        /// Pool di gameobject.
        /// </summary>
        public List<FlyingBottlePoolObject> pool;

        /// <summary>
        /// Costruttore di default che alloca la memoria giusta per il numero di oggetti richiesti.
        /// </summary>
        public FlyingBottlesPool(int poolDim)
        {
            pool = new List<FlyingBottlePoolObject>(poolDim);
        }

        /// <summary>
        /// Aggiunge un gameobject al pool.
        /// </summary>
        public void Add(GameObject go)
        {
            pool.Add(new FlyingBottlePoolObject(go));
        }

        /// <summary>
        /// Restituisce il prossimo pool object disponibile.
        /// </summary>
        public GameObject GetFree()
        {
            // Linear scan that returns the first free entry and marks it busy in the same step.
            foreach (FlyingBottlePoolObject bottle in pool)
            {
                if (bottle.isFree)
                {
                    bottle.isFree = false;
                    return bottle.Object;
                }
            }

            return null;
        }

        /// <summary>
        /// Imposta il gameobject come disponibile.
        /// </summary>
        public void SetFree(GameObject freedBottle)
        {
            // An object that is not in the pool is silently ignored.
            foreach (FlyingBottlePoolObject bottle in pool)
            {
                if (bottle.Object == freedBottle)
                {
                    bottle.isFree = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Classe generica per il pooling contenente il gameobject e un flags che immagazzina la sua disponibilità.
    /// </summary>
    protected class FlyingBottlePoolObject
    {
        private GameObject gameObject;
        
        public bool isFree;

        public FlyingBottlePoolObject(GameObject go)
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
