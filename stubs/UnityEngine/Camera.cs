// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. A camera only projects points.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		// Pixels from the bottom left of the screen; z is the distance along the camera's forward axis.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = Screen.height * 0.5f;
			float f = h / (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = p.z != 0f ? p.z : 1e-6f;
			return new Vector3(Screen.width * 0.5f + p.x * f / z, h + p.y * f / z, p.z);
		}
	}
}
