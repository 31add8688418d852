using UnityEngine;

using System.Collections.Generic;

using DALTETEC.Core;

/// <summary>
/// The cannon of the train level: while the game runs, it fires at random intervals. Each shot takes a spot (the red circle)
/// from its pool and starts it aimed near the player; the spot then asks here for a ball and explodes when the ball lands.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Cannon/CannonShotManager")]
public class CannonShotManager : MonoBehaviour
{
	#region Public Interface
	protected static CannonShotManager instance = null;

	public static CannonShotManager Instance { get { return instance; } }
	#endregion

	#region Inspector
	// Spot prefab (CannonSpot_Behaviour and a renderer on its root) and how many spots can be on the ground at once
	public GameObject spotPrefab;
	public int spotPoolDimension;

	// Ball prefab (CannonBall_Behaviour) and how many balls can fly at once
	public GameObject ballPrefab;
	public int ballPoolDimension;

	// Seconds between two shots, drawn between the two
	public float shot_min_DeltaTime;
	public float shot_max_DeltaTime;

	// Where every shot starts: the spot slides from here to its target while the ball flies from here
	public Vector3 shotStartPosition;

	// The target is drawn within this distance of the player, on the ground
	public float targetRadius;
	#endregion

	#region State
	// a pooled spot or ball is free while it is switched off
	protected List<GameObject> spotPool;
	protected List<GameObject> ballPool;

	protected float timeCounter;

	protected bool isShooting;

	protected GameObject player;
	protected SAB2_GameManager gameManager;
	#endregion

	#region Unity events
	public void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;

		player = GameObject.FindGameObjectWithTag("Player");
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();

		spotPool = InitializePool(spotPoolDimension, spotPrefab);
		ballPool = InitializePool(ballPoolDimension, ballPrefab);
	}

	private void Update()
	{
		if (!isShooting)
			return;

		if (gameManager.GameState != SAB2_GameManager.GameStates.Running || gameManager.GameOverType != SAB2_GameManager.GameOverTypes.None)
			return;

		timeCounter -= TimeManager.Instance.MasterSource.DeltaTime;

		if (timeCounter <= 0)
		{
			GameObject spot = GetFree(spotPool);

			if (spot != null)
				StartSpot(spot);

			ResetTime();
		}
	}
	#endregion

	#region Game events
	// broadcast by the game manager when "Brawl!" is shown
	protected void OnStartGameplay()
	{
		isShooting = true;
		ResetTime();
	}

	// broadcast by the game manager on a new session or a retry: the cannon stops and every spot and ball goes back to its pool
	protected void OnSlideShow()
	{
		isShooting = false;

		ReleaseAll(spotPool);
		ReleaseAll(ballPool);
	}

	// sent by a spot when it has exploded
	protected void OnSpotExplosion(GameObject spot)
	{
		Release(spot);
	}

	// sent by a ball when it has landed
	protected void OnBallLanded(GameObject ball)
	{
		Release(ball);
	}
	#endregion

	#region Pools
	public GameObject GetUnusedBall()
	{
		return GetFree(ballPool);
	}

	protected List<GameObject> InitializePool(int dimension, GameObject prefab)
	{
		List<GameObject> pool = new List<GameObject>(dimension);

		if (prefab == null)
			return pool;

		for (int i = 0; i < dimension; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = transform;
			go.SetActiveRecursively(false);

			pool.Add(go);
		}

		return pool;
	}

	// the caller switches it on at once
	protected GameObject GetFree(List<GameObject> pool)
	{
		return pool.Find(go => !go.active);
	}

	protected void Release(GameObject go)
	{
		go.SetActiveRecursively(false);
	}

	protected void ReleaseAll(List<GameObject> pool)
	{
		foreach (GameObject go in pool)
			go.SetActiveRecursively(false);
	}
	#endregion

	#region Shots
	protected void ResetTime()
	{
		timeCounter = Random.Range(shot_min_DeltaTime, shot_max_DeltaTime);
	}

	// the spot waits hidden for its delay, then shows, calls its ball and slides to the target
	protected void StartSpot(GameObject spot)
	{
		spot.transform.position = shotStartPosition;
		spot.SetActiveRecursively(true);
		spot.renderer.enabled = false;

		spot.SendMessage("OnCannonSpotSpawn", GetTargetNearPlayer());
	}

	protected Vector3 GetTargetNearPlayer()
	{
		Vector3 offset = Random.onUnitSphere * Random.Range(0f, targetRadius);
		Vector3 playerPos = player.transform.position;

		// on the ground, at the height of the start position
		return new Vector3(playerPos.x + offset.x, shotStartPosition.y, playerPos.z + offset.z);
	}
	#endregion
}
