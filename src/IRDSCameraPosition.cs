using UnityEngine;

/// <summary>
/// One camera view of a car, placed as a child of the car; IRDSCarCamera takes the follow
/// settings of the current view from it.
/// </summary>
public class IRDSCameraPosition : MonoBehaviour
{
	//height
	public float A;
	//height damping
	public float a;
	//distance
	public float b;
	//rotation damping
	public float B;
	public float fieldOfView;
	//field of view range, widened with speed
	public float minFieldOfView, maxFieldOfView;
	public float fieldOfViewChangeSpeedMultiplier;
	//turn with the track's waypoints instead of the car
	public bool getRotationFromWaypoints;
	//side offset; non-zero switches the camera to side mode
	public Vector3 distanceSides;
	public float sidesDamping;
}
