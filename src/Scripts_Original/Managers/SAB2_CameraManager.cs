/*
 * Turns game events, received as Unity messages, into states of the FiniteStateMachine on the
 * camera object. Most handlers set camFsm.State directly. Slide, superRun, respawn and the return
 * to follow after sliding go through InterpolateToState, which parks the target in
 * InterpolateState and enters the interpolate state. Awake caches components from this object and
 * the Player-tagged object, but gameManager is only found in OnLevelStarted, so that has to run
 * before any slide trigger or respawn fade completes. isFinished and isOnGround hold back the
 * happy shot of a finished level until the player is on the ground.
 */
using UnityEngine;

public class SAB2_CameraManager : MonoBehaviour {
	
	public enum CamStates
	{
		follow,
		trick,
		happy,
		slideshow,
		slide,
		superRun,
		interpolate,
		respawn,
		finalScene
	}
	
	/// <summary>
	/// The cast assumes the FSM's integer state ids follow the enum's numbering, from follow = 0
	/// through finalScene = 8.
	/// </summary>
	public CamStates CamState
	{
		get{
			return (CamStates)camFsm.State;
		}
	}
	
	
	protected FiniteStateMachine camFsm;
	protected CameraInterpolator cameraInterpolator;
	protected SAB2_CameraStates cameraStates;
	protected SAB2_GameManager gameManager;
	protected PlayerKinematics kinematics;
	protected InterpolateState interpolateState; 
	protected PlayerSounds playerSounds;
	protected PlayerInputs playerInputs;
	
	protected bool isFinished;
	protected bool isOnGround;
	
	
	// Use this for initialization
	void Awake () {
		camFsm = gameObject.GetComponent<FiniteStateMachine>();
		cameraInterpolator = gameObject.GetComponent<CameraInterpolator>();
		interpolateState = gameObject.GetComponent<InterpolateState>();
		cameraStates = gameObject.GetComponent<SAB2_CameraStates>();
		
		kinematics = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerKinematics>();
		playerInputs = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInputs>();
		playerSounds = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSounds>();
	}
	
	void Start () 
	{
	}
	
	void OnLevelStarted () {
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnSlideShow()
	{
		camFsm.State = (int)CamStates.slideshow;
	}
	void OnTimeout()
	{
		isFinished = true;
		camFsm.State = (int)CamStates.happy;
	}
	/// <summary>
	/// If the player is already grounded, the happy state starts now and both flags clear;
	/// otherwise isFinished stays set and OnPlayerOnGround calls back here on landing.
	/// </summary>
	void OnFinished()
	{
		isFinished = true;
		if (isOnGround)
		{
			isOnGround = false;
			isFinished = false;
			camFsm.State = (int)CamStates.happy;
		}
	}
	
	void OnStartSlideShow()
	{
		cameraStates.SendMessage ("StartSlideShow");
	}
	
	void OnSlideTrigger()
	{
		if(gameManager.GameOverType == SAB2_GameManager.GameOverTypes.None)
		{
			InterpolateToState(CamStates.slide, 0.5f);
		}
	}
	void OnSlideTriggerFast()
	{
		if(gameManager.GameOverType == SAB2_GameManager.GameOverTypes.None)
		{
			InterpolateToState(CamStates.slide, 0.2f);
		}
	}
	
	void OnFollowCamera()
	{
		camFsm.State = (int)CamStates.follow;
	}
	void OnStartFinalScene()
	{
		camFsm.State = (int)CamStates.finalScene;
	}
	
	void OnFinalSceneFinished()
	{
		camFsm.State = (int)CamStates.happy;
	}
	
	void OnPianistIsDead()
	{
		Debug.Log("pianist dead into camera manager");
		camFsm.State = (int)CamStates.happy;
	}
	
	void OnGirlsGameOver()
	{
		camFsm.State = (int)CamStates.happy;
	}
	
	void OnPlayerDead()
	{
		camFsm.State = (int)CamStates.happy;	
	}
	
	void OnPlayerOnGround()
	{
		isOnGround = true;
		
		if (isFinished)
		{
			OnFinished();
			return;
		}
		
		// Leaving a slide, or an interpolation still heading into slide, resets the pivot and
		// eases back to follow over 0.5 seconds.
		if (camFsm.State == (int)CamStates.slide ||
			(camFsm.State == (int)CamStates.interpolate && interpolateState.NextStateId == (int)CamStates.slide))
		{
				base.gameObject.SendMessage("OnResetPivot");
				InterpolateToState(CamStates.follow, 0.5f);
		}
	}
	void OnSuperRunTrigger()
	{
		InterpolateToState(CamStates.superRun, 0.5f);
	}
	void OnEndSuperRun()
	{
		if (camFsm.State == (int)CamStates.superRun)
		{
			camFsm.State = (int)CamStates.follow;
		}
	}
	
	/// <summary>
	/// Assigns only when the state differs, so a call while already in the start state leaves the
	/// FSM untouched.
	/// </summary>
	void OnStartCamera()
	{
		if (camFsm.State != camFsm.startState)
		{
			camFsm.State = camFsm.startState;
		}
	}
	
	void OnSuperJump()
	{
	}
	
	void OnRespawnTrigger()
	{
		// Chain: fade out over 0.7 s, then onFadeOutCompleted moves the camera toward respawn in
		// 0.3 s, broadcasts OnRespawn and fades back in over 0.5 s.
		GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeOut, 0.7f, 
		() => onFadeOutCompleted()));
	}
	
	
	void onFadeOutCompleted () {
		if(gameManager.GameOverType == SAB2_GameManager.GameOverTypes.None)
		{
			InterpolateToState(CamStates.respawn, 0.3f);
		}
		
		LevelRoot.Instance.BroadcastMessage("OnRespawn");
		
		GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0.5f, null));
	}
	
	
	protected void InterpolateToState(CamStates camState, float interpolateInTime)
	{
		Debug.Log("INTERPOLATE TO STATE" + camState);
		
		// A running interpolation is first cut to its pending target, so that state is entered
		// before the new one is queued. For example, if a superRun trigger arrives midway toward
		// slide, the state is set to slide, then superRun is queued with 0.5 s.
		if (camFsm.State == (int)CamStates.interpolate)
			camFsm.State = interpolateState.NextStateId;
		
		interpolateState.NextStateId = (int)camState;
		interpolateState.InterpolateInTime = interpolateInTime;
		camFsm.State = (int)CamStates.interpolate;
	}
	
	
	public void StartInterpolation(CamStates camState, float interTime) {
		// The pose is read before the state changes, so the interpolator starts from the pose held
		// before the new state takes over.
		Vector3 position = gameObject.transform.position;
		Quaternion rotation = gameObject.transform.rotation;
		
		camFsm.State = (int)camState;
		
		cameraInterpolator.StartInterpolation(position, 
		                                      rotation, 
		                                      interTime);
		
		
		
	}
}
