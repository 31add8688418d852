using UnityEngine;
using System.Collections.Generic;

namespace DALTETEC.Core
{
	// The persistent root: the boot scene's objects (Interface, GameManagers) are its children, and after each
	// level load it takes the level's root objects in, so its BroadcastMessage reaches everything.
	public class LevelRoot : MonoBehaviour
	{
		protected static LevelRoot instance;

		public static LevelRoot Instance { get { return instance; } }

		// its children when the boot scene was built: kept across levels
		protected List<Transform> persistentChildren = new List<Transform>();
		// root objects there before the level load: not the level's
		protected List<Transform> rootsBeforeLoad = new List<Transform>();

		protected void Awake()
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			foreach (Transform child in transform)
				persistentChildren.Add(child);

			RememberRoots();
		}

		protected void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		// the previous level goes before a new one is loaded
		protected void OnLoadNewLevel()
		{
			List<Transform> levelObjects = new List<Transform>();
			foreach (Transform child in transform)
			{
				if (!persistentChildren.Contains(child))
					levelObjects.Add(child);
			}

			foreach (Transform levelObject in levelObjects)
				Destroy(levelObject.gameObject);

			RememberRoots();
		}

		// after a level load: its root objects become children of this one
		public void Initialize()
		{
			foreach (Transform root in Roots())
			{
				if (root != transform && !rootsBeforeLoad.Contains(root))
					root.parent = transform;
			}
		}

		protected void RememberRoots()
		{
			rootsBeforeLoad = Roots();
		}

		protected List<Transform> Roots()
		{
			List<Transform> roots = new List<Transform>();
			foreach (Transform t in FindObjectsOfType(typeof(Transform)))
			{
				if (t.parent == null)
					roots.Add(t);
			}
			return roots;
		}
	}
}
