/*
 * Builds the Indian look from the MaterialRepository: one skin, one head per mood, a hat and a
 * hair material. No mustache, bandana, sleeves or gloves. Like the cowboy, it numbers instances
 * from 0 and keeps one skin index list for the whole class.
 */
using UnityEngine;
using System.Collections.Generic;

public class IndianSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public IndianSetupper ()
	{
		intancesCounter++;
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.indianSkin };

		// Filled only by the first Indian built, sized by the one skin; every later Indian shares
		// that same list object.
		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.indianHead_normal };
		headMaterials_angry = new List<Material>() { materialRepository.indianHead_angry };
		headMaterials_sad = new List<Material>() { materialRepository.indianHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.indianHat };
		
		// long hair from the HairManager pool
		hasHairMesh = false;
		hairMaterials = new List<Material> { materialRepository.indianHair };
		
		hasMustache = false;
		mustacheMaterials = null;
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;

		hasSleeves = false;
		hasGloves = false;
	}
}
