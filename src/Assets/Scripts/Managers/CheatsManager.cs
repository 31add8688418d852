/*
 * Each frame, Update calls HandleCheats, which turns single key presses into direct actions: it
 * changes the master time multiplier, sends named messages to objects found by tag, sets pages on
 * the SAB2_Interface, and passes a block movement to arrow containers. Keys "1" and "2" share
 * prevFixedDeltaTime so that the physics step is slowed and then restored in step with the time
 * multiplier. Key "5" needs movelistManager, which is only set when OnLevelStarted_Managers has
 * run. Any tag lookup that finds no object makes its key throw when the result is used.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class CheatsManager : MonoBehaviour
{
	/// <summary>
	/// A value of zero means no slowdown is in place; any other value is the physics step to
	/// restore. For example, with a fixedDeltaTime of 0.02, key "1" stores 0.02 and sets 0.002, and
	/// pressing "1" again does not compound the slowdown because the stored value is already
	/// nonzero.
	/// </summary>
	protected float prevFixedDeltaTime;
	
	protected MovelistManager movelistManager;
	
	
	private void OnGUI()
	{
	}

	private void OnLevelStarted_Managers()
	{
		// Stays null until this method runs, and key "5" dereferences it.
		movelistManager = gameObject.GetComponent<MovelistManager>();
	}

	private void HandleCheats()
	{
		if (Input.GetKeyDown("1"))
		{
			TimeManager.Instance.MasterSource.TimeMultiplier = 0.1f;

			// MASTER prevStuff
			if (prevFixedDeltaTime == 0)
			{
				prevFixedDeltaTime = Time.fixedDeltaTime;
				Time.fixedDeltaTime *= 0.1f;
			}
		}
		
		if (Input.GetKeyDown("2"))
		{
			TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;

			
			// MASTER prev stuff
			if (prevFixedDeltaTime > 0)
				Time.fixedDeltaTime = prevFixedDeltaTime;
			// Cleared so that the next press of "1" stores the current step again.
			prevFixedDeltaTime = 0;
		}
		
		if (Input.GetKeyDown("3"))
		{
			// Only the time multiplier changes here; the physics step is left as it is, and key
			// "2" restores nothing that this key set.
			TimeManager.Instance.MasterSource.TimeMultiplier = 2.0f;
		}

		if (Input.GetKeyDown("4"))
		{
			GameObject.FindGameObjectWithTag("NPC_test1").BroadcastMessage("OnMoveTo");
			GameObject.FindGameObjectWithTag("NPC_test2").BroadcastMessage("OnMoveTo");
		}

		if (Input.GetKeyDown("5"))
		{
			// Carries the block move data with forcedDirection set to this object's forward
			// vector, and is passed unchanged to every object tagged ArrowsContainer.
			MovelistManager.Movement blockMovement = new MovelistManager.Movement();
			
			blockMovement.moveData = movelistManager.GetMoveData(MovelistManager.MoveTypes.block);
			blockMovement.forcedDirection = transform.forward;
			
			GameObject[] targetArrows = GameObject.FindGameObjectsWithTag("ArrowsContainer");
			
			foreach (GameObject actor in targetArrows)
			{	
				actor.SendMessage("OnExecuteMovement", blockMovement);
			}
		}

		if (Input.GetKeyDown("6"))
		{
			 // Range(0, 1000) on ints excludes 1000, so the result is 0..999 and the logged value
			 // is 0..3.
			 Debug.Log("random" + (UnityEngine.Random.Range(0, 1000) % 4));
		}
	
		if (Input.GetKeyDown(KeyCode.Keypad0))
		{	
			(GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>()).State = SAB2_Interface.RewardPage;
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad1))
		{	
			(GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>()).State = SAB2_Interface.NegRewardPage;
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad2))
		{	 
			 (GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>()).State = SAB2_Interface.FinalRewardPage;
		}

		if (Input.GetKeyDown(KeyCode.Keypad9))
		{
			Debug.Log("PLAYSP PRESSED, CURRENTLEVEL = 0, NEW SESSION");
			GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>().State = SAB2_Interface.IngamePage;
			(GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>()).SendMessage("NewSession");
			(GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>()).State = SAB2_Interface.IngamePage;
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad8))
		{	 
			// Sends 90 as the single argument of AddToRage.
			GameObject.FindGameObjectWithTag("Player").SendMessage("AddToRage", 90);
		}

		if (Input.GetKeyDown(KeyCode.T))
		{	 
			(GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>()).SendMessage("CheatGamplayBigTime");
		}
		
		if (Input.GetKeyDown(KeyCode.Y))
		{	 
			(GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>()).SendMessage("CheatGamplayLittleTime");
		}
		
		if (Input.GetKeyDown(KeyCode.M))
		{	 
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("CheatMusicVolumeOff");
		}

		if (Input.GetKeyDown(KeyCode.B))
		{
			GameObject.FindGameObjectWithTag("ObjectsManager").BroadcastMessage("OnDoorShake");
		}
		
		if (Input.GetKeyDown(KeyCode.N))
		{
			GameObject.FindGameObjectWithTag("ObjectsManager").BroadcastMessage("OnDoorSlam");
		}
		
		if (Input.GetKeyDown(KeyCode.L))
		{	
			Vector3 pushOrigin = GameObject.FindGameObjectWithTag("Player").transform.position;
			// The player's position at the moment of the press is passed to every receiver under
			// ObjectsManager.
			GameObject.FindGameObjectWithTag("ObjectsManager").BroadcastMessage("OnStartSwinging", pushOrigin);
		}
		
		if (Input.GetKeyDown(KeyCode.K))
		{	 
		}
		
		if (Input.GetKeyDown(KeyCode.J))
        {	 
		}
		
		if (Input.GetKeyDown(KeyCode.H))
		{	 
		}
		
		if (Input.GetKeyDown(KeyCode.O))
		{	
			MovelistManager.HitData data = new MovelistManager.HitData();
			
			// Only hitDirection is set, to a random unit vector; the other HitData fields keep
			// their defaults.
			data.hitDirection = UnityEngine.Random.onUnitSphere;

			GameObject.FindGameObjectWithTag("Player").BroadcastMessage("OnPlayerDead", data);
		}
		
		if (Input.GetKeyDown(KeyCode.I))
		{	 
			GameObject.FindGameObjectWithTag("Player").BroadcastMessage("RespawnPlayer");
		}
	}

	/// <summary>
	/// GetKeyDown is true only on the frame the key goes down, so each action fires once per press,
	/// however long the key is held.
	/// </summary>
	private void Update()
	{
		HandleCheats();
	}
}
