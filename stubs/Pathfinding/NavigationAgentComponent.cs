// Replaces the path-finding package: plans a grid path to a point or to a moving object and hands it to the SteeringAgentComponent.
using UnityEngine;

public class NavigationAgentComponent : MonoBehaviour
{
	protected SteeringAgentComponent steering;
	protected GameObject goalObject;
	protected Vector3 goalPosition;
	protected float replanInterval;
	protected float nextPlanTime = -1f;		// negative: no active request

	void Awake()
	{
		steering = GetComponent<SteeringAgentComponent>();
	}

	void Update()
	{
		if (nextPlanTime >= 0 && Time.time >= nextPlanTime)
			Plan();
	}

	public void MoveToPosition(Vector3 pos, float replanInterval)
	{
		StartRequest(null, pos, replanInterval);
	}

	// the object may move: the path is planned again every replanInterval seconds
	public void MoveToGameObject(GameObject go, float replanInterval)
	{
		StartRequest(go, go.transform.position, replanInterval);
	}

	public void CancelActiveRequest()
	{
		nextPlanTime = -1f;
		goalObject = null;
		steering.Stop();
	}

	protected void StartRequest(GameObject go, Vector3 pos, float interval)
	{
		goalObject = go;
		goalPosition = pos;
		replanInterval = interval;
		steering.Stop();
		Plan();
	}

	protected void Plan()
	{
		if (goalObject != null)
			goalPosition = goalObject.transform.position;

		steering.Follow(ObstacleGridComponent.Current.FindPath(transform.position, goalPosition));
		nextPlanTime = Time.time + replanInterval;
	}
}
