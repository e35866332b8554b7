/*
 * Drives the player car's control code through a test host that steps frames and fakes keys, axes,
 * buttons, touches and tilt, then checks the car's input values against rates worked out by hand.
 * Each test builds a fresh race scene, changes the settings before Host.Play and reads the player
 * car through Player. Step counts are part of each expected value: one Step advances one frame,
 * and the ramps in the assertions are given per step, such as 0.02 of throttle or brake per held
 * step and 0.04 per released step. Layout and On set up mobile controls and touch positions that
 * match the button layouts.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using MobileType = IRDSPlayerControls.MobileType;

public class PlayerControlsTests
{
	const float Tol = 1e-3f;

	/// <summary>
	/// Finds the car whose inputs report a pilot; Single throws if there is none or more than one,
	/// so the scene must hold exactly one player car.
	/// </summary>
	static IRDSCarControllInput Player(RaceScene scene)
	{
		return scene.manager.OpponentsVar.Select(c => c.GetCarInputs()).Single(c => c.GetCarPilot());
	}

	/// <summary>
	/// Sets every listed key to the same state, so a single call can press or release several
	/// controls in the same frame.
	/// </summary>
	static void Hold(bool held, params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
			Input.SetKey(key, held);
	}

	/// <summary>
	/// Switches the scene to mobile control and appends a new layout of the given type; the
	/// returned layout is the one in the settings, so a test can still edit its fields before Play.
	/// </summary>
	static IRDSPlayerControls.IRDSMobileControlers Layout(RaceScene scene, MobileType type)
	{
		var layout = new IRDSPlayerControls.IRDSMobileControlers { mobileType = type };
		scene.settings.controlAsigments.controlType = IRDSPlayerControls.ControlType.Mobile;
		scene.settings.controlAsigments.mobileControls.Add(layout);
		return layout;
	}

	static Touch TouchAt(float x, float y)
	{
		return new Touch { position = new Vector2(x, y), phase = TouchPhase.Stationary };
	}

	// The middle of a 50 px button placed at a screen fraction counted from the top left.
	static Touch On(Vector2 position)
	{
		// Touch y counts up from the bottom of the screen, so the fraction from the top is flipped
		// first. For accelPos (0.9, 0.9) the touch lands at (0.9 * width + 25, 0.1 * height + 25).
		return TouchAt(position.x * Screen.width + 25, (1 - position.y) * Screen.height + 25);
	}

	[Fact]
	public void KeyboardKeysRampTheInputsAndShiftKeysShift()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.automaticGearShifting = false;
		Host.Play();
		IRDSCarControllInput car = Player(scene);
		Host.Step(25); // the clutch input starts at 0 and takes clutchReleaseTime to reach 1
		Hold(true, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Space, KeyCode.S);
		Host.Step(10);
		// At standstill the press rate is 0.02 / 1.2 per step, the same 1.2 term as in the speed
		// formula tested below, so ten steps give 0.2 / 1.2. Throttle, brake and handbrake each
		// climb 0.02 per step to 0.2, and the clutch falls from 1 to 0.8.
		Assert.Equal(0.2f / 1.2f, car.innerSteerInput, Tol);
		Assert.Equal(0.2f, car.throttleInput, Tol);
		Assert.Equal(0.2f, car.innerBrakeInput, Tol);
		Assert.Equal(0.2f, car.innerHandBrakeInput, Tol);
		Assert.Equal(0.8f, car.inputClutch, Tol);
		// Only the player car reads the keys; every AI throttle stays at zero.
		Assert.All(scene.manager.OpponentsVar.Select(c => c.GetCarInputs()).Where(c => c != car), ai => Assert.Equal(0f, ai.throttleInput));
		Hold(true, KeyCode.A);
		Host.Run(1);
		// Holding A for a second moves the wanted and the actual gear up to 3; Z then brings the
		// wanted gear down within one step.
		Assert.Equal(3, car.GetDrivetrain().gearWanted);
		Assert.Equal(3, car.GetDrivetrain().gear);
		Hold(true, KeyCode.Z);
		Host.Step(1);
		Assert.Equal(2, car.GetDrivetrain().gearWanted);
	}

	[Fact]
	public void KeyboardSteerRampsAtSteerTimeReturnsAtReleaseTimeAndRightKeyWins()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.controlAsigments.steerCorrectionFactor = 0; // no slip correction: plain press and release rates
		Host.Play();
		IRDSCarControllInput car = Player(scene);
		Hold(true, KeyCode.RightArrow);
		Host.Run(1.5f);
		Assert.Equal(1f, car.innerSteerInput);
		Hold(false, KeyCode.RightArrow);
		Host.Step(15);
		// The release rate is twice the press rate: 15 steps take the full lock down to 0.5, and
		// the next 20 steps stop at 0 instead of overshooting past the centre.
		Assert.Equal(0.5f, car.innerSteerInput, Tol);
		Host.Step(20);
		Assert.Equal(0f, car.innerSteerInput);
		Hold(true, KeyCode.LeftArrow, KeyCode.RightArrow);
		Host.Step(6);
		// With both arrows held the steer still climbs toward the right at 1/60 per step, 6 steps
		// giving 0.1.
		Assert.Equal(0.1f, car.innerSteerInput, Tol);
	}

	[Fact]
	public void KeyboardSteerSlowsWithSpeedAndCounterSteersFasterInASlide()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		IRDSCarControllInput car = Player(scene);
		Vector3 lifted = car.transform.position + Vector3.up * 5;
		float SteerOneFrame(KeyCode key, float slipDegrees)
		{
			// The car is lifted and its velocity set again before every step, so each call starts
			// from the same 20 m/s and the same slip angle, whatever happened to the car in the
			// previous call.
			car.transform.position = lifted;
			car.rigidbody.velocity = Quaternion.Euler(0, slipDegrees, 0) * car.transform.forward * 20;
			Input.SetKey(key, true);
			Host.Step(1);
			Input.SetKey(key, false);
			float steer = car.innerSteerInput;
			Host.Step(1);
			return steer;
		}
		// At 20 m/s the divisor is 1.2 + 0.1 * 20 = 3.2, so a single step moves the steer by 0.02
		// / 3.2 = 0.00625.
		float plain = 0.02f / (1.2f + 0.1f * 20);
		Assert.Equal(plain, SteerOneFrame(KeyCode.RightArrow, 0), 1e-4f);
		// Steering left into a 5 degree slip gets no boost, so only steering against the slip is
		// sped up.
		Assert.Equal(-plain, SteerOneFrame(KeyCode.LeftArrow, 5), 1e-4f);
		// Counter-steer: 5 of the 10 degrees of grip gives a gap of 0.5, times the factor 4.
		Assert.Equal(plain * 3, SteerOneFrame(KeyCode.RightArrow, 5), 1e-4f);
	}

	[Fact]
	public void KeyboardThrottleAndBrakeReleaseAtTheirRatesAndBrakeSlowerOnRollingWheels()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.automaticGearShifting = false;
		scene.settings.automaticClutch = false;
		Host.Play();
		IRDSCarControllInput car = Player(scene);
		Hold(true, KeyCode.UpArrow, KeyCode.DownArrow);
		Host.Step(10);
		Hold(false, KeyCode.UpArrow, KeyCode.DownArrow);
		Host.Step(3);
		// Ten held steps give 0.2; three released steps at 0.04 each leave 0.08 for both throttle
		// and brake.
		Assert.Equal(0.08f, car.throttleInput, Tol);
		Assert.Equal(0.08f, car.innerBrakeInput, Tol);
		Hold(true, KeyCode.LeftShift);
		Host.Step(5);
		// Holding LeftShift raises the throttle from 0.08 to 0.18 in five steps, 0.02 per step.
		Assert.Equal(0.18f, car.throttleInput, Tol);
		Hold(false, KeyCode.LeftShift);
		// Rolling at 20 m/s with the clutch engaged, the wheels turn the drivetrain.
		for (int i = 0; i < 15; i++)
		{
			car.rigidbody.velocity = car.transform.forward * 20;
			// The first five steps leave the brake key up, so the brake falls from 0.08 to 0 at
			// 0.04 per step. The next ten held steps reach only 0.02, one tenth of the standstill
			// press rate.
			Hold(i >= 5, KeyCode.DownArrow);
			Host.Step(1);
		}
		Assert.Equal(0.02f, car.innerBrakeInput, Tol);
	}

	[Fact]
	public void KeyboardReverseSwapsThrottleAndBrake()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		IRDSCarControllInput car = Player(scene);
		IRDSDrivetrain drivetrain = car.GetDrivetrain();
		Host.Step(40);
		Hold(true, KeyCode.DownArrow);
		// The loop stops as soon as the drivetrain reaches gear 0, so the steps after it are
		// counted from the moment reverse is engaged.
		for (int i = 0; i < 50 && drivetrain.gear != 0; i++)
			Host.Step(1);
		Assert.Equal(0, drivetrain.gear);
		Host.Step(9);
		// In reverse the down key feeds the throttle, reaching 0.2 after the nine steps, and the
		// brake stays at zero.
		Assert.Equal(0.2f, car.throttleInput, Tol);
		Assert.Equal(0f, car.innerBrakeInput);
		Hold(false, KeyCode.DownArrow);
		Hold(true, KeyCode.UpArrow);
		Host.Step(1);
		// Releasing down and pressing up in reverse lets the throttle fall by the 0.04 release
		// rate to 0.16, presses the brake and asks for gear 2.
		Assert.Equal(0.16f, car.throttleInput, Tol);
		Assert.True(car.innerBrakeInput > 0);
		Assert.Equal(2, drivetrain.gearWanted);
	}

	[Fact]
	public void AnalogueAxesAndButtonsReachTheInputs()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.automaticGearShifting = false;
		IRDSControlAsigment controls = scene.settings.controlAsigments;
		controls.controlType = IRDSPlayerControls.ControlType.Analogue;
		controls.steeringAxis = "Wheel";
		controls.throttleAxis = "Gas";
		controls.brakeAxis = "Pedal";
		controls.clutchAxis = "ClutchPedal";
		controls.clutchButton = "ClutchButton";
		controls.handbrakeButton = "Hand";
		controls.shiftUpButton = "Up";
		Host.Play();
		IRDSCarControllInput car = Player(scene);
		Input.SetAxis("Wheel", -0.5f);
		Input.SetAxis("Gas", 0.6f);
		Input.SetAxis("Pedal", -0.6f);
		Input.SetAxis("ClutchPedal", 0f);
		Input.SetButton("Hand", true);
		Host.Step(40);
		Assert.Equal(-0.5f, car.innerSteerInput, Tol);
		// The pedal axes are mapped from -1..1 to 0..1: gas 0.6 becomes (0.6 + 1) / 2 = 0.8 and
		// pedal -0.6 becomes 0.2. The clutch axis at 0 gives 0.5 in the same way.
		Assert.Equal(0.8f, car.throttleInput, Tol);
		Assert.Equal(0.2f, car.innerBrakeInput, Tol);
		Assert.Equal(0.8f, car.innerHandBrakeInput, Tol);
		Assert.Equal(0.5f, car.inputClutch, Tol);
		Input.SetButton("ClutchButton", true);
		Input.SetButton("Up", true);
		Host.Step(10);
		// With the clutch button held, the clutch falls from 0.5 to 0.4 over ten steps.
		Assert.Equal(0.4f, car.inputClutch, Tol);
		Assert.Equal(3, car.GetDrivetrain().gearWanted);
		// Holding the siren button toggles the siren once.
		Input.SetButton("Siren", true);
		Host.Step(2);
		Assert.True(car.activatePoliceSiren);
	}

	[Fact]
	public void RawSteeringAndThrottleAreLowPassFilteredAndHeldInsideTheDeadZone()
	{
		RaceScene scene = RaceScene.Build();
		IRDSControlAsigment controls = scene.settings.controlAsigments;
		controls.controlType = IRDSPlayerControls.ControlType.Analogue;
		// Steering and throttle get the same filter settings, so the hand traces below use the
		// same formula for both.
		controls.steerRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs { analogRawInputs = true, updateInterval = 0.5f, deadZone = 0.2f, sensitivity = 0.5f };
		controls.throttleRawInput = new IRDSPlayerControls.IRDSAnalogueRawInputs { analogRawInputs = true, updateInterval = 0.5f, deadZone = 0.2f, sensitivity = 0.5f };
		Input.SetAxis("Vertical1", 1f); // the throttle pedal floored, the brake pedal released
		Input.SetAxis("Vertical2", -1f);
		Host.Play();
		Host.Step(1);
		IRDSCarControllInput car = Player(scene);
		float Steer(float axis)
		{
			Input.SetAxis("Horizontal", axis);
			Host.Step(1);
			return car.innerSteerInput;
		}
		// Filtered 0.4, 0.6, 0.3, 0.15, -0.425; the dead zone 0.2 is cut and the rest scaled to 0..1.
		Assert.Equal(0.125f, Steer(0.8f), Tol);
		// Each filtered value is cut by the 0.2 dead zone, scaled by 0.8 and then halved by the
		// sensitivity: 0.6 gives (0.6 - 0.2) / 0.8 * 0.5 = 0.25.
		Assert.Equal(0.25f, Steer(0.8f), Tol);
		Assert.Equal(0.0625f, Steer(0f), Tol);
		// The filtered 0.15 falls inside the dead zone, so the previous 0.0625 is held.
		Assert.Equal(0.0625f, Steer(0f), Tol);
		Assert.Equal(-0.140625f, Steer(-1f), Tol);

		// The throttle pedal takes the same path: floored it gives the sensitivity, released it is
		// filtered 0.5, 0.25, 0.125.
		Assert.Equal(0.5f, car.throttleInput, Tol);
		Input.SetAxis("Vertical1", -1f);
		Host.Step(1);
		// Released, the filtered throttle drops to 0.5, giving (0.5 - 0.2) / 0.8 * 0.5 = 0.1875.
		Assert.Equal(0.1875f, car.throttleInput, Tol);
		Host.Step(2);
		// After two more steps the filtered value is 0.125, inside the dead zone, so the output
		// stays at the value from 0.25: (0.25 - 0.2) / 0.8 * 0.5 = 0.03125.
		Assert.Equal(0.03125f, car.throttleInput, Tol);
	}

	[Fact]
	public void GearShifterButtonsPickReverseFirstSecondAndNeutral()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.automaticGearShifting = false;
		IRDSControlAsigment controls = scene.settings.controlAsigments;
		controls.controlType = IRDSPlayerControls.ControlType.Analogue;
		controls.useGearShifter = true;
		controls.gearShifterButtons.AddRange(new[] { "R", "G1", "G2" });
		Host.Play();
		IRDSDrivetrain drivetrain = Player(scene).GetDrivetrain();
		int Gear(string button)
		{
			Input.SetButton(button, true);
			Host.Step(3);
			Input.SetButton(button, false);
			return drivetrain.gear;
		}
		// The gears count 0 for reverse, 1 for neutral, 2 for first and 3 for second. A shifter
		// button is held for three steps and then released before the gear is read.
		Assert.Equal(3, Gear("G2"));
		// Pressing a button that is not in the shifter list, with no shifter button held, puts the
		// drivetrain into neutral.
		Assert.Equal(1, Gear("none"));
		Assert.Equal(0, Gear("R"));
		Assert.Equal(2, Gear("G1"));
	}

	[Fact]
	public void MobileButtonsAreCreatedTouchesPressThemAndClearingRemovesThem()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.automaticGearShifting = false;
		var layout = Layout(scene, MobileType.TouchSteering);
		layout.accelIcon = layout.brakeIcon = layout.shiftUpIcon = layout.nitroIcon = new Texture2D(50, 50);
		layout.accelPos = new Vector2(0.9f, 0.9f);
		layout.brakePos = new Vector2(0.1f, 0.9f);
		layout.nitroPos = new Vector2(0.5f, 0.9f);
		layout.shiftUpPos = new Vector2(1, 0);
		Host.Play();
		Host.Step(1);
		IRDSCarControllInput car = Player(scene);
		Transform buttons = GameObject.Find("MobileControls").transform;
		// Only buttons that have an icon are created, one child per button under the
		// MobileControls object.
		Assert.Equal(new[] { "AccelInput", "BrakeInput", "NitroInput", "ShiftUpInput" }, buttons.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
		// The top-right button is clamped to stay whole on the screen.
		Input.SetTouches(On(layout.accelPos), On(layout.nitroPos), TouchAt(Screen.width - 25, Screen.height - 25));
		// The shift-up button at (1, 0) would hang off the top right corner, so the third touch at
		// 25 px inside the corner still reaches it.
		Host.Step(10);
		Assert.Equal(0.2f, car.throttleInput, Tol);
		Assert.True(car.activateNitro);
		Assert.Equal(3, car.GetDrivetrain().gearWanted);
		Input.SetTouches(On(layout.brakePos));
		Host.Step(5);
		Assert.Equal(0.1f, car.innerBrakeInput, Tol);
		// Once the touches move to the brake button, throttle and nitro drop at once, with no
		// release ramp.
		Assert.Equal(0f, car.throttleInput);
		Assert.False(car.activateNitro);
		car.GetComponent<IRDSPlayerControls>().ClearCurrentMobileInput();
		Host.Step(1);
		// Clearing the mobile input destroys the MobileControls object by the next frame.
		Assert.Null(GameObject.Find("MobileControls"));
	}

	[Fact]
	public void TouchSteeringFollowsTheDragFromTheFirstTouchInTheSector()
	{
		RaceScene scene = RaceScene.Build();
		var layout = Layout(scene, MobileType.TouchSteering);
		layout.touchSteering = new Texture2D(64, 64);
		layout.touchSteeringSectorPos = new Vector2(0, 0.5f); // with the default size, 250 px square
		layout.accelerometerSettings = true;
		layout.accelerometerDeadZone = 0.1f;
		Host.Play();
		Host.Step(1);
		IRDSCarControllInput car = Player(scene);
		float Steer(float x, float y)
		{
			Input.SetTouches(TouchAt(x, y));
			Host.Step(1);
			return car.innerSteerInput;
		}
		// The first touch in the sector only sets the start point. Drags from it are measured
		// against that point, with the 0.1 dead zone removed and the rest scaled: 0.4 / 0.9 is
		// (0.5 - 0.1) / (1 - 0.1).
		Assert.Equal(0f, Steer(100, 300));
		Assert.Equal(0.4f / 0.9f, Steer(145, 300), Tol);
		// Moving back to 5 px from the start point returns the steer to zero, so the value follows
		// the current drag and does not accumulate.
		Assert.Equal(0f, Steer(105, 300));
		Assert.Equal(-1f, Steer(0, 300), Tol);
		// A touch outside the 250 px sector gives no steering; the next touch at x = 200 becomes
		// the new start point, so x = 245 repeats the earlier 45 px result.
		Assert.Equal(0f, Steer(145, 700));
		Assert.Equal(0f, Steer(200, 300));
		Assert.Equal(0.4f / 0.9f, Steer(245, 300), Tol);
		Assert.Equal(0f, Steer(300, 300));
	}

	[Fact]
	public void AccelerometerSteeringIsLowPassFilteredAndHeldInsideTheDeadZone()
	{
		RaceScene scene = RaceScene.Build();
		var layout = Layout(scene, MobileType.AccelerometerX);
		layout.accelIcon = new Texture2D(50, 50);
		layout.accelPos = new Vector2(0.9f, 0.9f);
		layout.AccelerometerUpdateInterval = 0.5f;
		layout.accelerometerDeadZone = 0.2f;
		// The tilt is set before Play because the filter starts from the reading taken at Start.
		Input.SetAcceleration(new Vector3(0.6f, 0, 0));
		Host.Play();
		IRDSCarControllInput car = Player(scene);
		// A finger stays on the throttle.
		Input.SetTouches(On(layout.accelPos));
		float Tilt(float x)
		{
			Input.SetAcceleration(new Vector3(x, 0, 0));
			Host.Step(1);
			return car.innerSteerInput;
		}
		// The filter starts from the tilt at Start, then 0.3, 0.15 (in the dead zone), -0.425.
		Assert.Equal(0.5f, Tilt(0.6f), Tol);
		Assert.Equal(0.125f, Tilt(0f), Tol);
		Assert.Equal(0.125f, Tilt(0f), Tol);
		Assert.Equal(-0.28125f, Tilt(-1f), Tol);
	}
}
