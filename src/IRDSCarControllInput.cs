/*
 * Turns driver inputs into commands for the drivetrain and wheels of one car, with driver aids
 * layered on top. Awake caches the drivetrain, the rigidbody, the transform and the car's bounds.
 * Start then finds the helper components, labels wheel corners, sets wheel mass fractions, the
 * centre of mass, the inertia tensor and a computed top speed. Each FixedUpdate measures the local
 * velocity and runs carController. carController filters throttle through traction control,
 * handles the automatic gearbox and clutch, and runs SteerHelp, which also applies ABS. It then
 * pushes brake and steer to every wheel and finishes with ESC, so later stages overwrite earlier
 * ones.
 */
using UnityEngine;

public class IRDSCarControllInput : MonoBehaviour {
   
    public IRDSWheel[] allWheels;
    /// <summary>
    /// Kept in 0..1 by setBrakeInput, but SteerHelp's ABS can set it to 0 during a step, and a
    /// trailer receives it by direct assignment that skips the clamp.
    /// </summary>
    public float innerBrakeInput;
    [Header("Brake1 In Percent %")]
    public float innerHandBrakeInput;
    public Transform gravityCenter;
    public float innerSteerInput;
    public float inputSteerP;
    /// <summary>
    /// carController rewrites this value in place, so a step that does not receive fresh input
    /// starts from the previous step's filtered value.
    /// </summary>
    public float throttleInput;
    /// <summary>
    /// ABS threshold: a wheel triggers when |slipRatio/maxSlipRatio|·(1−this) exceeds 1, so 0.45
    /// needs a ratio above about 1.82 times the tyre's maximum; 0 disables ABS.
    /// </summary>
    public float internalAbswheel = .45f;
    /// <summary>
    /// Traction-control threshold: with 0.8 the largest normalised tyre slip must exceed 5 before
    /// throttle is capped; 0 disables it.
    /// </summary>
    public float internalTctlwheel = .8f;
    /// <summary>
    /// Speed below which tractionFilter passes throttle through untouched.
    /// </summary>
    public float internalTctlSLIP = 0.001f;
    /// <summary>
    /// Brake input ESC puts on one rear wheel, capped per wheel in escFilter; 0 disables ESC.
    /// </summary>
    public float internalEscfactor = 0.5f;
    public float internalSteerHelpFactor = 0.5f;
    /// <summary>
    /// Seconds over which throttle ramps from 0 back to full after a shift, in automatic gears
    /// above index 2.
    /// </summary>
    public float internalTclLimiterStart = 0.8f;
    [Header("Artifical Inertia")]
    public float artificalInertia = 1f;
    /// <summary>
    /// Set in Start from engine and gearing as km/h, or to 10 when there is no drivetrain and no
    /// value.
    /// </summary>
    public float topSpeed;
    [HideInInspector]
    bool inPitsStop;
    [HideInInspector]
    public bool playerDriver;
    public bool absEnable = true;
    public bool absTriggered;
    public bool escEnable = true;
    public bool escTriggered;
    public bool tclEnable = true;
    public bool tclTriggered;
    public bool steerHelpEnable = true;
    public bool steerHelpTriggered;
    /// <summary>
    /// Persistent steering offset in [-1, 1] that SteerHelp builds up by 0.01 per step while grip
    /// is exceeded and decays by 0.1 per step otherwise.
    /// </summary>
    public float clampFactor;
    public float inputClutch;
    public bool startEngine;
    /// <summary>
    /// Starts at −100 so the first startEngine request passes the delay check at once, unless crank
    /// plus starting time exceed 100 seconds.
    /// </summary>
    public float lastEngineStart = -100f; 
    public float topSpeedLimit = 100f;
    public float maxAngleForGrip = 10f; //slip angle, in degrees, that the player controls counter-steer against
    public bool mobile;
    [Header("iRDS Sounds")]
    [HideInInspector]
    int isSkidCounter;
    public bool grassSound;
    public bool gravelSound;
    public IRDSSoundController soundController;
    public IRDSWing[] wings;
    public IRDSCarVisuals carVisuals;
    public IRDSAerodynamicResistance airResistance;
    public IRDSAntiRollBar[] antirollbars;
    public IRDSCarDamage carDamage;
    public IRDSPlayerControls playerControls;
    [HideInInspector]
    public Rigidbody body;
    /// <summary>
    /// Rigidbody velocity in the car's local frame: z is forward speed, x is sideways speed; ESC
    /// and steer help read their slip angle from it.
    /// </summary>
    public Vector3 bodyVelocity;
    float lastShifting; // Time when gear was last shifted
    IRDSDrivetrain drivetrain;
    bool onGround = true; //Checks if car's on ground
    float frontSlip;
    float rearSlip;
    Transform myTransform;
    [Header("Advanced Settings")]
    float slipVelo;
    float carSpeed;
    float slipAngle;
    float wheelsSlip;
    public float roadWheelDim;
    bool onTrack = true;
    /// <summary>
    /// Indices into allWheels of the rear wheels, filled by findIRDSWheelsPosition; they stay 0 if
    /// no wheel lands in that quadrant.
    /// </summary>
    int backLeftWheel;
    int backRightWheel;
    [HideInInspector]
    public bool autoBrake;
    [HideInInspector]
    public bool autoSteering;
    [HideInInspector]
    public bool autoThrottle;
    [HideInInspector]
    public bool activateNitro;
    [HideInInspector]
    public bool activatePoliceSiren;
    public bool isTopSpeedLimited;
    public IRDSCarControllInput trailer;
    public Bounds carSize;
    [Header("External Physics Mode")]
    public int targetGearExtarnelPhysics;
    public float rpmExternalPhysics;
    public float maxRpmExternalPhysics;
    public int gearRatiosLengthExternalPhysics;
    public float[] gearSpeedsExternalCarPhysics;
    #region Get_Set_Methods
    public bool GetOnGround()
    {
        return onGround;
    }
    public bool GetOnTrack()
    {
        return onTrack;
    }
    public float GetTopSpeed()
    {
        return topSpeed;
    }
    public float GetCarSpeed()
    {
        return carSpeed;
    }
    public void SetCarSpeed(float speed)
    {
        carSpeed = speed;
    }

    //For carSetup
    public float GetTCLSlip()
    {
        return internalTctlwheel;
    }
    public void SetTCLSlip(float tclSlip)
    {
        internalTctlwheel = tclSlip;
    }
    public float GetABSSlip()
    {
        return internalAbswheel;
    }
    public void SetABSSlip(float absSlip)
    {
        internalAbswheel = absSlip;
    }
    /// <summary>
    /// Returns the speed below which traction control is skipped.
    /// </summary>
    public float GetTCLMinSPD()
    {
        return internalTctlSLIP;
    }
    public void SetTCLMinSPD(float tclMinSPD)
    {
        internalTctlSLIP = tclMinSPD;
    }
    public float GetescFactor()
    {
        return internalEscfactor;
    }
    public void SetescFactor(float escfactor)
    {
        internalEscfactor = escfactor;
    }
    public float GetSteerHelpFactor()
    {
        return internalSteerHelpFactor;
    }
    public void SetSteerHelpFactor(float SteerHelpfactor)
    {
        internalSteerHelpFactor = SteerHelpfactor;
    }
    public void SetDigitalControl(bool digital)
    {
        mobile = digital;
    }
    public bool GetDigitalControl()
    {
        return mobile;
    }
    public float GetSlipVelo()
    {
        return slipVelo;
    }
    public float GetBrakeInput()
    {
        return innerBrakeInput;
    }
    public float GetMaxRpms()
    {
        return drivetrain.maxRPM;
    }
    public float GetRpms()
    {
        return drivetrain.RPM;
    }
    public float GetLastShiftTime()
    {
        return lastShifting;
    }
    public bool GetCarPilot()
    {
        return playerDriver;
    }
    public void SetCarPilot(bool flag)
    {
        playerDriver = flag;
    }

    /// <summary>
    /// The input setters clamp to 0..1, with steer clamped to −1..1, so later code can scale these
    /// values without further range checks.
    /// </summary>
    public void setBrakeInput(float brake1)
    {
        innerBrakeInput = Mathf.Clamp01(brake1);
    }

    public void setThrottleInput(float throttle)
    {
        throttleInput = Mathf.Clamp01(throttle);
    }
    public void setSteerInput(float SteerInput)
    {
        innerSteerInput = Mathf.Clamp(SteerInput, -1, 1);
    }
    public void setHandBrakeInput(float Hbrake)
    {
        innerHandBrakeInput = Mathf.Clamp01(Hbrake);
    }
    public void setClutchInput(float clutch)
    {
        inputClutch = Mathf.Clamp01(clutch);
    }
    public void StartEngine()
    {
        drivetrain.StartEngine();
    }
    public IRDSDrivetrain GetDrivetrain()
    {
        return drivetrain;
    }
    public IRDSWheel[] GetIRDSWheels()
    {
        return allWheels;
    }
    public bool GetGoPits() {
        return inPitsStop;
    }
    public void SetGoPits(bool _goPits) {
        inPitsStop = _goPits;
    }

    public float GetSteerInput() {
        return innerSteerInput;
    }

    public float GetThrottleInput() {
        return throttleInput;
    }

    public float GetHandBrakeInput() {
        return innerHandBrakeInput;
    }

    public float GetClutchInput() {
        return inputClutch;
    }

    public int GetGearInput() {
        return drivetrain.gear;
    }
    public void SetTopSpeedExternalPhysics(float value) {
        topSpeed = value;
    }
    public IRDSSoundController GetSoundController()
    {
        return soundController;
    }
    public IRDSWing[] GetWings()
    {
        return wings;
    }
    public IRDSCarVisuals GetCarVisuals()
    {
        return carVisuals;
    }
    public IRDSAerodynamicResistance GetAerodynamicResistance()
    {
        return airResistance;
    }
    public IRDSAntiRollBar[] GetAntiRollBars()
    {
        return antirollbars;
    }
    public IRDSCarDamage GetCarDamage()
    {
        return carDamage;
    }
    public IRDSPlayerControls GetPlayerControls()
    {
        return playerControls;
    }
    #endregion
    /// <summary>
    /// myTransform must be assigned before CarSize runs, because CarSize moves and restores that
    /// transform.
    /// </summary>
    void Awake()
    {
        if (drivetrain == null) {
            drivetrain = this.GetComponent(typeof(IRDSDrivetrain)) as IRDSDrivetrain;

        }
        if (body == null) {
            body = GetComponent<Rigidbody>();
        }
            myTransform = transform;
            carSize = CarSize();
     }
        /// <summary>
        /// Splits the car's weight between the axles by the lever rule from each axle's distance to
        /// gravityCenter. It needs gravityCenter and the wheelPosition labels from
        /// findIRDSWheelsPosition, so Start calls that first. Each wheel's SetSuspension is called
        /// after its massFraction is assigned.
        /// </summary>
        void CalcMassFraction()
        {
        if (drivetrain) {
            float sumFront = 0;
            float sumRear = 0;
            int fWheels = 0, rWheels = 0;
            foreach (IRDSWheel wheel in allWheels)
            {
                if (wheel.wheelPosition == "FR" || wheel.wheelPosition == "FL")
                {
                    // Assignment, not addition: each front wheel overwrites the value, so the
                    // distance of the last-listed front wheel is the one used; the rear side works
                    // the same way.
                    sumFront = Mathf.Abs(gravityCenter.InverseTransformPoint(wheel.transform.position).z);
                    fWheels++;
                }

                if (wheel.wheelPosition == "RR" || wheel.wheelPosition == "RL")
                {
                    sumRear = Mathf.Abs(gravityCenter.InverseTransformPoint(wheel.transform.position).z);
                    rWheels++;
                }
            }

            // Normalising makes the two distances sum to 1; for example, front 1 m and rear 1.5 m
            // from the centre give 0.4 and 0.6.
            float factor = sumFront + sumRear;
            sumFront /= factor;
            sumRear /= factor;

            foreach (IRDSWheel wheel in allWheels)
            {
                if (wheel.wheelPosition == "FR" || wheel.wheelPosition == "FL")
                {
                    // The axle nearer the centre carries more weight, so the front share is the
                    // rear distance; with the numbers above and two wheels per axle, each front
                    // wheel gets 0.3 and each rear wheel gets 0.2.
                    wheel.massFraction = sumRear / fWheels;
                }

                if (wheel.wheelPosition == "RR" || wheel.wheelPosition == "RL")
                {
                    wheel.massFraction = sumFront / rWheels;
                }

                wheel.SetSuspension();
            }
        }
        }
        void Start()

        {
        // Components are looked up only when nothing was assigned in the inspector; without a
        // drivetrain, only wheels and the sound controller are resolved.
        if (allWheels == null || allWheels.Length == 0) {
            allWheels = myTransform.GetComponentsInChildren<IRDSWheel>();
        }
        if (soundController == null) {
            soundController = GetComponent<IRDSSoundController>();
        }
           
            if (drivetrain)
            {       
            //Find components if there are null
            if (wings == null || wings.Length == 0) {
                     wings = GetComponents<IRDSWing>();
            }
             if (carVisuals == null) {
                carVisuals = GetComponent<IRDSCarVisuals>();
             }
             if (airResistance == null) {
                airResistance = GetComponent<IRDSAerodynamicResistance>();
             }
             if (antirollbars == null || antirollbars.Length == 0) {
                antirollbars = GetComponents<IRDSAntiRollBar>();
             }
            if (carDamage == null) {
                carDamage = GetComponent<IRDSCarDamage>();
            }
            if (playerControls == null) {
                playerControls = GetComponent<IRDSPlayerControls>();
            }
                findIRDSWheelsPosition();
                CalcMassFraction();
                // Automatic gearbox mode always runs with an automatic clutch.
                if (drivetrain.automatic && !drivetrain.automaticClucth)
                {
                    drivetrain.automaticClucth = true;
                }
                if (gravityCenter)
                {
                    // The gravityCenter local position is scaled by the car's own localScale so
                    // the rigidbody centre of mass matches its placement on a scaled car.
                    GetComponent<Rigidbody>().centerOfMass = new Vector3(gravityCenter.localPosition.x * transform.localScale.x , gravityCenter.localPosition.y * transform.localScale.y , gravityCenter.localPosition.z * transform.localScale.z );
                }
                GetComponent<Rigidbody>().maxAngularVelocity = 10;
            if (carDamage != null) {
                carDamage.hCarDim = carSize.size.z;
                carDamage.wCarDim = carSize.size.x;
                carDamage.hCarHeightDim = carSize.size.y;            
            }
            float carMass = GetComponent<Rigidbody>().mass;

            // Solid-box moments, 1/12·m·(sum of squares of the two other sides). The variable
            // named momentInertiaY holds the X-axis value and momentInertiaX holds the Y-axis
            // value, matching the vector order below. For 1200 kg and a 2 × 1.4 × 4.5 m box this
            // gives about 2221, 2425 and 596.
            float momentInertiaX = 1f / 12 * carMass * (carSize.size.x * carSize.size.x + carSize.size.z * carSize.size.z);
            float momentInertiaY = 1f / 12 * carMass * (carSize.size.y * carSize.size.y + carSize.size.z * carSize.size.z);
            float momentInertiaZ = 1f / 12 * carMass * (carSize.size.y * carSize.size.y + carSize.size.x * carSize.size.x);
            //Body Calculations

            GetComponent<Rigidbody>().inertiaTensor = new Vector3(momentInertiaY, momentInertiaX, momentInertiaZ);
            GetComponent<Rigidbody>().inertiaTensor *= artificalInertia;
            GetComponent<Rigidbody>().useConeFriction = false;
            foreach (IRDSWheel wheel in allWheels)
            {
                // Ends up as the radius of the last wheel with a nonzero radius; SteerHelp divides
                // slip angle by twice this value.
                roadWheelDim = wheel.wheelRadius != 0 ? wheel.wheelRadius : roadWheelDim;
            }
            // maxRPM divided by final drive times the last entry in gearRatioA gives wheel rpm;
            // times the circumference gives metres per minute, and ·60/1000 gives km/h. For
            // example, 7000 rpm, final drive 3.5, top ratio 0.8 and radius 0.33 m give about 311
            // km/h.
            topSpeed = drivetrain.maxRPM / (drivetrain.finalDriveRatio * drivetrain.gearRatioA[drivetrain.gearRatioA.Length - 1]) * allWheels[0].wheelRadius * 2 * Mathf.PI * 60 / 1000;
            }
            else if (topSpeed == 0)
            {
                topSpeed = 10;
            
            }
        }

    void FixedUpdate()
    {
        if (body)
        {
            bodyVelocity = myTransform.InverseTransformDirection(body.velocity);
            // Absolute forward speed in local units per second, so reversing also gives a positive
            // value and sideways motion is ignored.
            carSpeed = Mathf.Abs(bodyVelocity.z);
        }
        else
        {
            carSpeed = 0;
        }
        carController();
        
    }
    #region Commands_Gears
    public void shiftUp()
    {
        lastShifting = Time.time;
		// With heel-and-toe enabled an upshift cuts throttle; called from carController, this zero
		// reaches drivetrain.throttlePos in the same step.
		if (drivetrain.autoHeel_ToeBrakeTech) {
			throttleInput = 0.0f;
		}

        drivetrain.ShiftUp();
    }
       
    public void shiftDown()
    {
        lastShifting = Time.time;
        drivetrain.ShiftDown();
    }
    #endregion
    
    void carController()
    {
        if (drivetrain)
        {
            // Start requests are ignored until crank plus starting time has passed since the last
            // start; a request made too early stays pending and is retried each step.
            if (startEngine && Time.time - lastEngineStart > drivetrain.engineCrankTime + drivetrain.engineStartingTime) {
               
                    drivetrain.StartEngine();
                    startEngine = false;
                    lastEngineStart = Time.time;
                
            }

            // The trailer receives the raw inputs before this car's throttle filtering.
            if (trailer != null) {
                trailer.innerBrakeInput = innerBrakeInput;
                trailer.innerHandBrakeInput = innerHandBrakeInput;
                trailer.throttleInput = throttleInput;
                trailer.innerSteerInput = innerSteerInput;
            }
            // Traction control gives a ceiling, and 16 % of the cut is then added back. For
            // example, input 1.0 with a ceiling of 0.5 becomes 0.5 + 0.5·0.16 = 0.58.
            float initialThrottle = throttleInput;
            throttleInput = Mathf.Clamp(throttleInput, 0, tractionFilter(throttleInput));
            throttleInput += (initialThrottle - throttleInput) * 0.16f;

            if (drivetrain.automatic)
            {
                // Upshift at 99 % of the current gear's speed times shiftUpRpmPercent, except from
                // gear index 0 or the last index, and only once ShiftSpeed has passed since the
                // previous shift.
                if (carSpeed >= drivetrain.gearSpeed[drivetrain.gear] * 0.99f * drivetrain.shiftUpRpmPercent
                && drivetrain.gear != 0 && drivetrain.gear < drivetrain.gearRatioA.Length - 1
                && Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
                { //Automatic Gearbox
                    shiftUp();
                }
                else
                {
                    if (drivetrain.gear == 1 && drivetrain.automatic && Time.time - drivetrain.lastTimeShifted < drivetrain.ShiftSpeed)
                    {
                        // Throttle is reduced to 60 % while a shift into gear index 1 is still
                        // within ShiftSpeed.
                        throttleInput *= 0.6f;
                    }
                    int initialGear = drivetrain.gear;
                    if (carSpeed <= drivetrain.gearSpeed[initialGear] * drivetrain.shiftDownRpmPercent && drivetrain.gear > 2)
                    {
                        // Steps down while speed is at or below the gear's downshift speed, never
                        // below index 2. For example, with gearSpeed 15, 25, 35, 45 at indices
                        // 2–5, a percent of 0.5, gear 5 and speed 14, the checks are 22.5, 17.5
                        // and 12.5, and the loop stops at gear 3.
                        for (; carSpeed <= drivetrain.gearSpeed[initialGear] * drivetrain.shiftDownRpmPercent && initialGear > 2; initialGear--)
                        {
                        }
                        if (Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
                        {
                            drivetrain.changeGearToTarget(initialGear, drivetrain.ShiftSpeed);
                        }
                    }
                    // Ramp after a shift: with internalTclLimiterStart 0.8, throttle is halved 0.4
                    // s after lastShifting and full after 0.8 s.
                    float throttleTime = Mathf.Clamp01((Time.time - lastShifting) / internalTclLimiterStart);

                    if (drivetrain.gear > 2 && drivetrain.automatic)
                    {
                        throttleInput *= throttleTime;
                    }
                }
            }
            // The zero is stored in throttleInput, not just sent to the drivetrain.
            if (isTopSpeedLimited && carSpeed > topSpeedLimit) {
                throttleInput = 0;
            }
            drivetrain.throttlePos = Mathf.Clamp01(throttleInput);
            drivetrain.useNitro = activateNitro;
            // With an automatic clutch, 0.3 is forced only while either brake is applied;
            // otherwise the drivetrain's own clutch value is left alone.
            if (!drivetrain.automaticClucth)
            {
                drivetrain.clutchInput = inputClutch;
            }
            else if (innerBrakeInput != 0 || innerHandBrakeInput != 0)
            {
                drivetrain.clutchInput = 0.3f;
            }
          
            bool[] onGroundArray = new bool[allWheels.Length];
           
            
            float angle = 0;
            slipVelo = 0;
            // SteerHelp runs before the wheel loop because its ABS may zero innerBrakeInput, and
            // the wheels must receive that zero in this same step. It reads onGround from the
            // previous step, since onGround is reset just below.
            float clampedSteer = SteerHelp(innerSteerInput);
            bool isSkid = false;
            onGround = true;
            onTrack = false;
            //Code for wheels
            for (int i = 0; i < allWheels.Length; i++)
            {
                allWheels[i].brakeInput = innerBrakeInput;
                allWheels[i].handBrakeInput = innerHandBrakeInput;
                allWheels[i].steerInput = Mathf.Clamp(clampedSteer, -1, 1);
                slipVelo += allWheels[i].slipVelo;
                // Only a wheel with material friction exactly 1 counts as on track, and onTrack
                // becomes true if any wheel does.
                if (allWheels[i].materialFriction == 1)
                {
                    onGroundArray[i] = true;
                }
                // A wheel squeals when |slipVelo|·0.07 − 0.3 exceeds 0.2, which means |slipVelo|
                // above about 7.14, and only on a friction-1 surface.
                angle = Mathf.Abs(allWheels[i].slipVelo) * 0.07f - 0.3f;
                if (onGroundArray[i])
                {
                    onTrack = true;
                }
                if (angle > 0.2f && onGroundArray[i])
                {
                    isSkid = true;
                }
                // A single wheel with zero normal force marks the whole car as airborne, so steer
                // help is skipped next frame.
                if (allWheels[i].GetNormalForce() == 0)
                {
                    //onGround is here to properly check whenever or not 
                    //wheels touch ground (just useful for air control)
                    onGround = false;
                }
            }

            // ESC runs after the loop so its brake value replaces the one the loop just gave to
            // that rear wheel.
            escFilter();
        

           
            slipVelo /= allWheels.Length;

            if (isSkid)
            {
                //Skid sound on

                soundController.isSkid = true;
            }
            else
            {
                //Skid sound off

                soundController.isSkid = false;
            }
        }
    }

    /// <summary>
    /// Labels each wheel FL, FR, RL or RR from the signs of its local x and z, and records the rear
    /// indices for ESC.
    /// </summary>
    void findIRDSWheelsPosition()
    {
        //Matching wheel colliders
        int i = 0;
        float IRDSWheelX;
        float IRDSWheelZ;
        foreach (IRDSWheel IRDSWheel in allWheels)
        {
            IRDSWheelX = myTransform.InverseTransformPoint(IRDSWheel.transform.position).x;
            IRDSWheelZ = myTransform.InverseTransformPoint(IRDSWheel.transform.position).z;

            // A wheel with local x or z exactly 0 matches no branch and keeps its previous label.
            if (IRDSWheelX < 0 && IRDSWheelZ > 0)
            {
                allWheels[i].wheelPosition = "FL";
            }
            else if (IRDSWheelX > 0 && IRDSWheelZ > 0)
            {
                allWheels[i].wheelPosition = "FR";
            }
            else if (IRDSWheelX < 0 && IRDSWheelZ < 0)
            {
                allWheels[i].wheelPosition = "RL";
                backLeftWheel = i;
            }
            else if (IRDSWheelX > 0 && IRDSWheelZ < 0)
            {
                allWheels[i].wheelPosition = "RR";
                backRightWheel = i;
            }
            i++;

        }

    }

    void escFilter() {
        escTriggered = false;
        Vector3 localVelocity = bodyVelocity;
        // Computed even when ESC is off because the field is shared; for example, 1 m/s sideways
        // at 10 m/s forward gives about 5.7°.
        slipAngle = Mathf.Atan2(localVelocity.x, localVelocity.z) * Mathf.Rad2Deg;

        if (internalEscfactor == 0 || !escEnable)
        {
            return;
        }
        if (carSpeed > 8)
        {
            if (slipAngle > 3)
            {
                // Slip beyond 3° brakes the opposite rear wheel. The value is capped at 2000 /
                // handBrakeFrictionTorque, so a factor of 0.5 with a torque of 5000 gives 0.4.
                allWheels[backRightWheel].brakeInput = Mathf.Clamp(internalEscfactor, 0, 2000 / allWheels[backRightWheel].handBrakeFrictionTorque);
                escTriggered = true;
            }

            if (slipAngle < -3)
            {
                allWheels[backLeftWheel].brakeInput = Mathf.Clamp(internalEscfactor, 0, 2000 / allWheels[backLeftWheel].handBrakeFrictionTorque);
                escTriggered = true;
            }

        }
        
    }

    /// <summary>
    /// Returns the highest throttle that traction control allows; carController uses it as the
    /// upper clamp bound, not as the throttle itself.
    /// </summary>
    float tractionFilter(float accel)
    {
		tclTriggered = false;
		if (carSpeed < internalTctlSLIP)
        {
            return accel;
        }
        if (internalTctlwheel == 0 || !tclEnable || drivetrain.gear == 1)
        {
            return accel;
        }
        else
        {
          
            wheelsSlip = 0;
            float biggestSlip = float.MinValue;
            for (int i = 0; i < drivetrain.tyres.Length; i++) {
                // Each tyre's slip is the larger of its normalised slip ratio and slip angle; with
                // no tyres, biggestSlip stays at float.MinValue and nothing triggers.
                wheelsSlip = Mathf.Max(Mathf.Abs(drivetrain.tyres[i].slipRatio / drivetrain.tyres[i].maxSlipRatio), Mathf.Abs(drivetrain.tyres[i].slipAngle / drivetrain.tyres[i].maxSlipAngle));
                if (wheelsSlip > biggestSlip) {
                    biggestSlip = wheelsSlip;
                }
            }
            
            // With internalTctlwheel 0.8, a biggest slip of 6 gives limitator 1.2 and a ceiling of
            // 0.8, while a slip of 10 gives a ceiling of 0.
            float limitator = biggestSlip * (1 - internalTctlwheel);
            if (limitator > 1) {
                tclTriggered = true;
                accel = Mathf.Clamp01(2 - limitator);
            }
        }
        return accel;
    }
     /// <summary>
     /// Adds a counter-steer offset and an accumulated correction to the driver's steer, and
     /// applies ABS to innerBrakeInput in the same wheel pass.
     /// </summary>
     float SteerHelp(float steer)
    {
        // When airborne, this returns early without resetting absTriggered, so the previous step's
        // value remains.
        if (!onGround) {
            return steer;
        }
        steerHelpTriggered = false;
        float factorSteerHelp = 0.0f;
		int playerSteerHelpWheelsCount = 0;
        absTriggered = false;
        for (int i = 0; i < allWheels.Length; i++) {

            //SteerHelp
            if (allWheels[i].wheelRadius != 0) {
                // Signed average of the normalised slip angle over wheels with a nonzero radius,
                // so slips in opposite directions cancel.
                factorSteerHelp += allWheels[i].slipAngle / allWheels[i].maxSlipAngle;
				playerSteerHelpWheelsCount++;
            }
            //End SteerHelp


            //ABS
            if (internalAbswheel != 0 && absEnable && innerBrakeInput != 0) {
                // For example, with internalAbswheel 0.45 and a slip ratio twice the maximum,
                // 2·0.55 = 1.1 exceeds 1 and triggers above speed 6.
                float localFactorAbs = Mathf.Abs(allWheels[i].slipRatio / allWheels[i].maxSlipRatio ) * (1 - internalAbswheel);
                if ( localFactorAbs > 1 && carSpeed > 6 && innerBrakeInput > 0) {        
                    absTriggered = true;
                    // Zeroing the shared brake input also stops the ABS check for the remaining
                    // wheels in this pass; braking resumes only when the input is set again.
                    innerBrakeInput = 0;
                }
            
            }
            //End ABS
        }

        //Steer system
        if (internalSteerHelpFactor != 0 && steerHelpEnable) {
			// Skipped in gear index 0; a car without a drivetrain always gets steer help.
			if (drivetrain ? drivetrain.gear != 0 : true) {
				factorSteerHelp /= playerSteerHelpWheelsCount;
				// With internalSteerHelpFactor 0.5, the average slip must exceed 2 before the
				// correction starts to build.
				bool baseFilter = factorSteerHelp * (1 - internalSteerHelpFactor) > 1;
				if (baseFilter && steer > 0) {
					// The offset moves against the steer direction, 0.01 per step; once grip
					// returns it shrinks by 0.1 per step and snaps to 0 inside ±0.1.
					clampFactor -= 0.01f;
				} else if (baseFilter && steer < 0) {
					clampFactor += 0.01f;
				} else if (clampFactor > 0.1f) {
					clampFactor -= 0.1f;
				} else if (clampFactor < -0.1f) {
					clampFactor += 0.1f;
				} else {
					clampFactor = 0.0f;
				}

				clampFactor = Mathf.Clamp(clampFactor, -1.0f, 1.0f);
				Vector3 localVelocity = bodyVelocity;
				slipAngle = Mathf.Atan2(localVelocity.x, localVelocity.z) * Mathf.Rad2Deg;
				steer += clampFactor;
				if (Mathf.Abs(slipAngle) > 1 && carSpeed > 3 && localVelocity.z > 0) {
					// Counter-steer: 10° of slip with roadWheelDim 0.33 gives 10/0.66 ≈ 15,
					// clamped to 1, then ·0.5 = +0.5; this applies only when moving forward above
					// speed 3.
					steer += Mathf.Clamp(slipAngle / (roadWheelDim * 2), -1, 1) * (1 - internalSteerHelpFactor);
				}
			}
        }
        //End SteerSystem
        return Mathf.Clamp(steer, -1, 1);
    }
    
    /// <summary>
    /// Measures all child colliders, this object's own collider included, as an axis-aligned box in
    /// the car's frame.
    /// </summary>
    Bounds CarSize()
    {
        Bounds carBounds;
        Quaternion currentRotation = myTransform.rotation;
        Vector3 currentPosition = myTransform.position;
        // Clearing rotation and position makes the world-space collider bounds line up with the
        // car's axes; scale is left as it is, so the size includes it.
        myTransform.rotation = Quaternion.identity;
        myTransform.position = Vector3.zero;

        // The box starts as a point at the origin, so the car's pivot is always inside the
        // returned bounds.
        carBounds = new Bounds(myTransform.position, Vector3.zero);

        Collider[] wheelColliders = this.GetComponentsInChildren<Collider>();
        foreach (Collider wheel in wheelColliders)
            carBounds.Encapsulate(wheel.bounds);

        myTransform.rotation = currentRotation;
        myTransform.position = currentPosition;
        return carBounds;
    }

}
