using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Follows its car along the track's waypoints each physics step: the current (nearest)
/// waypoint, the waypoints passed since the start line and whether the car drives the wrong way.
/// Waypoint 0 is the start line; a car on the grid behind it starts with a negative count.
/// </summary>
public class IRDSNavigateTWaypoints : MonoBehaviour
{
	//the car's waypoints; the track's waypoints when left empty
	public List<Transform> waypoints = new List<Transform>();
	public bool onPits;
	public float lapCounterWidth;
	public int currentWaypoint;
	//waypoints passed since the start line, counting every lap
	public int passedWaypoints;
	public float distanceToNext;
	public bool wrongWay;
	//the track is a closed circuit
	public bool circuit = true;
	IRDSManager manager;

	public void SetManager(IRDSManager raceManager)
	{
		manager = raceManager;
	}

	void Start()
	{
		if (waypoints.Count == 0)
		{
			waypoints = IRDSWPManager.waypointsS;
		}
		IRDSWPManager track = (IRDSWPManager)FindObjectOfType(typeof(IRDSWPManager));
		circuit = track == null || track.GR;
		currentWaypoint = Nearest(0, waypoints.Count - 1);
		// The second half of a circuit lies behind the start line.
		passedWaypoints = circuit && currentWaypoint > waypoints.Count / 2 ? currentWaypoint - waypoints.Count : currentWaypoint;
	}

	void FixedUpdate()
	{
		int count = waypoints.Count;
		if (count < 2)
		{
			return;
		}
		// Only the waypoints around the current one are searched, so a car cannot jump across
		// the track to a waypoint of another part of it.
		int nearest = Nearest(currentWaypoint - 2, currentWaypoint + 5);
		int step = nearest - currentWaypoint;
		if (circuit && step > count / 2)
		{
			step -= count;
		}
		else if (circuit && step < -count / 2)
		{
			step += count;
		}
		passedWaypoints += step;
		currentWaypoint = nearest;
		Vector3 next = waypoints[Index(currentWaypoint + 1)].position;
		distanceToNext = (next - transform.position).magnitude;
		wrongWay = rigidbody != null && rigidbody.velocity.sqrMagnitude > 1f && Vector3.Dot(rigidbody.velocity, next - waypoints[currentWaypoint].position) < 0;
	}

	//the waypoint nearest the car among first..last
	int Nearest(int first, int last)
	{
		int nearest = currentWaypoint;
		float nearestDistance = float.MaxValue;
		for (int i = first; i <= last; i++)
		{
			int w = Index(i);
			float distance = (waypoints[w].position - transform.position).sqrMagnitude;
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = w;
			}
		}
		return nearest;
	}

	//wraps around a circuit, stops at the ends of a point to point track
	int Index(int w)
	{
		int count = waypoints.Count;
		return circuit ? (w % count + count) % count : Mathf.Clamp(w, 0, count - 1);
	}
}
