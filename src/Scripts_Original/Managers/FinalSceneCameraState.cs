using UnityEngine;

// The camera's final scene state (CamStates.finalScene), on the MainCamera: when the last foe is down the camera
// holds on that moment for a short while, then the level hears "OnFinalSceneFinished" (the camera manager goes on
// to the happy camera).
public class FinalSceneCameraState : MonoBehaviour {
	
	public float holdTime = 2.0f;
	
	protected float stateEnterTime = -1;
	protected bool actionTaken;
	
	
	public void OnFinalSceneCameraEnter(float time)
	{
		stateEnterTime = time;
		actionTaken = false;
	}
	
	public void OnFinalSceneCameraExec(float time)
	{
		if (time - stateEnterTime > holdTime && !actionTaken)
		{
			actionTaken = true;
			
			LevelRoot.Instance.BroadcastMessage("OnFinalSceneFinished");
		}
	}
}
