/*
 * Builds the race field when the scene starts, and keeps it up to date during the race. Awake
 * copies the scene's IRDSLevelLoadVariables into a new CurrentLevelSettings object and settles the
 * race mode and lap count. It then gathers candidate cars (prefabs from Resources folders and
 * lists, or path strings when preloading is on), trims maxCars to the room available and asks
 * GetOtherPlayersPositions for one grid slot per car. Players and then AI cars are instantiated on
 * the slot transforms under FO and registered with IRDSManager. The public Add, Register and
 * Remove methods share pitNumber, playerCounts, lastGridPosition and usedGridPosition with Awake,
 * so AddNewCar finds free slots only through the flags Awake sized.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Expects IRDSWPManager on the same GameObject and IRDSManager on the root. IRDSStatistics and
/// IRDSCarCamera are looked up among the root's children. Awake also needs a GameObject named
/// "RacingLine" in the scene.
/// </summary>
public class IRDSPlaceCars : MonoBehaviour
{

	/// <summary>
	/// Upper bound on cars placed by Awake. Awake lowers it step by step: to carsDrivers, to free
	/// pits, to grid slots, to driver names and to the AI count. Its final value is the number of
	/// iterations of the placement loop.
	/// </summary>
	public int maxCars = 100;
	/// <summary>
	/// Awake and AddNewCar read the transforms returned by FO.GetComponentsInChildren as grid
	/// slots. Unity puts FO's own transform first, so slot n is read at index n + 1 and there are
	/// Length - 1 slots.
	/// </summary>
	public Transform FO;
	/// <summary>
	/// Points at the copy made in Awake. The public Add methods fall back to FindObjectOfType when
	/// it is null, and that returns whichever IRDSLevelLoadVariables instance Unity finds first.
	/// </summary>
	IRDSLevelLoadVariables levelSettings;
	GameObject CurrentLevelSettings;
	/// <summary>
	/// Next pit index handed to a car. It is incremented once per placed or added car and
	/// decremented by a successful RemoveCar. When wayPointsScript.draggingDC is true, Awake starts
	/// it from wayPointsScript.pitNumber.
	/// </summary>
	public int pitNumber;
	/// <summary>
	/// After Awake it holds the last loop index. AddNewCar recomputes it as the first free slot
	/// before placing a car.
	/// </summary>
	public int lastGridPosition;
	/// <summary>
	/// Index of the next player car. In Awake it selects the player branch while carCounts equals
	/// it and is then capped at playersCount - 1. AddNewPlayerCar assigns it as playerNumber and
	/// then increments it.
	/// </summary>
	public int playerCounts;
	/// <summary>
	/// One flag per grid slot, true once a car occupies that slot. RemoveCar clears a car's slot
	/// through its myGridPosition.
	/// </summary>
	public bool[] usedGridPosition;
	/// <summary>
	/// Filled from levelSettings.driversNames. Its count caps maxCars, and it is indexed by
	/// initCounts for AI names.
	/// </summary>
	List<string> driverNames = new List<string>();

	void Awake()
	{

		// Read for waypoints, pit data, cop mode and DNF layers. It is taken from this GameObject,
		// not from the root.
		IRDSWPManager wayPointsScript = GetComponent<IRDSWPManager>();


		// Snapshot of cars already in the scene before any are spawned. They are appended to the
		// manager at the end of Awake, after the cars created here.
		IRDSCarControllerAI[] tempOpponentsCars = FindObjectsOfType(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];

		//Create level settings object

		IRDSLevelLoadVariables lva = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		// lva was found before this object is created, so the search cannot return the new, empty
		// copy. Every later change in Awake goes to the copy, not to lva.
		CurrentLevelSettings = new GameObject();
		CurrentLevelSettings.AddComponent<IRDSLevelLoadVariables>();
		CurrentLevelSettings.name = "CurrentLevelSettings";
		levelSettings = CurrentLevelSettings.GetComponent<IRDSLevelLoadVariables>();


		// For array and list fields only the reference is assigned, so the copy and lva share
		// those collections and any change to their contents.
		levelSettings.carAiColors = lva.carAiColors;
		levelSettings.controlDigital = lva.controlDigital;
		levelSettings.laps = lva.laps;
		levelSettings.levelOfAICarsMax = lva.levelOfAICarsMax;
		levelSettings.levelOfAICarsMin = lva.levelOfAICarsMin;
		levelSettings.numberOfAiCars = lva.numberOfAiCars;
		levelSettings.preferredCameraView = lva.preferredCameraView;
		levelSettings.selectedCar = lva.selectedCar;
		levelSettings.selectedCarColor = lva.selectedCarColor;
		levelSettings.trackToRace = lva.trackToRace;
		levelSettings.AIcarDemo = lva.AIcarDemo;
		levelSettings.carShader = lva.carShader;
		levelSettings.playerName = lva.playerName;
		levelSettings.driversNames = lva.driversNames;
		levelSettings.driverSettings = lva.driverSettings;
		levelSettings.randomAIDrivers = lva.randomAIDrivers;
		levelSettings.carsFolders = lva.carsFolders;
		levelSettings.assignCarsToAIDrivers = lva.assignCarsToAIDrivers;
		levelSettings.carsDrivers = lva.carsDrivers;
		levelSettings.respwanActive = lva.respwanActive;
		levelSettings.respawnTime = lva.respawnTime;
		levelSettings.unstuckTime = lva.unstuckTime;
		levelSettings.respawnAtWP = lva.respawnAtWP;

		levelSettings.automaticGearShifting = lva.automaticGearShifting;
		levelSettings.controlAsigments = lva.controlAsigments;
		levelSettings.shaderColorPropertyName = lva.shaderColorPropertyName;
		levelSettings.initialPreviewOnRace = lva.initialPreviewOnRace;
		// The initial camera view is pushed to IRDSCarCamera through a static call as soon as the
		// value is copied.
		IRDSCarCamera.SetInitialView(levelSettings.initialPreviewOnRace);

		levelSettings.threeWideStyle = lva.threeWideStyle;
		levelSettings.automaticClutch = lva.automaticClutch;
		levelSettings.startEngineOnStart = lva.startEngineOnStart;
		levelSettings.fuelComsumptionMultiplier = lva.fuelComsumptionMultiplier;
		levelSettings.pitsAutoPilot = lva.pitsAutoPilot;
		levelSettings.disableDamage = lva.disableDamage;
		levelSettings.otherPlayers = lva.otherPlayers;
		levelSettings.autoBrake = lva.autoBrake;
		levelSettings.autoThrottle = lva.autoThrottle;
		levelSettings.autoSteering = lva.autoSteering;
		levelSettings.activateNitro = lva.activateNitro;
		levelSettings.activateCopMode = lva.activateCopMode;
		levelSettings.copCarsFolders = lva.copCarsFolders;
		levelSettings.useRandomCopCarsColors = lva.useRandomCopCarsColors;

		levelSettings.numberOfCops = lva.numberOfCops;
		levelSettings.agresivenessMultiplier = lva.agresivenessMultiplier;
		levelSettings.copBrakeRange = lva.copBrakeRange;
		levelSettings.copPatrolSpeed = lva.copPatrolSpeed;
		levelSettings.dontAddCops = lva.dontAddCops;
		levelSettings.spawnCopsAtRandomPos = lva.spawnCopsAtRandomPos;
		levelSettings.randomGrid = lva.randomGrid;
		levelSettings.randomGridAI = lva.randomGridAI;
		levelSettings.gridPosNumber = lva.gridPosNumber;
		levelSettings.imACop = lva.imACop;
		levelSettings.initialViewSpeed = lva.initialViewSpeed;
		levelSettings.copLockOnDistance = lva.copLockOnDistance;
		levelSettings.raceModes = lva.raceModes;
		levelSettings.lastManStandingIsByTime = lva.lastManStandingIsByTime;
		levelSettings.lastManStandingCounterTime = lva.lastManStandingCounterTime;
		levelSettings.flag = lva.flag;
		levelSettings.flagByWaypoint = lva.flagByWaypoint;
		levelSettings.flagInitialPosition = lva.flagInitialPosition;
		levelSettings.flagInitialWaypoint = lva.flagInitialWaypoint;
		levelSettings.flagRotation = lva.flagRotation;
		levelSettings.enableABS = lva.enableABS;
		levelSettings.abs = lva.abs;
		levelSettings.enableESC = lva.enableESC;
		levelSettings.esc = lva.esc;
		levelSettings.enableSteerHelp = lva.enableSteerHelp;
		levelSettings.steerHelp = lva.steerHelp;
		levelSettings.enableTCL = lva.enableTCL;
		levelSettings.tcl = lva.tcl;
		levelSettings.tclMinSpd = lva.tclMinSpd;

		levelSettings.activateNitroForAI = lva.activateNitroForAI;
		levelSettings.activateNitroForPlayers = lva.activateNitroForPlayers;

		levelSettings.CarsForRace = lva.CarsForRace;
		levelSettings.copsForRace = lva.copsForRace;

		levelSettings.enableDAC = lva.enableDAC;
		levelSettings.driverNameslabel = lva.driverNameslabel;
		levelSettings.labelOffset = lva.labelOffset;
		levelSettings.addDriverNamesOnTopOfCars = lva.addDriverNamesOnTopOfCars;
		levelSettings.lapCounterWidth = lva.lapCounterWidth;

		levelSettings.uniquePlayersCars = lva.uniquePlayersCars;
		levelSettings.alwaysRespawnPlayers = lva.alwaysRespawnPlayers;
		levelSettings.alwaysRespawnAI = lva.alwaysRespawnAI;
		levelSettings.respawnSpeed = lva.respawnSpeed;
		levelSettings.overrideNitroInputAI = lva.overrideNitroInputAI;
		levelSettings.overrideNitroInputPlayer = lva.overrideNitroInputPlayer;

		levelSettings.dnfLayer = lva.dnfLayer;
		levelSettings.dnfCarsOnOtherLayer = lva.dnfCarsOnOtherLayer;
		levelSettings.instantiateCarsManually = lva.instantiateCarsManually;
		levelSettings.respawnHeight = lva.respawnHeight;

		levelSettings.preloadCarsEnabled = lva.preloadCarsEnabled;
		levelSettings.preloadedCarsPath = lva.preloadedCarsPath;
		levelSettings.preloadedCopsCarsPath = lva.preloadedCopsCarsPath;


		// Gives the waypoint manager the DNF layer settings.
		wayPointsScript.dnfCarsOnOtherLayer = levelSettings.dnfCarsOnOtherLayer;
		wayPointsScript.dnfLayer = levelSettings.dnfLayer;
		IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();

		// The manager gets the race mode now. The sprint fallback further down writes it again if
		// the mode changes.
		raceManager.raceModes = levelSettings.raceModes;
		raceManager.lastManStandingIsByTime = levelSettings.lastManStandingIsByTime;
		raceManager.lastManStandingCounterTime = levelSettings.lastManStandingCounterTime;

		// Path-string lists used only when preloadCarsEnabled is set. Cops come from
		// preloadedCopsCarsPath.
		List<string> copCarsList = new List<string>();
		CreateCarsList(ref copCarsList, levelSettings.preloadedCopsCarsPath);

		// AI draw from racingCarsList, and uniquePlayersCars removes the players' picks from it.
		// carsList is built from the same paths but stays whole, so players' selected cars are
		// still found there.
		List<string> racingCarsList = new List<string>();
		CreateCarsList(ref racingCarsList, levelSettings.preloadedCarsPath);

		List<string> carsList = new List<string>();
		CreateCarsList(ref carsList, levelSettings.preloadedCarsPath);



		//CAPTURE THE FLAG MODE INITIALIZE VARIABLES
		if (levelSettings.raceModes == IRDSManager.RaceModes.CaptureTheFlag) {
			// Capture the flag runs on cop mode. The cop sources are replaced by the racing car
			// folders and prefabs, every AI slot becomes a cop, and the main player is marked as a
			// cop.
			levelSettings.activateCopMode = true;
			levelSettings.copCarsFolders = levelSettings.carsFolders;
			levelSettings.copsForRace = levelSettings.CarsForRace;
			levelSettings.copPatrolSpeed = float.MaxValue;
			levelSettings.dontAddCops = false;
			levelSettings.numberOfCops = levelSettings.numberOfAiCars;
			levelSettings.imACop = true;

			// Marks each other player as a cop as well.
			for (int i = 0; i < levelSettings.otherPlayers.Length; i++) {
				levelSettings.otherPlayers [i].imACop = true;
			}



			// The flag spawns at waypoint flagInitialWaypoint, raised by half its height so it
			// rests on the waypoint. ObjectSize measures levelSettings.flag itself, and it first
			// sets that object's rotation to identity and its position to zero.
			GameObject flagGO = Instantiate (levelSettings.flag, wayPointsScript.waypointsSerialized [levelSettings.flagInitialWaypoint].position + new Vector3 (0, ObjectSize (levelSettings.flag).y / 2, 0), wayPointsScript.waypointsSerialized [levelSettings.flagInitialWaypoint].rotation) as GameObject;

			// The flag needs an IRDSCarControllerAI so it can be put in OpponentsVar. One is added
			// when the prefab has none.
			IRDSCarControllerAI flag = flagGO.GetComponent<IRDSCarControllerAI> ();

			if (flag == null) {
				flag = flagGO.AddComponent<IRDSCarControllerAI> ();
			}

			flag.hitObject = true;

			// The flag is registered before any car, so it is the first entry of OpponentsVar.
			raceManager.OpponentsVar.Add (flag);
		
		
		}

		//Load Driver Names
		for (int i = 0; i < levelSettings.driversNames.Length; i++) {
			// The names are copied into a list so their count can be compared with maxCars below.
			driverNames.Add (levelSettings.driversNames [i]);
		}


		IRDSStatistics stadistics = transform.root.GetComponentInChildren<IRDSStatistics> ();


		// Lap-based modes keep the configured laps only when wayPointsScript.GR is true. Every
		// other case falls to the else branch with one lap.
		if (levelSettings.raceModes != IRDSManager.RaceModes.Sprint && wayPointsScript.GR) {
			stadistics.laps = levelSettings.laps;

			if (levelSettings.raceModes == IRDSManager.RaceModes.LastManStanding) {
				
				bool copMode = levelSettings.activateCopMode && levelSettings.dontAddCops;
				// Here the lap count holds the number of cars that take part. Example: 7 AI cars
				// and 2 other players give 9; if 2 of the AI are cops with activateCopMode and
				// dontAddCops set, the result is 7 - 2 + 2 = 7.
				stadistics.laps = (levelSettings.numberOfAiCars - (copMode ? levelSettings.numberOfCops : 0)) + levelSettings.otherPlayers.Length;
			}
		
		} else {
			
			// A mode equal to enum value 0, or LastManStanding without a lap setup, is turned into
			// Sprint. Other modes keep their value but still get one lap.
			if (levelSettings.raceModes == 0 || levelSettings.raceModes == IRDSManager.RaceModes.LastManStanding) {
				levelSettings.raceModes = IRDSManager.RaceModes.Sprint;
			}
			
			raceManager.raceModes = levelSettings.raceModes;
			stadistics.laps = 1;
		
		}



		// Passes dontAddCops on to the statistics.
		stadistics.dontAddCops = levelSettings.dontAddCops;


		// listOfCars is the union of every cop and racing candidate and is searched for players'
		// selected cars. listOfCopCars and listOfRacingCars are the pools AI cars are drawn from.
		List<Object> listOfCars = new List<Object> ();
		List<Object> listOfCopCars = new List<Object> ();


		#region GetAllCarsAndCopsCars
		//GetAllCarsAndCopsCars
		Object[] prefabs = new Object[0];

		// In manual mode nothing is loaded from "Cars". The lists are also cleared further down,
		// so only preloaded paths can still start the placement loop.
		if (levelSettings.instantiateCarsManually) {
			prefabs = new Object[0];
		} else if (!levelSettings.preloadCarsEnabled) {
			//IMPORTANT "Cars" needs to be in the resources folder
			prefabs = Resources.LoadAll ("Cars", typeof(GameObject));
			
			// Every prefab under Resources/Cars starts as a cop candidate and a general candidate.
			// The same prefabs join the racing pool further down.
			for (int i = 0; i < prefabs.Length; i++) {
				listOfCopCars.Add (prefabs [i]);
				listOfCars.Add (prefabs [i]);
			}
		}

		//list of prefabs randomized for cop cars
		if (!levelSettings.preloadCarsEnabled) {
			// Explicit cop folders or copsForRace replace the default "Cars" cop pool. listOfCars
			// keeps the defaults and gains these entries as well.
			if (levelSettings.copCarsFolders.Length != 0 || levelSettings.copsForRace.Length != 0) {
				listOfCopCars.Clear ();
				if (levelSettings.copCarsFolders.Length != 0) {
					foreach (string copCarsFolder in levelSettings.copCarsFolders) {
							
						// Loads every GameObject in that Resources folder. Folder paths are
						// relative to a Resources directory.
						Object[] copCars = Resources.LoadAll (copCarsFolder, typeof(GameObject));
							
						for (int i = 0; i < copCars.Length; i++) {
								
							listOfCopCars.Add (copCars [i]);
							listOfCars.Add (copCars [i]);
								
						}
							
							
					}
			}

				// Prefabs set directly on the settings join the cop pool after the folder
				// contents.
				if (levelSettings.copsForRace.Length != 0) {
					for (int i = 0; i < levelSettings.copsForRace.Length; i++) {
						listOfCopCars.Add (levelSettings.copsForRace [i]);
						listOfCars.Add (levelSettings.copsForRace [i]);
					}
				}

			}

		}


		#endregion


		// Starts the racing pool with the default "Cars" prefabs. An explicit folder or
		// CarsForRace list then replaces them.
		List<Object> listOfRacingCars = new List<Object> ();

		//list of prefabs randomized for cars
		if (!levelSettings.preloadCarsEnabled) {
			for (int i = 0; i < prefabs.Length; i++) {
				listOfRacingCars.Add (prefabs [i]);
				listOfCars.Add (prefabs [i]);
			}
		}

		//list of prefabs randomized for cars
		if (!levelSettings.preloadCarsEnabled) {
			// Same replacement rule as for cops. listOfCars collects these entries too, so a
			// prefab can appear in it more than once.
			if (levelSettings.carsFolders.Length != 0 || levelSettings.CarsForRace.Length != 0) {
				listOfRacingCars.Clear ();
				if (levelSettings.carsFolders.Length != 0) {
					foreach (string carsFolder in levelSettings.carsFolders) {
							
						Object[] cars = Resources.LoadAll (carsFolder, typeof(GameObject));
							
						for (int i = 0; i < cars.Length; i++) {
								
							listOfRacingCars.Add (cars [i]);
							listOfCars.Add (cars [i]);
								
						}
							
							
					}
			}

				if (levelSettings.CarsForRace.Length != 0) {
					for (int i = 0; i < levelSettings.CarsForRace.Length; i++) {
						listOfRacingCars.Add (levelSettings.CarsForRace [i]);
						listOfCars.Add (levelSettings.CarsForRace [i]);
					}
				}
			}

		}

		// Manual instantiation empties every pool, whatever the branches above added.
		if (levelSettings.instantiateCarsManually) {
			listOfRacingCars.Clear ();
			listOfCars.Clear ();
			listOfCopCars.Clear ();
		}

		// Element 0 is FO itself, so the loop reads slot n at index n + 1. Example: FO with 12
		// child slots returns 13 transforms.
		Transform[] tempObjects = FO.GetComponentsInChildren<Transform> ();

		//Max cars

		if (levelSettings.assignCarsToAIDrivers && maxCars > levelSettings.carsDrivers.Count) {
			maxCars = levelSettings.carsDrivers.Count + 1 + levelSettings.otherPlayers.Length;
		}


		// With draggingDC, pit numbering starts at wayPointsScript.pitNumber and the field is
		// capped to the pits left. Example: PitsReference 20 and pitNumber 15 allow 6 cars.
		if (wayPointsScript.draggingDC) {
			pitNumber = wayPointsScript.pitNumber;
			if (maxCars > (wayPointsScript.PitsReference - pitNumber) + 1) {
				maxCars = (wayPointsScript.PitsReference - pitNumber) + 1;
			}
		
		}

		wayPointsScript.copModeActive = levelSettings.activateCopMode;

		// No more cars than grid slots. Example: 13 transforms under FO (FO included) cap maxCars
		// at 12.
		if (maxCars > tempObjects.Length - 1) {
			maxCars = tempObjects.Length - 1;
		}

		// Caps by driver names plus players. Example: 10 names, maxCars 20 and 1 other player give
		// 12.
		if (maxCars > driverNames.Count + 1) {
			maxCars = driverNames.Count + 1 + levelSettings.otherPlayers.Length;
		}


		// When more AI cars are asked for than fit, the AI count is cut to the room left. An AI
		// demo does not keep a seat for the main player.
		if (levelSettings.numberOfAiCars > maxCars) {
			

			if (levelSettings.AIcarDemo) {
				// Example: maxCars 8 and 1 other player leave 7 AI cars in a demo.
				levelSettings.numberOfAiCars = maxCars - levelSettings.otherPlayers.Length;

			} else {
				// Example: maxCars 8 and 1 other player leave 8 - 1 - 1 = 6 AI cars.
				levelSettings.numberOfAiCars = maxCars - 1 - levelSettings.otherPlayers.Length;
			}


		}


		// With fewer AI cars than room, maxCars shrinks to fit. Example: 3 AI cars and 1 other
		// player give 3 + 1 + 1 = 5.
		if (levelSettings.numberOfAiCars + 1 < maxCars) {
			maxCars = levelSettings.numberOfAiCars + 1 + levelSettings.otherPlayers.Length;
		}			



		List<int> randomPos1 = new List<int> ();
		// The main player plus the other players, so the count is at least 1 and one of the two
		// calls below always runs.
		int playersCount = levelSettings.otherPlayers.Length + 1;

		// Fills randomPos1 with one slot per car in placement order. Random or configured slots
		// are chosen by randomGrid.
		if (playersCount >= 1 && levelSettings.randomGrid) {
			GetOtherPlayersPositions (ref randomPos1, playersCount, maxCars, true);
		} else if (playersCount >= 1) {
			GetOtherPlayersPositions (ref randomPos1, playersCount, maxCars, false);
		}

			


		// One flag per slot (FO's own transform excluded). Every slot starts free.
		usedGridPosition = new bool[tempObjects.Length - 1];
			
		for (int i = 0; i < usedGridPosition.Length; i++) {
			usedGridPosition [i] = false;
		}

		#region PlaceCars


		// Number of cops placed so far. The first numberOfCops AI iterations become cops.
		int copCounter = 0;

		// Random cop spawns use the transforms of the "RacingLine" object. As with FO, the root
		// transform comes first.
		Transform[] racingLinePoints = GameObject.Find ("RacingLine").GetComponentsInChildren<Transform> ();

		// initCounts indexes the AI: driverNames, carsDrivers, carAiColors, and randomPos1 after
		// the player entries. copDriverCounts indexes carsDrivers for cops spawned at random
		// positions.
		int preCounts = 0;
		int copDriverCounts = 0;
		int initCounts = 0;



		// Placement runs only when there is a prefab candidate, or preloading is on with at least
		// one path group.
		if (listOfCars.Count > 0 || (levelSettings.preloadCarsEnabled && levelSettings.preloadedCarsPath.Count > 0)) {
			// Players come first. Example with 2 players: carCounts 0 and 1 hit the player branch.
			// playerCounts then rises to 2 and is capped to 1, so carCounts 2 onward go to the AI
			// branch.
			for (int carCounts = 0; carCounts < maxCars; carCounts++) {


				// Holds initCounts at the last name index, so driverNames and the per-driver
				// arrays indexed with it stay in range. Any extra AI reuse the last entry.
				if (initCounts >= driverNames.Count) {
					initCounts = driverNames.Count - 1;
				}


				//PLAYABLE CAR
				if (carCounts == playerCounts) {

					// Reserves the player's slot so AddNewCar later skips it.
					usedGridPosition [randomPos1 [playerCounts]] = true;

						#region PlayableCar
			
						
					GameObject playerCar = null;

					// Player 0 is the main player, configured from levelSettings. Players 1 and up
					// read otherPlayers[playerCounts - 1].
					if (playerCounts == 0) {
						if (levelSettings.preloadCarsEnabled) {
							// Loads the first preloaded path that contains the selected car's
							// name, or the first path when none does. The car is placed on slot
							// randomPos1[playerCounts], read at index + 1.
							playerCar = Instantiate (GetCar (levelSettings.selectedCar, carsList), tempObjects [randomPos1 [playerCounts] + 1].position, tempObjects [randomPos1 [playerCounts] + 1].rotation) as GameObject;
			
							if (levelSettings.uniquePlayersCars) {
								// GetCarItem picks the same path GetCar loaded, so AI cannot draw
								// the main player's car. List.Remove drops only the first equal
								// entry.
								racingCarsList.Remove (GetCarItem (levelSettings.selectedCar, carsList));
							}

						} else {
							// Looks up the selected car by exact name among all candidates,
							// falling back to the first candidate.
							playerCar = Instantiate (GetCar (levelSettings.selectedCar, listOfCars), tempObjects [randomPos1 [playerCounts] + 1].position, tempObjects [randomPos1 [playerCounts] + 1].rotation) as GameObject;

							if (levelSettings.uniquePlayersCars) {
								// Takes the player's prefab out of the AI pool. If the prefab is
								// listed twice, one copy stays.
								listOfRacingCars.Remove (GetCar (levelSettings.selectedCar, listOfCars));
							}
						} 
					} else {
						if (levelSettings.preloadCarsEnabled) {
							playerCar = Instantiate (GetCar (levelSettings.otherPlayers [playerCounts - 1].selectedCar, carsList), tempObjects [randomPos1 [playerCounts] + 1].position, tempObjects [randomPos1 [playerCounts] + 1].rotation) as GameObject;
							if (levelSettings.uniquePlayersCars) {
								racingCarsList.Remove (GetCarItem (levelSettings.otherPlayers [playerCounts - 1].selectedCar, carsList));
							}
						} else {
							playerCar = Instantiate (GetCar (levelSettings.otherPlayers [playerCounts - 1].selectedCar, listOfCars), tempObjects [randomPos1 [playerCounts] + 1].position, tempObjects [randomPos1 [playerCounts] + 1].rotation) as GameObject;
							if (levelSettings.uniquePlayersCars) {
								listOfRacingCars.Remove (GetCar (levelSettings.otherPlayers [playerCounts - 1].selectedCar, listOfCars));
							}
						
						}

					}




					// Activated before its components are looked up and configured.
					playerCar.SetActive (true);

						
						AddDriverNameLabel(playerCar);
						
					IRDSCarControllerAI playerControll = playerCar.GetComponent<IRDSCarControllerAI> ();
					// Registered with the manager in spawn order.
					raceManager.OpponentsVar.Add (playerControll);
							
					// Navigation must be enabled and handed the manager before the race uses it.
					IRDSNavigateTWaypoints playerNavigation = playerCar.GetComponent<IRDSNavigateTWaypoints> ();
					playerNavigation.enabled = true;
					playerNavigation.SetManager (raceManager);
					playerNavigation.lapCounterWidth = levelSettings.lapCounterWidth;

					IRDSCarControllInput playerInput = playerCar.GetComponent<IRDSCarControllInput> ();			
					IRDSPlayerControls playercontrols = playerCar.GetComponent<IRDSPlayerControls> ();
					// Players get the car pilot flag set to true. The AI demo check below sets it
					// back to false.
					playerInput.SetCarPilot(true);

					// External physics cars skip every drivetrain setting. Nitro fuel is zeroed
					// unless both activateNitro and activateNitroForPlayers are set.
					if (!playerControll.isExternalCarPhysics) {
						if (!levelSettings.activateNitro || !levelSettings.activateNitroForPlayers) {
							playerInput.GetDrivetrain ().nitroFuel = 0;
						}
					}
							
					// Each car gets the current pit number, which is incremented at the end of
					// each loop iteration.
					playerControll.pitNumber = pitNumber;

					playerControll.respawnHeight = levelSettings.respawnHeight;
					// Stores the slot so RemoveCar can free it.
					playerControll.myGridPosition = randomPos1 [playerCounts];
					playerControll.playerNumber = playerCounts;

					playerControll.enabled = true;
					// Uses the main player's flag. Other players get theirs from otherPlayers
					// further down.
					playerControll.copMode = levelSettings.imACop;

					if (!playerControll.isExternalCarPhysics) {
						playerInput.GetDrivetrain().fuelConsumptionMultiplier = levelSettings.fuelComsumptionMultiplier;
					}

					playerControll.SetRespawnTimer (levelSettings.respawnTime);
					playerControll.SetUnstuckTime (levelSettings.unstuckTime);

					if (levelSettings.respawnAtWP) {
						playerControll.respawnAtWP = true;	
					} else {
						playerControll.respawnAtWP = false;
					}


					if (levelSettings.respwanActive) {
						playerControll.respawn = true;	
					} else {
						playerControll.respawn = false;
					}

					// An AI demo sets the car pilot flag back to false for the player car as well.
					if (levelSettings.AIcarDemo) {
						playerInput.SetCarPilot(false);
					}

					playerControll.alwaysRespawn = levelSettings.alwaysRespawnPlayers;
                    playerControll.respawnSpeed = levelSettings.respawnSpeed;

					// Only the main player reads driving aids, controls and colours from the
					// top-level settings.
					if (playerCounts == 0) {
																
						if (levelSettings.controlDigital) {
							playerInput.SetDigitalControl(true);
						} else {
							playerInput.SetDigitalControl(false);
						}


						playerInput.absEnable = levelSettings.enableABS;
						// The aid values go to the input component's internal fields alongside the
						// enable flags.
						playerInput.internalAbswheel = levelSettings.abs;
						
						playerInput.tclEnable = levelSettings.enableTCL;
						playerInput.internalTctlwheel = levelSettings.tcl;
						playerInput.internalTctlSLIP = levelSettings.tclMinSpd;
						
						playerInput.escEnable = levelSettings.enableESC;
						playerInput.internalEscfactor = levelSettings.esc;
						
						playerInput.steerHelpEnable = levelSettings.enableSteerHelp;
						playerInput.internalSteerHelpFactor = levelSettings.steerHelp;
						
						
						playerControll.answersName = levelSettings.playerName;

						playerControll.pitsAutopilot = levelSettings.pitsAutoPilot;
						playerControll.autoBrake = levelSettings.autoBrake;
						playerControll.autoSteering = levelSettings.autoSteering;
						playerControll.autoThrottle = levelSettings.autoThrottle;
						
						
						if (!playerControll.isExternalCarPhysics) {
							playerCar.GetComponent<IRDSCarDamage> ().disableDamage = levelSettings.disableDamage;
							playerInput.GetDrivetrain ().automatic = levelSettings.automaticGearShifting;
							playerInput.GetDrivetrain ().automaticClucth = levelSettings.automaticClutch;
						}

						playerInput.startEngine = levelSettings.startEngineOnStart;

						// Custom bindings are copied only when the car has IRDSPlayerControls and
						// the settings do not ask to keep the car's own input controls.
						if (playercontrols && !levelSettings.controlAsigments.useCarInputControls) {
							PlayerControlsAsigment (ref playercontrols, levelSettings.controlAsigments);
						}

						// Players also go through loadAI. It sets answersName to the name and rolls driver
						// behaviour values from the shared driver settings.
						loadAI (ref playerControll, levelSettings.playerName, levelSettings.driverSettings);

						// Tints each material whose shader name matches an entry in carShader with
						// selectedCarColor[0]. The color goes to every listed property name, or to
						// "_Color" when none is listed.
						MeshRenderer[] rend = playerCar.GetComponentsInChildren<MeshRenderer> ();

						if (levelSettings.carShader.Length > 0) {
							foreach (MeshRenderer r in rend) {
								int materialCounter = 0;	
								// Iterates sharedMaterials for the shader test but writes through
								// r.materials. Accessing materials gives the renderer its own
								// copies, so the prefab's shared materials stay untouched.
								// materialCounter keeps the two arrays aligned.
								foreach (Material m in r.sharedMaterials) {
									foreach (Shader s in levelSettings.carShader) {
										if (levelSettings.shaderColorPropertyName.Length != 0) {
											foreach (string propertyName in levelSettings.shaderColorPropertyName) {
												if (levelSettings.selectedCarColor.Length != 0 && m.shader.name == s.name) {
													r.materials [materialCounter].SetColor (propertyName, levelSettings.selectedCarColor [0]);
												}
											}
										} else {
											if (levelSettings.selectedCarColor.Length != 0 && m.shader.name == s.name) {
												r.materials [materialCounter].SetColor ("_Color", levelSettings.selectedCarColor [0]);
											}
										}
									}
									materialCounter++;
								}
							}
						}


					} else {
						// Other players take the same settings from their own otherPlayers entry.
						// Damage and fuel still come from the shared settings.
						if (levelSettings.otherPlayers [playerCounts - 1].controlDigital) {
							playerInput.SetDigitalControl(true);
						} else {
							playerInput.SetDigitalControl(false);
						}

						playerInput.absEnable = levelSettings.otherPlayers[playerCounts - 1].enableABS;
						playerInput.internalAbswheel = levelSettings.otherPlayers[playerCounts - 1].abs;
						
						playerInput.tclEnable = levelSettings.otherPlayers[playerCounts - 1].enableTCL;
						playerInput.internalTctlwheel = levelSettings.otherPlayers[playerCounts - 1].tcl;
						playerInput.internalTctlSLIP = levelSettings.otherPlayers[playerCounts - 1].tclMinSpd;
						
						playerInput.escEnable = levelSettings.otherPlayers[playerCounts - 1].enableESC;
						playerInput.internalEscfactor = levelSettings.otherPlayers[playerCounts - 1].esc;
						
						playerInput.steerHelpEnable = levelSettings.otherPlayers[playerCounts - 1].enableSteerHelp;
						playerInput.internalSteerHelpFactor = levelSettings.otherPlayers[playerCounts - 1].steerHelp;
						
						
						playerControll.answersName = levelSettings.otherPlayers[playerCounts - 1].playerName;

						playerControll.pitsAutopilot = levelSettings.otherPlayers[playerCounts - 1].pitsAutoPilot;
						playerControll.autoBrake = levelSettings.otherPlayers[playerCounts - 1].autoBrake;
						playerControll.autoSteering = levelSettings.otherPlayers[playerCounts - 1].autoSteering;
						playerControll.autoThrottle = levelSettings.otherPlayers[playerCounts - 1].autoThrottle;
						
						// Overrides the main player's cop flag set above with this player's own
						// value.
						playerControll.copMode = levelSettings.otherPlayers[playerCounts - 1].imACop;
						
						if (!playerControll.isExternalCarPhysics) {
							playerCar.GetComponent<IRDSCarDamage> ().disableDamage = levelSettings.disableDamage;
							playerInput.GetDrivetrain ().automatic = levelSettings.otherPlayers [playerCounts - 1].automaticGearShifting;
							playerInput.GetDrivetrain ().automaticClucth = levelSettings.otherPlayers [playerCounts - 1].automaticClutch;
						}
							
						playerInput.startEngine = levelSettings.otherPlayers [playerCounts - 1].startEngineOnStart;
						
						if (playercontrols && !levelSettings.otherPlayers [playerCounts - 1].controlAsigments.useCarInputControls) {
							PlayerControlsAsigment (ref playercontrols, levelSettings.otherPlayers [playerCounts - 1].controlAsigments);
						}
						
						// Behaviour values come from the shared driver settings, and the player's
						// name becomes answersName.
						loadAI (ref playerControll, levelSettings.otherPlayers [playerCounts - 1].playerName, levelSettings.driverSettings);
							
						MeshRenderer[] rend = playerCar.GetComponentsInChildren<MeshRenderer> ();
							
						if (levelSettings.carShader.Length > 0) {
							foreach (MeshRenderer r in rend) {
								int materialCounter = 0;	
								foreach (Material m in r.sharedMaterials) {
									foreach (Shader s in levelSettings.carShader) {
										if (levelSettings.shaderColorPropertyName.Length != 0) {
											foreach (string propertyName in levelSettings.shaderColorPropertyName) {
												// Colour comes from this player's own
												// selectedCarColor[0].
												if (levelSettings.otherPlayers[playerCounts - 1].selectedCarColor.Length != 0 && m.shader.name == s.name) {
													r.materials[materialCounter].SetColor(propertyName, levelSettings.otherPlayers[playerCounts - 1].selectedCarColor[0]);
												}
											}		
										} else {
											if (levelSettings.otherPlayers[playerCounts - 1].selectedCarColor.Length != 0 && m.shader.name == s.name) {
												r.materials[materialCounter].SetColor("_Color", levelSettings.otherPlayers[playerCounts - 1].selectedCarColor[0]);
											}
										}
									}
									materialCounter++;
								}
							}
						}	


					}
						// Adds the "Depth" child to every player car.
						createDepthPointForCamera (playerCar.transform);
										

						#endregion


					playerCounts++;

					// Caps the counter so the player branch does not run again for the AI that
					// follow the players.
					if (playerCounts >= playersCount) {
						playerCounts = playersCount - 1;
					}


				} else {//AI DRIVERS
				
					// Integer Random.Range excludes the upper bound, and an empty list yields 0.
					// Both indices are drawn even when only one is used.
					int randomCarCount = Random.Range (0, listOfRacingCars.Count);
					int randomCopCount = Random.Range (0, listOfCopCars.Count);

					// Preloading switches the draws to the path lists.
					if (levelSettings.preloadCarsEnabled) {
						randomCopCount = Random.Range (0, copCarsList.Count);
						randomCarCount = Random.Range (0, racingCarsList.Count);
					}

					// Reserves the AI's slot, which sits after all player entries in randomPos1.
					// Example: with 1 main and 1 other player, initCounts 0 reads randomPos1[2].
					// When spawnCopsAtRandomPos is set, no AI car reserves a slot.
					if (!levelSettings.spawnCopsAtRandomPos) {
						usedGridPosition [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts]] = true;
					}

					GameObject aiCar;
					IRDSCarControllerAI tempCarControlAI;
					IRDSCarControllInput carInputs;

					//COP DRIVER
					if (wayPointsScript.copModeActive && copCounter < levelSettings.numberOfCops) {
						
						// Counted before spawning, so the first cop has copCounter 1.
						copCounter++;
						
						if (!levelSettings.spawnCopsAtRandomPos) {
							
							// A fixed driver line-up takes the car named in
							// carsDrivers[initCounts] from the cop sources.
							if (levelSettings.assignCarsToAIDrivers) {
								if (levelSettings.preloadCarsEnabled) {
									aiCar =	Instantiate (GetCar (levelSettings.carsDrivers [initCounts].car, copCarsList), tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
								} else {
									aiCar =	Instantiate (GetCar (levelSettings.carsDrivers [initCounts].car, listOfCopCars), tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
								}
							
								// Advances the cop driver index alongside initCounts.
								copDriverCounts++;
							} else if (levelSettings.preloadCarsEnabled) {
								// Preloaded paths are loaded with backslashes turned into the
								// forward slashes Resources.Load expects.
								aiCar = Instantiate (Resources.Load (copCarsList [randomCopCount].Replace("\\", "/")), tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
							} else {
								aiCar = Instantiate (listOfCopCars [randomCopCount], tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
							}
						} else {
							
							// Spreads cops over the first half of the racing line. Example: 40
							// transforms and 2 cops give 40 / 4 = 10, so cops spawn at indices 10
							// and 20. copCounter is at least 1 and at most numberOfCops here, so
							// the index stays within half the array.
							int counter = copCounter * (racingLinePoints.Length / (levelSettings.numberOfCops * 2));
							
							if (levelSettings.assignCarsToAIDrivers) {
								if (levelSettings.preloadCarsEnabled) {
									// Random-position cops read carsDrivers through
									// copDriverCounts instead of initCounts.
									aiCar = Instantiate (GetCar (levelSettings.carsDrivers [copDriverCounts].car, copCarsList), racingLinePoints [counter].position, racingLinePoints [counter].rotation) as GameObject;
								} else {
									aiCar = Instantiate (GetCar (levelSettings.carsDrivers [copDriverCounts].car, listOfCopCars), racingLinePoints [counter].position, racingLinePoints [counter].rotation) as GameObject;
								}
								copDriverCounts++;
							} else {
								if (levelSettings.preloadCarsEnabled) {
									aiCar = Instantiate (Resources.Load (copCarsList [randomCopCount].Replace("\\", "/")), racingLinePoints [counter].position, racingLinePoints [counter].rotation) as GameObject;
								} else {
									aiCar = Instantiate (listOfCopCars [randomCopCount], racingLinePoints [counter].position, racingLinePoints [counter].rotation) as GameObject;
								}
							}
							
						}

						aiCar.SetActive (true);
						
						tempCarControlAI = aiCar.GetComponent<IRDSCarControllerAI> ();
						
						carInputs = aiCar.GetComponent<IRDSCarControllInput> ();
						// Cop cars get the chase settings from the level.
						tempCarControlAI.copMode = true;
						tempCarControlAI.copAgressivenessMultiplier = levelSettings.agresivenessMultiplier;
						tempCarControlAI.copBrakeRange = levelSettings.copBrakeRange;
						tempCarControlAI.copPatrolSpeed = levelSettings.copPatrolSpeed;
						tempCarControlAI.copLockOnDistance = levelSettings.copLockOnDistance;
						
					} else {
						
						// preCounts counts non-cop AI.
						preCounts++;
						
						// Non-cop AI with assigned cars look up carsDrivers[initCounts].car in the
						// racing pool.
						if (levelSettings.assignCarsToAIDrivers) {
							if (levelSettings.preloadCarsEnabled) {
								aiCar = Instantiate (GetCar (levelSettings.carsDrivers [initCounts].car, racingCarsList), tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
							} else {
								aiCar = Instantiate (GetCar (levelSettings.carsDrivers [initCounts].car, listOfRacingCars), tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
							}
							
						} else {

							// With no racing car to pick from, the loop ends at once. This car
							// gets no pit number and lastGridPosition keeps its last value.
							if (listOfRacingCars.Count <= 0 && (!levelSettings.preloadCarsEnabled || racingCarsList.Count <= 0)) {
								break;

							}

							if (levelSettings.preloadCarsEnabled) {
								aiCar = Instantiate (Resources.Load (racingCarsList [randomCarCount].Replace("\\", "/")), tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
							} else {
								// Random pick from the racing pool, which no longer holds players'
								// cars when uniquePlayersCars is set.
								aiCar = Instantiate (listOfRacingCars [randomCarCount], tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].position, tempObjects [randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts] + 1].rotation) as GameObject;
							}
						}
						
						aiCar.SetActive (true);
						
						tempCarControlAI = aiCar.GetComponent<IRDSCarControllerAI> ();
						
						carInputs = aiCar.GetComponent<IRDSCarControllInput> ();
						
						tempCarControlAI.copMode = false;

					}

						// The label is added before navigation and controller setup, for cops and
						// racers alike.
						AddDriverNameLabel(aiCar);
					
						aiCar.SetActive (true);
					
					IRDSNavigateTWaypoints tempNav = aiCar.GetComponent<IRDSNavigateTWaypoints> ();
					tempNav.enabled = true;
					tempNav.SetManager (raceManager);
					tempNav.lapCounterWidth = levelSettings.lapCounterWidth;

					// AI cars are set with the car pilot and digital control flags false, unlike
					// players, whose values come from their own settings.
					carInputs.SetCarPilot(false);
						
					if (!tempCarControlAI.isExternalCarPhysics) {
						// AI nitro needs both activateNitro and activateNitroForAI. Otherwise the
						// drivetrain's nitro fuel is zeroed.
						if (!levelSettings.activateNitro || !levelSettings.activateNitroForAI) {
							carInputs.GetDrivetrain ().nitroFuel = 0;
						}
					}
					tempCarControlAI.respawnHeight = levelSettings.respawnHeight;
					tempCarControlAI.enabled = true;
					
					tempCarControlAI.pitNumber = pitNumber;
					// The slot the car was placed on.
					tempCarControlAI.myGridPosition = randomPos1 [levelSettings.otherPlayers.Length + 1 + initCounts];
					
					
					tempCarControlAI.threeWideStyle = levelSettings.threeWideStyle;
					
					
					// AI never get the pits autopilot flag.
					tempCarControlAI.pitsAutopilot = false;
					carInputs.SetDigitalControl(false);
						
					if (!tempCarControlAI.isExternalCarPhysics) {
						carInputs.GetDrivetrain ().fuelConsumptionMultiplier = levelSettings.fuelComsumptionMultiplier;
						aiCar.GetComponent<IRDSCarDamage>().disableDamage = levelSettings.disableDamage;
					}

					tempCarControlAI.SetRespawnTimer (levelSettings.respawnTime);
					tempCarControlAI.SetUnstuckTime (levelSettings.unstuckTime);

					tempCarControlAI.alwaysRespawn = levelSettings.alwaysRespawnAI;
                    tempCarControlAI.respawnSpeed = levelSettings.respawnSpeed;

					// Registered after the respawn timer and unstuck time are set, and before the
					// respawn flags.
					raceManager.OpponentsVar.Add (tempCarControlAI);

					if (levelSettings.respawnAtWP) {
						tempCarControlAI.respawnAtWP = true;	
					} else {
						tempCarControlAI.respawnAtWP = false;
					}
	
					if (levelSettings.respwanActive) {
						tempCarControlAI.respawn = true;	
					} else {
						tempCarControlAI.respawn = false;
					}
					
					// A fixed line-up uses the driver's own name, plus its own behaviour settings
					// when useOwnSettings is set.
					if (levelSettings.assignCarsToAIDrivers) {
						if (levelSettings.carsDrivers [initCounts].useOwnSettings) {
							loadAI (ref tempCarControlAI, levelSettings.carsDrivers [initCounts].driverName, levelSettings.carsDrivers [initCounts].driverSettings);
						} else {
							loadAI (ref tempCarControlAI, levelSettings.carsDrivers [initCounts].driverName, levelSettings.driverSettings);
						}
					} else {
						
						// The clamp at the top of the loop keeps this index within driverNames.
						loadAI (ref tempCarControlAI, driverNames [initCounts], levelSettings.driverSettings);
					}
					
					createDepthPointForCamera (aiCar.transform);
					
					
					// Colours are applied when cop mode is off, when copCounter has reached
					// numberOfCops, or when cops remain and useRandomCopCarsColors is set. Example
					// with 2 cops: the first cop (copCounter 1) is coloured only with
					// useRandomCopCarsColors; from copCounter 2 on, the second clause holds.
					if (!wayPointsScript.copModeActive || (wayPointsScript.copModeActive && copCounter >= levelSettings.numberOfCops || wayPointsScript.copModeActive && copCounter < levelSettings.numberOfCops && levelSettings.useRandomCopCarsColors)) {
						MeshRenderer[] rend = aiCar.GetComponentsInChildren<MeshRenderer> ();
						
						if (levelSettings.carShader.Length > 0) {
							foreach (MeshRenderer r in rend) {
								int materialCounter = 0;	
								
								foreach (Material m in r.sharedMaterials) {
									
									foreach (Shader s in levelSettings.carShader) {
										// Only materials whose shader name matches carShader are
										// tinted. The colour is the assigned driver's carColor, or
										// carAiColors[initCounts] when that many colours exist;
										// otherwise the material keeps its colour.
										if (m.shader.name == s.name) {
											
											if (levelSettings.shaderColorPropertyName.Length != 0) {
												foreach (string propertyName in levelSettings.shaderColorPropertyName) {
													if (levelSettings.assignCarsToAIDrivers) {
														r.materials [materialCounter].SetColor (propertyName, levelSettings.carsDrivers [initCounts].carColor);
													} else if (levelSettings.carAiColors.Length > initCounts) {
														r.materials [materialCounter].SetColor (propertyName, levelSettings.carAiColors [initCounts]);
													}															
												}
											} else {
												if (levelSettings.assignCarsToAIDrivers) {
													r.materials [materialCounter].SetColor ("_Color", levelSettings.carsDrivers [initCounts].carColor);
												} else if (levelSettings.carAiColors.Length > initCounts) {
													r.materials [materialCounter].SetColor ("_Color", levelSettings.carAiColors [initCounts]);
												}
											}
										}
									}
									materialCounter++;
								}
							}						
						}
					}
					
					// Advances only for AI, so player iterations do not consume names, drivers or
					// colours.
					initCounts++;
					
				}//AI DRIVERS
					
					// Each placed car takes one pit number. lastGridPosition ends as the index of
					// the last loop pass.
					pitNumber++;
					lastGridPosition = carCounts;
							
			}

		}

		// Cars that were already in the scene join the manager after every spawned car, through
		// the waypoint manager's reference to it.
		foreach (IRDSCarControllerAI opponent in tempOpponentsCars) {
			
			wayPointsScript.manager.OpponentsVar.Add (opponent);
		}
		
		// Frees loaded assets that no spawned car references, such as unused prefabs from
		// Resources.LoadAll.
		Resources.UnloadUnusedAssets ();

		#endregion
		 
	}

	/// <summary>
	/// Moves the object to the origin with identity rotation and returns the size of a box around
	/// all its renderers. It does not restore the pose, so callers restore it themselves.
	/// </summary>
	Vector3 ObjectSize(GameObject obj) {
		
		obj.transform.rotation = Quaternion.identity;
		obj.transform.position =  Vector3.zero;
		
	    // The box starts as a zero-size point at the origin, so the origin is always inside it.
	    // Example: renderers spanning y 0.2 to 1.5 give size.y 1.5, not 1.3.
	    Bounds bound = new Bounds(obj.transform.position, Vector3.zero);
	
	    Renderer[] rendererComponents = obj.GetComponentsInChildren<Renderer>();
	    
	    foreach (Renderer renderer in rendererComponents)
	    {
	        bound.Encapsulate(renderer.bounds);
	    }
		
	    return bound.size;
	}


	/// <summary>
	/// Ascending integer comparison with the signature of Comparison&lt;int&gt;.
	/// </summary>
	int compareOppPosition(int x, int y) {
		return x.CompareTo(y);
	}


	/// <summary>
	/// Saves the pose first because ObjectSize moves the car to the origin. The pose is restored
	/// whether or not a label is added.
	/// </summary>
	void AddDriverNameLabel(GameObject tempObj) {
		
		Vector3 initPos = tempObj.transform.position;
		Quaternion initRot = tempObj.transform.rotation;
		
		if (levelSettings.addDriverNamesOnTopOfCars && levelSettings.driverNameslabel != null) {
			
			// The label is created only when labels are on and a label prefab is set.
			GameObject driverNameLabel = Instantiate(levelSettings.driverNameslabel, Vector3.zero, tempObj.transform.rotation) as GameObject;
			
			float objHeight = ObjectSize(tempObj).y;
			
			driverNameLabel.transform.parent = tempObj.transform;
			// Placed at the car's upright height, measured with identity rotation, plus
			// labelOffset in the car's local space.
			driverNameLabel.transform.localPosition = new Vector3(0, objHeight, 0) + levelSettings.labelOffset;
			driverNameLabel.transform.localRotation = Quaternion.identity;
		}
		
		tempObj.transform.position = initPos;
		tempObj.transform.rotation = initRot;
	}










	/// <summary>
	/// Fills randomPos1 with one grid slot per car in placement order. Entries 0 to numberOfPlayers
	/// - 1 belong to the players (main player first), and the AI cars follow. When randomGrid is true
	/// the slots are drawn at random; otherwise they come from the configured gridPosNumber values.
	/// </summary>
	void GetOtherPlayersPositions(ref List<int> randomPos1, int numberOfPlayers, int maxCars, bool randomGrid) {


		// Caps the AI count to the room left after players. Example: maxCars 8, 2 players and 10
		// AI cars give 6.
		int randomAiCars = (levelSettings.numberOfAiCars <= maxCars - numberOfPlayers ? levelSettings.numberOfAiCars : (maxCars - numberOfPlayers));

		// Keeps the player count, because numberOfPlayers is reused as the total car count from
		// here on.
		int carPositions = numberOfPlayers;

		numberOfPlayers = numberOfPlayers + randomAiCars;
		
		// Number of slots the random draws choose from, in the range 0 to size - 1.
		int size = numberOfPlayers;

		int[] randomGridPos = new int[numberOfPlayers];

		// dontAddCops is honoured only in cop mode.
		bool dontAddCops = levelSettings.activateCopMode ? levelSettings.dontAddCops : false;

		// Cops that are not added get no grid slot, so the slot pool shrinks. Example: 8 cars with
		// 2 cops gives a pool of 6.
		if (levelSettings.activateCopMode && levelSettings.dontAddCops && levelSettings.numberOfAiCars > 0 && levelSettings.numberOfAiCars > levelSettings.numberOfCops) {
			size = size - levelSettings.numberOfCops;
		}

		if (randomGrid) {

			int counter = 0;
			
			bool[] used = new bool[size];

			// With dontAddCops, carsDrivers reading starts after the first numberOfCops entries.
			int j = !dontAddCops ? 0 : levelSettings.numberOfCops;

			for (int i = 0; i < numberOfPlayers; i++) {

				// Fills AI entries only from this index on. Example: 1 other player with cops
				// added fills i = 2 upward. With dontAddCops and 2 cops it fills from 4, and
				// entries 2 and 3 stay at the array default 0.
				if (i > (!dontAddCops ? levelSettings.otherPlayers.Length : levelSettings.otherPlayers.Length + levelSettings.numberOfCops)) {

					if (!levelSettings.randomGridAI && levelSettings.assignCarsToAIDrivers) {
						// A fixed line-up takes each driver's configured slot and reserves it.
						used [levelSettings.carsDrivers [j].gridPosNumber] = true;
						randomGridPos [i] = levelSettings.carsDrivers [j].gridPosNumber;
						j++;
					} else {
					
						// Draws until a free slot is found. i-- repeats the same entry after a
						// taken slot, so the pool must have at least as many slots as entries
						// drawn or the loop does not end.
						int randomValue = Random.Range (0, size);
					
						if (!used [randomValue]) {
							
							randomGridPos [i] = randomValue;
							
							used [randomValue] = true;
							
							j++;
						} else {
							i--;
						}
					}

				}
			}

			// Players are drawn last, from the slots the AI left free, into entries 0 to
			// carPositions - 1.
			while (counter < carPositions) {
				
				int randomValue = Random.Range (0, size);
				if (!used [randomValue]) {
					
					randomGridPos [counter] = randomValue;
					
					used [randomValue] = true;
					
					counter++;
				}
				
			}



			// Copies the array in entry order, so randomPos1[k] is the slot of the k-th placed
			// car.
			foreach (int t in randomGridPos) {
			
				randomPos1.Add (t);

			}


		} else {

			int i = 0;
			int j = 0;

			// Fixed mode: the main player takes gridPosNumber, other players take their own
			// configured slots, and AI take carsDrivers slots or random ones.
			bool[] used = new bool[size];

			// Reserves the main player's configured slot before anything else is drawn.
			used[levelSettings.gridPosNumber] = true;

			randomPos1.Add(levelSettings.gridPosNumber);

			// Adds total - 1 further entries after the main player's.
			while (i < numberOfPlayers - 1) {

				if (i < levelSettings.otherPlayers.Length) {

					randomPos1.Add(levelSettings.otherPlayers[i].gridPosNumber);
					
					// Other players' slots are reserved so random AI draws avoid them.
					used[levelSettings.otherPlayers[i].gridPosNumber] = true;
					i++;
					
				} else {
				
					// Uses carsDrivers slots in order until they run out. After that, entries are
					// drawn at random.
					if (!levelSettings.randomGridAI && j < levelSettings.carsDrivers.Count) {
						randomPos1.Add(levelSettings.carsDrivers[j].gridPosNumber);
						j++;
						i++;
					} else {
					
						int randomValue = Random.Range (0, size);
					
						if (!used[randomValue]) {
							
							// Without dontAddCops, i is already at least carPositions - 1 once AI
							// entries start, so each random slot is reserved. With dontAddCops,
							// slots are reserved only once i reaches size - 1, so earlier draws
							// can repeat a slot.
							if (levelSettings.activateCopMode && !levelSettings.dontAddCops || i >= (!dontAddCops ? carPositions - 1 : size - 1)) {
								used[randomValue] = true;
							}

							randomPos1.Add(randomValue);

							i++;
						}
					}

				}

			}

		}
	}







	/// <summary>
	/// Returns the candidate whose name equals carName exactly, or the first candidate when none
	/// does, or null for an empty list.
	/// </summary>
	Object GetCar(string carName, List<Object> cars) {

		for (int i = 0; i < cars.Count; i++) {
			if (cars[i].name == carName) {
				return cars[i];
			}
		}

		if (cars != null && cars.Count > 0) {
			return cars[0];
		}

		return null;
	}


	/// <summary>
	/// Returns the first path that contains carName as a substring, loaded with forward slashes.
	/// Example: "Racer" matches "Cars/Racer2" if that path comes before "Cars/Racer". It falls back
	/// to the first path, and gives null for an empty list.
	/// </summary>
	Object GetCar(string carName, List<string> cars) {
		
		for (int i = 0; i < cars.Count; i++) {
			if (cars [i].Contains (carName)) {
				return Resources.Load (cars [i].Replace ("\\", "/"));
			}
		}
		
		if (cars != null && cars.Count > 0) {
			return Resources.Load (cars [0].Replace ("\\", "/"));
		}
		
		return null;
	}


	/// <summary>
	/// Same matching rule as the path overload of GetCar, but returns the path string, so callers
	/// can remove exactly the entry that was loaded.
	/// </summary>
	string GetCarItem(string carName, List<string> cars) {
		
		for (int i = 0; i < cars.Count; i++) {
			if (cars [i].Contains (carName)) {
				return cars[i];
			}
		}
		
		if (cars != null && cars.Count > 0) {
			return cars[0];
		}
		
		return null;
	}

	/// <summary>
	/// Concatenates the paths of every enabled group, in group order. Disabled groups add nothing.
	/// </summary>
	private void CreateCarsList(ref List<string> carList, List<IRDSLevelLoadVariables.IRDSCarsPaths> list) {
	
		for (int k = 0; k < list.Count; k++) {
			if (list[k].enabled) {
				for (int i = 0; i < list[k].preloadedCarsPath.Count; i++) {
					carList.Add(list[k].preloadedCarsPath[i]);
				}
			}
		}
	}


	/// <summary>
	/// Adds a child named "Depth", 2 units up and 25 ahead in the car's local space, carrying
	/// IRDSObjectDepthPointFinder.
	/// </summary>
	void createDepthPointForCamera(Transform myTransform) {
		
		GameObject depthGo = new GameObject();
		depthGo.transform.parent = myTransform;
		depthGo.transform.localPosition = new Vector3(0, 2, 25);
		depthGo.transform.localEulerAngles = Vector3.zero;
		depthGo.transform.name = "Depth";
		
		depthGo.AddComponent<IRDSObjectDepthPointFinder>();
	}


	/// <summary>
	/// Wraps one settings object in a one-element array. The level clamps in the array overload
	/// then bring both levelOfAICarsMin and levelOfAICarsMax to 0.
	/// </summary>
	void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings driverSettings) {

		loadAI(ref AIDriver, name, new DriversSettings[] { driverSettings });
	}


	/// <summary>
	/// Sets answersName, picks a random skill level and draws each behaviour value within that
	/// level's Min to Max range.
	/// </summary>
	void loadAI(ref IRDSCarControllerAI AIDriver, string name, DriversSettings[] driverSettings) {

		AIDriver.answersName = name;

		// An out-of-range minimum is reset to 0, not to the highest level. Example: 4 settings and
		// a minimum of 5 give 0. The change is written to levelSettings, so it stays for every
		// later call.
		if (levelSettings.levelOfAICarsMin > driverSettings.Length - 1) {
			levelSettings.levelOfAICarsMin = 0;
		}

		// The maximum is clamped to the last index and kept in levelSettings. After one call with
		// a one-element array it stays 0 for later calls.
		if (levelSettings.levelOfAICarsMax > driverSettings.Length - 1) {
			levelSettings.levelOfAICarsMax = driverSettings.Length - 1;
		}

		// Integer Random.Range excludes its upper bound, so + 1 makes the maximum level reachable.
		// Example: min 1 and max 3 yield 1, 2 or 3.
		int randomLevel = Random.Range (levelSettings.levelOfAICarsMin, levelSettings.levelOfAICarsMax + 1);
		
		// Float Random.Range includes both ends. Each value is drawn independently within the
		// chosen level's bounds.
		AIDriver.AggressivenessOnBrake = Random.Range (driverSettings [randomLevel].AggressivenessOnBrakeMin, driverSettings [randomLevel].AggressivenessOnBrakeMax);
		AIDriver.speedSteeringFactor = Random.Range (driverSettings [randomLevel].speedSteeringFactorMin, driverSettings [randomLevel].speedSteeringFactorMax);
		AIDriver.LOOKAHEAD_FACTOR = Random.Range (driverSettings [randomLevel].LOOKAHEAD_FACTORMin, driverSettings [randomLevel].LOOKAHEAD_FACTORMax);
		AIDriver.CorneringSpeedFactor = Random.Range (driverSettings [randomLevel].CorneringSpeedFactorMin, driverSettings [randomLevel].CorneringSpeedFactorMax);

		AIDriver.maxDriftAngle = Random.Range (driverSettings [randomLevel].maxDriftAngleMin, driverSettings [randomLevel].maxDriftAngleMax);
		AIDriver.steeringDriftFactor = Random.Range (driverSettings [randomLevel].steeringDriftFactorMin, driverSettings [randomLevel].steeringDriftFactorMax);
		AIDriver.sideAvoidingFactor = Random.Range (driverSettings [randomLevel].sideAvoidingFactorMin, driverSettings [randomLevel].sideAvoidingFactorMax);

		AIDriver.collisionSideFactor = Random.Range (driverSettings [randomLevel].collisionSideFactorMin, driverSettings [randomLevel].collisionSideFactorMax);
		AIDriver.overtakeFactor = Random.Range (driverSettings [randomLevel].overtakeFactorMin, driverSettings [randomLevel].overtakeFactorMax);
		AIDriver.humanError = Random.Range (driverSettings [randomLevel].humanErrorMin, driverSettings [randomLevel].humanErrorMax);
		AIDriver.overtakeSpeedDiference = Random.Range (driverSettings [randomLevel].overtakeSpeedDiferenceMin, driverSettings [randomLevel].overtakeSpeedDiferenceMax);
		AIDriver.overtakeOffsetIncrementMax = Random.Range (driverSettings [randomLevel].overtakeOffsetIncrementMaxMin, driverSettings [randomLevel].overtakeOffsetIncrementMaxMax);
		AIDriver.overtakeOffsetIncrementMin = Random.Range (driverSettings [randomLevel].overtakeOffsetIncrementMinMin, driverSettings [randomLevel].overtakeOffsetIncrementMinMax);
		AIDriver.shifFactor = Random.Range (driverSettings [randomLevel].shifFactorMin, driverSettings [randomLevel].shifFactorMax);

		AIDriver.shiftUpFactor = Random.Range (driverSettings [randomLevel].shiftUpFactorMin, driverSettings [randomLevel].shiftUpFactorMax);
		AIDriver.tyrechangePorcentage = Random.Range (driverSettings [randomLevel].tyrechangePorcentageMin, driverSettings [randomLevel].tyrechangePorcentageMax);
		AIDriver.fuelloadPorcentage = Random.Range (driverSettings [randomLevel].fuelloadPorcentageMin, driverSettings [randomLevel].fuelloadPorcentageMax);
		AIDriver.FullAccelMaring = Random.Range (driverSettings [randomLevel].FullAccelMaringMin, driverSettings [randomLevel].FullAccelMaringMax);

		AIDriver.frontCollDist = Random.Range (driverSettings [randomLevel].frontCollDistMin, driverSettings [randomLevel].frontCollDistMax);
		AIDriver.backCollDist = Random.Range (driverSettings [randomLevel].backCollDistMin, driverSettings [randomLevel].backCollDistMax);
		AIDriver.sideMargin = Random.Range (driverSettings [randomLevel].sideMarginMin, driverSettings [randomLevel].sideMarginMax);
		AIDriver.heightMargin = Random.Range (driverSettings [randomLevel].heightMarginMin, driverSettings [randomLevel].heightMarginMax);
		AIDriver.LENGTH_MARGIN = Random.Range (driverSettings [randomLevel].LENGTH_MARGINMin, driverSettings [randomLevel].LENGTH_MARGINMax);
		AIDriver.SIDE_MARGIN = Random.Range (driverSettings [randomLevel].SIDE_MARGINMin, driverSettings [randomLevel].SIDE_MARGINMax);
		AIDriver.driftingThrotleFactor = Random.Range (driverSettings [randomLevel].driftingThrotleFactorMin, driverSettings [randomLevel].driftingThrotleFactorMax);
		AIDriver.backToLineIncrement = Random.Range (driverSettings [randomLevel].backToLineIncrementMin, driverSettings [randomLevel].backToLineIncrementMax);

		// These two are copied from the level as they are, without a random draw.
		AIDriver.subTrackChoosedMode = driverSettings [randomLevel].subTrackChoosedMode;
		AIDriver.LookAheadConst = driverSettings [randomLevel].LookAheadConst;

		AIDriver.offTrackThrottleMulpilier = Random.Range (driverSettings [randomLevel].offTrackThrottleMulpilierMin, driverSettings [randomLevel].offTrackThrottleMulpilierMax);
		AIDriver.jumpThrottleMulpilier = Random.Range (driverSettings [randomLevel].jumpThrottleMulpilierMin, driverSettings [randomLevel].jumpThrottleMulpilierMax);
		AIDriver.jumpThrottleTime = Random.Range (driverSettings [randomLevel].jumpThrottleTimeMin, driverSettings [randomLevel].jumpThrottleTimeMax);
		AIDriver.targetDistanceFromPlayer = Random.Range (driverSettings [randomLevel].trgtDistFromPlayerMin, driverSettings [randomLevel].trgtDistFromPlayerMax);
		AIDriver.targetDistanceFromPlayerThreshold = Random.Range (driverSettings [randomLevel].trgtDistPlayerThresholdMin, driverSettings [randomLevel].trgtDistPlayerThresholdMax);
		AIDriver.maxAgressivenesOnBrakeDAC = Random.Range (driverSettings [randomLevel].maxAgressOnBrkDACMin, driverSettings [randomLevel].maxAgressOnBrkDACMax);
		AIDriver.minAgressivenesOnBrakeDAC = Random.Range (driverSettings [randomLevel].minAgressOnBrkDACMin, driverSettings [randomLevel].minAgressOnBrkDACMax);
		AIDriver.maxCorneringSpeedFactorDAC = Random.Range (driverSettings [randomLevel].maxCornerSpdFctrDACMin, driverSettings [randomLevel].maxCornerSpdFctrDACMax);
		AIDriver.minCorneringSpeedFactorDAC = Random.Range (driverSettings [randomLevel].minCornerSpdFctrDACMin, driverSettings [randomLevel].minCornerSpdFctrDACMax);

		// enableDAC comes from the level, not from the per-driver settings.
		AIDriver.enableDAC = levelSettings.enableDAC;

	}





	public IRDSCarControllerAI AddNewPlayerCar(Object car, IRDSOtherPlayers controls, string driverName) {
		


		if (levelSettings == null) {
			levelSettings = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		}

		
		// Places the car on the first free slot and registers it with the manager, opponents,
		// statistics and camera. It returns null when no slot is free or the prefab lacks
		// IRDSCarControllerAI.
		IRDSCarControllerAI playerControll = AddNewCar (car, false);
		
		if (playerControll == null) {
			return null;
		}
		
		IRDSCarControllInput playerInput = playerControll.GetComponent<IRDSCarControllInput> ();
		IRDSPlayerControls playercontrols = playerControll.GetComponent<IRDSPlayerControls> ();
		playerInput.SetCarPilot(true);		
		
		// Takes the next player number and advances the shared counter.
		playerControll.playerNumber = playerCounts;
		playerControll.respawnHeight = levelSettings.respawnHeight;
		playerCounts++;
		
		playerControll.enabled = true;
		
		// Driving aids are not set on this path; damage, fuel and gearbox settings are skipped for
		// external physics cars.
		if (!playerControll.isExternalCarPhysics) {
			playerInput.GetDrivetrain ().fuelConsumptionMultiplier = levelSettings.fuelComsumptionMultiplier;
			playerControll.GetComponent<IRDSCarDamage> ().disableDamage = levelSettings.disableDamage;
			playerInput.GetDrivetrain ().automatic = controls.automaticGearShifting;
			playerInput.GetDrivetrain ().automaticClucth = controls.automaticClutch;
		}
		
		playerControll.SetRespawnTimer (levelSettings.respawnTime);
		playerControll.SetUnstuckTime (levelSettings.unstuckTime);
		
		if (levelSettings.respawnAtWP) {
			playerControll.respawnAtWP = true;	
		} else {
			playerControll.respawnAtWP = false;
		}
		
		
		if (levelSettings.respwanActive) {
			playerControll.respawn = true;	
		} else {
			playerControll.respawn = false;
		}

		if (controls.controlDigital) {
			playerInput.SetDigitalControl(true);
		} else {
			playerInput.SetDigitalControl(false);
		}
		
		playerControll.answersName = controls.playerName;
		playerControll.pitsAutopilot = controls.pitsAutoPilot;
		playerControll.autoBrake = controls.autoBrake;
		playerControll.autoSteering = controls.autoSteering;
		playerControll.autoThrottle = controls.autoThrottle;
		
		
		playerInput.startEngine = controls.startEngineOnStart;
		
		
		// Copies the given bindings unless the car keeps its own input controls.
		if (playercontrols && !controls.controlAsigments.useCarInputControls) {
			PlayerControlsAsigment (ref playercontrols, controls.controlAsigments);

		}
		loadAI (ref playerControll, driverName, levelSettings.driverSettings);
		
		MeshRenderer[] rend = playerControll.GetComponentsInChildren<MeshRenderer> ();
		
		// Tints through r.materials, so each car gets its own material copies. With an empty
		// carShader array nothing is tinted.
		foreach (MeshRenderer r in rend) {
			
			foreach (Material m in r.materials) {
				foreach (Shader s in levelSettings.carShader) {
					

					if (levelSettings.shaderColorPropertyName.Length != 0) {
						foreach (string propertyName in levelSettings.shaderColorPropertyName) {
							if (controls.selectedCarColor.Length != 0 && m.shader.name == s.name) {
								m.SetColor(propertyName, controls.selectedCarColor[0]);
							}
						}
					} else if (controls.selectedCarColor.Length != 0 && m.shader.name == s.name) {
						m.SetColor("_Color", controls.selectedCarColor[0]);
					}
				}
			}
		}

		// Navigation is enabled and given the manager last, after the controller is configured.
		IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();
		IRDSNavigateTWaypoints newPlayerNavigation = playerControll.GetComponent<IRDSNavigateTWaypoints> ();
		newPlayerNavigation.enabled = true;
		newPlayerNavigation.SetManager (raceManager);
		newPlayerNavigation.lapCounterWidth = levelSettings.lapCounterWidth;
		
		return playerControll;
	}
	
	
	
	/// <summary>
	/// Registers a car that already exists in the scene as a player. The opponent array is taken
	/// before the car is added, so the car is not put into its own opponents list.
	/// </summary>
	public IRDSCarControllerAI AddNewPlayerCar(IRDSCarControllerAI player, IRDSOtherPlayers controls, string driverName) {
		
		if (levelSettings == null) {
			levelSettings = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		}

		
		if (player == null) {
			return null;
		}


		IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();
		// The snapshot is taken before the player is added, so the loop below leaves the player
		// out of its own opponent list.
		IRDSCarControllerAI[] Opponents = raceManager.OpponentsVar.ToArray();

		// Contains keeps a car from being listed twice in the manager.
		if (!raceManager.OpponentsVar.Contains (player)) {
			raceManager.OpponentsVar.Add (player);

		}
		
		// Adds the car to each earlier car's opponent list and refreshes that car's opponent
		// count.
		foreach (IRDSCarControllerAI opponent in Opponents) {
			
			if (!opponent.opponents.Contains (player)) {
				
				opponent.opponents.Add (player);
				opponent.UpdateOppQuantity ();
				
			}
		}
		
		IRDSStatistics stadistics = transform.root.GetComponentInChildren<IRDSStatistics> ();	
		IRDSCarCamera cameraScript = transform.root.GetComponentInChildren<IRDSCarCamera> ();
		
		
		IRDSCarControllInput playerInput = player.GetComponent<IRDSCarControllInput> ();
		playerInput.SetCarPilot(true);
		
		
		//Adding car to the race statistics
		if (stadistics) {
			stadistics.AddOpponent (player);
		}
		
		//Adding car to the camera
		if (cameraScript) {
			cameraScript.AddOpponent (player.GetComponent<IRDSCarControllInput> ());
		}

		
		
		player.respawnHeight = levelSettings.respawnHeight;
		
		// The car already exists, so no grid slot is reserved, but it still takes the next pit
		// number.
		player.pitNumber = pitNumber;
		pitNumber++;
		
		// Uses the race's static start time so timing lines up with cars already racing.
		player.SetStartTime(IRDSStatistics.raceStartTime);
		
		IRDSPlayerControls playercontrols = player.GetComponent<IRDSPlayerControls> ();
		
		player.playerNumber = playerCounts;
		playerCounts++;
		player.enabled = true;
		
		if (!player.isExternalCarPhysics) {
			playerInput.GetDrivetrain ().fuelConsumptionMultiplier = levelSettings.fuelComsumptionMultiplier;
			player.GetComponent<IRDSCarDamage> ().disableDamage = levelSettings.disableDamage;
			playerInput.GetDrivetrain ().automatic = controls.automaticGearShifting;
			playerInput.GetDrivetrain ().automaticClucth = controls.automaticClutch;
		}

		
		player.SetRespawnTimer (levelSettings.respawnTime);
		player.SetUnstuckTime (levelSettings.unstuckTime);
		
		if (levelSettings.respawnAtWP) {
			player.respawnAtWP = true;	
		} else {
			player.respawnAtWP = false;
		}
		
		
		if (levelSettings.respwanActive) {
			player.respawn = true;	
		} else {
			player.respawn = false;
		}

		
		if (controls.controlDigital) {
			playerInput.SetDigitalControl(true);
		} else {
			playerInput.SetDigitalControl(false);
		}
		
		player.answersName = controls.playerName;

		player.pitsAutopilot = controls.pitsAutoPilot;
		player.autoBrake = controls.autoBrake;
		player.autoSteering = controls.autoSteering;
		player.autoThrottle = controls.autoThrottle;
		
		
		playerInput.startEngine = controls.startEngineOnStart;
		
		
		if (playercontrols && !controls.controlAsigments.useCarInputControls) {
			PlayerControlsAsigment (ref playercontrols, controls.controlAsigments);
		}
		
		loadAI (ref player, driverName, levelSettings.driverSettings);
		

		MeshRenderer[] rend = player.GetComponentsInChildren<MeshRenderer> ();
		
		foreach (MeshRenderer r in rend) {
			
			foreach (Material m in r.materials) {
				foreach (Shader s in levelSettings.carShader) {
					

					if (levelSettings.shaderColorPropertyName.Length != 0) {
						foreach (string propertyName in levelSettings.shaderColorPropertyName) {
							if (controls.selectedCarColor.Length != 0 && m.shader.name == s.name) {
								m.SetColor(propertyName, controls.selectedCarColor[0]);
							}
						}
					} else if (controls.selectedCarColor.Length != 0 && m.shader.name == s.name) {
						m.SetColor("_Color", controls.selectedCarColor[0]);
					}
				}
			}
		}


		IRDSNavigateTWaypoints newPlayerNavigation = player.GetComponent<IRDSNavigateTWaypoints> ();
		newPlayerNavigation.enabled = true;
		newPlayerNavigation.SetManager (raceManager);
		newPlayerNavigation.lapCounterWidth = levelSettings.lapCounterWidth;
		
		return player;
	}

	
	
	
	/// <summary>
	/// Copies every binding and input-timing field from an assignment onto the car's player
	/// controls. The static method needs no instance.
	/// </summary>
	public static void PlayerControlsAsigment(ref IRDSPlayerControls playercontrols, IRDSControlAsigment controlAsigments) {
		playercontrols.steeringAxis = controlAsigments.steeringAxis;
		playercontrols.throttleAxis = controlAsigments.throttleAxis;
		playercontrols.brakeAxis = controlAsigments.brakeAxis;
		playercontrols.shiftUpButton = controlAsigments.shiftUpButton;
		playercontrols.shiftDownButton = controlAsigments.shiftDownButton;
		playercontrols.handbrakeButton = controlAsigments.handbrakeButton;
		playercontrols.clutchAxis = controlAsigments.clutchAxis;
		
		playercontrols.startEngineButton = controlAsigments.startEngineButton;
		
		playercontrols.nitroButton = controlAsigments.nitroButton;
		
		playercontrols.activateSirenButton = controlAsigments.activateSirenButton;
		
		playercontrols.activateSirenKey = controlAsigments.activateSirenKey;
		
		
		playercontrols.nitroKey = controlAsigments.nitroKey;
		
		playercontrols.throttleKey = controlAsigments.throttleKey;
		
		playercontrols.altThrottleKey = controlAsigments.altThrottleKey;
		
		playercontrols.brakesKey = controlAsigments.brakesKey;
		
		playercontrols.leftKey = controlAsigments.leftKey;
		
		playercontrols.rightKey = controlAsigments.rightKey;
		
		playercontrols.handbrakeKey = controlAsigments.handbrakeKey;
		
		playercontrols.shiftUpKey = controlAsigments.shiftUpKey;
		
		playercontrols.shiftDownKey = controlAsigments.shiftDownKey;
		
		playercontrols.clutchKey = controlAsigments.clutchKey;
		playercontrols.clutchButton = controlAsigments.clutchButton;
		
		playercontrols.startEngineKey = controlAsigments.startEngineKey;
		
		playercontrols.brakeRawInput = controlAsigments.brakeRawInput;
		playercontrols.steerRawInput = controlAsigments.steerRawInput;
		playercontrols.throttleRawInput = controlAsigments.throttleRawInput;
		playercontrols.clutchRawInput = controlAsigments.clutchRawInput;
		
		// Steering timing fields take the values of the assignment's steer fields under different
		// names.
		playercontrols.targetSteerCorrecTionFactor = controlAsigments.steerCorrectionFactor;
		playercontrols.targetSteerReleaseTime = controlAsigments.steerReleaseTime;
		playercontrols.targetSteerTime = controlAsigments.steerTime;
		playercontrols.targetVeloSteerReleaseTime = controlAsigments.veloSteerReleaseTime;
		playercontrols.targetVeloSteerTime = controlAsigments.veloSteerTime;
		
		// "Traction" values go to the OverDrivetrain and OnDrivetrain targets, the others to the
		// OffDrivetrain and plain targets.
		playercontrols.targetThrottleReleaseTimeOffDrivetrain = controlAsigments.throttleReleaseTime;
		playercontrols.targetThrottleTime = controlAsigments.throttleTime;
		playercontrols.targetThrottleTimeOverDrivetrain = controlAsigments.throttleTimeTraction;
		playercontrols.targetThrottleReleaseTimeOnDrivetrain = controlAsigments.throttleReleaseTimeTraction;
		playercontrols.clutchTime = controlAsigments.clutchTime;
		playercontrols.clutchReleaseTime = controlAsigments.clutchReleaseTime;
		
		playercontrols.controlType = controlAsigments.controlType;
		
		playercontrols.mobileControls = controlAsigments.mobileControls;
		
		playercontrols.mobileControlSelected = controlAsigments.mobileControlSelected;
		playercontrols.gearShifterButtons = controlAsigments.gearShifterButtons;
		
		playercontrols.useGearShifter = controlAsigments.useGearShifter;
		

	}



	
	
	
	public IRDSCarControllerAI AddNewAICar(Object car, Color carColor, string driverName) {
		
		
		if (levelSettings == null) {
			levelSettings = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		}
		
		
		// Places and registers the car like a player, but with the car pilot flag false.
		IRDSCarControllerAI AIDriver = AddNewCar(car, true);
		

		if (AIDriver == null) {
			return null;
		}

		IRDSCarControllInput AIDriverInput = AIDriver.GetComponent<IRDSCarControllInput> ();
		AIDriverInput.SetCarPilot(false);

		AIDriver.enabled = true;
		
		AIDriver.threeWideStyle = levelSettings.threeWideStyle;
		
		AIDriver.pitsAutopilot = false;
		AIDriver.respawnHeight = levelSettings.respawnHeight;
		AIDriverInput.SetDigitalControl(false);
		
		if (!AIDriver.isExternalCarPhysics) {
			AIDriverInput.GetDrivetrain ().fuelConsumptionMultiplier = levelSettings.fuelComsumptionMultiplier;
			AIDriver.GetComponent<IRDSCarDamage> ().disableDamage = levelSettings.disableDamage;
			// Sets the current gear and the wanted gear both to 2 so they agree.
			AIDriverInput.GetDrivetrain().SetGear(2);
			AIDriverInput.GetDrivetrain().gearWanted = 2;
		}
		
		AIDriver.SetRespawnTimer (levelSettings.respawnTime);
		AIDriver.SetUnstuckTime (levelSettings.unstuckTime);
		
		
		if (levelSettings.respawnAtWP) {
			AIDriver.respawnAtWP = true;	
		} else {
			AIDriver.respawnAtWP = false;
		}
		
		
		if (levelSettings.respwanActive) {
			AIDriver.respawn = true;	
		} else {
			AIDriver.respawn = false;
		}
		
		// Renderers are collected before the "Depth" child is added. That child has no renderer,
		// so the result is the same either way.
		MeshRenderer[] rend = AIDriver.GetComponentsInChildren<MeshRenderer> ();
		
		loadAI (ref AIDriver, driverName, levelSettings.driverSettings);
		
		createDepthPointForCamera (AIDriver.transform);
		
		foreach (MeshRenderer r in rend) {
			foreach (Material m in r.materials) {
				foreach (Shader s in levelSettings.carShader) {
					// Every material with a matching shader gets carColor, on each listed property
					// or on "_Color".
					if (m.shader.name == s.name) {
						if (levelSettings.shaderColorPropertyName.Length != 0) {
							foreach (string propertyName in levelSettings.shaderColorPropertyName) {
								m.SetColor (propertyName, carColor);
							}
						} else {
							m.SetColor ("_Color", carColor);
						}
					}
				}
			}
		}
		
		
		IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();
		IRDSNavigateTWaypoints newPlayerNavigation = AIDriver.GetComponent<IRDSNavigateTWaypoints> ();
		newPlayerNavigation.enabled = true;
		newPlayerNavigation.SetManager (raceManager);
		newPlayerNavigation.lapCounterWidth = levelSettings.lapCounterWidth;
		
		return AIDriver;
	}
	
	
	
	public IRDSCarControllerAI AddNewAICar(IRDSCarControllerAI AI, Color carColor, string driverName) {
		
		if (levelSettings == null) {
			levelSettings = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		}

		if (AI == null) {
			return null;
		}

		
		// Opponents are taken before the car is added, so it is not put into its own list.
		IRDSCarControllerAI[] Opponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
		
		IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();
		
		if (!raceManager.OpponentsVar.Contains (AI)) {
			raceManager.OpponentsVar.Add (AI);

		}
		
		foreach (IRDSCarControllerAI opponent in Opponents) {
			
			if (!opponent.opponents.Contains (AI)) {
				
				opponent.opponents.Add (AI);
				opponent.UpdateOppQuantity ();
				
			}
		}
		
		
		IRDSStatistics stadistics = transform.root.GetComponentInChildren<IRDSStatistics> ();	
		IRDSCarCamera cameraScript = transform.root.GetComponentInChildren<IRDSCarCamera> ();
		
		
		IRDSCarControllInput AIDriverInput = AI.GetComponent<IRDSCarControllInput> ();
		AIDriverInput.SetCarPilot(false);
		
		//Adding car to the race statistics
		if (stadistics) {
			stadistics.AddOpponent (AI);
		}
		
		//Adding car to the camera
		if (cameraScript) {
			cameraScript.AddOpponent (AI.GetComponent<IRDSCarControllInput> ());
		}
		
		
		AI.respawnHeight = levelSettings.respawnHeight;
		
		// An existing car gets the next pit number but no grid slot.
		AI.pitNumber = pitNumber;
		pitNumber++;
		
		// Joins the running race clock.
		AI.SetStartTime(IRDSStatistics.raceStartTime);
		
		if (!AI.isExternalCarPhysics) {
			AIDriverInput.GetDrivetrain ().SetGear (2);
			AIDriverInput.GetDrivetrain ().gearWanted = 2;
			
			AI.GetComponent<IRDSCarDamage> ().disableDamage = levelSettings.disableDamage;
		
			AIDriverInput.GetDrivetrain ().fuelConsumptionMultiplier = levelSettings.fuelComsumptionMultiplier;
		}
		
		AI.enabled = true;
		
		AI.threeWideStyle = levelSettings.threeWideStyle;
		
		AI.pitsAutopilot = false;
		
		AIDriverInput.SetDigitalControl(false);

		AI.SetRespawnTimer (levelSettings.respawnTime);
		AI.SetUnstuckTime (levelSettings.unstuckTime);

		if (levelSettings.respawnAtWP) {
			AI.respawnAtWP = true;	
		} else {
			AI.respawnAtWP = false;
		}

		if (levelSettings.respwanActive) {
			AI.respawn = true;	
		} else {
			AI.respawn = false;
		}

		MeshRenderer[] rend = AI.GetComponentsInChildren<MeshRenderer> ();
		
		loadAI (ref AI, driverName, levelSettings.driverSettings);
		
		createDepthPointForCamera (AI.transform);
		
		foreach (MeshRenderer r in rend) {
			
			foreach (Material m in r.materials) {
				foreach (Shader s in levelSettings.carShader) {
					
					
					if (m.shader.name == s.name) {
						
						if (levelSettings.shaderColorPropertyName.Length != 0) {
							foreach (string propertyName in levelSettings.shaderColorPropertyName) {
								m.SetColor (propertyName, carColor);
							}
						} else {
							m.SetColor ("_Color", carColor);
						}
						
					}
				}
				
			}
			
			
		}
		
		
		IRDSNavigateTWaypoints newPlayerNavigation = AI.GetComponent<IRDSNavigateTWaypoints> ();
		newPlayerNavigation.enabled = true;
		newPlayerNavigation.SetManager (raceManager);
		newPlayerNavigation.lapCounterWidth = levelSettings.lapCounterWidth;
		
		return AI;
	}
	
	
	
	/// <summary>
	/// Converts the rotation to Euler angles and forwards to the Vector3 overload.
	/// </summary>
	public IRDSCarControllerAI AddNewObstacle(Object car, bool hitMe, Vector3 position, Quaternion rotation) {
		
		return AddNewObstacle (car, hitMe, position, rotation.eulerAngles);
	}
	

	/// <summary>
	/// Spawns an obstacle that drives on the waypoints with the car pilot flag false. The hitMe
	/// argument is not read here.
	/// </summary>
	public IRDSCarControllerAI AddNewObstacle(Object car, bool hitMe, Vector3 position, Vector3 rotation) {
		
		if (levelSettings == null) {
			levelSettings = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		}
		
		
		// Spawns at the given pose rather than on a grid slot.
		IRDSCarControllerAI tempObstacle = AddObstacle (car, position, rotation);
		

		
		if (tempObstacle == null) {
			return null;
		}
		
		IRDSCarControllInput tempObstacleInput = tempObstacle.GetComponent<IRDSCarControllInput> ();
		
		tempObstacle.GetComponent<IRDSNavigateTWaypoints> ().enabled = true;
		
		tempObstacleInput.SetCarPilot(false);
		tempObstacle.enabled = true;
		
		IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();

		IRDSNavigateTWaypoints tempObstacleNavigation = tempObstacle.GetComponent<IRDSNavigateTWaypoints> ();
		tempObstacleNavigation.enabled = true;
		// Obstacles get the manager but no lap counter width.
		tempObstacleNavigation.SetManager (raceManager);

		return tempObstacle;
		
	}
	
	
	//ADD NEW CAR FUNCTIONS
	IRDSCarControllerAI AddObstacle(Object car, Vector3 position, Vector3 rotation) {
		
		if (levelSettings == null) {
			levelSettings = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		}
		
		
		GameObject tempObj = Instantiate (car, position, Quaternion.Euler(rotation)) as GameObject;
		
		// Snapshot taken before the new obstacle is added.
		IRDSCarControllerAI[] Opponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();
		
		tempObj.SetActive (true);
		IRDSCarControllerAI tempAI = tempObj.GetComponent<IRDSCarControllerAI> ();

		if (!tempAI) {
			tempAI = tempObj.AddComponent<IRDSCarControllerAI>();
		}

		IRDSWPManager wayPointsScript = transform.root.GetComponentInChildren<IRDSWPManager>();

		// Uses the manager referenced by the root's waypoint manager.
		wayPointsScript.manager.OpponentsVar.Add(tempAI);

		foreach (IRDSCarControllerAI opponent in Opponents) {
			opponent.UpdateOppQuantity ();
		}
		
		return tempAI;
	}
	
	#region newCarCreation


	public IRDSCarControllerAI AddNewCar(Object car, bool isAI) {
		
		if (levelSettings == null) {
			levelSettings = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));
		}

		// Re-reads the slots under FO on each call. Index 0 is FO itself.
		Transform[] tempObjects = FO.GetComponentsInChildren<Transform> ();
		IRDSCarControllerAI[] Opponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();

		IRDSWPManager wayPointsScript = transform.root.GetComponentInChildren<IRDSWPManager>();

		// If every slot is already used, lastGridPosition stays past the last slot and the range
		// check below refuses the car. The slot is marked used once the car is placed.
		lastGridPosition = usedGridPosition.Length;
		// Picks the lowest free slot, so slots freed by RemoveCar are reused first.
		for (int i = 0; i < usedGridPosition.Length; i++) {
			if (!usedGridPosition [i]) {
				lastGridPosition = i;
				break;
			}
		}


		// Example: 10 slots give 11 transforms. Free slot 9 passes as 10 < 11, while all slots
		// used gives 11 and the car is refused.
		if (lastGridPosition + 1 < tempObjects.Length) {
			

			// With draggingDC, cars are refused once pitNumber passes PitsReference.
			if (!wayPointsScript.draggingDC || (wayPointsScript.draggingDC && pitNumber <= wayPointsScript.PitsReference)) {
				
				GameObject temp = Instantiate (car, tempObjects [lastGridPosition + 1].position, tempObjects [lastGridPosition + 1].rotation) as GameObject;
				temp.SetActive (true);
				IRDSCarControllerAI newAIRacer = temp.GetComponent<IRDSCarControllerAI> ();


				// A prefab without IRDSCarControllerAI is destroyed and null is returned.
				if (newAIRacer) {

					IRDSManager raceManager = transform.root.GetComponentInChildren<IRDSManager>();
					if (!raceManager.OpponentsVar.Contains (newAIRacer)) {
						raceManager.OpponentsVar.Add (newAIRacer);

					}
					
					// Each earlier car learns of the newcomer once and refreshes its opponent
					// count.
					foreach (IRDSCarControllerAI opponent in Opponents) {
						
						if (!opponent.opponents.Contains (newAIRacer)) {
							
							opponent.opponents.Add (newAIRacer);
							opponent.UpdateOppQuantity ();
							
						}
					}




					IRDSStatistics stadistics = transform.root.GetComponentInChildren<IRDSStatistics> ();	
					IRDSCarCamera cameraScript = transform.root.GetComponentInChildren<IRDSCarCamera> ();
					
					// The car pilot flag is set to the opposite of isAI.
					newAIRacer.GetCarInputs().SetCarPilot(!isAI);
					
					//Adding car to the race statistics
					if (stadistics) {
						stadistics.AddOpponent (newAIRacer);
					}

					//Adding car to the camera
					if (cameraScript) {
						cameraScript.AddOpponent (newAIRacer.GetComponent<IRDSCarControllInput> ());
					}
					

					// The slot is reserved and both counters advance only after the car is fully
					// registered.
					newAIRacer.pitNumber = pitNumber;
					newAIRacer.myGridPosition = lastGridPosition;
					usedGridPosition [lastGridPosition] = true;
					lastGridPosition++;
					pitNumber++;

					// Joins the running race clock.
					newAIRacer.SetStartTime(IRDSStatistics.raceStartTime);



					return newAIRacer;
					
				} else {
					Object.Destroy (temp);
					return null;	
				}
				
			}
		}


		return null;
	}


	/// <summary>
	/// Refuses to remove the only registered car. On success it clears the car from the other cars'
	/// lists, from the camera and from the statistics, frees its grid slot, takes it off the
	/// manager and destroys it.
	/// </summary>
	public bool RemoveCar(IRDSCarControllerAI car) {


		// Snapshot of the registered cars. A lone registered car is never removed.
		IRDSCarControllerAI[] Opponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();

		if (Opponents.Length == 1) {
			return false;
		}

		bool removed = false;

		foreach (IRDSCarControllerAI opponent in Opponents) {
			// Instance IDs keep the car being removed out of its own update.
			if (car.GetInstanceID() != opponent.GetInstanceID()) {
			
				// removed becomes true if any other car had this car in its opponent list.
				removed |= opponent.opponents.Remove(car);

				Debug.Log(removed);

				opponent.UpdateOppQuantity ();
			
				Debug.Log(removed);
				Debug.Break();
			}
		}
		
		IRDSCarCamera cameraScript = transform.root.GetComponentInChildren<IRDSCarCamera> ();
		//Removing car from the camera
		if (cameraScript) {
			cameraScript.RemoveOpponent (car.GetComponent<IRDSCarControllInput> ());
		}

		IRDSStatistics stadistics = transform.root.GetComponentInChildren<IRDSStatistics> ();	
		//Removing car from the race statistics
		if (stadistics) {
			stadistics.RemoveOpponent (car);
		}

		// The grid slot and pit counters are only released when the car was in another car's
		// opponent list.
		if (removed) {
			lastGridPosition--;
			pitNumber--;
			// Frees the slot stored in myGridPosition so AddNewCar can reuse it.
			usedGridPosition[car.myGridPosition] = false;
			transform.root.GetComponent<IRDSManager>().OpponentsVar.Remove(car);

			// Destroyed only after it is taken off the manager, the camera and the statistics.
			Object.Destroy(car.gameObject);
			return true;
		
		}

		return false;
	}


	/// <summary>
	/// Adds a car created elsewhere, for example over the network, to the manager, to every
	/// opponent's opponents list, to the statistics and to the camera. It does nothing for null, and
	/// the Contains checks avoid listing a car twice.
	/// </summary>
	public void RegisterNewCar(IRDSCarControllerAI car, bool isNetworkCar) {

		if (car == null) {
			return;
		}



		// The network flag is set before the car is registered anywhere.
		car.isNetworkCar = isNetworkCar;

		// Snapshot taken before the car is added, so it does not land in its own opponent list.
		IRDSCarControllerAI[] Opponents = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();


		IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();
		// No grid slot, pit number or start time is set here; the car keeps the ones it was given.
		if (!raceManager.OpponentsVar.Contains (car)) {
			raceManager.OpponentsVar.Add (car);
		}
		
		foreach (IRDSCarControllerAI opponent in Opponents) {
			
			if (!opponent.opponents.Contains (car)) {
				
				opponent.opponents.Add (car);
				opponent.UpdateOppQuantity ();
				
			}
		}
		


		IRDSStatistics stadistics = transform.root.GetComponentInChildren<IRDSStatistics> ();	
		IRDSCarCamera cameraScript = transform.root.GetComponentInChildren<IRDSCarCamera> ();
		
		
		//Adding car to the race statistics
		if (stadistics) {
			stadistics.AddOpponent (car);
		}
		
		//Adding car to the camera
		if (cameraScript) {
			cameraScript.AddOpponent (car.GetComponent<IRDSCarControllInput> ());
		}

	}

	#endregion
}
