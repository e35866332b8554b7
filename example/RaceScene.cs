// The race scene, built in code as a Unity scene file would hold it: the track objects that the
// scripts find by name, the race root with its managers, HUD, camera and race line, the level
// settings with a player and three AI drivers, and one car prefab registered as Resources "Cars".
// Meshes, textures and sounds are blank placeholders. The tests build the same scene.
using UnityEngine;

public class RaceScene
{
	/// <summary>
	/// The circle's length is 2π·150 ≈ 942.5 units, so the 80 waypoints below lie about 11.8 units
	/// apart along the racing line.
	/// </summary>
	public const float TrackRadius = 150f;
	public const int Waypoints = 80;

	public IRDSLevelLoadVariables settings;
	public IRDSManager manager;
	public IRDSPlaceCars placeCars;
	public IRDSStatistics statistics;
	public IRDSCarCamera carCamera;
	public IRDSraceLineRenderer raceLine;
	public IRDSInitialCounter counter;
	public GameObject carPrefab;

	// Builds the scene; the caller may change it, then starts it with Host.Play().
	public static RaceScene Build()
	{
		// Runs before any object is made, because every GameObject constructor adds itself to
		// Host.objects, the list that GameObject.Find searches by name.
		Host.Reset();
		RaceScene scene = new RaceScene();
		new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
		// The box is 1 unit thick and is lowered by half of that, so its top face lies at y = 0,
		// the height of the track points.
		GameObject.Find("Ground").transform.position = new Vector3(0, -0.5f, 0);
		Transform racingLine = new GameObject("RacingLine").transform;
		Transform right = new GameObject("trackLimitRight").transform;
		Transform left = new GameObject("trackLimitLeft").transform;
		Transform roadCamera = new GameObject("RoadCamera_Pos").transform;
		for (int i = 0; i < Waypoints; i++)
		{
			// Angles run anticlockwise from the +x axis: i = 20 gives π/2, so WP20 sits at (0, 0,
			// 150) and faces −x.
			float angle = 2 * Mathf.PI * i / Waypoints;
			Child(racingLine, "WP" + i, TrackPoint(angle, 0, 0), angle);
			// The right limit lies 6 units outside the racing line (radius 156) and the left limit
			// 6 inside (radius 144); with anticlockwise travel the outside is on the driver's
			// right.
			Child(right, "R" + i, TrackPoint(angle, 6, 0), angle);
			Child(left, "L" + i, TrackPoint(angle, -6, 0), angle);
			if (i % 10 == 0)
			{
				Child(roadCamera, "Road" + i, TrackPoint(angle, 10, 4), angle);
			}
		}

		scene.settings = new GameObject("LevelSettings").AddComponent<IRDSLevelLoadVariables>();
		IRDSLevelLoadVariables s = scene.settings;
		s.laps = 2;
		s.playerName = "Player";
		s.selectedCar = "Car1";
		s.numberOfAiCars = 3;
		s.driversNames = new string[] { "Anna", "Bruno", "Carla" };
		// This single skill entry sets only the cornering speed range; every other field keeps
		// C#'s default of 0.
		s.driverSettings = new DriversSettings[] { new DriversSettings() };
		s.driverSettings[0].CorneringSpeedFactorMin = 0.8f;
		s.driverSettings[0].CorneringSpeedFactorMax = 1.2f;
		s.controlAsigments = new IRDSControlAsigment();
		s.controlAsigments.controlType = IRDSPlayerControls.ControlType.Keyboard;
		s.automaticGearShifting = true;
		s.automaticClutch = true;
		s.startEngineOnStart = true;
		s.activateNitro = true;
		s.activateNitroForPlayers = true;
		s.enableABS = s.enableTCL = s.enableESC = s.enableSteerHelp = true;
		s.abs = 0.45f;
		s.tcl = 0.8f;
		s.tclMinSpd = 0.001f;
		s.esc = 0.5f;
		s.steerHelp = 0.5f;
		s.fuelComsumptionMultiplier = 1;
		s.initialViewSpeed = 50;

		GameObject root = new GameObject("Race");
		scene.manager = root.AddComponent<IRDSManager>();
		root.AddComponent<IRDSWPManager>();
		scene.placeCars = root.AddComponent<IRDSPlaceCars>();
		Transform grid = new GameObject("Grid").transform;
		grid.parent = root.transform;
		// FO gets the Grid transform, which has no children yet; the loop below adds its six Slot
		// children.
		scene.placeCars.FO = grid;
		for (int i = 0; i < 6; i++)
		{
			// Integer i / 2 puts the slots in rows of two, 8, 16 and 24 units of arc behind the
			// start. Over the radius this is a negative angle, e.g. −8/150 ≈ −0.053 rad for Slot0
			// and Slot1, since travel goes towards larger angles.
			float angle = -(8f + 8f * (i / 2)) / TrackRadius;
			// Even slots sit 2.5 units inside the line and odd ones 2.5 outside, each 0.1 above
			// the ground.
			Child(grid, "Slot" + i, TrackPoint(angle, i % 2 == 0 ? -2.5f : 2.5f, 0.1f), angle);
		}

		GameObject hud = new GameObject("Statistics");
		hud.transform.parent = root.transform;
		scene.statistics = hud.AddComponent<IRDSStatistics>();
		scene.statistics.positionLabel = Label(hud, "Position");
		scene.statistics.positionLabelText = Label(hud, "PositionText");
		scene.statistics.carLapLabel = Label(hud, "Lap");
		scene.statistics.lapLabelText = Label(hud, "LapText");
		scene.statistics.lapTimeLabel = Label(hud, "LapTime");
		GameObject map = new GameObject("Minimap");
		map.transform.parent = hud.transform;
		scene.statistics.mapMinimap = map.AddComponent<GUITexture>();

		GameObject cameraObject = new GameObject("Camera");
		cameraObject.transform.parent = root.transform;
		cameraObject.AddComponent<Camera>();
		scene.carCamera = cameraObject.AddComponent<IRDSCarCamera>();
		scene.carCamera.infoText = Label(cameraObject, "Info");

		GameObject line = new GameObject("RaceLine");
		line.transform.parent = root.transform;
		line.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		scene.raceLine = line.AddComponent<IRDSraceLineRenderer>();
		scene.raceLine.raceLineShared = Shader.Find("Diffuse");

		GameObject counter = new GameObject("Counter");
		counter.transform.parent = root.transform;
		counter.AddComponent<GUIText>();
		scene.counter = counter.AddComponent<IRDSInitialCounter>();
		scene.counter.doCountDown = true;
		scene.counter.fontSize = 40;

		// The car is built like any other scene object and then registered under the Resources
		// path Cars/Car1; its name is the same string as s.selectedCar.
		scene.carPrefab = Car("Car1");
		Host.RegisterResource("Cars/Car1", scene.carPrefab);
		return scene;
	}

	// A point at the given angle of the circuit, offset outwards and upwards.
	public static Vector3 TrackPoint(float angle, float outwards, float height)
	{
		// For example, angle 0 with outwards 6 gives (156, height, 0): outwards changes the
		// radius, and height goes straight into y.
		return new Vector3((TrackRadius + outwards) * Mathf.Cos(angle), height, (TrackRadius + outwards) * Mathf.Sin(angle));
	}

	// The heading of the track at that angle: the cars drive anticlockwise seen from above.
	public static Quaternion TrackRotation(float angle)
	{
		// A yaw of −angle in degrees turns forward (+z) onto the tangent of anticlockwise travel:
		// angle 0 gives +z, and angle π gives a yaw of −180°, pointing −z.
		return Quaternion.Euler(0, -angle * Mathf.Rad2Deg, 0);
	}

	/// <summary>
	/// Sets the world position and rotation before the parent; Build never moves those parents from
	/// the origin, so the local values match the world ones.
	/// </summary>
	static Transform Child(Transform parent, string name, Vector3 position, float angle)
	{
		Transform child = new GameObject(name).transform;
		child.position = position;
		child.rotation = TrackRotation(angle);
		child.parent = parent;
		return child;
	}

	static GUIText Label(GameObject parent, string name)
	{
		GameObject label = new GameObject(name);
		label.transform.parent = parent.transform;
		return label.AddComponent<GUIText>();
	}

	static GameObject Car(string name)
	{
		GameObject car = new GameObject(name);
		car.AddComponent<Rigidbody>().mass = 1200;
		BoxCollider body = car.AddComponent<BoxCollider>();
		// A centre of 0.9 and a height of 1 make the body box span y 0.4 to 1.4 in the car's
		// space, with x ±0.9 and z ±2.1.
		body.center = new Vector3(0, 0.9f, 0);
		body.size = new Vector3(1.8f, 1f, 4.2f);
		IRDSCarControllInput input = car.AddComponent<IRDSCarControllInput>();
		IRDSDrivetrain drivetrain = car.AddComponent<IRDSDrivetrain>();
		drivetrain.gearRatioA = new float[] { -3.2f, 0f, 3.4f, 2.2f, 1.6f, 1.25f, 1f };
		drivetrain.engineFrictionBase = 10;
		GameObject tank = new GameObject("FuelTank");
		tank.transform.parent = car.transform;
		tank.AddComponent<Rigidbody>().mass = 50;
		tank.rigidbody.isKinematic = true;
		input.gravityCenter = new GameObject("COG").transform;
		input.gravityCenter.parent = car.transform;
		input.gravityCenter.localPosition = new Vector3(0, 0.4f, 0);

		string[] positions = { "FL", "FR", "RL", "RR" };
		input.allWheels = new IRDSWheel[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject wheel = new GameObject("Wheel" + positions[i]);
			wheel.transform.parent = car.transform;
			// Even i is the left side (x −0.8) and odd i the right (x 0.8); i < 2 are the fronts
			// (z 1.3) and the rest the rears (z −1.3), so RL is at (−0.8, 0.35, −1.3).
			wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.3f : -1.3f);
			input.allWheels[i] = wheel.AddComponent<IRDSWheel>();
			input.allWheels[i].wheelPosition = positions[i];
			// The new suspension's springs are stiffer than the default ones: the car keeps its grid slot's height.
			input.allWheels[i].oldSuspension = false;
			// Only the rear wheels (RL, RR) get handbrake torque, and only the front wheels steer,
			// up to 28.
			input.allWheels[i].handBrakeFrictionTorque = i < 2 ? 0 : 4000;
			input.allWheels[i].maxSteeringAngle = i < 2 ? 28 : 0;
			input.allWheels[i].tireModel = new GameObject("Tire");
			input.allWheels[i].tireModel.transform.parent = wheel.transform;
			input.allWheels[i].tireModel.transform.localPosition = Vector3.zero;
		}
		// Picks RL and RR by index, so reordering positions changes which wheels go to the
		// drivetrain.
		drivetrain.tyres = new IRDSWheel[] { input.allWheels[2], input.allWheels[3] };

		IRDSSoundController sound = car.AddComponent<IRDSSoundController>();
		sound.engineSound = Clip("engine");
		sound.skidSound = Clip("skid");
		sound.turboSound = Clip("turbo");
		sound.blowOffValveSound = Clip("blowoff");
		sound.backFireSound = Clip("backfire");
		sound.crashSound = Clip("crash");
		sound.crashHighSound = Clip("crashHigh");
		sound.gearsSound = Clip("gears");
		sound.startEngine = Clip("start");
		car.AddComponent<IRDSPlayerControls>();
		car.AddComponent<IRDSCarControllerAI>();
		car.AddComponent<IRDSNavigateTWaypoints>();
		car.AddComponent<IRDSCarDamage>();
		car.AddComponent<IRDSCarVisuals>();
		car.AddComponent<IRDSSkidmarks>();
		string[] views = { "ExteriorViewFar", "ExteriorViewNear" };
		for (int i = 0; i < views.Length; i++)
		{
			GameObject view = new GameObject(views[i]);
			view.transform.parent = car.transform;
			IRDSCameraPosition position = view.AddComponent<IRDSCameraPosition>();
			// i = 0 is ExteriorViewFar with A 2 and b 6, and i = 1 is ExteriorViewNear with A 3
			// and b 4; a and B stay 3 for both.
			position.A = 2f + i;
			position.a = 3f;
			position.b = 6f - 2f * i;
			position.B = 3f;
			position.fieldOfView = position.minFieldOfView = 60;
			position.maxFieldOfView = 75;
		}
		return car;
	}

	static AudioClip Clip(string name)
	{
		// 44100 samples at 44100 Hz in one channel make a one-second mono clip, not streamed, with
		// no sample data written.
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}
}
