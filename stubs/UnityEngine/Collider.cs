// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Colliders as world boxes, no walls.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 point)
		{
			Vector3 a = min, b = max;
			return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
		}

		public bool Intersects(Bounds other)
		{
			Vector3 a = min, b = max, c = other.min, d = other.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}

		internal Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 a = min, b = max;
			return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z));
		}
	}

	// The world box: the transformed center, the local extents scaled (rotation is ignored for the extents).
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		protected Bounds WorldBounds(Vector3 center, Vector3 extents)
		{
			Vector3 s = transform.lossyScale;
			s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			return new Bounds(transform.TransformPoint(center), Vector3.Scale(extents, s) * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return WorldBounds(center, size * 0.5f); } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		/// <summary>
		/// Each axis scales the radius separately here, while Unity scales it by the largest
		/// absolute axis. For example, radius 0.5 with lossyScale (2, 1, 1) gives extents (1, 0.5,
		/// 0.5) here, but (1, 1, 1) in Unity.
		/// </summary>
		public override Bounds bounds { get { return WorldBounds(Vector3.zero, Vector3.one * radius); } }
	}

	public class ControllerColliderHit
	{
	}

	// Moves freely (the game clamps positions itself); the ground is the plane y = 0 under the object's origin.
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		Vector3 lastVelocity;

		public Vector3 velocity { get { return lastVelocity; } }

		public override Bounds bounds
		{
			get { return WorldBounds(center, new Vector3(radius, Mathf.Max(radius, height * 0.5f), radius)); }
		}

		/// <summary>
		/// Returns nothing here, whereas Unity's Move returns CollisionFlags.
		/// </summary>
		public void Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			Vector3 end = start + motion;
			if (motion.y <= 0f && end.y < 0f)
				end.y = 0f;
			transform.position = end;
			lastVelocity = Time.deltaTime > 0f ? (end - start) / Time.deltaTime : Vector3.zero;
		}
	}
}
