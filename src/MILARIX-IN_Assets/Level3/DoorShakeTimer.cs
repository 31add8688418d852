using UnityEngine;

/// <summary>
/// Se un componente di questo tipo viene inserito in un gameobject evoca sulla porta, a tempo pseudo-random, l'evento di
/// shake di cardini e maniglie della porta.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Level/Door/DoorShakeTimer")]
public class DoorShakeTimer : MonoBehaviour
{
    #region Public fields
    // I limiti entro cui avverrà l'evento sulla porta
    public float shake_min_DeltaTime;
    /// <summary>
    /// Random.Range on floats may return either bound; shake_min_DeltaTime should not exceed
    /// shake_max_DeltaTime.
    /// </summary>
    public float shake_max_DeltaTime;
    #endregion

    #region Script-specific data
    // Contatore del tempo che l'evento
    protected float timeCounter;
	
	// Un flag che permette autonomamente di indicare a questo componente se continuare a conteggiare e annunciare o se fermarsi per
	// sempre.
	protected bool continueCounting = true;
    #endregion

    #region Unity events (Awake, Update)
    private void Awake()
    {
		continueCounting = true;
        // Seeds the first shake interval.
        ResetTime();
    }

    /// <summary>
    /// Aggiorna il tempo dell'evento se non è arrivato il momento si annuncia lo shake alla porta e viene resettato il contatore.
    /// </summary>
    private void Update()
    {
		if (!continueCounting)
		{
			// Once stopped, the component disables itself so Update stops running; nothing here
			// enables it again.
			enabled = false;
			return;
		}
		
        UpdateTime();

        if (IsTimeToShake())
        {
            // Broadcast to the whole LevelRoot hierarchy; DontRequireReceiver avoids an error when
            // no object handles the shake.
            LevelRoot.Instance.BroadcastMessage("OnDoorShake", SendMessageOptions.DontRequireReceiver);
            // A new random interval is drawn after every shake, so the spacing varies each time.
            ResetTime();
        }
    } 
    #endregion

    protected void ResetTime()
    {
        timeCounter = Random.Range(shake_min_DeltaTime, shake_max_DeltaTime);
    }

    private void UpdateTime()
    {
        timeCounter -= TimeManager.Instance.MasterSource.DeltaTime;
    }

    protected bool IsTimeToShake()
    {
        return (timeCounter <= 0);
    }

    /// <summary>
    /// Blocca l'anuncio del prossimo shake quando la porta si sfonda.
    /// </summary>
    protected void OnDoorSlam()
    {
		// Only sets the flag; the component disables itself on its next Update.
		continueCounting = false;
    }
}
