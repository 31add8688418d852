using UnityEngine;

// The camera's follow state (CamStates.follow), on the MainCamera: the camera keeps a fixed offset
// behind and above the player and looks at him.
public class FollowCameraState : MonoBehaviour {
	
	public Vector3 offset = new Vector3(0.0f, 5.5f, -7.5f);
	public Vector3 lookAtOffset = new Vector3(0.0f, 1.0f, 0.0f);
	
	protected Transform target;
	protected Vector3 pivot;
	
	
	void OnResetPivot()
	{
		pivot = target.position;
		PlaceCamera();
	}
	
	protected void PlaceCamera()
	{
		transform.position = pivot + offset;
		transform.LookAt(pivot + lookAtOffset, Vector3.up);
	}
	
	public void OnFollowCameraEnter(float time)
	{
		OnResetPivot();
	}
	
	public void OnFollowCameraExec(float time)
	{
		pivot = target.position;
		PlaceCamera();
	}
	
	void Awake()
	{
		target = GameObject.FindGameObjectWithTag("Player").transform;
		pivot = target.position;
	}
}
