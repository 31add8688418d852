/*
 * Keeps one pool of pre-made, inactive hats per character class and lends them out. Awake
 * registers the single instance and builds a pool for each of the fourteen classes from that
 * class's prefab and size, and GetUnusedHat takes the first free hat of a class. Each hat carries
 * a Hat component tagged with its class. When the hat lands, or receives
 * DeadCharacterFinishedBlinking, it sends HatOnGround, which finds the class's pool again, frees
 * the matching entry and deactivates the hat.
 */
using UnityEngine;
using System.Collections.Generic;
using DALTETEC.Core;

[AddComponentMenu ("SaloonBrawl_2/Pools/HatManager")]
public class HatManager : MonoBehaviour
{
	//Hat Prefabs
	public GameObject HatPrefabPlayer;
	public GameObject HatPrefabCowboy;
	public GameObject HatPrefabBandit;
	public GameObject HatPrefabInmate;
	public GameObject HatPrefabMexican;
	public GameObject HatPrefabBigMexican;
	public GameObject HatPrefabIndian;
	public GameObject HatPrefabSudist;
	public GameObject HatPrefabNordist;
	public GameObject HatPrefabGirl;
	public GameObject HatPrefabPianist;
	public GameObject HatPrefabBossJailer;
	public GameObject HatPrefabBossIndian;
	public GameObject HatPrefabBossFinal;
	
	//Hat pools size
	public int NumHatsPlayer;
	public int NumHatsCowboy;
	public int NumHatsBandit;
	public int NumHatsInmate;
	public int NumHatsMexican;
	public int NumHatsBigMexican;
	public int NumHatsIndian;
	public int NumHatsSudist;
	public int NumHatsNordist;
	public int NumHatsGirl;
	public int NumHatsPianist;
	public int NumHatsBossJailer;
	public int NumHatsBossIndian;
	public int NumHatsBossFinal;
	
	protected HatPool PoolHatsPlayer;
	protected HatPool PoolHatsCowboy;
	protected HatPool PoolHatsBandit;
	protected HatPool PoolHatsInmate;
	protected HatPool PoolHatsMexican;
	protected HatPool PoolHatsBigMexican;
	protected HatPool PoolHatsIndian;
	protected HatPool PoolHatsSudist;
	protected HatPool PoolHatsNordist;
	protected HatPool PoolHatsGirl;
	protected HatPool PoolHatsPianist;
	protected HatPool PoolHatsBossJailer;
	protected HatPool PoolHatsBossIndian;
	protected HatPool PoolHatsBossFinal;

	/// <summary>
	/// Holds an entry for every class set up in Awake, including classes whose pool is null.
	/// </summary>
	protected Dictionary<Character.CharacterClasses, HatPool> poolsDictionary;

	//Required for Singleton Pattern
	protected static HatManager instance = null;
	public static HatManager Instance
	{
		get
		{
			return instance;
		}
	}

	#region Initialization
	public void Awake()
	{
		// Only one HatManager may exist; Instance returns the one set here.
		Asserts.Assert(null == instance);
		instance = this;
		
		poolsDictionary = new Dictionary<Character.CharacterClasses, HatPool>();
		
		InitializePool(NumHatsPlayer, 		 Character.CharacterClasses.Player);
		InitializePool(NumHatsCowboy, 		 Character.CharacterClasses.Cowboy);
		InitializePool(NumHatsBandit, 		 Character.CharacterClasses.Bandit);
		InitializePool(NumHatsInmate, 		 Character.CharacterClasses.Inmate);
		InitializePool(NumHatsMexican, 		 Character.CharacterClasses.Mexican);
		InitializePool(NumHatsBigMexican, 	 Character.CharacterClasses.BigMexican);
		InitializePool(NumHatsIndian, 		 Character.CharacterClasses.Indian);
		InitializePool(NumHatsSudist, 		 Character.CharacterClasses.Sudist);
		InitializePool(NumHatsNordist, 		 Character.CharacterClasses.Nordist);
		InitializePool(NumHatsGirl, 		 Character.CharacterClasses.Girl);
		InitializePool(NumHatsPianist, 		 Character.CharacterClasses.Pianist);
		InitializePool(NumHatsBossJailer,	 Character.CharacterClasses.BossJailer);
		InitializePool(NumHatsBossIndian,	 Character.CharacterClasses.BossIndian);
		InitializePool(NumHatsBossFinal,	 Character.CharacterClasses.BossFinal);
	}

	/// <summary>
	/// Adds the class's entry even when CreatePool returned null; calling this twice for the same
	/// class would throw from Dictionary.Add.
	/// </summary>
	protected void InitializePool(int numHats, Character.CharacterClasses characterType)
	{
		HatPool createdPool = CreatePool(numHats, characterType);
		if(createdPool != null)
		{
			for (int i=0; i<numHats; i++)
			{
				// Every hat is created up front, so all numHats instances exist from Awake onward.
				createdPool.AddHat(InstatiateHat(characterType));
			}		
		}
		
		poolsDictionary.Add(characterType, createdPool);
	}
	
	protected HatPool CreatePool(int numHats, Character.CharacterClasses characterType)
	{
		// A size of zero or less, or a missing prefab, yields no pool, which later makes
		// GetUnusedHat return null for that class.
		if(numHats <= 0 || !IsHatPrefabAvailable(characterType))
		{
			return null;
		}
		
		return new HatPool(numHats);
	}
	
	protected bool IsHatPrefabAvailable(Character.CharacterClasses characterType)
	{
		return (null != CharacterTypeToHatPrefab(characterType));
	}	

	protected GameObject InstatiateHat(Character.CharacterClasses characterType)
	{
		GameObject newHat = Instantiate(CharacterTypeToHatPrefab(characterType), Vector3.zero, Quaternion.identity) as GameObject;
		newHat.AddComponent<Hat>();
		// The stored class lets HatOnGround find the right pool from the hat alone.
		newHat.GetComponent<Hat>().characterType = characterType;
		newHat.SetActiveRecursively(false);
		// Shadows are switched off only on the hat's own renderer.
		newHat.renderer.castShadows = false;
		newHat.renderer.receiveShadows = false;
		return newHat;
	}

	protected GameObject CharacterTypeToHatPrefab(Character.CharacterClasses type)
	{
		switch(type)
		{
			case Character.CharacterClasses.Player:			return HatPrefabPlayer;
			case Character.CharacterClasses.Cowboy:			return HatPrefabCowboy;
			case Character.CharacterClasses.Bandit:			return HatPrefabBandit;
			case Character.CharacterClasses.Inmate:			return HatPrefabInmate;
			case Character.CharacterClasses.Mexican:		return HatPrefabMexican;
			case Character.CharacterClasses.BigMexican:		return HatPrefabBigMexican;
			case Character.CharacterClasses.Indian:			return HatPrefabIndian;
			case Character.CharacterClasses.Sudist:			return HatPrefabSudist;
			case Character.CharacterClasses.Nordist:		return HatPrefabNordist;
			case Character.CharacterClasses.Girl:			return HatPrefabGirl;
			case Character.CharacterClasses.Pianist:		return HatPrefabPianist;
			case Character.CharacterClasses.BossJailer:		return HatPrefabBossJailer;
			case Character.CharacterClasses.BossIndian:		return HatPrefabBossIndian;
			case Character.CharacterClasses.BossFinal:		return HatPrefabBossFinal;
		}
		
		// Classes not listed get no prefab, so IsHatPrefabAvailable reports false and no pool is
		// made.
		return null;
	}
	#endregion
	
	#region Classes	
	protected class HatPool
	{
		public List<HatPoolObject> pool;
		
		public HatPool(int poolDim)
		{
			pool = new List<HatPoolObject>(poolDim);
		}
		
		public void AddHat(GameObject go)
		{
			pool.Add(new HatPoolObject(go));
		}
		
		/// <summary>
		/// A linear scan that marks and returns the first free hat; when every hat is out it
		/// returns null rather than growing the pool.
		/// </summary>
		public GameObject GetFreeHat()
		{
			foreach(HatPoolObject hatPoolObject in pool)
			{
				if(true == hatPoolObject.isFree)
				{
					hatPoolObject.isFree = false;
					return hatPoolObject.Object;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Only the first entry holding this object is freed; an object not in the pool changes
		/// nothing.
		/// </summary>
		public void SetFreeHat(GameObject freedHat)
		{
			foreach(HatPoolObject hatPoolObject in pool)
			{
				if(hatPoolObject.Object == freedHat)
				{
					hatPoolObject.isFree = true;
					break;
				}
			}
		}
	}
	
	protected class HatPoolObject
	{
		GameObject gameObject;
		public bool isFree;
		public HatPoolObject(GameObject go)
		{
			gameObject = go;
			isFree = true;
		}
		public GameObject Object
		{
			get
			{
				return gameObject;
			}
		}
	}
	#endregion
	
	#region Control
	public GameObject GetUnusedHat(Character.CharacterClasses type)
	{
		HatPool pool;
	
		// A class missing from the dictionary returns null, as does a class with a null pool or no
		// free hat.
		if(poolsDictionary.TryGetValue(type, out pool))
		{
			return GetUnusedHat(pool);
		}
		
		return null;
	}
	
	protected GameObject GetUnusedHat(HatPool pool)
	{
		if(pool == null) return null;
		
		return pool.GetFreeHat();
	}
	
	/// <summary>
	/// Called by name through SendMessage from Hat when it lands or gets
	/// DeadCharacterFinishedBlinking.
	/// </summary>
	protected void HatOnGround(GameObject hat)
	{
		Character.CharacterClasses hatType = hat.GetComponent<Hat>().characterType;
		
		HatPool pool;
		if(poolsDictionary.TryGetValue(hatType, out pool))
		{
			pool.SetFreeHat(hat);
		}
		
		// Deactivated even when no pool entry matched, so the hat leaves the scene either way.
		hat.SetActiveRecursively(false);
	}
	#endregion
}
