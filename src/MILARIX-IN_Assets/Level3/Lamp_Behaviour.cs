using UnityEngine;

/// <summary>
/// Comportamento della lampada da soffitto quando viene colpito dal pugno del giocatore.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Level/Lamp_Behaviour")]
public class Lamp_Behaviour : MonoBehaviour
{
    /// <summary>
    /// Enumerativo per la selezione di animazione dell'evento di swinging.
    /// </summary>
    public enum SwingingType { Light, Heavy };

    // Il componente contenente le due animazioni chiamato "lampada" dagli animatori
    public GameObject animatedPart;

    // Raggio del cerchio nel quale, se il pugno del giocatore colpisce, la lampada si accende con swing di intensità media
    public float heavySwingRadius;


    // Raggio minore del cerchio nel quale, se il pugno del giocatore colpisce, la lampada si accende con swing di intensità massima
    public float lightSwingRadius;

    protected AnimationState lightSwingAnim, heavySwingAnim;


    /// <summary>
    /// Inizializzazioni iniziali.
    /// </summary>
    private void Awake()
    {
        InitializeAnimations();
        // Stops any automatic clip so the lamp stays still until it is hit.
        animatedPart.animation.Stop();              // assist
    }

    /// <summary>
    /// Inizializza i campi contenenti le informazioni sulle animazioni.
    /// </summary>
    protected void InitializeAnimations()
    {
        // Both clip names must exist on the animated part; otherwise the state is null and
        // PlayAnimation fails on .name.
        lightSwingAnim  = animatedPart.animation["uplamp_01"];
        heavySwingAnim  = animatedPart.animation["uplamp_02"];
    }

	/// <summary>
	/// Messaggio ricevuto the segnala quando bisogna attivare lo swingin della lampada.
	/// </summary>
    protected void OnStartSwinging(Vector3 origin)
    {
        // Heavy is tested first, so a point inside both radii always swings heavy. A light swing
        // only happens when lightSwingRadius exceeds heavySwingRadius and the hit falls between
        // the two.
        if (IsInsideHeavySwingRadius(origin))
            PlayAnimation(SwingingType.Heavy);
        else
            if (IsInsideLightSwingRadius(origin))
                PlayAnimation(SwingingType.Light);
			else
				return;
    }

    /// <summary>
    /// Controlla se la posizione di origine del pugno sta dentro il raggio interno del cerchio effetto della lampada.
    /// </summary>
    protected bool IsInsideHeavySwingRadius(Vector3 origin)
    {
        return IsInsideRadius(origin, heavySwingRadius);
    }

    /// <summary>
    /// Controlla se la posizione di origine del pugno sta dentro il raggio interno minore del cerchio effetto della lampada.
    /// </summary>
    protected bool IsInsideLightSwingRadius(Vector3 origin)
    {
        return IsInsideRadius(origin, lightSwingRadius);
    }

    /// <summary>
    /// Controlla se il punto ricevuto in input sta dentro la circonferenza di raggio radius e centrata nelle posizioni xz della lampada in questione
    /// </summary>
    protected bool IsInsideRadius(Vector3 point, float radius)
    {
        // Only x and z count, so the height of the punch is ignored. Example: lamp at (0, 5, 0)
        // and hit at (3, 0, 4) give distance 5.
        float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z),
                                                  new Vector2(point.x, point.z) );
        
        return distance <= radius;
    }
	
    /// <summary>
    /// In base al tipo di evento ricevuto lancia la relativa animazione.
    /// </summary>
    protected void PlayAnimation(SwingingType swing)
    {
        switch (swing)
        {
            case SwingingType.Heavy:
                // CrossFade blends from whatever is playing, so a new hit during a swing does not
                // snap the lamp.
                animatedPart.animation.CrossFade(heavySwingAnim.name);
                break;

            case SwingingType.Light:
                animatedPart.animation.CrossFade(lightSwingAnim.name);
                break;
        }
    }
}
