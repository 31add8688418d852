// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Components, behaviours and scripts.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;
		internal bool awoken, started, enableCalled;

		internal void Attach(GameObject go)
		{
			owner = go;
		}

		// A fresh copy made by Instantiate: it belongs to the new object and has run nothing yet.
		internal virtual void ResetForClone(GameObject go)
		{
			owner = go;
			destroyed = false;
			awoken = started = enableCalled = false;
		}

		// Engine components override this to copy the state they keep in lists of their own.
		protected internal virtual void AfterClone()
		{
		}

		// Per-frame hook of engine components (animation time, particles, audio).
		internal virtual void EngineUpdate(float dt)
		{
		}

		internal virtual bool IsEnabled
		{
			get { return true; }
		}

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public string tag
		{
			get { return owner.tag; }
		}

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }

		public Animation animation { get { return owner.animation; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		// Switching a behaviour runs OnEnable / OnDisable when its object is active.
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				Engine.EnabledChanged(this);
			}
		}

		internal override bool IsEnabled
		{
			get { return isEnabled; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine at once up to its first yield, then once per frame as it asks.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeSelf)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
	}
}
