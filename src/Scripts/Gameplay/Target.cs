/*
 * Marks an object as something that can be targeted. Awake caches its Character component, if any,
 * and whether that character is human-controlled. IsACharacter reads only the targetType field, so
 * it can disagree with whether a Character component is actually present.
 */
using UnityEngine;

public class Target : MonoBehaviour {
	public enum TargetTypes {
		Character = 0,
		Object = 1
	};
	
	public TargetTypes targetType = TargetTypes.Object;
	
	protected Character characterRef = null;
	protected bool isHumanPlayer = false;
	
	public bool IsHumanPlayer { get { return isHumanPlayer; } }
	public Character CharacterRef { get { return characterRef; } }

	public bool IsACharacter { get { return targetType == TargetTypes.Character; } }
	
	void Awake() {
		characterRef  = gameObject.GetComponent<Character>();
		
		// Objects without a Character component are reported as not human.
		if(characterRef == null) {
			isHumanPlayer = false;
		} else {
			isHumanPlayer = characterRef.IsHumanPlayer;
		}
	}

	void Start () {
	}
	
	void Update () {
	}
}
