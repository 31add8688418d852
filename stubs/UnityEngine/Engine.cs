// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. The frame loop, the scene, script messages, coroutines and loading.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static List<GameObject> loading;
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), Receivers> methodCache = new Dictionary<(Type, string), Receivers>();

		// One frame: Start, FixedUpdate, triggers, Update, engine components, LateUpdate, coroutines (end of frame), destroys.
		public static void Step(float dt)
		{
			Time.Advance(dt);
			Application.UpdateLoad();
			RunStart();
			// FixedUpdate runs exactly once per step, with the frame's own time. Unity runs it
			// zero or more times per frame on a fixed timestep.
			Run("FixedUpdate");
			Physics.UpdateTriggers();
			Run("Update");
			RunEngineUpdate(Time.deltaTime);
			Run("LateUpdate");
			ResumeCoroutines();
			RunDestroys();
			Input.EndFrame();
		}

		// Drops every object and the frame state (tests run the game many times in one process).
		public static void Reset()
		{
			foreach (GameObject go in Objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			Objects.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			loading = null;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Physics.Reset();
		}

		// Builds a scene: the objects made by build get Awake and OnEnable only once it returns, like a scene load.
		public static void Load(Action build)
		{
			List<GameObject> created = loading = new List<GameObject>();
			build();
			loading = null;
			foreach (GameObject go in created)
				go.asleep = false;
			foreach (GameObject go in created)
				WakeObject(go);
		}

		internal static void Register(GameObject go)
		{
			Objects.Add(go);
			if (loading != null)
			{
				go.asleep = true;
				loading.Add(go);
			}
		}

		// A hierarchy made outside a load (Instantiate) comes alive at once.
		internal static void Wake(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			root.CollectHierarchy(all, true);
			foreach (GameObject go in all)
				go.asleep = false;
			foreach (GameObject go in all)
				WakeObject(go);
		}

		static void WakeObject(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (go.destroyed || !go.activeSelf || go.asleep)
					return;
				if (!c.destroyed)
					Activate(c);
			}
		}

		// Awake once, then OnEnable if the component is enabled.
		internal static void Activate(Component c)
		{
			GameObject go = c.gameObject;
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if (c.destroyed || go.destroyed || !go.activeSelf)
				return;
			if (c.IsEnabled && !c.enableCalled)
			{
				c.enableCalled = true;
				Call(c, "OnEnable");
			}
		}

		static void Deactivate(Component c)
		{
			if (c.enableCalled)
			{
				c.enableCalled = false;
				Call(c, "OnDisable");
			}
		}

		// The flags change first, then the callbacks run object by object.
		internal static void SetActive(List<GameObject> list, bool value)
		{
			List<GameObject> changed = new List<GameObject>();
			foreach (GameObject go in list)
			{
				if (go.destroyed || go.activeSelf == value)
					continue;
				go.activeSelf = value;
				changed.Add(go);
			}
			foreach (GameObject go in changed)
			{
				if (go.asleep || go.destroyed || go.activeSelf != value)
					continue;
				if (value)
				{
					WakeObject(go);
				}
				else
				{
					foreach (Component c in go.components.ToArray())
					{
						StopCoroutines(c);
						Deactivate(c);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			GameObject go = b.gameObject;
			if ((object)go == null || go.destroyed || b.destroyed || go.asleep || !go.activeSelf || !b.awoken)
				return;
			if (b.enabled)
				Activate(b);
			else
				Deactivate(b);
		}

		static void RunStart()
		{
			foreach (GameObject go in Objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (go.destroyed || !go.activeSelf || go.asleep)
						break;
					if (c.destroyed || c.started || !c.enableCalled)
						continue;
					c.started = true;
					Call(c, "Start");
				}
			}
		}

		static void Run(string message)
		{
			foreach (GameObject go in Objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (go.destroyed || !go.activeSelf || go.asleep)
						break;
					if (!c.destroyed && c.started && c.enableCalled)
						Call(c, message);
				}
			}
		}

		static void RunEngineUpdate(float dt)
		{
			foreach (GameObject go in Objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (go.destroyed || !go.activeSelf || go.asleep)
						break;
					if (c.destroyed || !c.enableCalled)
						continue;
					try
					{
						c.EngineUpdate(dt);
					}
					catch (Exception e)
					{
						LogException(e);
					}
				}
			}
		}

		// ---- script messages ----

		// The methods of that name a script class (or its base classes) declares, any visibility, with 0 or 1 parameter.
		sealed class Receivers
		{
			internal MethodInfo none;
			internal readonly List<MethodInfo> one = new List<MethodInfo>();
			internal readonly List<Type> oneType = new List<Type>();
		}

		static Receivers FindMethods(Type type, string name)
		{
			Receivers found;
			if (methodCache.TryGetValue((type, name), out found))
				return found;
			found = new Receivers();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 0 && found.none == null)
						found.none = m;
					else if (p.Length == 1)
					{
						found.one.Add(m);
						found.oneType.Add(p[0].ParameterType);
					}
				}
			}
			if (found.none == null && found.one.Count == 0)
				found = null;
			methodCache[(type, name)] = found;
			return found;
		}

		// A Unity message without argument (Awake, Start, Update...).
		static void Call(Component c, string message)
		{
			Receivers r = FindMethods(c.GetType(), message);
			if (r != null && r.none != null)
				Invoke(c, r.none, null);
		}

		static void Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				// The return value is dropped. A message method declared as IEnumerator (such as a
				// Start that yields) only builds its iterator, and none of its body runs. Unity
				// would start it as a coroutine.
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		// Script exceptions are logged with the script's part of their stack trace (the engine's own calls left out);
		// the frame goes on (Unity does).
		static void LogException(Exception e)
		{
			string text = e.GetType().FullName + ": " + e.Message;
			foreach (string line in (e.StackTrace ?? "").Split('\n'))
			{
				if (line.Contains("System.Reflection.") || line.Contains("UnityEngine.Engine."))
					break;
				text += "\n" + line.TrimEnd('\r');
			}
			Debug.LogError(text);
		}

		// SendMessage and co: every script of the objects that has the method gets it.
		internal static void Send(string kind, List<GameObject> targets, string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || !(c is MonoBehaviour))
						continue;
					Receivers r = FindMethods(c.GetType(), methodName);
					if (r == null)
						continue;
					received = true;
					MethodInfo fitting = null;
					for (int i = 0; hasValue && fitting == null && i < r.one.Count; i++)
						if (Fits(r.oneType[i], value))
							fitting = r.one[i];
					if (fitting != null)
						Invoke(c, fitting, new object[] { value });
					else if (r.none != null)
						Invoke(c, r.none, null);
					else if (!hasValue)
						Debug.LogError("Failed to call function " + methodName + " of class " + c.GetType().Name + "\nCalling function " + methodName + " with no parameters but the function requires 1.");
					else
						Debug.LogError("Failed to call function " + methodName + " of class " + c.GetType().Name + "\nCalling function " + methodName + " with a parameter of type " + (value == null ? "null" : value.GetType().Name) + " but the function requires " + r.oneType[0].Name + ".");
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(kind + " " + methodName + " has no receiver!");
		}

		static bool Fits(Type parameterType, object value)
		{
			if (value == null)
				return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
			return parameterType.IsInstanceOfType(value);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner))
					co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
					co.done = true;
			}
			catch (Exception e)
			{
				co.done = true;
				LogException(e);
			}
		}

		// At the end of the frame: the game's coroutines only yield WaitForEndOfFrame.
		static void ResumeCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || co.owner.gameObject.destroyed)
				{
					co.done = true;
					continue;
				}
				// Advance ignores what the routine yielded, so null, WaitForSeconds or anything
				// else resumes once per step here. Unity resumes null after Update and holds
				// WaitForSeconds for its time.
				Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float time)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
		}

		static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time);
			pendingDestroys.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due)
				DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
				DestroyGameObject(go);
			else
				DestroyComponent((Component)obj);
		}

		// OnDisable then OnDestroy on the whole hierarchy; the object leaves the scene and its parent.
		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			root.CollectHierarchy(all, true);
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components.ToArray())
				{
					StopCoroutines(c);
					Deactivate(c);
				}
			}
			foreach (GameObject go in all)
				foreach (Component c in go.components.ToArray())
					if (c.awoken && !c.destroyed)
						Call(c, "OnDestroy");
			foreach (GameObject go in all)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			root.transform.SetParentLocal(null);
			Objects.RemoveAll(go => go.destroyed);
		}

		static void DestroyComponent(Component c)
		{
			// A Transform is destroyed here like any other component, while Unity refuses with an
			// error and asks for the GameObject to be destroyed instead.
			StopCoroutines(c);
			Deactivate(c);
			if (c.awoken)
				Call(c, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
		}

		// Level change: every root object not kept by DontDestroyOnLoad goes, with its children.
		internal static void UnloadScene()
		{
			foreach (GameObject go in Objects.ToArray())
				if (!go.destroyed && (object)go.transform.parentTransform == null && !go.dontDestroyOnLoad)
					DestroyGameObject(go);
		}
	}
}
