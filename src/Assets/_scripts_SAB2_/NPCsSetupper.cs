/*
 * Configures a character by reading its Character class and handing the GameObject to a setupper
 * object built for that class. Classes without their own case fall back to DefaultSetupper.
 * Cowboys first get their name suffixed with CowboySetupper.intancesCounter, as it stands before
 * their Setup runs, so cowboy objects can be told apart.
 */
using UnityEngine;

public class NPCsSetupper : MonoBehaviour {

	protected void SetupCharacter( GameObject character ) {

        CharacterSetupper chSetup = GetSetupperForChar(character);
        if(character.GetComponent<Character>().characterClass == Character.CharacterClasses.Cowboy){
            Debug.Log("### Setupping Cowboy");
            // The counter is read before chSetup.Setup runs on this character.
            character.name = character.name + "_CB_NUM_" + CowboySetupper.intancesCounter;
        }
        chSetup.Setup(character);

	}

	/// <summary>
	/// Builds a new setupper object on every call; none is cached between characters.
	/// </summary>
	protected CharacterSetupper GetSetupperForChar( GameObject character ){
		Character.CharacterClasses chClass = character.GetComponent<Character>().characterClass;
		
		switch(chClass){
		
		case Character.CharacterClasses.Cowboy:
			return new CowboySetupper();

		case Character.CharacterClasses.Bandit:
			return new BanditSetupper();
		
		case Character.CharacterClasses.Mexican:
			return new MexicanSetupper();

		case Character.CharacterClasses.Inmate:
			return new InmateSetupper();

		case Character.CharacterClasses.BigMexican:
			return new BigMexicanSetupper();

		case Character.CharacterClasses.Indian:
			return new IndianSetupper();

		case Character.CharacterClasses.Sudist:
			return new SudistSetupper();

		case Character.CharacterClasses.Nordist:
			return new NordistSetupper();



        case Character.CharacterClasses.Girl:
			return new GirlSetupper();
            
        case Character.CharacterClasses.Pianist:
			return new PianistSetupper();

        case Character.CharacterClasses.BossJailer:
			return new BossJailerSetupper();

        case Character.CharacterClasses.BossIndian:
			return new BossIndianSetupper();

        case Character.CharacterClasses.BossFinal:
			return new BossFinalSetupper();

		default:
			return new DefaultSetupper();
		}
	}

}
