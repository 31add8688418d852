/*
 * Supplies hierarchy paths for the girl model, where only Head names a node, "girl/girl_mesh";
 * each of the other ten paths, covering arms, body, gloves, sleeves, hair and both bandanas, is
 * string.Empty.
 */
using UnityEngine;

public class GirlCharacterNodesProvider : CharacterNodesProvider
{
	public string ArmLeft			 { get {	return string.Empty; 						} }  
	public string ArmRight			 { get {	return string.Empty; 						} }  
	public string Body				 { get {	return string.Empty; 						} }  
	
	public string GloveLeft		 { get {	return string.Empty; 						} }  
	public string GloveRight		 { get {	return string.Empty; 						} }  
	
	public string SleeveLeft		 { get {	return string.Empty; 						} }  
	public string SleeveRight		 { get {	return string.Empty; 						} }  
	
	public string Head				 { get {	return "girl/girl_mesh"; 			} }  
	public string Hair				 { get {	return string.Empty; 						} }  
	
	public string BandanaPlayer	 { get {	return string.Empty; 						} }  
	public string BandanaBandit	 { get {	return string.Empty; 						} }  
}
