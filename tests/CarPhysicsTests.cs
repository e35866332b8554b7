/*
 * Tests a car physics simulation by playing a built RaceScene through Host. Host steps single
 * frames or runs whole seconds, and the tests feed simulated key input. Play is the entry point
 * for every test: an optional setup may edit the car prefab or the settings before play, then it
 * runs half a second and returns the player-piloted car's inputs component. The other helpers set
 * a velocity in the car's own axes, look up a wheel by its position tag, and step until a
 * condition holds. Assertions rebuild each expected value from constants the tests hard-code, such
 * as 6400 rpm past which fuel stops burning, an idle floor of 800 and a peak torque of 664.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CarPhysicsTests
{
	// Builds and plays the race scene, runs Start, and returns the player's car.
	static IRDSCarControllInput Play(Action<RaceScene> setup = null)
	{
		// The setup runs before Host.Play, so changes to the prefab reach the car that gets
		// spawned from it.
		RaceScene scene = RaceScene.Build();
		setup?.Invoke(scene);
		Host.Play();
		Host.Run(0.5f);
		// Single throws unless exactly one car reports GetCarPilot, so every test relies on the
		// scene having one player car.
		return scene.manager.OpponentsVar.Single(c => c.GetCarInputs().GetCarPilot()).GetCarInputs();
	}

	static void Move(IRDSCarControllInput car, float sideways, float forwards)
	{
		// TransformDirection maps local x (sideways) and z (forwards) to world space, so a
		// positive forwards value follows the car's nose whatever its heading. The whole velocity
		// is replaced, including any vertical part.
		car.body.velocity = car.transform.TransformDirection(new Vector3(sideways, 0, forwards));
	}

	static IRDSWheel Wheel(IRDSCarControllInput car, string position)
	{
		// Single throws if no wheel or more than one wheel carries the tag, so the tags must be
		// unique after Start.
		return car.allWheels.Single(w => w.wheelPosition == position);
	}

	static bool StepUntil(Func<bool> done, int frames)
	{
		// The condition is checked only after each step, so a condition already true on entry is
		// seen one frame late; after frames steps without success the result is false.
		for (int i = 0; i < frames; i++)
		{
			Host.Step(1);
			if (done())
				return true;
		}
		return false;
	}

	[Fact]
	public void DrivingAwayShiftsUpWithTractionControlAndSkidSound()
	{
		var car = Play();
		// Each StepUntil budget starts where the previous one succeeded, so the three events must
		// happen in this order: traction control, then skid sound, then gear 3.
		Host.Run(1.5f);
		Input.SetKey(KeyCode.UpArrow, true);
		Assert.True(StepUntil(() => car.tclTriggered, 200));
		Assert.True(StepUntil(() => car.soundController.isSkid, 300));
		Assert.True(StepUntil(() => car.GetDrivetrain().gear == 3, 300));
	}

	[Fact]
	public void StartTagsWheelsByPositionSplitsMassByCentreOfGravityAndSetsTopSpeed()
	{
		var car = Play(s =>
		{
			IRDSCarControllInput prefab = s.carPrefab.GetComponent<IRDSCarControllInput>();
			// Moves the centre of gravity 0.3 m forward, which gives the axle distances stated in
			// the comment below.
			prefab.gravityCenter.localPosition = new Vector3(0, 0.4f, 0.3f);
			foreach (IRDSWheel w in prefab.allWheels)
				w.wheelPosition = "";
			prefab.allWheels = new IRDSWheel[0]; // left empty: Start finds the wheels
		});
		// Every tag was blanked and allWheels was emptied, so this order and these tags can only
		// come from Start finding and tagging the wheels.
		Assert.Equal(new[] { "FL", "FR", "RL", "RR" }, car.allWheels.Select(w => w.wheelPosition));
		// Front axle 1.0 m and rear axle 1.6 m from the centre of gravity.
		Assert.All(car.allWheels.Take(2), w => Assert.Equal(1.6f / 2.6f / 2, w.massFraction, 4));
		// Each axle's share is the other axle's distance over the 2.6 m wheelbase, halved per
		// wheel: front 1.6 / 2.6 / 2 ≈ 0.3077 and rear 1.0 / 2.6 / 2 ≈ 0.1923.
		Assert.All(car.allWheels.Skip(2), w => Assert.Equal(1.0f / 2.6f / 2, w.massFraction, 4));
		// The expected top speed evaluates to about 254: 6400 / 3.23 ≈ 1981.4, times 0.34 × 2π ≈
		// 2.1363 gives ≈ 4233, and times 60 / 1000 gives ≈ 254.0.
		Assert.Equal(6400f / 3.23f * 0.34f * 2 * Mathf.PI * 60 / 1000, car.GetTopSpeed(), 2);
	}

	[Fact]
	public void AutomaticGearboxShiftsUpAtTheGearSpeedAndDownToTheGearThatHoldsTheSpeed()
	{
		var car = Play();
		var engine = car.GetDrivetrain();
		// Speeds 0.2 below and 0.2 above 0.99 × gearSpeed[2] bracket the point where the wanted
		// gear moves from 2 to 3.
		Move(car, 0, engine.gearSpeed[2] * 0.99f - 0.2f);
		Host.Step(1);
		Assert.Equal(2, engine.gearWanted);
		Move(car, 0, engine.gearSpeed[2] * 0.99f + 0.2f);
		Host.Step(1);
		Assert.Equal(3, engine.gearWanted);

		car = Play();
		engine = car.GetDrivetrain();
		// Gear and gearWanted are both forced to 6 so that the downshift logic, not a pending
		// shift, chooses the new gear.
		engine.gear = engine.gearWanted = 6;
		// 20 m/s is under half the speed of gears 6, 5 and 4 but over half that of gear 3.
		Move(car, 0, 20);
		Host.Step(1);
		// Gear 1 is the neutral the box passes through; within 0.4 s it settles on 3, the highest
		// gear whose half-speed lies below 20.
		Assert.Equal(1, engine.gear);
		Host.Run(0.4f);
		Assert.Equal(3, engine.gear);
	}

	[Fact]
	public void TractionControlCutsThrottleOnlyWhenDrivenWheelsSlipPastTheLimit()
	{
		var car = Play();
		var engine = car.GetDrivetrain();
		Host.Run(1.5f);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(1.2f);
		bool cut = false, passed = false;
		// The loop stops after 100 frames or as soon as the box wants a gear other than 2, so
		// every sample is taken in that one gear.
		for (int i = 0; i < 100 && engine.gearWanted == 2; i++)
		{
			// Slip is the worst driven tyre's larger normalised slip, ratio or angle, each divided
			// by its maximum.
			float slip = engine.tyres.Max(t => Mathf.Max(Mathf.Abs(t.slipRatio / t.maxSlipRatio), Mathf.Abs(t.slipAngle / t.maxSlipAngle)));
			// With a factor of 0.2, traction control fires only when the normalised slip exceeds
			// 5.
			float limit = slip * (1 - 0.8f);
			Host.Step(1);
			Assert.Equal(limit > 1, car.tclTriggered);
			// Example: limit 1.5 gives allowed 0.5, so the expected throttle is 0.5 + 0.5 × 0.16 =
			// 0.58; below the limit the throttle stays 1.
			float allowed = Mathf.Clamp01(2 - limit);
			Assert.Equal(limit > 1 ? allowed + (1 - allowed) * 0.16f : 1, engine.throttlePos, 4);
			cut |= limit > 1;
			passed |= limit <= 1;
		}
		// Requires at least one frame over the limit and one frame under it, so both branches of
		// the assertion were actually exercised.
		Assert.True(cut && passed);
	}

	[Fact]
	public void AbsReleasesLockedBrakesOnlyAboveSixMetresPerSecond()
	{
		// 20 lies above the 6 m/s threshold and 5.5 lies below it.
		foreach (float speed in new[] { 20f, 5.5f })
		{
			var car = Play();
			Move(car, 0, speed);
			Input.SetKey(KeyCode.DownArrow, true);
			bool triggered = StepUntil(() => car.absTriggered, 20);
			Assert.Equal(speed > 6, triggered);
			// Once ABS fires, the front-left brake input is released to 0 even though the brake
			// key is still held.
			if (triggered)
				Assert.Equal(0, Wheel(car, "FL").brakeInput);
		}
	}

	[Fact]
	public void EscBrakesOneRearWheelAndSteerHelpCountersteersWhenTheCarSlides()
	{
		foreach (float sideways in new[] { 2f, -2f })
		{
			var car = Play();
			// A sideways speed of 2 at 15 forwards makes the car slide; the sign of the sideways
			// speed picks which rear wheel ESC brakes.
			Move(car, sideways, 15);
			Host.Step(1);
			Assert.True(car.escTriggered);
			// The handbrake torque of 4000 caps the ESC brake at 2000 / 4000.
			Assert.Equal(sideways > 0 ? 0.5f : 0, Wheel(car, "RR").brakeInput);
			Assert.Equal(sideways > 0 ? 0 : 0.5f, Wheel(car, "RL").brakeInput);
			// Steer help turns every wheel by 0.5 in the direction of the slide.
			Assert.All(car.allWheels, w => Assert.Equal(Mathf.Sign(sideways) * 0.5f, w.steerInput, 4));
		}
		var slow = Play();
		// At 7 forwards ESC stays off, yet steer help still applies the full 0.5.
		Move(slow, 2, 7);
		Host.Step(1);
		Assert.False(slow.escTriggered);
		Assert.Equal(0.5f, Wheel(slow, "FL").steerInput, 4);
	}

	[Fact]
	public void EngineCranksThenSpinsUpToIdleAndBurnsFuelUnderThrottle()
	{
		var car = Play();
		var engine = car.GetDrivetrain();
		// The engine starts stopped and reaches the 800–2000 idle band within one second of
		// cranking.
		Assert.Equal(0, engine.RPM);
		Host.Run(1f);
		Assert.InRange(engine.RPM, 800, 2000);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(2f);
		// The test treats the mass of the engine's source rigidbody as fuel and expects it below
		// 50 after two seconds of throttle.
		Assert.True(engine.source.rigidbody.mass < 50);
		Assert.True(engine.CurrentPSI > 0);
	}

	[Fact]
	public void TorqueCurveRisesToMaxTorqueAtTorqueRpmAndStopsPastTheLimiter()
	{
		var car = Play();
		var engine = car.GetDrivetrain();
		Host.Run(1.5f);
		// Sets the rpm, steps one frame, and turns currentPower back into torque: 745.6999 W per
		// horsepower times 60 / (2π × rpm). It also checks that fuel burns only below 6400.
		float Torque(float rpm)
		{
			engine.RPM = rpm;
			float fuel = engine.source.rigidbody.mass;
			Host.Step(1);
			Assert.True(engine.source.rigidbody.mass < fuel == rpm < 6400);
			return engine.currentPower * 745.6999f * 60 / (2 * Mathf.PI * rpm);
		}
		// At 2000 rpm the curve gives 75 % of the 664 peak, which is 498.
		Assert.Equal(664 * 0.75f, Torque(2000), 1);
		Assert.Equal(664, Torque(4000), 1);
		// At 5000 rpm the expected torque is 317000 / 523.6 ≈ 605.4, below the 664 peak.
		Assert.Equal(317000 / (5000 * 2 * Mathf.PI / 60), Torque(5000), 1);
		Assert.Equal(0, Torque(7000), 1);
		// Holding LeftControl multiplies the torque by 1.5, giving 996, and uses up nitroFuel;
		// with nitroFuel at 0 the torque falls back to 664.
		Input.SetKey(KeyCode.LeftControl, true);
		Host.Step(1);
		Assert.Equal(664 * 1.5f, Torque(4000), 1);
		Assert.True(engine.nitroFuel < 100);
		engine.nitroFuel = 0;
		Assert.Equal(664, Torque(4000), 1);
	}

	[Fact]
	public void InNeutralTheEngineBouncesOffTheRevLimiterAndBoostFollowsRpm()
	{
		// Manual shifting is turned on so that Z can select neutral without the automatic box
		// changing gear again.
		var car = Play(s => s.settings.automaticGearShifting = false);
		var engine = car.GetDrivetrain();
		Host.Run(1.5f);
		Input.SetKey(KeyCode.Z, true);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(1.5f);
		Assert.Equal(1, engine.gear);
		int bounces = 0;
		for (int i = 0; i < 100; i++)
		{
			float rpm = engine.RPM;
			Host.Step(1);
			// The expected boost is 15 × (1 − (rpm / 7000 − 1)²), or a flat 15 above 6400. For
			// example, 3500 rpm gives 15 × 0.75 = 11.25.
			float boost = rpm > 6400 ? 15 : 15 * (1 - (rpm / 7000 - 1) * (rpm / 7000 - 1));
			// The turbo's smoothed throttle alternates between 1 and 0.95 at full throttle.
			Assert.True(Math.Abs(engine.CurrentPSI - boost) < 0.001f || Math.Abs(engine.CurrentPSI - boost * 0.95f) < 0.001f);
			if (rpm > 6400)
			{
				// Each bounce off the limiter drops the rpm to 6400 × 0.9 = 5760.
				Assert.Equal(6400 * 0.9f, engine.RPM, 0);
				bounces++;
			}
		}
		Assert.True(bounces > 0);
	}

	[Fact]
	public void AutomaticClutchOpensNearIdleAndFarPastTheLimiter()
	{
		var car = Play();
		var engine = car.GetDrivetrain();
		Host.Run(1.5f);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(1f);
		// The clutch opens above 6400 × 1.3 = 8320 or at or below 800 × 1.1 = 880, so 8000 and 900
		// keep it closed while 8400 and 850 open it.
		foreach (float rpm in new[] { 8000f, 8400f, 900f, 850f })
		{
			// The clutch is forced shut before each step so that any opening must come from this
			// frame's logic.
			engine.clutchInput = 1;
			engine.RPM = rpm;
			Host.Step(1);
			bool open = rpm > 6400 * 1.3f || rpm <= 800 * 1.1f;
			Assert.Equal(open ? 0 : 1, engine.clutchInput);
			// With the clutch open, every driven tyre gets exactly zero drive torque.
			Assert.Equal(open, engine.tyres.All(t => t.driveTorque == 0));
		}
	}

	[Fact]
	public void ManualShiftWaitsForTheClutchThenStaysInNeutralForShiftSpeed()
	{
		// Both automatic shifting and the automatic clutch are off, so shifts wait for key input.
		var car = Play(s => s.settings.automaticGearShifting = s.settings.automaticClutch = false);
		var engine = car.GetDrivetrain();
		// A shifts up from neutral (1) to gear 2.
		Input.SetKey(KeyCode.A, true);
		Host.Run(0.5f);
		Assert.Equal(2, engine.gear);
		// A is still held, so the shift to 3 only goes ahead once S is also pressed, and it passes
		// through neutral first.
		Input.SetKey(KeyCode.S, true);
		Assert.True(StepUntil(() => engine.gear == 1, 50));
		float neutral = Time.time;
		Assert.True(StepUntil(() => engine.gear == 3, 50));
		// Neutral lasts between 0.3 and 0.33 s before gear 3 engages.
		Assert.InRange(Time.time - neutral, 0.3f, 0.33f);
	}

	[Fact]
	public void SetDrivetrainDrivesTheChosenWheels()
	{
		var car = Play();
		var engine = car.GetDrivetrain();
		// Indexes 0, 1 and 2 select FWD, RWD and AWD; any other index returns the literal "Not
		// Asigned!".
		Assert.Equal("FWD", engine.SetDrivetrain(0));
		Host.Run(1.5f);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(1f);
		// After Start, allWheels[0] and allWheels[1] are the front pair, FL and FR.
		Assert.True(StepUntil(() => car.allWheels[0].driveTorque != 0 && car.allWheels[1].driveTorque != 0, 100));
		Assert.All(car.allWheels.Skip(2), w => Assert.Equal(0, w.driveTorque));
		Assert.Equal("AWD/4x4", engine.SetDrivetrain(2));
		Assert.True(StepUntil(() => car.allWheels.All(w => w.driveTorque != 0), 100));
		Assert.Equal("RWD", engine.SetDrivetrain(1));
		Assert.Equal(new[] { "RL", "RR" }, engine.tyres.Select(w => w.wheelPosition));
		Assert.Equal("Not Asigned!", engine.SetDrivetrain(3));
	}

	[Fact]
	public void TurnOffStopsTheEngineUntilRestartedAndAnEmptyTankStopsIt()
	{
		var car = Play();
		var engine = car.GetDrivetrain();
		Host.Run(1.5f);
		// Calling StartEngine while the engine is already running leaves startEngine false.
		engine.StartEngine();
		Assert.False(engine.startEngine);
		engine.TurnOff();
		Host.Run(1f);
		Assert.Equal(0, engine.RPM);
		// Q restarts the engine after TurnOff, and it climbs back into the idle band.
		Input.SetKey(KeyCode.Q, true);
		Host.Run(1.5f);
		Assert.InRange(engine.RPM, 800, 2000);
		// A tiny fuel mass empties the tank, after which the rpm must decay to about 0 rather than
		// settle at idle.
		engine.source.rigidbody.mass = 0.0005f;
		// Out of fuel the engine winds down on its friction and finds no idle floor.
		Host.Run(3f);
		Assert.InRange(engine.RPM, -10, 10);
	}

	[Fact]
	public void DrivenTyresPushTheCarForwardFromWheelspinUnderTheirLoad()
	{
		var car = Play();
		Host.Run(1.5f);
		// At rest each wheel carries a normal force between 2000 and 4000.
		Assert.All(car.allWheels, w => Assert.InRange(w.GetNormalForce(), 2000, 4000));
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(2f);
		// Under throttle every driven tyre shows positive slip ratio and positive longitudinal
		// force Fx.
		Assert.All(car.GetDrivetrain().tyres, w => Assert.True(w.slipRatio > 0 && w.Fx > 0));
		Assert.True(car.bodyVelocity.z > 5);
	}

	[Fact]
	public void DefaultSuspensionRestsTheCarOnItsSpringsAndDrivesOnTheThrottle()
	{
		var car = Play(s =>
		{
			foreach (IRDSWheel w in s.carPrefab.GetComponent<IRDSCarControllInput>().allWheels)
				w.oldSuspension = true;
		});
		Host.Run(1.5f);
		float height = car.transform.position.y;
		Host.Run(0.5f);
		// Over 0.5 s the body height must not drift by more than 0.01, showing the car has settled
		// on its springs.
		Assert.Equal(height, car.transform.position.y, 0.01f);
		// The car must rest at or below the height of Slot0 and no more than 0.5 beneath it.
		Assert.InRange(GameObject.Find("Slot0").transform.position.y - height, 0f, 0.5f);
		Vector3 start = car.transform.position;
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(6);
		Assert.True(Vector3.Dot(car.transform.position - start, car.transform.forward) > 5f);
		Assert.True(car.transform.up.y > 0.9f);
		Assert.InRange(car.transform.position.y - GameObject.Find("Slot0").transform.position.y, -0.5f, 0.5f);
		Assert.True(car.GetCarSpeed() * 3.6f > 80f);
	}

	[Fact]
	public void AirborneWheelsSpinFreelyUnderDriveFrictionAndBrakes()
	{
		var car = Play();
		Host.Run(1.5f);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(3f);
		// Lifting the car 20 units puts every wheel in the air for the frames that follow.
		car.transform.position += Vector3.up * 20;
		Host.Step(1);
		IRDSWheel front = Wheel(car, "FL"), rear = Wheel(car, "RL");
		float frontSpin = front.angularVelocity, rearSpin = rear.angularVelocity;
		Host.Step(1);
		Assert.Equal(0, front.GetNormalForce());
		// An undriven airborne wheel loses frictionTorque × 0.02 / inertia of spin per frame, with
		// 0.02 taken as the frame time.
		Assert.Equal(frontSpin - front.frictionTorque * 0.02f / front.inertia, front.angularVelocity, 3);
		// The rear wheel's net torque is drive minus friction minus extra brake, divided by its
		// inertia plus additionalInertia.
		float rearTorque = rear.driveTorque - rear.frictionTorque - rear.extraBrakeTorque;
		Assert.Equal(rearSpin + rearTorque * 0.02f / (rear.inertia + rear.additionalInertia), rear.angularVelocity, 3);
		Input.SetKey(KeyCode.UpArrow, false);
		for (int i = 0; i < 25; i++)
		{
			// innerBrakeInput is set to 1 on every frame before the step; after 25 frames every
			// wheel has stopped while the car is still airborne.
			car.innerBrakeInput = 1;
			Host.Step(1);
		}
		Assert.False(car.GetOnGround());
		Assert.All(car.allWheels, w => Assert.Equal(0, w.angularVelocity));
	}

	[Fact]
	public void SurfaceFactorsComeFromTheSkidmarksEntryOfTheGroundMaterial()
	{
		PhysicMaterial dirt = new PhysicMaterial("Dirt") { dynamicFriction = 0.7f };
		PhysicMaterial asphalt = new PhysicMaterial("Asphalt") { dynamicFriction = 0.9f };
		// The dirt material is listed in the skidmarks materials and gets index 0. Asphalt is the
		// track material and gets index −1. Ice is in neither list and gets index −5, the
		// no-material friction of 0.5 and a rolling friction of 0.
		foreach (PhysicMaterial ground in new[] { dirt, asphalt, new PhysicMaterial("Ice") })
		{
			var car = Play(s =>
			{
				IRDSSkidmarks skid = s.carPrefab.GetComponent<IRDSSkidmarks>();
				skid.physicsMaterials.Add(new IRDSSkidmarks.SurfaceMaterial { physicsMaterials = dirt, bumpFactor = 0.05f, sinkFactor = 0.02f, rollingResistCoef = 0.015f });
				skid.trackPhysicMaterial.physicsMaterials = asphalt;
				skid.trackPhysicMaterial.rollingResistCoef = 0.01f;
				skid.defaulNoPhysicMaterial.noMaterialFriction = 0.5f;
				GameObject.Find("Ground").GetComponent<BoxCollider>().sharedMaterial = ground;
			});
			IRDSWheel wheel = Wheel(car, "RL");
			Assert.Equal(ground == dirt ? 0 : ground == asphalt ? -1 : -5, wheel.materialIndex);
			Assert.Equal(ground == dirt ? 0.7f : ground == asphalt ? 0.9f : 0.5f, wheel.materialFriction);
			Assert.Equal(ground == dirt ? 0.015f : ground == asphalt ? 0.01f : 0, wheel.rollingFriction);
			Host.Run(1.5f);
			Input.SetKey(KeyCode.UpArrow, true);
			// Skid sound and on-track need a surface friction of exactly 1.
			Assert.False(StepUntil(() => car.soundController.isSkid || car.GetOnTrack(), 150));
		}
	}

	[Fact]
	public void SteeringAndTyreSettersWhilePlayingReachTheWheels()
	{
		var car = Play();
		IRDSWheel left = Wheel(car, "FL"), right = Wheel(car, "FR");
		foreach (IRDSWheel w in new[] { left, right })
		{
			// Both front wheels get a maximum steering angle of 20 and a camber of −2 before
			// steering left at −0.5.
			w.SetMaxSteeringAngle(20);
			w.SetCamberAngle(-2);
		}
		car.innerSteerInput = -0.5f;
		Host.Step(1);
		// Steering left: the left wheel turns by steerAngleFactor more and both camber by (2 + 3.5) * 0.5 * 0.25.
		Assert.Equal(30, left.maxSteeringAngle, 3);
		Assert.Equal(20, right.maxSteeringAngle, 3);
		Assert.Equal(-2 + 0.6875f, left.currentCamberAngle, 3);
		Assert.Equal(-2 - 0.6875f, right.currentCamberAngle, 3);

		float[] b = (float[])left.GetBCoefficients().Clone();
		b[2] = 1200;
		// An array of five zeros is not applied, so b2 still reads 1688.
		left.SetBCoefficients(new float[5]);
		Assert.Equal(1688, left.GetBCoefficients()[2]);
		left.SetBCoefficients(b);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(2f);
		// Longitudinal grip is b2 × 0.001 / 1.3: 1200 gives ≈ 0.9231 on the left wheel and 1688
		// gives ≈ 1.2985 on the right.
		Assert.Equal(1200 * 0.001f / 1.3f, left.longitudinalGrip, 4);
		Assert.Equal(1688 * 0.001f / 1.3f, right.longitudinalGrip, 4);

		// With tyre wear, setting the A coefficients restarts the warm-up: the new a2 and the
		// original b2 start 10 % lower, however often it is called.
		IRDSWheel rear = Wheel(car, "RL");
		rear.wearEnabled = true;
		float b2 = rear.GetBCoefficients()[2];
		float[] a = (float[])rear.GetACoefficients().Clone();
		a[2] = 1000;
		rear.SetACoefficients(a);
		// The second call still gives 900, not 810, so the 10 % is taken from the original values
		// and not compounded.
		rear.SetACoefficients(a);
		Assert.Equal(900, rear.GetACoefficients()[2], 3);
		Assert.Equal(0.9f * b2, rear.GetBCoefficients()[2], 3);
	}

	[Fact]
	public void CalcMzGivesTheAligningMomentOnTheGroundAndZeroInTheAir()
	{
		var car = Play();
		Host.Run(1f);
		IRDSWheel wheel = Wheel(car, "FL");
		float[] c = wheel.GetCCoefficients();
		// z is the normal force scaled by 0.001; al is the slip angle in degrees, shifted by c[12]
		// × z + c[13].
		float z = wheel.GetNormalForce() * 0.001f, al = wheel.slipAngle * Mathf.Rad2Deg + c[12] * z + c[13];
		float a = c[1] * z * z + c[2] * z, b = c[7] * z * z + c[8] * z + c[9];
		float k = (c[3] * z * z + c[4] * z) * Mathf.Exp(-c[5] * z) / (c[0] * a);
		float mz = a * Mathf.Sin(c[0] * PseudoAtan(k * (1 - b) * al + b * PseudoAtan(k * al))) + c[16] * z + c[17];
		// Only magnitudes are compared, so the sign convention of CalcMz is not tested.
		Assert.Equal(Math.Abs(mz), Math.Abs(wheel.CalcMz()), 2);
		car.transform.position += Vector3.up * 20;
		Host.Step(1);
		// With no ground contact, CalcMz returns exactly 0.
		Assert.Equal(0, wheel.CalcMz());
	}

	static float PseudoAtan(float x)
	{
		// Approximates arctan with a rational function. At x = 1 it gives 2.1 / 2.7189 ≈ 0.772
		// against 0.785, and for large x it tends to π/2.
		return x * (1 + 1.1f * Mathf.Abs(x)) / (1 + 2 * (1.6f * Mathf.Abs(x) + 1.1f * x * x) / Mathf.PI);
	}

	[Fact]
	public void SuspensionArmsSwingByTheirLengthAndSetWheelHeightFromTravel()
	{
		IRDSWheel wheel = Play(s =>
		{
			IRDSWheel w = s.carPrefab.GetComponent<IRDSCarControllInput>().allWheels[0];
			// Both suspension geometries lie in the x–y plane, with their pivots at y = 0.
			w.macPhersonSuspension = new IRDSWheel.IRDSMacPhersonSuspension { hinge = V(0.3f, 0), end = V(0.7f, 0), top = V(0.65f, 0.5f) };
			w.wishBoneSuspension = new IRDSWheel.IRDSWishboneSuspension { lo_ch0 = V(0.3f, 0), lo_hub = V(0.7f, 0), up_ch0 = V(0.35f, 0.3f), up_hub = V(0.65f, 0.3f) };
		}).allWheels[0];
		var strut = wheel.macPhersonSuspension;
		var wishbone = wheel.wishBoneSuspension;
		Vector3 hub = V(0.8f, 0);
		// Compression 0.5 of 0.2 m travel lifts the wheel 0.1 m from the arms' pivot height.
		Assert.Equal(-0.1f, strut.GetWheelPosition(0.5f, 0.2f, hub, false).y, 4);
		// The strut end moves 0.1, which is 0.5 of the 0.2 travel.
		Assert.Equal(0.1f, Vector3.Distance(strut.tempEnd, strut.end), 3);
		Quaternion rightTilt = strut.mountrot;
		strut.GetWheelPosition(0.5f, 0.2f, hub, true);
		// Passing true yields the inverse of the earlier mount rotation, mirroring it for the
		// other side.
		Assert.Equal(0, Quaternion.Angle(Quaternion.Inverse(rightTilt), strut.mountrot), 1);

		// For the wishbone, 0.75 of 0.2 travel moves the lower hub point by 0.15 and puts the
		// wheel at y −0.05.
		Assert.Equal(-0.05f, wishbone.GetWheelPosition(0.75f, hub, 0.2f, false).y, 4);
		Assert.Equal(0.15f, Vector3.Distance(wishbone.rot_lo_hub, wishbone.lo_hub), 3);
	}

	static Vector3 V(float x, float y)
	{
		// Builds a point in the x–y plane with z = 0.
		return new Vector3(x, y, 0);
	}
}
