/*
 * Tests the race HUD and the car's sounds on the same RaceScene and Host harness. Each test builds
 * the scene, edits prefab, settings or statistics before Host.Play, drives it through keys and
 * buttons, then reads back GUIText, GUITexture and AudioSource state. The helpers find a car, hold
 * a key for one frame, skip the intro and countdown, teleport a car onto the racing line by
 * waypoint count, collect the standings lines, and record the countdown texts. Lap tests move a
 * car forward four waypoints per frame so that every waypoint on the lap registers in order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Sound = IRDSSoundController;

public class HudAndSoundTests
{
	/// <summary>
	/// With no name this returns the player-piloted car; otherwise it matches answersName. First
	/// throws if no car matches.
	/// </summary>
	static IRDSCarControllerAI Car(RaceScene scene, string name = null) =>
		scene.manager.OpponentsVar.First(c => name == null ? c.GetCarInputs().GetCarPilot() : c.answersName == name);

	/// <summary>
	/// Creates a one-second mono clip at 44100 Hz, which gives the sound code a clip to play.
	/// </summary>
	static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

	static void Press(KeyCode key)
	{
		// The key stays down for exactly one frame and is released afterwards, so held-key logic
		// never sees it again.
		Input.SetKey(key, true);
		Host.Step(1);
		Input.SetKey(key, false);
	}

	// Any key ends the camera's intro; the countdown then ends 3.5 s later with "Race!".
	static void StartRace()
	{
		Press(KeyCode.Return);
		// Four seconds covers the 3.5 s countdown with margin.
		Host.Run(4);
	}

	// Puts the car on the racing line that many waypoints past the start line, moving at speed.
	static void Place(IRDSCarControllerAI car, float waypoints, float speed = 0)
	{
		// One full circle of angle spans RaceScene.Waypoints waypoints, so Waypoints / 4 puts a
		// car a quarter of a lap past the start line.
		float angle = waypoints * 2 * Mathf.PI / RaceScene.Waypoints;
		car.transform.position = RaceScene.TrackPoint(angle, 0, 0.5f);
		car.transform.rotation = RaceScene.TrackRotation(angle);
		// A negative speed drives the car backwards along the track.
		car.rigidbody.velocity = car.transform.forward * speed;
	}

	/// <summary>
	/// Standings lines are the GUIText children whose names start with "Driver#", sorted by name so
	/// that index 0 is the first line.
	/// </summary>
	static GUIText[] Standings(RaceScene scene) => scene.statistics.GetComponentsInChildren<GUIText>()
		.Where(t => t.name.StartsWith("Driver#")).OrderBy(t => t.name).ToArray();

	// The distinct texts the countdown shows over 4 s after the intro is skipped.
	static List<string> CountdownTexts(RaceScene scene)
	{
		Press(KeyCode.Return);
		List<string> shown = new List<string>();
		// 200 frames cover the roughly 4 s the countdown needs after the intro is skipped.
		for (int i = 0; i < 200; i++)
		{
			Host.Step(1);
			GUIText info = scene.carCamera.infoText;
			// A text is recorded only while shown and only when it differs from the last one
			// recorded, so repeated frames collapse into one entry.
			if (info.enabled && shown.LastOrDefault() != info.text)
			{
				shown.Add(info.text);
			}
		}
		return shown;
	}

	[Fact]
	public void CountdownFontScalesWithTheSmallerScreenSide()
	{
		RaceScene scene = RaceScene.Build();
		// At 1920 × 1080 the smaller side is 1080, and the font size derived from it is 43.
		Screen.SetResolution(1920, 1080, false);
		GUIText text = scene.counter.GetComponent<GUIText>();
		// The text is disabled before play so that the assertion proves Start enables it again.
		text.enabled = false;
		Host.Play();
		Host.Step(1);
		Assert.True(text.enabled);
		Assert.Equal(43, text.fontSize);
	}

	[Fact]
	public void CountdownObjectIsHiddenWithoutCountdown()
	{
		RaceScene scene = RaceScene.Build();
		scene.counter.doCountDown = false;
		Host.Play();
		Host.Step(1);
		// With no countdown, the text is disabled and the whole counter object is deactivated.
		Assert.False(scene.counter.GetComponent<GUIText>().enabled);
		Assert.False(scene.counter.gameObject.activeSelf);
	}

	[Fact]
	public void EngineAndTurboSoundsFollowRpmAndThrottle()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		IRDSCarControllerAI car = Car(scene);
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(3);
		Sound sound = car.GetComponent<Sound>();
		IRDSDrivetrain engine = car.GetCarInputs().GetDrivetrain();
		float ratio = engine.RPM / engine.maxRPM;
		// The run must reach half the maximum rpm or more before the formulas are checked.
		Assert.InRange(ratio, 0.5f, 2f);
		// For example, a ratio of 0.8 gives engine pitch 1.54 and volume 0.88, turbo pitch 0.9,
		// and turbo volume 0.8 at full throttle.
		Assert.Equal(0.5f + 1.3f * ratio, sound.GetEngineSource().pitch, 3);
		Assert.Equal(Mathf.Clamp01(0.4f + 0.6f * ratio), sound.GetEngineSource().volume, 3);
		Assert.Equal(0.5f + 0.5f * ratio, sound.GetTurboSource().pitch, 3);
		Assert.Equal(Mathf.Clamp01(0.2f + 0.6f * engine.throttlePos), sound.GetTurboSource().volume, 3);
	}

	[Fact]
	public void WindAndBrakeSoundsFollowSpeedAndBrake()
	{
		RaceScene scene = RaceScene.Build();
		// ABS is disabled so that the brake input stays at exactly 1 while braking.
		scene.settings.enableABS = false;
		Sound prefab = scene.carPrefab.GetComponent<Sound>();
		prefab.wind = Clip("wind");
		prefab.breakSound = Clip("brake");
		Host.Play();
		IRDSCarControllInput car = Car(scene).GetCarInputs();
		Sound sound = car.GetComponent<Sound>();
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(4);
		Input.SetKey(KeyCode.UpArrow, false);
		Input.SetKey(KeyCode.DownArrow, true);
		Host.Run(1.5f);
		float ratio = car.GetCarSpeed() / car.GetTopSpeed();
		Assert.Equal(1f, car.GetBrakeInput());
		Assert.InRange(car.GetCarSpeed(), 1f, 100f);
		// The wind volume equals speed over top speed. A ratio of 0.1 gives wind pitch 0.63 and
		// brake volume 0.28.
		Assert.Equal(ratio, sound.windSource.volume, 4);
		Assert.Equal(0.5f + 1.3f * ratio, sound.windSource.pitch, 4);
		Assert.Equal(0.2f + 0.8f * ratio, sound.breakSoundSource.volume, 4);
	}

	[Fact]
	public void PauseSilencesTheCarButKeepsTheSirenThatItsKeyTurnedOn()
	{
		RaceScene scene = RaceScene.Build();
		scene.carPrefab.GetComponent<Sound>().policeSiren = Clip("siren");
		Host.Play();
		Sound sound = Car(scene).GetComponent<Sound>();
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(2);
		// E turns the siren on; one further step lets the engine volume update.
		Press(KeyCode.E);
		Host.Step(1);
		Assert.True(sound.GetEngineSource().volume > 0.4f);
		// A time scale of 0 silences the engine and turbo but leaves the siren at full volume.
		Time.timeScale = 0;
		Host.Step(1);
		Assert.Equal(0f, sound.GetEngineSource().volume);
		Assert.Equal(0f, sound.GetTurboSource().volume);
		Assert.Equal(1f, sound.policeSirenSource.volume);
	}

	[Fact]
	public void CrashPicksTheClipByForceAndIgnoresCrashesWithinTheClipLength()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Host.Run(1.5f);
		Sound sound = Car(scene).GetComponent<Sound>();
		// A force of 0.5 picks the "crash" clip and sets the volume equal to the force.
		sound.Crash(0.5f);
		Assert.Equal("crash", sound.GetCrashSource().clip.name);
		Assert.Equal(0.5f, sound.GetCrashSource().volume, 4);
		Host.Run(0.5f);
		// Half a second later, a force 1 crash is ignored and the clip stays "crash".
		sound.Crash(1f);
		Assert.Equal("crash", sound.GetCrashSource().clip.name);
		Host.Run(0.6f);
		// After a further 0.6 s, a crash of 0.95 switches to "crashHigh" at volume 0.975.
		sound.Crash(0.95f);
		Assert.Equal("crashHigh", sound.GetCrashSource().clip.name);
		Assert.Equal(0.975f, sound.GetCrashSource().volume, 4);
	}

	[Fact]
	public void BackFireVolumeFollowsRpmAndTorqueAndIgnoresCallsWithinTheClipLength()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		IRDSCarControllerAI car = Car(scene);
		Sound sound = car.GetComponent<Sound>();
		IRDSDrivetrain engine = car.GetCarInputs().GetDrivetrain();
		Input.SetKey(KeyCode.UpArrow, true);
		Host.Run(2);
		sound.BackFire();
		// The volume is 0.5 × rpm / maxRPM plus 0.1 × torque / maxTorque, clamped to 0–1.
		float expected = Mathf.Clamp01(0.5f * engine.RPM / engine.maxRPM + 0.1f * engine.engineTorque / engine.maxTorque);
		Assert.Equal(expected, sound.GetBackFireSource().volume, 4);
		Host.Run(0.5f);
		// A second call inside the clip length leaves the volume unchanged even though rpm and
		// torque have moved on.
		sound.BackFire();
		Assert.Equal(expected, sound.GetBackFireSource().volume, 4);
	}

	[Fact]
	public void GearSoundPlaysOnShiftsAfterTheFirstSecond()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.automaticGearShifting = false;
		Host.Play();
		Host.Run(0.5f);
		AudioSource gears = Car(scene).GetComponent<Sound>().GetGearsSource();
		// This shift happens within the first second of play and makes no sound; the next one, a
		// second later, plays at volume 1.
		Press(KeyCode.A);
		Host.Step(1);
		Assert.False(gears.isPlaying);
		Host.Run(1);
		Press(KeyCode.A);
		Host.Step(1);
		Assert.True(gears.isPlaying);
		Assert.Equal(1f, gears.volume);
	}

	[Fact]
	public void TyreBumpsPlayWhenTheCarLands()
	{
		RaceScene scene = RaceScene.Build();
		scene.carPrefab.GetComponent<Sound>().tireBump = Clip("bump");
		Host.Play();
		IRDSCarControllerAI car = Car(scene);
		Host.Run(2);
		Sound sound = car.GetComponent<Sound>();
		// Lifting the car 0.2 makes it drop and land on its tyres.
		car.transform.position += Vector3.up * 0.2f;
		float dropped = Time.time;
		Host.Run(1);
		// Every tyre's last bump time must fall after the drop began.
		Assert.All(sound.lastTireBumpTime, t => Assert.True(t > dropped));
		// A landing from 0.2 m compresses the springs at 6-7 per second: volume ratio / 10.
		Assert.All(sound.GetTireBumpSource(), s => Assert.InRange(s.volume, 0.6f, 0.7f));
	}

	[Fact]
	public void ExtraClipsPlayByButtonAndByEvent()
	{
		RaceScene scene = RaceScene.Build();
		// The order matters: the test reads the clips back by index 0 to 4.
		scene.carPrefab.GetComponent<Sound>().extraAudioClips = new List<Sound.IRDSAudioClips>
		{
			new Sound.IRDSAudioClips { audio = Clip("horn"), loop = true, volume = 0.7f, onOffManualCtrl = true, onOffInput = "Horn", events = new List<Sound.IRDSAudioEvents> { Sound.IRDSAudioEvents.None } },
			new Sound.IRDSAudioClips { audio = Clip("bang"), isTimeInterval = true, events = new List<Sound.IRDSAudioEvents> { Sound.IRDSAudioEvents.Crash } },
			new Sound.IRDSAudioClips { audio = Clip("win"), isTimeInterval = true, events = new List<Sound.IRDSAudioEvents> { Sound.IRDSAudioEvents.WinningRace } },
			new Sound.IRDSAudioClips { audio = Clip("rpm"), volOpt = Sound.IRDSAudioVolumeOptions.RpmDependent, events = new List<Sound.IRDSAudioEvents> { Sound.IRDSAudioEvents.None } },
			new Sound.IRDSAudioClips { audio = Clip("speed"), volOpt = Sound.IRDSAudioVolumeOptions.SpeedDependent, events = new List<Sound.IRDSAudioEvents> { Sound.IRDSAudioEvents.None } },
		};
		Host.Play();
		IRDSCarControllerAI player = Car(scene);
		Sound sound = player.GetComponent<Sound>();
		Sound.IRDSAudioClips horn = sound.extraAudioClips[0], bang = sound.extraAudioClips[1], win = sound.extraAudioClips[2];
		Host.Run(1.5f);
		Input.SetButton("Horn", true);
		Host.Step(1);
		Assert.True(horn.source.isPlaying);
		Assert.Equal(0.7f, horn.source.volume, 4);
		Input.SetButton("Horn", false);
		Host.Step(1);
		Assert.False(horn.source.isPlaying);
		// The crash clip has never played, so lastTimePlayed is still 0.
		Assert.Equal(0f, bang.lastTimePlayed);
		sound.Crash(0.5f);
		Host.Step(1);
		float played = Time.time;
		Host.Step(5);
		// The crash plays "bang" on the next step; five more steps do not restamp lastTimePlayed.
		Assert.Equal(played, bang.lastTimePlayed);
		// Over the finish of the last lap in first place.
		StartRace();
		// Moving the car four waypoints per frame over 2 × Waypoints completes both laps of the
		// race.
		for (int w = 4; w <= 2 * RaceScene.Waypoints; w += 4)
		{
			Place(player, w);
			Host.Step(1);
		}
		Host.Run(0.3f);
		Assert.True(player.GetEndRace());
		Assert.True(win.lastTimePlayed > played);
		// The master volume scales the whole of the rpm and speed dependent volumes.
		sound.masterVolume = 0.5f;
		player.rigidbody.velocity = player.transform.forward * 10;
		Host.Step(1);
		IRDSDrivetrain engine = player.GetCarInputs().GetDrivetrain();
		// At master volume 0.5, the rpm clip's volume is 0.5 × (1 + rpm / maxRPM) and the speed
		// clip's is 0.5 × (1 + speed / 100); a speed of 10 gives 0.55.
		Assert.Equal(0.5f * (1 + engine.RPM / engine.maxRPM), sound.extraAudioClips[3].source.volume, 4);
		Assert.Equal(0.5f * (1 + player.GetCarInputs().GetCarSpeed() / 100), sound.extraAudioClips[4].source.volume, 4);
	}

	[Fact]
	public void CountdownThenRaceShowsPositionLapAndLapTime()
	{
		RaceScene scene = RaceScene.Build();
		Host.Play();
		Assert.Equal(new[] { "3", "2", "1", "Race!" }, CountdownTexts(scene));
		// Four cars and two laps appear in the labels.
		Assert.Equal("1/4", scene.statistics.positionLabel.text);
		Assert.Equal("1/2", scene.statistics.carLapLabel.text);
		Assert.Matches(@"^Lap time: 00:00:\d\d\d$", scene.statistics.lapTimeLabel.text);
		Assert.StartsWith("1.  Player", Standings(scene)[0].text);
		// Removing a car that the HUD no longer lists keeps one standings line per car.
		IRDSCarControllerAI anna = Car(scene, "Anna");
		// RemoveOpponent returns true only the first time; a second call with the same car returns
		// false.
		Assert.True(scene.statistics.RemoveOpponent(anna));
		Assert.False(scene.statistics.RemoveOpponent(anna));
		Host.Step(1);
		Assert.Equal(3, Standings(scene).Length);
	}

	[Fact]
	public void CountdownCountsUpWhenNotReversedAndHidesTheGoText()
	{
		RaceScene scene = RaceScene.Build();
		// Counting up from 1 to a start time of 2 shows "1", "2", then "Race!", after which the
		// info text is hidden.
		scene.statistics.reverseCountDown = false;
		scene.statistics.startCounterTime = 2;
		Host.Play();
		Assert.Equal(new[] { "1", "2", "Race!" }, CountdownTexts(scene));
		Assert.False(scene.carCamera.infoText.enabled);
	}

	[Fact]
	public void LapsAdvanceAfterEachCircuitAndFinalStandingsFollowTheLastLap()
	{
		RaceScene scene = RaceScene.Build();
		scene.statistics.showDriverLapTimeEndStats = true;
		Host.Play();
		StartRace();
		IRDSCarControllerAI player = Car(scene);
		// Carla is three waypoints ahead, so the player shows as second.
		Place(Car(scene, "Carla"), 3);
		Host.Run(0.3f);
		Assert.Equal("2/4", scene.statistics.positionLabel.text);
		Assert.Equal(new[] { "1.  Carla", "2.  Player" }, Standings(scene).Take(2).Select(t => t.text));
		// One lap of four-waypoint steps puts the player on lap 2/2 and in the lead.
		for (int w = 4; w <= RaceScene.Waypoints; w += 4)
		{
			Place(player, w);
			Host.Step(1);
		}
		Host.Run(0.3f);
		Assert.Equal("2/2", scene.statistics.carLapLabel.text);
		Assert.Equal("1/4", scene.statistics.positionLabel.text);
		for (int w = RaceScene.Waypoints + 4; w <= 2 * RaceScene.Waypoints; w += 4)
		{
			Place(player, w);
			Host.Step(1);
		}
		Host.Run(0.3f);
		Assert.True(player.GetEndRace());
		Assert.Equal("2/2", scene.statistics.carLapLabel.text);
		GUIText[] lines = Standings(scene);
		Assert.Matches(@"^1\.  Player  00:\d\d:\d+$", lines[0].text);
		// Cars that have not finished show "..." in place of a time.
		Assert.All(lines.Skip(1), line => Assert.EndsWith("...", line.text));
	}

	[Theory]
	[InlineData(IRDSManager.RaceModes.Laps, "Anna")]
	[InlineData(IRDSManager.RaceModes.LastManStanding, "Player")]
	public void FinishedCarsRankByTotalTimeExceptInLastManStanding(IRDSManager.RaceModes mode, string winner)
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.raceModes = mode;
		Host.Play();
		StartRace();
		IRDSCarControllerAI player = Car(scene), anna = Car(scene, "Anna");
		// Anna finishes first; the player finishes later but ends further on.
		int lap = RaceScene.Waypoints / 4;
		for (int k = 1; k <= 3 * lap + 3; k++)
		{
			Place(anna, 4 * Mathf.Min(k, 3 * lap + 1));
			Place(player, 4 * (k - 1));
			Host.Step(1);
		}
		Host.Run(0.3f);
		Assert.True(anna.GetEndRace() && player.GetEndRace());
		Assert.StartsWith("1.  " + winner, Standings(scene)[0].text);
	}

	[Fact]
	public void SpeedTrapRanksByPointsThenByPosition()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.raceModes = IRDSManager.RaceModes.SpeedTrap;
		Host.Play();
		StartRace();
		// Carla and Bruno lead on points; the player and Anna, both on 0, keep their race order.
		Car(scene, "Carla").speedTrapPoints = 8;
		Car(scene, "Bruno").speedTrapPoints = 5;
		Host.Run(0.3f);
		Assert.Equal(new[] { "1.  Carla", "2.  Bruno", "3.  Player", "4.  Anna" }, Standings(scene).Select(t => t.text));
		Assert.Equal("3/4", scene.statistics.positionLabel.text);
	}

	[Fact]
	public void CheckPointTimerLabelShowsTheTimeLeftOnceCheckPointsStart()
	{
		RaceScene scene = RaceScene.Build();
		scene.settings.raceModes = IRDSManager.RaceModes.CheckPoints;
		GUIText label = new GameObject("Label").AddComponent<GUIText>();
		scene.statistics.newLabels = new[] { new IRDSStatistics.IRDSLabels { guitext = label, displayCheckPointTimer = true } };
		Host.Play();
		StartRace();
		IRDSCarControllerAI player = Car(scene);
		player.checkPointTimeLeft = 75.5f;
		// The label stays hidden until checkPointStartTime is set.
		Host.Step(1);
		Assert.False(label.enabled);
		scene.manager.checkPointStartTime = Time.time;
		Host.Step(1);
		Assert.True(label.enabled);
		// 75.5 s shows as 01:15:500.
		Assert.Equal("01:15:500", label.text);
		player.checkPointTimeLeft = 3725.5f;
		Host.Step(1);
		// 3725.5 s is 1 h 2 min 5.5 s, shown with a further leading field.
		Assert.Equal("00:01:02:05:500", label.text);
	}

	[Fact]
	public void WrongWayShowsItsLabelAndTextureOnlyWhileDrivingBackwards()
	{
		RaceScene scene = RaceScene.Build();
		GUIText label = new GameObject("Label").AddComponent<GUIText>();
		GUITexture texture = new GameObject("Texture").AddComponent<GUITexture>();
		scene.statistics.newLabels = new[] { new IRDSStatistics.IRDSLabels { guitext = label, displayOnWrangway = true } };
		scene.statistics.newTextures = new[] { new IRDSStatistics.IRDSTextures { guiTexture = texture, displayOnWrangway = true } };
		Host.Play();
		StartRace();
		IRDSCarControllerAI player = Car(scene);
		// The car faces along the track; 10 drives it forwards and −10 backwards, and each state
		// is held for two steps.
		Place(player, 2, 10);
		Host.Step(2);
		Assert.False(label.enabled || texture.enabled);
		Place(player, 2, -10);
		Host.Step(2);
		Assert.True(label.enabled && texture.enabled);
		Place(player, 2, 10);
		Host.Step(2);
		Assert.False(label.enabled || texture.enabled);
	}

	[Fact]
	public void MinimapIconsSitAtTheCarsPlaceOnTheMap()
	{
		RaceScene scene = RaceScene.Build();
		IRDSStatistics hud = scene.statistics;
		hud.terrainSize = new Vector2(600, 600);
		// The terrain is 600 × 600 and the texture size is zeroed so that only the scale places
		// the icons.
		hud.guiTextureWidth = hud.guiTextureHeight = 0;
		hud.spot = new Texture2D(4, 4);
		hud.spot2 = new Texture2D(4, 4);
		Host.Play();
		StartRace();
		for (int i = 0; i < 15; i++)
		{
			// Fifteen frames hold the player a quarter lap in.
			Place(Car(scene), RaceScene.Waypoints / 4);
			Host.Step(1);
		}
		// Pixel positions scale with screen width over 1500.
		float scale = Screen.width / 1500f;
		GUITexture[] icons = Standings(scene).Select(t => t.GetComponent<GUITexture>()).ToArray();
		Rect icon = icons[0].pixelInset;
		Assert.Equal(-5 * scale, icon.x, 2);
		Assert.Equal(45 * scale, icon.y, 2);
		// The first standings icon uses spot2; every other icon uses spot.
		Assert.Same(hud.spot2, icons[0].texture);
		Assert.All(icons.Skip(1), i => Assert.Same(hud.spot, i.texture));
	}
}
