/*
 * Tracks a rage counter clamped to 0..MAX_SPECIAL_VALUE and reports its state to the interface
 * object tagged "Interface" as changed, full or empty. Reaching the maximum plays the star
 * particles. The rageMaxReached flag ensures the "max" message fires once per fill rather than on
 * every later add. When the rage animation finishes, the stars stop, aura and dust effects spawn
 * at their position, and the SpecialHit sound is requested from this object.
 */
using UnityEngine;

public class RageController : MonoBehaviour {
	public static int MAX_SPECIAL_VALUE = 100;
	
	public ParticleSystem rageStarsParticles;
	
	protected SAB2_Interface interfaces;
	
	protected int rageCounter = 0;
	
	protected bool usingRage = false;
	protected bool rageMaxReached = false;
	
	protected EffectsManager fxManager;
	
	public int Rage { get { return rageCounter; } }
	public bool RageReady { get { return rageCounter >= MAX_SPECIAL_VALUE; } }
	
	protected float rageUpdateTime = -1;
	protected float rageUpdateInterval = 1f;
	
	void OnReset() {
		rageCounter = 0;
		rageMaxReached = false;
		usingRage = false;
	}
	
	/// <summary>
	/// Example: at 95, adding 10 clamps to 100, and since the flag is false, OnSpecialMax is sent,
	/// the stars play, and the flag is set. A later add of 5 stays at 100 and sends nothing. Adding
	/// -20 gives 80, which clears the flag and sends OnSpecialChanged(80). Any result of 0 sends
	/// OnSpecialEmpty.
	/// </summary>
	protected void AddToRage(int value) {
		rageCounter += value;
		rageCounter = Mathf.Clamp(rageCounter, 0, MAX_SPECIAL_VALUE);
		
		if(rageMaxReached && rageCounter < MAX_SPECIAL_VALUE) {
			rageMaxReached = false;
		}
		
		
		if(rageCounter < MAX_SPECIAL_VALUE && rageCounter > 0) {
			interfaces.SendMessage("OnSpecialChanged", rageCounter);
			
		} else if(rageCounter >= MAX_SPECIAL_VALUE) {
			
			if(!rageMaxReached) {
				interfaces.SendMessage("OnSpecialMax");
				rageStarsParticles.Play(true);
			}
			
		} else {
			interfaces.SendMessage("OnSpecialEmpty");
		}
		
		if(!rageMaxReached && rageCounter >= MAX_SPECIAL_VALUE) {
			rageMaxReached = true;
		}
	}
	
	protected void OnDepletedRage() {
		rageCounter = 0;
		interfaces.SendMessage("OnSpecialEmpty");
		rageMaxReached = false;
	}
	
	protected void OnRageAnimationFinished() {
		rageStarsParticles.Stop(true);
		
		fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(
			EffectsManager.FxType.Rage_aura, rageStarsParticles.transform.position));
		
		fxManager.SendMessage("PlayFx", new EffectsManager.FxParams(
			EffectsManager.FxType.Dust, rageStarsParticles.transform.position));
		
		// Sent as a message to this game object, so any component here with a PlayPlayerSound
		// method, such as PlayerSounds, receives the SpecialHit type.
		gameObject.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.SpecialHit);
	}
	
	void Start () {
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>();	
		rageCounter = 0;
		rageMaxReached = false;
		
		rageUpdateTime = TimeManager.Instance.MasterSource.TotalTime;
		
		fxManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<EffectsManager>();
	}
}
