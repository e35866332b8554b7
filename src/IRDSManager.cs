using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Race manager on the race root: the list of every car in the race and the race mode settings
/// that IRDSPlaceCars copies from the level settings.
/// </summary>
public class IRDSManager : MonoBehaviour
{
	public enum RaceModes
	{
		Laps,
		Sprint,
		LastManStanding,
		CaptureTheFlag,
		CheckPoints,
		SpeedTrap
	}

	//every car of the race, player and AI
	public List<IRDSCarControllerAI> OpponentsVar = new List<IRDSCarControllerAI>();
	//value 0 is the default lap race
	public RaceModes raceModes;
	public bool lastManStandingIsByTime;
	public float lastManStandingCounterTime;
	//time the checkpoints started, -1 until then
	public float checkPointStartTime = -1f;
}
