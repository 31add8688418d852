/*
 * Configures Sudist characters with one skin, one hat, normal, angry and sad heads, gloves, and a
 * hair mesh using sudistHair. The per-class counter and skin index list are static and shared by
 * all Sudist setuppers.
 */
using UnityEngine;
using System.Collections.Generic;

public class SudistSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public SudistSetupper ()
	{
		intancesCounter++;
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.sudistSkin };

		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.sudistHead_normal };
		headMaterials_angry = new List<Material>() { materialRepository.sudistHead_angry };
		headMaterials_sad = new List<Material>() { materialRepository.sudistHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.sudistHat };
		
		hasHairMesh = false;
		hairMaterials = null;
		
		// These later assignments override the two just above, so the final state is a hair mesh
		// with the sudistHair material.
		hasHairMesh = true;
		hairMaterials = new List<Material> { materialRepository.sudistHair };
		
		hasMustache = false;
		mustacheMaterials = null;
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;

		hasSleeves = false;
		hasGloves = true;
	}
}
