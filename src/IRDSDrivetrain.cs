using UnityEngine;

/// <summary>
/// Engine and drivetrain model run in FixedUpdate: computes engine torque, turbo, nitro and fuel
/// use, then either revs the engine freely (clutch in or neutral) or hands torque and inertia to
/// the driven tyres. Gear index 1 is neutral, 0 and 2 sit on either side of it.
/// </summary>
public class IRDSDrivetrain : MonoBehaviour {
    
    //-------------------------------------------------------------------------
    // Constants
    //-------------------------------------------------------------------------
    private const float FUEL_KG_PER_HP_SECOND = 6.929883e-05f;
    private const float LITRES_PER_US_GALLON = 3.7854118f;
	
    //-------------------------------------------------------------------------
    // Variables
    //-------------------------------------------------------------------------
	//Transform of the fuel tank, its rigidbody mass is the fuel left
	public Transform source;
    //Reference to the wheel array
	public IRDSWheel[] tyres;
	//Reference to the gear ratios
	public float[] gearRatioA;
	//Current turbo pressure
	public float CurrentPSI;
	//Max turbo pressure reached
	public float turboPSI;
	//Smoothed throttle used by the turbo
	private float throttlePosSmooth;
	//Differential lock coefficient
	public float differentialLockCoefficient;
	//Throttle position
	public float throttlePos;
	//Minimum throttle applied to keep the engine idling
	public float accelRoughness;
	//Engine RPM
	public float RPM;
	//Highest RPM reached
	public float maxedRPM;
	//Wheels angular rotation
	public float wheelsAngularRotation;
	//Engine angular velocity
	private float engineAngularVelocity;
	//Current engine power
	public float currentPower;
	//Power, torque and minimum RPM set at start
	public float originalPower;
	/// <summary>
	/// Values captured in Start; while playing, the turbo rebuilds maxTorque, enginePower and
	/// minRPM from these each step.
	/// </summary>
	private float originalMaxTorque;
	private float originalMinRPM;
	private Rigidbody rigidbod;
	public float clutchInput;
	public float lastTimeShifted;
	public float lastStartEngineTime;
	public bool startEngine;
	public float engineTorque;
	public float[] gearSpeed;
	public bool engineVertical;
	public bool shiftingDown;
	public bool shiftingUp;
	public bool autoHeel_ToeBrakeTech;

    //Consume fuel
	public bool fuelConsume = true;
	//Final drive ratio
	public float finalDriveRatio = 3.23f;
    
    //Engine minimum RPM
	public float minRPM = 800f;
	//Engine max RPM
	public float maxRPM = 6400f;
	//Engine maximum torque
	public float maxTorque = 664f;
	//RPM of max torque
	public float torqueRPM = 4000f;
	//PSI of turbocharger
	public float psi = 15f;
	//RPM at which the turbo reaches full pressure
	public float turboRPM = 7000f;
    //Engine max power
	public float enginePower = 317000f;
	// RPM of max power
	public float powerRPM = 5000f;
	//Engine inertia
	public float engineInertia = .3f;
	//Base engine friction (this is the minimum friction the engine has to overcome in order to run
	public float engineFrictionBase = 25f;
	//Augmenting friction caused by rpm
	public float engineFrictionRPM = .02f;
	//Engine forward orientation
	public Vector3 engineForwardOrientation = Vector3.forward;
	//Automatic gearbox
	public bool automatic = true;
	//Gear used
	public int gear = 2;
	//Shift of up
    public float shiftUpRpmPercent = 1f;
	//Shift down
    public float shiftDownRpmPercent = 0.5f;
	//Use automatic clutch
	public bool automaticClucth = true;

	#region PublicVariables
    //Gear wanted
	public int gearWanted = 2;
    
    //Shift wait_
	public float ShiftSpeed = .3f;
    
    //Engine starting time
	public float engineStartingTime = .5f;
	//Engine cranking time
	public float engineCrankTime = .6f;
	//Friction of the engine when the throttle is released
	public float engineVacuumFriction;
	public float engineVacuumRPMFriction;
	//Simulate engine shaking
	public float engineShakeAmount;
	public float engineMaxShake;
	public float baseShake;
	//RPM multiplier change to simulate the engine idle fluctuation
	public float idleRPMRoughness;
    //Fuel consumption multiplier
	public float fuelConsumptionMultiplier = 1f;
	//Nitro boost fuel amount
	public float nitroFuel = 100f;
    //Nitro boost durability
	public float nitroBoostDurability = 0.5f;
    //Turn nitro on/off
	public bool useNitro = true;

    //Multiplier of the torque applied to the car body when revving the engine
	public float engineRevUpToqrueMultiplier = 1f;

    #endregion
    //---------------------------------------------------------------------
    // Functions
    //---------------------------------------------------------------------

	private float Sqr(float x){return x*x;}

	//Gets
	public float GetRPM (){return RPM;}
	public float GetCurrentPower (){return currentPower;}
	public float GetOriginalPower (){return originalPower;}
	public int GetGear (){return gear;}
	public float GetMaxPower (){return enginePower;}
	public float GetPowerRPM() {return powerRPM;}
	public float GetPSI(){return psi;}
	public float[] GetGearRatios(){return gearRatioA;}
	public float GetFinalDriveRatio (){return finalDriveRatio;}
	public float GetMaxRPM (){return maxRPM;}
	public float GetMaxTorque(){return maxTorque;}
	public float GetOriginalTorque(){return originalMaxTorque;}
	public float GetMinRPM (){return minRPM;}
	public float GetOriginalMinRPM () {return originalMinRPM;}
	public float GetEngineBaseFriction () {return engineFrictionBase;}
	public float GetEngineRPMFriction () {return engineFrictionRPM;}
	public Vector3 GetEngineOrientation () {return engineForwardOrientation;}
	public float GetDifferentialLockCoefficient () {return differentialLockCoefficient;}
	public float GetEngineInertia () {return engineInertia;}
	public float GetTurboAirPresure () {return CurrentPSI;}
	public float GetTurboRPM () {return turboRPM;}
	public bool GetFuelConsume () {return fuelConsume;}
	//Sets
	public void SetEngineBaseFriction (float Value) {engineFrictionBase = Value;}
	public void SetEngineRPMFriction (float Value) {engineFrictionRPM = Value;}
	public void SetEngineOrientation (Vector3 Value) {engineForwardOrientation = Value;}
	public void SetDifferentialLockCoefficient (float Value) {differentialLockCoefficient = Mathf.Clamp(Value,0f,100f);}
	public void SetEngineInertia (float Value) {engineInertia = Value;}
	public void SetTurboRPM (float Value) {turboRPM = Value;}
	public void SetFuelConsume (bool flag) {fuelConsume = flag;}
	public void SetTorqueRPM(float Value) {torqueRPM = Value;}
	public float GetTorqueRPM() {return torqueRPM;}

	/// <summary>
	/// While playing, writes the baseline instead of minRPM, because FixedUpdate overwrites minRPM
	/// from originalMinRPM every step.
	/// </summary>
	public void SetMinRPM (float Value) {
	    if(Application.isPlaying){
	        originalMinRPM = Value;
	    }else
	        minRPM = Value;
	}

	public void SetMaxRPM(float Value) {maxRPM = Value;}
	public void SetFinalDriveRatio(float Value) {finalDriveRatio = Value;}
	public void SetGearRatios(float[] Value) {gearRatioA = Value;}
	public void SetTurboPSI(float Value) {psi = Value;}
	public void SetPowerRPM(float Value) {powerRPM = Value;}

	/// <summary>
	/// Same rule as SetMinRPM: in play mode enginePower is recomputed from originalPower times
	/// turbo boost, so the baseline is what must change.
	/// </summary>
	public void SetMaxPower(float Value) {
	    if(Application.isPlaying){
	        originalPower = Value;
	    }else
	        enginePower = Value;
	}

	public void SetGear (int Value) {gear = Value;}

	/// <summary>
	/// In play mode maxTorque is rebuilt from originalMaxTorque each step, so only the baseline
	/// sticks.
	/// </summary>
	public void SetMaxTorque(float Value) {
	    if(Application.isPlaying){
	        originalMaxTorque = Value;
	    }else
	        maxTorque = Value;
	}

	public bool GetAutomatic () {return automatic;}
	public void SetAutomatic (bool Value) {automatic = Value;}
	
	//Max power including the turbo boost
	public float GetMaxPowerWithTurbo()
	{
	    // Boost ratio against 14.7 psi atmospheric pressure: at 15 psi of boost, (14.7+15)/14.7 ≈
	    // 2.02 times the base power.
	    float turboPower = (14.7f + psi)/14.7f;
	    if(Application.isPlaying){
	        return originalPower * turboPower;
        }else
	        return enginePower * turboPower;
	}

	public float GetMaxTorqueWithTurbo (){
	    float turboTorque = (14.7f + psi)/14.7f;
	    if(Application.isPlaying){
	        return originalMaxTorque * turboTorque;
        }else
	        return maxTorque * turboTorque;
	}

	/// <summary>
	/// Torque curve: a parabola rising to maxTorque at torqueRPM, then a second parabola falling so
	/// the power at powerRPM matches enginePower. Also drains nitro and fuel as a side effect, so
	/// call it once per physics step.
	/// </summary>
	private float CalcEngineTorque (){
	    float engineTorque = 0f;

	    if (RPM < torqueRPM){
	        // Example: with torqueRPM 4000 and RPM 2000, torque is maxTorque * (1 - 0.25) = 0.75 *
	        // maxTorque; at 0 RPM it is 0.
	        engineTorque = maxTorque * (-Sqr(RPM/torqueRPM-1)+1);
	    }else{
	        // C1 is the torque that gives enginePower at powerRPM: power divided by angular speed
	        // in rad/s.
	        float  C1=enginePower/(powerRPM*2*Mathf.PI/60);
	        // C2 is chosen so the falling curve passes through maxTorque at torqueRPM and C1 at
	        // powerRPM.
	        float C2 = (maxTorque- C1)/Sqr(powerRPM-torqueRPM);
	        
	        float r = maxTorque-C2*Sqr(RPM-torqueRPM);
	        // Negative torque far past the peak is floored at zero.
	        engineTorque = r >0f ? r : 0f;
	    }
	    // Above maxRPM torque is forced to zero, which acts as the rev limiter.
	    if (RPM > maxRPM)
	    {
	        engineTorque = 0f;    
	        engineTorque *= maxRPM/(RPM*100);
	        if (engineTorque < 0f)
	        {
	            engineTorque = 0f;
	        }
	    }
	    // Near-stopped engine makes no torque.
	    if (RPM <= 10)
	    {
	        engineTorque = 0f;
	    }

	    if (useNitro && nitroFuel > 0f)
	    {
	        // Nitro multiplies torque by 3 times the durability, never less than 1.1.
	        engineTorque *= Mathf.Clamp(3f * nitroBoostDurability , 1.1f, float.MaxValue);
	        // Nitro is used up in proportion to the boosted torque and the durability; lower
	        // durability is clamped at 0.1 so some use always happens.
	        nitroFuel -= engineTorque * FUEL_KG_PER_HP_SECOND * Time.fixedDeltaTime * Mathf.Clamp(nitroBoostDurability, 0.1f, float.MaxValue) * 10f;
	    } //nitro boost

	    // Torque times angular speed gives watts; dividing by about 745.7 converts to horsepower.
	    currentPower = engineTorque * 2 * Mathf.PI * RPM / 60 / 745.6999f;
	    // The fuel tank rigidbody mass stands for the fuel left; it drains in proportion to power
	    // and never goes below 0.0001.
	    if (source != null && source.rigidbody.mass>=0.001f && fuelConsume){
	        source.rigidbody.mass = Mathf.Clamp(source.rigidbody.mass - currentPower * FUEL_KG_PER_HP_SECOND * Time.fixedDeltaTime * fuelConsumptionMultiplier,0.0001f,float.MaxValue);
	    }
	    if (nitroFuel < 0f)
	    {
	        nitroFuel = 0f;
	    }
	    return engineTorque;
	}

    /// <summary>
    /// Runs before Start so gearSpeed and the tank reference exist before other scripts read them.
    /// </summary>
    private void  Awake () 
    {
	    gearWanted = gear;
	    // A forward engine orientation means a lengthwise engine; otherwise the engine is taken as
	    // mounted sideways and its reaction torque is applied about transform.right.
	    if (engineForwardOrientation == Vector3.forward){
	        engineVertical = true; //VERTICAL
	    }
	    if (source == null){
	        // Falls back to a child named "FuelTank"; without a tank FixedUpdate skips the whole
	        // engine step.
	        source = transform.FindChild("FuelTank");
	    }
	    gearSpeed = new float[gearRatioA.Length];
	}

    private void Start () {
	    for (int i = 0; i < gearRatioA.Length; i++)
	    {
	        // Top speed per gear at maxRPM in km/h-like units, from wheel size, gear and final
	        // drive; needs at least one tyre assigned.
	        gearSpeed[i] = maxRPM/(finalDriveRatio * gearRatioA[i]) * tyres[0].wheelRadius * 2*Mathf.PI * 60/1000 /3.6f ;
	    }

	    rigidbod = rigidbody;
	    
	    //control cars power and toruqe in playmode

	    originalPower = enginePower;
	    originalMaxTorque = maxTorque;
	    originalMinRPM = minRPM;

	    // The inspector value is taken as 0 to 1 and stored as 0 to 100, the same range
	    // SetDifferentialLockCoefficient clamps to.
	    differentialLockCoefficient = Mathf.Clamp01(differentialLockCoefficient) * 100;
	}
	
	
	
	/// <summary>
	/// A kinematic body is turned dynamic on its first collision.
	/// </summary>
	private void OnCollisionEnter ()
	{
	    if (rigidbod.isKinematic)
	    {
	        rigidbod.isKinematic = false;
	    }
	}

    private void FixedUpdate () {

	    if (engineVertical){ //VERTICAL LAYOUT
	        // Engine reaction torque axis follows the car each step.
	        engineForwardOrientation = transform.forward;
	    }else{//HORIZONTAL LAYOUT
	        engineForwardOrientation = transform.right;
	    }

	    CheckStartEngine();
        if (source != null){
	
	        // With the tank at or under 0.001 mass the engine counts as out of fuel and is stopped
	        // below.
	        bool keepEngineLive = source.rigidbody.mass >= 0.001f;

	        DoGearShifting();

	        //Clamt throttle position within valid range
	        throttlePos = Mathf.Clamp01(throttlePos);

		    //is engine on?
		    if (keepEngineLive && RPM >= 10f){
	            minRPM = originalMinRPM;
		    }else{
		        // Engine off: no throttle, no RPM and no idle floor, so it cannot restart on its
		        // own.
		        throttlePos = 0f;
		        RPM = 0;
		        minRPM =0f; 
		    }
            
            // Throttle seen by the turbo moves at most 0.05 per physics step, so boost spools up
            // and down over about 20 steps.
            if (throttlePosSmooth < throttlePos){
	            throttlePosSmooth += 0.05f;
	        }else{
                throttlePosSmooth -= 0.05f;
	        }

	        throttlePosSmooth = Mathf.Clamp01(throttlePosSmooth);

            CurrentPSI = Mathf.Lerp(0f,CalcTurbo(),throttlePosSmooth);

	        if (turboPSI < CurrentPSI){
	            turboPSI = CurrentPSI;
	        }
	        if (maxedRPM < RPM){
	            maxedRPM = RPM;
	        }

	        float turboPower = (14.7f + CurrentPSI)/14.7f;
	        //buildup the engines power
	        enginePower = originalPower * turboPower;
	        maxTorque = originalMaxTorque * turboPower;

	        //Total ratio between engine and wheels
	        float rIG = gearRatioA[gear] * finalDriveRatio;

	        //engine inertia seen from the wheels
	        float engineClucthedIn = engineInertia * Sqr(rIG);

	        //engine friction
	        float engineFriction = engineFrictionBase + RPM * engineFrictionRPM + (engineVacuumFriction + RPM * engineVacuumRPMFriction) * (1 - throttlePos);
	        // The friction is added back into the drive torque, and the result is scaled by the
	        // throttle, never below the idle throttle accelRoughness.
	        engineTorque = (CalcEngineTorque() + Mathf.Abs(engineFriction)) * (throttlePos>accelRoughness ? throttlePos : accelRoughness);

	        wheelsAngularRotation = 0;

	        if (automaticClucth){
	            //automatic clutch engages gradually
	            clutchInput += 0.05f;
	            // Automatic clutch disengages near idle (at or below 110% of minRPM) and far past
	            // the limiter (over 130% of maxRPM) so the engine neither stalls nor overspins.
	            if (RPM <= minRPM * 1.1f || RPM > maxRPM * 1.3f){ 
	                clutchInput = 0f;
	            }
	            clutchInput = Mathf.Clamp01(clutchInput);
	        }
            //creates two situations, under clutch pressing or not
            int i;
            Vector3 torqueDirection;
            // Neutral (ratio 0) or clutch below 0.3 frees the engine from the wheels.
            if (rIG == 0 || clutchInput < 0.3f){

                //////////////////////////////SITUATION ONE CLUTCH IN!/////////////////////////////////
	            
                float engineAcceleration = (engineTorque - engineFriction) / engineInertia;
                
	            //this next iteration is revlimit times 0.9 
                if (engineAngularVelocity * 9.549296f > maxRPM){
                    // Above the limiter the free-revving engine is knocked back to 90% of maxRPM;
                    // 9.549296 converts rad/s to RPM.
                    engineAngularVelocity = maxRPM / 9.549296f * 0.9f;
                }

                engineAngularVelocity += engineAcceleration * Time.deltaTime;
	            for (i = 0; i < tyres.Length; i++){
	                // With the clutch in, the engine adds no inertia or torque to the tyres.
	                tyres[i].additionalInertia = 0f;
	                tyres[i].extraBrakeTorque = 0f;
	                tyres[i].driveTorque = 0f;
	            }

	            torqueDirection = -engineForwardOrientation * engineTorque;
	            
	            
	            // Guards against NaN torque reaching the physics engine.
	            if (!float.IsNaN(torqueDirection.sqrMagnitude)){
	                rigidbod.AddTorque(engineRevUpToqrueMultiplier * torqueDirection);
	            }
	            
	        }else{

	            //SITUATION TWO CLUTCH OUT

	            if (rigidbod.velocity.sqrMagnitude <= 1f && throttlePos == 0f)
	            {
	                // Stopped car with no throttle gets no drive torque, so it does not creep.
	                engineTorque = 0f;
	            //car almost stopped and no throttle
	            }

	            //Calculate wheel differential, basic torque difference
	            float inverseTyres = 1f/tyres.Length;
	            float wheelRotationSpeed = 0;

	            float clutchCoupling = clutchInput;

	            // Only an exact 0.3 with the automatic clutch drops the coupling to 0.1.
	            if (clutchInput == 0.3f && automaticClucth)
	            {
	                clutchCoupling = 0.1f;
	            }
	            for (i = 0; i < tyres.Length; i++)
	            {
                    wheelRotationSpeed += tyres[i].angularVelocity * inverseTyres;
	            }

	            //engage and calc power applyed to wheels outta tyre inertias
	            for (i = 0; i < tyres.Length; i++)
	            {
	                // Locking term: a tyre slower than the average of the driven tyres gets extra
	                // torque, scaled by the lock coefficient of 0 to 100.
	                float lockTorque = (wheelRotationSpeed - tyres[i].angularVelocity) * differentialLockCoefficient;
	                // Engine inertia and friction are split evenly across the driven tyres and
	                // scaled by clutch engagement.
	                tyres[i].additionalInertia = engineClucthedIn * inverseTyres * clutchCoupling;
	                tyres[i].extraBrakeTorque = engineFriction * Mathf.Abs(rIG) * inverseTyres * clutchCoupling;
	                //clutch pressed or not
                    tyres[i].driveTorque = (engineTorque * rIG * inverseTyres + lockTorque) * clutchCoupling;
	                wheelsAngularRotation += tyres[i].angularVelocity * inverseTyres;
	            }
                
	            float smoothDampVelocity=0;
	            // Engine speed is eased toward the speed the wheels impose through the total
	            // ratio, over about three frames.
	            engineAngularVelocity = Mathf.SmoothDamp(engineAngularVelocity, wheelRotationSpeed * rIG, ref smoothDampVelocity, Time.deltaTime * 3f);
	        }

	        // Keeps the wheel reading positive for negative gear ratios.
	        wheelsAngularRotation *= Mathf.Sign(rIG);

	        //convert angular velocity to rpm
	        RPM = engineAngularVelocity * 9.549296f;

	        // In gears 0 and 2, next to neutral, the idle floor rises with throttle, by up to a
	        // third of maxRPM, so pulling away does not stall.
	        if (gear == 2 || gear == 0)
	        {
	            minRPM += throttlePos * maxRPM / 3;
	        }

	        if (RPM < 10f && !automaticClucth)
	        {
	            RPM = 0f;
	        }else{

	            // Idle throttle grows as RPM falls below minRPM, times 10, with random jitter for
	            // uneven idle; clamped to 0 to 1 below.
	            accelRoughness = (1 - RPM / minRPM + Random.Range(-idleRPMRoughness, idleRPMRoughness)) * 10f;
	        }
	        
            if (float.IsNaN(accelRoughness))
	        {
	            accelRoughness = 0f;
	        }
	        accelRoughness = Mathf.Clamp01(accelRoughness);
	        
	        if (keepEngineLive){
	            // Idle is held at minRPM with the automatic clutch, or with a manual clutch only
	            // when throttle is above half.
	            if (RPM < minRPM && automaticClucth || RPM < minRPM && !automaticClucth && throttlePos > 0.5f) //keep the engine at idle rpm
	            {
	                RPM = minRPM;
	            }
	        }
	        // Ranges from 1 at full torque to 2 with no torque, so the engine shakes more when it
	        // is under less load.
	        float throttleAndIdleRoughness = -1 * Mathf.Clamp01(engineTorque / maxTorque) + 2;

	        engineShakeAmount = idleRPMRoughness * (Mathf.Clamp(-RPM * throttleAndIdleRoughness + Random.Range(-engineMaxShake, engineMaxShake), float.MinValue, float.MaxValue)/maxRPM + (Random.Range(-baseShake, baseShake) + throttlePos * baseShake)/maxRPM) * 10f;
	        Vector3 engineShake = -engineForwardOrientation * engineShakeAmount * maxTorque * Mathf.Sign(maxedRPM - RPM);

	        if (!float.IsNaN(engineShake.sqrMagnitude)){
	            rigidbod.AddTorque(engineShake);
	        }
	    }//END GOT SOURCE
    }
	//Engine start up
	public void CheckStartEngine (){
	    // Start sequence: first the crank time, shaking the body, then the starting time, spinning
	    // the engine up, then the flag clears.
	    if (startEngine){
	        if (Time.time - lastStartEngineTime < engineCrankTime){//we are cranking
	            Vector3 vib = -engineForwardOrientation * Random.Range(-maxTorque * 10f,maxTorque * 10f);
	            if (!float.IsNaN(vib.sqrMagnitude)){
	                rigidbod.AddTorque(engineRevUpToqrueMultiplier * vib);
	                return;
	            }
	        }else{
	            if (Time.time - lastStartEngineTime < engineStartingTime + engineCrankTime){
	                engineAngularVelocity += 10f;
	                // Spin-up is capped at 2.5 times idle RPM, expressed in rad/s.
	                engineAngularVelocity = Mathf.Clamp(engineAngularVelocity, 0f, originalMinRPM*2.5f/9.549296f);
	                accelRoughness += 0.25f;
	                return;
	            }
	            startEngine = false;
	        }
	    }
	}

	//Starts the engine
	public void StartEngine(){
	    // Only starts an engine that is at or near rest (under 100 RPM).
	    if (RPM < 100f){
	        startEngine = true;
	        lastStartEngineTime = Time.time;
	    }
	}

	//Changes gear to the target
	public void changeGearToTarget(int wantedGear, float shiftSpeed){
	    
	    // Stored first so the AI and later calls know the target even while the gearbox passes
	    // through neutral.
	    gearWanted = wantedGear; //has to know so AI can keep going, player can select neutral

	    if  (gear != gearWanted){
	        //While shifting go to neutral and stay neutral a bit (if we not in neutral)
	        if (gear != 1){
	            gear = 1;
	            lastTimeShifted = Time.time;
	        }else{
                if (Time.time - lastTimeShifted > shiftSpeed){
	                if (automaticClucth || clutchInput < 0.3f)
	                {
	                    gear = gearWanted;
	                    lastTimeShifted = Time.time;
	                }
	            }
	        }
	    }
	}
	//Do gear shifting
	private void DoGearShifting (){
	    // Same neutral-then-target sequence, timed by ShiftSpeed, for shifts asked for through
	    // gearWanted.
	    if (Time.time - lastTimeShifted > ShiftSpeed && gear != gearWanted)
	    {
	        if (automaticClucth || clutchInput < 0.3f)
	        {
	            //While shifting go to neutral and stay neutral a bit (if we not in neutral)
	            if (gear != 1)
	            {
	                gear = 1;
	                lastTimeShifted = Time.time;
	            }else if (gear != gearWanted){
	                gear = gearWanted;
	                lastTimeShifted = Time.time;
	            }
	        }	
	    }
	    //shifted go back to idle default condition, also when the shift ends in neutral
	    if (gear == gearWanted){
	        shiftingUp = false;
	        shiftingDown = false;
	    }
		if (autoHeel_ToeBrakeTech)
		{
			// Auto heel-toe: while in neutral on a downshift, blips to full throttle below 85% of
			// maxRPM, else caps throttle at half.
			if (shiftingDown && gear == 1 && gearWanted != 1){//downshifting while in neutral
				if (RPM <= maxRPM*0.85f){ //if we are below this
					//blip the throttle distinctly
					throttlePos = 1f;
				}else if (throttlePos > 0.5f){
				    throttlePos = 0.5f;
	
				}
			}
			// Throttle is cut during upshifts.
			if (shiftingUp){ //upshifting
				throttlePos = 0;
			}
		}
	}
	
	//Shift gear up
    public void ShiftUp(){
	    // gearWanted stays within 0 to gearRatioA.Length - 1.
	    if  (gearWanted < gearRatioA.Length - 1){
	        gearWanted++;
            shiftingUp = true;
	    }
	}
	
	//Shift gear down
	public void ShiftDown(){
	    if  (gearWanted > 0){
	        gearWanted--;
			shiftingDown = true;
	    }
	}

    //Turbo pressure for the current rpm
	private float CalcTurbo (){
	    float boost;
	    
	    // Boost rises as a parabola to full boost at turboRPM and stays at full boost above it.
	    if (RPM < turboRPM){
	        boost = this.psi * (-Sqr(RPM/turboRPM-1)+1);
	    }else{
	        boost = this.psi>0f ? this.psi : 0f;
	    }
	    if (RPM > maxRPM)
	    {
	        boost = this.psi;    
	        if (boost < 0f)
	        {
	            boost = 0f;
	        }
	    }

	    //Turbo work only if RPM bigger then 0
	    if (RPM < 0)
	    {
	        boost = 0;
	    }
	    return boost;
	}
	
    //Asigne wheels to drive: 0 front, 1 rear, 2 all wheels
	public string SetDrivetrain(int pos){
	    string drivetrainName = "Not Asigned!";
	    int rear =0;
	    int front =0;
	    IRDSCarControllInput carInput = GetComponent(typeof(IRDSCarControllInput)) as IRDSCarControllInput;
	    if (!carInput){
	        return drivetrainName;
	    }

	    foreach (IRDSWheel wheel in carInput.allWheels){
	        //count the front and rear wheels
            if (wheel.wheelPosition == "FR" || wheel.wheelPosition == "FL"){
                front ++;
	        }
            if (wheel.wheelPosition == "RR" || wheel.wheelPosition == "RL"){
                rear ++;
	        }
	    }
        switch (pos){
        case 0:
	        tyres = new IRDSWheel[front];
	        drivetrainName = "FWD";
	        break;
        case 1:
	        tyres = new IRDSWheel[rear];
	        drivetrainName = "RWD";
	        break;
        case 2:
	        // AWD sizes the array from tagged wheels but fills it with every wheel below, so all
	        // wheels must carry a front or rear tag.
	        tyres = new IRDSWheel[rear + front];
	        drivetrainName = "AWD/4x4";
	        break;
	    }
	
	    int tyreIndex =0;
	    foreach (IRDSWheel wheel in carInput.allWheels){
	        switch (pos){
	        case 0:
	            if (wheel.wheelPosition == "FR" || wheel.wheelPosition == "FL") {
	                tyres[tyreIndex] = wheel;
	    	   	   	tyreIndex +=1;
	            }
	            break;
	        case 1:
	            if (wheel.wheelPosition == "RR" || wheel.wheelPosition == "RL") {
	                tyres[tyreIndex] = wheel;
	                tyreIndex +=1;
	            }
	            break;
	        case 2:
	            tyres[tyreIndex] = wheel;
	            tyreIndex +=1;
	            break;
	        }
	    }
	    return drivetrainName;
	}

	//Gets the drive train
	public string GetDrivetrain () {

	    int front = 0;
	    int rear = 0;

	    foreach (IRDSWheel wheel in tyres)
	    {
	        if (wheel.wheelPosition == "FR" || wheel.wheelPosition == "FL"){
	            front ++;
	        }
	        if (wheel.wheelPosition == "RR" || wheel.wheelPosition == "RL"){
	            rear ++;
	        }
	    }
	    if (front > 0 && rear == 0)
	    {
	        return "FWD";
	    }
	    if (front == 0 && rear > 0)
	    {
	        return "RWD";
	    }
	    if (front > 0 && rear > 0)
	    {
	        return "AWD/4x4";
	    }

	    return "Not Asigned!";
	}

	/// <summary>
	/// Stops the engine at once; fuel and the start flag are left unchanged.
	/// </summary>
	public void TurnOff()
	{
	    RPM = 0;
	    engineAngularVelocity = 0;
	}
}
