/*
 * Supplies hierarchy paths for the standard-size model used by the Inmate, Mexican, Nordist,
 * Pianist and Sudist setuppers; all eleven paths resolve to nodes under "player/", including
 * separate nodes for the two bandana kinds.
 */
using UnityEngine;

public class SmallCharacterNodesProvider : CharacterNodesProvider
{
	public string ArmLeft			 { get {	return "player/braccio_sx"; } }  
	public string ArmRight			 { get {	return "player/braccio_dx"; } }  
	public string Body				 { get {	return "player/corpo"; 		} }  
	
	public string GloveLeft		 { get {	return "player/guanto_sx"; 	  } }  
	public string GloveRight		 { get {	return "player/guanto_sx01";   } }  
	
	public string SleeveLeft		 { get {	return "player/risvolto_sx";   } }  
	public string SleeveRight		 { get {	return "player/risvolto_sx01"; } }  
	
	public string Head				 { get {	return "player/testa_player"; 		} }  
	public string Hair				 { get {	return "player/capelli_player";    } }  
	
	public string BandanaPlayer	 { get {	return "player/bandana_player";     } }  
	public string BandanaBandit	 { get {	return "player/bandana_bandit";     } }  
}
