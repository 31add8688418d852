/*
 * Shakes the camera it sits on. OnCameraFixedShake starts a full-strength shake.
 * OnCameraRelativeShake scales the shake down by the source's distance from the player. StartShake
 * looks up strength and length by ShakeType and keeps the new shake only if it is at least as
 * strong as what is left of the current one. Each LateUpdate takes back last frame's offset and
 * adds a new random offset, whose size falls linearly from the amplitude to zero over the
 * duration.
 */
using UnityEngine;

// Camera shakes, on the MainCamera: a short decaying offset added to the camera's position in LateUpdate.
public class CameraShakeManager : MonoBehaviour {
	
	public enum ShakeType
	{
		PlayerPunchedEnemy,
		PlayerPunchedEnemyStrong,
		PlayerIsHitByPunch,
		HitByBigObject,
		HitBySmallOBject,
		ObjectCrashedBig,
		ObjectCrashedSmall,
		BlockedPunch,
		BigBossShake
	}
	
	/// <summary>
	/// Bundles type and position into the single argument a message can carry.
	/// </summary>
	public class RelativeShakeMessageData
	{
		public ShakeType shakeType;
		public Vector3 position;
		
		public RelativeShakeMessageData(ShakeType _shakeType, Vector3 _position)
		{
			shakeType = _shakeType;
			position = _position;
		}
	}
	
	// a relative shake fades out to nothing at this distance from the player
	public float relativeShakeMaxDistance = 10.0f;
	
	protected Transform target;
	
	protected float shakeStartTime = -1;
	protected float shakeDuration;
	protected float shakeAmplitude;
	
	protected Vector3 appliedOffset = Vector3.zero;
	protected Vector3 shakenPosition;
	
	
	void OnCameraFixedShake(ShakeType shakeType)
	{
		StartShake(shakeType, 1.0f);
	}
	
	void OnCameraRelativeShake(RelativeShakeMessageData data)
	{
		float scale = 1.0f;
		// Before Start has found the player, a relative shake plays at full strength.
		if (target != null)
		{
			float distance = (data.position - target.position).magnitude;
			// For example, a distance of 4 with the default 10 gives a scale of 0.6. A distance of
			// 10 or more gives 0, and no shake starts.
			scale = Mathf.Clamp01(1.0f - distance / relativeShakeMaxDistance);
		}
		
		if (scale > 0.0f)
			StartShake(data.shakeType, scale);
	}
	
	protected void StartShake(ShakeType shakeType, float scale)
	{
		float amplitude;
		float duration;
		
		switch (shakeType)
		{
		case ShakeType.PlayerPunchedEnemy:
			amplitude = 0.04f;	duration = 0.15f;
			break;
		case ShakeType.PlayerPunchedEnemyStrong:
			amplitude = 0.08f;	duration = 0.25f;
			break;
		case ShakeType.PlayerIsHitByPunch:
			amplitude = 0.06f;	duration = 0.2f;
			break;
		case ShakeType.HitByBigObject:
			amplitude = 0.1f;	duration = 0.3f;
			break;
		case ShakeType.HitBySmallOBject:
			amplitude = 0.05f;	duration = 0.2f;
			break;
		case ShakeType.ObjectCrashedBig:
			amplitude = 0.1f;	duration = 0.3f;
			break;
		case ShakeType.ObjectCrashedSmall:
			amplitude = 0.04f;	duration = 0.15f;
			break;
		case ShakeType.BlockedPunch:
			amplitude = 0.03f;	duration = 0.12f;
			break;
		// Covers BigBossShake and any value not listed above.
		default: // BigBossShake
			amplitude = 0.18f;	duration = 0.45f;
			break;
		}
		
		// For example, PlayerPunchedEnemy at a scale of 0.5 gives 0.02.
		amplitude *= scale;
		
		// a weaker shake does not cut a stronger one short
		if (amplitude < CurrentAmplitude())
			return;
		
		shakeAmplitude = amplitude;
		shakeDuration = duration;
		shakeStartTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	protected float CurrentAmplitude()
	{
		if (shakeStartTime < 0)
			return 0.0f;
		
		float elapsed = TimeManager.Instance.MasterSource.TotalTime - shakeStartTime;
		// For example, a shake of 0.1 over 0.3 s gives 0.05 at 0.15 s in, and 0 once 0.3 s have
		// passed.
		return shakeAmplitude * Mathf.Clamp01(1.0f - elapsed / shakeDuration);
	}
	
	void Start()
	{
		target = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	void LateUpdate()
	{
		// While paused, the last offset stays on the camera and the shake's clock is not checked.
		if (TimeManager.Instance.MasterSource.IsPaused)
			return;
		
		// the camera's pose without the shake: if no camera state moved it since the last frame, take last frame's offset away
		Vector3 basePosition = transform.position;
		// An exact match means nothing moved the camera after last frame's shake. Otherwise a
		// camera state has placed it afresh, and it carries no offset.
		if (basePosition == shakenPosition)
			basePosition -= appliedOffset;
		
		Vector3 offset = Vector3.zero;
		float amplitude = CurrentAmplitude();
		if (amplitude > 0.0f)
		{
			offset = Random.onUnitSphere * amplitude;
		}
		else
		{
			// Marks the shake as over once it has faded to zero, so CurrentAmplitude returns 0 at
			// once.
			shakeStartTime = -1;
		}
		
		transform.position = basePosition + offset;
		shakenPosition = transform.position;
		appliedOffset = offset;
	}
}
