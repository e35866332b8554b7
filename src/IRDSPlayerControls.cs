/*
 * Turns player input from analogue axes, keyboard keys or on-screen touch controls into steering,
 * throttle, brake, handbrake, clutch, gear, nitro and siren commands. These are written each frame
 * onto the car's IRDSCarControllInput component. Start caches that component and the optional
 * drivetrain, then InitializeInputs builds the selected mobile layout's GUITexture buttons and
 * seeds the low-pass filters. Update then calls one input routine per ControlType, while time runs
 * and the car is player-piloted. The routines share the ControlsData cd and clutchInput, whose
 * values carry over between frames so that each input ramps at its configured rate. OnGUI rebuilds
 * the touch-steering sector rectangle that the mobile routine hit-tests, and draws the steering
 * wheel.
 */
using UnityEngine;
using System.Collections.Generic;

public class IRDSPlayerControls : MonoBehaviour {
	/// <summary>
	/// Clutch engagement from the clutch button or key. Each frame it falls by deltaTime/clutchTime
	/// while held and rises by deltaTime/clutchReleaseTime otherwise, clamped to 0..1. With
	/// clutchTime 1 and clutchReleaseTime 0.5, holding for 0.25 s from 1 gives 0.75, and after
	/// release it takes 0.125 s to climb back to 1.
	/// </summary>
	public float clutchInput;
	/// <summary>
	/// Per-axis smoothing settings for the analogue routine. When analogRawInputs is set on one of
	/// these, that axis is low-pass filtered and dead-zoned, instead of being ramped or passed on
	/// directly.
	/// </summary>
	[SerializeField] public IRDSAnalogueRawInputs steerRawInput = new IRDSAnalogueRawInputs();
	[SerializeField] public IRDSAnalogueRawInputs throttleRawInput = new IRDSAnalogueRawInputs();
	[SerializeField] public IRDSAnalogueRawInputs brakeRawInput = new IRDSAnalogueRawInputs();
	[SerializeField] public IRDSAnalogueRawInputs clutchRawInput = new IRDSAnalogueRawInputs();
	/// <summary>
	/// Values the input routines carry from frame to frame. steerWanted, throttleTimer, brakeWanted
	/// and handBrakeWanted are stepped from their previous values, so the new ControlsData made in
	/// Start starts every input at zero.
	/// </summary>
	public struct ControlsData{
		public float steerWanted;
		public float brakeWanted;
		public float throttleTimer;
		public float throttleWanted;
		public float brakeAxisInput;
		public float clutchWanted;
		public float handBrakeWanted;
		public int dumpDir;
		public float yawRate;
	}
	/// <summary>
	/// Single shared instance. Every input routine reads and updates it, so changing controlType at
	/// runtime keeps whatever values the previous routine left.
	/// </summary>
	ControlsData cd = new ControlsData();
	IRDSCarControllInput IRcci;
	IRDSDrivetrain IRdt;
	/// <summary>
	/// Selects the routine Update calls. Old_Previus_Version picks the keyboard or analogue routine
	/// from IRcci.GetDigitalControl, and External makes Update skip input handling entirely,
	/// leaving IRcci to other components.
	/// </summary>
	public enum ControlType{Old_Previus_Version, Analogue, Keyboard, Mobile, External};
	public ControlType controlType;
	public enum MobileType{AccelerometerX, AccelerometerY, TouchSteering, ButtonsSteering};
	/// <summary>
	/// Index into mobileControls for the active layout. InitializeInputs, ClearCurrentMobileInput
	/// and CarControllerMobile index the list with it whenever the list is non-empty, so it must
	/// stay below mobileControls.Count; OnGUI checks that bound itself.
	/// </summary>
	public int mobileControlSelected = 0;
	/// <summary>
	/// Touch states written by CarControllerMobile. They are cleared at the start of each mobile
	/// frame and set while a touch lies on the matching button, so they describe only the current
	/// frame. The keyboard and analogue routines declare their own locals with some of these names
	/// and leave the fields untouched.
	/// </summary>
	public bool brake = false;
	public bool throttle = false;
	public bool upB = false;
	/// <summary>
	/// Edge latches for the touch shift buttons. A shift fires only when the button is down and its
	/// latch is false, and the latch clears once no touch is on the button, so holding a button
	/// gives one shift per press.
	/// </summary>
	public bool lastUpB = false;
	public bool downB = false;
	public bool lastDownB = false;
	public bool handBrake = false;
	public bool rSteer = false;
	public bool lSteer = false;
	public bool clutchs = false;
	public bool nitro = false;
	/// <summary>
	/// When true, the analogue routine takes the gear from the buttons named in gearShifterButtons
	/// instead of the shift up and down buttons. Update clears it whenever IRcci.autoThrottle is
	/// on.
	/// </summary>
	public bool useGearShifter = false;
	/// <summary>
	/// When true, no routine writes IRcci.activateNitro.
	/// </summary>
	public bool overrideNitroInput = false;
	/// <summary>
	/// Set in Start from whether an enabled IRDSCarControllerAI sits on the same object. The mobile
	/// routine uses it to force an automatic gearbox into gear 1 or 2 around the race start.
	/// </summary>
	public bool isAISystemActive = false;
	/// <summary>
	/// Speed-dependent part of the steering release time. It defaults to 0, so returning to centre
	/// takes the same time at any speed unless this is set.
	/// </summary>
	public float targetVeloSteerReleaseTime;
	/// <summary>
	/// Seconds for digital throttle to rise from 0 to 1. It is also the brake press time when a
	/// drivetrain reports wheelsAngularRotation below 0.2, and the time constant of the analogue
	/// throttleTimer approach.
	/// </summary>
	public float targetThrottleTime = 1f;
	/// <summary>
	/// Brake press time in the keyboard and mobile routines when wheelsAngularRotation is 0.2 or
	/// more, or when there is no drivetrain. The default of 10 makes full braking take 10 s in that
	/// case.
	/// </summary>
	public float targetThrottleTimeOverDrivetrain = 10f;
	/// <summary>
	/// Seconds for digital throttle to fall from 1 to 0. It is also the brake release time when
	/// wheelsAngularRotation is below 0.2.
	/// </summary>
	public float targetThrottleReleaseTimeOffDrivetrain = .5f;
	/// <summary>
	/// Brake release time in every other case. With the default 0.1, the brake drops from full to
	/// zero in a tenth of a second.
	/// </summary>
	public float targetThrottleReleaseTimeOnDrivetrain = .1f;
    public bool useMultiThreading = true;
	/// <summary>
	/// Steering ramp times. A full-scale move away from centre takes targetSteerTime +
	/// targetVeloSteerTime × speed seconds, and a move back toward centre uses the release pair
	/// instead. With the defaults 1.2 and 0.1 at 20 units/s, steering outward covers 1/3.2 ≈ 0.31
	/// of full scale per second.
	/// </summary>
	public float targetSteerTime = 1.2f;
	public float targetVeloSteerTime = .1f;
	public float targetSteerReleaseTime = .6f;
	/// <summary>
	/// Scales the extra steering speed applied when a move brings steerWanted toward the slip-based
	/// targetYawRate. With 4 and a gap of 0.5, that move runs three times faster.
	/// </summary>
	public float targetSteerCorrecTionFactor = 4f;
	/// <summary>
	/// These axis and button names are Input Manager entries. Input.GetAxis and Input.GetButton
	/// need each one to exist in the project's input settings.
	/// </summary>
	public string steeringAxis = "Horizontal";
	public string throttleAxis = "Vertical1";
	public string brakeAxis = "Vertical2";
	public string shiftUpButton = "ShiftUp";
	public string shiftDownButton = "ShiftDown";
	public string handbrakeButton = "Jump";
	public string clutchAxis = "Clutch";
	public string clutchButton = "Clutch";
	/// <summary>
	/// Keyboard bindings. altThrottleKey ramps throttle at the same rate as throttleKey, but it
	/// skips the gear-0 pedal swap and the stationary gear selection that throttleKey triggers.
	/// </summary>
	public KeyCode throttleKey = KeyCode.UpArrow;
	public KeyCode altThrottleKey = KeyCode.LeftShift;
	public KeyCode brakesKey = KeyCode.DownArrow;
	public KeyCode leftKey = KeyCode.LeftArrow;
	public KeyCode rightKey = KeyCode.RightArrow;
	public KeyCode handbrakeKey = KeyCode.Space;
	public KeyCode shiftUpKey = KeyCode.A;
	public KeyCode shiftDownKey = KeyCode.Z;
	public KeyCode clutchKey = KeyCode.S;
	public float clutchTime = 1;
	public float clutchReleaseTime = .5f;
	public KeyCode startEngineKey = KeyCode.Q;
	public string startEngineButton = "StartEngine";
	public KeyCode nitroKey = KeyCode.LeftControl;
	public string nitroButton = "Nitro";
	//Saved Mobile Control Layouts
	[SerializeField] public List<IRDSMobileControlers> mobileControls = new List<IRDSMobileControlers>();

	/// <summary>
	/// Getters and setters expose the ramp times to other components. Setters store the value as
	/// given. In the keyboard and mobile ramps a time of 0 gives an infinite step, which the
	/// following clamp turns into an immediate jump.
	/// </summary>
	public float GetThrottleTime(){
		return targetThrottleTime;
	}

	public float GetThrottleTimeTraction(){
		return targetThrottleTimeOverDrivetrain;
	}

	public float GetThrottleReleaseTime(){
		return targetThrottleReleaseTimeOffDrivetrain;
	}

	public float GetThrottleReleaseTimeTraction(){
		return targetThrottleReleaseTimeOnDrivetrain;
	}

	public float GetSteerTime(){
		return targetSteerTime;
	}

	public float GetVeloSteerTime(){
		return targetVeloSteerTime;
	}

	public float GetSteerReleaseTime(){
		return targetSteerReleaseTime;
	}

	public float GetVeloSteerReleaseTime(){
		return targetVeloSteerReleaseTime;
	}

	public float GetSteerCorrectionFactor(){
		return targetSteerCorrecTionFactor;
	}

	public void SetThrottleTime(float Value){
		targetThrottleTime = Value;
	}

	public void SetThrottleTimeTraction(float Value){
		targetThrottleTimeOverDrivetrain = Value;
	}

	public void SetThrottleReleaseTime(float Value){
		targetThrottleReleaseTimeOffDrivetrain = Value;
	}

	public void SetThrottleReleaseTimeTraction(float Value){
		targetThrottleReleaseTimeOnDrivetrain = Value;
	}

	public void SetSteerTime(float Value){
		targetSteerTime = Value;
	}

	public void SetVeloSteerTime(float Value){
		targetVeloSteerTime = Value;
	}

	public void SetSteerReleaseTime(float Value){
		targetSteerReleaseTime = Value;
	}

	public void SetVeloSteerReleaseTime (float Value){
		targetVeloSteerReleaseTime = Value;
	}

	public void SetSteerCorrectionFactor(float Value){
		targetSteerCorrecTionFactor = Value;
	}

	/// <summary>
	/// Order matters here. IRcci must be cached before InitializeInputs, which calls
	/// IRcci.GetCarPilot for the mobile type and GetDigitalControl for Old_Previus_Version.
	/// playerCarTransform must be set before the first keyboard or mobile steering frame.
	/// </summary>
	void Start () {
		IRDSCarControllerAI CarAi = GetComponent<IRDSCarControllerAI>();
		isAISystemActive = CarAi != null && CarAi.enabled;
		IRcci = GetComponent<IRDSCarControllInput>();
		IRdt = GetComponent<IRDSDrivetrain>();
		cd = new ControlsData();
		playerCarTransform = transform;
		InitializeInputs();
	}

	/// <summary>
	/// Removes the on-screen mobile controls. Every GUITexture built by InitializeInputs is
	/// parented to one shared MobileControls object, so destroying the parent of the first existing
	/// button removes the whole set, and the method returns right after. It checks the layout's
	/// textures and then dereferences the matching gt_ object, so it expects InitializeInputs to
	/// have built this same layout.
	/// </summary>
	public void ClearCurrentMobileInput(){
		if(controlType == ControlType.Mobile && IRcci.GetCarPilot()){
			if(mobileControls.Count > 0){
				if(mobileControls[mobileControlSelected].customButtons.Count > 0){
					for(int i=0; i < mobileControls[mobileControlSelected].customButtons.Count; i++){
						if(mobileControls[mobileControlSelected].customButtons[i].texture != null){
							Destroy(mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.parent.gameObject);
							return;
						}
					}
				}
				if(mobileControls[mobileControlSelected].accelIcon != null){
					Destroy(mobileControls[mobileControlSelected].gt_accel.transform.parent.gameObject);
					return;
				}
				if(mobileControls[mobileControlSelected].brakeIcon != null){
					Destroy(mobileControls[mobileControlSelected].gt_brake.transform.parent.gameObject);
					return;
				}
				if(mobileControls[mobileControlSelected].clutchIcon != null){
					Destroy(mobileControls[mobileControlSelected].gt_clutch.transform.parent.gameObject);
					return;
				}
				if(mobileControls[mobileControlSelected].handBrakeIcon != null){
					Destroy(mobileControls[mobileControlSelected].gt_handBrake.transform.parent.gameObject);
					return;
				}
				if(mobileControls[mobileControlSelected].lbuttonSteering != null){
					if(mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering){
						Destroy(mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.parent.gameObject);
						return;
					}
				}
				if(mobileControls[mobileControlSelected].rbuttonSteering != null){
					if(mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering){
						Destroy(mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.parent.gameObject);
						return;
					}
				}
				if(mobileControls[mobileControlSelected].nitroIcon != null){
					Destroy(mobileControls[mobileControlSelected].gt_nitro.transform.parent.gameObject);
					return;
				}
				if(mobileControls[mobileControlSelected].shiftDwnIcon != null){
					Destroy(mobileControls[mobileControlSelected].gt_shiftDwn.transform.parent.gameObject);
					return;
				}
				if(mobileControls[mobileControlSelected].shiftUpIcon != null){
					Destroy(mobileControls[mobileControlSelected].gt_shiftUp.transform.parent.gameObject);
					return;
				}
			}		
		}
	}

	/// <summary>
	/// Builds the selected layout's buttons only for the mobile type on a player-piloted car, then
	/// seeds the accelerometer and raw-axis filters. Each call makes a new MobileControls object,
	/// so rebuilding a layout needs ClearCurrentMobileInput first, or two sets of buttons will
	/// exist. Buttons whose texture is null are skipped.
	/// </summary>
	public void InitializeInputs(){
		if(controlType == ControlType.Mobile && IRcci.GetCarPilot()){
			Input.multiTouchEnabled = true;
			if(mobileControls.Count > 0){
				// A zero x and y scale makes each GUITexture's on-screen rectangle come from
				// pixelInset alone, in pixels. That rectangle is anchored at the transform
				// position, which is given in viewport units from 0 to 1.
				Vector3 localScale = new Vector3(0, 0, 1);
				Vector2 currentPos = Vector2.zero;
				// Parent of every button created below. ClearCurrentMobileInput destroys this
				// object to remove them all.
				GameObject buttonCollection = new GameObject();
				buttonCollection.name = "MobileControls";
				if(mobileControls[mobileControlSelected].customButtons.Count > 0){
					for(int i=0; i < mobileControls[mobileControlSelected].customButtons.Count; i++){
						if(mobileControls[mobileControlSelected].customButtons[i].texture != null){
							mobileControls[mobileControlSelected].customButtons[i].gt_button = new GameObject().AddComponent<GUITexture>();
							mobileControls[mobileControlSelected].customButtons[i].gt_button.name = "Custom Button_" + i;
							mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.parent = buttonCollection.transform;
							mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.localScale = localScale;
							mobileControls[mobileControlSelected].customButtons[i].gt_button.texture = mobileControls[mobileControlSelected].customButtons[i].texture;
							mobileControls[mobileControlSelected].customButtons[i].gt_button.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].customButtons[i].size.x, mobileControls[mobileControlSelected].customButtons[i].size.y);
							// The layout position is a screen fraction. x is clamped so the
							// button's pixel width still fits: 50 px on a 1000 px wide screen caps
							// x at 0.95. y is flipped because viewport y counts up from the
							// bottom, so the layout's y counts down from the top and marks the
							// button's lower edge.
							currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].customButtons[i].position.x), 0, 1f - mobileControls[mobileControlSelected].customButtons[i].size.x/Screen.width);
       						currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].customButtons[i].position.y), 0 ,1f - mobileControls[mobileControlSelected].customButtons[i].size.y/Screen.height);
       						mobileControls[mobileControlSelected].customButtons[i].gt_button.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
						}
					}
				}
				if(mobileControls[mobileControlSelected].accelIcon != null){
					mobileControls[mobileControlSelected].gt_accel = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_accel.name = "AccelInput";
					mobileControls[mobileControlSelected].gt_accel.transform.parent = buttonCollection.transform;
					mobileControls[mobileControlSelected].gt_accel.transform.localScale = localScale;
					mobileControls[mobileControlSelected].gt_accel.texture = mobileControls[mobileControlSelected].accelIcon;
					mobileControls[mobileControlSelected].gt_accel.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].accelSize.x, mobileControls[mobileControlSelected].accelSize.y);
					currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].accelPos.x), 0, 1f - mobileControls[mobileControlSelected].accelSize.x/Screen.width);
    				currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].accelPos.y), 0 ,1f - mobileControls[mobileControlSelected].accelSize.y/Screen.height);
    				mobileControls[mobileControlSelected].gt_accel.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
				}
				if(mobileControls[mobileControlSelected].brakeIcon != null){
					mobileControls[mobileControlSelected].gt_brake = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_brake.name = "BrakeInput";
					mobileControls[mobileControlSelected].gt_brake.transform.parent = buttonCollection.transform;
					mobileControls[mobileControlSelected].gt_brake.transform.localScale = localScale;
					mobileControls[mobileControlSelected].gt_brake.texture = mobileControls[mobileControlSelected].brakeIcon;
					mobileControls[mobileControlSelected].gt_brake.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].brakeSize.x, mobileControls[mobileControlSelected].brakeSize.y);
					currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].brakePos.x), 0, 1f - mobileControls[mobileControlSelected].brakeSize.x/Screen.width);
    				currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].brakePos.y), 0 ,1f - mobileControls[mobileControlSelected].brakeSize.y/Screen.height);
    				mobileControls[mobileControlSelected].gt_brake.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
				}
				if(mobileControls[mobileControlSelected].clutchIcon != null){
					mobileControls[mobileControlSelected].gt_clutch = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_clutch.name = "ClutchInput";
					mobileControls[mobileControlSelected].gt_clutch.transform.parent = buttonCollection.transform;
					mobileControls[mobileControlSelected].gt_clutch.transform.localScale = localScale;
					mobileControls[mobileControlSelected].gt_clutch.texture = mobileControls[mobileControlSelected].clutchIcon;
					mobileControls[mobileControlSelected].gt_clutch.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].clutchSize.x, mobileControls[mobileControlSelected].clutchSize.y);
					currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].clutchPos.x), 0, 1f - mobileControls[mobileControlSelected].clutchSize.x/Screen.width);
    				currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].clutchPos.y), 0 ,1f - mobileControls[mobileControlSelected].clutchSize.y/Screen.height);
    				mobileControls[mobileControlSelected].gt_clutch.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
				}
				if(mobileControls[mobileControlSelected].handBrakeIcon != null){
					mobileControls[mobileControlSelected].gt_handBrake = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_handBrake.name = "HandBrakeInput";
					mobileControls[mobileControlSelected].gt_handBrake.transform.parent = buttonCollection.transform;
					mobileControls[mobileControlSelected].gt_handBrake.transform.localScale = localScale;
					mobileControls[mobileControlSelected].gt_handBrake.texture = mobileControls[mobileControlSelected].handBrakeIcon;
					mobileControls[mobileControlSelected].gt_handBrake.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].handBrakeSize.x, mobileControls[mobileControlSelected].handBrakeSize.y);
					currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].handBrakePos.x), 0, 1f - mobileControls[mobileControlSelected].handBrakeSize.x/Screen.width);
    				currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].handBrakePos.y), 0 ,1f - mobileControls[mobileControlSelected].handBrakeSize.y/Screen.height);
    				mobileControls[mobileControlSelected].gt_handBrake.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
				}
				// Steering buttons are created only for the ButtonsSteering type. For other types
				// they are not built here, and the mobile routine skips them.
				if(mobileControls[mobileControlSelected].lbuttonSteering != null){
					if(mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering){
						mobileControls[mobileControlSelected].gt_lbuttonSteering = new GameObject().AddComponent<GUITexture>();
						mobileControls[mobileControlSelected].gt_lbuttonSteering.name = "SteerLeftInput";
						mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.parent = buttonCollection.transform;
						mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.localScale = localScale;
						mobileControls[mobileControlSelected].gt_lbuttonSteering.texture = mobileControls[mobileControlSelected].lbuttonSteering;
						mobileControls[mobileControlSelected].gt_lbuttonSteering.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].lbuttonSteeringSize.x, mobileControls[mobileControlSelected].lbuttonSteeringSize.y);
						currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].lbuttonSteeringPos.x), 0, 1f - mobileControls[mobileControlSelected].lbuttonSteeringSize.x/Screen.width);
    					currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].lbuttonSteeringPos.y), 0 ,1f - mobileControls[mobileControlSelected].lbuttonSteeringSize.y/Screen.height);
    					mobileControls[mobileControlSelected].gt_lbuttonSteering.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
					}
				}
				if(mobileControls[mobileControlSelected].rbuttonSteering != null){
					if(mobileControls[mobileControlSelected].mobileType == MobileType.ButtonsSteering){
						mobileControls[mobileControlSelected].gt_rbuttonSteering = new GameObject().AddComponent<GUITexture>();
						mobileControls[mobileControlSelected].gt_rbuttonSteering.name = "SteerRightInput";
						mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.parent = buttonCollection.transform;
						mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.localScale = localScale;
						mobileControls[mobileControlSelected].gt_rbuttonSteering.texture = mobileControls[mobileControlSelected].rbuttonSteering;
						mobileControls[mobileControlSelected].gt_rbuttonSteering.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].rbuttonSteeringSize.x, mobileControls[mobileControlSelected].rbuttonSteeringSize.y);
						currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].rbuttonSteeringPos.x), 0, 1f - mobileControls[mobileControlSelected].rbuttonSteeringSize.x/Screen.width);
    					currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].rbuttonSteeringPos.y), 0 ,1f - mobileControls[mobileControlSelected].rbuttonSteeringSize.y/Screen.height);
    					mobileControls[mobileControlSelected].gt_rbuttonSteering.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
					}
				}
				if(mobileControls[mobileControlSelected].nitroIcon != null){
					mobileControls[mobileControlSelected].gt_nitro = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_nitro.name = "NitroInput";
					mobileControls[mobileControlSelected].gt_nitro.transform.parent = buttonCollection.transform;
					mobileControls[mobileControlSelected].gt_nitro.transform.localScale = localScale;
					mobileControls[mobileControlSelected].gt_nitro.texture = mobileControls[mobileControlSelected].nitroIcon;
					mobileControls[mobileControlSelected].gt_nitro.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].nitroSize.x, mobileControls[mobileControlSelected].nitroSize.y);
					currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].nitroPos.x), 0, 1f - mobileControls[mobileControlSelected].nitroSize.x/Screen.width);
    				currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].nitroPos.y), 0 ,1f - mobileControls[mobileControlSelected].nitroSize.y/Screen.height);
    				mobileControls[mobileControlSelected].gt_nitro.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
				}
				if(mobileControls[mobileControlSelected].shiftDwnIcon != null){
					mobileControls[mobileControlSelected].gt_shiftDwn = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_shiftDwn.name = "ShiftDownInput";
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.parent = buttonCollection.transform;
					mobileControls[mobileControlSelected].gt_shiftDwn.transform.localScale = localScale;
					mobileControls[mobileControlSelected].gt_shiftDwn.texture = mobileControls[mobileControlSelected].shiftDwnIcon;
					mobileControls[mobileControlSelected].gt_shiftDwn.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].shiftDownSize.x, mobileControls[mobileControlSelected].shiftDownSize.y);
					currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].shiftDownPos.x), 0, 1f - mobileControls[mobileControlSelected].shiftDownSize.x/Screen.width);
    				currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].shiftDownPos.y), 0 ,1f - mobileControls[mobileControlSelected].shiftDownSize.y/Screen.height);
    				mobileControls[mobileControlSelected].gt_shiftDwn.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);
				}
				if(mobileControls[mobileControlSelected].shiftUpIcon != null){
					mobileControls[mobileControlSelected].gt_shiftUp = new GameObject().AddComponent<GUITexture>();
					mobileControls[mobileControlSelected].gt_shiftUp.name = "ShiftUpInput";
					mobileControls[mobileControlSelected].gt_shiftUp.transform.parent = buttonCollection.transform;
					mobileControls[mobileControlSelected].gt_shiftUp.transform.localScale = localScale;
					mobileControls[mobileControlSelected].gt_shiftUp.texture = mobileControls[mobileControlSelected].shiftUpIcon;
					mobileControls[mobileControlSelected].gt_shiftUp.pixelInset = new Rect(0, 0, mobileControls[mobileControlSelected].shiftUpSize.x, mobileControls[mobileControlSelected].shiftUpSize.y);
					currentPos.x = Mathf.Clamp((mobileControls[mobileControlSelected].shiftUpPos.x), 0, 1f - mobileControls[mobileControlSelected].shiftUpSize.x/Screen.width);
    				currentPos.y = Mathf.Clamp((1f - mobileControls[mobileControlSelected].shiftUpPos.y), 0 ,1f - mobileControls[mobileControlSelected].shiftUpSize.y/Screen.height);
    				mobileControls[mobileControlSelected].gt_shiftUp.transform.position = new Vector3(currentPos.x, currentPos.y, 1.0f);

				}
			}
		}
		//Acceleromter Settings
		if(mobileControls.Count > 0){
			// Seeding lowPassValue with the current tilt makes the filter start from the real
			// reading instead of ramping up from 0. The factor is the fraction of the remaining
			// gap closed each frame; the defaults 0.0167/1 close about 1.7% per frame.
			if(mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerX){
				mobileControls[mobileControlSelected].lowPassValue = Input.acceleration.x;
				mobileControls[mobileControlSelected].LowPassFilterFactor = mobileControls[mobileControlSelected].AccelerometerUpdateInterval / mobileControls[mobileControlSelected].LowPassKernelWidthInSeconds;
			}else if(mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerY){
				mobileControls[mobileControlSelected].lowPassValue = Input.acceleration.y;
				mobileControls[mobileControlSelected].LowPassFilterFactor = mobileControls[mobileControlSelected].AccelerometerUpdateInterval / mobileControls[mobileControlSelected].LowPassKernelWidthInSeconds;
			}
		}
		//Raw Inputs Setting
		if(steerRawInput.analogRawInputs){
			// Raw analogue filters are seeded only when the analogue routine will be used: the
			// Analogue type, or Old_Previus_Version with digital control off.
			if(controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && IRcci.GetDigitalControl() == false)){
				steerRawInput.lowPassValue = Input.GetAxis(steeringAxis);
				steerRawInput.LowPassFilterFactor = steerRawInput.updateInterval / steerRawInput.LowPassKernelWidthInSeconds;
			}
		}
		if(throttleRawInput.analogRawInputs){
			if(controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && IRcci.GetDigitalControl() == false)){
				throttleRawInput.lowPassValue = Input.GetAxis(throttleAxis);
				throttleRawInput.LowPassFilterFactor = throttleRawInput.updateInterval / throttleRawInput.LowPassKernelWidthInSeconds;
			}
		}
		if(brakeRawInput.analogRawInputs){
			if(controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && IRcci.GetDigitalControl() == false)){
				brakeRawInput.lowPassValue = Input.GetAxis(brakeAxis);
				brakeRawInput.LowPassFilterFactor = brakeRawInput.updateInterval / brakeRawInput.LowPassKernelWidthInSeconds;
			}
		}
		if(clutchRawInput.analogRawInputs){
			if(controlType == ControlType.Analogue || (controlType == ControlType.Old_Previus_Version && IRcci.GetDigitalControl() == false)){
				clutchRawInput.lowPassValue = Input.GetAxis(clutchAxis);
				clutchRawInput.LowPassFilterFactor = clutchRawInput.updateInterval / clutchRawInput.LowPassKernelWidthInSeconds;
			}
		}
	}

	public KeyCode activateSirenKey = KeyCode.E;
	public string activateSirenButton = "Siren";

	void Update () {
		// The gear shifter is turned off whenever IRcci.autoThrottle is on, and the flag stays
		// false if autoThrottle is later turned off.
		if(IRcci.autoThrottle && useGearShifter){
			useGearShifter = false;
		}
		// Input is read only while time runs, the type is not External and IRcci reports the car
		// as player-piloted. With timeScale at 0 nothing is written, so IRcci keeps its last
		// inputs.
		if(Time.timeScale != 0 && controlType != ControlType.External && IRcci.GetCarPilot()){
			switch(controlType){
				case ControlType.Old_Previus_Version:
					if(IRcci.GetDigitalControl()){
						CarControllerDigitalInputs();
					}else{
						CarControllerAnalogueInput();
					}
					break;
				case ControlType.Analogue:
					CarControllerAnalogueInput();
					break;
				case ControlType.Keyboard:
					CarControllerDigitalInputs();
					break;
				// The mobile routine needs at least one saved layout.
				case ControlType.Mobile:
					if(mobileControls.Count > 0)
						CarControllerMobile();
					break;
			}
		}
	}
	/// <summary>
	/// Reads the steering, throttle, brake, handbrake and clutch axes and buttons, then writes the
	/// results into IRcci. Steering goes to IRcci only when autoSteering is false, brake only when
	/// autoBrake is false, and throttle only when autoThrottle is false.
	/// </summary>
	void CarControllerAnalogueInput(){
		// Without raw filtering, the stick value is a target that steerWanted chases at the ramp
		// speeds, as with keys. With raw filtering, the filtered stick sets steerWanted directly.
		if(!steerRawInput.analogRawInputs){
			Vector3 forward = transform.forward;
			float mag = rigidbody.velocity.magnitude;
			Vector3 velocity = rigidbody.velocity * (1/mag);
			// Crossing the unit velocity with forward gives a y component equal to the sine of the
			// horizontal angle between travel and heading. The clamp keeps rounding error from
			// pushing Asin out of its domain, and the result is in radians.
			float slipAngle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(velocity, forward).y,-1,1));
			// Normalises the slip by the grip angle: a 5° slip with maxAngleForGrip 10 gives 0.5.
			// Below 1 unit/s this target is ignored.
			float targetYawRate = slipAngle / (IRcci.maxAngleForGrip * Mathf.Deg2Rad);
			if(mag < 1)
				targetYawRate = 0;
			float steerInput = Input.GetAxis(steeringAxis);
			// Moving steerWanted down uses the release times while it is above 0, which means
			// heading back to centre, and the press times otherwise. Speed is in full-scale units
			// per second: the 0.6 s release at rest gives 1/0.6 ≈ 1.67, so full lock returns to
			// centre in 0.6 s.
			if(steerInput < cd.steerWanted){
				float steerSpeed;
				if(cd.steerWanted > 0)
					steerSpeed = 1f/(targetSteerReleaseTime+targetVeloSteerReleaseTime*mag);
				else
					steerSpeed = 1f/(targetSteerTime+targetVeloSteerTime*mag);		
				// The extra speed applies when the move brings steerWanted toward targetYawRate.
				// With factor 4 and steerWanted 0.8 above a target of 0.3, the speed is multiplied
				// by 1 + 0.5 × 4 = 3.
				if(cd.steerWanted > targetYawRate){
					steerSpeed = steerSpeed*(1f+(cd.steerWanted-targetYawRate)*targetSteerCorrecTionFactor);
				}
				cd.steerWanted -= steerSpeed * Time.deltaTime;
				// Prevents overshoot, so steerWanted never passes the current stick value within
				// one frame.
				if(steerInput > cd.steerWanted)
					cd.steerWanted = steerInput;
			}else if(steerInput > cd.steerWanted){
				float steerSpeed;
				if(cd.steerWanted < 0)
					steerSpeed = 1f/(targetSteerReleaseTime+targetVeloSteerReleaseTime*mag);
				else
					steerSpeed = 1f/(targetSteerTime+targetVeloSteerTime*mag);
				if(cd.steerWanted < targetYawRate)
					steerSpeed = steerSpeed*(1f+(targetYawRate-cd.steerWanted)*targetSteerCorrecTionFactor);
			
				cd.steerWanted += steerSpeed * Time.deltaTime;
				if(steerInput < cd.steerWanted)
					cd.steerWanted = steerInput;
			}
		}else{
			// The factor is recomputed every frame, so changes to updateInterval or the kernel
			// width take effect at once.
			steerRawInput.LowPassFilterFactor = steerRawInput.updateInterval / steerRawInput.LowPassKernelWidthInSeconds;
			float steerStick = LowPassFilterAccelerometer(Input.GetAxis(steeringAxis), ref steerRawInput.lowPassValue, steerRawInput.LowPassFilterFactor);
			// Inside the dead zone, steerWanted keeps its previous value rather than going to
			// zero. Outside it, the remaining range is rescaled to reach 1 at full deflection:
			// deadZone 0.1 and a filtered 0.55 give (0.55 − 0.1)/0.9 = 0.5 before sensitivity is
			// applied.
			if(steerStick > steerRawInput.deadZone || steerStick < -steerRawInput.deadZone){
				steerStick = Mathf.Sign(steerStick)*(Mathf.Abs(steerStick)-steerRawInput.deadZone)/(1-steerRawInput.deadZone);
				cd.steerWanted = steerStick*steerRawInput.sensitivity;
			}
		}
		bool clutch = Input.GetButton (clutchButton);
		// Maps the axis range −1..1 onto 0..1, so an axis resting at 0 reads 0.5 and only −1 reads
		// 0. The lower clamp bound of −1 is never reached.
		cd.throttleWanted = Mathf.Clamp((Input.GetAxis(throttleAxis) + 1) / 2, -1, 1);
		cd.brakeAxisInput = Mathf.Clamp((Input.GetAxis (brakeAxis) + 1) / 2, -1, 1);
		if(IRdt != null){
			// With an automatic gearbox in gear 0 the pedals swap: the throttle axis brakes and
			// the brake axis drives. The brake taken from the throttle axis counts only above 0.5,
			// that is, with the axis past its centre.
			if(IRdt.automatic && IRdt.gear == 0){
				cd.brakeAxisInput = Mathf.Clamp((Input.GetAxis (throttleAxis) + 1) / 2, -1, 1);
				cd.brakeAxisInput = (cd.brakeAxisInput > .5f)?cd.brakeAxisInput :0;
				cd.throttleWanted = Mathf.Clamp((Input.GetAxis (brakeAxis) + 1) / 2, -1, 1);
			}
		}
		// Throttle is cut while heading to the pits and above the IRDSWPManager.pitSpeedLimit speed.
		if(IRcci.GetGoPits() && IRcci.GetCarSpeed() > IRDSWPManager.pitSpeedLimit){
			cd.throttleWanted = 0;
		}
		float throttleTimer;
		if(!throttleRawInput.analogRawInputs){
			// Moves throttleTimer toward throttleWanted at a rate proportional to the remaining
			// gap. This is an exponential approach with time constant targetThrottleTime. When the
			// gap is exactly 0 the divisor is infinite and the step is 0. Without raw input
			// filtering, throttleInput below is fed from throttleWanted, not from this timer.
			cd.throttleTimer += Time.deltaTime/(targetThrottleTime/(cd.throttleWanted-cd.throttleTimer));
		}else{
			throttleRawInput.LowPassFilterFactor = throttleRawInput.updateInterval / throttleRawInput.LowPassKernelWidthInSeconds;
			// In the raw branch, throttleWanted is filtered and dead-zoned into cd.throttleTimer,
			// which then feeds IRcci. Inside the dead zone, cd.throttleTimer keeps its last value.
			throttleTimer = LowPassFilterAccelerometer(cd.throttleWanted, ref throttleRawInput.lowPassValue, throttleRawInput.LowPassFilterFactor);
			if(throttleTimer  > throttleRawInput.deadZone || throttleTimer  < -throttleRawInput.deadZone){
				throttleTimer  = Mathf.Sign(throttleTimer)*(Mathf.Abs(throttleTimer)-throttleRawInput.deadZone)/(1-throttleRawInput.deadZone);
				cd.throttleTimer = throttleTimer*throttleRawInput.sensitivity;
			}
		}
		// Without raw brake filtering, the mapped axis value becomes brakeWanted directly, clamped
		// to 0..1.
		if(!brakeRawInput.analogRawInputs){
			cd.brakeWanted = Mathf.Clamp01(cd.brakeAxisInput);
		}else{
			brakeRawInput.LowPassFilterFactor = brakeRawInput.updateInterval / brakeRawInput.LowPassKernelWidthInSeconds;
			float brakeTimer = LowPassFilterAccelerometer(cd.brakeAxisInput, ref brakeRawInput.lowPassValue, brakeRawInput.LowPassFilterFactor);
			if(brakeTimer  > brakeRawInput.deadZone || brakeTimer  < -brakeRawInput.deadZone){
				brakeTimer  = Mathf.Sign(brakeTimer)*(Mathf.Abs(brakeTimer)-brakeRawInput.deadZone)/(1-brakeRawInput.deadZone);
				cd.brakeWanted = brakeTimer*brakeRawInput.sensitivity;
			}
		}
		if(IRdt != null){
			// Automatic gear selection at rest. A brake axis above 0.1 at exactly zero speed in
			// gear 1 or higher sets gear 0, and a throttle axis above 0.1 at zero speed in gear 0
			// or 1 sets gear 2. Both checks run in order, so pressing both pedals at rest in gear
			// 3 drops to 0 and then lifts to 2. They read the axes directly, not the swapped
			// values.
			if(IRdt.automatic && IRdt.gear >= 1 && Mathf.Clamp((Input.GetAxis (brakeAxis) +1)/2, -1, 1) > .1f){
				if(IRcci.GetCarSpeed() == 0)
					IRdt.gear = 0;
			}
		}
		if(IRdt != null){
			if(IRdt.automatic && IRdt.gear <= 1 && Mathf.Clamp((Input.GetAxis (throttleAxis) +1)/2, -1, 1) > .1f){
				if(IRcci.GetCarSpeed() == 0){
					IRdt.gear = 2;
				}
			}
		}
		// The handbrake ramps fully on or off in one second, clamped to 0..1.
		if(Input.GetKey(handbrakeKey) || Input.GetButton(handbrakeButton))
			cd.handBrakeWanted = Mathf.Clamp01(cd.handBrakeWanted + Time.deltaTime);
		else
			cd.handBrakeWanted = Mathf.Clamp01(cd.handBrakeWanted - Time.deltaTime);
		if(clutch)
			clutchInput -= Time.deltaTime/clutchTime;
		else
			clutchInput += Time.deltaTime/clutchReleaseTime;
		clutchInput = Mathf.Clamp01(clutchInput);
		if(!useGearShifter){
			if( Input.GetButtonDown(shiftUpButton)){
				IRcci.shiftUp();
			}
			if( Input.GetButtonDown(shiftDownButton)){
				IRcci.shiftDown();
			}
		}else{
			// The first held button in the list wins. Index 0 asks for gear 0, index i ≥ 1 asks
			// for gear i + 1, and no held button asks for gear 1; holding the third name (index 2)
			// asks for gear 3. changeGearToTarget is called every frame, so releasing all buttons
			// keeps asking for gear 1.
			if(gearShifterButtons.Count > 0){
					int targetGear = 1;
					for(int i=0; i < gearShifterButtons.Count; i++){
						if(Input.GetButton(gearShifterButtons[i])){
							if(i == 0){
								targetGear = i;
								break;
							}else{
								targetGear = i+1;
								break;
							}
						}
					}
					IRdt.changeGearToTarget(targetGear, 0);
			}
		}
		if(Input.GetButtonDown(startEngineButton)){
				IRcci.StartEngine();
		}
		if(!overrideNitroInput){
			// GetButtonDown is true only in the frame of the press, so this routine sets nitro for
			// one frame per press, while the keyboard routine keeps it set as long as the key is
			// held.
			if(Input.GetButtonDown(nitroButton)){
					IRcci.activateNitro = true;
			}else{
					IRcci.activateNitro = false;
			}
		}
		cd.brakeWanted = Mathf.Clamp01(cd.brakeWanted);
		if(!IRcci.autoSteering)
			IRcci.innerSteerInput = cd.steerWanted;
		if(!IRcci.autoBrake)
			IRcci.innerBrakeInput = cd.brakeWanted;
		if(!IRcci.autoThrottle)
			IRcci.throttleInput = throttleRawInput.analogRawInputs ? cd.throttleTimer : cd.throttleWanted;
		IRcci.innerHandBrakeInput = cd.handBrakeWanted;
		float chInput = 0;
		if(!clutchRawInput.analogRawInputs){
			chInput = Mathf.Clamp((Input.GetAxis (clutchAxis) + 1) / 2, -1, 1);
		}else{
			clutchRawInput.LowPassFilterFactor = clutchRawInput.updateInterval / clutchRawInput.LowPassKernelWidthInSeconds;
			float clutchStick = LowPassFilterAccelerometer(Mathf.Clamp((Input.GetAxis (clutchAxis) + 1) / 2, -1, 1), ref clutchRawInput.lowPassValue, clutchRawInput.LowPassFilterFactor);
			// chInput starts at 0 every frame, so inside the dead zone the clutch value is 0.
			// Steering, throttle and brake instead keep their last value there.
			if(clutchStick  > clutchRawInput.deadZone || clutchStick  < -clutchRawInput.deadZone){
				clutchStick  = Mathf.Sign(clutchStick )*(Mathf.Abs(clutchStick )-clutchRawInput.deadZone)/(1-clutchRawInput.deadZone);
				chInput = clutchStick *clutchRawInput.sensitivity;
			}
		}
		// The clutch sent to IRcci is the mapped axis multiplied by the button-ramped clutchInput,
		// so either control can lower it: an axis value of 0.8 with clutchInput 0.5 gives 0.4.
		IRcci.inputClutch = Mathf.Clamp01(chInput*clutchInput);
		// The siren toggles once per press of the button.
		if(Input.GetButtonDown(activateSirenButton)){
				if(IRcci.activatePoliceSiren){
					IRcci.activatePoliceSiren = false;
				}else{
					IRcci.activatePoliceSiren = true;
				}
		}
	}
	
	/// <summary>
	/// Keyboard routine. Every output is ramped from held keys, so on/off presses become gradual
	/// inputs, which are then written to IRcci in the same way as the analogue routine.
	/// </summary>
	void CarControllerDigitalInputs(){
		Vector3 forward = playerCarTransform.forward;
		float mag = rigidbody.velocity.magnitude;
		Vector3 velocity = rigidbody.velocity * (1/mag);
		float slipAngle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(velocity, forward).y,-1,1));
		float targetYawRate = slipAngle / (IRcci.maxAngleForGrip * Mathf.Deg2Rad);
		if(mag < 1)
			targetYawRate = 0;
		// Keys give −1, 0 or 1. The right key is checked second, so it wins when both are held.
		// The ramp below matches the analogue stick path.
		float steerInput = 0;
		if(Input.GetKey(leftKey))
			steerInput = -1;
		if(Input.GetKey(rightKey))
			steerInput = 1;
		if(steerInput < cd.steerWanted){
			float steerSpeed;
			if(cd.steerWanted > 0)
				steerSpeed = 1f/(targetSteerReleaseTime+targetVeloSteerReleaseTime*mag);
			else
				steerSpeed = 1f/(targetSteerTime+targetVeloSteerTime*mag);		
				if(cd.steerWanted > targetYawRate){
					steerSpeed = steerSpeed*(1+(cd.steerWanted-targetYawRate)*targetSteerCorrecTionFactor);
				}
				cd.steerWanted -= steerSpeed * Time.deltaTime;
				if(steerInput > cd.steerWanted)
					cd.steerWanted = steerInput;
		}else if(steerInput > cd.steerWanted){
			float steerSpeed;
			if(cd.steerWanted < 0)
				steerSpeed = 1f/(targetSteerReleaseTime+targetVeloSteerReleaseTime*mag);
			else
				steerSpeed = 1f/(targetSteerTime+targetVeloSteerTime*mag);
				if(cd.steerWanted < targetYawRate)
					steerSpeed = steerSpeed*(1+(targetYawRate-cd.steerWanted)*targetSteerCorrecTionFactor);
			
				cd.steerWanted += steerSpeed * Time.deltaTime;
				if(steerInput < cd.steerWanted)
					cd.steerWanted = steerInput;
		}
		// These locals hide the public fields of the same names, so keyboard input never updates
		// those fields.
		bool throttle = Input.GetKey(throttleKey);
		bool brake = Input.GetKey(brakesKey);
		bool clutch = Input.GetKey(clutchKey);
		if(!overrideNitroInput){
			if(Input.GetKey(nitroKey)){
					IRcci.activateNitro = true;
			}else{
					IRcci.activateNitro = false;
			}
		}
		// With an automatic gearbox in gear 0, the brake key drives and the throttle key brakes.
		if(IRdt != null && IRdt.automatic && IRdt.gear == 0){
			throttle = Input.GetKey(brakesKey);
			brake = Input.GetKey(throttleKey);
		}
		// Gear selection at rest. The brake key below 1 unit/s in gear 1 or higher asks for gear
		// 0, and the throttle key in gear 0 or 1 asks for gear 2. These read the keys themselves,
		// so in gear 0 the throttle key both brakes through the swap and asks for gear 2. They set
		// gearWanted, whereas the analogue routine sets gear.
		if(IRdt != null){
			if(IRdt.automatic){
				if(IRdt.gear >= 1){
					if(Input.GetKey(brakesKey) && IRcci.GetCarSpeed() < 1){
						IRdt.gearWanted = 0;
					}
				}
			}	
		}
		if(IRdt != null){
			if(IRdt.automatic){
				if(IRdt.gear <= 1){
					if(Input.GetKey(throttleKey) && IRcci.GetCarSpeed() < 1){
						IRdt.gearWanted = 2;
					}
				}
			}
		}
		// Releasing both throttle keys lowers throttleTimer at
		// 1/targetThrottleReleaseTimeOffDrivetrain per second, 2 per second by default, so full
		// throttle falls to zero in 0.5 s. Only throttleTimer is sent to IRcci here.
		if(Input.GetKey(altThrottleKey)){
			cd.throttleTimer += Time.deltaTime/targetThrottleTime;
			cd.throttleWanted += Time.deltaTime/targetThrottleTime;
		}else if(throttle){
			cd.throttleTimer += Time.deltaTime/targetThrottleTime;
			if(cd.throttleWanted < 0){
				cd.throttleWanted = 0;
			}
			cd.throttleWanted += Time.deltaTime/targetThrottleTime;
		}else{
			cd.throttleTimer -= Time.deltaTime/targetThrottleReleaseTimeOffDrivetrain;
		}
		cd.throttleTimer = Mathf.Clamp01(cd.throttleTimer);
		// Brake ramps at the throttle rates. When wheelsAngularRotation is below 0.2, or there is no drivetrain,
		// the shorter press and release times apply to make the car faster to hold.
		if(brake){
			// With a drivetrain reporting wheelsAngularRotation below 0.2, brake presses take
			// targetThrottleTime (1 s by default) and releases take
			// targetThrottleReleaseTimeOffDrivetrain (0.5 s). Otherwise, including when there is
			// no drivetrain, they take targetThrottleTimeOverDrivetrain (10 s) and
			// targetThrottleReleaseTimeOnDrivetrain (0.1 s). At 60 fps, one frame of pressing adds
			// about 0.017 or 0.0017.
			if(IRdt != null && IRdt.wheelsAngularRotation < .2f)
				cd.brakeWanted += Time.deltaTime/targetThrottleTime;
			else
				cd.brakeWanted += Time.deltaTime/targetThrottleTimeOverDrivetrain;
		}else{
			if(IRdt != null && IRdt.wheelsAngularRotation < .2f)
				cd.brakeWanted -= Time.deltaTime/targetThrottleReleaseTimeOffDrivetrain;
			else
				cd.brakeWanted -= Time.deltaTime/targetThrottleReleaseTimeOnDrivetrain;
		}
		cd.brakeWanted = Mathf.Clamp01(cd.brakeWanted);
		if(Input.GetKey(handbrakeKey))
			cd.handBrakeWanted = Mathf.Clamp01(cd.handBrakeWanted + Time.deltaTime);
		else
			cd.handBrakeWanted = Mathf.Clamp01(cd.handBrakeWanted - Time.deltaTime);
		if(clutch)
			clutchInput -= Time.deltaTime/clutchTime;
		else
			clutchInput += Time.deltaTime/clutchReleaseTime;
		clutchInput = Mathf.Clamp01(clutchInput);
		// GetKeyDown fires once per press, so holding a shift key changes one gear.
		if(Input.GetKeyDown(shiftUpKey)){
			IRcci.shiftUp();
		}
		if(Input.GetKeyDown(shiftDownKey)){
			IRcci.shiftDown();
		}
		if(Input.GetKeyDown(startEngineKey)){
				IRcci.StartEngine();
		}
		if(!IRcci.autoSteering)
			IRcci.innerSteerInput = cd.steerWanted;
		if(!IRcci.autoBrake)
			IRcci.innerBrakeInput = cd.brakeWanted;
		if(!IRcci.autoThrottle)
			IRcci.throttleInput = cd.throttleTimer;
		IRcci.innerHandBrakeInput = cd.handBrakeWanted;
		// Keyboard clutch comes only from the key-ramped clutchInput, with no axis involved.
		IRcci.inputClutch = clutchInput;
		if(Input.GetKeyDown(activateSirenKey)){
				if(IRcci.activatePoliceSiren){
					IRcci.activatePoliceSiren = false;
				}else{
					IRcci.activatePoliceSiren = true;
				}
		}
	}

	/// <summary>
	/// Mobile routine. It clears the per-frame touch flags and hit-tests each active touch against
	/// the layout's buttons and steering sector. It then sets button transparency for pressed and
	/// idle states and ramps throttle, brake, handbrake and clutch as the keyboard routine does.
	/// Finally it picks steering by mobileType and writes everything to IRcci.
	/// </summary>
	void CarControllerMobile(){
		float mobileInput = 0;
		bool tmpThrottle = false;
		bool tmpBrake = false;
		brake = false;
		throttle = false;
		upB = false;
		downB = false;
		handBrake = false;
		rSteer = false;
		lSteer = false;
		clutchs = false;
		nitro = false;
		// Custom buttons start each frame unpressed at their idle alpha. A touch on a button sets
		// pressed and its pressed alpha again below.
		if(mobileControls[mobileControlSelected].customButtons.Count > 0){
			for(int i=0; i < mobileControls[mobileControlSelected].customButtons.Count; i++){
				if(mobileControls[mobileControlSelected].customButtons[i].gt_button != null){
					mobileControls[mobileControlSelected].customButtons[i].pressed = false;
					Color c = mobileControls[mobileControlSelected].customButtons[i].gt_button.color;
					c.a = mobileControls[mobileControlSelected].customButtons[i].alpha;
					mobileControls[mobileControlSelected].customButtons[i].gt_button.color = c;
				}
			}
		}
		if(Input.touchCount > 0){
			bool touchStrSectorHit = false;
			// Each touch is tested against every button. One finger over overlapping buttons
			// presses all of them, and several fingers can press different buttons in the same
			// frame.
			for(int i=0; i < Input.touchCount; i++){
				Touch theTouch = Input.GetTouch(i);
				Vector2 touchPos = theTouch.position;
				Vector2 dTouch = touchPos;
				// dTouch flips y into GUI coordinates, with the origin at the top left, to match
				// the sector Rect built in OnGUI. GUITexture.HitTest takes the unflipped screen
				// position.
				dTouch.y  = Screen.height - dTouch.y;
				// Touches in the Ended phase are ignored, so a button counts as released in the
				// frame its finger lifts.
				if(theTouch.phase != TouchPhase.Ended){
					if(mobileControls[mobileControlSelected].customButtons.Count > 0){
						for(int j=0; j < mobileControls[mobileControlSelected].customButtons.Count; j++){
							if(mobileControls[mobileControlSelected].customButtons[j].gt_button != null){
								if(mobileControls[mobileControlSelected].customButtons[j].gt_button.HitTest(touchPos)){
									mobileControls[mobileControlSelected].customButtons[j].pressed = true;
									Color c = mobileControls[mobileControlSelected].customButtons[j].gt_button.color;
									c.a = mobileControls[mobileControlSelected].customButtons[j].alphaDown;
									mobileControls[mobileControlSelected].customButtons[j].gt_button.color = c;
									// SendMessage runs every frame the button is held, not once
									// per press. It passes paramFunction when that is set, and
									// DontRequireReceiver avoids an error when the target has no
									// method by that name.
									if(mobileControls[mobileControlSelected].customButtons[j].targetObject != null && mobileControls[mobileControlSelected].customButtons[j].targetFunction.Length > 0){
										if(mobileControls[mobileControlSelected].customButtons[j].paramFunction != null){
											mobileControls[mobileControlSelected].customButtons[j].targetObject.SendMessage(mobileControls[mobileControlSelected].customButtons[j].targetFunction, mobileControls[mobileControlSelected].customButtons[j].paramFunction, SendMessageOptions.DontRequireReceiver);
										}else{
											mobileControls[mobileControlSelected].customButtons[j].targetObject.SendMessage(mobileControls[mobileControlSelected].customButtons[j].targetFunction, SendMessageOptions.DontRequireReceiver);
										}
									}
								}
							}
						}
					}
					if(mobileControls[mobileControlSelected].gt_shiftUp != null){
						if(mobileControls[mobileControlSelected].gt_shiftUp.HitTest(touchPos)){
							upB = true;
							Color c = mobileControls[mobileControlSelected].gt_shiftUp.color;
							c.a = mobileControls[mobileControlSelected].shiftUpAlphaDown;
							mobileControls[mobileControlSelected].gt_shiftUp.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].gt_shiftDwn != null){
						if(mobileControls[mobileControlSelected].gt_shiftDwn.HitTest(touchPos)){
							downB = true;
							Color c = mobileControls[mobileControlSelected].gt_shiftDwn.color;
							c.a = mobileControls[mobileControlSelected].shiftDownAlphaDown;
							mobileControls[mobileControlSelected].gt_shiftDwn.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].gt_accel != null){
						if(mobileControls[mobileControlSelected].gt_accel.HitTest(touchPos)){
							throttle = true;
							Color c = mobileControls[mobileControlSelected].gt_accel.color;
							c.a = mobileControls[mobileControlSelected].accelAlphaDown;
							mobileControls[mobileControlSelected].gt_accel.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].gt_brake != null){
						if(mobileControls[mobileControlSelected].gt_brake.HitTest(touchPos)){
							brake = true;
							Color c = mobileControls[mobileControlSelected].gt_brake.color;
							c.a = mobileControls[mobileControlSelected].brakeAlphaDown;
							mobileControls[mobileControlSelected].gt_brake.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].gt_handBrake != null){
						if(mobileControls[mobileControlSelected].gt_handBrake.HitTest(touchPos)){
							handBrake = true;
							Color c = mobileControls[mobileControlSelected].gt_handBrake.color;
							c.a = mobileControls[mobileControlSelected].handBrakeAlphaDown;
							mobileControls[mobileControlSelected].gt_handBrake.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].gt_nitro != null){
						if(mobileControls[mobileControlSelected].gt_nitro.HitTest(touchPos)){
							nitro = true;
							Color c = mobileControls[mobileControlSelected].gt_nitro.color;
							c.a = mobileControls[mobileControlSelected].nitroAlphaDown;
							mobileControls[mobileControlSelected].gt_nitro.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].gt_clutch != null){
						if(mobileControls[mobileControlSelected].gt_clutch.HitTest(touchPos)){
							clutchs = true;
							Color c = mobileControls[mobileControlSelected].gt_clutch.color;
							c.a = mobileControls[mobileControlSelected].clutchAlphaDown;
							mobileControls[mobileControlSelected].gt_clutch.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].touchSteering != null){
						if(mobileControls[mobileControlSelected].rTouchStrSector.Contains(dTouch)){
							if(mobileControls[mobileControlSelected].mobileType == MobileType.TouchSteering){
								touchStrSectorHit = true;
								if(!mobileControls[mobileControlSelected].wasLastTouchStr){
									mobileControls[mobileControlSelected].wasLastTouchStr = true;
									mobileControls[mobileControlSelected].touchSteeringFirstHitPos = Input.GetTouch(i).position;
								}
								// Steering is the horizontal drag from where the finger first
								// entered the sector, divided by touchSteeringLength pixels and
								// clamped to −1..1. With a length of 90, a 45 px drag to the right
								// gives 0.5. The first hit is kept until no touch is in the
								// sector, and if several touches are in it, the last one decides.
								mobileInput = Mathf.Clamp((Input.GetTouch(i).position.x-mobileControls[mobileControlSelected].touchSteeringFirstHitPos.x)/mobileControls[mobileControlSelected].touchSteeringLength, -1,1);
							}
						}
					}
					// Steering buttons are tested after touch steering, right before left, so with
					// both held the left button wins and mobileInput is −1.
					if(mobileControls[mobileControlSelected].gt_rbuttonSteering != null){
						if(mobileControls[mobileControlSelected].gt_rbuttonSteering.HitTest(touchPos)){
							mobileInput = 1;
							rSteer = true;
							Color c = mobileControls[mobileControlSelected].gt_rbuttonSteering.color;
							c.a = mobileControls[mobileControlSelected].rbuttonSteeringAlphaDown;
							mobileControls[mobileControlSelected].gt_rbuttonSteering.color = c;
						}
					}
					if(mobileControls[mobileControlSelected].gt_lbuttonSteering != null){
						if(mobileControls[mobileControlSelected].gt_lbuttonSteering.HitTest(touchPos)){
							mobileInput = -1;
							lSteer = true;
							Color c = mobileControls[mobileControlSelected].gt_lbuttonSteering.color;
							c.a = mobileControls[mobileControlSelected].lbuttonSteeringAlphaDown;
							mobileControls[mobileControlSelected].gt_lbuttonSteering.color = c;
						}
					}
				}
			}
			
			// Latches reset only when touches exist but none is on the shift button. With no
			// touches at all, the branch below resets them.
			if(!upB){
				lastUpB = false;
			}
			if(!downB){
				lastDownB = false;
			}
			// Touch steering snaps to 0 and forgets the first hit position once no touch lies in
			// the sector.
			if(!touchStrSectorHit && mobileControls[mobileControlSelected].mobileType == MobileType.TouchSteering){
				mobileControls[mobileControlSelected].wasLastTouchStr = false;
				mobileInput = 0;
			}
		}else if(Input.touchCount == 0){
			mobileControls[mobileControlSelected].wasLastTouchStr = false;
			mobileInput = 0;
			cd.steerWanted = 0;
			cd.brakeWanted = 0;
			cd.throttleTimer = 0;
			cd.handBrakeWanted = 0;
			lastDownB = false;
			lastUpB = false;
		}
		// Buttons not pressed this frame return to their idle alpha; pressed ones keep the pressed
		// alpha set in the touch loop.
		if(mobileControls[mobileControlSelected].gt_shiftUp != null){
			if(!upB){
				Color c = mobileControls[mobileControlSelected].gt_shiftUp.color;
				c.a = mobileControls[mobileControlSelected].shiftUpAlpha;
				mobileControls[mobileControlSelected].gt_shiftUp.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_shiftDwn != null){
			if(!downB){
				Color c = mobileControls[mobileControlSelected].gt_shiftDwn.color;
				c.a = mobileControls[mobileControlSelected].shiftDownAlpha;
				mobileControls[mobileControlSelected].gt_shiftDwn.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_accel != null){
			if(!throttle){
				Color c = mobileControls[mobileControlSelected].gt_accel.color;
				c.a = mobileControls[mobileControlSelected].accelAlpha;
				mobileControls[mobileControlSelected].gt_accel.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_brake != null){
			if(!brake){
				Color c = mobileControls[mobileControlSelected].gt_brake.color;
				c.a = mobileControls[mobileControlSelected].brakeAlpha;
				mobileControls[mobileControlSelected].gt_brake.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_handBrake != null){
			if(!handBrake){
				Color c = mobileControls[mobileControlSelected].gt_handBrake.color;
				c.a = mobileControls[mobileControlSelected].handBrakeAlpha;
				mobileControls[mobileControlSelected].gt_handBrake.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_nitro != null){
			if(!nitro){
				Color c = mobileControls[mobileControlSelected].gt_nitro.color;
				c.a = mobileControls[mobileControlSelected].nitroAlpha;
				mobileControls[mobileControlSelected].gt_nitro.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_clutch != null){
			if(!clutchs){
				Color c = mobileControls[mobileControlSelected].gt_clutch.color;
				c.a = mobileControls[mobileControlSelected].clutchAlpha;
				mobileControls[mobileControlSelected].gt_clutch.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_rbuttonSteering != null){
			if(!rSteer){
				Color c = mobileControls[mobileControlSelected].gt_rbuttonSteering.color;
				c.a = mobileControls[mobileControlSelected].rbuttonSteeringAlpha;
				mobileControls[mobileControlSelected].gt_rbuttonSteering.color = c;
			}
		}
		if(mobileControls[mobileControlSelected].gt_lbuttonSteering != null){
			if(!lSteer){
				Color c = mobileControls[mobileControlSelected].gt_lbuttonSteering.color;
				c.a = mobileControls[mobileControlSelected].lbuttonSteeringAlpha;
				mobileControls[mobileControlSelected].gt_lbuttonSteering.color = c;
			}
		}
		if(!overrideNitroInput){
			if(nitro){
					IRcci.activateNitro = true;
			}else{
					IRcci.activateNitro = false;
			}
		}

		// The swapped copies drive the pedal ramps, while the unswapped flags drive gear selection
		// below. So in gear 0 the accel button brakes yet still asks for gear 2.
		tmpThrottle = throttle;
		tmpBrake = brake;
		if(IRdt != null){
			if(IRdt.automatic && IRdt.gear == 0){
				tmpThrottle = brake;
				tmpBrake = throttle;
			}
		}
		// Gear selection at rest. A brake touch below 1 unit/s in gear 1 or 2 asks for gear 0, and
		// an accel touch in gear 0 or 1 asks for gear 2. Unlike the keyboard routine, the first
		// rule leaves gears above 2 alone.
		if(IRdt != null){
			if(IRdt.GetAutomatic()){
				if(IRdt.GetGear() == 1 || IRdt.GetGear() == 2){
					if(brake && IRcci.GetCarSpeed() < 1){
						IRdt.gearWanted = 0;
					}
				}
			}	
		}
		if(IRdt != null){
			if(IRdt.GetAutomatic()){
				if(IRdt.GetGear() == 0 || IRdt.GetGear() == 1){
					if(throttle && IRcci.GetCarSpeed() < 1){
						IRdt.gearWanted = 2;
					}
				}
			}
		}
		
		if(tmpThrottle){
			cd.throttleTimer += Time.deltaTime/targetThrottleTime;
			if(cd.throttleWanted < 0){
				cd.throttleWanted = 0;
			}
			cd.throttleWanted += Time.deltaTime/targetThrottleTime;
		}else{
			cd.throttleTimer  -= Time.deltaTime/targetThrottleReleaseTimeOffDrivetrain;
		}
		cd.throttleTimer = Mathf.Clamp01(cd.throttleTimer);
		if(tmpBrake){
			if(IRdt != null && IRdt.wheelsAngularRotation < .2f)
				cd.brakeWanted += Time.deltaTime/targetThrottleTime;
			else
				cd.brakeWanted += Time.deltaTime/targetThrottleTimeOverDrivetrain;
		}else{
			if(IRdt != null && IRdt.wheelsAngularRotation < .2f)
				cd.brakeWanted -= Time.deltaTime/targetThrottleReleaseTimeOffDrivetrain;
			else
				cd.brakeWanted -= Time.deltaTime/targetThrottleReleaseTimeOnDrivetrain;
		}
		cd.brakeWanted = Mathf.Clamp01(cd.brakeWanted);
		if(handBrake)
			cd.handBrakeWanted = Mathf.Clamp01(cd.handBrakeWanted + Time.deltaTime);
		else
			cd.handBrakeWanted = Mathf.Clamp01(cd.handBrakeWanted - Time.deltaTime);
		if(clutchs)
			clutchInput -= Time.deltaTime/clutchTime;
		else
			clutchInput += Time.deltaTime/clutchReleaseTime;
		clutchInput = Mathf.Clamp01(clutchInput);
		// A shift fires in the first frame its button is touched, and the latch blocks repeats
		// until the finger leaves.
		if(upB && !lastUpB){
			IRcci.shiftUp();
			lastUpB = true;
		}
		if(downB && !lastDownB){
			IRcci.shiftDown();
			lastDownB = true;
		}
		// When an AI controller is active and the gearbox is automatic, the gear is forced. It is
		// gear 1 while IRDSStatistics.GetCanRace is false and raceStartTime is 0; otherwise it is
		// gear 2 while raceStartTime is below 1. Both gearWanted and SetGear are written.
		if(isAISystemActive){
			if(IRdt.GetAutomatic()){
				if(!IRDSStatistics.GetCanRace() && IRDSStatistics.raceStartTime == 0){
					IRdt.gearWanted = 1;
					IRdt.SetGear(1);
				}else if(IRDSStatistics.raceStartTime < 1){
					IRdt.gearWanted = 2;
					IRdt.SetGear(2);
				}
			}
		}
		// Accelerometer types filter the tilt and set steerWanted directly. Touch and button types
		// either go straight through the dead zone when accelerometerSettings is set, or ramp
		// through CarControllerDigitalMobileInputs.
		switch(mobileControls[mobileControlSelected].mobileType){
			case MobileType.AccelerometerX:
			case MobileType.AccelerometerY:
				if(mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerX){
					mobileInput = LowPassFilterAccelerometer(Input.acceleration.x, ref mobileControls[mobileControlSelected].lowPassValue, mobileControls[mobileControlSelected].LowPassFilterFactor);
				}else if(mobileControls[mobileControlSelected].mobileType == MobileType.AccelerometerY){
					mobileInput = LowPassFilterAccelerometer(Input.acceleration.y, ref mobileControls[mobileControlSelected].lowPassValue, mobileControls[mobileControlSelected].LowPassFilterFactor);	
				}
				// Inside the dead zone, steerWanted keeps its last value. With deadZone 0.01, a
				// filtered tilt of 0.2 gives (0.2 − 0.01)/0.99 ≈ 0.192, then multiplied by
				// steerSensitivity.
				if(mobileInput > mobileControls[mobileControlSelected].accelerometerDeadZone || mobileInput < -mobileControls[mobileControlSelected].accelerometerDeadZone){
					mobileInput = Mathf.Sign(mobileInput)*(Mathf.Abs(mobileInput)-mobileControls[mobileControlSelected].accelerometerDeadZone)/(1-mobileControls[mobileControlSelected].accelerometerDeadZone);
					cd.steerWanted = mobileInput*mobileControls[mobileControlSelected].steerSensitivity;
				}				
				break;
			case MobileType.TouchSteering:
			case MobileType.ButtonsSteering:
				// With accelerometerSettings, touch or button steering skips the ramp and falls to
				// 0 inside the dead zone. A button's ±1 stays ±1, since (1 − 0.01)/0.99 = 1.
				if(mobileControls[mobileControlSelected].accelerometerSettings){
					if(mobileInput > mobileControls[mobileControlSelected].accelerometerDeadZone || mobileInput < -mobileControls[mobileControlSelected].accelerometerDeadZone){
						mobileInput = Mathf.Sign(mobileInput)*(Mathf.Abs(mobileInput)-mobileControls[mobileControlSelected].accelerometerDeadZone)/(1-mobileControls[mobileControlSelected].accelerometerDeadZone);
						cd.steerWanted = mobileInput*mobileControls[mobileControlSelected].steerSensitivity;
					}else{
						cd.steerWanted = 0;
					}
				}else{
					CarControllerDigitalMobileInputs(mobileInput); 
				}
				break;
		}
		// When an auto flag is on, other code supplies that input and this routine leaves it
		// alone. Handbrake and clutch are always written.
		if(!IRcci.autoSteering)
			IRcci.innerSteerInput = cd.steerWanted;
		if(!IRcci.autoBrake)
			IRcci.innerBrakeInput = cd.brakeWanted;
		if(!IRcci.autoThrottle)
			IRcci.throttleInput = cd.throttleTimer;
		IRcci.innerHandBrakeInput = cd.handBrakeWanted;
		IRcci.inputClutch = clutchInput;
	}
	/// <summary>
	/// Ramps steerWanted toward the touch or button value with the same speed-dependent rates and
	/// slip correction as keyboard steering. An input of 0, when nothing is touched, pulls the
	/// steering back at the release rates.
	/// </summary>
	void CarControllerDigitalMobileInputs(float steerInput){
		Vector3 forward = playerCarTransform.forward;
		float mag = rigidbody.velocity.magnitude;
		Vector3 velocity = rigidbody.velocity * (1/mag);
		float slipAngle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(velocity, forward).y,-1,1));
		float targetYawRate = slipAngle / (IRcci.maxAngleForGrip * Mathf.Deg2Rad);
		if(mag < 1)
			targetYawRate = 0;
		if(steerInput < cd.steerWanted){
			float steerSpeed = 0;
			if(cd.steerWanted > 0)
				steerSpeed = 1f/(targetSteerReleaseTime+targetVeloSteerReleaseTime*mag);
			else
				steerSpeed = 1f/(targetSteerTime+targetVeloSteerTime*mag);		
				if(cd.steerWanted > targetYawRate){
					steerSpeed = steerSpeed*(1+(cd.steerWanted-targetYawRate)*targetSteerCorrecTionFactor);
				}
				cd.steerWanted -= steerSpeed * Time.deltaTime;
				if(steerInput > cd.steerWanted){
					cd.steerWanted = steerInput;
				}
		}else if(steerInput > cd.steerWanted){
			float steerSpeed = 0;
			if(cd.steerWanted < 0)
				steerSpeed = 1f/(targetSteerReleaseTime+targetVeloSteerReleaseTime*mag);
			else
				steerSpeed = 1f/(targetSteerTime+targetVeloSteerTime*mag);
				if(cd.steerWanted < targetYawRate)
					steerSpeed = steerSpeed*(1+(targetYawRate-cd.steerWanted)*targetSteerCorrecTionFactor);
			
				cd.steerWanted += steerSpeed * Time.deltaTime;
				if(steerInput < cd.steerWanted){
					cd.steerWanted = steerInput;
				}
		}
	}

	/// <summary>
	/// OnGUI can run several times per frame. Each pass rebuilds the sector in GUI pixels, which is
	/// where CarControllerMobile's flipped touch positions are tested.
	/// </summary>
	public void OnGUI(){
		if(mobileControlSelected < mobileControls.Count && IRcci.GetCarPilot() && controlType == ControlType.Mobile){
			Color oldGuiColor = GUI.color;
			IRDSMobileControlers layout = mobileControls[mobileControlSelected];
			if(layout.mobileType == MobileType.TouchSteering){
				float sectorWidth = layout.touchSteeringSectorSize.x;
				float sectorHeight = layout.touchSteeringSectorSize.y;
				// The sector rectangle is rebuilt here each GUI pass, and CarControllerMobile
				// reads it. Touch steering therefore depends on OnGUI having run at least once.
				// The sector position is a fraction of the screen and its size is in pixels, as for
				// the buttons; the position is clamped so the sector stays on screen.
				layout.rTouchStrSector = new Rect(Mathf.Clamp(Screen.width * layout.touchSteeringSectorPos.x, 0, Screen.width - sectorWidth), Mathf.Clamp(Screen.height * layout.touchSteeringSectorPos.y, 0, Screen.height - sectorHeight), sectorWidth, sectorHeight);
				// testSector draws the sector with the steering texture so its area can be seen on
				// screen.
				if(layout.testSector)
					GUI.DrawTexture(layout.rTouchStrSector, layout.touchSteering);
				if(layout.touchSteering != null && layout.wasLastTouchStr){
					// Centres the wheel on the first touch point. In screen coordinates, half the
					// width is subtracted and half the height added, then y is flipped to GUI
					// coordinates, which puts the rectangle's centre on the touch. The wheel shows
					// only while a touch is in the sector.
					layout.touchSteeringPos = new Vector2(layout.touchSteeringFirstHitPos.x - layout.touchSteeringSize.x/2, layout.touchSteeringFirstHitPos.y + layout.touchSteeringSize.y/2);
					GUI.color = new Color(1, 1, 1, layout.touchSteeringAlpha);
					layout.rTouchStr = new Rect(layout.touchSteeringPos.x, Screen.height - layout.touchSteeringPos.y, layout.touchSteeringSize.x, layout.touchSteeringSize.y);
					Vector2 wheelCenter = new Vector2(layout.rTouchStr.x + layout.touchSteeringSize.x/2, layout.rTouchStr.y + layout.touchSteeringSize.y/2);
					// Rotates by the current steering input times touchSteeringMaxAngle degrees:
					// 0.5 with 90 gives 45°.
					GUIUtility.RotateAroundPivot(IRcci.innerSteerInput * layout.touchSteeringMaxAngle, wheelCenter);
					GUI.DrawTexture(layout.rTouchStr, layout.touchSteering);
				}
			}
			// Restores the colour changed for the wheel's transparency so later GUI drawing is
			// unaffected.
			GUI.color = oldGuiColor;
		}
	}

	/// <summary>
	/// Moves the stored value a fixed fraction toward the input on each call: with factor 0.1, a
	/// value of 0 and an input of 1 give 0.1, then 0.19. Mathf.Lerp clamps the fraction to 0..1, so
	/// a factor of 1 or more copies the input and 0 freezes the value. The value is passed by ref,
	/// so the filter state lives in the settings object.
	/// </summary>
	float LowPassFilterAccelerometer(float input, ref float lowPassValue, float LowPassFilterFactor){
		lowPassValue = Mathf.Lerp(lowPassValue, input, LowPassFilterFactor);
		return lowPassValue;
	}

	//Aditional Buttons
	public enum ParameterType{Float, Int, String, GameObject, Vector3, Vector2, Vector4};
	/// <summary>
	/// A user-defined touch button that sends a message to targetObject while it is held. It holds
	/// layout data plus the runtime GUITexture and pressed state.
	/// </summary>
	[System.Serializable]
	public class IRDSAditionalButtons{
		public GUITexture gt_button;
		public Texture2D texture;
		public GameObject targetObject;
		public string targetFunction = "";
		public ParameterType parameterType = ParameterType.Float;
		/// <summary>
		/// Sent as the message argument when it is not null; otherwise the message is sent without
		/// an argument. Unity does not serialize fields of type object, so this must be set from
		/// code.
		/// </summary>
		public object paramFunction;
		public Vector2 size = Vector2.zero;
		/// <summary>
		/// position is a screen fraction measured from the top, and size is in pixels, as for the
		/// built-in buttons.
		/// </summary>
		public Vector2 position = Vector2.zero;
		public bool pressed = false;
		public float alpha = .35f;
		public float alphaDown = 1f;
	}

	//Analogue Raw Inputs
	[System.Serializable]
	public class IRDSAnalogueRawInputs{
		/// <summary>
		/// analogRawInputs turns filtering on for this axis. The analogue routine recomputes
		/// LowPassFilterFactor from updateInterval and LowPassKernelWidthInSeconds every frame, so
		/// a factor set directly does not last. sensitivity multiplies the value after the dead
		/// zone has been removed.
		/// </summary>
		public bool analogRawInputs = false;
		public float LowPassFilterFactor = 0;
		public float lowPassValue = 0; // The final output
		public float updateInterval = 0.0166666668f;
		public float deadZone = .01f;
		public float sensitivity = 1f;
		public float LowPassKernelWidthInSeconds = 1f;
	}

	//Saved Mobile Layout Data
	[System.Serializable]
	public class IRDSMobileControlers{
		/// <summary>
		/// A saved touch layout. A null texture means that button is not built. Positions are
		/// screen fractions and sizes are pixels. Each control has an idle alpha and a pressed
		/// alpha, and the gt_ fields hold the GUITextures built at runtime.
		/// </summary>
		public string layoutName = "New Layout";
		public MobileType mobileType = MobileType.TouchSteering;
		public Texture2D accelIcon;
		public Texture2D brakeIcon;
		public Texture2D handBrakeIcon;
		public Texture2D shiftUpIcon;
		public Texture2D shiftDwnIcon; 
		public Texture2D touchSteering;
		public Texture2D rbuttonSteering;
		public Texture2D lbuttonSteering;
		public Texture2D clutchIcon;
		public Texture2D nitroIcon;
		public bool testSector = false;
		public bool accelerometerSettings = false;
		public float accelAlpha = .35f;
		public float accelAlphaDown = .35f;
		public float brakeAlpha = .35f;
		public float brakeAlphaDown = .35f;
		public float handBrakeAlpha = .35f;
		public float handBrakeAlphaDown = .35f;
		public float shiftUpAlpha = .35f;
		public float shiftUpAlphaDown = .35f;
		public float shiftDownAlpha = .35f;
		public float shiftDownAlphaDown = .35f;
		public float touchSteeringAlpha = .35f;
		public float rbuttonSteeringAlpha = .35f;
		public float rbuttonSteeringAlphaDown = .35f;
		public float lbuttonSteeringAlpha = .35f;
		public float lbuttonSteeringAlphaDown = .35f;
		public float clutchAlpha = .35f;
		public float clutchAlphaDown = .35f;
		public float nitroAlpha = .35f;
		public float nitroAlphaDown = .35f;
		public Rect rAccel;
		public Rect rBrake;
		public Rect rHandBrake;
		public Rect rShiftUp;
		public Rect rShiftDown;
		public Rect rTouchStr;
		/// <summary>
		/// Rebuilt by OnGUI on each pass in GUI pixel coordinates, and hit-tested with flipped
		/// touch positions.
		/// </summary>
		public Rect rTouchStrSector;
		public bool wasLastTouchStr = false;
		public Rect rRBtnStr;
		public Rect rLBtnStr;
		public Rect rClutch;
		public Rect rNitro;
		public Vector2 clutchPos = Vector2.zero;
		public Vector2 clutchSize = new Vector2(50, 50);
		public Vector2 nitroPos = Vector2.zero;
		public Vector2 nitroSize = new Vector2(50, 50);
		public Vector2 accelPos = Vector2.zero;
		public Vector2 accelSize = new Vector2(50, 50);
		public Vector2 brakePos = Vector2.zero;
		public Vector2 brakeSize = new Vector2(50, 50);
		public Vector2 handBrakePos = Vector2.zero;
		public Vector2 handBrakeSize = new Vector2(50, 50);
		public Vector2 shiftUpPos = Vector2.zero;
		public Vector2 shiftUpSize= new Vector2(50, 50);
		public Vector2 shiftDownPos = Vector2.zero;
		public Vector2 shiftDownSize= new Vector2(50, 50);
		public Vector2 touchSteeringPos = Vector2.zero;
		public Vector2 touchSteeringSize= new Vector2(50, 50);
		public Vector2 touchSteeringSectorPos = Vector2.zero;
		public Vector2 touchSteeringSectorSize= new Vector2(250, 250);
		public float touchSteeringMaxAngle = 90;
		/// <summary>
		/// touchSteeringLength is the drag in pixels needed for full steering.
		/// touchSteeringMaxAngle is the angle in degrees the drawn wheel turns at full steering.
		/// </summary>
		public float touchSteeringLength =90;
		public Vector2 rbuttonSteeringPos = Vector2.zero;
		public Vector2 rbuttonSteeringSize= new Vector2(50, 50);
		public Vector2 lbuttonSteeringPos = Vector2.zero;
		public Vector2 lbuttonSteeringSize= new Vector2(50, 50);
		public GUITexture gt_accel;
		public GUITexture gt_brake;
		public GUITexture gt_handBrake;
		public GUITexture gt_shiftUp;
		public GUITexture gt_shiftDwn;
		public GUITexture gt_touchSteering;
		public GUITexture gt_rbuttonSteering;
		public GUITexture gt_lbuttonSteering;
		public GUITexture gt_clutch;
		public GUITexture gt_nitro;
		public float accelerometerDeadZone = .01f;
		public float AccelerometerUpdateInterval = 0.0166666668f;
		public float LowPassKernelWidthInSeconds = 1f;
		public float steerSensitivity = 1f;
		public float LowPassFilterFactor = 0;
		public float lowPassValue = 0; // The final output
		/// <summary>
		/// Stays at (−1, −1) until a touch first enters the steering sector.
		/// </summary>
		public Vector2 touchSteeringFirstHitPos = -Vector2.one;
		//Aditional Settings for mobile controllers
		[SerializeField] public List<IRDSAditionalButtons> customButtons = new List<IRDSAditionalButtons>();
	}

	/// <summary>
	/// Input Manager button names for the gear shifter. The first holds gear 0, and each later
	/// index i holds gear i + 1.
	/// </summary>
	public List<string> gearShifterButtons = new List<string>();

	/// <summary>
	/// Cached in Start and used for the heading in keyboard and mobile steering.
	/// </summary>
	Transform playerCarTransform;

}
