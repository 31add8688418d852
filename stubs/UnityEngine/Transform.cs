// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Position, rotation, scale and the parent/child tree.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the world pose (Unity does).
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// A parent that is the transform itself or one of its descendants is not checked,
				// unlike Unity, which refuses such a parent.
				if (ReferenceEquals(value, parentTransform))
					return;
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				SetParentLocal(value);
				position = p;
				rotation = r;
				Vector3 ps = (object)value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}

		internal void SetParentLocal(Transform newParent)
		{
			if ((object)parentTransform != null)
				parentTransform.children.RemoveAll(t => ReferenceEquals(t, this));
			parentTransform = newParent;
			if ((object)newParent != null)
				newParent.children.Add(this);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		public Vector3 position
		{
			get { return (object)parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
			set { localPosition = (object)parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform != null ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = (object)parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return (object)parentTransform != null ? parentTransform.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (object)parentTransform != null ? parentTransform.InverseTransformPoint(point) : point;
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		// Unity 3's old call: the axis is in local space, the angle in radians.
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 1e-10f)
				rotation = Quaternion.LookRotation(direction, worldUp);
		}

		// A child by path ("a/b/c"), inactive ones included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}
	}
}
