/*
 * Plays one character's sound effects and voice clips in response to gameplay messages such as
 * hits, attacks, falls and deaths. Start builds the audio sources: a pool of three for effects,
 * one shared voice source, one actions source, and a pool of three boss sources that is filled
 * only for bosses. Effects and boss sounds take the first idle source in their pool and are
 * dropped when every source is busy. All voices share the single voice source. Pain ("suffer")
 * voices are thinned out by a timer and a repeating pattern. Start must run before the handlers,
 * since it sets isPlayer, charRef and every source.
 */
using UnityEngine;

public class PlayerSounds : MonoBehaviour {
	public AudioClip[] grunt;
	public AudioClip[] fall;
	public AudioClip[] hit;
	public AudioClip[] death;
	public AudioClip[] block;
	public AudioClip[] swish;
	public AudioClip[] suffer;
	
	public AudioClip axeHit;
	public AudioClip rage; 
	public AudioClip specialHit;
	
	
	
	public AudioClip lancioBottiglia;
	
	
	public AudioClip lancioOggetto;
	public AudioClip presaOggetto;
	public AudioClip splash;
	public AudioClip bossSpecial1;
	
	public AudioClip bossSpecial2;
	public AudioClip bossSpecial3;
	public AudioClip finalBossCharge;
	public AudioClip[] girlCry;
	
	protected PlayerKinematics kinematics;

	protected AudioSource[] playerAudioSource;
	protected AudioSource[] bossAudioSource;
	
	protected AudioSource playerVoices;
	protected AudioSource[] BossSource;
	protected AudioSource playerActionsSource;
	
	protected Character charRef;
	
	protected bool footstepPlayed;
	protected bool isPlayer;
	protected bool playerHaveToPlaySuffer;
	
	protected bool fallPlayed = false;
	
	protected int effortIndex;
	protected int sufferIndex;
	
	/// <summary>
	/// Total time of the last suffer voice. It stays at -1 until IngameStarted sets it for the
	/// player.
	/// </summary>
	protected float playerSufferTimer = -1;
	/// <summary>
	/// Minimum gap, in master-source total time, after which a suffer voice plays regardless of the
	/// pattern.
	/// </summary>
	protected float playerSufferInterval = 20;
	
	protected int[] effortToPlay = new int[]{
		2,0,3,1,0,3,1,3,
		2,0,1,2,3,0,1,
		2,1,3,3
	} ;
	
	/// <summary>
	/// Repeating pattern read by PlaySuffer through sufferIndex modulo its 28 entries. Only 6
	/// entries are true, so inside the interval roughly one hit in five gets a voice.
	/// </summary>
	protected bool[] sufferSequence = new bool[]{
		false,false,false,true,false,false,false,false,   
		true,false,false,false,false,true,false,false,     // 16
		false,false,false,true,false,false,false,true,
		false,true,false,false
	} ;
	
	public enum PlayerSoundType {
		Hit = 0,
		FallOnGround = 1,
		Block = 2,
		Swish = 3,
		Splash = 4,
		Rage = 5,
		SpecialHit= 6, 
		AxeHit = 7
		
	}
	public enum PlayerActionsType {
		ObjectTaken = 0,
		
	}
	
	public enum BossSounds {
		BossLiferHit = 0,
		BossLiferTurn = 1,
		
		SorcererStart = 2,
		SorcererLightining = 3,
		
		BossGrunt1 = 4,
		BossGrunt2 = 5,
		
		BossAxe = 6,
		FinalBossCharge = 7
	}
	
	public enum PlayerVoicesType {
		Grunt = 0,
		Death = 1,
		Suffer = 2,
		GirlCry = 3
	}
	
	void OnGirlHasBeenGrabbed() {
		if(charRef.IsGrabbed) {
			PlayPlayerVoice(PlayerVoicesType.GirlCry);
		}
	}
	
	void OnAttack(){
		if(isPlayer)
			PlayPlayerSound(PlayerSoundType.Swish);
	}
	
	/// <summary>
	/// Chooses a sound from the move type of the current movement. Move types that are not listed
	/// play nothing.
	/// </summary>
	void OnAttackCharge(){
		MovelistManager.Movement movement = charRef.CurrentMovement;
		bool playGrunt;
		switch(movement.moveData.moveType){
			
		case MovelistManager.MoveTypes.BossAxeAttack:
			PlayBossSounds(BossSounds.BossAxe);
			break;
		case MovelistManager.MoveTypes.BossChainAttack:
			PlayBossSounds(BossSounds.BossLiferHit);
			break;
		case MovelistManager.MoveTypes.BossDanceAttack:
			PlayBossSounds(BossSounds.SorcererStart);
			break;
		case MovelistManager.MoveTypes.BossTornadoAttack:
			PlayBossSounds(BossSounds.BossLiferTurn);
			break;
		case MovelistManager.MoveTypes.BossSlamAttack:
			PlayBossSounds(BossSounds.BossGrunt1);
			break;
		// Plays two sounds, each taking its own free boss source if one is idle.
		case MovelistManager.MoveTypes.BossRamAttack:
			PlayBossSounds(BossSounds.FinalBossCharge);
			PlayBossSounds(BossSounds.BossGrunt2);
			break;
		case MovelistManager.MoveTypes.specialMoveOne:
			PlayPlayerSound(PlayerSoundType.Rage);
			break;
		// Random.Range(0,1000) yields 0..999. Against a human target, 334 of those values are
		// multiples of 3, giving about a 1-in-3 grunt chance. Otherwise 143 are multiples of 7,
		// about 1 in 7.
		case MovelistManager.MoveTypes.NPCPunchAttack:
			if(charRef.NPC_AI_Behaviour.CurrentTarget.IsHumanPlayer){
				playGrunt = Random.Range(0,1000) % 3 == 0;
			}else{
				playGrunt = Random.Range(0,1000) % 7 == 0;
			}
			if(playGrunt){
				PlayPlayerVoice(PlayerVoicesType.Grunt);
			}
			break;
		}
	}
	
	void OnRespawn() {
		fallPlayed = false;
	}
	
	void IngameStarted(){
		if(isPlayer){
			playerSufferTimer = TimeManager.Instance.MasterSource.TotalTime;
		}
	}
	
	void OnNotifyHit(MovelistManager.HitData hitData) {
		// A hit with no hitByWho is treated as coming from a boss, and only the suffer voice is
		// tried, with no impact sound.
		bool isFromBoss = hitData.hitByWho == null;
		if(isFromBoss){
			PlaySuffer();
			return;
		}
		if(hitData.hitByWho.tag == "BossIndian"){
			PlayPlayerSound(PlayerSoundType.AxeHit);
		}else{
			PlayPlayerSound(PlayerSoundType.Hit);
		}
		PlaySuffer();
	}
	
	/// <summary>
	/// Reacts only when the passed character is this object, so a splash reported for another
	/// character stays silent here.
	/// </summary>
	void SplashFxPlayed(Character c) {
		
		if(c.gameObject == gameObject) {
			PlayPlayerSound(PlayerSoundType.Splash);
		}
	}
	
	void OnNotifyHasHitTheGround() {
		PlayPlayerSound(PlayerSoundType.FallOnGround);
	}
	
	void OnNotifyDeath(Character c) {
		if(c.gameObject == gameObject) {
			PlayPlayerVoice(PlayerVoicesType.Death);
		}
	}
	
	/// <summary>
	/// Picks a clip for the effect type and plays it on the first idle effects source. If all three
	/// sources are busy, the sound is skipped entirely.
	/// </summary>
	public void PlayPlayerSound(PlayerSoundType sound) {
		AudioSource source = GetFreeSource(playerAudioSource);
		if(source != null) {
			switch (sound) {
			case PlayerSoundType.FallOnGround:
				if(fall != null)
					source.clip = fall[Random.Range(0, fall.Length)];
				break;
			case PlayerSoundType.Hit:
				// The index is a 0..999 draw taken modulo the array length. With 4 clips, each
				// gets 250 values. With 3 clips, index 0 gets 334 and the others 333.
				int randomHitIndex = Random.Range(0,1000) % hit.Length ;
				source.clip = hit[randomHitIndex];
				break;
			case PlayerSoundType.Block:
				source.clip = block[Random.Range(0, block.Length)];
				break;
				
			case PlayerSoundType.Swish:
				if(swish != null)
					source.clip = swish[Random.Range(0, swish.Length)];
				break;
			case PlayerSoundType.Splash:
				source.clip = splash;
				break;
			case PlayerSoundType.Rage:
				source.clip = rage;
				break;
			case PlayerSoundType.SpecialHit:
				Debug.Log("######################################################################################################");
				source.clip = specialHit;
				break;
			case PlayerSoundType.AxeHit:
				source.clip = axeHit;
				break;
			}
			SoundsManager.Instance.PlaySource(source);
		}
	}
	
	/// <summary>
	/// Every voice type writes its clip into the one shared playerVoices source, unlike effects,
	/// which draw from a pool.
	/// </summary>
	private void PlayPlayerVoice (PlayerVoicesType voiceType) {
		switch(voiceType) {
		case PlayerVoicesType.Grunt:
			playerVoices.clip = grunt[Random.Range(0, grunt.Length)];
			SoundsManager.Instance.PlaySource(playerVoices);
			break;
		case PlayerVoicesType.Death:
			playerVoices.clip = death[Random.Range(0, death.Length)];			
			break;
		case PlayerVoicesType.GirlCry:
			playerVoices.clip = girlCry[Random.Range(0, girlCry.Length)];
			break;
		};
		
		
		SoundsManager.Instance.PlaySource(playerVoices);
	}
	
	/// <summary>
	/// For the player, if more than playerSufferInterval has passed since the last suffer voice, a
	/// voice always plays and the timer restarts. Otherwise the next pattern entry decides, and a
	/// hit only resets the timer when it plays. Example: the timer is set at 0, a hit at 25 plays
	/// (25 &gt; 20) and sets the timer to 25, and a hit at 30 consults the pattern. Girls and
	/// bosses never suffer here, and other characters use the pattern alone.
	/// </summary>
	void PlaySuffer(){
		if(isPlayer){
			if(TimeManager.Instance.MasterSource.TotalTime - playerSufferTimer > playerSufferInterval){
				playerSufferTimer = TimeManager.Instance.MasterSource.TotalTime;
				playerVoices.clip = suffer[Random.Range(0, suffer.Length)];
				SoundsManager.Instance.PlaySource(playerVoices);	
			}else{
				if(sufferSequence[(sufferIndex++)%sufferSequence.Length]){
					playerSufferTimer = TimeManager.Instance.MasterSource.TotalTime;
					playerVoices.clip = suffer[Random.Range(0, suffer.Length)];
					SoundsManager.Instance.PlaySource(playerVoices);
				}
			}
		}else{
			if(!charRef.IsGirl && !charRef.IsABoss){
				if(sufferSequence[(sufferIndex++)%sufferSequence.Length]){
					playerVoices.clip = suffer[Random.Range(0, suffer.Length)];
					SoundsManager.Instance.PlaySource(playerVoices);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Several boss sound values share a clip. BossLiferHit, SorcererStart and BossGrunt1 all play
	/// bossSpecial1, while BossLiferTurn, SorcererLightining and BossGrunt2 all play bossSpecial2.
	/// </summary>
	private void PlayBossSounds (BossSounds voiceType) {
		AudioSource source = GetFreeSource(BossSource);
		if(source == null)
			return;
		switch(voiceType) {
		case BossSounds.BossLiferHit:
		case BossSounds.SorcererStart:
		case BossSounds.BossGrunt1:
			source.clip = bossSpecial1;
			break;
		case BossSounds.BossLiferTurn:
		case BossSounds.SorcererLightining:
		case BossSounds.BossGrunt2:
			source.clip = bossSpecial2;
			break;
		    
		case BossSounds.BossAxe:
			source.clip = bossSpecial3;
			break;
		case BossSounds.FinalBossCharge:
			source.clip = finalBossCharge;
			break;
		}
		SoundsManager.Instance.PlaySource(source);
	}
	
	private void PlayPlayerActions (PlayerActionsType actionsType) {
		switch (actionsType){
		case PlayerActionsType.ObjectTaken:
			playerActionsSource.clip = presaOggetto;
			break;
		}
		SoundsManager.Instance.PlaySource(playerActionsSource);
		
	}
	
	/// <summary>
	/// Linear scan that returns the first source not currently playing, or null when every one is
	/// busy.
	/// </summary>
	private AudioSource GetFreeSource(AudioSource[] sources) {
		foreach(AudioSource source in sources) {
			if(!source.isPlaying)
				return source;
		}
		return null;
	}
	
	void Start () {
		isPlayer = gameObject.tag == "Player";
		charRef = gameObject.GetComponent<Character>();
		
		playerAudioSource = new AudioSource[3];
		// Starts the pattern at a random offset so that different characters do not step through
		// the suffer sequence in lockstep.
		sufferIndex = Random.Range(0,sufferSequence.Length) ;
		
		for(int i = 0; i < playerAudioSource.Length; i++) {
			playerAudioSource[i] = gameObject.AddComponent<AudioSource>();
			playerAudioSource[i].playOnAwake = false;
			playerAudioSource[i].loop = false;
			playerAudioSource[i].volume = 1.0f;
			playerAudioSource[i].rolloffMode = AudioRolloffMode.Linear;
		}
		
		playerVoices = gameObject.AddComponent<AudioSource>();
		playerVoices.playOnAwake = false;
		playerVoices.loop = false;
		playerVoices.volume = 1.0f;
		playerVoices.rolloffMode = AudioRolloffMode.Linear;
		
		playerActionsSource = gameObject.AddComponent<AudioSource>();
		playerActionsSource.playOnAwake = false;
		playerActionsSource.loop = false;
		playerActionsSource.volume = 1.0f;
		playerActionsSource.rolloffMode = AudioRolloffMode.Linear;
		
		// The array always has three slots, but the sources are only created for bosses and big
		// bosses.
		BossSource = new AudioSource[3];
		if(charRef.IsABoss || charRef.IsBigBoss){
			for(int i = 0; i < BossSource.Length; i++) {
				BossSource[i] = gameObject.AddComponent<AudioSource>();
				BossSource[i].playOnAwake = false;
				BossSource[i].loop = false;
				BossSource[i].volume = 1.0f;
				BossSource[i].rolloffMode = AudioRolloffMode.Linear;
			}
		}
		
		kinematics = gameObject.GetComponent<PlayerKinematics>();
		effortIndex = Random.Range(0,effortToPlay.Length) ;
	}
}
