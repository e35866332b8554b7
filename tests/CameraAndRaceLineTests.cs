/*
 * Drives built race scenes through the host and checks the car camera and the race line. Each test
 * builds a fresh RaceScene, starts it with Host.Play, advances it with Host.Step or Host.Run, then
 * reads IRDSStatistics' current car, the camera's target and pose, and the segment colors. Helpers
 * place the player car at a waypoint of the circular track, hold its speed, and measure how far
 * the camera is from a follow point behind and above the car. Tint tests first wait until the race
 * can start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraAndRaceLineTests
{
	static readonly Color Cyan = new Color(0, 1, 1, 1);

	/// <summary>
	/// Single throws unless exactly one car reports GetCarPilot true, so each scene must hold
	/// exactly one player car.
	/// </summary>
	static IRDSCarControllerAI Player(RaceScene scene)
	{
		return scene.manager.OpponentsVar.Single(c => c.GetCarInputs().GetCarPilot());
	}

	static void Place(IRDSCarControllerAI car, int waypoint)
	{
		// Waypoint w becomes w/Waypoints of a full turn, so waypoint 0 is angle 0 and waypoint
		// Waypoints/2 is π.
		float angle = 2 * Mathf.PI * waypoint / RaceScene.Waypoints;
		car.transform.position = RaceScene.TrackPoint(angle, 0, 0.1f);
		car.transform.rotation = RaceScene.TrackRotation(angle);
		car.rigidbody.velocity = Vector3.zero;
	}

	// How far the camera is from its place distance behind and height above the car.
	static float FollowError(Transform camera, Transform car, float distance, float height)
	{
		// Only the yaw is kept, so pitch or roll does not move the point; a car at the origin with
		// yaw 0, distance 6 and height 2 gives (0, 2, -6).
		Vector3 expected = car.position - Quaternion.Euler(0, car.eulerAngles.y, 0) * Vector3.forward * distance;
		return Vector3.Distance(camera.position, new Vector3(expected.x, car.position.y + height, expected.z));
	}

	static void AssertFollows(Transform camera, Transform car, float distance, float height)
	{
		Assert.InRange(FollowError(camera, car, distance, height), 0, 0.15f);
	}

	static Color Tint(RaceScene scene, int segment)
	{
		return scene.raceLine.transform.Find("RaceLine" + segment).renderer.material.GetColor("_Color");
	}

	static void RunToRaceStart()
	{
		// Capped at 500 steps, and the assertion then fails the test if the race never became
		// ready.
		for (int i = 0; i < 500 && !IRDSStatistics.GetCanRace(); i++)
			Host.Step(1);
		Assert.True(IRDSStatistics.GetCanRace());
	}

	static void Drive(IRDSCarControllerAI car, float speed, float seconds)
	{
		// Velocity is overwritten before every step, so the car holds this speed along its heading
		// for about seconds/frameTime steps.
		for (float t = 0; t < seconds; t += Host.frameTime)
		{
			car.rigidbody.velocity = car.transform.forward * speed;
			Host.Step(1);
		}
	}

	[Fact]
	public void IntroFlyThroughRunsUntilAnyKeyThenCameraFollowsPlayerCarWithDamping()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.initialPreviewOnRace = true;
		Host.Play();
		Transform camera = scene.carCamera.transform;
		Host.Run(1);
		// A target root without IRDSCarControllInput means the camera still follows the
		// fly-through object, not a car.
		Assert.Null(scene.carCamera.target.root.GetComponent<IRDSCarControllInput>());
		Vector3 introPosition = camera.position;
		Host.Run(1);
		Assert.Null(scene.carCamera.target.root.GetComponent<IRDSCarControllInput>());
		Assert.True(Vector3.Distance(introPosition, camera.position) > 1);
		// The fly-through object travels along the track, waypoint after waypoint.
		Vector3 flying = scene.carCamera.target.position;
		Assert.True(Mathf.Atan2(flying.z, flying.x) > 0.5f && Mathf.Abs(new Vector2(flying.x, flying.z).magnitude - RaceScene.TrackRadius) < 10);

		Input.SetKey(KeyCode.Space, true);
		Host.Step(1);
		Input.SetKey(KeyCode.Space, false);
		Host.Step(2);
		IRDSCarControllerAI player = Player(scene);
		Assert.Same(player, IRDSStatistics.GetCurrentCar());
		Assert.Same(player.transform, scene.carCamera.target.root);
		// Just after the switch the camera is more than 1 unit off its follow point, and it is
		// within 0.15 only after Run(3), so it must ease in rather than jump.
		Assert.True(FollowError(camera, player.transform, 6, 2) > 1);
		Host.Run(3);
		AssertFollows(camera, player.transform, 6, 2);
	}

	[Fact]
	public void ChangeTargetCyclesEveryCarAndWrapsAroundAndChangeToPlayerCarReturns()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		IRDSCarControllerAI player = Player(scene);
		Assert.Same(player, IRDSStatistics.GetCurrentCar());
		var visited = new List<IRDSCarControllerAI>();
		// Four distinct cars with the player fourth means the cycle is four cars long and wraps
		// round to where it began.
		for (int i = 0; i < 4; i++)
		{
			scene.carCamera.changeTarget();
			visited.Add(IRDSStatistics.GetCurrentCar());
			Assert.Same(visited[i].transform, scene.carCamera.target.root);
		}
		Assert.Equal(4, visited.Distinct().Count());
		Assert.Same(player, visited[3]);

		scene.carCamera.changeTarget();
		IRDSCarControllerAI other = IRDSStatistics.GetCurrentCar();
		// changeTarget(-1) is expected to leave the current car unchanged.
		scene.carCamera.changeTarget(-1);
		Assert.Same(other, IRDSStatistics.GetCurrentCar());
		scene.carCamera.ChangeToPlayerCar();
		Assert.Same(player, IRDSStatistics.GetCurrentCar());
		// With the pilot flag cleared, no car counts as the player, so ChangeToPlayerCar must stay
		// on the car already followed.
		player.GetCarInputs().SetCarPilot(false);
		scene.carCamera.changeTarget();
		scene.carCamera.ChangeToPlayerCar();
		Assert.Same(other, IRDSStatistics.GetCurrentCar());
	}

	[Fact]
	public void ChangeTargetByPositionStepsToNeighbourAndWrapsAtBothEnds()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		IRDSCarControllerAI[] order = scene.statistics.GetAllDrivers();
		Assert.Same(order[0], IRDSStatistics.GetCurrentCar());
		// Stepping back from the first wraps to order[3] and forward from the last wraps to
		// order[0]; each change is read after a step.
		scene.carCamera.changeTargetbyPositionBackwards();
		Host.Step(1);
		Assert.Same(order[3], IRDSStatistics.GetCurrentCar());
		scene.carCamera.changeTargetbyPosition();
		Host.Step(1);
		Assert.Same(order[0], IRDSStatistics.GetCurrentCar());
		scene.carCamera.changeTargetbyPosition();
		Host.Step(1);
		Assert.Same(order[1], IRDSStatistics.GetCurrentCar());
		scene.carCamera.changeTargetbyPositionBackwards();
		Host.Step(1);
		Assert.Same(order[0], IRDSStatistics.GetCurrentCar());
	}

	[Fact]
	public void ChangeViewUsesPreferredViewMountedViewAndFallsBackWhenNextCarLacksTheView()
	{
		RaceScene scene = RaceScene.Build();
		// With this preferred view the player is followed at distance 4 and height 3; the next car
		// falls back to 6 and 2.
		scene.settings.preferredCameraView = "ExteriorViewNear";
		Host.Play();
		IRDSCarControllerAI player = Player(scene);
		IRDSCameraPosition hood = new GameObject("Hood").AddComponent<IRDSCameraPosition>();
		hood.transform.parent = player.transform;
		hood.transform.localPosition = new Vector3(0, 1.2f, 0.5f);
		hood.fieldOfView = 50;
		Transform camera = scene.carCamera.transform;
		Host.Run(3);
		AssertFollows(camera, player.transform, 4, 3);

		// The camera must sit exactly on the mounted view, because Assert.Equal compares these
		// structs through their componentwise Equals, not the tolerant ==.
		scene.carCamera.changeView();
		Host.Step(1);
		Assert.Equal(hood.transform.position, camera.position);
		Assert.Equal(hood.transform.rotation, camera.rotation);
		Assert.Equal(50, scene.carCamera.camera.fieldOfView);

		scene.carCamera.changeTarget();
		Host.Run(3);
		AssertFollows(camera, IRDSStatistics.GetCurrentCar().transform, 6, 2);

		// Changing the view of a car that has no views keeps the target.
		IRDSCarControllInput current = IRDSStatistics.GetCurrentCar().GetCarInputs();
		foreach (IRDSCameraPosition view in current.GetComponentsInChildren<IRDSCameraPosition>())
			Object.Destroy(view.gameObject);
		scene.carCamera.AddOpponent(current); // the camera takes the cars' views again
		Transform target = scene.carCamera.GetTarget();
		// Runs on a background thread joined with a 2 s limit, so a changeView that never finds a
		// view fails the test instead of hanging; the target must stay the same.
		var change = new System.Threading.Thread(() => scene.carCamera.changeView()) { IsBackground = true };
		change.Start();
		Assert.True(change.Join(2000));
		Assert.Same(target, scene.carCamera.GetTarget());
	}

	[Fact]
	public void RoadCameraJumpsToNearestRoadPointLooksAtCarAndZoomsByDistance()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		IRDSCarControllerAI player = Player(scene);
		Transform camera = scene.carCamera.transform;
		Place(player, 11);
		// At waypoint 11 the road camera is expected at Road10, and at waypoint 1 at Road0, facing
		// the car to within 0.001.
		scene.carCamera.ActivateRoadCamera();
		Host.Step(1);
		Assert.Equal(GameObject.Find("Road10").transform.position, camera.position);
		Vector3 toCar = (player.transform.position - camera.position).normalized;
		Assert.InRange(Vector3.Dot(camera.forward, toCar), 0.999f, 1.001f);

		// Setting zoomingDistance to twice the camera-to-car distance is expected to give a field
		// of view of 15 ± 0.5.
		scene.carCamera.zoomingDistance = Mathf.RoundToInt(2 * Vector3.Distance(camera.position, player.transform.position));
		Host.Step(1);
		Assert.InRange(scene.carCamera.camera.fieldOfView, 14.5f, 15.5f);

		Place(player, 1);
		Host.Step(1);
		Assert.Equal(GameObject.Find("Road0").transform.position, camera.position);
		scene.carCamera.DeactivateRoadCamera();
		Host.Run(3);
		AssertFollows(camera, player.transform, 6, 2);
	}

	[Fact]
	public void RemovedOpponentLeavesTargetCycleAndIsAddedBackOnlyOnce()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		IRDSCarControllerAI removed = scene.manager.OpponentsVar.First(c => !c.GetCarInputs().GetCarPilot());
		Assert.True(scene.carCamera.RemoveOpponent(removed.GetCarInputs()));
		Assert.False(scene.carCamera.RemoveOpponent(removed.GetCarInputs()));
		List<IRDSCarControllerAI> cycle = Cycle(scene, 3);
		Assert.Equal(3, cycle.Distinct().Count());
		Assert.DoesNotContain(removed, cycle);

		// A car without a drivetrain is refused, though it has a view for the camera.
		GameObject trailer = new GameObject("Trailer");
		IRDSCarControllInput noDrivetrain = trailer.AddComponent<IRDSCarControllInput>();
		noDrivetrain.enabled = false;
		new GameObject("View").AddComponent<IRDSCameraPosition>().transform.parent = trailer.transform;
		scene.carCamera.AddOpponent(noDrivetrain);
		// Four steps over four distinct cars that end on the start mean the cycle is exactly four
		// long: the removed car is back once and the trailer was not taken.
		scene.carCamera.AddOpponent(removed.GetCarInputs());
		scene.carCamera.AddOpponent(removed.GetCarInputs());
		IRDSCarControllerAI start = IRDSStatistics.GetCurrentCar();
		cycle = Cycle(scene, 4);
		Assert.Equal(4, cycle.Distinct().Count());
		Assert.Contains(removed, cycle);
		Assert.Same(start, cycle[3]);
	}

	static List<IRDSCarControllerAI> Cycle(RaceScene scene, int steps)
	{
		var visited = new List<IRDSCarControllerAI>();
		for (int i = 0; i < steps; i++)
		{
			scene.carCamera.changeTarget();
			visited.Add(IRDSStatistics.GetCurrentCar());
		}
		return visited;
	}

	[Fact]
	public void RaceLineTurnsRedAheadOfCarDrivingFasterThanRecommendedSpeed()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		RunToRaceStart();
		IRDSCarControllerAI player = Player(scene);
		Place(player, 10);
		Drive(player, 45, 0.25f);
		Assert.Equal(Color.red, Tint(scene, 20));
		Assert.Equal(Cyan, Tint(scene, 5));
	}

	[Fact]
	public void RaceLineBuildsOneSegmentPerRacingLinePointOnTheLine()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Step(1);
		// Each child RaceLine{t} carries waypointIndex t, the shared shader, cyan and its own
		// material, since the set of distinct materials must reach the segment count.
		int segments = scene.manager.GetComponent<IRDSWPManager>().GetNumsegments();
		Assert.Equal(segments, scene.raceLine.transform.childCount);
		var materials = new HashSet<Material>();
		var vertices = new List<Vector3>();
		for (int t = 0; t < segments; t++)
		{
			Transform segment = scene.raceLine.transform.Find("RaceLine" + t);
			Assert.Equal(t, segment.GetComponent<IRDSraceLineRendererUpdate>().waypointIndex);
			Assert.Same(scene.raceLine.raceLineShared, segment.renderer.material.shader);
			Assert.Equal(Cyan, segment.renderer.material.GetColor("_Color"));
			materials.Add(segment.renderer.material);
			vertices.AddRange(segment.GetComponent<MeshFilter>().mesh.vertices);
		}
		Assert.Equal(segments, materials.Count);
		// Every vertex must lie within half the width (plus 0.001) of a waypoint raised by
		// lineHeight, and every raised waypoint must have a vertex that close.
		Vector3 lift = Vector3.up * scene.raceLine.lineHeight;
		float halfWidth = scene.raceLine.width / 2 + 0.001f;
		Vector3[] points = IRDSWPManager.waypointsS.Select(w => w.position + lift).ToArray();
		Assert.All(vertices, v => Assert.InRange(points.Min(p => Vector3.Distance(p, v)), 0, halfWidth));
		Assert.All(points, p => Assert.Contains(vertices, v => Vector3.Distance(p, v) <= halfWidth));
	}

	[Fact]
	public void TintIsHalfTheMarginBelowRecommendedSpeedClampedToWhite()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		RunToRaceStart();
		IRDSCarControllerAI player = Player(scene);
		// The speed at which v²/TrackRadius equals 9.81.
		float recommended = Mathf.Sqrt(9.81f * RaceScene.TrackRadius);
		Place(player, 10);
		Drive(player, 37.5f, 0.25f);
		// Tint should be (1, m, m), with m half the shortfall below the recommended speed: 1
		// unit/s below gives (1, 0.5, 0.5), and 2 or more below clamps to white, as the run at 30
		// checks.
		float margin = (recommended - player.GetCarInputs().GetCarSpeed()) / 2;
		Color tint = Tint(scene, 20);
		Assert.Equal(1, tint.r);
		Assert.Equal(margin, tint.g, 3);
		Assert.Equal(margin, tint.b, 3);
		Place(player, 10);
		Drive(player, 30, 0.25f);
		Assert.Equal(Color.white, Tint(scene, 20));
	}

	[Fact]
	public void TintsOnlySegmentsStrictlyAheadAndUnder100WaypointsOnceRaceStarted()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Place(Player(scene), 10);
		Host.Step(1);
		// RaceLine30 gets an index 99 waypoints ahead of the car and RaceLine31 one 100 ahead, to
		// probe the under-100 limit.
		scene.raceLine.transform.Find("RaceLine30").GetComponent<IRDSraceLineRendererUpdate>().waypointIndex = 10 + 99;
		scene.raceLine.transform.Find("RaceLine31").GetComponent<IRDSraceLineRendererUpdate>().waypointIndex = 10 + 100;
		Host.Run(3.3f);
		Assert.False(IRDSStatistics.GetCanRace());
		Assert.All(Enumerable.Range(0, scene.raceLine.transform.childCount), t => Assert.Equal(Cyan, Tint(scene, t)));
		RunToRaceStart();
		Host.Run(0.25f);
		Assert.Equal(10, Player(scene).GetCurrentWaypointS());
		// With the car at waypoint 10, segments 0, 8, the car's own 10 and the 100-ahead 31 stay
		// cyan, while 11, 40 and the 99-ahead 30 are tinted white.
		Assert.All(new[] { 0, 8, 10, 31 }, t => Assert.Equal(Cyan, Tint(scene, t)));
		Assert.All(new[] { 9, 11, 30, 40 }, t => Assert.Equal(Color.white, Tint(scene, t)));
	}
}
