/*
 * Marks a game object with a grab category and reports whether it counts as a character or as the
 * human player. It caches the object's Character component so other code can read it through
 * CharacterRef.
 */
using UnityEngine;

public class GrabbableItem : MonoBehaviour
{
    public enum GrabbableTypes
    {
        CharacterNPC,
        CharacterPLAYER,
        ObjectSmall,
        ObjectBig
    }

    public GrabbableTypes grabbableType = GrabbableTypes.ObjectBig;
    protected Character characterRef;

    public bool IsHumanPlayer
    {
        get
        {
            return (grabbableType == GrabbableTypes.CharacterPLAYER);
        }
    }

    public bool IsACharacter
    {
        get
        {
            return ((grabbableType == GrabbableTypes.CharacterPLAYER) || (grabbableType == GrabbableTypes.CharacterNPC));
        }
    }

    public Character CharacterRef
    {
        get
        {
            return characterRef;
        }
    }

    void Awake()
    {
        // This is set in Awake, before Start runs, and stays null when the object has no Character
        // component.
        characterRef = gameObject.GetComponent<Character>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
