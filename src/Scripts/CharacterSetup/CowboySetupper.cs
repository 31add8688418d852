/*
 * Builds the cowboy look: the constructor numbers the instance, reads the MaterialRepository on
 * the object tagged NPCsManager, and fills the base class's material lists and mesh flags. The
 * cowboy gets four skins, two heads in three moods, two hats, a mustache and sleeves. The skin
 * index list is built once per class and shared by every cowboy.
 */
using UnityEngine;
using System.Collections.Generic;

public class CowboySetupper : CharacterSetupper
{
	// public: NPCsSetupper numbers the cowboys' names with it
	public static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	
	public CowboySetupper ()
	{
		intancesCounter++;
		// The counter is raised first, so the index is zero-based: the first cowboy gets 0, the
		// second 1, and so on.
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() { materialRepository.cowboySkin_1, materialRepository.cowboySkin_2, materialRepository.cowboySkin_3, materialRepository.cowboySkin_4 };

		// The list is static, so only the first cowboy built fills it, sized by the four skins;
		// later cowboys reuse it as it stands.
		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		// This hands over the same list object, not a copy, so a change made through skinIndices
		// is seen by every cowboy.
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.enemyHead_1_normal, materialRepository.enemyHead_2_normal };
		headMaterials_angry = new List<Material>() { materialRepository.enemyHead_1_angry, materialRepository.enemyHead_2_angry };
		headMaterials_sad = new List<Material>() { materialRepository.enemyHead_1_sad, materialRepository.enemyHead_2_sad };
		
		hatMaterials = new List<Material>() { materialRepository.cowboyHat_1, materialRepository.cowboyHat_2 };
		
		hasHairMesh = false;
		hairMaterials = null;
		
		hasMustache = true;
		mustacheMaterials = new List<Material> { materialRepository.cowboyMustache };
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;

		hasSleeves = true;
		hasGloves = false;
	}
}
