using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The track's waypoints, read in Awake from the racing line and the two track limits of the
/// scene, so they are ready before IRDSPlaceCars places the cars. Entry 0 of each
/// GetComponentsInChildren array is the parent object itself; the waypoints are its children.
/// </summary>
public class IRDSWPManager : MonoBehaviour
{
	//the waypoints, in racing line order
	public static List<Transform> waypointsS = new List<Transform>();
	//pit lane waypoints
	public static List<Transform> pitWaypoints = new List<Transform>();
	//for each racing line point, the index of the nearest right and left track limit point
	public static int[] nearestRightLimitPoint = new int[0];
	public static int[] nearestLeftLimitPoint = new int[0];
	//pit lane speed limit, in the unit of IRDSCarControllInput.GetCarSpeed()
	public static float pitSpeedLimit = 16.7f;

	public List<Transform> waypointsSerialized = new List<Transform>();
	//number of race line segments, one per racing line point
	public int numSegments;
	//the track is a closed circuit; false for a point to point track
	public bool GR = true;
	public bool draggingDC;
	public int pitNumber;
	public int PitsReference;
	public bool copModeActive;
	public bool dnfCarsOnOtherLayer;
	public int dnfLayer;
	public IRDSManager manager;

	public int GetNumsegments()
	{
		return numSegments;
	}

	void Awake()
	{
		manager = transform.root.GetComponent<IRDSManager>();
		Transform[] racingLinePoints = GameObject.Find("RacingLine").GetComponentsInChildren<Transform>();
		waypointsSerialized = new List<Transform>(racingLinePoints);
		waypointsSerialized.RemoveAt(0);
		waypointsS = waypointsSerialized;
		numSegments = racingLinePoints.Length;
		nearestRightLimitPoint = NearestPoints(racingLinePoints, GameObject.Find("trackLimitRight").GetComponentsInChildren<Transform>());
		nearestLeftLimitPoint = NearestPoints(racingLinePoints, GameObject.Find("trackLimitLeft").GetComponentsInChildren<Transform>());
	}

	int[] NearestPoints(Transform[] line, Transform[] limit)
	{
		int[] nearest = new int[line.Length];
		for (int i = 0; i < line.Length; i++)
		{
			float nearestDistance = float.MaxValue;
			for (int j = 1; j < limit.Length; j++)
			{
				float distance = (limit[j].position - line[i].position).sqrMagnitude;
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearest[i] = j;
				}
			}
		}
		return nearest;
	}
}
