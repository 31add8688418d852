// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Physics queries over the colliders' world boxes.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
	}

	public struct LayerMask
	{
		// Unity's built-in layers and the user layers the game's scenes use.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null, "Waterposts" };

		public static int NameToLayer(string layerName)
		{
			return System.Array.IndexOf(names, layerName);
		}
	}

	public static class Physics
	{
		public const int AllLayers = -1;
		public const int DefaultRaycastLayers = ~(1 << 2);

		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Enabled colliders on active objects whose layer is in the mask.
		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && c.gameObject.active && (layerMask & (1 << c.gameObject.layer)) != 0)
					list.Add(c);
			}
			return list;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, DefaultRaycastLayers); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
				if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
					found.Add(c);
			return found.ToArray();
		}

		// The sphere's sweep against each box grown by the radius; boxes around the start are not hit.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return false;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				b.extents += Vector3.one * radius;
				float t;
				if (RayBox(origin, dir, b, out t) && t <= distance)
					return true;
			}
			return false;
		}

		// Slab test: the entry distance along dir.
		static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float t)
		{
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
			Vector3 bmin = b.min, bmax = b.max;
			float[] lo = { bmin.x, bmin.y, bmin.z }, hi = { bmax.x, bmax.y, bmax.z };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax)
					return false;
			}
			if (tmin < 0f)
				return false;
			t = tmin;
			return true;
		}

		// Nothing here collides.
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
		}

		// Each frame: trigger colliders against character controllers; both objects get OnTriggerEnter/OnTriggerExit.
		internal static void UpdateTriggers()
		{
			List<Collider> all = Colliders(AllLayers);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider t in all)
			{
				if (!t.isTrigger)
					continue;
				Bounds tb = t.bounds;
				foreach (Collider m in all)
					if (m is CharacterController && m.gameObject != t.gameObject && !now.Contains((m, t)) && tb.Intersects(m.bounds))
						now.Add((t, m));
			}
			foreach ((Collider, Collider) pair in touching)
				if (!now.Contains(pair) && Alive(pair.Item1) && Alive(pair.Item2))
					Send("OnTriggerExit", pair.Item1, pair.Item2);
			foreach ((Collider, Collider) pair in now)
				if (!touching.Contains(pair))
					Send("OnTriggerEnter", pair.Item1, pair.Item2);
			touching = now;
		}

		static bool Alive(Collider c)
		{
			return c != null && c.enabled && c.gameObject.active;
		}

		static void Send(string message, Collider trigger, Collider other)
		{
			if (trigger != null && other != null)
				trigger.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			if (trigger != null && other != null)
				other.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
		}

		// Forget the touching pairs (a new scene).
		internal static void Reset()
		{
			touching.Clear();
		}
	}
}
