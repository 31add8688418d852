using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Componente di gioco che detta il comportamento dei cardini e delle maniglie sulla porta.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Level/Door/JailDoor_Behaviour")]
public class JailDoor_Behaviour : MonoBehaviour
{
    #region Eventi sulla jail door
    public enum JailDoorEvent { Shake, Slam };
    #endregion

    #region Public properties
    // Stato di questa porta
    public GameObject leftDoor;

    public GameObject rightDoor;

    // Esasserazione
    public AnimationClip shake_left;

    public AnimationClip shake_right;

    // Instabilità
    public AnimationClip slam_left;

    public AnimationClip slam_right;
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
        StopAnimations();
    }
    #endregion

    /// <summary>
    /// Inizializzazione delle animazioni.
    /// </summary>
    protected void InitializeAnimations()
    {
        doorAnimations = new List<Animation>();

        // Index 0 is the left door and index 1 the right; PlayAnimations relies on this order.
        doorAnimations.Add(leftDoor.animation);
        doorAnimations.Add(rightDoor.animation);
    }

    protected void StopAnimations()
    {
        foreach (Animation anim in doorAnimations)
            anim.Stop();
    }

    /// <summary>
    /// Gestisce l'evento di esasperazione.
    /// </summary>
    protected void OnDoorShake()
    {
        // Each shake restarts both door clips.
        PlayAnimations(JailDoorEvent.Shake);
    }

    /// <summary>
    /// Gestisce l'evento di instabilità della porta.
    /// </summary>
    protected void OnDoorSlam()
    {
        // Starts the slam clips before the parent is told about the crash.
        PlayAnimations(JailDoorEvent.Slam);

        // SendMessageUpwards reaches this object and each of its ancestors; DontRequireReceiver
        // tolerates none handling it.
        gameObject.SendMessageUpwards("OnCrashed", SendMessageOptions.DontRequireReceiver);            // annuncia al padre il crasha
    }

    /// <summary>
    /// Refresh dei contenuti in base all'evento che si è scatenato.
    /// </summary>
    protected void PlayAnimations(JailDoorEvent evt)
    {
        switch (evt)
        {
            case JailDoorEvent.Shake:
                // The AnimationClip fields only supply names; each clip must also exist on that
                // door's Animation component, or Play finds nothing to play.
                doorAnimations[0].Play(shake_left.name);
                doorAnimations[1].Play(shake_right.name);
                break;

            case JailDoorEvent.Slam:
                doorAnimations[0].Play(slam_left.name);
                doorAnimations[1].Play(slam_right.name);
                break;
        }
    }
}
