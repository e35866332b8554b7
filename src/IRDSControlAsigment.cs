using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable so one set of control settings can be edited in the inspector and stored with the
/// object that owns it.
/// </summary>
[System.Serializable]
public class IRDSControlAsigment
{
	//Steering speed
	public float steerTime = 1.2f;
	//Steering speed at high speed
	public float veloSteerTime = .1f;
	//Steering speed when releasing the key
	public float steerReleaseTime = 0.6f;
	//Steering speed when releasing the key at high speed
	public float veloSteerReleaseTime;
	
	//Extra correction when pressing a different key then the current key
	public float steerCorrectionFactor = 4;
	
	//Throttle speed
	public float throttleTime = 1f;
	//Throttle speed when traction control is enabled
	public float throttleTimeTraction = 10f;
	//Throttle release, when traction control is enable this value will be ignored
	public float throttleReleaseTime = 0.5f;
	//Throttle release when traction control is enable this value will be used
	public float throttleReleaseTimeTraction = 0.1f;
	
	//Type of control we are going to use
	public IRDSPlayerControls.ControlType controlType;
	
	//Store the current mobile control we are using
	public int mobileControlSeleced;
	//Mobile control we are using
	public int mobileControlSelected;
	
	//Axis asigments for Unity input manager, there are more axis as wheels, just keep adding as needed
	public string steeringAxis = "Horizontal";
	/// <summary>
	/// These strings must match axis and button names defined in the Unity input manager, or
	/// reading them fails at runtime.
	/// </summary>
	public string throttleAxis = "Vertical1";
	public string brakeAxis = "Vertical2";
    public string shiftUpButton = "ShiftUp"; 
	public string shiftDownButton = "ShiftDown";
	public string handbrakeButton = "Jump";
	/// <summary>
	/// The clutch has both an analogue axis and a digital button so pedals and keys can both drive
	/// it.
	/// </summary>
	public string clutchAxis = "Clutch";
	public string clutchButton = "Clutch";
	
	//Keyboard control settings
	public KeyCode throttleKey = KeyCode.UpArrow;
	/// <summary>
	/// Second key that also applies throttle, so the car can be driven from either key.
	/// </summary>
	public KeyCode altThrottleKey = KeyCode.LeftShift;
	public KeyCode brakesKey = KeyCode.DownArrow;
	public KeyCode leftKey = KeyCode.LeftArrow;
	public KeyCode rightKey = KeyCode.RightArrow;
	public KeyCode handbrakeKey = KeyCode.Space;
	public KeyCode shiftUpKey = KeyCode.A;
	public KeyCode shiftDownKey = KeyCode.Z;
	public KeyCode clutchKey = KeyCode.S;
	
	//Clutch press and release time
	public float clutchTime = 1f;
	/// <summary>
	/// Release is faster than press by default: 0.5 seconds against 1 second.
	/// </summary>
	public float clutchReleaseTime = .5f;
	
	//Start car engine key and button
	public KeyCode startEngineKey = KeyCode.Q;
	/// <summary>
	/// Key and input button for the same action are kept side by side; both must be set for
	/// keyboard and pad play.
	/// </summary>
	public string startEngineButton = "StartEngine";
	//Nitro
	public KeyCode nitroKey = KeyCode.LeftControl;
	public string nitroButton = "Nitro";
	//Siren
	public KeyCode activateSirenKey = KeyCode.E;
	public string activateSirenButton = "Siren";
	
	//Holds the various configurations of the different mobile control
	public List<IRDSPlayerControls.IRDSMobileControlers> mobileControls  = new List<IRDSPlayerControls.IRDSMobileControlers>();
	
	//Holds the raw input data, of various devices such as joysticks, accelerometers, mouses.
	//Steering control
	[SerializeField]
	public IRDSPlayerControls.IRDSAnalogueRawInputs steerRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	//Throttle control
	[SerializeField]
	public IRDSPlayerControls.IRDSAnalogueRawInputs throttleRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	//Brake control
	[SerializeField]
	public IRDSPlayerControls.IRDSAnalogueRawInputs brakeRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	//Clutch control
	[SerializeField]
	public IRDSPlayerControls.IRDSAnalogueRawInputs clutchRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs();
	    
	//Holds the buttons used in gearshifter control
	public List<string> gearShifterButtons  = new List<string>();
	//Use shifter control type
	public bool useGearShifter;
	//Use the car ouput as control type
	public bool useCarInputControls;
}
