// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Game objects with their components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool asleep;				// being built (scene load or clone): no callbacks yet
		internal bool dontDestroyOnLoad;
		Transform transformComponent;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			transformComponent = new Transform();
			transformComponent.Attach(this);
			components.Add(transformComponent);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		// Unity 3: the object's own flag; it does not look at the parents.
		public bool active
		{
			// This is only readable here, whereas Unity 3 also lets active be set.
			get { return activeSelf; }
		}

		public void SetActiveRecursively(bool state)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(all, true);
			Engine.SetActive(all, state);
		}

		internal void CollectHierarchy(List<GameObject> list, bool includeInactive)
		{
			if (includeInactive || activeSelf)
				list.Add(this);
			foreach (Transform child in transformComponent.children)
				child.gameObject.CollectHierarchy(list, includeInactive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if ((object)GetComponent(require.m_Type0) == null)
					AddComponent(require.m_Type0);

			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			components.Add(c);
			if (activeSelf && !asleep && !destroyed)
				Engine.Activate(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T)
					found.Add((T)c);
			return found.ToArray();
		}

		// Unity 3: this object and its descendants, active ones only unless asked.
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(all, includeInactive);
			List<T> found = new List<T>();
			foreach (GameObject go in all)
				found.AddRange(go.GetComponents<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName)
		{
			Engine.Send("SendMessage", new List<GameObject> { this }, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send("SendMessage", new List<GameObject> { this }, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.Send("SendMessage", new List<GameObject> { this }, methodName, value, true, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Engine.Send("SendMessage", new List<GameObject> { this }, methodName, null, false, options);
		}

		// Unity 3: only the active objects of the hierarchy get it.
		public void BroadcastMessage(string methodName)
		{
			Broadcast(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Broadcast(methodName, parameter, true, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Broadcast(methodName, parameter, true, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Broadcast(methodName, null, false, options);
		}

		void Broadcast(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(all, false);
			Engine.Send("BroadcastMessage", all, methodName, value, hasValue, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			Upwards(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			Upwards(methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			Upwards(methodName, value, true, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			Upwards(methodName, null, false, options);
		}

		void Upwards(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			List<GameObject> all = new List<GameObject>();
			for (Transform t = transformComponent; (object)t != null; t = t.parentTransform)
				all.Add(t.gameObject);
			Engine.Send("SendMessageUpwards", all, methodName, value, hasValue, options);
		}

		// An active object by name.
		public static GameObject Find(string name)
		{
			// Only whole names match here. Unity also resolves a path of names joined by '/',
			// which finds nothing here unless one object carries that exact name.
			foreach (GameObject go in Engine.Objects)
				if (!go.destroyed && go.activeSelf && go.name == name)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag just gives null here, unlike Unity, which throws for a tag that is
			// not defined.
			foreach (GameObject go in Engine.Objects)
				if (!go.destroyed && go.activeSelf && go.tag == tag)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.Objects)
				if (!go.destroyed && go.activeSelf && go.tag == tag)
					found.Add(go);
			return found.ToArray();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
