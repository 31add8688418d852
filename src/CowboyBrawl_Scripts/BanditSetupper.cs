/*
 * Sets up bandit NPCs: one-entry material lists taken from the MaterialRepository on the object
 * tagged NPCsManager, bandit bandana, sleeves and gloves on, and after the base setup a 5%
 * enlargement on every axis.
 */
using UnityEngine;
using System.Collections.Generic;

public class BanditSetupper : CharacterSetupper {

    static int intancesCounter = 0;

    static List <int> classSkinIndices = null;
	
	public BanditSetupper() : base() {
        // Counts only BanditSetupper constructions, so the first one gets instancesSkinIndex 0,
        // the second 1, and so on.
        intancesCounter++;
        instancesSkinIndex = intancesCounter - 1;

        MaterialRepository repository = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<MaterialRepository>();
		
		nodes = new SmallCharacterNodesProvider(); 
		
		skinMaterials = new List<Material>();
		skinMaterials.Add(repository.banditSkin);
        // Created on the first construction only, then shared by reference with every later
        // bandit; static fields are per class, so this list is separate from other setuppers'
        // lists.
        if (classSkinIndices == null) {
            classSkinIndices = new List<int>();
            SetupIndices(classSkinIndices, skinMaterials.Count);
        }
        skinIndices = classSkinIndices;


		headMaterials_normal = new List<Material>();
		headMaterials_normal.Add(repository.enemyHead_1_normal);
		
		headMaterials_angry = new List<Material>();
		headMaterials_angry.Add(repository.enemyHead_1_angry);
		
		headMaterials_sad = new List<Material>();
		headMaterials_sad.Add(repository.enemyHead_1_sad);
		
		hatMaterials = new List<Material>();
		hatMaterials.Add(repository.banditHat);
		
		hasHairMesh = false;
		hairMaterials = null;
		
		hasMustache=false;
		mustacheMaterials = null;

        hasPlayerBandana = false;
        hasBanditBandana = true;
		bandanaMaterials = null;

		hasSleeves = true;
        hasGloves = true;
        
	}
	
	public override void Setup(GameObject character) {
		
		base.Setup(character);
        ScaleCharacter(character, new Vector3(1.05f, 1.05f, 1.05f));
	}

}
