/*
 * Keeps a fixed pool of inactive hair objects made from one prefab and hands them out on request.
 * Awake registers the single instance and fills the pool, and GetUnusedHair marks the first free
 * entry taken. A HairReleaser on each hair sends OnHairReleased when its owner finishes blinking;
 * the release waits for the end of the frame before the entry is freed, unparented and
 * deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALTETEC.Core;

[AddComponentMenu ("SaloonBrawl_2/Pools/HairManager")]
public class HairManager : MonoBehaviour
{
	public GameObject HairPrefab;
	public int poolDimension;
	protected HairPool pool;
	
	protected ObjectsManager objectsManager;
	
	//Required for Singleton Pattern
	protected static HairManager instance = null;
	public static HairManager Instance
	{
		get
		{
			return instance;
		}
	}

	#region Initialization
	public void Awake()
	{
		// A second HairManager fails this check, since Instance holds only one.
		Asserts.Assert(null == instance);
		instance = this;
		
		objectsManager = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>();
		
		InitializePool();
	}

	protected void InitializePool()
	{
		// With no prefab or a size of zero or less, pool stays null and every request returns
		// null.
		if(poolDimension <= 0 || !IsPrefabAvailable())
		{
			pool = null;
			return;
		}
		
		pool = new HairPool(poolDimension);
		
		for (int i=0; i<poolDimension; i++)
		{
			pool.Add(InstantiateHair());
		}		
	}

	protected bool IsPrefabAvailable()
	{
		return (null != HairPrefab);
	}	

	protected GameObject InstantiateHair()
	{
		GameObject newHair = Instantiate(HairPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// The releaser added here is what later routes the hair back to this manager.
		newHair.AddComponent<HairReleaser>();
		newHair.SetActiveRecursively(false);
		return newHair;
	}
	#endregion
	
	#region Classes	
	protected class HairPool
	{
		public List<HairPoolObject> pool;
		
		public HairPool(int poolDim)
		{
			pool = new List<HairPoolObject>(poolDim);
		}
		
		public void Add(GameObject go)
		{
			pool.Add(new HairPoolObject(go));
		}
		
		/// <summary>
		/// A linear scan that returns the first free entry, so when all entries are taken the
		/// caller gets null and no new hair is made.
		/// </summary>
		public GameObject GetFree()
		{
			foreach(HairPoolObject poolObj in pool)
			{
				if(true == poolObj.isFree)
				{
					poolObj.isFree = false;
					return poolObj.Object;
				}
			}
			
			return null;
		}
		
		public void SetFree(GameObject freedObj)
		{
			foreach(HairPoolObject poolObj in pool)
			{
				if(poolObj.Object == freedObj)
				{
					poolObj.isFree = true;
					break;
				}
			}
		}
	}
	
	protected class HairPoolObject
	{
		GameObject gameObject;
		public bool isFree;
		
		public HairPoolObject(GameObject go)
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
	public GameObject GetUnusedHair()
	{
		if(pool == null) return null;
		
		return pool.GetFree();
	}
	
	protected void OnHairReleased(GameObject hair)
	{
		StartCoroutine(ReleaseHairOnNextFrame(hair));
	}
	
	protected IEnumerator ReleaseHairOnNextFrame(GameObject hair)
	{
		// The hair stays where it is, still active and parented, until the end of the current
		// frame.
		yield return new WaitForEndOfFrame();
		ReleaseHair(hair);
	}
	
	protected void ReleaseHair(GameObject hair)
	{
		if(pool == null) return;

		pool.SetFree(hair);
		hair.transform.parent = null; 
		LogPoolStatus();
		hair.SetActiveRecursively(false);
	}

	protected void LogPoolStatus()
	{
		int poolSize = pool.pool.Count;
		int unusedCount = 0;
		int usedCount = 0;
		for (var i = 0; i < pool.pool.Count; i++) 
		{
			if (pool.pool[i].isFree) 
			{
				unusedCount++;
			} 
			else 
			{
				usedCount++;
			}
		}
	}
	#endregion
}
