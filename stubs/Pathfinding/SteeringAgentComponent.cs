// Replaces the path-finding package: steers its character along the waypoints it is given (seek, then arrive at the last one).
using System.Collections.Generic;
using UnityEngine;

public class SteeringAgentComponent : MonoBehaviour
{
	public float m_maxSpeed = 2.5f;
	// the ground-plane velocity the character should move at this frame (the character applies it, not this component)
	public Vector3 m_wantedVelocity = Vector3.zero;

	protected const float ArriveRadius = 0.5f;		// slows down within this distance of the last waypoint
	protected const float ArrivedDistance = 0.1f;	// stops within this distance of the last waypoint
	protected const float WaypointDistance = 0.2f;	// passes on to the next waypoint within this distance

	protected List<Vector3> waypoints;
	protected int nextWaypoint;
	protected bool moving;
	protected bool arrived;

	// follows a new path; an agent that has arrived stays put (and silent) while the path still ends where it stands
	internal void Follow(List<Vector3> path)
	{
		waypoints = path;
		nextWaypoint = 0;
		if (arrived && Flat(path[path.Count - 1] - transform.position).magnitude <= ArrivedDistance)
			return;
		arrived = false;
		moving = true;
	}

	internal void Stop()
	{
		moving = false;
		arrived = false;
		m_wantedVelocity = Vector3.zero;
	}

	void Update()
	{
		m_wantedVelocity = Vector3.zero;
		if (!moving)
			return;

		int last = waypoints.Count - 1;
		Vector3 toWaypoint = Flat(waypoints[nextWaypoint] - transform.position);
		while (nextWaypoint < last && toWaypoint.magnitude < WaypointDistance)
		{
			++nextWaypoint;
			toWaypoint = Flat(waypoints[nextWaypoint] - transform.position);
		}

		float distance = toWaypoint.magnitude;
		float speed = m_maxSpeed;
		if (nextWaypoint == last)
		{
			if (distance <= ArrivedDistance)
			{
				moving = false;
				arrived = true;
				SendMessageUpwards("OnSteeringRequestSucceeded", SendMessageOptions.DontRequireReceiver);
				return;
			}
			speed = m_maxSpeed * Mathf.Min(1f, distance / ArriveRadius);
		}
		m_wantedVelocity = toWaypoint * (speed / distance);
	}

	protected static Vector3 Flat(Vector3 v)
	{
		return new Vector3(v.x, 0, v.z);
	}
}
