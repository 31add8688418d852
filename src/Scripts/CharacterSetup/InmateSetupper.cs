/*
 * Configures inmate characters from the scene's MaterialRepository: the constructor fills the base
 * class's material lists and feature flags, and Setup runs the base setup, then calls
 * ScaleCharacter with a scale of one on each axis. The skin index list is static, so every inmate
 * setupper shares one list, built on the first construction.
 */
using UnityEngine;
using System.Collections.Generic;

public class InmateSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public InmateSetupper ()
	{
		intancesCounter++;
		// Zero-based construction order: the first inmate setupper gets 0, the third gets 2.
		instancesSkinIndex = intancesCounter - 1;
		
		// Construction needs an object tagged "NPCsManager" that carries a MaterialRepository.
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.inmateSkin };

		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.enemyHead_1_normal, materialRepository.enemyHead_2_normal};
		headMaterials_angry = new List<Material>() { materialRepository.enemyHead_1_angry, materialRepository.enemyHead_2_angry};
		headMaterials_sad = new List<Material>() { materialRepository.enemyHead_1_sad, materialRepository.enemyHead_2_sad};
		
		hatMaterials = new List<Material>() { materialRepository.inmateHat };
		
		hasHairMesh = false;
		hairMaterials = null;
		
		hasMustache = false;
		mustacheMaterials = null;
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;

		hasSleeves = true;
		hasGloves = true;
	}
	
	public override void Setup (GameObject character)
	{
		base.Setup (character);
		
		ScaleCharacter(character, new Vector3(1.0f, 1.0f, 1.0f));
	}
}
