using UnityEngine;

/// <summary>
/// Marks a checkpoint volume; the number, AI waypoint and extra seconds are read by other race
/// scripts, this class holds data only.
/// </summary>
public class IRDSCheckPoints : MonoBehaviour 
{
    //-------------------------------------------------------------------------
    // Variables
    //-------------------------------------------------------------------------
    //this parameter (integer) holds the number of the checkpoint, 0 and 1 are used for start/finnish, and -1 if you dont want to use lap timers
    public int myCheckPointNumber;
	/// <summary>
	/// Collider that defines the checkpoint trigger area.
	/// </summary>
	public BoxCollider thisCollider;
	//Apply here your checkpoint prefab
	public GameObject checkPointModel;
	//this parameter (integer) holds the waypoint to lock the AI to, for short courses keep it at one, change it to other number if you want the AI to follow another way to get in the checkpoint area
	public int myCheckPointWaypoint;
	//this parameter holds the extra seconds to add if the player surpasses this checkpoint
	public float checkPointExtraTime = 25f;
}
