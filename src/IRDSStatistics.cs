/*
 * Drives a racing HUD built from legacy GUIText and GUITexture objects: a start countdown, the
 * current car's position, lap and lap time, a minimap with one icon per car, a standings list, and
 * extra textures and labels set up in the Inspector. Start collects the cars from the manager,
 * builds one GUI object per car, lays out every element using a scale factor taken from screen
 * width, and then hides everything. Each frame, Update runs the countdown until racing is allowed
 * and sorts the car list into standings order. At most every lastTimeCalled seconds it redraws
 * icons and standings text, with driverGUIs kept index-aligned to the opponents list. Several
 * race-state values are static, so other code shares them through the Get and Set methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class IRDSStatistics : MonoBehaviour
{
    /// <summary>
    /// An extra text element set up in the Inspector. Its position is a fraction of screen size,
    /// and its display flags let CheckOtherTexturesStatus show it only for a given race mode or
    /// condition.
    /// </summary>
    [System.Serializable]
    public class IRDSLabels {
        public GUIText guitext; 
        /// <summary>
        /// When set, the label's height offset scales with screen width instead of screen height,
        /// as worked through in createNewTexturesAndLabels.
        /// </summary>
        public bool stickTogether;
        public bool displayCheckPointTimer;
        public bool displayOnWrangway;
        public bool displayLastManTimer;
        public bool displaySpeedTrap;
        public Vector2 position = Vector2.zero;
        public int fontSize = 10;
        public Color color = Color.white;
        public bool active = true;
    }
    /// <summary>
    /// An extra image element. Width and height are in pixels for a 1500-pixel-wide reference
    /// screen and are multiplied by wPC. OffSetX and OffSetY are fractions of the screen space left
    /// free around the texture.
    /// </summary>
    [System.Serializable]
    public class IRDSTextures {
        public GUITexture guiTexture; 
        public float width = 200;
        public float height = 200;
        public float OffSetX = 0;
        public float OffSetY = 0;
        public bool stickTogether;
        public bool useForInGameStandings = false;
        public bool useForFinalStandings = false;
        public bool displayOnWrangway;
        public bool active = true;
        /// <summary>
        /// When true, OffSetX and OffSetY become fractions of the whole screen rather than of the
        /// screen minus the texture's size.
        /// </summary>
        public bool oldPosition = true;
    }
    [SerializeField]
    public IRDSTextures[] newTextures;
    [SerializeField]
    public IRDSLabels[] newLabels;
    public bool newLabAndTexturesInitialized = false;
    public bool showCarNameEndStats;
    public bool showDriverLapTimeEndStats;
    public bool showDriverLapsEndStats;
    public bool showDriverTotalTimeEndStats;
    public int statsEndLineSpace;
    public int statsLineSpace;
    public Font statsEndFonts;
    public int statsEndFontSize;
    public bool lineMinimap;
    public bool verticalMinimap;
    /// <summary>
    /// Compared with the current car's lap on each redraw; the car lap label is rewritten whenever
    /// the two differ.
    /// </summary>
    public int currentCarLastLap;
    public IRDSManager manager;
    public bool showDriverSpeed;
    public bool showDriverSpeedEndStats;
    public bool showSpeedInKMH;
    public bool showSpeedInKMHEndStats;
    
    /// <summary>
    /// Static, so other code reads it through GetTotalLaps. Start sets it from laps, clamped to at
    /// least 1.
    /// </summary>
    public static int totalLaps = 5;
    private float xRes;
    private float yRes;
    /// <summary>
    /// Time.time when Start ran; every countdown second is measured from this value.
    /// </summary>
    public static float startTimerTime = 0;
    /// <summary>
    /// Time.time at the moment the countdown reached go; the same value is handed to every car
    /// through SetStartTime.
    /// </summary>
    public static float raceStartTime = 0;
    /// <summary>
    /// Seconds since the last standings redraw, compared against lastTimeCalled to throttle
    /// drawing.
    /// </summary>
    public static float lapLast = 0;
    public AudioClip beepSound;
    public AudioClip beepSound2;
    public bool playerStats = true;
    public bool position = true;
    public bool lap = true;
    public bool lapTimes = true;
    public bool miniMaps = true;
    public float guiTextureWidth = 762;
    public float guiTextureHeight = 510;
    public float miniMapWidth = 200;
    public float miniMapHeight = 200;
    public float mapSpotWidth = 500;
    public float mapSpotHeight = 500;
    /// <summary>
    /// Side of a normal minimap icon in reference pixels; half of it is subtracted to center each
    /// icon on its car's map point.
    /// </summary>
    public float mapSpotSize = 10;
    public float guiTextureWidth2 = 762;
    public float guiTextureHeight2 = 510;
    public Color statsColor = Color.white;
    public Color statsHighlightColor = Color.yellow;
    public float standingsWidth = 200;
    public float standingsHeight = 200;
    public bool answersToggle = true;
    public bool carNameToggle;
    public bool driverLaps;
    public bool driverLapTime;
    public bool standingsExtraIcons;
    public Font font;
    public int fontSize;
    public int laps = 5;
    /// <summary>
    /// Every car in the race. Update re-sorts it each frame, so the car at index i holds race
    /// position i + 1.
    /// </summary>
    private List<IRDSCarControllerAI> opponents = new List<IRDSCarControllerAI>();
    /// <summary>
    /// One GameObject per car, carrying a GUITexture for the minimap icon and a GUIText for the
    /// standings line. Entry i is drawn for opponents[i], so both lists must keep the same length.
    /// </summary>
    private List<GameObject> driverGUIs = new List<GameObject>();
    public Texture2D spot;
    public Texture2D spot2;
    public GUITexture mapMinimap;
    public Transform miniMapTarget;
	
    /// <summary>
    /// Minimum seconds between standings and minimap redraws; with 0.2 they refresh about five
    /// times a second whatever the frame rate.
    /// </summary>
    public float lastTimeCalled = 0.2f;
    private float lastRedrawTime;
    private AudioSource audioSource;
    private AudioSource audioSource2;
    public GUIText positionLabel;
    public IRDSCarCamera carCamera;
    public Color positionColor = Color.white;
    public GUIText carLapLabel;
    public GUIText positionLabelText;
    public Font positionFont;
    public int positionFontSize;
    public Vector2 positionLabelOffset = Vector2.zero;
    public Font positionLabelFont;
    public int positionLabelFontSize;
    public Vector2 positionLabelTextOffset = Vector2.zero;
    /// <summary>
    /// The car the HUD follows. It is static and shared through GetCurrentCar and SetCurrentCar;
    /// most per-frame work is skipped while it is null.
    /// </summary>
    public static IRDSCarControllerAI currentCar;
    public Color positionColorText = Color.white;
    public GUIText lapLabelText;
    public Font lapFont;
    public int lapFontSize;
    public Vector2 lapLabelOffset = Vector2.zero;
    public Font carLapFont;
    public int carLapFontSize;
    public Color carLapColor;
    public Vector2 carLapLabelOffset = Vector2.zero;
    private int countdownSecond;
    /// <summary>
    /// Stays false until the countdown reaches go. Awake resets it, so each new scene starts with
    /// racing locked.
    /// </summary>
    public static bool getCanRace = false;
    /// <summary>
    /// Ratio of screen width to a 1500-pixel reference. At 1920 pixels wide it is 1.28, so a
    /// 200-pixel minimap is drawn 256 pixels wide.
    /// </summary>
    private float wPC;
    /// <summary>
    /// World size of the mapped area in x and z. When left at zero, the active terrain's size is
    /// used instead.
    /// </summary>
    public Vector2 terrainSize = Vector2.zero;
    public bool reverseCountDown = true;
    public int startCounterTime = 3;
    public string goText = "Race!";
    public string laptimeText = "Lap time: ";
    public Color lapColorText = Color.white;
    public GUIText lapTimeLabel;
    public int lapTimeFontSize;
    public Font lapTimeFont;
    public Color lapColor = Color.white;
    public Vector2 lapTimeLabelOffset = Vector2.zero;
    private int currentPosition;
    private bool standingsGUIsActivated;
    private float offsetMiniMapTexW;
    private float offsetMiniMapTexH;
    private float offsetStandingTexW;
    private float offsetStandingTexH;
    private float _minimapStandingTexturesSize;
    private string lapTime;
    private int days;
    private int hours;
    private int minutes;
    private int seconds;
    private int milliseconds;
    public int lastCount;
    /// <summary>
    /// Per-element layout flags: index 0 lapLabelText, 1 carLapLabel, 2 positionLabelText, 3
    /// positionLabel, 4 lapTimeLabel, 5 the standings text, 6 the minimap. A set flag makes that
    /// element's vertical offset scale with screen width rather than height.
    /// </summary>
    public bool[] stickTogether = new bool[9];
    public Vector2 mapIconsOffset = Vector2.zero;
    public float statsEndOffSetX = 0.5f;
    public float statsEndOffSetY = 0.5f;
    public bool showDriverNameEndStats = true;
    public Color statsEndColor = Color.white;
    public Color statsEndHighlightColor = Color.yellow;
    public bool dontAddCops = true;
    /// <summary>
    /// One builder reused for every standings line; it is cleared to zero length before each line
    /// instead of being reallocated.
    /// </summary>
    public StringBuilder displayedText = new StringBuilder(50);
    public bool enableEndRaceStandings = true;
    public float currentCarIconSize = 20f;
    #region GetandSetMethods

    public static bool GetCanRace()
    {
        return getCanRace;
    }
    public static void SetCanRace(bool flag)
    {
        getCanRace = flag;
    }
    public static IRDSCarControllerAI GetCurrentCar()
    {
        return currentCar;
    }
    public static void SetCurrentCar(IRDSCarControllerAI car)
    {
        currentCar = car;
    }
    public IRDSCarCamera GetCarCamera()
    {
        return carCamera;
    }
    public static int GetTotalLaps()
    {
        return totalLaps;
    }
    public bool GetPlayerStatsActive()
    {
        return playerStats;
    }
    public bool GetPositionActive()
    {
        return position;
    }
    public bool GetLapActive()
    {
        return lap;
    }
    public bool GetLapTimesActive()
    {
        return lapTimes;
    }
    public bool GetMiniMapsActive()
    {
        return miniMaps;
    }

    public void SetPlayerStatsActive(bool active)
    {
        playerStats = active;
    }
    public void SetPositionActive(bool active)
    {
        position = active;
    }
    public void SetLapActive(bool active)
    {
        lap = active;
    }
    public void SetLapTimesActive(bool active)
    {
        lapTimes = active;
    }
    public void SetMiniMapsActive(bool active)
    {
        miniMaps = active;
    }
    public IRDSCarControllerAI[] GetAllDrivers()
    {
        return opponents.ToArray();
    }
    public List<IRDSCarControllerAI> GetAllDriversList()
    {
        return opponents;
    }
    /// <summary>
    /// Adds a car only when it has a drivetrain and is not already listed. It then appends one
    /// driver GUI, so opponents and driverGUIs keep the same length.
    /// </summary>
    public void AddOpponent(IRDSCarControllerAI newOpp) 
    {
        if (newOpp.GetCarInputs().GetDrivetrain() != null && !opponents.Contains(newOpp))
        {
            opponents.Add(newOpp);
            AddOneOpponentVars();
        }
    }
    /// <summary>
    /// Removes the last driver GUI when the car was listed, so the two lists stay the same length;
    /// the icons are re-paired by index on the next draw.
    /// </summary>
    public bool RemoveOpponent(IRDSCarControllerAI Opp)
    {
        bool rem = opponents.Remove(Opp);
        if (rem)
            RemoveOpponentVars();
        return rem;
    }
    /// <summary>
    /// Returns the value drawPlayersStats last wrote, which can trail the per-frame sort by up to
    /// lastTimeCalled seconds.
    /// </summary>
    public int GetCarPosition(IRDSCarControllerAI carToFind)
    {
        return carToFind.racePosition;
    }
    #endregion

    void Awake() 
    {
        // Layout code indexes stickTogether directly up to index 6, so an empty array is replaced
        // with nine false flags before anything reads it.
        if (stickTogether == null || stickTogether.Length == 0)
        {
            stickTogether = new bool[9];
        }
        // The manager is looked up on the root of this object's hierarchy; Start reads its car
        // list and the layout code reads its race mode.
        manager = transform.root.GetComponent<IRDSManager>();
        getCanRace = false;

        // Opponents
        opponents = new List<IRDSCarControllerAI>();
    }

    void Start()
    {
        // All layout sizes are pixels for a 1500-pixel-wide screen and get multiplied by wPC.
        wPC = Screen.width / 1500.0f;
        xRes = Screen.width;
        yRes = Screen.height;
        // A laps value of 0 or below becomes 1, so lap labels never show a zero total.
        totalLaps = (laps < 1) ? 1 : laps;
        // Sounds
        audioSource = CreateAudioSource(beepSound2, false, 1, false);
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource2 = CreateAudioSource(beepSound, false, 1, false);
        audioSource2.rolloffMode = AudioRolloffMode.Linear;

        // Get the right offset to match the texture inside the minimap

        offsetMiniMapTexW = (Screen.width - miniMapWidth * wPC);
        // These offsets are the screen space left over once an element is subtracted. On a
        // 1500x900 screen with a 200-pixel minimap, wPC is 1 and the free space is 1300 by 700;
        // placement then multiplies these values by Inspector fractions.
        offsetMiniMapTexH = (Screen.height - miniMapHeight * wPC);
        offsetStandingTexW = (Screen.width - standingsWidth * wPC);
        offsetStandingTexH = (Screen.height - standingsHeight * wPC);


        // Opponents

        foreach (IRDSCarControllerAI o in manager.OpponentsVar)
        {
            // Cars using external physics are accepted here without a drivetrain, whereas
            // AddOpponent always requires one.
            if (o.GetCarInputs().GetDrivetrain() != null || o.isExternalCarPhysics)
            {
                // When dontAddCops is set, cars in cop mode are skipped unless GetCarPilot is true
                // for them.
                if(!dontAddCops || (dontAddCops && !o.copMode || o.GetCarInputs().GetCarPilot()))
                {
                    if(!opponents.Contains(o))
                    {
                        opponents.Add(o);
                    }
                }
            }
        }
        // Driver GUIs are built only after the list is complete, so GUI index i matches car index
        // i.
        getOpponentsVars();
        
        // Get the Timer start time
        lastRedrawTime = TimerStart();
        // The countdown is measured from this moment, not from when the camera later gets a
        // target, so a late target joins the count partway through.
        startTimerTime = TimerStart();
        // Initializing
        carCamera = UnityEngine.Object.FindObjectOfType(typeof(IRDSCarCamera)) as IRDSCarCamera;
        // The countdown text lives on the car camera; it is hidden until startRace starts writing
        // to it.
        carCamera.infoText.enabled = false;
        createMinimap();
        createNewTexturesAndLabels();
        createPositionGUI();
        createLapGUI();
        createLapTime();
        // Everything built above stays hidden until Update first sees a camera target and calls
        // activateGUI.
        deactivateGUI();
        // Half the icon size, used to center minimap icons on their points.
        _minimapStandingTexturesSize = mapSpotSize / 2;
    }

    void Update()
    {
        // Flags the followed car's sound controller each frame, so the current car's sound can be
        // told apart from the others.
        if(IRDSStatistics.GetCurrentCar() != null && IRDSStatistics.GetCurrentCar().GetCarInputs() != null && IRDSStatistics.GetCurrentCar().GetCarInputs().soundController != null)
        {
            IRDSStatistics.GetCurrentCar().GetCarInputs().soundController.currentCar = true;
        }
        // Nothing runs while the game is paused (timeScale 0), while a car is being selected, or
        // in free camera mode.
        if (Time.timeScale != 0 && !IRDSCarCamera.selectVar && !carCamera.freeCamera)
        {
            if (!getCanRace)
            {
                
                if (carCamera.target != null)
                {
                    // The count returned by startRace is stored, so the post-go branch keeps
                    // working from the same seconds value.
                    countdownSecond = startRace(countdownSecond);

                    // The flag makes activateGUI run only once, on the first frame a camera target
                    // exists.
                    if (carCamera.target && !standingsGUIsActivated)
                    {
                        standingsGUIsActivated = true;
                        activateGUI();
                    }
                }
            }
            else
            {
                // After go, the info text stays visible until the rounded elapsed second passes
                // startCounterTime + 1. With a value of 3, it disappears once 4.5 seconds have
                // passed since Start.
                countdownSecond = Mathf.RoundToInt(getEllapsedTime(startTimerTime)) % 60;
                if (countdownSecond > (startCounterTime + 1))
                {
                    carCamera.infoText.enabled = false;
                }
                CheckOtherTexturesStatus();
                
            }
            lapLast = getEllapsedTime(lastRedrawTime);
            // Sorting every frame keeps opponents in standings order; searchMyPosition and
            // drawPlayersStats read positions as index + 1.
            opponents.Sort(new Comparison<IRDSCarControllerAI>(compareOppPosition));
            CheckOtherTexturesStatus();
            if (currentCar != null)
            {
                // The heavier icon and text redraw runs only once lapLast exceeds lastTimeCalled,
                // and the timer is reset first.
                if (lapLast > lastTimeCalled)
                {
                    lastRedrawTime = TimerStart();
                    if (carCamera.target && currentCarLastLap != currentCar.GetLap())
                    {
                        GetLap();
                    }
                    drawPlayersStats();
                }
                // Position and lap time update every frame, unlike the throttled standings.
                GetPosition();
                if(getCanRace)
                {
                    GetLapTime();
                }
            }
        }
    }

    /// <summary>
    /// Toggles each extra texture and label by race state, touching enabled only when it must
    /// change. Final-standings textures show only once the current car has finished, and
    /// in-game-standings textures only before that. Wrong-way textures show while the current car
    /// drives the wrong way; because that check runs last, it decides the result for a texture
    /// carrying several flags.
    /// </summary>
    void CheckOtherTexturesStatus()
    {
        for(int i = 0; i < newTextures.Length; i++)
        {
            // False when there is no current car, so final-standings textures stay hidden and
            // in-game ones may show.
            bool endRace = currentCar && currentCar.GetEndRace();
            if(newTextures[i].useForFinalStandings && endRace && !newTextures[i].guiTexture.enabled)
            {
                newTextures[i].guiTexture.enabled = true;
            }
            else if(newTextures[i].useForFinalStandings && !endRace && newTextures[i].guiTexture.enabled)
            {
                newTextures[i].guiTexture.enabled = false;
            }

            if(newTextures[i].useForInGameStandings && !endRace && !newTextures[i].guiTexture.enabled)
            {
                newTextures[i].guiTexture.enabled = true;
            }
            else if(newTextures[i].useForInGameStandings)
            {
                if(endRace && newTextures[i].guiTexture.enabled)
                {
                    newTextures[i].guiTexture.enabled = false;
                }
            }

            if (newTextures[i].displayOnWrangway && IRDSStatistics.GetCurrentCar() != null && IRDSStatistics.GetCurrentCar().wrongWay)
            {
                newTextures[i].guiTexture.enabled = true;
            }
            else if(newTextures[i].displayOnWrangway && newTextures[i].guiTexture.enabled)
            {
                newTextures[i].guiTexture.enabled = false;
            }
        }

        // Each label goes through one chain: last-man timer first, then checkpoint timer, then
        // wrong way, then speed-trap points. A later case is reached only when every earlier one
        // does not apply.
        for(int i = 0; i < newLabels.Length; i++)
        {
            if(manager.raceModes == IRDSManager.RaceModes.LastManStanding && newLabels[i].displayLastManTimer && currentCar && manager.lastManStandingIsByTime)
            {
                newLabels[i].guitext.enabled = true;
                // The last-man timer shows the current car's remaining time, formatted the same
                // way as lap times.
                timeFormat(GetCurrentCar().lastManStandingTimeLeft, out lapTime);
                newLabels[i].guitext.text = lapTime;
            }
            else
            {
                if(newLabels[i].displayLastManTimer && newLabels[i].guitext.enabled)
                {
                    newLabels[i].guitext.enabled = false;
                }

                // A checkPointStartTime of -1 keeps the checkpoint timer hidden.
                if (manager.raceModes == IRDSManager.RaceModes.CheckPoints && newLabels[i].displayCheckPointTimer && currentCar && manager.checkPointStartTime != -1f)
                {
                    newLabels[i].guitext.enabled = true;
                    timeFormat(GetCurrentCar().checkPointTimeLeft, out lapTime);
                    newLabels[i].guitext.text = lapTime;
                }
                else
                {
                    if (newLabels[i].displayCheckPointTimer && newLabels[i].guitext.enabled)
                    {
                        newLabels[i].guitext.enabled = false;
                    }

                    if (newLabels[i].displayOnWrangway && currentCar && GetCurrentCar().wrongWay)
                    {
                        newLabels[i].guitext.enabled = true;
                    }
                    else
                    {
                        if (newLabels[i].displayOnWrangway && newLabels[i].guitext.enabled)
                        {
                            newLabels[i].guitext.enabled = false;
                        }

                        if (manager.raceModes == IRDSManager.RaceModes.SpeedTrap && newLabels[i].displaySpeedTrap && currentCar)
                        {
                            newLabels[i].guitext.enabled = true;
                            // Points are shown rounded to a whole number.
                            newLabels[i].guitext.text = String.Format("{0:0}", GetCurrentCar().speedTrapPoints);
                        }
                        else if (newLabels[i].displaySpeedTrap && manager.raceModes != IRDSManager.RaceModes.SpeedTrap && newLabels[i].guitext.enabled)
                        {
                            newLabels[i].guitext.enabled = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the countdown and opens the race at second startCounterTime + 1. With startCounterTime
    /// 3 and reverseCountDown, second 0 is hidden, seconds 1 to 3 read 3, 2, 1, and second 4 shows
    /// goText, sets getCanRace and stamps every car's start time. The caller's argument is not
    /// read; the returned second is what Update stores.
    /// </summary>
    private int startRace(int sec2)
    {
        carCamera.infoText.enabled = true;
        // The get ellasedTime is necessary because of the difference in times due to countdown

        float ellasedTime = getEllapsedTime(startTimerTime);

        // Rounding means second 1 begins 0.5 seconds after Start; the modulo keeps the count
        // within 0 to 59.
        int countdownSecond = Mathf.RoundToInt(ellasedTime) % 60;
        if (reverseCountDown)
        {
            carCamera.infoText.text = (1 + startCounterTime - countdownSecond).ToString();
        }
        else
        {
            carCamera.infoText.text = countdownSecond.ToString();
        }
        if (countdownSecond == (startCounterTime + 1))
        {
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
            carCamera.infoText.text = goText;
            getCanRace = true;

            // One shared start time is given to every car, so all their lap timers begin together.
            float sTime = Time.time;
            raceStartTime = sTime;
            foreach (IRDSCarControllerAI opp in opponents)
            {
                opp.SetStartTime(sTime);
            }

        }
        else if (countdownSecond > (startCounterTime + 2))
        {
            carCamera.infoText.enabled = true;
        }
        else if (countdownSecond < 1)
        {
            carCamera.infoText.enabled = false;
        }
        else
        {
            carCamera.infoText.enabled = true;
        }

        // A beep sounds once per new second, except on the go second, which plays the other clip
        // above instead.
        if (lastCount != countdownSecond)
        {
            if (countdownSecond != (startCounterTime + 1))
                audioSource2.Play();
        }

        lastCount = countdownSecond;
        return countdownSecond;
    }
    /// <summary>
    /// Zero position and zero scale make pixelInset an absolute pixel rectangle measured from the
    /// screen's bottom-left corner. The map's x is the free width times guiTextureWidth, and
    /// drawPlayersStats repeats the same origin formula so icons land on the map.
    /// </summary>
    public void createMinimap()
    {
        mapMinimap.transform.position = new Vector3(0, 0, mapMinimap.transform.position.z);
        mapMinimap.transform.localScale = Vector3.zero;
        mapMinimap.pixelInset = new Rect(offsetMiniMapTexW * guiTextureWidth, offsetMiniMapTexH * (guiTextureHeight * (stickTogether[6] ? wPC*1000f / offsetMiniMapTexH : 1)), miniMapWidth * wPC, miniMapHeight * wPC);   
    }
    //Inspector part
    public void createNewTexturesAndLabels()
    {
        // Lays out the Inspector-defined textures and labels, enabling the active ones and hiding
        // the rest.
        float newOffSetStandingTexW;
        float newOffSetStandingTexH;
        if (newTextures.Length != 0)
        {
            foreach (IRDSTextures r in newTextures)
            {
                if (r.active)
                {
                    r.guiTexture.enabled = true;
                    r.guiTexture.transform.position = new Vector3(0, 0, r.guiTexture.transform.position.z);
                    r.guiTexture.transform.localScale = Vector3.zero;
                    // Free space around the texture. With oldPosition, the whole screen is used
                    // instead, so an OffSetX of 0.5 on a 1500-wide screen starts the texture at
                    // 750 pixels whatever its width.
                    newOffSetStandingTexW = (xRes - (r.width * wPC));
                    newOffSetStandingTexH = (yRes - (r.height * wPC));
                    if (r.oldPosition)
                    {
                        newOffSetStandingTexW = (xRes);
                        newOffSetStandingTexH = (yRes);
                    }
                    // With stickTogether, the free height cancels out and y becomes OffSetY * wPC
                    // * 1000. An OffSetY of 0.2 on a 1500-wide screen gives 200 pixels whatever
                    // the screen height.
                    r.guiTexture.pixelInset = new Rect(newOffSetStandingTexW * r.OffSetX, newOffSetStandingTexH * (r.OffSetY * (r.stickTogether ? wPC*1000f / newOffSetStandingTexH : 1)), r.width * wPC, r.height * wPC);
                }
                else
                {
                    r.guiTexture.enabled = false;
                }
            }
        }
        if (newLabels.Length != 0)
        {
            foreach (IRDSLabels r in newLabels)
            {
                if (r.active)
                {
                    r.guitext.enabled = true;
                    r.guitext.transform.position = new Vector3(0, 0, r.guitext.transform.position.z);
                    r.guitext.transform.localScale = Vector3.zero;
                    // Font sizes are scaled and floored; a size of 10 at wPC 1.28 becomes 12.
                    r.guitext.fontSize = Mathf.FloorToInt(r.fontSize * wPC);
                    if (Application.isPlaying)
                    {
                        // Material colors are assigned only in play mode; outside play mode only
                        // position and size are laid out.
                        r.guitext.material.color = r.color;
                    }
                    // Label offsets are fractions of the screen resolution; with stickTogether,
                    // the same width-based cancellation as for textures applies.
                    r.guitext.pixelOffset = new Vector2(xRes * r.position.x, yRes * (r.position.y * (r.stickTogether ? wPC*1000f / yRes : 1)));
                }
                else
                {
                    r.guitext.enabled = false;
                }
            }
        }
    }
    
    public void createLapTime()
    {
        lapTimeLabel.transform.position = new Vector3(0, 0, lapTimeLabel.transform.position.z);
        lapTimeLabel.transform.localScale = Vector3.zero;
        lapTimeLabel.fontSize = Mathf.FloorToInt(lapTimeFontSize * wPC);
        if (Application.isPlaying)
        {
            lapTimeLabel.material.color = lapColor;
        }
        // The height offset is a fraction of the screen height minus the scaled font size;
        // stickTogether[4] switches it to the width-based form.
        lapTimeLabel.pixelOffset = new Vector2(xRes * lapTimeLabelOffset.x, ((yRes - Mathf.FloorToInt(lapTimeFontSize * wPC)) * (lapTimeLabelOffset.y * (stickTogether[4] ? wPC*1000f / yRes : 1))));
    }
    /// <summary>
    /// Hides every HUD element. Driver GUIs are touched only in play mode, since they are created
    /// at runtime.
    /// </summary>
    public void deactivateGUI() 
    {
        mapMinimap.enabled = false;
        positionLabelText.enabled = false;
        positionLabel.enabled = false;
        carLapLabel.enabled = false;
        lapLabelText.enabled = false;
        lapTimeLabel.enabled = false;
        if (Application.isPlaying)
        {
            foreach (GameObject m in driverGUIs)
            {
                m.guiTexture.enabled = false;
            }
        }
        if (Application.isPlaying)
        {
            foreach (GameObject g in driverGUIs)
            {
                g.guiText.enabled = false;
            }
        }
        if(newTextures.Length != 0)
        {
            foreach(IRDSTextures r in newTextures)
            {
                r.guiTexture.enabled = false;
            }
        }
        if(newLabels.Length != 0)
        {
            foreach(IRDSLabels r in newLabels)
            {
                r.guitext.enabled = false;
            }
        }
    }
    public void createLapGUI()
    {
        lapLabelText.transform.position = new Vector3(0, 0, lapLabelText.transform.position.z);
        lapLabelText.transform.localScale = Vector3.zero;
        lapLabelText.fontSize = Mathf.FloorToInt(lapFontSize * wPC);
        lapLabelText.font = lapFont;
        if (Application.isPlaying)
        {
            lapLabelText.material.color = lapColorText;
        }
        // The lap text uses the unscaled lapFontSize in its height term and stickTogether[0] for
        // its vertical mode.
        lapLabelText.pixelOffset = new Vector2(lapLabelOffset.x * xRes, lapLabelOffset.y * (stickTogether[0] ? wPC*1000f / yRes : 1) * (yRes - lapFontSize));
        lapLabelText.alignment = TextAlignment.Left;
        carLapLabel.transform.position = new Vector3(0, 0, carLapLabel.transform.position.z);
        carLapLabel.transform.localScale = Vector3.zero;
        
        carLapLabel.fontSize = Mathf.FloorToInt(carLapFontSize*wPC);
        if (Application.isPlaying)
        {
            carLapLabel.material.color = carLapColor;
        }
        carLapLabel.alignment = TextAlignment.Left;
        // The car lap counter is placed like the lap text but uses stickTogether[1] and the scaled
        // lap font size.
        carLapLabel.pixelOffset = new Vector2(carLapLabelOffset.x*xRes,carLapLabelOffset.y * (stickTogether[1] ? wPC*1000f / yRes : 1) * (yRes - Mathf.FloorToInt(lapFontSize * wPC)));
        
    }
    public void createPositionGUI()
    {
        positionLabelText.transform.position = new Vector3(0, 0, positionLabelText.transform.position.z);
        positionLabelText.transform.localScale = Vector3.zero;

        positionLabelText.fontSize = Mathf.FloorToInt(positionFontSize * wPC);
        positionLabelText.font = positionFont;
        if (Application.isPlaying)
        {
            positionLabelText.material.color = positionColorText;
        }
        // Both position elements subtract the scaled positionFontSize from the height, using
        // stickTogether[2] and [3] respectively.
        positionLabelText.pixelOffset = new Vector2(positionLabelTextOffset.x * xRes, positionLabelTextOffset.y * (stickTogether[2] ? wPC*1000f / yRes : 1) * (yRes - Mathf.FloorToInt(positionFontSize * wPC)));
        positionLabelText.alignment = TextAlignment.Left;
        positionLabel.transform.position = new Vector3(0, 0, positionLabel.transform.position.z);
        positionLabel.transform.localScale = Vector3.zero;
        positionLabel.fontSize = Mathf.FloorToInt(positionLabelFontSize * wPC);
        if (Application.isPlaying)
        {
            positionLabel.material.color = positionColor;
        }
        positionLabel.alignment = TextAlignment.Left;
        
        positionLabel.pixelOffset = new Vector2(positionLabelOffset.x * xRes, (positionLabelOffset.y * (stickTogether[3] ? wPC*1000f / yRes : 1) )* (yRes - Mathf.FloorToInt(positionFontSize * wPC)));
    }

    #region Laptime Methods

    private void GetLapTime()
    {
        // Time since the car's own start time, which startRace set at go.
        timeFormat(Time.time - currentCar.GetStartTime(), out lapTime);
        lapTimeLabel.text = laptimeText + lapTime;
    }
    #endregion
    #region Position Methods
    /// <summary>
    /// The label is rewritten only when the sorted index changes; third of eight reads 3/8.
    /// </summary>
    private void GetPosition()
    {
        int oldPos = currentPosition;
        searchMyPosition();
        if (oldPos != currentPosition)
        {           
            positionLabel.text = String.Format("{0:0}/{1:0}", currentPosition, opponents.Count);
        }
    }
    public int GetCurrentCarPosition()
    {
        return currentPosition;
    }
    public float GetCurrentCarTotalTime()
    {
        if (currentCar != null)
        {
            return currentCar.GetTotalTime();
        }
        return 0;
    }
    public string GetCurrentCarTotalTimeString()
    {
        if (currentCar != null)
        {
            timeFormat(currentCar.GetTotalTime(), out lapTime);
            return lapTime;
        }
        else
        {
            // With no current car, the formatted zero time is returned rather than null.
            timeFormat(0, out lapTime);
            return lapTime;
        }
    }
    public bool GetCurrentCarEndRace()
    {
        if (currentCar != null)
        {
            return currentCar.GetEndRace();
        }
        return false;
    }

    #endregion

    #region Lap Methods

    private void GetLap() 
    {
        // Reads, for example, 2/5 on lap 2 of a five-lap race.
        carLapLabel.text = String.Format("{0:0}/{1:0}", currentCar.GetLap(), totalLaps);
    }

    #endregion

    #region Map Methods
    float GetMapPos(float pos, float mapSize, float sceneSize)
    {
        // Scales a world coordinate onto the map: x = 500 on a 1000-unit terrain with a 200-pixel
        // map gives 100 pixels.
        return pos * mapSize / sceneSize;
    }
    #endregion

    #region opponentsVars Methods
    /// <summary>
    /// Sort order depends on race mode. Last man standing sorts by GetPosition. Speed trap sorts by
    /// points, highest first, falling back to GetPosition only when both cars have zero. Other
    /// modes use total time once both cars have finished, otherwise GetPosition. With 120 points
    /// for x and 0 for y, 0.CompareTo(120) is -1, so x goes first.
    /// </summary>
    int compareOppPosition(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        if (manager.raceModes == IRDSManager.RaceModes.LastManStanding)
        {
            return x.GetPosition().CompareTo(y.GetPosition());
        }
        else if (manager.raceModes == IRDSManager.RaceModes.SpeedTrap)
        {
            if (y.speedTrapPoints == 0 && x.speedTrapPoints == 0)
            {
                return x.GetPosition().CompareTo(y.GetPosition());
            }
            else return y.speedTrapPoints.CompareTo(x.speedTrapPoints);
        }
        else
        {
            if (x.GetEndRace() && y.GetEndRace())
            {
                return x.GetTotalTime().CompareTo(y.GetTotalTime());
            }else return x.GetPosition().CompareTo(y.GetPosition());
        }
    }
    int compareOppTotalTime(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        return x.GetTotalTime().CompareTo(y.GetTotalTime());
    }
    #endregion

    /// <summary>
    /// Writes each car's race position from its sorted index, moves its minimap icon, and fills its
    /// standings line. After the current car finishes, the end-race style is used when
    /// enableEndRaceStandings is set. Lines stack downward through fixedOffSetY.
    /// </summary>
    private void drawPlayersStats()
    {
        int fixedOffSetY = 0;

        for (int i = 0; i < opponents.Count; i++)
        {
            // Race position is just the sorted index plus one; it is also copied to the car's
            // sound controller.
            opponents[i].racePosition = i + 1;
            if(opponents[i] != null && opponents[i].GetCarInputs() != null && opponents[i].GetCarInputs().soundController != null)
            {
                opponents[i].GetCarInputs().soundController.racePosition = opponents[i].racePosition;
            }
            float spotLinePosX = 0;
            float spotLinePosY = 0;
            if (miniMaps)
            {
                if (lineMinimap)
                {
                    if (verticalMinimap)
                    {
                        spotLinePosX = mapIconsOffset.x;
                        // The line map places icons by waypoint progress. Waypoint 50 of 200 on a
                        // 200-pixel map at wPC 1 gives 50 pixels along the line.
                        spotLinePosY = Mathf.Lerp(0,miniMapHeight * wPC,(float)opponents[i].GetCurrentWaypointS() / (float)IRDSWPManager.waypointsS.Count);
                    }
                    else
                    {
                        spotLinePosX = Mathf.Lerp(0,miniMapWidth * wPC,(float)opponents[i].GetCurrentWaypointS() / (float)IRDSWPManager.waypointsS.Count);
                        spotLinePosY = mapIconsOffset.y;
                    }
                }
                else
                {
                    // The world map uses x and z of the car's position; a zero terrainSize falls
                    // back to the active terrain's dimensions.
                    if (terrainSize.magnitude == 0 && Terrain.activeTerrain != null)
                    {
                        spotLinePosX = GetMapPos(opponents[i].transform.position.x, miniMapWidth * wPC, Terrain.activeTerrain.terrainData.size.x) - mapIconsOffset.x * wPC;
                        spotLinePosY = GetMapPos(opponents[i].transform.position.z, miniMapHeight * wPC, Terrain.activeTerrain.terrainData.size.z) - mapIconsOffset.y * wPC;
                    }
                    else
                    {
                        spotLinePosX = GetMapPos(opponents[i].transform.position.x, miniMapWidth * wPC, terrainSize.x) - mapIconsOffset.x * wPC;
                        spotLinePosY = GetMapPos(opponents[i].transform.position.z, miniMapHeight * wPC, terrainSize.y) - mapIconsOffset.y * wPC;
                    }
                }
                // Centers the icon by subtracting half a spot, then adds the minimap's own inset
                // origin, using the same formula as createMinimap.
                float guiPosX = spotLinePosX - _minimapStandingTexturesSize * wPC + offsetMiniMapTexW * guiTextureWidth;
                float guiPosY = spotLinePosY - _minimapStandingTexturesSize * wPC + offsetMiniMapTexH * (guiTextureHeight * (stickTogether[6] ? wPC*1000f / offsetMiniMapTexH : 1));
                // A car's own icon wins; otherwise spot is used when GetCarPilot is false and
                // spot2 when it is true. The texture is reassigned only on change.
                if (opponents[i].myIcon != null)
                {
                    if (driverGUIs[i].guiTexture.texture != opponents[i].myIcon)
                    {
                        driverGUIs[i].guiTexture.texture = opponents[i].myIcon;
                    }
                }
                else if (!opponents[i].GetCarInputs().GetCarPilot())
                {
                    if (driverGUIs[i].guiTexture.texture != spot)
                    {
                        driverGUIs[i].guiTexture.texture = spot;
                    }
                }
                else
                {
                    if (driverGUIs[i].guiTexture.texture != spot2)
                    {
                        driverGUIs[i].guiTexture.texture = spot2;
                    }
                }
                // The followed car gets the larger currentCarIconSize square.
                if (opponents[i] == currentCar)
                {
                    driverGUIs[i].guiTexture.pixelInset = new Rect(guiPosX, guiPosY, currentCarIconSize * wPC, currentCarIconSize * wPC);
                }
                else
                {
                    driverGUIs[i].guiTexture.pixelInset = new Rect(guiPosX, guiPosY, mapSpotSize * wPC, mapSpotSize * wPC);
                }
                
            }
            if (currentCar && currentCar.GetEndRace() && enableEndRaceStandings)
            {
                // Clearing the builder's length reuses its buffer for this line.
                displayedText.Length = 0;
                // The font is swapped only on change; the material is reset and then recolored
                // below.
                if (driverGUIs[i].guiText.font != statsEndFonts)
                {
                    driverGUIs[i].guiText.material = null;
                    driverGUIs[i].guiText.font = statsEndFonts;
                }
                int fontEndSize = Mathf.FloorToInt(statsEndFontSize * wPC);
                if (driverGUIs[i].guiText.fontSize != fontEndSize)
                {
                    driverGUIs[i].guiText.fontSize = fontEndSize;
                }

                // End stats show total time and speed only for cars that have finished, with "..."
                // for the rest.
                activateStatsText(ref displayedText, opponents[i], showDriverNameEndStats, showCarNameEndStats, showDriverLapsEndStats, showDriverLapTimeEndStats, showDriverSpeedEndStats, showSpeedInKMHEndStats, true);
                if (currentCar && opponents[i] && currentCar.gameObject.GetInstanceID() == opponents[i].gameObject.GetInstanceID())
                {
                    driverGUIs[i].guiText.material.color = statsEndHighlightColor;
                }
                else
                {
                    driverGUIs[i].guiText.material.color = statsEndColor;
                }
                // x is half of statsEndOffSetX times the free width. With 1300 free pixels and
                // 0.5, the line starts at 325 pixels.
                driverGUIs[i].guiText.pixelOffset = new Vector2(offsetStandingTexW * statsEndOffSetX * 0.5f, offsetStandingTexH * (statsEndOffSetY*(stickTogether[5] ? wPC*1000f / offsetStandingTexH : 1)) + fixedOffSetY);
                // Prefixes are inserted at the front in reverse order. Position 3 in the pits
                // becomes P3., a disqualified last-man car gets DQ in front, and a flag holder
                // gets F before everything.
                if (opponents[i].GetCarInputs().GetGoPits())
                {
                    displayedText.Insert(0, ".  ");
                    displayedText.Insert(0, i + 1);
                    displayedText.Insert(0, "P");
                    if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && opponents[i].GetEndRace() && opponents[i].racePosition > 1)
                    {
                        displayedText.Insert(0, "DQ");
                    }
                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && opponents[i].haveTheFlag)
                    {
                        displayedText.Insert(0, "F");
                    }
                   driverGUIs[i].guiText.text = displayedText.ToString();
                }
                else
                {
                    displayedText.Insert(0, ".  ");
                    displayedText.Insert(0, i + 1);
                    if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && opponents[i].GetEndRace() && opponents[i].racePosition > 1)
                    {
                        displayedText.Insert(0, "DQ");
                    }
                    if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && opponents[i].haveTheFlag)
                    {
                        displayedText.Insert(0, "F");
                    }
                    driverGUIs[i].guiText.text = displayedText.ToString();
                }
                // Each next line moves down by the scaled fontSize plus statsEndLineSpace.
                fixedOffSetY -= Mathf.FloorToInt(fontSize * wPC) + statsEndLineSpace;
            }
            else
            {
                // During the race the list is drawn only when playerStats is on, using the in-game
                // toggles and colors.
                if (playerStats)
                {
                    displayedText.Length = 0;
                    activateStatsText(ref displayedText, opponents[i], answersToggle, carNameToggle, driverLaps, driverLapTime, showDriverSpeed, showSpeedInKMH, false);
                    if (driverGUIs[i].guiText.font != font)
                    {
                        driverGUIs[i].guiText.material = null;
                        driverGUIs[i].guiText.font = font;
                    }
                    int fontEndSize = Mathf.FloorToInt(fontSize * wPC);
                    if (driverGUIs[i].guiText.fontSize != fontEndSize)
                    {
                        driverGUIs[i].guiText.fontSize = fontEndSize;
                    }
                    if (currentCar && opponents[i] && currentCar.gameObject.GetInstanceID() == opponents[i].gameObject.GetInstanceID())
                    {
                        driverGUIs[i].guiText.material.color = statsHighlightColor;
                    }
                    else
                    {
                        driverGUIs[i].guiText.material.color = statsColor;
                    }
                    // In-race lines are placed by the free standings space times guiTextureWidth2
                    // and guiTextureHeight2, with stickTogether[5] choosing width-based height.
                    driverGUIs[i].guiText.pixelOffset = new Vector2(offsetStandingTexW * guiTextureWidth2, offsetStandingTexH * (guiTextureHeight2 * (stickTogether[5] ? wPC*1000f / offsetStandingTexH : 1)) + fixedOffSetY);
                    if (opponents[i].GetCarInputs().GetGoPits())
                    {
                        displayedText.Insert(0, ".  ");
                        displayedText.Insert(0, i + 1);
                        displayedText.Insert(0, "P");
                        if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && opponents[i].GetEndRace() && opponents[i].racePosition > 1)
                        {
                            displayedText.Insert(0, "DQ");
                        }
                        if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && opponents[i].haveTheFlag)
                        {
                            displayedText.Insert(0, "F");
                        }
                        driverGUIs[i].guiText.text = displayedText.ToString();
                    }
                    else
                    {
                        displayedText.Insert(0, ".  ");
                        displayedText.Insert(0, i + 1);
                        if (manager.raceModes == IRDSManager.RaceModes.LastManStanding && opponents[i].GetEndRace() && opponents[i].racePosition > 1)
                        {
                            displayedText.Insert(0, "DQ");
                        }
                        if (manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && opponents[i].haveTheFlag)
                        {
                            displayedText.Insert(0, "F");
                        }
                        driverGUIs[i].guiText.text = displayedText.ToString();
                    }
                    
                    // In-race lines step down by the scaled fontSize plus statsLineSpace.
                    fixedOffSetY -= Mathf.FloorToInt(fontSize * wPC) + statsLineSpace;
                }
            }
        }
    }
    /// <summary>
    /// Appends the requested fields in a fixed order: driver name, car name, laps, time, speed.
    /// Separators are added only when text already exists, so a line can read name - car  Lap 2/5
    /// 01:15:500.
    /// </summary>
    void activateStatsText(ref StringBuilder displayedText, IRDSCarControllerAI enemy, bool showDriverName, bool showCarName, bool showDriverLaps, bool showDriverLapTime, bool showDriverSpeed, bool showSpeedInKMH, bool finalStandings)
    {
        if (showDriverName)
        {
            displayedText.Append(enemy.answersName);
        }
        if (showCarName)
        {
            if (displayedText.Length != 0)
            {
                displayedText.Append(" - ");
                // Replace runs over the whole builder, removing the (Clone) suffix that
                // instantiated objects carry in their names.
                displayedText.Append(enemy.transform.name).Replace("(Clone)", "");
            }
            else
            {
                displayedText.Append(enemy.transform.name).Replace("(Clone)", "");
            }
        }
        if (showDriverLaps)
        {
            if (displayedText.Length != 0)
            {
                displayedText.Append("  Lap ");
                displayedText.Append(enemy.GetLap());
                displayedText.Append("/");
                displayedText.Append(totalLaps);
            }
            else
            {
                displayedText.Append("Lap ");
                displayedText.Append(enemy.GetLap());
                displayedText.Append("/");
                displayedText.Append(totalLaps);
            }
        }
        if (showDriverLapTime)
        {
            // Final standings show total time, but only for finished cars; in-race lines show the
            // car's elapsed time instead.
            if (finalStandings)
            {
                timeFormat(enemy.GetTotalTime(), out lapTime);
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append(enemy.GetEndRace() ? lapTime : "...");
                }
                else
                {
                    displayedText.Append(enemy.GetEndRace() ? lapTime : "...");
                }
            }
            else
            {
                timeFormat(enemy.GetEllapsedTime(), out lapTime);
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append(lapTime);
                }
                else
                {
                    displayedText.Append(lapTime);
                }
            }
        }
        // Speed is appended only in speed-trap races, whatever the toggle says.
        if (showDriverSpeed && manager.raceModes == IRDSManager.RaceModes.SpeedTrap)
        {
            float spd = enemy.speedTrapPoints;
            if (showSpeedInKMH)
            {
                // Points are multiplied by 3.6 for the km/h setting and by 2.25 otherwise, so 50
                // becomes 180 or 112.5.
                spd *= 3.6f;
            }
            else
            {
                spd *= 2.25f;
            }
            if (finalStandings)
            {
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  Speed: ");
                    if (enemy.GetEndRace())
                    {
                        displayedText.Append(spd);
                    }
                    else
                    {
                        displayedText.Append("...");
                    }
                }
                else
                {
                    displayedText.Append("Speed: ");
                    if (enemy.GetEndRace())
                    {
                        displayedText.Append(spd);
                    }
                    else
                    {
                        displayedText.Append("...");
                    }
                }
            }
            else
            {
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  Speed: ");
                    displayedText.Append(spd);
                }
                else
                {
                    displayedText.Append("Speed: ");
                    displayedText.Append(spd);
                }
            }
        }
    }
    /// <summary>
    /// Splits seconds into parts stored in shared fields, and the hours test decides the returned
    /// format. 75.5 seconds gives 0 hours, 1 minute, 15 seconds and 500 ms, printed 01:15:500.
    /// Results go through the out parameter, which callers usually point at the shared lapTime
    /// field.
    /// </summary>
    void timeFormat(float ellapsedTime, out string timeCounter)
    {
        hours = Mathf.FloorToInt(ellapsedTime / 3600);
        minutes = Mathf.FloorToInt((ellapsedTime - hours * 3600) / 60f);
        seconds = Mathf.FloorToInt(ellapsedTime - hours * 3600 - minutes * 60f);
        milliseconds = Mathf.FloorToInt(((ellapsedTime - hours * 3600 - minutes * 60f - seconds) * 1000));

        if (days == 0)
        {
            timeCounter = String.Format("{0:00}:{1:00}:{2:00}:{3:000}", hours, minutes, seconds, milliseconds);
        }
        if (hours == 0)
        {
            timeCounter = String.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, milliseconds);
        }
        else
        {
            timeCounter = String.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:000}", days, hours, minutes, seconds, milliseconds);
        }
    }

    #region timeGetters

    /// <summary>
    /// Destroys any existing driver GUIs and rebuilds one per car, named by index and parented to
    /// this object, so they form an index-aligned set.
    /// </summary>
    void getOpponentsVars()
    {
        for (int i = 0; i < driverGUIs.Count; i++)
        {
            Destroy(driverGUIs[i]);
        }
        driverGUIs = new List<GameObject>();
        for (int i = 0; i < opponents.Count; i++)
        {
            driverGUIs.Add(new GameObject());
            driverGUIs[i].transform.position = Vector3.zero;
            driverGUIs[i].transform.localScale = Vector3.zero;
            // Adding components by name returns nothing used here; the guiTexture and guiText
            // shortcuts reach them afterwards.
            driverGUIs[i].AddComponent("GUITexture");
            driverGUIs[i].AddComponent("GUIText");
            driverGUIs[i].guiText.fontSize = Mathf.FloorToInt(fontSize * wPC);
            driverGUIs[i].guiText.font = font;
            driverGUIs[i].name = "Driver#" + i;
            driverGUIs[i].transform.parent = transform;
        }
    }
    /// <summary>
    /// Appends a single driver GUI for a newly added car, named with its new index.
    /// </summary>
    void AddOneOpponentVars()
    {
        driverGUIs.Add(new GameObject());
        int i = driverGUIs.Count - 1;
        driverGUIs[i].transform.position = Vector3.zero;
        driverGUIs[i].transform.localScale = Vector3.zero;
        driverGUIs[i].AddComponent("GUITexture");
        driverGUIs[i].AddComponent("GUIText");
        driverGUIs[i].guiText.font = font;
        driverGUIs[i].guiText.fontSize = Mathf.FloorToInt(fontSize * wPC);
        driverGUIs[i].name = "Driver#" + i;
        driverGUIs[i].transform.parent = transform;
    }
    void RemoveOpponentVars()
    {
        // Reached only after a car was actually removed, so there is always a GUI to drop.
        Destroy(driverGUIs[driverGUIs.Count - 1]);
        driverGUIs.RemoveAt(driverGUIs.Count - 1);
    }

    float TimerStart()
    {
        return Time.time;
    }
    float getEllapsedTime(float startTime1)
    {
        return Time.time - startTime1;
    }

    /// <summary>
    /// Compares transforms to find the followed car. If it is not in the list, currentPosition
    /// keeps its previous value.
    /// </summary>
    void searchMyPosition()
    {
        for (int i = 0; i < opponents.Count; i++)
        {
            if (opponents[i] && currentCar && opponents[i].transform == currentCar.transform)
            {
                currentPosition = i + 1;
                return;
            }
        }
    }

    #endregion
    /// <summary>
    /// Creates a child object holding one AudioSource. The play flag either starts it or stops it,
    /// so every source begins in a known state.
    /// </summary>
    private AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play)
    {
        GameObject go = new GameObject("audio");
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        go.AddComponent(typeof(AudioSource));
        go.audio.clip = clip;
        go.audio.loop = loop;
        go.audio.volume = volume;

        // A very large maximum distance, combined with linear rolloff, leaves volume almost
        // unchanged with distance.
        go.audio.maxDistance = 150000;
        if (play)
        {
            go.audio.Play();
        }
        else
        {
            go.audio.Stop();
        }

        return go.audio;
    }
    /// <summary>
    /// Recomputes the scale factor and free-space offsets from a given scene size instead of
    /// Screen, using the same formulas as Start, so the create methods can lay elements out outside
    /// play mode.
    /// </summary>
    public void EditorUpdate(Vector2 sceneScreen)
    {

        wPC = sceneScreen.x / 1500.0f;
        xRes = sceneScreen.x;
        yRes = sceneScreen.y;

        offsetMiniMapTexW = (sceneScreen.x - miniMapWidth * wPC);
        offsetMiniMapTexH = (sceneScreen.y - miniMapHeight * wPC);
        offsetStandingTexW = (sceneScreen.x - standingsWidth * wPC);
        offsetStandingTexH = (sceneScreen.y - standingsHeight * wPC);
    }

    /// <summary>
    /// Shows or hides each HUD element according to its Inspector toggle; extra textures and labels
    /// follow their own active flags.
    /// </summary>
    public void activateGUI()
    {
        if (miniMaps)
        {
            mapMinimap.enabled = true;
            if (Application.isPlaying)
            {
                foreach (GameObject mms in driverGUIs)
                {
                    mms.guiTexture.enabled = true;
                }
            }
        }
        else
        {
            mapMinimap.enabled = false;
            if (Application.isPlaying)
            {
                foreach (GameObject mms in driverGUIs)
                {
                    mms.guiTexture.enabled = false;
                }
            }
        }
        if (Application.isPlaying)
        {
            foreach (GameObject sg2 in driverGUIs)
            {
                // Standings text visibility follows playerStats for every driver GUI.
                sg2.guiText.enabled = playerStats;
            }
        }
        if (position)
        {
            positionLabel.enabled = true;
            positionLabelText.enabled = true;
        }
        else
        {
            positionLabel.enabled = false;
            positionLabelText.enabled = false;
        }
        if (lap)
        {
            carLapLabel.enabled = true;
            lapLabelText.enabled = true;
        }
        else
        {
            carLapLabel.enabled = false;
            lapLabelText.enabled = false;
        }
        if (lapTimes)
        {
            lapTimeLabel.enabled = true;
        }
        else
        {
            lapTimeLabel.enabled = false;
        }
        if(newTextures.Length != 0)
        {
            foreach(IRDSTextures r in newTextures)
            {
                if (r.active)
                {
                    r.guiTexture.enabled = true;
                }
                else
                {
                    r.guiTexture.enabled = false;
                }
            }
        }
        if(newLabels.Length != 0)
        {
            foreach(IRDSLabels r in newLabels)
            {
                if (r.active)
                {
                    r.guitext.enabled = true;
                }
                else
                {
                    r.guitext.enabled = false;
                }
            }
        }
    }
}
