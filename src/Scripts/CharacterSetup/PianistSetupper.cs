/*
 * Configures pianist characters with one skin, one hat, and normal and sad head materials but no
 * angry list; hair, mustache, bandanas, sleeves and gloves are all off. Counter and skin index
 * list are static per class.
 */
using UnityEngine;
using System.Collections.Generic;

public class PianistSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public PianistSetupper ()
	{
		intancesCounter++;
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.pianistSkin };

		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.pianistHead_normal };
		// Left null rather than an empty list, so any code reading angry heads for a pianist gets
		// null.
		headMaterials_angry = null;
		headMaterials_sad = new List<Material>() { materialRepository.pianistHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.pianistHat };
		
		hasHairMesh = false;
		hairMaterials = null;
		

		hasMustache = false;
		mustacheMaterials = null;
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;
			
		hasSleeves = false;
		hasGloves = false;
	}
}
