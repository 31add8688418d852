using UnityEngine;

// The camera's interpolate state (CamStates.interpolate), on the MainCamera: entering it switches at once to
// the next state and lets the CameraInterpolator blend the camera there.
public class InterpolateState : MonoBehaviour {
	
	protected int nextStateId;
	protected float interpolateInTime;
	
	protected SAB2_CameraManager cameraManager;
	
	public int NextStateId
	{
		get
		{
			return nextStateId;
		}
		set
		{
			nextStateId = value;
		}
	}
	
	public float InterpolateInTime
	{
		set
		{
			interpolateInTime = value;
		}
	}
	
	public void OnInterpolateCameraEnter(float time)
	{
		cameraManager.StartInterpolation((SAB2_CameraManager.CamStates)nextStateId, interpolateInTime);
	}
	
	void Awake()
	{
		cameraManager = gameObject.GetComponent<SAB2_CameraManager>();
	}
}
