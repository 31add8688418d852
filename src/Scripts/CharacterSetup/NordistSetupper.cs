/*
 * Configures Nordist characters with one skin, one hat, normal, angry and sad heads, gloves but no
 * sleeves, and a mustache. The per-class counter and skin index list are static, so every Nordist
 * setupper shares them.
 */
using UnityEngine;
using System.Collections.Generic;

public class NordistSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public NordistSetupper ()
	{
		intancesCounter++;
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.nordistSkin };

		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.nordistHead_normal };
		headMaterials_angry = new List<Material>() { materialRepository.nordistHead_angry};
		headMaterials_sad = new List<Material>() { materialRepository.nordistHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.nordistHat };
		
		hasHairMesh = false;
		hairMaterials = null;
		
		hasMustache = true;
		// Unlike the Inmate, Mexican, Pianist and Sudist setuppers, this one enables a mustache,
		// using the repository's soldierMustache material.
		mustacheMaterials = new List<Material> { materialRepository.soldierMustache };
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;
				
		hasSleeves = false;
		hasGloves = true;
	}
}
