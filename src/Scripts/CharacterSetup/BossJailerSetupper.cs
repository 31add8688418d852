/*
 * Dresses the jailer boss on the big body's nodes, with single materials and no hair, mustache,
 * bandana, sleeves or gloves. It keeps the base setup, so its scale stays one.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossJailerSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public BossJailerSetupper ()
	{
		intancesCounter++;
		// Counts constructions of this class only, apart from the other bosses' counters.
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new BigCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.bossJailerSkin };

		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			// With a single skin material this leaves the list as [0].
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.bossJailerHead_normal };
		headMaterials_angry = new List<Material>() { materialRepository.bossJailerHead_angry };
		headMaterials_sad = new List<Material>() { materialRepository.bossJailerHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.bossJailerHat };
		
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
