using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The race's settings, set in the menu or the scene; IRDSPlaceCars copies them onto its
/// CurrentLevelSettings object and places the cars from that copy.
/// </summary>
public class IRDSLevelLoadVariables : MonoBehaviour
{
	/// <summary>
	/// A group of car resource paths, used only while enabled.
	/// </summary>
	[System.Serializable]
	public class IRDSCarsPaths
	{
		public bool enabled;
		public List<string> preloadedCarsPath;
	}

	/// <summary>
	/// The car, grid slot, name, colour and (optionally) own driver settings of one AI driver.
	/// </summary>
	[System.Serializable]
	public class CarDriver
	{
		//name of the car prefab or resource path
		public string car;
		public int gridPosNumber;
		//use driverSettings below instead of the level's driverSettings
		public bool useOwnSettings;
		public string driverName;
		public DriversSettings driverSettings;
		public Color carColor;
	}

	//race
	public IRDSManager.RaceModes raceModes;
	public int laps;
	public string trackToRace;
	public bool lastManStandingIsByTime;
	public float lastManStandingCounterTime;
	public float lapCounterWidth;

	//main player
	public string playerName;
	//name of the player's car prefab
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
	public IRDSOtherPlayers[] otherPlayers;
	//the player cars are taken out of the AI pool
	public bool uniquePlayersCars;
	//no player car: every car is driven by the AI
	public bool AIcarDemo;

	//AI drivers
	public int numberOfAiCars;
	//range of driverSettings indices the AI skill is drawn from
	public int levelOfAICarsMin, levelOfAICarsMax;
	public DriversSettings[] driverSettings;
	public string[] driversNames;
	public bool randomAIDrivers;
	public bool assignCarsToAIDrivers;
	public List<CarDriver> carsDrivers;
	//one colour per AI, in driver name order
	public Color[] carAiColors;
	public bool threeWideStyle;
	//dynamic AI cornering
	public bool enableDAC;

	//cars
	//Resources folders and prefabs the racing cars are drawn from
	public string[] carsFolders;
	public Object[] CarsForRace;
	public bool instantiateCarsManually;
	//load cars from the path lists instead of the folders
	public bool preloadCarsEnabled;
	public List<IRDSCarsPaths> preloadedCarsPath, preloadedCopsCarsPath;
	//materials with these shaders get the car colour, on these properties ("_Color" when empty)
	public Shader[] carShader;
	public string[] shaderColorPropertyName;
	public bool disableDamage;
	public float fuelComsumptionMultiplier;
	public bool activateNitro, activateNitroForAI, activateNitroForPlayers;
	public bool overrideNitroInputAI, overrideNitroInputPlayer;

	//grid
	public bool randomGrid, randomGridAI;

	//respawn
	public bool respwanActive, respawnAtWP, alwaysRespawnPlayers, alwaysRespawnAI;
	public float respawnTime, unstuckTime, respawnSpeed, respawnHeight;
	//layer of cars that did not finish
	public int dnfLayer;
	public bool dnfCarsOnOtherLayer;

	//cops
	public bool activateCopMode;
	public int numberOfCops;
	public string[] copCarsFolders;
	public Object[] copsForRace;
	public bool useRandomCopCarsColors;
	//cops are not counted among the AI cars
	public bool dontAddCops;
	//cops start along the racing line instead of on the grid
	public bool spawnCopsAtRandomPos;
	public float agresivenessMultiplier, copBrakeRange, copPatrolSpeed, copLockOnDistance;

	//capture the flag
	public GameObject flag;
	public bool flagByWaypoint;
	public Vector3 flagInitialPosition;
	public int flagInitialWaypoint;
	//euler angles
	public Vector3 flagRotation;

	//camera and labels
	//name of the camera view child to start in
	public string preferredCameraView;
	public bool initialPreviewOnRace;
	public float initialViewSpeed;
	public bool addDriverNamesOnTopOfCars;
	public GameObject driverNameslabel;
	//offset of the name label above the car's top
	public Vector3 labelOffset;
}
