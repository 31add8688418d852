/*
 * Holds the materials that the character setuppers pick from, as fields set in the Inspector. Each
 * setupper constructor finds this component through the NPCsManager tag and copies the fields it
 * needs into its own lists. A field left unassigned is null, and it goes into the setupper's list
 * as null.
 */
using UnityEngine;

// The materials of the NPC classes, on the NPCsManager object; the setuppers read them.
public class MaterialRepository : MonoBehaviour
{
	// heads shared by cowboys, bandits and inmates
	public Material enemyHead_1_normal;
	/// <summary>
	/// CowboySetupper puts the _1 materials at index 0 and the _2 materials at index 1 of each mood
	/// list, so one index picks the same numbered head in every mood.
	/// </summary>
	public Material enemyHead_1_angry;
	public Material enemyHead_1_sad;
	public Material enemyHead_2_normal;
	public Material enemyHead_2_angry;
	public Material enemyHead_2_sad;
	
	// Cowboy
	public Material cowboySkin_1;
	/// <summary>
	/// CowboySetupper lists the four skins in this order. That count of four sizes the cowboy's
	/// shared skin index list.
	/// </summary>
	public Material cowboySkin_2;
	public Material cowboySkin_3;
	public Material cowboySkin_4;
	/// <summary>
	/// The two hats form the cowboy's hat list, at indices 0 and 1.
	/// </summary>
	public Material cowboyHat_1;
	public Material cowboyHat_2;
	/// <summary>
	/// The cowboy's only mustache material; the setupper sets hasMustache to true.
	/// </summary>
	public Material cowboyMustache;
	
	// Bandit
	public Material banditSkin;
	public Material banditHat;
	
	// Inmate
	public Material inmateSkin;
	public Material inmateHat;
	
	// Mexican and BigMexican
	public Material mexicanSkin_1;
	public Material mexicanSkin_2;
	public Material mexicanSkin_3;
	public Material mexicanSkin_4;
	public Material mexicanHead_normal;
	public Material mexicanHead_angry;
	public Material mexicanHead_sad;
	public Material mexicanHat_1;
	public Material mexicanHat_2;
	
	// Indian
	public Material indianSkin;
	/// <summary>
	/// IndianSetupper gives one head per mood, so each of its head lists holds one material.
	/// </summary>
	public Material indianHead_normal;
	public Material indianHead_angry;
	public Material indianHead_sad;
	public Material indianHat;
	/// <summary>
	/// Goes into IndianSetupper's hairMaterials, while hasHairMesh stays false.
	/// </summary>
	public Material indianHair;
	
	// Nordist
	public Material nordistSkin;
	public Material nordistHead_normal;
	public Material nordistHead_angry;
	public Material nordistHead_sad;
	public Material nordistHat;
	public Material soldierMustache;
	
	// Sudist
	public Material sudistSkin;
	public Material sudistHead_normal;
	public Material sudistHead_angry;
	public Material sudistHead_sad;
	public Material sudistHat;
	public Material sudistHair;
	
	// Pianist
	public Material pianistSkin;
	public Material pianistHead_normal;
	public Material pianistHead_sad;
	public Material pianistHat;
	
	// Girl
	public Material girlHead_normal;
	/// <summary>
	/// GirlSetupper uses only the normal and sad heads and leaves its angry list null.
	/// </summary>
	public Material girlHead_sad;
	public Material girlHat;
	
	// BossJailer
	public Material bossJailerSkin;
	public Material bossJailerHead_normal;
	public Material bossJailerHead_angry;
	public Material bossJailerHead_sad;
	public Material bossJailerHat;
	
	// BossIndian
	public Material bossIndianSkin;
	public Material bossIndianHead_normal;
	public Material bossIndianHead_angry;
	public Material bossIndianHead_sad;
	public Material bossIndianHat;
	
	// BossFinal
	public Material bossFinalSkin;
	public Material bossFinalHead_normal;
	public Material bossFinalHead_angry;
	public Material bossFinalHead_sad;
	public Material bossFinalHat;
}
