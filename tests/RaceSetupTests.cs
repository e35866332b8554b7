/*
 * Checks how the race setup places cars on the grid, applies the level settings, picks the race
 * mode and manages cars that join or leave during a race. Each test builds a fresh scene, changes
 * settings before Host.Play and checks the cars in the manager's OpponentsVar list. Grid slots are
 * the children of the placeCars FO transform, and a car's slot is found by matching its exact
 * position. AssertJoinedTheRace collects the checks every car added at run time must pass: manager
 * list, other cars' opponents, statistics and camera target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceSetupTests
{
	static IRDSCarControllerAI Player(RaceScene scene)
	{
		return scene.manager.OpponentsVar.Single(c => c.GetCarInputs().GetCarPilot());
	}

	static List<Vector3> Slots(RaceScene scene)
	{
		// The slot order is the child order under FO, so slot indexes in the tests are child
		// indexes.
		return scene.placeCars.FO.Cast<Transform>().Select(t => t.position).ToList();
	}

	static int SlotOf(RaceScene scene, IRDSCarControllerAI car)
	{
		// Compares exact positions, so a car that has moved or was placed off the grid gives -1.
		return Slots(scene).IndexOf(car.transform.position);
	}

	static IRDSLevelLoadVariables Current()
	{
		return GameObject.Find("CurrentLevelSettings").GetComponent<IRDSLevelLoadVariables>();
	}

	// Asserts what every way of adding a car during the race must do.
	static void AssertJoinedTheRace(RaceScene scene, IRDSCarControllerAI car)
	{
		Assert.Single(scene.manager.OpponentsVar, c => c == car);
		Assert.All(scene.manager.OpponentsVar.Where(c => c != car), c => Assert.Contains(car, c.opponents));
		Assert.Contains(car, scene.statistics.GetAllDriversList());
		// Pointing the camera at the car must make the statistics report it as the current car.
		scene.carCamera.changeTarget(car.GetCarInputs().GetInstanceID());
		Assert.Same(car, IRDSStatistics.GetCurrentCar());
	}

	[Fact]
	public void PlacesPlayerAndAiCarsOnTheGridWithTheirSettings()
	{
		RaceScene scene = RaceScene.Build();
		IRDSLevelLoadVariables s = scene.settings;
		s.gridPosNumber = 1;
		s.abs = 0.3f;
		s.enableTCL = false;
		s.steerHelp = 0.2f;
		s.automaticGearShifting = false;
		s.controlDigital = true;
		// One AI colour for three AI cars: the others keep the prefab's colour.
		s.carShader = new[] { Shader.Find("Diffuse") };
		s.shaderColorPropertyName = new[] { "_Color" };
		s.carAiColors = new[] { Color.red };
		scene.carPrefab.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		Host.Play();

		var cars = scene.manager.OpponentsVar;
		var player = Player(scene);
		// Four cars fill slots 0 to 3, and gridPosNumber 1 puts the player in slot 1.
		Assert.Equal(new[] { 0, 1, 2, 3 }, cars.Select(c => SlotOf(scene, c)).OrderBy(i => i));
		Assert.Equal(1, SlotOf(scene, player));
		Assert.Equal(new[] { "Anna", "Bruno", "Carla", "Player" }, cars.Select(c => c.answersName).OrderBy(n => n));
		Assert.Equal("Player", player.answersName);
		Assert.Equal(new[] { Color.red, Color.white, Color.white }, new[] { "Anna", "Bruno", "Carla" }.Select(n => cars.Single(c => c.answersName == n).renderer.material.color));
		Host.Step(1);

		IRDSCarControllInput input = player.GetCarInputs();
		// Player settings reach the inputs only after the first step, while AI cars keep analogue
		// control and get a cornering factor between 0.8 and 1.2.
		Assert.Equal(0.3f, input.internalAbswheel);
		Assert.False(input.tclEnable);
		Assert.Equal(0.2f, input.internalSteerHelpFactor);
		Assert.False(input.GetDrivetrain().automatic);
		Assert.True(input.GetDigitalControl());
		Assert.All(cars.Where(c => c != player), ai =>
		{
			Assert.False(ai.GetCarInputs().GetDigitalControl());
			Assert.InRange(ai.CorneringSpeedFactor, 0.8f, 1.2f);
		});
		Assert.NotNull(GameObject.Find("CurrentLevelSettings"));
	}

	[Fact]
	public void CopModeTurnsTheFirstAiCarsIntoCops()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.activateCopMode = true;
		scene.settings.numberOfCops = 2;
		scene.settings.copPatrolSpeed = 20;
		Host.Play();
		var cops = scene.manager.OpponentsVar.Where(c => c.copMode).ToList();
		Assert.Equal(2, cops.Count);
		// With numberOfCops 2 exactly two AI cars become cops with the patrol speed, the player
		// never does, and the field stays at four cars.
		Assert.All(cops, c => Assert.Equal(20, c.copPatrolSpeed));
		Assert.False(Player(scene).copMode);
		Assert.Equal(4, scene.manager.OpponentsVar.Count);
	}

	[Fact]
	public void CaptureTheFlagSpawnsTheFlagAndMakesEveryCarACop()
	{
		RaceScene scene = RaceScene.Build();
		GameObject flag = new GameObject("Flag");
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 4, 0.1f) };
		flag.AddComponent<MeshFilter>().sharedMesh = mesh;
		flag.AddComponent<MeshRenderer>();
		Host.RegisterResource("Flags/Flag", flag);
		scene.settings.raceModes = IRDSManager.RaceModes.CaptureTheFlag;
		scene.settings.flag = flag;
		scene.settings.flagInitialWaypoint = 5;
		Host.Play();
		Host.Run(3);

		var flagAI = scene.manager.OpponentsVar.Single(c => c.hitObject);
		Vector3 waypoint = GameObject.Find("WP5").transform.position;
		// The flag is carried by an extra car that holds a hit object, placed 2 units above
		// waypoint WP5, bringing the field to five.
		Assert.Equal(waypoint + new Vector3(0, 2, 0), flagAI.transform.position);
		Assert.Equal(5, scene.manager.OpponentsVar.Count);
		Assert.All(scene.manager.OpponentsVar.Where(c => c != flagAI), c => Assert.True(c.copMode));
		Assert.Equal(2, scene.statistics.laps);
		// Capture the flag makes every other car a cop, sets two laps and switches the cop mode
		// setting off.
		Assert.False(scene.settings.activateCopMode);
	}

	[Fact]
	public void RandomGridDrawsThePlayersSlot()
	{
		var playerSlots = new HashSet<int>();
		for (int seed = 1; seed <= 8; seed++)
		{
			RaceScene scene = RaceScene.Build();
			scene.settings.randomGrid = true;
			// Each seed sets up its own draw, so the eight runs can give different player slots;
			// more than one distinct slot shows the player's slot is not fixed.
			Random.InitState(seed);
			Host.Play();
			Assert.Equal(new[] { 0, 1, 2, 3 }, scene.manager.OpponentsVar.Select(c => SlotOf(scene, c)).OrderBy(i => i));
			playerSlots.Add(SlotOf(scene, Player(scene)));
		}
		Assert.True(playerSlots.Count > 1);
	}

	[Fact]
	public void RaceModeAndWaypointSetupDecideTheLegCount()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.raceModes = IRDSManager.RaceModes.LastManStanding;
		Host.Play();
		Assert.Equal(3, scene.statistics.laps);

		scene = RaceScene.Build();
		// Without GR the race falls back to a sprint of one lap, in both the manager and the saved
		// level settings.
		scene.manager.GetComponent<IRDSWPManager>().GR = false;
		Host.Play();
		Assert.Equal(IRDSManager.RaceModes.Sprint, scene.manager.raceModes);
		Assert.Equal(IRDSManager.RaceModes.Sprint, Current().raceModes);
		Assert.Equal(1, scene.statistics.laps);
	}

	[Fact]
	public void FieldIsLimitedByGridSlotsAndDriverNames()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.numberOfAiCars = 9;
		scene.settings.driversNames = Enumerable.Range(0, 9).Select(i => "AI" + i).ToArray();
		Host.Play();
		// Nine AI cars are asked for, but the grid has six slots, so only five AI cars and the
		// player are placed.
		Assert.Equal(6, scene.manager.OpponentsVar.Count);

		scene = RaceScene.Build();
		scene.settings.driversNames = new[] { "Anna" };
		Host.Play();
		// With a single driver name only one AI car is added, however many AI cars are requested.
		Assert.Equal(new[] { "Anna", "Player" }, scene.manager.OpponentsVar.Select(c => c.answersName).OrderBy(n => n));
	}

	[Fact]
	public void CarsAddedDuringTheRaceJoinManagerOpponentsHudAndCamera()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		var ai = scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Dora");
		var controls = new IRDSOtherPlayers { playerName = "Eve", controlAsigments = new IRDSControlAsigment(), selectedCarColor = new Color[0] };
		var player = scene.placeCars.AddNewPlayerCar(scene.carPrefab, controls, "Eve");
		Assert.Contains(ai.transform.position, Slots(scene));
		Assert.Contains(player.transform.position, Slots(scene));
		// The step lets the added cars register before AssertJoinedTheRace runs its checks.
		Host.Step(1);

		AssertJoinedTheRace(scene, ai);
		AssertJoinedTheRace(scene, player);
		Assert.False(ai.GetCarInputs().GetCarPilot());
		Assert.True(player.GetCarInputs().GetCarPilot());
		Assert.Equal("Dora", ai.answersName);
		Assert.InRange(ai.CorneringSpeedFactor, 0.8f, 1.2f);
		// The added player car uses manual gears, unlike the cars placed at Start.
		Assert.False(player.GetCarInputs().GetDrivetrain().automatic);
	}

	[Fact]
	public void CarsAddedDuringTheRaceTakeTheFreeSlotsUntilTheGridIsFull()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		var first = scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Dora");
		// A car on external physics needs no damage component.
		scene.carPrefab.GetComponent<IRDSCarControllerAI>().isExternalCarPhysics = true;
		Object.Destroy(scene.carPrefab.GetComponent<IRDSCarDamage>());
		var second = scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Emil");
		// The four starting cars hold slots 0 to 3, so added cars take 4 and 5; the seventh car
		// gets null because no slot is free.
		Assert.Equal(4, SlotOf(scene, first));
		Assert.Equal(5, SlotOf(scene, second));
		Assert.Null(scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Fritz"));
		// A freed slot is taken once; then the full grid refuses the next car.
		Assert.True(scene.placeCars.RemoveCar(first));
		Assert.Equal(4, SlotOf(scene, scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Fritz")));
		Assert.Null(scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Gus"));
	}

	[Fact]
	public void CarsAlreadyInTheSceneCanBeRegisteredOnce()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		var controls = new IRDSOtherPlayers { playerName = "Eve", controlAsigments = new IRDSControlAsigment(), selectedCarColor = new Color[0] };
		IRDSCarControllerAI Spawn(float angle) =>
			((GameObject)Object.Instantiate(scene.carPrefab, RaceScene.TrackPoint(angle, 0, 0.1f), RaceScene.TrackRotation(angle))).GetComponent<IRDSCarControllerAI>();

		var ai = scene.placeCars.AddNewAICar(Spawn(0.5f), Color.red, "Dora");
		var player = scene.placeCars.AddNewPlayerCar(Spawn(1f), controls, "Eve");
		var network = Spawn(1.5f);
		// Registering the same car a second time adds nothing: the count below is 4 + 3 = 7.
		scene.placeCars.RegisterNewCar(network, true);
		scene.placeCars.RegisterNewCar(network, true);
		Host.Step(1);

		AssertJoinedTheRace(scene, ai);
		AssertJoinedTheRace(scene, player);
		AssertJoinedTheRace(scene, network);
		Assert.True(network.isNetworkCar);
		Assert.False(ai.GetCarInputs().GetCarPilot());
		Assert.True(player.GetCarInputs().GetCarPilot());
		Assert.Equal(7, scene.manager.OpponentsVar.Count);
	}

	[Fact]
	public void ObstacleIsPlacedWhereAskedAndJoinsTheManager()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		Vector3 position = RaceScene.TrackPoint(1, 0, 0.1f);
		var obstacle = scene.placeCars.AddNewObstacle(scene.carPrefab, true, position, RaceScene.TrackRotation(1));
		// An obstacle keeps the given position instead of taking a grid slot, and it is added to
		// the manager without a pilot.
		Assert.Equal(position, obstacle.transform.position);
		Assert.False(obstacle.GetCarInputs().GetCarPilot());
		Assert.Single(scene.manager.OpponentsVar, c => c == obstacle);
		Host.Step(1);
		// Removing another car afterwards takes it out of the race.
		var ai = scene.manager.OpponentsVar[3];
		Assert.True(scene.placeCars.RemoveCar(ai));
		Assert.DoesNotContain(ai, scene.manager.OpponentsVar);
	}

	[Fact]
	public void RemoveCarTakesTheCarOutOfTheRaceAndFreesItsSlot()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		var ai = scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Dora");
		int slot = SlotOf(scene, ai);
		Host.Step(1);

		Assert.True(scene.placeCars.RemoveCar(ai));
		// Removal frees the slot and drops the car from every opponents list and from the
		// statistics at once.
		Assert.False(scene.placeCars.usedGridPosition[slot]);
		Assert.All(scene.manager.OpponentsVar.Where(c => c != ai), c => Assert.DoesNotContain(ai, c.opponents));
		Assert.DoesNotContain(ai, scene.statistics.GetAllDriversList());
		scene.carCamera.changeTarget(ai.GetCarInputs().GetInstanceID());
		Assert.NotSame(ai, IRDSStatistics.GetCurrentCar());
		Host.Step(1);
		// The object is destroyed one step later; Unity's == reports a destroyed object as null.
		Assert.True(ai == null);
		// The freed slot is the one the next added car takes.
		Assert.Equal(slot, SlotOf(scene, scene.placeCars.AddNewAICar(scene.carPrefab, Color.red, "Emil")));
	}

	[Fact]
	public void RemoveCarRefusesTheLastCar()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.numberOfAiCars = 0;
		Host.Play();
		Host.Step(1);
		var player = Player(scene);
		// With no AI cars the player is the only car left, so RemoveCar refuses it and the car
		// stays in the race and the statistics.
		Assert.False(scene.placeCars.RemoveCar(player));
		Host.Step(1);
		Assert.False(player == null);
		Assert.Contains(player, scene.statistics.GetAllDriversList());
	}
}
