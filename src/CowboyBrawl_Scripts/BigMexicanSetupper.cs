/*
 * Configures big Mexican NPCs with one material per body part from the MaterialRepository on the
 * NPCsManager object and every optional mesh flag off; it has no Setup override, so no rescale is
 * applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigMexicanSetupper : CharacterSetupper {


    static int intancesCounter = 0;

    static List<int> classSkinIndices = null;

	public BigMexicanSetupper() : base() {
        // Per-class count: the n-th construction stores instancesSkinIndex n-1, so the third one
        // gets 2.
        intancesCounter++;
        instancesSkinIndex = intancesCounter - 1;

        MaterialRepository repository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();
		
		nodes = new SmallCharacterNodesProvider(); 
		
		skinMaterials = new List<Material>();
        skinMaterials.Add(repository.mexicanSkin_4);
        // Filled once on the first construction; after that every instance points at the same
        // static list, sized from the one-entry skin list.
        if (classSkinIndices == null) {
            classSkinIndices = new List<int>();
            SetupIndices(classSkinIndices, skinMaterials.Count);
        }
        skinIndices = classSkinIndices;

		headMaterials_normal = new List<Material>();
		headMaterials_normal.Add(repository.mexicanHead_normal);
		
		headMaterials_angry = new List<Material>();
		headMaterials_angry.Add(repository.mexicanHead_angry);
		
		headMaterials_sad = new List<Material>();
		headMaterials_sad.Add(repository.mexicanHead_sad);
		
		hatMaterials = new List<Material>();
		hatMaterials.Add(repository.mexicanHat_2);
		
		hasHairMesh = false;
		hairMaterials = null;
		
		hasMustache=false;
		mustacheMaterials = null;
		
		hasPlayerBandana = false;
		hasBanditBandana = false;
		bandanaMaterials = null;
		
		hasSleeves = false;
        hasGloves = false;
        
	}
	
}
