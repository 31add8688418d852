/*
 * Configures Mexican characters from the MaterialRepository with four skin variants and two hats,
 * and overrides hat choice so it follows the skin picked for this instance. The skin index list
 * and the construction counter are static, shared by all Mexican setuppers.
 */
using UnityEngine;
using System.Collections.Generic;

public class MexicanSetupper : CharacterSetupper
{
	static int intancesCounter = 0;
	
	static List<int> classSkinIndices;
	static List<int> classHatIndices;
	
	public MexicanSetupper ()
	{
		intancesCounter++;
		instancesSkinIndex = intancesCounter - 1;
		
		MaterialRepository materialRepository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();	
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = new List<Material>() {materialRepository.mexicanSkin_1, materialRepository.mexicanSkin_2, materialRepository.mexicanSkin_3, materialRepository.mexicanSkin_4 };

		if(classSkinIndices == null)
		{
			classSkinIndices = new List<int>();
			SetupIndices(classSkinIndices, skinMaterials.Count);
		}
		
		skinIndices = classSkinIndices;
		
		headMaterials_normal = new List<Material>() { materialRepository.mexicanHead_normal };
		headMaterials_angry = new List<Material>() { materialRepository.mexicanHead_angry};
		headMaterials_sad = new List<Material>() { materialRepository.mexicanHead_sad };
		
		hatMaterials = new List<Material>() { materialRepository.mexicanHat_1, materialRepository.mexicanHat_2};
		if(classHatIndices == null)
		{
			classHatIndices = new List<int>();
			for(int i=0; i < hatMaterials.Count; i++)
			{
				classHatIndices.Add(i);
			}
		}
		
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
	
	protected override int NextHatIndex ()
	{
		if(hatMaterials.Count == 1)
		{
			return 0;
		}
		
		// Reads the shared skin index at this instance's slot, wrapped by the four skins. For
		// example, instancesSkinIndex 5 reads skinIndices[1]; if that value is 3, the fourth skin,
		// mexicanSkin_4, the second hat is used, otherwise the first.
		return skinIndices[instancesSkinIndex % skinMaterials.Count] == 3 ? 1 : 0;
	}
}
