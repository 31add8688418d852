/*
 * Supplies hierarchy paths for the large boss model: arms, body and head resolve under
 * "enemy_boss/boss/", while every glove, sleeve, hair and bandana path is string.Empty.
 */
using UnityEngine;

public class BigCharacterNodesProvider : CharacterNodesProvider
{
	/// <summary>
	/// The arm paths pair a "_sx" left node with a "_dx" right node.
	/// </summary>
	public string ArmLeft			 { get {	return "enemy_boss/boss/arm_sx"; 	} }  
	public string ArmRight			 { get {	return "enemy_boss/boss/arm_dx"; 	} }  
	public string Body				 { get {	return "enemy_boss/boss/body"; 		} }  
	
	public string GloveLeft		 { get {	return string.Empty; 						} }  
	public string GloveRight		 { get {	return string.Empty; 						} }  
	
	public string SleeveLeft		 { get {	return string.Empty; 						} }  
	public string SleeveRight		 { get {	return string.Empty; 						} }  
	
	public string Head				 { get {	return "enemy_boss/boss/head"; 		} }  
	public string Hair				 { get {	return string.Empty; 						} }  
	
	public string BandanaPlayer	 { get {	return string.Empty; 						} }  
	public string BandanaBandit	 { get {	return string.Empty; 						} }  
}
