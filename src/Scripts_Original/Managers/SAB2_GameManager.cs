/*
 * Keeps the level's game state, game-over reason, score and countdown. Awake caches the interface.
 * OnLevelStarted_Managers initializes LevelRoot, broadcasts OnLevelStarted and finds the camera,
 * player, path grid and sound components. NewSession then sets the timer, enters WaitStart and
 * starts the camera slideshow. StartGameplay, sent when the slideshow countdown ends, switches to
 * Running; Update then drains the timer and, on timeout, moves to HappySad and broadcasts
 * OnTimeout. Pianist, girls and final-scene events set their own game-over reason and HappySad
 * directly.
 */
using UnityEngine;

public class SAB2_GameManager : MonoBehaviour {
	
	public enum GameStates
	{
		WaitStart,
		Slideshow,
		Running,
		HappySad
	}
	
	public enum GameOverTypes
	{
		None,
		Timeout,
		PlayerDead,
		PianistDead,
		GirlsDead,
		Finished
	}
	
	protected int score;	
	
	protected bool firstFrame=true;
	protected bool hurryUpPlayed;
	
	protected SAB2_CameraManager cameraManager; 
	protected SAB2_Interface interfaces;
	protected FlyerManager flyerManager;
	protected SAB2_CameraStates cameraStates;
	protected SAB2_SoundsManager soundsManager;
	protected ObstacleGridComponent obstacleGridComponent;
	
	protected GameObject playerRef;
	
	protected GameStates gameState;
	protected float gameplayTime;
	
	protected GameOverTypes gameOverType;
	
	public bool girlsExitLeft;
	
	protected float startGameplayTime = -1;
	
	protected EffectsManager fxManager;
	
	public bool canProcede;
	
	protected float testGameplayTime;
	
	protected float testDeltaTime;
	
	public GameStates GameState
	{
		get
		{
			return gameState;
		}
	}
	
	public float GameplayTime
	{
		get	
		{
			return gameplayTime;	
		}
	}
	public GameOverTypes GameOverType
	{
		get	
		{
			return gameOverType;	
		}
		set	
		{
			gameOverType = value;
		}
	}
	
	public int Score
	{
		get	
		{
			return score;
		}
		set	
		{
			score = value;
		}
	}
	
	public float StartGameplayTime
	{
		get	
		{
			return startGameplayTime;
		}
	}
	
	public bool IsPianistLevel
	{
		get{	return (Application.loadedLevelName == "level_3");	}
	}
	
	public bool IsCannonLevel
	{
		get{	return (Application.loadedLevelName == "level_4");		}
	}
	
	public bool IsGirlLevel
	{
		get{    return (Application.loadedLevelName == "level_6");		}
	}
	
	public bool IsLevelIndoor
	{
		get{    return (Application.loadedLevelName == "level_3" || Application.loadedLevelName == "level_6");		}
	}
	
	/// <summary>
	/// Finished and None both count as not game over, so only the losing reasons make this true.
	/// </summary>
	public bool GameOver
	{
		get
		{
			return 	GameOverType == GameOverTypes.Timeout ||
					GameOverType == GameOverTypes.PlayerDead || 
					GameOverType == GameOverTypes.PianistDead || 
					GameOverType == GameOverTypes.GirlsDead;	
					
		}
	}
	
	void OnGUI()
	{
	}
	
	
	void OnBonusHit(Bonus.BonusObject hitBonus)
	{
		// Money adds 200 points and plays its effect; a med kit only plays its effect and leaves
		// the score untouched.
		switch(hitBonus.type)
		{
		case Bonus.BonusTypes.Money:
			AddToScore(200);
			fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Bonus_money, hitBonus.bonusObj.transform.position));
			break;
		case Bonus.BonusTypes.MedKit:
			fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(EffectsManager.FxType.Bnus_medKit, hitBonus.bonusObj.transform.position));
			break;
		}
	}
	
	void OnNotifyDeath(Character c)
	{
		
		// The player and the pianist score nothing; bosses and big bosses give 500, and any other
		// character gives 100.
		if(c.gameObject.tag != "Player" && !c.IsPianist)
		{
			if(c.IsABoss || c.IsBigBoss)
				AddToScore(500);
			else
				AddToScore(100);
		}
	}
	
	void OnPianistIsDead()
	{
		gameOverType = GameOverTypes.PianistDead;
		gameState = GameStates.HappySad;
	}
	
	void OnGirlsGameOver()
	{
		gameOverType = GameOverTypes.GirlsDead;
		gameState = GameStates.HappySad;
	}
	
	void OnStartFinalScene()
	{
		gameOverType = GameOverTypes.Finished;
		gameState = GameStates.HappySad;
	}
	
	void AddToScore(int scoreToAdd)
	{
		// Every change is pushed to the interface at once, so the score and its display stay in
		// step.
		score += scoreToAdd;
		
		
		interfaces.SendMessage("UpdateScore", score);
	}
	
	void CheatGamplayLittleTime()
	{
		gameplayTime = 3;
	}
	
	void CheatGamplayBigTime()
	{
		gameplayTime = 600;
	}
	
	void StartGameplay()
	{
		gameState = GameStates.Running;
		
		startGameplayTime = TimeManager.Instance.MasterSource.TotalTime;
		
		interfaces.SendMessage("HideShowIngame", true);
		LevelRoot.Instance.BroadcastMessage("OnStartGameplay", SendMessageOptions.DontRequireReceiver);
	}

	void InitializeSession()
	{
		// Every listed level gets 300 seconds and any other scene name gets 200; hurryUpPlayed is
		// cleared so the warning can sound again this session.
		switch(Application.loadedLevelName)
		{
			case "level_1": gameplayTime = 300;
				break;
			case "level_2": gameplayTime = 300;
				break;
			case "level_3": gameplayTime = 300;
				break;
			case "level_4": gameplayTime = 300;
				break;
			case "level_5": gameplayTime = 300;
				break;
			case "level_6": gameplayTime = 300;
				break;
			case "level_7": gameplayTime = 300;
				break;
			default: gameplayTime = 200;
				break;
		}
		
		hurryUpPlayed = false;
		LevelRoot.Instance.BroadcastMessage("OnInitSession", SendMessageOptions.DontRequireReceiver);
	}
	
	void NewSession()
	{
		InitializeSession();
		
		LevelRoot.Instance.BroadcastMessage("OnSlideShow");

		
		// WaitStart with no game-over reason keeps Update from counting down; after this, the
		// camera manager is told to start the slideshow and the obstacle grid is rasterized.
		gameState = GameStates.WaitStart;
		gameOverType = GameOverTypes.None;
		
		cameraManager.SendMessage("OnStartSlideShow");
		
		obstacleGridComponent.Rasterize();
	}
	
	void OnReset()
	{
		gameState = GameStates.WaitStart;
		
		SoundsManager.Instance.SendMessage("StopMusicSource");
		
		
		LevelRoot.Instance.BroadcastMessage("OnSlideShow");
		
		Start ();
	}
	
	/// <summary>
	/// WaitStart makes Update return before the countdown, which pauses the timer.
	/// </summary>
	void Freeze()
	{
		gameState = GameStates.WaitStart;
	}

	
	/// <summary>
	/// Only the reason changes and gameState is left as is, but the countdown stops because Update
	/// drains time only while the reason is None.
	/// </summary>
	void OnFinished()
	{
		gameOverType = GameOverTypes.Finished;
	}
	
	// Use this for initialization
	void Awake () {
		
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>();
		flyerManager = GameObject.FindGameObjectWithTag("Interface").GetComponent<FlyerManager>();
		
		fxManager = gameObject.GetComponent<EffectsManager>();
		
		// When the host check passes, canProcede starts false and Update returns at once until the
		// public flag is set true.
		if(MiniclipAPIManager.IsOnMiniclip())
			canProcede = false;
		else
			canProcede = true;
		
	}
	
	void OnLevelStarted_Managers(SAB2_Interface.StartLevelMessage message)
	{
		LevelRoot.Instance.Initialize();
		Debug.Log("GAME MAnAGER ONLEVEL STARTED" +message.goToStartPage + "interfaces");
		LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
		
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_CameraManager>();
		cameraStates = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_CameraStates>();
		playerRef = GameObject.FindGameObjectWithTag("Player");
		obstacleGridComponent = GameObject.FindGameObjectWithTag("PathGrid").GetComponent<ObstacleGridComponent>();
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_SoundsManager>();

	}
	
	void Start()
	{
	}
	
	
	
	// Update is called once per frame
	void Update () {
		if(!canProcede)
			return;
		
		float curTime = TimeManager.Instance.MasterSource.TotalTime;
		
		{
			// StartInterface is sent once, on the first frame in which Update gets past
			// canProcede.
			if (firstFrame == true)
			{		
				GameObject.FindGameObjectWithTag("Interface").SendMessage("StartInterface");
				firstFrame = false;
			}
		}
		
		if(gameState == GameStates.WaitStart)
			return;
		
		{
			// The timer runs only while there is no game-over reason and the camera is outside the
			// slideshow state.
			if(gameOverType == GameOverTypes.None && cameraManager.CamState != SAB2_CameraManager.CamStates.slideshow)
			{
				// calcola il tempo di quanto sta giocando
				gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
				

				testGameplayTime = gameplayTime;
				testDeltaTime =  TimeManager.Instance.MasterSource.DeltaTime;
				
				// Clamping keeps the timer from going negative after a large delta; for example,
				// 0.01 left and a 0.02 delta gives 0.
				gameplayTime = Mathf.Max(0, gameplayTime);
				
				// se il tempo di gioco supera quello massimo
				// vuol dire che hai perso !
				if(gameplayTime <= 0.0f )
				{
					Debug.Log("TIME OUT!!");
					gameOverType = GameOverTypes.Timeout;
					gameplayTime = 0;
				}
				
				
				// The hurry-up flyer appears once per session when 16 seconds or less remain,
				// centred horizontally at 15% of screen height, for example at (640, 108) on a
				// 1280 by 720 screen.
				if(gameplayTime <= 16 && !hurryUpPlayed)
				{
					flyerManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.HurryUp, "{ingame_hurryup}", (int)(Screen.width*0.5f), (int)(Screen.height*0.15f)));
					soundsManager.SendMessage("PlayGeneralGameSound", SAB2_SoundsManager.GeneralGameSounds.hurry_up);
					hurryUpPlayed = true;
				}
				
			}
		}
		
		if(gameOverType == GameOverTypes.Timeout)
		{
			// Only the Running state makes the switch, so OnTimeout is broadcast once per timeout.
			if(gameState == GameStates.Running)
			{
				Debug.Log("TIME OUT QUI");
				gameState = GameStates.HappySad;
				
				LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
			}
		}
	}	
}
