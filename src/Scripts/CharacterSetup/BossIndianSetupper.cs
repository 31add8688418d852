/*
 * Dresses the Indian boss: single materials for skin, head faces and hat, no hair, mustache,
 * bandana, sleeves or gloves, and a 1.2 scale applied after the base setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossIndianSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public BossIndianSetupper ()
	{
		intancesCounter++;
		// The second instance gets 1, but every list has one entry, so 1 % 1 picks index 0.
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.bossIndianSkin };

		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.bossIndianHead_normal };
		headMaterials_angry = new List<Material>() { materialRepository.bossIndianHead_angry };
		headMaterials_sad = new List<Material>() { materialRepository.bossIndianHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.bossIndianHat };
		
		hasHairMesh = false;
		hairMaterials = null;
		
		hasMustache = false;
		mustacheMaterials = null;
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;

		// These flags hide the sleeve and glove nodes that another look may have shown.
		hasSleeves = false;
		hasGloves = false;
	}
	
	public override void Setup (GameObject character)
	{
		base.Setup (character);
		
		// Replaces the unit scale that base.Setup has just set.
		ScaleCharacter(character, new Vector3(1.2f, 1.2f, 1.2f));
	}
}
