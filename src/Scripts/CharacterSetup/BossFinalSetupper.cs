/*
 * Dresses the final boss: one material per part, so every instance looks the same, no hair,
 * mustache or bandana, sleeves and gloves shown, and the body is scaled up by 1.2.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossFinalSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public BossFinalSetupper ()
	{
		intancesCounter++;
		// Zero-based order of construction within this class: the first instance gets 0, the
		// second 1.
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.bossFinalSkin };

		// Built once and shared by every instance of this class; with one skin material the list
		// is just [0].
		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.bossFinalHead_normal };
		headMaterials_angry = new List<Material>() { materialRepository.bossFinalHead_angry };
		headMaterials_sad = new List<Material>() { materialRepository.bossFinalHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.bossFinalHat };
		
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
		
		// Must run after base.Setup, which resets the scale to one.
		ScaleCharacter(character, new Vector3(1.2f, 1.2f, 1.2f));
	}
}
