/*
 * Builds the girl look from the MaterialRepository: girl nodes, one head per mood (normal and sad
 * only), a hat, and no skin, hair, mustache, bandana, sleeves or gloves.
 */
using UnityEngine;
using System.Collections.Generic;

public class GirlSetupper : CharacterSetupper
{
	/// <summary>
	/// Private and separate from the cowboy's counter, so girls are numbered from 0 on their own.
	/// </summary>
	static int intancesCounter = 0;
	
	public GirlSetupper ()
	{
		intancesCounter++;
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new GirlCharacterNodesProvider();
		
		// one mesh: the girl's look is her head material
		skinMaterials = null;
		skinIndices = null;
		
		headMaterials_normal = new List<Material>() { materialRepository.girlHead_normal };
		headMaterials_angry = null;
		headMaterials_sad = new List<Material>() { materialRepository.girlHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.girlHat };
		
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
