/*
 * Setup first sends pooled hats, hairs and mustaches back to their managers, then dresses each
 * part and resets the scale to one; subclasses that scale do so afterwards. Materials are chosen
 * by the instance's index modulo each list's length, so instances of a class cycle through them.
 * Nodes are found by path under the character's root.
 */
using UnityEngine;
using System.Collections.Generic;

// Dresses a pooled NPC body as one character class: the subclasses fill the lists and flags, Setup applies them.
public class CharacterSetupper
{
	protected CharacterNodesProvider nodes;
	
	protected List<Material> skinMaterials;
	protected List<int> skinIndices;
	/// <summary>
	/// Zero-based order in which this instance was made; it picks the skin, head and hat materials.
	/// </summary>
	protected int instancesSkinIndex;
	
	protected List<Material> headMaterials_normal;
	protected List<Material> headMaterials_angry;
	protected List<Material> headMaterials_sad;
	
	protected List<Material> hatMaterials;
	
	// hair: a mesh of the body (hasHairMesh), or, when the class has hair materials but no hair mesh, a hair of the HairManager pool
	protected bool hasHairMesh;
	protected List<Material> hairMaterials;
	
	protected bool hasMustache;
	protected List<Material> mustacheMaterials;
	
	protected bool hasPlayerBandana;
	protected bool hasBanditBandana;
	protected List<Material> bandanaMaterials;
	
	protected bool hasSleeves;
	protected bool hasGloves;
	
	public virtual void Setup(GameObject character)
	{
		Character characterComp = character.GetComponent<Character>();
		
		// Must come first: run after the steps below, it would also return the items they have
		// just attached.
		ReleaseClothes(character);
		
		SetupSkin(character);
		SetupHead(character);
		SetupGlovesAndSleeves(character);
		SetupBandanas(character);
		SetupHair(character, characterComp);
		SetupMustache(character, characterComp);
		SetupHat(characterComp);
		
		ScaleCharacter(character, Vector3.one);
	}
	
	// fills the list with the indices 0..count-1 in a random order
	protected void SetupIndices(List<int> list, int count)
	{
		for(int i=0; i < count; i++)
		{
			list.Add(i);
		}
		
		// Forward Fisher–Yates: the int Random.Range excludes its upper bound, so for count 3, i =
		// 0 draws j from 0–2 and i = 1 draws j from 1–2.
		for(int i=0; i < list.Count - 1; i++)
		{
			int j = Random.Range(i, list.Count);
			int tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
	
	protected virtual int NextHatIndex()
	{
		// Example: index 5 with 3 hat materials gives 2. It is virtual so a class can choose hats
		// another way.
		return instancesSkinIndex % hatMaterials.Count;
	}
	
	protected void ScaleCharacter(GameObject character, Vector3 scale)
	{
		character.transform.localScale = scale;
	}
	
	#region Setup steps
	// hats, hairs and mustaches of the pools still worn from a previous look go back to their pools
	protected void ReleaseClothes(GameObject character)
	{
		foreach(Hat hat in character.GetComponentsInChildren<Hat>())
		{
			// Detached from the bone first, so the hat stops following this body once HatManager
			// has it.
			hat.transform.parent = null;
			HatManager.Instance.SendMessage("HatOnGround", hat.gameObject);
		}
		
		foreach(HairReleaser hair in character.GetComponentsInChildren<HairReleaser>())
		{
			hair.owner = null;
			HairManager.Instance.SendMessage("OnHairReleased", hair.gameObject);
		}
		
		foreach(MustacheReleaser mustache in character.GetComponentsInChildren<MustacheReleaser>())
		{
			mustache.owner = null;
			MustacheManager.Instance.SendMessage("OnMustacheReleased", mustache.gameObject);
		}
	}
	
	protected void SetupSkin(GameObject character)
	{
		if(skinMaterials == null || skinMaterials.Count == 0)
		{
			return;
		}
		
		// Example: 3 skins, skinIndices [2,0,1], index 4: 4 % 3 = 1, skinIndices[1] = 0, so
		// skinMaterials[0]. skinIndices needs at least as many entries as skinMaterials.
		Material skin = skinMaterials[skinIndices[instancesSkinIndex % skinMaterials.Count]];
		
		SetNodeMaterial(character, nodes.Body, skin);
		SetNodeMaterial(character, nodes.ArmLeft, skin);
		SetNodeMaterial(character, nodes.ArmRight, skin);
	}
	
	protected void SetupHead(GameObject character)
	{
		if(headMaterials_normal == null || headMaterials_normal.Count == 0)
		{
			return;
		}
		
		Material normal = PickMaterial(headMaterials_normal, null);
		
		SetNodeMaterial(character, nodes.Head, normal);
		
		// Any class with head materials needs this component on the body's root, or the next line
		// throws.
		FacialExpressions_Behaviour face = character.GetComponent<FacialExpressions_Behaviour>();
		face.node_head = nodes.Head;
		face.face_normal = normal;
		// Missing sad or angry faces fall back to the normal face.
		face.face_sad = PickMaterial(headMaterials_sad, normal);
		face.face_angry = PickMaterial(headMaterials_angry, normal);
	}
	
	protected void SetupGlovesAndSleeves(GameObject character)
	{
		// Visibility is set every time, so false hides nodes that a previous look showed.
		SetNodeVisible(character, nodes.GloveLeft, hasGloves);
		SetNodeVisible(character, nodes.GloveRight, hasGloves);
		
		SetNodeVisible(character, nodes.SleeveLeft, hasSleeves);
		SetNodeVisible(character, nodes.SleeveRight, hasSleeves);
	}
	
	protected void SetupBandanas(GameObject character)
	{
		SetNodeVisible(character, nodes.BandanaPlayer, hasPlayerBandana);
		SetNodeVisible(character, nodes.BandanaBandit, hasBanditBandana);
		
		if(bandanaMaterials == null || bandanaMaterials.Count == 0)
		{
			return;
		}
		
		// Both bandanas use only the first bandana material.
		if(hasPlayerBandana)
		{
			SetNodeMaterial(character, nodes.BandanaPlayer, bandanaMaterials[0]);
		}
		
		if(hasBanditBandana)
		{
			SetNodeMaterial(character, nodes.BandanaBandit, bandanaMaterials[0]);
		}
	}
	
	protected void SetupHair(GameObject character, Character characterComp)
	{
		// The mesh node is hidden when the class wears pool hair or none.
		SetNodeVisible(character, nodes.Hair, hasHairMesh);
		
		if(hairMaterials == null || hairMaterials.Count == 0)
		{
			return;
		}
		
		if(hasHairMesh)
		{
			SetNodeMaterial(character, nodes.Hair, hairMaterials[0]);
			return;
		}
		
		GameObject hair = HairManager.Instance.GetUnusedHair();
		// With the pool empty the character simply gets no hair.
		if(hair != null)
		{
			AttachToHead(hair, characterComp);
			hair.renderer.sharedMaterial = hairMaterials[0];
			hair.GetComponent<HairReleaser>().owner = character;
			// Switched on only after it is parented, given its material and its owner.
			hair.SetActiveRecursively(true);
		}
	}
	
	protected void SetupMustache(GameObject character, Character characterComp)
	{
		if(!hasMustache)
		{
			return;
		}
		
		GameObject mustache = MustacheManager.Instance.GetUnusedMustache();
		if(mustache != null)
		{
			AttachToHead(mustache, characterComp);
			// Without mustache materials the pooled mustache keeps the material it already has.
			if(mustacheMaterials != null && mustacheMaterials.Count > 0)
			{
				mustache.renderer.sharedMaterial = mustacheMaterials[0];
			}
			mustache.GetComponent<MustacheReleaser>().owner = character;
			mustache.SetActiveRecursively(true);
		}
	}
	
	protected void SetupHat(Character characterComp)
	{
		if(hatMaterials == null || hatMaterials.Count == 0)
		{
			return;
		}
		
		GameObject hat = HatManager.Instance.GetUnusedHat(characterComp.characterClass);
		if(hat != null)
		{
			hat.transform.parent = characterComp.hatAnchorBoneTr;
			
			// hardcoded pos (the same as the player's hat)
			hat.transform.localPosition = new Vector3( -0.01629536f, 0.006287969f, 0);
			hat.transform.localRotation = Quaternion.Euler(12.68846f, 270, 180);
			
			hat.renderer.sharedMaterial = hatMaterials[NextHatIndex()];
			hat.SetActiveRecursively(true);
		}
	}
	#endregion
	
	#region Utilities
	// the material of this instance in the list, or the fallback when the class has none
	protected Material PickMaterial(List<Material> materials, Material fallback)
	{
		if(materials == null || materials.Count == 0)
		{
			return fallback;
		}
		
		// Example: instance 4 and a 3-material list give materials[1].
		return materials[instancesSkinIndex % materials.Count];
	}
	
	protected void AttachToHead(GameObject item, Character characterComp)
	{
		item.transform.parent = characterComp.hatAnchorBoneTr;
		item.transform.localPosition = Vector3.zero;
		item.transform.localRotation = Quaternion.identity;
	}
	
	protected void SetNodeMaterial(GameObject character, string node, Material material)
	{
		if(node == string.Empty)
		{
			return;
		}
		
		// A non-empty path that names no child makes Find return null, and this line throws.
		character.transform.Find(node).gameObject.renderer.sharedMaterial = material;
	}
	
	protected void SetNodeVisible(GameObject character, string node, bool visible)
	{
		if(node == string.Empty)
		{
			return;
		}
		
		character.transform.Find(node).gameObject.renderer.enabled = visible;
	}
	#endregion
}
