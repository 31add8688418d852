using UnityEngine;

/// <summary>
/// A cannon ball: flies on an arc from the cannon to its spot in the given time, lands as the spot explodes, then goes back
/// to the CannonShotManager's pool.
/// </summary>
[AddComponentMenu("SaloonBrawl_2/Cannon/CannonBall_Behaviour")]
public class CannonBall_Behaviour : MonoBehaviour
{
	// Height of the arc's top above the straight line from start to target
	public float arcHeight = 4f;

	protected Vector3 startPos, targetPos;

	protected float flightTime;

	protected float elapsedTime;

	/// <summary>
	/// Called by the spot before it activates the ball.
	/// </summary>
	public void ResetBall(Vector3 start, Vector3 target, float time)
	{
		startPos = start;
		targetPos = target;
		flightTime = time;
		elapsedTime = 0f;

		transform.position = startPos;
	}

	private void Update()
	{
		elapsedTime += TimeManager.Instance.MasterSource.DeltaTime;

		if (elapsedTime >= flightTime)
		{
			transform.position = targetPos;
			CannonShotManager.Instance.SendMessage("OnBallLanded", gameObject);
			return;
		}

		float perc = elapsedTime / flightTime;

		transform.position = startPos + (targetPos - startPos) * perc + Vector3.up * (4f * arcHeight * perc * (1f - perc));
	}
}
