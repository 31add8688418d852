/*
 * Runs the game's Flash-style user interface as a finite state machine whose states are the
 * loading screen, start page, in-game HUD, and the normal, negative and final reward pages.
 * StartInterface loads saved progress, finds the managers by tag, registers each state's enter,
 * exec and exit callbacks, and enters the start page. StartLevel stores a StartLevelMessage and
 * switches to Loading, whose coroutine streams the scene and then moves to the start page or the
 * HUD. Gameplay events reach the HUD through private handlers, and in-game popups sit on a stack
 * that pauses the master time source for non-tutorial pages. Reward pages compute the running
 * score and persist it through PlayerPersistentData, and the button handlers on every page turn
 * clicks into state changes, with inputEnabled gating the offgame ones.
 */
using UnityEngine;
using System.Collections;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.text;
using pumpkin.events;
using DALTETEC.Core;
using System;
using System.Collections.Generic;

public class SAB2_Interface : FiniteStateMachine
{
	/// <summary>
	/// Number of playable levels. PlayerPersistentData.NextLevel compares the incremented level
	/// index against it, and the start page shows Continue only for saved levels from 1 up to one
	/// below it.
	/// </summary>
	public static int LevelsCount = 7;
	/// <summary>
	/// Scene names indexed by level number. LoadLevel loads LevelNames[levelIndex], and
	/// CurrentLevel maps the loaded scene back to its index.
	/// </summary>
	public static string[] LevelNames = { "level_1", "level_2", "level_3", "level_4", "level_5", "level_6", "level_7" };
	
	/// <summary>
	/// State ids registered with the FSM in StartInterface. Each id maps to one set of enter, exec
	/// and exit callbacks, and Void uses no-op callbacks for all three.
	/// </summary>
	public static int Void = -2;
	public static int Loading = -1;
	public static int StartPage = 0;
	public static int IngamePage = 1;
	public static int RewardPage = 2;
	public static int NegRewardPage = 3;
	public static int FinalRewardPage = 4;
	
	/// <summary>
	/// Prefix for every clip built from the main SWF: the export class name is appended after the
	/// colon, e.g. SWFPath + "mcIngameClass".
	/// </summary>
	public static string SWFPath = "Flash/saloon_brawl_2.swf:";
	
	/// <summary>
	/// Overlay camera stage. Every page and alert clip is added to it and removed from it, and it
	/// is re-read from the overlay camera each time a page is entered.
	/// </summary>
	protected Stage stage;
	
	protected PlayerPersistentData playerData;
		
	protected SAB2_GameManager gameManager;
	protected SAB2_SoundsManager soundsManager;
	protected SAB2_OffgameSoundsManager offgameSoundsManager;
	protected FlyerManager flyierManager;
	protected LocalizationUtils localizationUtils;
	
	protected GameObject player;
	protected PlayerKinematics playerKinematic;
	
	/// <summary>
	/// Blinking center-screen alerts. Each is created on its first trigger and set back to null by
	/// RemoveBlinkAlerts, so the next trigger builds a new one.
	/// </summary>
	protected MovieClip mcGirlAlert;
	protected MovieClip mcSpecialWeaponReady;
	/// <summary>
	/// Set by OnPause when the matching alert was visible, so OnResume re-shows only the alerts
	/// that the pause hid.
	/// </summary>
	protected bool resumeSpecialWeaponReady = false;
	protected bool resumeGirlAlert = false;
	
	/// <summary>
	/// Root clip of the current offgame page built by InitOffgame, plus its popup child, whose
	/// frame label selects the page layout.
	/// </summary>
	protected MovieClip mcOffgame;
	protected MovieClip mcPopupOffgame;
	protected MovieClip mcPopup;
	
	protected TextField tfTotalScoreLabel;
	protected TextField tfTotalScore;
	
	protected TextField tfTimeSavedLabel;
	protected TextField tfTimeSavedScore;
	protected TextField tfTimeSavedTime;
	
	protected TextField tfCurrentScoreLabel;
    protected TextField tfCurrentScore;
	
	protected MovieClip btMenu;
	protected MovieClip btBack;
	protected MovieClip btTryAgain;
	protected MovieClip btPlayAgain;
	protected MovieClip mcNorronorLogo;
	
	/// <summary>
	/// Master-clock time of the latest HUD button press; it stays -1 until the first press.
	/// </summary>
	protected float lastClickPressTime = -1;
	
	protected string currentStateLabel;
	
	protected int totalGameScore = 0;
	protected int timeSavedScore = 0;
	
	/// <summary>
	/// Holds the load request from StartLevel until loading ends: LoadLevel reads it and
	/// OnLoadingExit clears it.
	/// </summary>
	private StartLevelMessage startLevelMsg = null;
	
	/// <summary>
	/// Checked by the offgame button handlers and by the Space-key shortcuts on the negative and
	/// final reward pages. LockInput and UnlockInput toggle it.
	/// </summary>
	protected bool inputEnabled = true;
	
	protected int playButtonWidth = 80;
	protected int continueButtonWidth = 130;
	protected int playAgainButtonWidth = 160;
	protected int buttonsWidth = 160;
	protected int tryAgainButtonWidth = 140;
	
	public bool InputEnabled { get { return inputEnabled; } }
	public PlayerPersistentData PlayerData { get { return playerData; } }
	
	/// <summary>
	/// Index of the loaded scene in LevelNames, or -1 when the loaded scene is not one of the
	/// levels, since Array.IndexOf returns -1 when nothing matches.
	/// </summary>
	public int CurrentLevel { get { return Array.IndexOf(LevelNames, Application.loadedLevelName); } }
	
	public MovieClip Ingame { get { return mcIngame; } }
	public float LastClickPressTime { get { return lastClickPressTime; } }
	public Stage interfaceStage { get { return stage; } }
	
	/// <summary>
	/// Request to load a level. levelIndex selects the scene from LevelNames, and goToStartPage
	/// chooses whether loading ends on the start page or goes straight into the HUD.
	/// </summary>
	public class StartLevelMessage
	{
		public int levelIndex;
		public bool goToStartPage = true;
		public StartLevelMessage(int _levelIndex, bool _goToStartPage)
		{
			levelIndex = _levelIndex;
			goToStartPage = _goToStartPage;
		}
	}
	
	/// <summary>
	/// Progress stored in PlayerPrefs under the keys "cl" (level index), "ts" (running total score)
	/// and "bs" (best score). All three start at 0, and the constructor overwrites them from
	/// storage.
	/// </summary>
	public class PlayerPersistentData
	{
		private int currentLevel = 0;
		private int totalScore= 0;
		private int bestScore = 0;
		
		public PlayerPersistentData()
		{
			Load();
		}
		
		public int GetTotalScore()
		{
			return totalScore;
		}
		
        /// <summary>
        /// Sets the running total and raises the best score only when the new total exceeds it. For
        /// example, with a best of 900, a total of 700 keeps the best at 900.
        /// </summary>
        public void SetTotalScore(int newTotalScore)
		{
			totalScore = newTotalScore;
            if (bestScore < totalScore)
            {
                bestScore = totalScore;
            }
		}
		
		public int GetCurrentLevel()
		{
			return currentLevel;
		}
		
		/// <summary>
		/// Advances the level index and reports whether it has just reached LevelsCount. With 7
		/// levels, index 6 becomes 7 and returns true, which the reward page stores in lastReward.
		/// </summary>
		public bool NextLevel()
		{
			if (SAB2_Interface.LevelsCount == (++currentLevel)) {
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Clears the level and the total but keeps the best score, so a new game starts at level 0
		/// with the record kept.
		/// </summary>
		public void Reset()
		{
			currentLevel = 0;
			totalScore = 0;
		}
		
		/// <summary>
		/// The current field values serve as defaults, so a missing key leaves the field at the 0
		/// from its initializer.
		/// </summary>
		public void Load()
		{
			currentLevel = PlayerPrefs.GetInt("cl", currentLevel);
			totalScore = PlayerPrefs.GetInt("ts", totalScore);
            Debug.Log("LOAD TOTAL SCORE"+ totalScore);
			bestScore = PlayerPrefs.GetInt("bs", bestScore);
		}
		
		/// <summary>
		/// Writes all three keys and then flushes PlayerPrefs to storage at once.
		/// </summary>
		public void Save()
		{
			PlayerPrefs.SetInt("cl", currentLevel);
			PlayerPrefs.SetInt("ts", totalScore);
            Debug.Log("SAVE TOTAL SCORE" + totalScore);
			PlayerPrefs.SetInt("bs", bestScore);
			
			PlayerPrefs.Save();
		}
	}
	
	void OnGUI()
	{
	}
	
	/// <summary>
	/// Waits for the end of the frame, then removes the top popup only if it is a tutorial, so a
	/// pause or quit popup pushed above the tutorial is left open.
	/// </summary>
	private IEnumerator DeferTutorialDone()
	{
		yield return new WaitForEndOfFrame();
		if(popups.Count > 0 && IsAPopupTutorial( popups.Last.Value ))
			RemovePopup();
	}
		
	/// <summary>
	/// Defers the tutorial removal through the coroutine above instead of popping in the same
	/// frame.
	/// </summary>
	private void TutorialDone() {
		StartCoroutine( DeferTutorialDone() );
    }
	
	// Offgame management
	private void StartInterface()
	{
		// Progress is loaded first because entering the start page at the end of this method reads
		// it to seed the score and the Continue button.
		playerData = new PlayerPersistentData();
		
		// Managers are looked up by tag, so the scene must hold objects tagged GameManagers and
		// Interface that carry these components.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();
        offgameSoundsManager = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_OffgameSoundsManager>();
        localizationUtils = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();
		
		Localizations.Instance.initialize();
		// Registers this object and the localization helper's object as listeners of the
		// localization singleton.
		Localizations.Instance.listeners.Add(gameObject);
		Localizations.Instance.listeners.Add(localizationUtils.gameObject);
		
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		// One shared no-op callback, used for all three phases of the Void state.
		FSM.Object<FiniteStateMachine.FSMObject, int>.Function doNothing = delegate(FiniteStateMachine.FSMObject self, float time) {};
		fsmObject.AddState(Void, doNothing, doNothing, doNothing);
		fsmObject.AddState(Loading, OnLoadingEnter, OnLoadingExec, OnLoadingExit);
		fsmObject.AddState(StartPage, OnStartEnter, OnStartExec, OnStartExit);
		fsmObject.AddState(IngamePage, OnIngameEnter, OnIngameExec, OnIngameExit);
		fsmObject.AddState(RewardPage, OnRewardEnter, OnRewardExec, OnRewardExit);
		fsmObject.AddState(NegRewardPage, OnNegRewardEnter, OnNegRewardExec, OnNegRewardExit);
		fsmObject.AddState(FinalRewardPage, OnFinalRewardEnter, OnFinalRewardExec, OnFinalRewardExit);
		
		// State is set last because entering the start page relies on the managers, the stage and
		// the states registered above.
		State = StartPage;
	}
	
	private void StartLevel(StartLevelMessage msg)
	{
		// The message must be stored before the state change, because entering Loading reads
		// startLevelMsg.levelIndex at once.
		startLevelMsg = msg;
		
		State = Loading;
	}
	
	private void GoToReward()
	{
		// A game over outside the start page leads to the negative reward page. Anything else,
		// including a game over flagged while the start page is shown, leads to the normal reward
		// page.
		if(gameManager.GameOver && State != StartPage)
            State = NegRewardPage;
		else
        	State = RewardPage;
	}
	
	/// <summary>
	/// Selects a reward page by keyword. The three checks are independent, and any other keyword
	/// leaves the state unchanged.
	/// </summary>
	private void GoToRewardCheat(string type)
	{
		if (type.Equals("normal")) {
			State = RewardPage;
		}
		
		if (type.Equals("negative")) {
			State = NegRewardPage;
		}
		
		if (type.Equals("final")) {
			State = FinalRewardPage;
		}
	}
	

    private void OnPause()
    {
		// The play and pause buttons exist only after the HUD has been built, hence the null
		// check.
		if(btPause != null)
		{
			btPause.visible = false;
			btPlay.visible = true;
		}
        
        flyierManager.PauseFlyiers();
		
		// The resume flags are cleared first and set only for alerts that are visible now, so a
		// second pause cannot revive an alert that was already hidden.
		resumeSpecialWeaponReady = false;
		if(mcSpecialWeaponReady != null && mcSpecialWeaponReady.visible)
		{
			mcSpecialWeaponReady.visible = false;
			resumeSpecialWeaponReady = true;
		}
		
		resumeGirlAlert = false;
		if(mcGirlAlert != null && mcGirlAlert.visible)
		{
			mcGirlAlert.visible = false;
			resumeGirlAlert = true;
		}
		
		// The paused popup is pushed only in the HUD state, and only when no popup is open or the
		// top one is a tutorial, so an open quit or help popup is not covered.
		if(State == IngamePage)
		{
			
			if(popups.Count == 0 || IsAPopupTutorial(popups.Last.Value)) {
				ShowPopup("paused");
            }
		}
		
		// Stops the HUD bar animations without clearing their playing flags, which OnResume uses
		// to restart them.
		PauseIngameBars();
    }

    private void OnResume()
    {
		if(btPause != null) {
		    btPause.visible = true;
		    btPlay.visible = false;
        }

        flyierManager.UnpauseFlyiers();
		
		// Each alert comes back only if the pause hid it and the clip still exists, since
		// RemoveBlinkAlerts may have dropped it in between.
		if(resumeSpecialWeaponReady && mcSpecialWeaponReady != null)
		{
			mcSpecialWeaponReady.visible = true;
			resumeSpecialWeaponReady = false;
		}
		
		if(resumeGirlAlert && mcGirlAlert != null)
		{
			mcGirlAlert.visible = true;
			resumeGirlAlert = false;
		}
		
		UnpauseIngameBars();
    }

    private void UpdateScore(int score)
    {
        // HUD text fields stay null until the HUD is entered, so score and foe updates that arrive
        // earlier are ignored.
        if(tfScore != null) {
            tfScore.text = score.ToString();
        }
    }
    
    private void UpdateFoes(int foes)
    {
		Debug.Log("update foes"+ foes + "tf"+tfRemainingFoes);
        if(tfRemainingFoes != null)
            tfRemainingFoes.text = foes.ToString();
    }
    
    private void OnTimeout()
    {
    }
	
	private void GirlBeingGrabbed()
    {
        if(mcGirlAlert == null)
        {
            // The alert is built once and centered on screen with a localized label; later calls
            // reuse the clip and only restart its animation.
            mcGirlAlert = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazGirlBlinkClass");
			
			mcGirlAlert.x = (int)(Screen.width * 0.5f);
			mcGirlAlert.y = (int)(Screen.height * 0.5f);
			
			localizationUtils.AddTranslationText(mcGirlAlert.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), "{girl_in_danger}");
			
			stage.addChild(mcGirlAlert);
        }
        
		// Rewinding to frame 1 before play restarts the blink from its start even if it was
		// already running.
		mcGirlAlert.gotoAndStop(1);
        mcGirlAlert.play();
		mcGirlAlert.visible = true;
	}
	
	/// <summary>
	/// Rewinds and hides the alert but keeps it on the stage for the next grab.
	/// </summary>
	private void GirlFreed()
    {
		mcGirlAlert.gotoAndStop(1);
		mcGirlAlert.visible = false;
	}
	
	private void FirstGirlOut()
    {
        Debug.Log("******************************* FirstGirlOut *******************************");
		// Flyers are requested from the FlyerManager by message, each with a type, a localization
		// key and a screen position, here the screen center.
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.FirstGirlOut, "{one_girl_out}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f)));
	}
	
	private void OnFinishGood()
    {
		// Every finish handler reuses the GoodEnd flyer type with its own text key, then removes
		// both blinking alerts so they do not remain over the result.
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.GoodEnd, "{reward_level_completed}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f)));

		RemoveBlinkAlerts();
	}
	
	private void OnFinishPianistDead()
    {
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.GoodEnd, "{pianist_ko}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f)));
		
		RemoveBlinkAlerts();
	}
	
	private void OnFinishGirlsDead()
    {
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.GoodEnd, "{both_girls_out}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f)));
		
		RemoveBlinkAlerts();
	}
    
	private void OnFinishPlayerDead()
    {
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.GoodEnd, "{energy_finished}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f)));
		
		RemoveBlinkAlerts();
	}
    
	private void OnFinishTimeout()
    {
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.GoodEnd, "{time_s_up}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f)));
		
		RemoveBlinkAlerts();
	}
    
	private void OnDefeatInfo()
    {
		// The defeat, ready and go banners sit above the center, at 38% of screen height, or 39.8%
		// for go.
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.ReadyGo, "{ingame_defeat}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.38f)));
	}
	
	private void OnReady()
    {
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.ReadyGo, "{ingame_ready}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.38f)));

	}
	
	private void OnGo()
    {
		flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.ReadyGo, "{ingame_brawl}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.398f)));

	}

	private void OnSpecialMax()
    {
		Debug.Log("***OnSpecialMax***");
		// Built once like the girl alert, centered and localized; later calls only restart the
		// blink.
		if(mcSpecialWeaponReady == null)
        {
            mcSpecialWeaponReady = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazTopMedAnimClass");
			
			mcSpecialWeaponReady.x = (int)(Screen.width * 0.5f);
			mcSpecialWeaponReady.y = (int)(Screen.height * 0.5f);
			
			localizationUtils.AddTranslationText(mcSpecialWeaponReady.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), "{special_move_ready}");
			
			stage.addChild(mcSpecialWeaponReady);
        }
        
		mcSpecialWeaponReady.gotoAndStop(1);
        mcSpecialWeaponReady.play();
		mcSpecialWeaponReady.visible = true;
		
		//reason is that interface reads increments in bar value and not actual value for update
		OnSpecialChanged(100);
	}

	/// <summary>
	/// Hides and rewinds the ready alert when it exists, and always resets the special bar to
	/// empty.
	/// </summary>
	private void OnSpecialEmpty()
    {
		if(mcSpecialWeaponReady != null)
        {
			mcSpecialWeaponReady.gotoAndStop(1);
			mcSpecialWeaponReady.visible = false;
		}
		//reason is that interface reads increments in bar value and not actual value for update
		OnSpecialChanged(0);
	}
	
	/// <summary>
	/// Removing the clips from the stage and nulling the fields makes the next trigger build fresh
	/// clips.
	/// </summary>
	private void RemoveBlinkAlerts()
	{
		if(mcSpecialWeaponReady != null)
		{
			stage.removeChild(mcSpecialWeaponReady);
			mcSpecialWeaponReady = null;
		}
		if(mcGirlAlert != null)
		{
			stage.removeChild(mcGirlAlert);
			mcGirlAlert = null;
		}
	}
	
	/// <summary>
	/// Public entry point that switches straight to any registered state id, running the exit and
	/// enter callbacks.
	/// </summary>
	public void SetState(int state)
	{
		State = state;
	}
	
	/// <summary>
	/// Creates a full-screen black clip, scaled by the ratio of screen size to clip size. It plays
	/// from the fadein label and removes itself when its timeline reaches the fadeout label.
	/// </summary>
	private void BlackFadeIn(){
		Debug.Log("FADE IN");
		MovieClip blackFade = new MovieClip("Flash/Utils.swf:mcBlackFadeClass");
		stage.addChild(blackFade);
		blackFade.scaleX = Screen.width / blackFade.width;
		blackFade.scaleY = Screen.height / blackFade.height;
		blackFade.gotoAndPlay("fadein");
		blackFade.addFrameScript("fadeout", delegate(CEvent n) {
				blackFade.stop();
				stage.removeChild(blackFade);
			});
	}
	
	private void BlackFadeOut() {
		Debug.Log("FADE OUT");
		MovieClip blackFade = new MovieClip("Flash/Utils.swf:mcBlackFadeClass");
		stage.addChild(blackFade);
		blackFade.scaleX = Screen.width / blackFade.width;
		blackFade.scaleY = Screen.height / blackFade.height;
		blackFade.gotoAndPlay("fadeout");
		// Mirrors BlackFadeIn with the two labels swapped: it plays from fadeout and removes
		// itself at fadein.
		blackFade.addFrameScript("fadein", delegate(CEvent n) {
				blackFade.stop();
				stage.removeChild(blackFade);
			});
	}
	
	// OffGame methods
	public void InitOffgame(string offgameLabel)
	{
		// Each call builds a new offgame root from the same export class. The label both names the
		// clip (e.g. "reward" gives "mcREWARD") and selects the popup frame. Callers remove the
		// previous mcOffgame from the stage themselves, in their exit callbacks.
		mcOffgame = new MovieClip(SAB2_Interface.SWFPath + "mcOffgameClass");
		mcOffgame.name = "mc" + offgameLabel.ToUpper();
		stage.addChild(mcOffgame);
		
		mcPopupOffgame = mcOffgame.getChildByName<MovieClip>("mcPopupOffgame");
		mcPopupOffgame.gotoAndStop(offgameLabel);
		
		// Rebinds the shared nav bar fields to the buttons of this new page.
		InitOffgameNavBarButtons(mcOffgame);
		
		btMenu = mcOffgame.getChildByName<MovieClip>("btMenu");
		SetupOffgameButton(btMenu, String.Empty);
		
		mcNorronorLogo = mcOffgame.getChildByName<MovieClip>("mcNorronorLogo");
		// The hasEventListener check keeps a second click handler off a clip that already has one.
		if( !mcNorronorLogo.hasEventListener(MouseEvent.CLICK) )
			mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
	}
	
	/// <summary>
	/// Points the shared btSoundOn, btSoundOff and btHelp fields at the buttons of the given clip,
	/// so later handlers act on whichever page called this last. Visibility mirrors the current
	/// sound setting, so exactly one of the two sound buttons shows.
	/// </summary>
	public void InitOffgameNavBarButtons(MovieClip mc)
	{
		btSoundOff = mc.getChildByName<MovieClip>("btSoundOff");
		btSoundOn =  mc.getChildByName<MovieClip>("btSoundOn");
		btHelp = mc.getChildByName<MovieClip>("btHelp");
		SetupButton(btHelp);
        btHelpEnabled = true;
		
		SetupButton(btSoundOff);
		SetupButton(btSoundOn);
		
		btSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
	}
	
    /// <summary>
    /// Resets the button to its up frame and attaches each offgame handler only when that event has
    /// no listener yet, so calling this again on the same clip does not stack handlers. The txt
    /// argument is not read.
    /// </summary>
    public void SetupOffgameButton(MovieClip mc, string txt="")
	{
		mc.gotoAndStop("up");
		if( !mc.hasEventListener(MouseEvent.MOUSE_DOWN) )
			mc.addEventListener(MouseEvent.MOUSE_DOWN, OnOffgameBtnsClick);
		if( !mc.hasEventListener(MouseEvent.MOUSE_ENTER) )
			mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
		if( !mc.hasEventListener(MouseEvent.MOUSE_LEAVE) )
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
	}
    
    /// <summary>
    /// Same as the overload above but with a caller-chosen mouse-down handler. If the clip already
    /// has a mouse-down listener, the new callback is not added.
    /// </summary>
    public void SetupOffgameButton(MovieClip mc, EventDispatcher.EventCallback ClickCallback, string txt="")
	{
		mc.gotoAndStop("up");
		if( !mc.hasEventListener(MouseEvent.MOUSE_DOWN) )
			mc.addEventListener(MouseEvent.MOUSE_DOWN, ClickCallback);
		if( !mc.hasEventListener(MouseEvent.MOUSE_ENTER) )
			mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
		if( !mc.hasEventListener(MouseEvent.MOUSE_LEAVE) )
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
	}
	
	public void OnTranslationBtnsEnter(LocalizedButton bt)
	{
	}
	
    public void OnTranslationBtnsLeave(LocalizedButton bt)
	{
	}
	
    /// <summary>
    /// Handles clicks on localized buttons by the name of their underlying clip, and ignores every
    /// action while input is locked.
    /// </summary>
    public void OnTranslationBtnsClick(LocalizedButton bt)
	{
		if(!inputEnabled)
		    return;
		
		switch (bt.mc.name)
		{
		case "btContinue":
			offgameSoundsManager.SendMessage("PlayGoOffgame");
			
			// lastReward was set when the reward page advanced the saved level, so after the last
			// level Continue leads to the final reward page instead of loading a level.
			if (lastReward) {
				State = FinalRewardPage;
			} else {
				// Loads the saved level and goes straight into the HUD, since goToStartPage is
				// false.
				gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
			}
			
			break;
            case "btContinueSP":
			      offgameSoundsManager.SendMessage("PlayGoOffgame");
			 
				gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
                break;
            case "btPlaySP":
			
			offgameSoundsManager.SendMessage("PlayGoOffgame");
				
				// A new game wipes the saved level and total, saves them, and zeroes the live
				// score, so the level loaded next is index 0.
				playerData.Reset();
				playerData.Save();
            	gameManager.Score = 0;
			
                gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
				
                break;
			case "btPlayAgain":
				offgameSoundsManager.SendMessage("PlayClick");
				
				State = StartPage;
				
				break;
			case "btTryAgain":
				offgameSoundsManager.SendMessage("PlayGoOffgame");
				
				gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
                break;
			case "btBack":
				offgameSoundsManager.SendMessage("PlayClick");
                // On the start page, Back hides the help overlay and rebinds the nav buttons to
                // the start page. On the reward pages it hides the separate help overlay from
                // InitOffgameHelp.
                if(State == StartPage)
                {
					mcOffgame.visible = false;
					InitOffgameNavBarButtons(mcStartpage);
				}
                else if(State == RewardPage || State == NegRewardPage || State == FinalRewardPage) {
                    HideOffgameHelp();
				}
				
                if(btHelp != null)
                    btHelp.visible = true;
                
				break;
            case "btMoreGames":
				offgameSoundsManager.SendMessage("PlayClick");

				// Opens an external page through the hosting browser with a JavaScript eval.
				Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
				
				break;
		}
	}

	/// <summary>
	/// The highscore button is put back to its up frame before the input check, so it resets even
	/// while input is locked.
	/// </summary>
	public void OnOffgameBtnsClick(CEvent evt)
	{
		if((evt.currentTarget as MovieClip).name == "btHighscore")
		{
			(evt.currentTarget as MovieClip).gotoAndStop("up");
		}
        
        if(!inputEnabled)
		    return;
            
		// A pressed button shows its dn frame and plays a click sound before the dispatch by name.
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("dn");
		offgameSoundsManager.SendMessage("PlayClick");
		
		switch (btn.name)
		{
			case "btMenu":
				State = StartPage;
                if(btHelp != null)
                    btHelp.visible = true;
				break;
			case "mcNorronorLogo":
			case "mcNorronor":
				// The logo opens the external page only outside the HUD.
				if (State != IngamePage) {
					Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
				}
				break;
            case "btHighscore":
				GameObject.FindGameObjectWithTag("GameManagers").SendMessage("ShowHighscores", new NorronorAPIManager.HighscoreData(0, String.Empty));
                break;
		}
	}

	/// <summary>
	/// Hover frames change only while input is enabled, so locked buttons keep their current frame.
	/// </summary>
	public void OnOffgameBtnsEnter(CEvent evt)
	{
        if(!inputEnabled)
		    return;
            
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("ov");
	}
	
    public void OnOffgameBtnsLeave(CEvent evt)
	{
        if(!inputEnabled)
		    return;
            
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("up");
	}
    
	/// <summary>
	/// Sets the same frame label on the button and on its right, left and fill parts, so the four
	/// pieces stay in step.
	/// </summary>
	public void SetSmallButtonChildrenState(MovieClip mc, string stateLabel)
	{
		mc.gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallRightUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallLeftUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallFillUp").gotoAndStop(stateLabel);
	}
	
	/// <summary>
	/// Reports loading progress in two phases. While the scene is still streaming, stream progress
	/// fills 0–80% (0.5 shows 40%). Once it can be loaded, the async load fills 80–100% (progress
	/// 0.5 shows 90%).
	/// </summary>
	private IEnumerator LoadLevel(string name)
    {
        while (!Application.CanStreamedLevelBeLoaded(name))
        {
            float streamPerc = Application.GetStreamProgressForLevel(name);
            
            tfLoadingValue.text = Mathf.RoundToInt(streamPerc * 80).ToString() + "%";
            
            yield return new WaitForEndOfFrame();
        }

        // The parent object is told a new level is coming before the async load starts.
        transform.parent.SendMessage("OnLoadNewLevel");
        
        AsyncOperation asyncOp = Application.LoadLevelAsync(name);

        while (!asyncOp.isDone)
        {
            tfLoadingValue.text = (80 + Mathf.RoundToInt(asyncOp.progress * 20)).ToString() + "%";

            yield return new WaitForEndOfFrame();
        }
		
		// One more frame passes after loading, so the new scene's objects exist before the
		// managers are told the level started.
		yield return new WaitForEndOfFrame();
		
		// The request goes to the managers before the state change below, because leaving Loading
		// sets startLevelMsg to null.
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers", startLevelMsg);
		
		if(startLevelMsg.goToStartPage)
        	State = StartPage;
        else
            State = IngamePage;
    }

	/// <summary>
	/// Builds the loading page with the nav buttons and the menu hidden, keeps its percentage field
	/// for LoadLevel, and starts loading the requested scene.
	/// </summary>
	private void OnLoadingEnter (FiniteStateMachine.FSMObject self, float time)
    {
		InitOffgame("loading");
		HideNavBarButtons(mcOffgame);
		btMenu.visible = false;
		
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<MovieClip>("mcWoodHeader").getChildByName<TextField>("tfLabel"), "{loading_title}");
		
		tfLoadingValue = mcPopupOffgame.getChildByName<TextField>("tfLoading");
		
		StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
	}
	
	private void OnLoadingExec (FiniteStateMachine.FSMObject self, float time)
    {
	}
	
	/// <summary>
	/// Removes the loading page and drops the request, which LoadLevel has already used.
	/// </summary>
	private void OnLoadingExit (FiniteStateMachine.FSMObject self, float time)
    {
		if(stage != null) {
			stage.removeChild(mcOffgame);
        }
		
		startLevelMsg = null;
	}
	
	/// <summary>
	/// Re-reads the stage and, only when there is one, builds a loading page with the nav and menu
	/// hidden that shows a full percentage.
	/// </summary>
	private void InitFade()
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		if (stage != null) {			
			InitOffgame("loading");
			btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
			HideNavBarButtons(mcOffgame);
			btMenu.visible = false;
		
			tfLoadingValue.text = "100 %";
		}
	}
	
	/// <summary>
	/// Starts mcBlackFade at one label and registers StopFade at another, so the clip stops and
	/// leaves the stage when its timeline reaches labelToStop.
	/// </summary>
	private void PlayFade(string labelToPlay, string labelToStop)
	{
		mcBlackFade.gotoAndStop(labelToPlay);
		mcBlackFade.play();
		mcBlackFade.addFrameScript(labelToStop, StopFade);
	}
	
	/// <summary>
	/// Acts on the clip that fired the frame script, not on a field, so it removes whichever clip
	/// reached its stop label.
	/// </summary>
	private void StopFade(CEvent evt)
	{
		MovieClip mc = evt.currentTarget as MovieClip;
		
		mc.stop();
		stage.removeChild(mc);
		
	}
	
	/// <summary>
	/// Builds the start page with its menu buttons, a hidden help overlay and the language flag,
	/// and seeds the live score from saved progress.
	/// </summary>
	private void OnStartEnter (FiniteStateMachine.FSMObject self, float time)
    {
		Debug.Log("STARTPAGE enter");
		
		offgameSoundsManager.SendMessage("PlayMusic");
		
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		mcStartpage = new MovieClip(SAB2_Interface.SWFPath + "mcStartpageClass");
		mcStartpage.gotoAndStop("start");
		stage.addChild(mcStartpage);
		
		mcMenuButtons = mcStartpage.getChildByName<MovieClip>("mcMenuButtons");
		
		btHighscore = mcStartpage.getChildByName<MovieClip>("btHighscore");
		btPlaySP = mcMenuButtons.getChildByName<MovieClip>("btPlaySP");
		btContinueSP = mcMenuButtons.getChildByName<MovieClip>("btContinueSP");
		btMoreGames = mcMenuButtons.getChildByName<MovieClip>("btMoreGames");
		btMoreGames.mouseChildrenEnabled = true;
		localizationUtils.AddTranslationButton(btPlaySP, "{sp_play}");
		localizationUtils.AddTranslationButton(btContinueSP, "{sp_continue}");
        
		SetupOffgameButton(btPlaySP, OnOffgameBtnsClick, String.Empty);
		// Continue shows only for saved levels 1 through one below LevelsCount: 0 means a fresh
		// game, and LevelsCount means every level was finished.
		btContinueSP.visible = playerData.GetCurrentLevel() >= 1 && playerData.GetCurrentLevel() < LevelsCount;
		
		mcNorronorLogo = mcStartpage.getChildByName<MovieClip>("mcNorronor");
		if( !mcNorronorLogo.hasEventListener(MouseEvent.CLICK) )
			mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
		
		SetupOffgameButton(btHighscore, String.Empty);
		localizationUtils.AddTranslationButton(btMoreGames, "{moregames}");
		
		// The help overlay is built here as mcOffgame on top of the start page and filled with
		// help texts; the Help button later only toggles its visibility.
		InitOffgame("help");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<MovieClip>("mcWoodHeader").getChildByName<TextField>("tfLabel"), "{ingame_help_header}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp3"), "{help3}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp4"), "{help4}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp5"), "{help5}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp6"), "{help6}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp7"), "{help7}");
		
		mcOffgame.visible = false; // InitOffgameNavBarButtons creates the btBack inside mcPopupOffgame, hence we deal with this issue before
		btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
		localizationUtils.AddTranslationButton(btBack, "{back}", LocalizedButton.Alignment.left, false);
		
		InitOffgameNavBarButtons(mcStartpage);
		
		// The live score starts from the saved running total, so scores keep adding up across
		// levels.
		gameManager.Score = playerData.GetTotalScore();
		
		mcLangFlags = mcStartpage.getChildByName<MovieClip>("mcLangFlags");
		// Shows the EN flag when neither the movie language nor the current language is English;
		// otherwise it shows the movie language's flag. The flag is hidden entirely when the movie
		// language is English.
		if (Localizations.Instance.mcLanguage != "en" && Localizations.Instance.currentLanguage != "en")
		{
			mcLangFlags.gotoAndStop("EN");
		}
		else
		{
			mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
		}
		
		mcLangFlags.visible = Localizations.Instance.mcLanguage != "en";
		mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
		
		// The hover highlight is turned on and off by these two anonymous handlers, and
		// OnFlagsClick hides it again.
		mcLangFlags.addEventListener(MouseEvent.CLICK, OnFlagsClick);
		mcLangFlags.addEventListener(MouseEvent.MOUSE_ENTER, delegate(CEvent n){
			mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = true;
		});
		mcLangFlags.addEventListener(MouseEvent.MOUSE_LEAVE, delegate(CEvent n){
			mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
		});
	}
	
	private void OnStartExec (FiniteStateMachine.FSMObject self, float time)
    {
	}
	
	/// <summary>
	/// Removes the handlers from the four start-page buttons, then takes both the start page and
	/// its help overlay off the stage.
	/// </summary>
	private void OnStartExit (FiniteStateMachine.FSMObject self, float time)
    {
		RemoveAllEventFromButton(btPlaySP);
		RemoveAllEventFromButton(btContinueSP);
		RemoveAllEventFromButton(btBack);
		RemoveAllEventFromButton(btMoreGames);

		stage.removeChild(mcStartpage);
		stage.removeChild(mcOffgame);
	}
	
	/// <summary>
	/// Toggles between the movie language and English and swaps the flag to show the other choice.
	/// With mcLanguage "de" and current "de", a click switches to English and shows DE; the next
	/// click switches back and shows EN. Nothing happens when both are English.
	/// </summary>
	private void OnFlagsClick(CEvent evt) {
		mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
		
		if (Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
		{
			Localizations.Instance.changeLanguage(Localizations.Instance.mcLanguage);
			mcLangFlags.gotoAndStop("EN");	
		}
		else if (Localizations.Instance.currentLanguage != "en")
		{
			Localizations.Instance.changeLanguage("en");
			mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
		}
	}
	
	/// <summary>
	/// Stops the gameplay sounds, builds the reward page and a separate help overlay, computes and
	/// shows the level's bonuses, and saves the advanced progress.
	/// </summary>
	private void OnRewardEnter (FiniteStateMachine.FSMObject self, float time)
    {
		Debug.Log("ON REWARD ENTER");
		
		soundsManager.SendMessage("StopAllSources");
		offgameSoundsManager.SendMessage("PlayMusic");
		
		InitOffgame("reward");
		// The help overlay is a separate clip from InitOffgameHelp; OnRewardExit removes it.
		InitOffgameHelp();
		
		// The characters clip has one frame label per level scene, so it jumps to the label that
		// matches the loaded scene name.
		mcPopupOffgame
				.getChildByName<MovieClip>("mcRewChars")
				.gotoAndStop(Application.loadedLevelName);
		
		tfLevelLabel = mcPopupOffgame.getChildByName<TextField>("tfLevelLabel");
		tfCurrentScore = mcPopupOffgame.getChildByName<TextField>("tfCurrentScore");
		tfCurrentScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfCurrentScoreLabel");
		tfTimeSavedLabel = mcPopupOffgame.getChildByName<TextField>("tfTimeSavedLabel");
		tfTimeSavedTime = mcPopupOffgame.getChildByName<TextField>("tfTimeSavedTime");
		tfTimeSavedScore = mcPopupOffgame.getChildByName<TextField>("tfTimeSavedScore");
		tfEnergyLabel = mcPopupOffgame.getChildByName<TextField>("tfEnergyLabel");
		tfEnergyValue = mcPopupOffgame.getChildByName<TextField>("tfEnergyValue");
		tfEnergyScore = mcPopupOffgame.getChildByName<TextField>("tfEnergyScore");
		tfPianistLabel = mcPopupOffgame.getChildByName<TextField>("tfPianistLabel");
		tfPianistValue = mcPopupOffgame.getChildByName<TextField>("tfPianistValue");
		tfPianistScore = mcPopupOffgame.getChildByName<TextField>("tfPianistScore");
		tfTotalScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = mcPopupOffgame.getChildByName<TextField>("tfTotalScore");
		
		// The label key uses the one-based level number, e.g. saved index 2 gives
		// {reward_level3_completed}. It is built before NextLevel advances the index below.
		localizationUtils.AddTranslationText(tfLevelLabel, "{reward_level" + (playerData.GetCurrentLevel() + 1) + "_completed}");
		localizationUtils.AddTranslationText(tfCurrentScoreLabel, "{reward_current_score}");
		localizationUtils.AddTranslationText(tfTimeSavedLabel, "{reward_time_saved}");
		localizationUtils.AddTranslationText(tfEnergyLabel, "{reward_energy_saved}"); 
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
		
		btContinue = mcPopupOffgame.getChildByName<MovieClip>("btContinue");
		localizationUtils.AddTranslationButton(btContinue, "{sp_continue}");
		
		// The extra row shows either the pianist's energy or the number of girls still in, and
		// stays hidden on other levels.
		tfPianistLabel.visible = gameManager.IsPianistLevel || gameManager.IsGirlLevel;
		tfPianistValue.visible = gameManager.IsPianistLevel || gameManager.IsGirlLevel;
		tfPianistScore.visible = gameManager.IsPianistLevel || gameManager.IsGirlLevel;
		
		localizationUtils.AddTranslationText(tfPianistLabel, gameManager.IsPianistLevel ? "{rew_pianist_energy}" : "{rew_girls_safe}");
		
		int roundScore = gameManager.Score;		
		float roundTime = gameManager.GameplayTime;
		int roundEnergy = (int)interfaceHealthValue; //value has already been divided by 100  
		
		// Energy earns 20 per point, and time 4 per whole unit of gameplay time. With energy 75,
		// time 30.7 and a round score of 1000: 1500 + 120 + 1000 = 2620.
		int energyScore = roundEnergy * 20;
		// Declared locally, so the timeSavedScore field is not updated here.
		int timeSavedScore = (int)roundTime * 4;
		int totalScore = roundScore + timeSavedScore + energyScore;
		
		if (gameManager.IsPianistLevel) {
			// Pianist health is a 0–1 scale turned into a percentage worth 10 points each; 0.5
			// gives 50% and 500 points.
			int piantistEnergy = (int)(interfacePianistHealthValue * 100);
			int pianistEnergyScore = piantistEnergy * 10;
			
			Debug.Log("pianist" +  interfacePianistHealthValue + "pianrewardhealth" + pianistEnergyScore);
			
			totalScore += pianistEnergyScore;
			
			tfPianistValue.text = piantistEnergy.ToString() + "%";
			tfPianistScore.text = pianistEnergyScore.ToString();
		}
		
		if (gameManager.IsGirlLevel) {
			// Two girls per level: girlsIn is 2 minus those out, each worth 500. One girl out
			// gives 1 and 500 points.
			int girlsIn = 2 - GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<NPCsManager>().GirlsOut;
			
			totalScore += girlsIn * 500;
			
			tfPianistValue.text = girlsIn.ToString();
			tfPianistScore.text = (girlsIn * 500).ToString();
		}
		
		tfCurrentScore.text = roundScore.ToString();
		tfTimeSavedTime.text = StringUtils.MillisecondsToTime(roundTime);
		tfTimeSavedScore.text = timeSavedScore.ToString();
		tfEnergyValue.text = roundEnergy.ToString() + "%";
		tfEnergyScore.text = energyScore.ToString();
		
		tfTotalScore.text = totalScore.ToString();
		
		// The round score was seeded from the saved total, so this total is cumulative. It is
		// stored, NextLevel then advances the index and sets lastReward, both are saved, and the
		// live score is reset to the saved total for the next level.
		playerData.SetTotalScore(totalScore);
		
		lastReward = playerData.NextLevel();
		
		playerData.Save();	// save here player data
		
		gameManager.Score = playerData.GetTotalScore();
	}
	
	/// <summary>
	/// Space does the same as the Continue button: the final reward page after the last level,
	/// otherwise the next level in the HUD.
	/// </summary>
	private void OnRewardExec (FiniteStateMachine.FSMObject self, float time)
    {
		if (Input.GetKeyDown(KeyCode.Space)) {
			if(lastReward) {
				State = FinalRewardPage;
			} else {
				gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
			}
		}
	}
	
	/// <summary>
	/// Removes both the reward page and its help overlay and clears the overlay field, so the next
	/// reward page builds a new one.
	/// </summary>
	private void OnRewardExit (FiniteStateMachine.FSMObject self, float time)
    {
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
		
		Debug.Log("ON REWARD EXIT");
	}
	
	/// <summary>
	/// Shows why the level was lost, displays the failed run's score, and submits it as a
	/// highscore.
	/// </summary>
	private void OnNegRewardEnter (FiniteStateMachine.FSMObject self, float time)
    {
		Debug.Log("ON NEGATIVE REWARD ENTER");
		
		offgameSoundsManager.SendMessage("PlayMusic");
		
		InitOffgame("negreward");
		InitOffgameHelp();
		
		tfLevelLabel = mcPopupOffgame.getChildByName<TextField>("tfLevelLabel");
		tfTryAgainLabel = mcPopupOffgame.getChildByName<TextField>("tfTryAgainLabel");
		tfTotalScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = mcPopupOffgame.getChildByName<TextField>("tfTotalScore");
		
		btTryAgain = mcPopupOffgame.getChildByName<MovieClip>("btTryAgain");
		
		localizationUtils.AddTranslationButton(btTryAgain, "{try_again}");
		
		// The level label gets the time's-up text on a timeout and is visible only for timeout,
		// pianist or girls game overs. The pianist and girls checks below replace both texts.
		if(gameManager.GameOverType == SAB2_GameManager.GameOverTypes.Timeout) {
			localizationUtils.AddTranslationText(tfLevelLabel, "{time_s_up}");
		}
		tfLevelLabel.visible = gameManager.GameOverType == SAB2_GameManager.GameOverTypes.Timeout ||
			gameManager.GameOverType == SAB2_GameManager.GameOverTypes.PianistDead ||
			gameManager.GameOverType == SAB2_GameManager.GameOverTypes.GirlsDead;
		
		localizationUtils.AddTranslationText(tfTryAgainLabel, "{neg_reward_failed}");
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
		
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<MovieClip>("mcWoodHeader").getChildByName<TextField>("tfLabel"), "{neg_reward_title}");
		
		if(gameManager.GameOverType == SAB2_GameManager.GameOverTypes.PianistDead) {
			localizationUtils.AddTranslationText(tfLevelLabel, "{neg_reward_pianist}");
			localizationUtils.AddTranslationText(tfTryAgainLabel, "{pianist_ko}");
		}
			
		if(gameManager.GameOverType == SAB2_GameManager.GameOverTypes.GirlsDead) {
			localizationUtils.AddTranslationText(tfLevelLabel, "{neg_reward_girls}");
			localizationUtils.AddTranslationText(tfTryAgainLabel, "{both_girls_out}");
		}
		
		// The score shown and the highscore sent come from the failed run's live score, while the
		// live score itself drops back to the saved total, so a retry starts from the score held
		// before this level.
		tfTotalScore.text = gameManager.Score.ToString();
		
		var tempFinalScore = gameManager.Score;
		
		gameManager.Score = playerData.GetTotalScore();
		
		// Try Again and Menu stay hidden until ShowContinueButtons reveals them, and the Space
		// shortcut in OnNegRewardExec waits for that too.
		btTryAgain.visible = false;
        btMenu.visible = false;
		
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", tempFinalScore);
	}
	
	private void OnNegRewardExec (FiniteStateMachine.FSMObject self, float time)
    {
        if (Input.GetKeyDown(KeyCode.Space) && btTryAgain.visible && inputEnabled) {
			gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
		}
	}
	
	private void OnNegRewardExit (FiniteStateMachine.FSMObject self, float time)
    {
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		stage.removeChild(mcOffgameHelp);
			mcOffgameHelp = null;
		
		Debug.Log("ON REWARD EXIT");
	}
	
	/// <summary>
	/// Plays the end jingle, shows the final total, wipes the saved level and total while keeping
	/// the best score, and submits the final score as a highscore.
	/// </summary>
	private void OnFinalRewardEnter (FiniteStateMachine.FSMObject self, float time)
    {
		Debug.Log("ON FINAL REWARD ENTER");
		
		offgameSoundsManager.SendMessage("StopMusic");
		
		offgameSoundsManager.SendMessage("PlayEndGame");
		
		InitOffgame("finalreward");
		InitOffgameHelp();
		
		tfLevelLabel = mcPopupOffgame.getChildByName<TextField>("tfLevelLabel");
		tfTotalScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = mcPopupOffgame.getChildByName<TextField>("tfTotalScore");
		
		localizationUtils.AddTranslationText(tfLevelLabel, "{all_levels_completed}");
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
		
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<MovieClip>("mcWoodHeader").getChildByName<TextField>("tfLabel"), "{final_reward_title}");
		
		tfTotalScore.text = gameManager.Score.ToString();
		
		btPlayAgain = mcPopupOffgame.getChildByName<MovieClip>("btPlayAgain");
		localizationUtils.AddTranslationButton(btPlayAgain, "{play_again}");
		
		// Progress is reset as soon as the page is entered, so the start page that follows offers
		// no Continue.
		playerData.Reset();
		playerData.Save();
		
		var tempFinalScore = gameManager.Score;
		
		btPlayAgain.visible = false;
		btMenu.visible = false;
		
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", tempFinalScore);
	}
	
	private void OnFinalRewardExec (FiniteStateMachine.FSMObject self, float time)
    {
		if (Input.GetKeyDown(KeyCode.Space) && btPlayAgain.visible && inputEnabled) {
			State = StartPage;
		}
	}
	
	private void OnFinalRewardExit (FiniteStateMachine.FSMObject self, float time)
    {
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
		
		Debug.Log("ON FINAL REWARD EXIT");
		
		// Besides removing both overlays, stops the end jingle that was started on entry.
		offgameSoundsManager.SendMessage("StopJingleSource");
	}
	
	// Ingame methods
	public void InitIngameNavBarButtons(MovieClip mc)
	{
		// Same binding as InitOffgameNavBarButtons, but the buttons sit inside the clip's
		// mcNavBarIngame child.
		btSoundOff = mc.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btSoundOff");
		btSoundOn =  mc.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btSoundOn");
		btHelp = mc.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btHelp");
		SetupButton(btHelp);
        btHelpEnabled = true;
		
		SetupButton(btSoundOff);
		SetupButton(btSoundOn);
		
		btSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
	}
	
	/// <summary>
	/// Hides the buttons bound by the latest Init...NavBarButtons call; the clip argument is not
	/// read.
	/// </summary>
	public void HideNavBarButtons(MovieClip mc) {
		btHelp.visible = btSoundOn.visible = btSoundOff.visible = false;
	}
	
	/// <summary>
	/// The popup's buttons live on different frames, so it visits frame 1 to wire yes and no and
	/// frame 2 to wire the play button, then hides the popup.
	/// </summary>
	public void InitIngamePopup()
	{
		mcPopupIngame = mcIngame.getChildByName<MovieClip>("mcPopupIngame");
		
        btYes = mcPopupIngame.getChildByName<MovieClip>("btYes");
		btNo = mcPopupIngame.getChildByName<MovieClip>("btNo");
		
		mcPopupIngame.gotoAndStop(1);
		SetupButton(btYes);
		SetupButton(btNo);
		
		mcPopupIngame.gotoAndStop(2);
		btPlayPopup = mcPopupIngame.getChildByName<MovieClip>("btPlayPopup");
		SetupButton(btPlayPopup);

		mcPopupIngame.visible = false;
	}
	
	/// <summary>
	/// Clips listed here are hidden and taken off the stage when the HUD is left.
	/// </summary>
	protected List<MovieClip> flyiersList = new List<MovieClip>();
	/// <summary>
	/// Stack of open in-game popup names with the last node on top. A name appears at most once,
	/// because ShowPopup moves an existing node to the top instead of adding it again.
	/// </summary>
	protected LinkedList<string> popups = new LinkedList<string>();
 
	protected pumpkin.text.TextField tfLoadingLabel;
	protected pumpkin.text.TextField tfLoadingValue;

	protected MovieClip mcStartpage;
	protected MovieClip mcMenuButtons;
	protected MovieClip btPlaySP;
	protected MovieClip btContinueSP;
	protected MovieClip btMoreGames;
	protected MovieClip btHighscore;

	protected MovieClip mcBlackFade;

	protected MovieClip mcLangFlags;

	//PopUp btn
	protected MovieClip btContinue;

	//PopUp level status
	protected TextField tfLevelLabel;

	//PopUp energy string
	protected TextField tfEnergyLabel;
	protected TextField tfEnergyValue;
	protected TextField tfEnergyScore;

	//PopUp pianotEnergy string
	protected TextField tfPianistLabel;
	protected TextField tfPianistValue;
	protected TextField tfPianistScore;
	

	//PopUp try again string
	protected TextField tfTryAgainLabel;

	/// <summary>
	/// True once the reward page has advanced past the last level; Continue and Space then lead to
	/// the final reward page.
	/// </summary>
	protected bool lastReward;

	protected int rewardCurrentLevel;
	
	/// <summary>
	/// Root clip of the HUD, created on entering the HUD and removed on leaving it.
	/// </summary>
	public MovieClip mcIngame;

	protected MovieClip mcScore;

	protected MovieClip mcPianoEnergy;

	protected MovieClip mcSpecialBar;

	protected MovieClip mcAnimatedIngame;

	protected MovieClip mcEnergyBar;

	protected MovieClip btAudio;
	protected MovieClip btSoundOff;
	protected MovieClip btSoundOn;

	protected MovieClip btHelp;
	protected bool btHelpEnabled = true;

	protected MovieClip btPlay;
	protected MovieClip btPause;
	protected MovieClip btQuit;
	protected bool btQuitEnabled = true;

	protected TextField tfScoreLabel;
	protected TextField tfScore;

	protected TextField tfTimeLabel;
	protected TextField tfTime;

	protected TextField tfFoesLabel;
	protected TextField tfRemainingFoes;

	protected MovieClip mcPopupIngame;
	protected MovieClip mcPopupTutorial;
	protected MovieClip btYes;
	protected MovieClip btNo;
	protected MovieClip btPlayPopup;
	protected MovieClip btPlayTutorial;
	
	protected MovieClip mcSvolaz;
	protected MovieClip mcSvolazCombo;
	protected bool dropActive = false;
	protected string comboString;
	protected float startPlayerPositionZ;
	protected float finalPlayerPositionZ;
	protected float progressZ;

	protected TextFormat orangeText;

    protected float pumpActiveTimer = -1;
    protected float pumpActivePeriod = 0.3f;

	protected InputsPumpManager pumpManager;
	protected float energyBarXScaleMaxValue;
	
	protected MovieClip mcBloodAnim;
	
	protected HealthManager playerFakeHealt;
	protected float interfaceHealthValue = 100f; //completely not understandable from a programmer side, this value should be [1..100]
	
	protected HealthManager pianistFakeHealt;
	/// <summary>
	/// Pianist health as a 0–1 bar scale, where 1 means full; the reward page multiplies it by 100.
	/// </summary>
	protected float interfacePianistHealthValue = 1;

	protected bool specialFlyerSent = false;
    protected bool energyLowSent = false;

	/// <summary>
	/// Last player health bar scale, 0–1; a lower new value triggers the damage animations in
	/// OnHealthChanged.
	/// </summary>
	protected float interfaceHealthBarScale = 1.0f;

	protected float armBlinkTime = 0.5f;
	protected float armBlinkTimer = -1f;
	protected int armCurrentFrame = 1;

	protected Color timeColor;

	/// <summary>
	/// Record which HUD animations are running, so UnpauseIngameBars restarts only those.
	/// </summary>
	protected bool healthLostAnimPlaying = false;
	protected bool healthHeartPlaying = false;
	protected bool specialReadyPlaying = false;
	
	/// <summary>
	/// Displays a popup page. With firstTime it pushes the name and, for non-tutorial pages, pauses
	/// the master time source; a redisplay does neither.
	/// </summary>
	protected void ShowPopup(string name, bool firstTime)
    {
        if (firstTime) {
		    popups.AddLast(name);
            
            if(!IsAPopupTutorial(name))
                TimeManager.Instance.MasterSource.Pause();
        }
        
        // deactivate all popup pages
        if ( IsAPopupTutorial(name) ) {
            // Only the plain tutorial uses the separate tutorial clip; other tutorial names leave
            // both clips hidden.
            if ("tutorial" == name) {
    		    mcPopupIngame.gotoAndStop("help");
                mcPopupIngame.visible = false;
                mcPopupTutorial.visible = true;
            } else {
    		    mcPopupIngame.gotoAndStop("help");
                mcPopupIngame.visible = false;
                mcPopupTutorial.visible = false;
            }
        } else {
            // Non-tutorial pages are frame labels of the shared popup clip.
            mcPopupIngame.gotoAndStop(name);
            mcPopupIngame.visible = true;
            mcPopupTutorial.visible = false;
        }
		
        // configure popup content page
        Debug.Log("ShowPopup "+ name);
        switch (name)
        {
		case "paused":
            btPlayPopup.visible = true;
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_paused}");
			break;
		case "quit":
            btPlayPopup.visible = false;
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_quit}");
			break;
		case "help":
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp1"), "{help1}");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2"), "{help2}");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp3"), "{help3}");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp4"), "{help4}");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp7"), "{help7}");
			
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2key"), "{helpZkey}");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp3key"), "{helpXkey}");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp4key"), "{helpCkey}");
            break;
        case "first_tutorial":
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp1"), "{help1}");
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2"), "{help2}");
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp3"), "{help3}");
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp4"), "{help4}");
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp7"), "{help7}");
            
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2key"), "{helpZkey}");
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp3key"), "{helpXkey}");
            localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp4key"), "{helpCkey}");
            break;
		case "tutorial":
			// Frame 1 is the controls tutorial, and pianist, girl and cannon levels use frames 2,
			// 3 and 4 with a single text. If several level flags are set, the last matching check
			// wins.
			if (!gameManager.IsPianistLevel && !gameManager.IsGirlLevel && !gameManager.IsCannonLevel) {
				mcPopupTutorial.gotoAndStop(1);
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp1"), "{help1}");
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp2"), "{help2}");
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp3"), "{help3}");
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp4"), "{help4}");
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp7"), "{help7}");
				
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp2key"), "{helpZkey}");
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp3key"), "{helpXkey}");
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp4key"), "{helpCkey}");
			}
			
			if (gameManager.IsPianistLevel) {
				mcPopupTutorial.gotoAndStop(2);
			
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp1"), "{protect_pianist_tutorial}");
			}
			
			if (gameManager.IsGirlLevel) {
				mcPopupTutorial.gotoAndStop(3);
			
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp1"), "{defend_girls_tutorial}");
			}

			if (gameManager.IsCannonLevel) {
				mcPopupTutorial.gotoAndStop(4);
			
				localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp1"), "{cannon_balls}");
			}
			
			break;
        }
		
		// Help is disabled while a tutorial is on screen and enabled again when RemovePopup pops
		// one.
		if( IsAPopupTutorial(name) )
            EnableBtnHelp(false);
	}
	
    /// <summary>
    /// Brings an open popup to the top without pausing time again, or pushes a new one. With
    /// [tutorial, paused], ShowPopup("tutorial") gives [paused, tutorial] and shows the tutorial.
    /// </summary>
    public void ShowPopup(string name)
    {
        LinkedListNode<string> node = popups.Find(name);
        if (node != null)
        {
            popups.Remove(node);
            popups.AddLast(node);
            ShowPopup(name, false);
        }
        else
            ShowPopup(name, true);       
    }

    /// <summary>
    /// Pops the top popup, hides its page, and undoes its pause or its Help lock, then redisplays
    /// the new top without pausing again. Returns the removed name, or null when the stack is
    /// empty.
    /// </summary>
    public string RemovePopup()
    {
        if(popups.Count == 0) {
            return null;
        }
        
        string name = popups.Last.Value;
        popups.RemoveLast();

        mcPopupIngame.visible = false;

        switch (name)
        {
        case "paused":
            btPlayPopup.visible = false;
            break;
        case "tutorial":
            mcPopupTutorial.visible = false;
            break;
        case "popup_tutorial":
            mcPopupTutorial.visible = false;
            break;
        }
        
        // Only non-tutorial popups paused time when they were pushed, so only they resume it here.
        if(!IsAPopupTutorial(name))
            TimeManager.Instance.MasterSource.Resume();

        if( IsAPopupTutorial(name) )
            EnableBtnHelp(true);
        
        if (popups.Count > 0)
            ShowPopup(popups.Last.Value, false);
        
        return name;
    }
    
    /// <summary>
    /// Matches by substring, so "tutorial", "first_tutorial" and "popup_tutorial" all count as
    /// tutorials.
    /// </summary>
    protected bool IsAPopupTutorial(string name)
    {
        return name.IndexOf("tutorial") > -1;
    }
    
    protected bool IsAQuitPopup(string name)
    {
        return name.IndexOf("quit") > -1;
    }
    
    /// <summary>
    /// Pops every popup, resuming time once for each non-tutorial one, then pushes back the last
    /// tutorial it popped, the lowest one on the stack, so the tutorial stays open.
    /// </summary>
    private void RemoveAllPopupsExceptTutorial()
    {
        string lastTutorial = null;
        string name = null;
        
        name = RemovePopup();
        while(name != null) 
        {
            if(IsAPopupTutorial(name))
            {
                lastTutorial = name;
            }
            
            name = RemovePopup();
        }
        
        if(lastTutorial != null)
        {
            ShowPopup(lastTutorial);
        }
    }
    
	/// <summary>
	/// Clears every mouse-down, enter and leave listener, whichever handler added it.
	/// </summary>
	public void RemoveAllEventFromButton(MovieClip m) {
		m.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
		m.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
		m.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
	}

    /// <summary>
    /// Unlike SetupOffgameButton, adds the HUD handlers without checking for existing ones.
    /// EnableBtnHelp and EnableBtnQuit use their flags to call it only when the button is currently
    /// disabled.
    /// </summary>
    public void SetupButton(MovieClip mc)
    {
		mc.gotoAndStop("up");
        mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
        mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
        mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
    }

	/// <summary>
	/// Removes exactly the HUD handlers and shows the gh frame, so a disabled button no longer
	/// reacts to the mouse.
	/// </summary>
	public void DisableButton(MovieClip mc)
    {
        mc.removeEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
        mc.removeEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
        mc.removeEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
		
		mc.gotoAndStop("gh");
    }

    public void SetIngameInterfaceVisibility(bool visible = true)
    {
		tfScoreLabel.visible = visible;
		tfScore.visible = visible;
		tfTimeLabel.visible = visible;
		tfTime.visible = visible;
		tfFoesLabel.visible = visible;
		tfRemainingFoes.visible = visible;
    }

	/// <summary>
	/// The flag keeps the setup and disable calls paired, so repeated requests for the same state
	/// change nothing.
	/// </summary>
	private void EnableBtnHelp(bool _enable)
    {
        if(btHelpEnabled != _enable) {
            if(_enable) {
                SetupButton(btHelp);
            }
            else {
                DisableButton(btHelp);
            }
                
            btHelpEnabled = _enable;
        }
	}

	private void EnableBtnQuit(bool _enable)
    {
        if(btQuitEnabled != _enable){
            if(_enable) {
                SetupButton(btQuit);
            }
            else
            {
                DisableButton(btQuit);
            }
            btQuitEnabled = _enable;
        }
    }

    /// <summary>
    /// Keeps the pianist's health component, which OnIngameExec and OnSyncFakeToPianistHealth read
    /// for the red bar.
    /// </summary>
    private void PianistReady(Character pianist)
    {
        pianistFakeHealt = pianist.gameObject.GetComponent<HealthManager>();
    }
    
    /// <summary>
    /// Health is on a 0–1 scale and drives the orange bar directly; the value is also kept for the
    /// reward page.
    /// </summary>
    private void OnPianistHealthChanged(float health)
    {
		mcPianoEnergy.getChildByName<MovieClip>("mcOrangeBar").scaleX = health;
		interfacePianistHealthValue = health;  
	}

    private void OnMaxPianistHealth()
    {
        mcPianoEnergy.getChildByName<MovieClip>("mcOrangeBar").scaleX = 1;
		mcPianoEnergy.getChildByName<MovieClip>("mcRedBar").scaleX = 1;
	}

	private void OnEmptyPianistHealth()
    {
        mcPianoEnergy.getChildByName<MovieClip>("mcOrangeBar").scaleX = 0;
		mcPianoEnergy.getChildByName<MovieClip>("mcRedBar").scaleX = 0;
    }
    
	/// <summary>
	/// fakeHealthValue is on a 0–100 scale, so 0.01 turns it into a bar scale: 40 gives 0.4.
	/// </summary>
	private void OnSyncFakeToPianistHealth()
	{
		mcPianoEnergy.getChildByName<MovieClip>("mcRedBar").scaleX = pianistFakeHealt.fakeHealthValue * 0.01f;
	}

	/// <summary>
	/// Stops the HUD animations and jumps the blood clip to its end frame; the playing flags are
	/// left as they are for UnpauseIngameBars.
	/// </summary>
	private void PauseIngameBars()
    {
		mcAnimatedIngame.stop();
		mcBloodAnim.gotoAndStop("end");
		mcEnergyBar.getChildByName<MovieClip>("mcBarHeart").stop();
		mcSpecialBar.getChildByName<MovieClip>("mcBarSpecialIcon").stop();
	}

	private void UnpauseIngameBars()
    {
		if (healthLostAnimPlaying) {
			mcAnimatedIngame.play();
		}
		
		if (healthHeartPlaying) {
			mcEnergyBar.getChildByName<MovieClip>("mcBarHeart").play();
		}
		
		if (specialReadyPlaying) {
			mcSpecialBar.getChildByName<MovieClip>("mcBarSpecialIcon").play();
		}
	}
	
	/// <summary>
	/// Health is a 0–1 bar scale. A drop below the last value plays the damage and blood
	/// animations, whose end-frame scripts rewind and hide them.
	/// </summary>
	private void OnHealthChanged(float health)
    {
		if (interfaceHealthBarScale > health) {
			mcAnimatedIngame.gotoAndPlay("start");
			healthLostAnimPlaying = true;
			
			mcAnimatedIngame.addFrameScript("end", delegate(CEvent n) {
				mcAnimatedIngame.gotoAndStop("start");
				healthLostAnimPlaying = false;
			});
			
			mcBloodAnim.visible = true;
			mcBloodAnim.gotoAndPlay("start");
			mcBloodAnim.addFrameScript("end", delegate(CEvent n)
			{
				mcBloodAnim.gotoAndStop("start");
				mcBloodAnim.visible = false;
			});
		}
		
		// Below 30% health the heart beats, and the low-energy flyer and sound fire once. Rising
		// back to 0.3 or above stops the heart and re-arms the warning, so a drop from 0.5 to 0.25
		// warns once and further drops stay silent.
		if (health < 0.3f) {
			mcEnergyBar.getChildByName<MovieClip>("mcBarHeart").play();
			healthHeartPlaying = true;
			
			if (!energyLowSent) {
				flyierManager.SendMessage("CreateFlyier", new FlyerManager.Flyier(FlyerManager.Flyier.FlyierType.HurryUp, "{low_energy}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.9f)));
				soundsManager.SendMessage("PlayGeneralGameSound", SAB2_SoundsManager.GeneralGameSounds.energy_low);
				energyLowSent = true;            
			}
		}
		else {
			mcEnergyBar.getChildByName<MovieClip>("mcBarHeart").gotoAndStop(1);
			healthHeartPlaying = false;
			energyLowSent = false;
		}
		
		mcEnergyBar.getChildByName<MovieClip>("mcOrangeBar").scaleX = health;
		interfaceHealthBarScale = health;
	}
    
    private void OnMaxHealth()
    {
        mcEnergyBar.getChildByName<MovieClip>("mcOrangeBar").scaleX = 1;
	}

	private void OnEmptyHealth()
    {
        mcEnergyBar.getChildByName<MovieClip>("mcOrangeBar").scaleX = 0;
	}
    
    /// <summary>
    /// rageValue is on a 0–100 scale and sets the bar (40 gives 0.4); at 100 or more the icon
    /// animates.
    /// </summary>
    private void OnSpecialChanged(int rageValue)
    {
		mcSpecialBar.getChildByName<MovieClip>("mcSpecialBar").scaleX = rageValue * 0.01f;
		
		specialFlyerSent = false;
		if (rageValue >= 100) {
			mcSpecialBar.getChildByName<MovieClip>("mcBarSpecialIcon").play();
			specialReadyPlaying = true;
		}
		else {
			mcSpecialBar.getChildByName<MovieClip>("mcBarSpecialIcon").gotoAndStop(1);
			specialReadyPlaying = false;
		}
	}
    
	/// <summary>
	/// Copies the player's health into interfaceHealthValue, which the reward page uses as the
	/// energy score, and moves the red bar from the 0–100 fake value.
	/// </summary>
	private void OnSyncFakeToHealth()
    {
		interfaceHealthValue = playerFakeHealt.HealthValue;
		mcEnergyBar.getChildByName<MovieClip>("mcRedBar").scaleX = playerFakeHealt.fakeHealthValue * 0.01f;
	}

	/// <summary>
	/// Looks up per-level objects by tag, resets per-level HUD state, builds the HUD from
	/// mcIngameClass and wires its buttons, then starts a session, shows the tutorial, and fades
	/// in.
	/// </summary>
	private void OnIngameEnter (FiniteStateMachine.FSMObject self, float time)
    {
        Debug.Log("<<<<<<<<<< INGAME PAGE >>>>>>>>>>" + offgameSoundsManager);
		
		// Alerts, resume flags and the warnings are reset here because these fields outlive the
		// previous level.
		interfaceHealthValue = 100.0f;
		
		player = GameObject.FindGameObjectWithTag("Player");

        playerKinematic = player.GetComponent<PlayerKinematics>();
        soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SAB2_SoundsManager>();
        flyierManager = gameObject.GetComponent<FlyerManager>();
		pumpManager = player.GetComponent<InputsPumpManager>();
		
		playerFakeHealt = player.GetComponent<HealthManager>();
		
		interfacePianistHealthValue = 1.0f;
		mcSpecialWeaponReady = null;
		mcGirlAlert = null;
		resumeSpecialWeaponReady = false;
		resumeGirlAlert = false;
        energyLowSent = false;
		
		mcIngame = new MovieClip(SAB2_Interface.SWFPath + "mcIngameClass");
		
		InitIngameNavBarButtons(mcIngame);

		offgameSoundsManager.SendMessage("StopMusic");
		
		soundsManager.SendMessage("PlayIngameMusic");
		
		
		// Prepare stage
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		flyiersList = new List<MovieClip>();

        mcNorronorLogo = mcIngame.getChildByName<MovieClip>("mcNorronorLogo");
        if( !mcNorronorLogo.hasEventListener(MouseEvent.CLICK) )
            mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
            		
		mcPopupTutorial = mcIngame.getChildByName<MovieClip>("mcPopupTutorial");
		mcPopupTutorial.visible = false;
		btPlayTutorial = mcPopupTutorial.getChildByName<MovieClip>("btPlayTutorial");
		SetupButton(btPlayTutorial);

        tfTimeLabel = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTimeLabel");
        tfTime = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTime");

        tfScoreLabel = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScoreLabel");
        tfScore = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScore");
		
		tfFoesLabel = mcIngame.getChildByName<MovieClip>("mcFoes").getChildByName<TextField>("tfScoreLabel");
		tfRemainingFoes = mcIngame.getChildByName<MovieClip>("mcFoes").getChildByName<TextField>("tfScore");
		
		// Keeps the original time color so OnIngameExec can restore it after showing red.
		timeColor = tfTime.textFormat.color;

        localizationUtils.AddTranslationText(tfScoreLabel, "{hud_score}");
        localizationUtils.AddTranslationText(tfTimeLabel, "{hud_time}");
		localizationUtils.AddTranslationText(tfFoesLabel, "{remaining_foes}");
		
        tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime);
        tfScore.text = gameManager.Score.ToString();

        mcAnimatedIngame = mcIngame.getChildByName<MovieClip>("mcAnimatedIngame");

        mcEnergyBar = mcAnimatedIngame.getChildByName<MovieClip>("mcEnergyBar");
		mcSpecialBar = mcAnimatedIngame.getChildByName<MovieClip>("mcSpecialBar");
		
        mcAnimatedIngame.gotoAndStop(1);
        mcSpecialBar.getChildByName<MovieClip>("mcBarSpecialIcon").gotoAndStop(1);
        mcEnergyBar.getChildByName<MovieClip>("mcBarHeart").gotoAndStop(1);
		
		// Seeds the last health scale from the energy bar, so the first health change is compared
		// against it.
		interfaceHealthBarScale = mcEnergyBar.scaleX;
		
		mcPianoEnergy = mcIngame.getChildByName<MovieClip>("mcPianoEnergy");
		localizationUtils.AddTranslationText(mcPianoEnergy.getChildByName<TextField>("tfPianoEnergy"), "{ingame_pianoplayer}"); 
		
		mcPianoEnergy.visible = gameManager.IsPianistLevel;
		
		//reason is that interface reads increments in bar value and not actual value for update
		OnMaxPianistHealth();
		
		stage.addChild(mcIngame);

        // InitIngamePopup reads mcIngame, which must already exist.
        InitIngamePopup();

        btPlay = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPlay");
        btPause = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPause");
        btQuit = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btQuit");

        SetupButton(btPlay);
        SetupButton(btPause);
        SetupButton(btQuit);
        
        btQuitEnabled = true;

        btPlay.visible = false;
		
		mcBloodAnim = mcIngame.getChildByName<MovieClip>("mcBloodAnim");
		mcBloodAnim.gotoAndStop("start");
		mcBloodAnim.visible = false;
		mcBloodAnim.alpha = 0.8f;
		
        gameManager.SendMessage("NewSession");
		
        // The tutorial is pushed at the start; as a tutorial it leaves the master time running and
        // disables Help.
        ShowPopup("tutorial");
		
		startPlayerPositionZ = player.transform.position.z;
		
		// Resets the special bar and its alert to empty at the start of the level.
		OnSpecialEmpty();
		
		LevelRoot.Instance.BroadcastMessage("IngameStarted", UnityEngine.SendMessageOptions.DontRequireReceiver);

		GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0.5f));
    }
	
	public void SetupBalanceBar(bool _visible, int _greenZoneWidth = 1, int _yellowZoneWidth = 1)
	{		
	}

	public void UpdateBalanceBar(int _value)
	{
	}

	/// <summary>
	/// Shows or hides the time and score panels together.
	/// </summary>
	private void HideShowIngame(bool _visible)
    {
		mcIngame.getChildByName<MovieClip>("mcTime").visible = _visible;
		mcIngame.getChildByName<MovieClip>("mcScore").visible = _visible;
	}

	/// <summary>
	/// P toggles pause by the state of the master time source: when paused it pops everything
	/// except the tutorial, otherwise it pushes the paused popup.
	/// </summary>
	private void OnIngameExec (FiniteStateMachine.FSMObject self, float time)
    {
        float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		if (Input.GetKeyDown(KeyCode.P))
        {
			if (TimeManager.Instance.MasterSource.IsPaused)
			    RemoveAllPopupsExceptTutorial();
			else
				ShowPopup("paused");
		}
		
		// While the fake health is moving, the red bar follows its 0–100 value, e.g. 60 gives 0.6.
		if (playerFakeHealt.IsFakeBarMoving) {
			mcEnergyBar.getChildByName<MovieClip>("mcRedBar").scaleX = playerFakeHealt.FakeHealtValue / 100.0f;
		}
		
		if (gameManager.IsPianistLevel && pianistFakeHealt != null && pianistFakeHealt.IsFakeBarMoving) {
			mcPianoEnergy.getChildByName<MovieClip>("mcRedBar").scaleX = pianistFakeHealt.FakeHealtValue / 100.0f;
		}
		
		// The time turns red below 16 and gets its stored color back above 16. At exactly 16
		// neither branch runs, so the color stays as it was.
		if (gameManager.GameplayTime > 16 && tfTime.textFormat.color != timeColor)
		{
			tfTime.textFormat.color = timeColor;
		}
		
		if (gameManager.GameplayTime < 16 && tfTime.textFormat.color == timeColor)
		{
			tfTime.textFormat.color = Color.red;
		}
		
        tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime);
	}

	/// <summary>
	/// Removes the flyers, alerts and the HUD clip, notifies the level objects, fades out and stops
	/// all gameplay sound.
	/// </summary>
	private void OnIngameExit (FiniteStateMachine.FSMObject self, float time)
    {
		Debug.Log("INGAME EXIT");
		
        if (flyiersList.Count > 0)
        {
            foreach (MovieClip mc in flyiersList)
            {
                mc.visible = false;
                stage.removeChild(mc);
            }
        }
        
		RemoveBlinkAlerts();
		
        flyiersList.Clear();

        stage.removeChild(mcIngame);

        // Level objects receive OnReset before OnExitGame.
        LevelRoot.Instance.BroadcastMessage("OnReset");
		
        LevelRoot.Instance.BroadcastMessage("OnExitGame");
		
		gameObject.SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeOut, 0.5f));
		
		soundsManager.SendMessage("StopAllSources");
	}
	
	/// <summary>
	/// Shared by every clip wired with SetupButton. It records the press time and dispatches by
	/// clip name, and unlike the offgame handlers it does not check inputEnabled.
	/// </summary>
	private void OnBtnsClick(CEvent evt)
    {
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("dn");
        lastClickPressTime = TimeManager.Instance.MasterSource.TotalTime;
		
		switch (mc.name)
        {
            // The visible sound button shows the current setting, so clicking Off turns sounds and
            // music on and swaps to the On button.
            case "btSoundOff":
                btSoundOff.visible = false;
                btSoundOn.visible = true;
				SoundsManager.Instance.SoundsActive = true;
				SoundsManager.Instance.MusicActive = true;
                break;
            case "btSoundOn":
                btSoundOff.visible = true;
                btSoundOn.visible = false;
				SoundsManager.Instance.SoundsActive = false;
				SoundsManager.Instance.MusicActive = false;
                break;
            case "btHelp":
				offgameSoundsManager.SendMessage("PlayClick");
                // Help does something different per state: it reveals the start page's overlay and
                // locks the Help button, pushes the help popup in the HUD, and shows the separate
                // help overlay on reward pages.
                if(State == StartPage)
                {
                    mcOffgame.visible = true;
					InitOffgameNavBarButtons(mcOffgame);
			        EnableBtnHelp(false);
                    if(btHelp != null)
                        btHelp.visible = false;
                }
                else if(State == IngamePage)
                {
                    mcPopupIngame.gotoAndStop("help");
                    ShowPopup("help");
				}
                else {
                    ShowOffgameHelp();
				}
                break;
            // ingame
            case "btYes":
                // pop up everything
                while (RemovePopup() != null);
				// By the time the state changes, the loop above has emptied the popup stack and
				// resumed time once for each non-tutorial popup.
				State = StartPage;
				break;            
			case "btNo":
                RemovePopup();
				break;
			case "btPlayPopup":
            case "btPlayTutorial":
                // Play on a tutorial pops it and tells the level objects to start; on the paused
                // popup it only pops.
                string n = RemovePopup();
                if(IsAPopupTutorial(n))
                {
                    LevelRoot.Instance.BroadcastMessage("OnInterfacePlayPressed");
                }
				break;			
			case "btPlay":
                // Resumes play by popping every popup while keeping any tutorial on screen.
                RemoveAllPopupsExceptTutorial();
				break;            
			case "btPause":
                ShowPopup("paused");
				break;
			case "btQuit":
                ShowPopup("quit");
				break;
		}
	}
	
	private void OnBtnsEnter(CEvent evt)
    {
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("ov");
		
	}
	
	private void OnBtnsLeave(CEvent evt)
    {
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("up");
		
	}
	
	// Help
	
	// Interface offgame management
	
	protected MovieClip mcOffgameHelp;
	protected MovieClip mcPopupOffgameHelp;
	
	protected MovieClip mcWoodHeader;
	protected MovieClip btHelpBack;
	protected MovieClip btHelpSoundOn;
	protected MovieClip btHelpSoundOff;
	protected MovieClip btHelpMenu;
	protected MovieClip btHelpHelp;
	
	protected TextField tfOffgameHelp1;
	protected TextField tfOffgameHelp2;
	protected TextField tfOffgameHelp3;
	protected TextField tfOffgameHelp4;
	protected TextField tfOffgameHelp5;
	protected TextField tfOffgameHelp6;
	protected TextField tfOffgameHelp7;
	protected TextField tfOffgameHelp2key;
	protected TextField tfOffgameHelp3key;
	protected TextField tfOffgameHelp4key;
	
	/// <summary>
	/// Builds a second offgame root on the help frame, separate from mcOffgame, wires its own sound
	/// and menu buttons, and adds it to the stage hidden. ShowOffgameHelp and HideOffgameHelp
	/// toggle it, and the reward exits remove it.
	/// </summary>
	private void InitOffgameHelp()
	{
		mcOffgameHelp = new MovieClip(SAB2_Interface.SWFPath + "mcOffgameClass");
		
		mcPopupOffgameHelp = mcOffgameHelp.getChildByName<MovieClip>("mcPopupOffgame");
		mcPopupOffgameHelp.gotoAndStop("help");

		btHelpSoundOff = mcOffgameHelp.getChildByName<MovieClip>("btSoundOff");
		btHelpSoundOn =  mcOffgameHelp.getChildByName<MovieClip>("btSoundOn");
		btHelpMenu = mcOffgameHelp.getChildByName<MovieClip>("btMenu");
		btHelpHelp = mcOffgameHelp.getChildByName<MovieClip>("btHelp");
		
		SetupOffgameButton(btHelpMenu, String.Empty);
		SetupButton(btHelpSoundOff);
		SetupButton(btHelpSoundOn);
		btHelpSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btHelpSoundOff.visible = !SoundsManager.Instance.SoundsActive;
		
		mcWoodHeader = mcPopupOffgameHelp.getChildByName<MovieClip>("mcWoodHeader");
		tfOffgameHelp1 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp1");
		tfOffgameHelp2 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2");
		tfOffgameHelp3 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp3");
		tfOffgameHelp4 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp4");
		tfOffgameHelp5 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp5");
		tfOffgameHelp6 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp6");
		tfOffgameHelp7 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp7");
		tfOffgameHelp2key = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2key");
		tfOffgameHelp3key = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp3key");
		tfOffgameHelp4key = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp4key");
		
		localizationUtils.AddTranslationText(mcWoodHeader.getChildByName<TextField>("tfLabel"), "{ingame_help_header}");
		
		localizationUtils.AddTranslationText(tfOffgameHelp1, "{help1}");
		localizationUtils.AddTranslationText(tfOffgameHelp2, "{help2}");
		localizationUtils.AddTranslationText(tfOffgameHelp3, "{help3}");
		localizationUtils.AddTranslationText(tfOffgameHelp4, "{help4}");
		localizationUtils.AddTranslationText(tfOffgameHelp5, "{help5}");
		localizationUtils.AddTranslationText(tfOffgameHelp6, "{help6}");
		localizationUtils.AddTranslationText(tfOffgameHelp7, "{help7}");
		
		localizationUtils.AddTranslationText(tfOffgameHelp2key, "{helpZkey}");
		localizationUtils.AddTranslationText(tfOffgameHelp3key, "{helpXkey}");
		localizationUtils.AddTranslationText(tfOffgameHelp4key, "{helpCkey}");
		
		btHelpBack = mcPopupOffgameHelp.getChildByName<MovieClip>("btBack");
		localizationUtils.AddTranslationButton(btHelpBack, "{back}", LocalizedButton.Alignment.left, false);
		// The overlay's own Help button is hidden, since the overlay is already the help page.
		btHelpHelp.visible = false;
		
        stage.addChild(mcOffgameHelp);
		mcOffgameHelp.visible = false;
	}
	
	private void ShowOffgameHelp()
	{
		mcOffgameHelp.visible = true;
	}
	
	private void HideOffgameHelp()
	{
		mcOffgameHelp.visible = false;
	}
	
	/// <summary>
	/// Reveals Menu on any reward page, plus Play Again on the final page or Try Again on the
	/// negative page; it does nothing on the start page.
	/// </summary>
	public void ShowContinueButtons() {
		if(State == StartPage)
            return;
		
		btMenu.visible = true;
		
		if(State == FinalRewardPage) {
			btPlayAgain.visible = true;
		}
		else if(State == NegRewardPage) {
            btTryAgain.visible = true;
		}
	}
	
	/// <summary>
	/// While locked, the offgame handlers and the Space shortcuts on the negative and final reward
	/// pages ignore input.
	/// </summary>
	public void LockInput() {
		inputEnabled = false;
	}
    
	public void UnlockInput() {
		inputEnabled = true;
	}
}
