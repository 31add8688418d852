using UnityEngine;

// The look of a class without a setupper of its own (only the Player class, which NPCs never take): the body keeps its materials, with no hat, hair, mustache, bandana, gloves or sleeves.
public class DefaultSetupper : CharacterSetupper
{
	public DefaultSetupper ()
	{
		nodes = new SmallCharacterNodesProvider();
		
		skinMaterials = null;
		headMaterials_normal = null;
		headMaterials_angry = null;
		headMaterials_sad = null;
		hatMaterials = null;
		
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
