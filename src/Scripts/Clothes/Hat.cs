/*
 * Moves a knocked-off hat along a simple arc and hands it back to HatManager. A heavy hit from a
 * human player on a non-player hat unparents it and starts the fall. Each Update then advances
 * elapsed time, spins the hat, moves it horizontally at constant speed and vertically under
 * constant acceleration until it reaches the ground height, where it is snapped, reset and
 * reported as free.
 */
using UnityEngine;

public class Hat : MonoBehaviour
{

	private const float verticalAcceleration = -10.81f;
	private const float verticalStartingSpeed = 3.3f;
	private const float horizontalSpeed = 1.6f;
	private const float angularSpeed = -5.0f;
	private const float stopFallPosition = -0.5f;
	
	public Character.CharacterClasses characterType;

	protected bool isFalling;
	protected float elapsedTime;
	protected Vector3 horizontalMoveDirection = Vector3.zero;
	protected float verticalFallPosition;
	protected Vector3 horizontalFallPosition = Vector3.zero;
	
	void Awake()
	{
		Reset();
	}
	
	void Reset()
	{
		isFalling = false;
		horizontalMoveDirection = Vector3.zero;
		elapsedTime = 0.0f;
		horizontalFallPosition = Vector3.zero;
		verticalFallPosition = 0.0f;
	}

	void Update()
	{
		if(isFalling)
		{
			UpdateFall();
		}
	}

	protected void UpdateFall()
	{
		if(IsOnGround())
		{
			StopFall();
		}
		else
		{
			ContinueFall();	
		}
	}
	
	protected bool IsOnGround()
	{
		// Ground is a fixed world height of -0.5 rather than a collision test.
		return (transform.position.y <= stopFallPosition);	
	}
	
	protected void StopFall()
	{
		transform.position = new Vector3(transform.position.x, stopFallPosition, transform.position.z);
		Reset();
		NotifyAvailability();
	}
	
	//send a message to the global pool Manager: a Hat object is now available
	protected void NotifyAvailability()
	{
		HatManager.Instance.SendMessage("HatOnGround", gameObject);
	}
	
	protected void ContinueFall()
	{		
		UpdateTime();
		Spin();
		MoveHorizontally();
		MoveVertically();
	}
	
	protected void UpdateTime()
	{
		var deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		elapsedTime += deltaTime;
	}
	
	protected void Spin()
	{
		var deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		transform.RotateAroundLocal(Vector3.right, angularSpeed * deltaTime);
	}
	
	protected void MoveHorizontally()
	{
		var newPos = GetNewHorizontalPos();
		
		transform.position = new Vector3(newPos.x, transform.position.y, newPos.z);
	}
	
	protected Vector3 GetNewHorizontalPos()
	{
		// Horizontal travel grows linearly with time: after 0.5 s the hat is 0.8 units from where
		// the fall began.
		var distance = horizontalSpeed * elapsedTime;
		return horizontalFallPosition + horizontalMoveDirection * distance;
	}
	
	protected void MoveVertically()
	{
		// Height follows y0 + v*t + a*t*t/2. At t = 0.5 it is 3.3*0.5 - 5.405*0.25 ≈ 0.30 above
		// the start, with the peak near t ≈ 0.31.
		float vertPos = verticalFallPosition + verticalStartingSpeed * elapsedTime + 0.5f * verticalAcceleration * elapsedTime * elapsedTime;
		transform.position = new Vector3(transform.position.x, vertPos, transform.position.z);
	}
	
	protected void OnHit(MovelistManager.HitData hitData)
	{
		if(Character.CharacterClasses.Player != characterType)
		{
			EnemyHitAction(hitData);
		} 
	}
	
	protected void EnemyHitAction(MovelistManager.HitData hitData)
	{
		// All three conditions must hold: a Heavy hit animation, a known hitter, and that hitter
		// being a human player.
		if( hitData.moveData.hitAnimType == MovelistManager.HitAnimationTypes.Heavy && 
			hitData.hitByWho != null &&
			hitData.hitByWho.IsHumanPlayer )
		{
			FlyAway(hitData.hitDirection);
		}
	}
	
	protected void FlyAway(Vector3 direction)
	{
		transform.parent = null;
		StartFall(direction);
	}
	
	protected void DeadCharacterFinishedBlinking(GameObject go)
	{
		// A hat that gets this message goes straight back to the pool without falling.
		transform.parent = null;
		NotifyAvailability();
	}
	
	protected void StartFall(Vector3 horizontalDirection)
	{
		horizontalFallPosition = new Vector3(transform.position.x, 0.0f, transform.position.z);
		verticalFallPosition = transform.position.y;
		// The vertical part of the hit direction is dropped before normalizing, so only the x-z
		// heading drives horizontal motion.
		horizontalMoveDirection = NormalizedVectorOnHorizontalPlane(horizontalDirection);
		isFalling = true;
	}
	
	protected Vector3 NormalizedVectorOnHorizontalPlane(Vector3 inputVec)
	{
		var vec = new Vector3(inputVec.x, 0.0f, inputVec.z);
		return Vector3.Normalize(vec);
	}
}
