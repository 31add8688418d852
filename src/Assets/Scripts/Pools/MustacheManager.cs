/*
 * Keeps a fixed pool of inactive mustache objects built from a prefab at startup, hands out free
 * ones on request, and takes them back one end-of-frame after a release message arrives. Awake
 * sets the single static instance and builds the pool. If the count is not positive or no prefab
 * is set, the pool stays null and every request returns null. Each pooled object gets a
 * MustacheReleaser, which sends OnMustacheReleased back here. The release coroutine then marks the
 * entry free, unparents it and deactivates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("SaloonBrawl_2/Pools/MustacheManager")]
public class MustacheManager : MonoBehaviour {

  public GameObject MustachePrefab;
  public int numMustaches;


  //
  // Instance part
  //

  protected static MustacheManager instance = null;

  public static MustacheManager Instance {
    get {
      return instance;
    }
  }

  public void Awake() {
    // A second manager in the scene fails this assert, because Instance can only point at one.
    DALTETEC.Core.Asserts.Assert(null == instance);
    instance = this;
    objectsManager = GameObject.FindGameObjectWithTag("ObjectsManager").GetComponent<ObjectsManager>();
    InitializePool();
  }

  protected void InitializePool() {
    if ((0 >= numMustaches) || !IsPrefabAvailable())
      pool = null;
    else
      pool = new MustachePool(numMustaches);
    if (null == pool)
      return;
    for (int i = 0; i < numMustaches; i++) {
      pool.Add(InstantiateMustache());
    }
  }

  protected bool IsPrefabAvailable() {
    return (null != MustachePrefab);
  }

  protected GameObject InstantiateMustache() {
    GameObject go = (GameObject)Instantiate(MustachePrefab, Vector3.zero, Quaternion.identity);
    go.AddComponent<MustacheReleaser>();

    go.SetActiveRecursively(false);
    return go;
  }

  protected class MustachePool {
    public List<MustachePoolObject> pool;

    public MustachePool(int poolDim) {
      pool = new List<MustachePoolObject>(poolDim);
    }

    public void Add(GameObject go) {
      pool.Add(new MustachePoolObject(go));
    }

    /// <summary>
    /// Scans in insertion order, claims the first free entry and returns it. When all entries are
    /// taken it returns null, so the pool never grows past numMustaches.
    /// </summary>
    public GameObject GetFree()
    {
      foreach (MustachePoolObject poolObject in pool) {
        if (poolObject.isFree) {
          poolObject.isFree = false;
          return poolObject.Object;
        }
      }
      return null;
    }

    /// <summary>
    /// Matches entries by reference. An object that was never added to this pool changes nothing.
    /// </summary>
    public void SetFree(GameObject freedObj)
    {
      foreach (MustachePoolObject poolObject in pool) {
        if (poolObject.Object == freedObj) {
          poolObject.isFree = true;
          break;
        }
      }
    }
  }

  public GameObject GetUnusedMustache() {
    if (null == pool)
      return null;
    return pool.GetFree();
  }

  protected void OnMustacheReleased(GameObject mustache) {
    StartCoroutine(ReleaseMustacheOnNextFrame(mustache));
  }

  protected IEnumerator ReleaseMustacheOnNextFrame(GameObject mustache) {
      // Freeing is delayed to the end of the current frame, so the mustache stays attached and
      // active until then.
      yield return new WaitForEndOfFrame();
      ReleaseMustache(mustache);
  }

  protected void ReleaseMustache(GameObject mustache) {
    if (null == pool)
      return;
    pool.SetFree(mustache);
    mustache.transform.parent = null;
    mustache.SetActiveRecursively(false);
  }

  protected class MustachePoolObject {
    private GameObject gameObject;
    public bool isFree;

    public MustachePoolObject(GameObject go) {
      gameObject = go;
      isFree = true;
    }

    public GameObject Object {
      get {
        return gameObject;
      }
    }
  }

  protected MustachePool pool;
  protected ObjectsManager objectsManager;
}
