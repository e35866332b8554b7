using UnityEngine;

/// <summary>
/// Settings of one more human player beside the main one: car, colour, grid slot, controls and
/// driving assists.
/// </summary>
[System.Serializable]
public class IRDSOtherPlayers
{
	public string playerName;
	//name of the car prefab
	public string selectedCar;
	//only the first colour is used
	public Color[] selectedCarColor;
	public int gridPosNumber;
	public bool controlDigital;
	public IRDSControlAsigment controlAsigments;
	public bool automaticGearShifting, automaticClutch, startEngineOnStart;
	public bool pitsAutoPilot, autoBrake, autoThrottle, autoSteering;
	public bool imACop;
	public bool enableABS, enableTCL, enableESC, enableSteerHelp;
	//assist factors: ABS, traction control, its minimum slip, ESC, steer help
	public float abs, tcl, tclMinSpd, esc, steerHelp;
}
