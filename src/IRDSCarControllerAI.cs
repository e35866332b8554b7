using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Race state of one car, player or AI: its opponents, lap, position and times, read by the HUD,
/// the camera and the race line. The driver settings below are written by IRDSPlaceCars; no
/// driving logic reads them here.
/// </summary>
[RequireComponent(typeof(IRDSCarControllInput))]
public class IRDSCarControllerAI : MonoBehaviour
{
	//driver name
	public string answersName;
	public int pitNumber;
	//AI driver skill values, drawn from the DriversSettings ranges
	public float AggressivenessOnBrake, speedSteeringFactor, LOOKAHEAD_FACTOR, CorneringSpeedFactor, maxDriftAngle, steeringDriftFactor;
	public float sideAvoidingFactor, collisionSideFactor, overtakeFactor, humanError, overtakeSpeedDiference;
	public float overtakeOffsetIncrementMax, overtakeOffsetIncrementMin, shifFactor, tyrechangePorcentage, fuelloadPorcentage;
	public float FullAccelMaring, frontCollDist, backCollDist, sideMargin, heightMargin, LENGTH_MARGIN, SIDE_MARGIN, driftingThrotleFactor;
	public float shiftUpFactor, backToLineIncrement, offTrackThrottleMulpilier, jumpThrottleMulpilier, jumpThrottleTime;
	public float targetDistanceFromPlayer, targetDistanceFromPlayerThreshold;
	public int subTrackChoosedMode;
	public float LookAheadConst;
	//dynamic AI cornering (DAC)
	public bool enableDAC;
	public float maxAgressivenesOnBrakeDAC, minAgressivenesOnBrakeDAC, maxCorneringSpeedFactorDAC, minCorneringSpeedFactorDAC;
	//respawn settings
	public bool respawn, respawnAtWP, alwaysRespawn;
	public float respawnHeight, respawnSpeed;
	//cop settings
	public bool copMode;
	public float copPatrolSpeed, copLockOnDistance, copBrakeRange, copAgressivenessMultiplier;
	public bool isExternalCarPhysics, isNetworkCar, pitsAutopilot, threeWideStyle, hitObject;
	public bool autoThrottle, autoSteering, autoBrake;
	public int myGridPosition, playerNumber;
	//shown by the HUD
	public int racePosition;
	public float speedTrapPoints, lastManStandingTimeLeft, checkPointTimeLeft;
	public bool haveTheFlag, wrongWay;
	public Texture myIcon;
	//the other cars of the race
	public List<IRDSCarControllerAI> opponents = new List<IRDSCarControllerAI>();

	IRDSCarControllInput carInputs;
	IRDSNavigateTWaypoints navigation;
	float respawnTime, unstuckTime;
	float startTime;
	int lap = 1;
	bool endRace;
	float totalTime;

	public IRDSCarControllInput GetCarInputs()
	{
		if (carInputs == null)
		{
			carInputs = GetComponent<IRDSCarControllInput>();
		}
		return carInputs;
	}

	public IRDSNavigateTWaypoints GetNavigateTWaypoints()
	{
		if (navigation == null)
		{
			navigation = GetComponent<IRDSNavigateTWaypoints>();
		}
		return navigation;
	}

	public void SetRespawnTimer(float time)
	{
		respawnTime = time;
	}

	public void SetUnstuckTime(float time)
	{
		unstuckTime = time;
	}

	public void SetStartTime(float time)
	{
		startTime = time;
	}

	public float GetStartTime()
	{
		return startTime;
	}

	public int GetCurrentWaypointS()
	{
		return GetNavigateTWaypoints() ? navigation.currentWaypoint : 0;
	}

	public int GetLap()
	{
		return lap;
	}

	public bool GetEndRace()
	{
		return endRace;
	}

	//time of the current lap
	public float GetEllapsedTime()
	{
		return IRDSStatistics.GetCanRace() ? Time.time - startTime : 0;
	}

	//race time, frozen at the finish
	public float GetTotalTime()
	{
		if (endRace)
		{
			return totalTime;
		}
		return IRDSStatistics.GetCanRace() ? Time.time - IRDSStatistics.raceStartTime : 0;
	}

	//1 + the cars that are further on: more waypoints passed, or as many and nearer the next one
	public int GetPosition()
	{
		int position = 1;
		foreach (IRDSCarControllerAI other in opponents)
		{
			if (other && other.GetNavigateTWaypoints() && GetNavigateTWaypoints()
				&& (other.navigation.passedWaypoints > navigation.passedWaypoints
				|| other.navigation.passedWaypoints == navigation.passedWaypoints && other.navigation.distanceToNext < navigation.distanceToNext))
			{
				position++;
			}
		}
		return position;
	}

	//speed, in the unit of GetCarSpeed(), at which the bend at this waypoint can be taken with a
	//tyre grip of 1: v = sqrt(g r), r being the radius of the circle through it and its neighbours
	public float GetMaxSpeedEspec(int waypoint)
	{
		List<Transform> points = IRDSWPManager.waypointsS;
		int count = points.Count;
		Vector3 a = points[(waypoint + count - 1) % count].position;
		Vector3 b = points[waypoint % count].position;
		Vector3 c = points[(waypoint + 1) % count].position;
		float doubleArea = Vector3.Cross(b - a, c - b).magnitude;
		if (doubleArea < 0.0001f)
		{
			return float.MaxValue;
		}
		float radius = (b - a).magnitude * (c - b).magnitude * (c - a).magnitude / (2 * doubleArea);
		return Mathf.Sqrt(radius * -Physics.gravity.y);
	}

	//the list of the other cars changed
	public void UpdateOppQuantity()
	{
		opponents.RemoveAll(car => car == null);
	}

	void Start()
	{
		IRDSManager manager = (IRDSManager)FindObjectOfType(typeof(IRDSManager));
		if (manager != null)
		{
			foreach (IRDSCarControllerAI car in manager.OpponentsVar)
			{
				if (car && car != this && !opponents.Contains(car))
				{
					opponents.Add(car);
				}
			}
		}
	}

	void FixedUpdate()
	{
		if (!GetNavigateTWaypoints() || endRace)
		{
			return;
		}
		wrongWay = navigation.wrongWay;
		int count = navigation.waypoints.Count;
		int newLap = navigation.circuit && count > 0 ? Mathf.Max(1, 1 + Mathf.FloorToInt((float)navigation.passedWaypoints / count)) : 1;
		if (newLap > lap)
		{
			startTime = Time.time;
		}
		// The lap shown stops at the last one when the race ends.
		lap = Mathf.Min(newLap, IRDSStatistics.GetTotalLaps());
		if (navigation.circuit ? newLap > lap : navigation.currentWaypoint == count - 1)
		{
			endRace = true;
			totalTime = Time.time - IRDSStatistics.raceStartTime;
			if (GetCarInputs().GetSoundController())
			{
				carInputs.GetSoundController().raceEnded = true;
			}
		}
	}
}
