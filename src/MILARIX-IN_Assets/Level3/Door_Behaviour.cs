using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Questo componente detta il comportamento di una porta fatta di larghi impianti metallici
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Level/Door/Door_Behaviour")]
public class Door_Behaviour : MonoBehaviour
{
    #region Public properties
    // Stato di questa porta
    public GameObject leftDoor;

    public GameObject rightDoor;
    #endregion

    #region Private data
    // La raccolta di animazioni delle varie sotto-parti della porta
    private List<Animation> doorAnimations;
    #endregion

    #region Unity EventsE
    /// <summary>
    /// Inizializzazione di risorse.
    /// </summary>
    private void Awake()
    {
        InitializeAnimations();
		// Stopped at load so nothing moves until OnDoorOpen arrives.
		StopAnimations();
    }
    #endregion

    /// <summary>
    /// Inizializzazione delle animazioni.
    /// </summary>
    protected void InitializeAnimations()
    {
        doorAnimations = new List<Animation>();

        // Both door children and this object itself must carry an Animation component, or Stop and
        // Play will fail on the missing entry.
        doorAnimations.Add(leftDoor.animation);
        doorAnimations.Add(rightDoor.animation);
        doorAnimations.Add(animation);
    }
	
	/// <summary>
    /// Ferma tutte le animazioni di questa porta.
    /// </summary>
	protected void StopAnimations()
	{
		foreach (Animation anim in doorAnimations)
            anim.Stop();
	}

    /// <summary>
    /// Gestisce l'evento di apertura della porta.
    /// </summary>
    protected void OnDoorOpen()
    {
        PlayAnimations();
    }

    /// <summary>
    /// Startup di tutte le animazioni di questa porta.
    /// </summary>
    protected void PlayAnimations()
    {
        // Play with no clip name starts each component's default clip; all three parts start on
        // the same frame.
        foreach (Animation anim in doorAnimations)
            anim.Play();
    }

    /// <summary>
    /// Messaggio chiave che annuncia il momento in cui la porta si sfondo. Utilizzato per settare altri eventi (suoni,...) in sincronia con l'evento.
    /// Per ora è vuoto e non usato
    /// </summary>
    protected void DoorSlamEvent()
    {

    }
}
