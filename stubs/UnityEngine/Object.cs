// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Base of every engine object.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceID = 1;

		int instanceID = nextInstanceID++;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return (object)c != null ? c.gameObject.name : objectName; }
			set { Component c = this as Component; if ((object)c != null) c.gameObject.name = value; else objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Unity's fake null: a destroyed object compares equal to null.
		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return instanceID;
		}

		internal Object ShallowClone()
		{
			Object clone = (Object)MemberwiseClone();
			clone.instanceID = nextInstanceID++;
			return clone;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}

		/// <summary>
		/// Only a GameObject is accepted here, and a component fails the cast. Unity instead keeps
		/// the component's game object across loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject or a Component is copied. For any other Object the source stays
			// null and the copy fails, while Unity can instantiate any Object.
			GameObject source = original as GameObject;
			Component sourceComponent = original as Component;
			if ((object)sourceComponent != null)
				source = sourceComponent.gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			List<Component> clones = new List<Component>();
			GameObject root = CloneHierarchy(source, null, map, clones);
			root.name = source.name + "(Clone)";
			if (placed)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}

			foreach (Component clone in clones)
				RemapFields(clone, map);
			foreach (Component clone in clones)
				clone.AfterClone();

			Engine.Wake(root);
			return (object)sourceComponent != null ? map[sourceComponent] : root;
		}

		static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> clones)
		{
			GameObject go = new GameObject(source.name);
			go.asleep = true;
			go.activeSelf = source.activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;

			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.SetParentLocal(parent);
			// The clone's root has no parent: it takes the original's world pose.
			bool root = (object)parent == null;
			t.localPosition = root ? st.position : st.localPosition;
			t.localRotation = root ? st.rotation : st.localRotation;
			t.localScale = root ? st.lossyScale : st.localScale;

			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component clone = (Component)c.ShallowClone();
				clone.ResetForClone(go);
				go.components.Add(clone);
				map[c] = clone;
				clones.Add(clone);
			}
			foreach (Transform child in st.children)
				CloneHierarchy(child.gameObject, t, map, clones);
			return go;
		}

		// Fields that point into the original hierarchy are made to point into the clone.
		static void RemapFields(Component clone, Dictionary<Object, Object> map)
		{
			for (Type type = clone.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(clone);
					Object mapped;
					if (value is Object && map.TryGetValue((Object)value, out mapped))
						f.SetValue(clone, mapped);
				}
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.Objects)
			{
				// Only the object's own active flag is read, so a child of an inactive parent is
				// still found. Unity's search leaves out objects that are inactive in the
				// hierarchy.
				if (go.destroyed || !go.activeSelf)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return o.GetInstanceID(); }
		}
	}
}
