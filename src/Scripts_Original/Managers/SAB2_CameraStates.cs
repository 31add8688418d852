/*
 * Holds the camera's per-state handlers, named On<State>CameraEnter/Exec/Exit and taking a time,
 * for the slideshow, idle and happy shots, plus a noise-offset builder and a cubic Bezier helper.
 * The slideshow handlers run the pre-game countdown, ending by sending StartGameplay to the game
 * manager and broadcasting OnFollowCamera. The happy handlers place the camera according to the
 * game-over reason and broadcast GoToReward after three seconds. References come from Awake, Start
 * and OnLevelStarted, so gameManager and soundsManager are null until the level has started.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAB2_CameraStates : MonoBehaviour {
	
	protected SAB2_GameManager gameManager;
	protected SAB2_SoundsManager soundsManager;
	protected GameObject interfaces;
	protected NPCsManager npcsManager;
	
	protected Camera cameraRef;
		
	protected float stateEnterTime = -1;
	
	protected int[] slideShowCameras;
	protected int slideShowIdx;
	
	protected GameObject player;
	
	protected bool canStart;
	
	protected bool interfacePlayPressed;
	
	protected float startRotationX;
	protected float startRotationY;
	
	protected bool cameraLocked;
	
	/// <summary>
	/// StartCameraNoise resets this to 0.35, overriding any value sent through OnChangeNoiseFactor.
	/// </summary>
	protected float noiseFactor = 0.35f;
	protected bool noiseActive;
	protected List <Vector3> zoomNoiseMap;
	protected float zoomNoiseTime;
	protected int zoomNoiseIndex;
	
	protected bool actionTaken;
	protected bool actionTakenTwo;
	protected Transform prevTransform;
	protected Transform startTransform;
	
	
	protected Vector3 prevIdlePosition;
	protected Quaternion prevIdleRotation;
	protected Transform secondCameraTransform;
	protected Quaternion	prevTargetRotation;	
	
	protected float maxFov = 47f;
	protected float minFov = 44.5f;
	
	protected float happyX;
	
	public Vector3 happySourceOffset = Vector3.zero;
	public Vector3 happyTargetOffset = Vector3.zero;
	
	private Animation slideShowRefAnim;	

	protected float slideShowEnterTime = - 1;
	
	protected float	nextActionTime;
	
	void OnChangeNoiseFactor(float newNoiseFactor)
	{
		noiseFactor = newNoiseFactor;
	}
	
	
	/// <summary>
	/// Builds 40 offsets: ten groups of three random XY vectors, each group followed by the
	/// negation of its sum. Every four consecutive entries therefore add up to zero and the path
	/// returns to its start.
	/// </summary>
	void StartCameraNoise()
	{
		noiseActive = true;
		
		noiseFactor = 0.35f;
		
		zoomNoiseMap.Clear();
		
		Vector3 total = new Vector3(0,0,0);
		for(int i=0; i<30; ++i)
		{
			if(i > 0 && (i%3==0))
			{
				zoomNoiseMap.Add(-total);
				
				total = new Vector3(0,0,0);	
			}
			
			Vector3 rndNoise = Random.onUnitSphere;
			rndNoise.z = 0;
			rndNoise.Normalize();
			// The direction lies in the XY plane and is scaled by Random.Range(0, 100) * 0.01,
			// giving a length from 0 to 1; a draw of 40, for instance, gives length 0.4.
			rndNoise = rndNoise*Random.Range(0f, 100f)*0.01f;
			
			zoomNoiseMap.Add(rndNoise);
			
			total += rndNoise;
		}
		
		zoomNoiseMap.Add(-total);
		
		zoomNoiseTime = 0;
		zoomNoiseIndex = 0;
	}
	
	void StopCameraNoise()
	{
		noiseActive = false;	
	}
	
	
	void OnReset()
	{
		animation.Stop();
		
		stateEnterTime = -1;
		prevTransform = startTransform;
		
		Screen.showCursor = true;
	}
	
	void SetSecondCameraTransform(Transform newTransform)
	{
		secondCameraTransform = newTransform;
	}
	
	void OnInterfacePlayPressed()
	{
		interfacePlayPressed = true;
	}
	
	void LockCamera()
	{
		cameraLocked = true;
	}
	
	void UnlockCamera()
	{
		cameraLocked = false;
	}
	
	
	float MyCube(float num)
	{
		return num*num*num;	
	}
		
	/// <summary>
	/// Cubic Bezier through control points a to d: t = 0 returns a, t = 1 returns d, and t = 0.5
	/// weights them 1/8, 3/8, 3/8, 1/8.
	/// </summary>
	Vector3 CubicInt(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
	{
	  float s = 1.0f - t;

	  return a * MyCube(s) + b * 3.0f * s * s * t + c * 3.0f * t * t * s + d *MyCube(t);
	}
	
	void StartSlideShow()
	{
		canStart = true;
	}
	
	public void OnSlideshowCameraEnter(float time)
	{
		stateEnterTime = time;
		
		nextActionTime = -1;
		
		actionTaken = false;
		actionTakenTwo = false;
	}
	
	
	public void OnSlideshowCameraExec(float time)	
	{
		// Nothing happens until StartSlideShow sets canStart, and the countdown freezes while the
		// master time source is paused.
		if (!canStart || TimeManager.Instance.MasterSource.IsPaused)
			return;
		
		float curTime = TimeManager.Instance.MasterSource.TotalTime;
		if (Input.GetKeyDown("space") || interfacePlayPressed)
		{	
			// A press only counts once: nextActionTime goes positive here and is not negative
			// again until Go, and no press counts while the interface shows its start page.
			if(nextActionTime < 0.0f  &&  (interfaces.GetComponent<SAB2_Interface>().State != SAB2_Interface.StartPage))
			{
				interfaces.SendMessage("RemovePopup");
				nextActionTime = curTime + 0.15f;
			}
		}

		
		// Every level except level_3, level_4 and level_6 shows defeat info once before Ready;
		// those three skip straight to Ready by marking the step done.
		bool defeatInfoPending =  Application.loadedLevelName != "level_3" && Application.loadedLevelName != "level_4" && Application.loadedLevelName != "level_6";
		defeatInfoPending = defeatInfoPending && !actionTakenTwo;
		if(defeatInfoPending)
		{
			if (curTime > nextActionTime  &&  nextActionTime > 0.0f)
			{
				Debug.Log("INFO!!!!!!!");
				nextActionTime = curTime + 1.5f;
				interfaces.SendMessage("OnDefeatInfo");
				
				actionTakenTwo = true;
			}
		}
		else
		{
			actionTakenTwo = true;
		}
		
		// Timeline for a press at t = 10 on a level with defeat info: info at about 10.15, Ready
		// at about 11.65, Go at about 12.85. Without defeat info, Ready comes at 10.15 and Go at
		// 11.35.
		if (curTime  > nextActionTime && !actionTaken && nextActionTime > 0.0f && actionTakenTwo)
		{
			Debug.Log("READY?");
			interfaces.SendMessage("OnReady");
			soundsManager.SendMessage("PlayGeneralGameSound", SAB2_SoundsManager.GeneralGameSounds.ready);
			nextActionTime = curTime + 1.2f;
			actionTaken = true;	
		}
		if (curTime > nextActionTime  && actionTaken)
		{
			Debug.Log("BRAWL!");
			interfaces.SendMessage("OnGo");
			soundsManager.SendMessage("PlayGeneralGameSound", SAB2_SoundsManager.GeneralGameSounds.go);
			nextActionTime = -1;
			gameManager.SendMessage("StartGameplay");
			
			LevelRoot.Instance.BroadcastMessage("OnFollowCamera");
		}
	}
	
	
	public void OnSlideshowCameraExit(float time)
	{
		interfacePlayPressed = false;
	}
	
	
	public void OnIdleCameraEnter(float time)
	{
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	
	public void OnIdleCameraExec(float time)
	{
	}
	
	
	public void OnIdleCameraExit(float time)
	{
	}
	
	
	public void OnHappyCameraEnter(float time)
	{
		Debug.Log("Happy enter" + gameManager.GameOverType);
		actionTaken = false;
		stateEnterTime = time;
		
		
		// Each game-over reason sends its own interface message. Finished aims at a point 1.2
		// units above the player; PianistDead and GirlsDead snap to named scene objects, with the
		// girls one chosen by npcsManager.girlsExitLeft.
		if (gameManager.GameOverType == SAB2_GameManager.GameOverTypes.Finished)
		{
			interfaces.SendMessage("OnFinishGood");
			player.SendMessage("OnPlayerHappy");
			
			Vector3 offset = new Vector3(0f, 1.2f, 0f);
			transform.LookAt(player.transform.position + offset, Vector3.up);
		}
		
		if (gameManager.GameOverType == SAB2_GameManager.GameOverTypes.PianistDead)
		{
			interfaces.SendMessage("OnFinishPianistDead");
			
			GameObject finishTr = GameObject.Find("PianistDeadCameraTr");
			transform.position = finishTr.transform.position;
			transform.rotation = finishTr.transform.rotation;
		}
		
		if (gameManager.GameOverType == SAB2_GameManager.GameOverTypes.GirlsDead)
		{
			interfaces.SendMessage("OnFinishGirlsDead");
			
			GameObject finishTr;
			if (npcsManager.girlsExitLeft)
			{
				finishTr = GameObject.Find("GirlsDeadLeftCameraTr");
			}
			else
			{
				finishTr = GameObject.Find("GirlsDeadRightCameraTr");
			}
			transform.position = finishTr.transform.position;
			transform.rotation = finishTr.transform.rotation;
		}
		
		if (gameManager.GameOverType == SAB2_GameManager.GameOverTypes.PlayerDead)
		{
			interfaces.SendMessage("OnFinishPlayerDead");
		}
		
		
		if (gameManager.GameOverType == SAB2_GameManager.GameOverTypes.Timeout)
		{
			interfaces.SendMessage("OnFinishTimeout");
		}
		
		// GameOver is false for Finished and None, so only the losing reasons play the negative
		// jingle.
		if(gameManager.GameOver)
		{
			soundsManager.SendMessage("PlayNegJingle");
		}
	}
	
	
	public void OnHappyCameraExec(float time)
	{
		float curTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// Fires once, three seconds after enter; the positive stateEnterTime check keeps it idle
		// after OnReset sets -1.
		if (curTime - stateEnterTime > 3f && !actionTaken && stateEnterTime > 0.0f)
		{
			actionTaken = true;
			
			LevelRoot.Instance.BroadcastMessage("GoToReward");
		}
	}
	
	
	public void OnHappyCameraExit(float time)
	{
		Debug.Log("happy cam exit");
	}
	
	void Awake () {
		cameraRef = gameObject.GetComponent<Camera>();
		
		slideShowRefAnim = GameObject.FindGameObjectWithTag("SlideshowRef").GetComponent<Animation>();
	
		startRotationX = transform.localEulerAngles.x;
		startRotationY = transform.localEulerAngles.y;
		
		zoomNoiseMap = new List<Vector3>();
		
		prevIdlePosition = transform.position;
		prevIdleRotation = transform.rotation;
	}
	
	void Start () 
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface");
		player = GameObject.FindGameObjectWithTag("Player");
		npcsManager = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<NPCsManager>();
	}
	
	void OnLevelStarted() {
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_SoundsManager>();

	}
}
