using UnityEngine;

// Blends the camera, on the MainCamera, from an old pose to the pose its current state gives it, over a time.
public class CameraInterpolator : MonoBehaviour {
	
	protected Vector3 fromPosition;
	protected Quaternion fromRotation;
	protected Vector3 toPosition;
	protected Quaternion toRotation;
	
	protected Vector3 blendedPosition;
	protected Quaternion blendedRotation;
	
	protected float startTime = -1;
	protected float duration;
	
	
	public void StartInterpolation(Vector3 position, Quaternion rotation, float secs)
	{
		// where the new state has put the camera
		toPosition = transform.position;
		toRotation = transform.rotation;
		
		fromPosition = position;
		fromRotation = rotation;
		duration = secs;
		startTime = TimeManager.Instance.MasterSource.TotalTime;
		
		transform.position = fromPosition;
		transform.rotation = fromRotation;
		blendedPosition = fromPosition;
		blendedRotation = fromRotation;
	}
	
	void LateUpdate()
	{
		if (startTime < 0)
			return;
		
		// a state that moves the camera each frame gives the new end pose; one that leaves it keeps the last
		if (transform.position != blendedPosition || transform.rotation != blendedRotation)
		{
			toPosition = transform.position;
			toRotation = transform.rotation;
		}
		
		float t = 1.0f;
		if (duration > 0.0f)
			t = Mathf.Clamp01((TimeManager.Instance.MasterSource.TotalTime - startTime) / duration);
		
		if (t >= 1.0f)
		{
			transform.position = toPosition;
			transform.rotation = toRotation;
			startTime = -1;
			return;
		}
		
		// ease in and out
		t = t * t * (3.0f - 2.0f * t);
		
		transform.position = Vector3.Lerp(fromPosition, toPosition, t);
		transform.rotation = Quaternion.Slerp(fromRotation, toRotation, t);
		blendedPosition = transform.position;
		blendedRotation = transform.rotation;
	}
}
