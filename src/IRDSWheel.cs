/*
 * Simulates one car wheel on top of a WheelCollider. Each physics step it reads the ground hit,
 * works out suspension compression, slip ratio and slip angle, and turns them into Pacejka-style
 * tyre forces plus suspension and slope forces on the car's root Rigidbody. Awake finds the car
 * body and input component, builds a camber child for the tire model and calls SetSuspension.
 * SetSuspension derives static load, spring and damper values from the body mass and fills
 * per-load tables of peak slips, which UpdateMaxSlips reads every grounded step. Start picks up
 * the skidmarks object whose surface entries UpdatePhysicsMaterialFactors uses, and optional wear
 * mode moves the a2 and b2 coefficients with tyre temperature and slip.
 */
using UnityEngine;

public class IRDSWheel : MonoBehaviour {
	
	//public fields
	private Transform wheelTransform;//wheel transform

    public bool showDebug;//debug

	public string wheelPosition;//WheelPos
	
	public float wheelRadius = 0.34f;//radius

	public float suspensionTravel = 0.2f;//suspensionDistance (travel)

	/// <summary>
	/// Overwritten by SetSuspension as springStiffness times dampingRatio, so the 5000 default only
	/// holds until Awake runs.
	/// </summary>
	private float damperForce = 5000f;//suspensionSpring.damper base value

	/// <summary>
	/// Multiplies springStiffness to give damperForce; with the old suspension the collider damper
	/// then gets a tenth of that.
	/// </summary>
	public float dampingRatio = 0.7f;//damping ratio

	/// <summary>
	/// Divides torque times deltaTime to give the change in angularVelocity. Awake clamps it to at
	/// least 2.2 and may raise it further from the radius.
	/// </summary>
	public float inertia = 2.2f;//Inertia

	public float toeAngle;//ToeAngle

	public float grip = 1f;//Grip

	private float camberAngle;//CamberAngle

	public float currentCamberAngle;//CurrentCamberAngle

	public float brakeFrictionTorque = 4000f;//BrakeFrictionTorque

	public float handBrakeFrictionTorque;//HandBrakeFrictionTorque

	public float frictionTorque = 10f;//FrictionTorque

	public float steerAngle;//steering angle while playing

	public float maxSteeringAngle = 28f;//MaxSteeringAngle

	/// <summary>
	/// In RoadForce, when a left wheel's steer input is negative or a right wheel's is positive,
	/// maxSteeringAngle becomes steerAngle times this factor.
	/// </summary>
	public float steerAngleFactor = 1.5f;//steering angle factor for the outer turn

	/// <summary>
	/// Static load is Rigidbody.mass times this times gravity; for example 1200 kg times 0.25 times
	/// 9.81 gives 2943 N.
	/// </summary>
	public float massFraction = 0.25f;//MassFraction (load / Rigidbody.mass)

	/// <summary>
	/// CalcLateralForce reads indices 0 to 13 with the load in kN; index 2 is the term that warm-up
	/// and wear scale. SetACoefficients expects at least 15 entries.
	/// </summary>
	public float[] aCoefficients = new float[]{1.799f, 0f, 1688f, 4140f, 6.026f, 0f, -0.3589f, 1f, 0f, -0.006111f, -0.03244f, 0f, 0f, 0f, 0f};//Pacejka A coefficients (lateral)

	/// <summary>
	/// CalcLongitudinalForce reads indices 0 to 10 with the load in kN; index 2 is the term that
	/// warm-up and wear scale.
	/// </summary>
	public float[] bCoefficients = new float[]{1.65f, 0f, 1688f, 0f, 229f, 0f, 0f, 0f, -10f, 0f, 0f, 0f, 0f, 0f};//Pacejka B coefficients (longitudinal)

	/// <summary>
	/// Awake replaces this with GetCCoefficientsDefault when it has fewer than 18 entries; CalcMz
	/// reads all 18.
	/// </summary>
	public float[] cCoefficients;//Pacejka C formula Coefficients

    public GameObject caliperModel;//CaliperModel

	public GameObject tireModel;//TireModel

	/// <summary>
	/// Multiplied by deltaTime and divided by the total inertia to speed the wheel up each step,
	/// both on the ground and in the air.
	/// </summary>
	public float driveTorque;//drive torque

	public float extraBrakeTorque;//additional brake torque

	/// <summary>
	/// Scales brakeFrictionTorque; a non-zero value also stops the idle free-rolling path and
	/// enables the parked hold force.
	/// </summary>
	public float brakeInput;//BreakInput

	public float handBrakeInput;//HandBreakInput

	/// <summary>
	/// RoadForce adds the toe share, toeAngle over maxSteeringAngle, to this field before turning
	/// it into a steer angle.
	/// </summary>
	public float steerInput;//SteerInput

	public float additionalInertia;//AdditionalInertia

	/// <summary>
	/// SuspensionForce adds this along the wheel's up axis on top of the computed spring and damper
	/// force.
	/// </summary>
	public float springForce;//SpringForce

	/// <summary>
	/// Wheel spin rate; times the radius it gives the tread surface speed used in the slip
	/// formulas.
	/// </summary>
	public float angularVelocity;//AngularVelocity

	public float slipRatio;//SlipRatio

	public float slipVelo;//SlipVelo

	/// <summary>
	/// 1 minus the free gap below the tyre over the travel, clamped below at 0; 0 means airborne or
	/// fully extended, which is what GetOnGround tests.
	/// </summary>
	public float compression;//compression

	public Vector3 wheelVelo;//WheelVelo

	private Vector3 groundNormal;//Normal

	public float distanceTraveled;//DistanceTraveled

	/// <summary>
	/// With the old suspension this is the collider's reported hit force, otherwise the spring part
	/// from SuspensionForce; it is zero in the air and picks the slip-table entry.
	/// </summary>
	private float normalForce;//NormalForce

	private Vector3 suspensionForceVector;//SuspensionForce

	private Vector3 roadForceVector;//RoadForce

	private Vector3 upVector;//upVector

	public float slipAngle;//slipAngle

	public float lateralGrip;//lateral grip

	public float longitudinalGrip;//longitudinal grip

	private float sprungMass;//sprungMass

	/// <summary>
	/// Clamped to the 0 to 1 range; it rises with slipVelo and sets how much of the removed 10% of
	/// a2 and b2 is restored.
	/// </summary>
	public float tyreTemperature;//tyre temperature

	public bool wearEnabled;//tyre wear mode

	/// <summary>
	/// Holds b2 during warm-up; once it reaches originalb2 the wear branch takes over.
	/// </summary>
	public float tyreWarmUp;//tyre warm up value

	/// <summary>
	/// Captured in Awake and in SetBCoefficients so wear and warm-up scale against the unworn
	/// value.
	/// </summary>
	public float originalb2;//original b2 value

	/// <summary>
	/// The amount Start removes from b2 (10% of originalb2), given back in proportion to
	/// tyreTemperature.
	/// </summary>
	private float tyreWarmb2;//warm up added b2 value

	private Rigidbody carBody;//rbody

	/// <summary>
	/// Peak slip ratio for the current load from the slip tables; CombinedForce divides the
	/// measured slip by it.
	/// </summary>
	public float maxSlipRatio;//maxSlipRatio

	public float maxSlipAngle;//maxSlipAngle

	private float tempDamp;//tempDamp

	private IRDSCarControllInput carInput;//input

	private WheelHit wheelHit;//wheelHitObj

	/// <summary>
	/// Set by SetSuspension; the grip ratios divide by 1.3 times this, so it must be non-zero
	/// before a force formula runs.
	/// </summary>
	private float staticLoad;//static wheel load

	/// <summary>
	/// Contact patch velocity in wheel space: ground velocity plus the tread velocity from
	/// angularVelocity, so it is near zero when the wheel rolls freely.
	/// </summary>
	private Vector3 localVelo;//local WheelVelo

	/// <summary>
	/// Child made in Awake that carries the tire model; its right axis is compared with the ground
	/// normal to get the camber.
	/// </summary>
	private Transform camberTransform;//camber

	/// <summary>
	/// Velocity of the wheel point in wheel space with the vertical part zeroed; z is forward speed
	/// for idle rolling and slip.
	/// </summary>
	private Vector3 localVelocity;//local velocity

	private WheelCollider wheelCollider;//wheelCollider

	public IRDSWheelExtension wheelExtension;

	/// <summary>
	/// staticLoad times springForceRatio; it is also the full-scale load of the slip tables, split
	/// into 100 steps.
	/// </summary>
	private float springStiffness = 5000f;//suspensionSpring.spring

	/// <summary>
	/// For example 2943 N static load times 2 gives a springStiffness of 5886.
	/// </summary>
	public float springForceRatio = 2f;//SuspensionSpringForceRatio

	private Quaternion steerRotation = Quaternion.identity;//quat

	/// <summary>
	/// Higher values slow both the temperature rise and the per-step wear.
	/// </summary>
	public float tyreHardness = 10000f;//Hardness

	/// <summary>
	/// Starts at 100, but while wearing it holds the amount taken off a2 and b2 in the current
	/// step.
	/// </summary>
	private float tyreWear = 100f;//tyre life

	//Wear internals
	public float maxSlipLower;//lower grip at max tyre wear value
	/// <summary>
	/// Both this and maxSlipLower are reset by UpdateMaxSlips to the table peaks every grounded
	/// step, then scaled by the wear ratios.
	/// </summary>
	public float maxAngleLower;//lower angle grip at max tyre wear value
	public float originala2;//orignal a2 value
	public float tyreWarma2;//warm up added a2 value
	
	//simulation values
	public float[] slipR;//max slip ratio per load step
	/// <summary>
	/// Both slip tables hold 100 entries; entry i is the peak at a load of (i + 1) times
	/// springStiffness / 100.
	/// </summary>
	public float[] slipA;//max slip angle per load step
	/// <summary>
	/// Positive while compressing and negative while extending; the new suspension picks bounce or
	/// rebound damping by its sign.
	/// </summary>
	public float compresionRatio;//compression change per second
	/// <summary>
	/// Height of the centre of gravity in wheel space, clamped from 0.05 to 1; in the roll torque
	/// it cancels out, leaving only the radius as the lever.
	/// </summary>
	public float torqueDist;//
	public Vector3 wheelLocalPosition;//use initial wheel position
	public bool isFront;//is front wheel
	public bool isLeft;//Is left

	/// <summary>
	/// Sets the size of the random bump added to the spring target or to compression; it grows with
	/// forward speed up to 10 m/s.
	/// </summary>
	public float materialBumpFactor;//Bump factor (cause a little bump)
	/// <summary>
	/// Subtracted from wheelRadius to give tempRadius, so the tyre sits lower into soft ground.
	/// </summary>
	public float materialSinkFactor;//Sink factor (move suspension more to the ground )
	/// <summary>
	/// When non-zero, the friction torque blends from frictionTorque toward this times normalForce
	/// as car speed rises to 15.
	/// </summary>
	public float rollingFriction;//Rolling friction to add to the system

	/// <summary>
	/// wheelRadius minus the sink factor, reset in SuspensionForce; the next step's compression
	/// uses this value.
	/// </summary>
	public float tempRadius;//Hold radius value
    
    //slip effect class controller (for tyre marks and on ground effects)
    public IRDSSkidmarks skidmarks;//skidmarks for this car calculated on main car controller

	/// <summary>
	/// Smoothed lateral force: each step moves 5 times deltaTime of the way toward the new value,
	/// for example 10% at 0.02 s.
	/// </summary>
	public float Fy;//VectorsmagnitudeOverloadControll

	public float Fx;//VectorsmagnitudeOverloadControll

	/// <summary>
	/// Compared with lastMaterial so the surface lookup only runs when the material changes.
	/// </summary>
	public PhysicMaterial currentMaterial;//Current physic material

	public PhysicMaterial lastMaterial;//Last physic material

	public bool realTireMode;//Enables temporary real tyre mode

	/// <summary>
	/// In degrees. The Old type copies currentCamberAngle; the others measure it from the ground
	/// normal, and forces stop above maxCamberAngle.
	/// </summary>
	public float calcCamberAngle;//calculated camber angle for the tyre model

	/// <summary>
	/// Old selects the lateral formula without horizontal shift and the steering-driven camber; the
	/// other values use ground-measured camber.
	/// </summary>
	public enum SuspensionType //main suspension type
	{
		Old,
		Basic,
		MacPherson,
		Double_Whishbone
	}
	public SuspensionType suspensionType;
	
	/// <summary>
	/// Example: a right wheel with camber -2 and steer input 0.5 gets -2 + (2 + 3.5) times 0.5
	/// times 0.25, which is -0.625.
	/// </summary>
	public float camberSteeringFactor = 0.25f; //additional camber angle factor (small value)
	/// <summary>
	/// Scales the parked slope forces, which use the static load as the pressure.
	/// </summary>
	public float staticFrictionCoefficient = 1f; //force applied based on ground steepness angle
	public float materialFriction = 1f;//friction of the current ground material

	/// <summary>
	/// -1 track, -2 grass, -3 sand, -4 grass-sand, -5 no match or no material; 0 and up index
	/// skidmarks.physicsMaterials.
	/// </summary>
	public int materialIndex = -1;//material or surface index for getting factors
	
	//use IRDSBasicSuspension wheel suspension or IRDS old suspension
	public bool oldSuspension = true;
	
	//rebound while idle (estimated value)
	public float newSuspensionRebound = 4000;
	//bump while idle (estimated value)
	public float newSuspensionBounce = 2500;

    //compression ratio related spring
    public float newSuspensionSpring = 50000;
    //compression ratio related factors
    public float newSuspensionSpringFactorMin = 0.1f;
    /// <summary>
    /// The spring and damper factors move between these min and max values by SmoothStep of
    /// compression and of the compression rate.
    /// </summary>
    public float newSuspensionSpringFactorMax = 0.2f;
    public float newSuspensionDampFactorMin = 0.1f;
    public float newSuspensionDampFactorMax = 0.2f;
	
    /// <summary>
    /// Caps the normalised slip in CombinedForce; 1.5 means the formulas are never driven past 1.5
    /// times the peak slip.
    /// </summary>
    public float slipRatioClamp = 1.5f;
    public float slipAngleClamp = 1.5f;
    /// <summary>
    /// Scale the lateral and longitudinal parts before they are combined into one force magnitude.
    /// </summary>
    public float multiplierFY = 1.0f;
    public float multiplierFX = 1.0f;
    public Vector3 tireAngles = Vector3.zero;

	/// <summary>
	/// In degrees; above this absolute calcCamberAngle, RoadForce is skipped and the road force is
	/// zero.
	/// </summary>
	public float maxCamberAngle = 25;//max camber angle possible before disabling forces.
	
	/// <summary>
	/// The three geometry helpers are initialised in Awake from their serialized points; each keeps
	/// derived arm lengths and axes.
	/// </summary>
	[SerializeField]
	public IRDSBasicSuspension basicSuspension = new IRDSBasicSuspension();
	[SerializeField]
	public IRDSMacPhersonSuspension macPhersonSuspension = new IRDSMacPhersonSuspension();
	[SerializeField]
	public IRDSWishboneSuspension wishBoneSuspension = new IRDSWishboneSuspension();
    
        #region public methods
		public WheelHit GetHit(){//returns wheel hit
		    return this.wheelHit;
		}
		
		public Transform GetIRDSWheelTransform(){//returns default ird wheel transform
		    return this.wheelTransform;
		}
		
		public Transform GetCamberTransform(){//returns camber transform
		    return this.camberTransform;
		}
		
		public GameObject GetTireModel(){//get tire model
		    return this.tireModel;
		}
		
		public GameObject GetCaliperModel(){//get caliper model
		    return this.caliperModel;
		}
		
		public void SetTireModel(GameObject Model){//set new tire model
		    tireModel = Model;
		}

	    public void SetCaliperModel(GameObject Model) {//set new caliper model
	        caliperModel = Model;
	    }
        
        public float GetTyreTemp(){//get tyre temperature
            return this.tyreTemperature;
        }
        
        public float GetTyreWear(){//get tyre wear
            return this.tyreWear;
        }
        
        public bool GetWear(){//get wear mode
            return this.wearEnabled;
        }
        
        public void SetWear(bool Wear){//set wear mode 
            wearEnabled = Wear;
        }
        
        public float GetTyreHardness(){//get tyre hardness
            return this.tyreHardness;
        }
        
        public void SetTyreHardness(float hardness){//set tyre hardness
            tyreHardness = hardness;
        }
        
        public float GetNormalForce(){//get wheel normal force
        return this.normalForce;
        }
        
        public Vector3 GetLocalVelo(){//get wheel local velocity
        return this.localVelo;
        }
        
		public string GetWheelPosition(){//get wheel position (FL, FR, RL, RR)
		return this.wheelPosition;
		}
		
		public float GetGrip(){//get wheel grip multiplier
		return this.grip;	
		}
		
		    public void SetGrip(float Value){//set wheel grip multiplier
		        this.grip = Value;
		    }
		
		public float[] GetBCoefficients(){//get wheel B pressure coeficients
		return this.bCoefficients;	
		}
		
		public float[] GetACoefficients(){//get wheel A pressure coeficients
		return this.aCoefficients;	
		}
		
        public float[] GetCCoefficients(){//get wheel C pressure coeficients
        return this.cCoefficients;
        }   

		        public void SetBCoefficients(float[] coef){//set B coeficients
		            // Arrays shorter than 13 (B) or 15 (A) are ignored. coef must not be longer
		            // than the current array. While playing, Start reapplies the warm-up set-up
		            // after the copy, so it works on the new contents.
		            if (this.bCoefficients.Length < 13) {
		                this.bCoefficients = new float[13];
		            }
		            if (coef.Length >= 13) {
		                System.Array.Copy(coef, this.bCoefficients, coef.Length);
		                if (Application.isPlaying) {
		                    // originalb2 is updated before Start runs so the 90% warm-up drop is
		                    // taken from the new value.
		                    this.originalb2 = coef[2];
		                    this.Start();
		                }
		            }
		        }
		
		        public void SetACoefficients(float[] coef){//set A coeficients
		            if (this.aCoefficients.Length < 15) {
		                this.aCoefficients = new float[15];
		            }
		            // Shorter input leaves the array unchanged; longer input than the current
		            // array cannot be copied.
		            if (coef.Length >= 15) {
		                System.Array.Copy(coef, this.aCoefficients, coef.Length);
		                if (Application.isPlaying) {
		                    this.originala2 = coef[2];
		                    this.Start();
		                }
		            }
		        }
		        public void SetCCoefficients(float[] coef){//set C coeficients    
		            // Copies into the existing array, which Awake makes at least 18 long; input
		            // shorter than 18 is ignored.
		            if (coef.Length >= 18) {
		                System.Array.Copy(coef, this.cCoefficients, coef.Length);
		            }
		        } 

		public float GetRadius(){//get wheel radius
		return this.wheelRadius;	
		}
		
		    public void SetRadius(float Value){//set wheel radius
		        this.wheelRadius = Value;
		        // At runtime the collider radius changes at once; tempRadius follows at the next
		        // SuspensionForce call.
		        if (Application.isPlaying) {
		            this.wheelCollider.radius = this.wheelRadius;
		        }
		    }
	
		public float GetSuspensionTravel(){//get wheel suspension travel
		return this.suspensionTravel;	
		}
	
		    public void SetSuspensionTravel(float Value){//set wheel suspension travel
		        this.suspensionTravel = Value;
		        if (Application.isPlaying) {
		            this.wheelCollider.suspensionDistance = this.suspensionTravel;
		        }
		    }
	
		public float GetDampingRatio(){//get wheel damoing ratio
		return this.dampingRatio;	
		}
	
		    public void SetDampingRatio(float Value){//set wheel damping ratio
		        this.dampingRatio = Value;
		        // SetSuspension also rebuilds the slip tables, so changing this while playing
		        // costs 100 peak searches per table.
		        if (Application.isPlaying) {
		            this.SetSuspension();
		        }
		    }
	
		public float GetInertia(){//get wheel inertia
		return this.inertia;	
		} 
	
		    public void SetInertia(float Value){//set wheel inertia
		        this.inertia = Value;
		    }
	
		public float GetToeAngle(){//get wheel toe angle
		    return this.toeAngle;
		}
		
		    public void SetToeAngle(float Value){//set toe angle
		        this.toeAngle = Value;
		    }
	
		public float GetCamberAngle(){//get wheel camber angle
		        // While playing, camberAngle is the base set-up value copied in Awake;
		        // currentCamberAngle also carries the steering offset.
		        if(Application.isPlaying){
		        return this.camberAngle;	
		        }else{
		        return this.currentCamberAngle;    
		        }
		}
		
            public float GetCurrentCamberAngle(){//get camber angle of camber join game object
            return this.currentCamberAngle;
            }
		
		public void SetCamberAngle(float Value){//set wheel camber angle
		    // While playing both values change, so the steering offset is rebuilt from the new
		    // base on the next RoadForce.
		    if (Application.isPlaying) {
		        this.camberAngle = Value;
		        this.currentCamberAngle = this.camberAngle;
		    }else {
		        this.currentCamberAngle = Value;
		    }
		}
		
		public float GetBrakeFrictionTorque(){return this.brakeFrictionTorque;}//get wheel brake frict. torque
		
		    public void SetBrakeFrictionTorque(float Value){//set brake frict. torque
		        this.brakeFrictionTorque = Value;
        }
		
		public float GetHandBrakeFrictionTorque(){return this.handBrakeFrictionTorque;}//get wheel handbrake frict. torque
		
		    public void SetHandBrakeFrictionTorque(float Value){//set handbreake frict. torque
		        this.handBrakeFrictionTorque = Value;
		    }
		
		public float GetFrictionTorque(){return this.frictionTorque;}//get wheel frict. torque
		
		    public void SetFrictionTorque(float Value){//set wheel frict. torque
		        this.frictionTorque = Value;
		    }
		
		public float GetMaxSteeringAngle(){//get wheel max steering angle
		        // While playing, RoadForce rewrites maxSteeringAngle per step, so steerAngle holds
		        // the configured maximum.
		        if(Application.isPlaying){
		        return this.steerAngle;
		        }else{
		        return this.maxSteeringAngle;    
		        }
		}
		    public void SetMaxSteeringAngle(float Value){//set wheel max steering angle
		        // Outside play mode it writes the serialized maximum that Awake copies into
		        // steerAngle.
		        if (Application.isPlaying) {
		            this.steerAngle = Value;
		        }else {
		            this.maxSteeringAngle = Value;
		        }
		    }
		
		public float GetMassFraction(){//get wheel mass fraction
		    return this.massFraction;
		}
	
		        public void SetMassFraction(float Value){//set wheel mass fraction
		            this.massFraction = Value;
		            // Mass fraction feeds staticLoad, spring stiffness and the slip tables, so
		            // SetSuspension is rerun.
		            if (Application.isPlaying) {
		                this.SetSuspension();
		            }
		        }
		
		public float GetAngularVelocity(){//get wheel angular velocity
		    return this.angularVelocity;
		}
		
			public float GetSlipRatio(){//get wheel slip ratio
				return this.slipRatio;
			}
			
			public float GetSlipAngle(){//get wheel slip angle
				return this.slipAngle;
			}
			
			public float GetSlipVelo(){//get wheel slip velo
				return this.slipVelo;
			}
			
			public float GetCompression(){//get wheel compression
			    return this.compression;
			}
			
			public Vector3 GetWheelVelo(){//get wheel velocity
			    return this.wheelVelo;
			}
			
			public float GetSpringForceRatio(){//get current suspension spring force ratio
			    return this.springForceRatio;
			}
			
		    public void SetSpringForceRatio(float Value){//set current suspension spring force ratio
		        this.springForceRatio = Value;
		        if (Application.isPlaying) {
		            this.SetSuspension();
		        }
		    }
		
		
    	//get wheel on ground state
    	public bool GetOnGround(){
    	    // Fully extended suspension also gives compression 0 and so reads as off the ground.
    	    return this.compression != 0;
    	}
	#endregion

    #region formula methods
        private float CalcLongitudinalForce(float Fz, float slip) {
            // Load goes from newtons to kN and is capped at 20 kN, so loads above 20000 N give the
            // same force.
            Fz *= 0.001f;
            if (Fz > 20f) {
                Fz = 20f;
            }
            // Slip ratio becomes a percentage, so 0.1 is fed in as 10.
            slip *= 100f;
        
            // With the defaults b1 is 0 and b2 is 1688, so BCoef is 1688 and D at 2.943 kN is
            // about 4968 N times materialFriction.
            float BCoef = this.bCoefficients[1] * Fz + this.bCoefficients[2];
        
            float  D = BCoef * Fz *materialFriction;
        
            // Stiffness term; with defaults it is 229 over 1.65 times 1688, about 0.082 per
            // percent of slip.
            float CEA = (this.bCoefficients[3] * Fz + this.bCoefficients[4]) * Mathf.Exp(-this.bCoefficients[5] * Fz) / (this.bCoefficients[0] * BCoef);
        
            // Slip plus a load-dependent horizontal shift; indices 9 and 10 are 0 by default, so
            // the shift is zero.
            float B2 = slip + this.bCoefficients[9] * Fz + this.bCoefficients[10];
        
            // Curvature term; with defaults it is the constant -10.
            float E = this.bCoefficients[6] * Fz * Fz + this.bCoefficients[7] * Fz + this.bCoefficients[8];
        
            float load = staticLoad * 0.001f;
        
            // Side result: grip relative to the static load, independent of the Fz passed in. At
            // 2943 N it is 4968 over 3826, about 1.3.
            longitudinalGrip = (this.bCoefficients[1] * load + this.bCoefficients[2]) * load * materialFriction;
            longitudinalGrip /= staticLoad * 1.3f;
            
            // Magic-formula curve D times sin(C times atan(...)); the peak output is D when the
            // inner atan reaches its shape limit.
            float tyreForce = D * Mathf.Sin(this.bCoefficients[0] * Mathf.Atan(B2 * CEA + E * (Mathf.Atan(B2 * CEA) - B2 * CEA)));
            
            return tyreForce;
        }
        
        private float CalcLateralForce(float Fz, float slipAngle, float camber) {
            // Same kN conversion and 20 kN cap as the longitudinal formula.
            Fz *= 0.001f;
            if (Fz > 20f) {
                Fz = 20f;
            }
            // Slip angle arrives in radians and the coefficients work in degrees.
            slipAngle *= Mathf.Rad2Deg;
            float Fz2 = Fz * Fz;
        
            // The Old type uses no horizontal shift and an absolute-camber vertical shift; the
            // other branch shifts the slip angle by camber and load.
            if (suspensionType == SuspensionType.Old) {
                float a = aCoefficients[0];
                // Peak-like multiplier; with defaults at 2.943 kN it is 1688 times 2.943, about
                // 4968 N, times materialFriction.
                float b = (aCoefficients[1] * Fz2 + aCoefficients[2] * Fz) * materialFriction;
                float cWheel = 1f - aCoefficients[5] * Mathf.Abs(camber);
                // Cornering stiffness from load, about 3265 at 2.943 kN with defaults, reduced by
                // index 5 times absolute camber.
                float c = aCoefficients[3] * Mathf.Sin(2f * Mathf.Atan(Fz / aCoefficients[4])) * cWheel;
            
                float bcd = c / (a * b);
                float e = aCoefficients[6] * Fz + aCoefficients[7];
            
                float shv = 0f;
            
                // The camber part is scaled by tread speed times 100 clamped to 1, so it is fully
                // on once the tread moves faster than 0.01 m/s.
                float svaWheel = -aCoefficients[11] * Fz * Mathf.Abs(camber * Mathf.Clamp(Mathf.Abs(angularVelocity * wheelRadius) * 100, 0, 1)) + aCoefficients[12] * Fz + aCoefficients[13];
            
                float alphaWheel = slipAngle + shv;
            
                float bAlpha = bcd * alphaWheel;
            
                // Vertical shift svaWheel is added after the curve, so it offsets the force even
                // at zero slip.
                float tyreForce = b * Mathf.Sin(a * Mathf.Atan(bAlpha - e * (bAlpha - Mathf.Atan(bAlpha)))) + svaWheel;
            
                float load = staticLoad * 0.001f;
            
                // Same side result as in the longitudinal formula, using indices 1 and 2.
                lateralGrip = (aCoefficients[1] * load + aCoefficients[2]) * load;
                lateralGrip *= materialFriction;
                lateralGrip = (lateralGrip / (staticLoad * 1.3f));
                return tyreForce;
            }else {
                float a = aCoefficients[0];
                float b = (aCoefficients[1] * Fz2 + aCoefficients[2] * Fz) * materialFriction;
                float cWheel = 1f - aCoefficients[5] * Mathf.Abs(camber);
                float c = aCoefficients[3] * Mathf.Sin(2f * Mathf.Atan(Fz / aCoefficients[4])) * cWheel;
                float bcd = c / (a * b);
                float e = aCoefficients[6] * Fz + aCoefficients[7];
                // Horizontal shift in degrees from camber and load; with defaults index 8 is 0, so
                // only the load terms act.
                float f = aCoefficients[8] * camber + aCoefficients[9] * Fz + aCoefficients[10];
                // Rolling resistence behaviour;
                float g = (aCoefficients[11] * Fz * (camber * Mathf.Clamp(Mathf.Abs(angularVelocity * wheelRadius) * 100, 0, 1)) + aCoefficients[12]) * Fz + aCoefficients[13];
                // In this branch the camber shift moves the slip point itself, and g adds a signed
                // camber term after the curve.
                float alphaWheel = slipAngle + f;
            
                float bAlpha = bcd * alphaWheel;
            
                float tyreForce = b * Mathf.Sin(a * Mathf.Atan(bAlpha - e * (bAlpha - Mathf.Atan(bAlpha)))) + g;
            
                float load = staticLoad * 0.001f;
            
                lateralGrip = (aCoefficients[1] * load + aCoefficients[2]) * load;
                lateralGrip *= materialFriction;
                lateralGrip = (lateralGrip / (staticLoad * 1.3f));
                return tyreForce;
                        }
        }
        
        
        private float CalcLongitudinalForceUnit(float Fz, float slip){
            // Turns a slip given as a fraction of the peak back into an actual slip ratio.
            return CalcLongitudinalForce(Fz,  slip * maxSlipRatio);
        }
        
        private float CalcLateralForceUnit(float Fz, float slipAngle){
            // Uses calcCamberAngle, the per-step camber, rather than the set-up camber used for
            // the slip tables.
            return CalcLateralForce(Fz, slipAngle * maxSlipAngle, calcCamberAngle);
        }
        
        private Vector3 CombinedForce(float Fz, float slip, float slipAngle){
            // Each slip becomes a share of its peak, clamped to plus or minus the clamp values.
            float slipr = Mathf.Clamp(slip / maxSlipRatio, -slipRatioClamp, slipRatioClamp);
            float slipa = Mathf.Clamp(slipAngle / maxSlipAngle, -slipAngleClamp, slipAngleClamp);
            // Combined slip: for 0.5 of peak slip ratio and 0.75 of peak angle it is the square
            // root of 0.8125, about 0.90.
            float slipm = Mathf.Sqrt(slipr * slipr + slipa * slipa);
        
            // Both curves are evaluated at the same combined slip, so neither axis can use its
            // full grip while the other slides.
            float uslipr = Mathf.Clamp(slipm, 0, slipRatioClamp);
            float uslipa = Mathf.Clamp(slipm, 0, slipAngleClamp);
        
            // Zero combined slip would divide by zero in the share terms, so it returns no force
            // instead.
            if(slipm > float.Epsilon){
                // In the example the lateral part is 0.75 over 0.90, about 83%, of the lateral
                // force at 0.90 of peak.
                Vector2 Fyx = new Vector2(slipa / uslipa * multiplierFY * CalcLateralForceUnit(Fz, uslipa),
                                          slipr / uslipr * multiplierFX * CalcLongitudinalForceUnit(Fz, uslipr));
            
                // Only the size of the two parts is kept; the force points against the contact
                // patch velocity.
                Vector3 Fvec = -localVelo.normalized;
            
                Vector3 Fv = Fyx.magnitude * Fvec;
            
                // NaN from the formulas is dropped instead of being passed to the Rigidbody.
                if(float.IsNaN(Fv.x) || float.IsNaN(Fv.z)){
                    return Vector3.zero;
                }
            
                // Fx follows the forward part and Fy the sideways part, using the same smoothing
                // rate as Fy's field comment.
                Fx += (Fv.z - Fx) * Time.deltaTime * 5f;
                Fy += (Fv.x - Fy) * Time.deltaTime * 5f;
                return Fv;
            }else{
                return Vector3.zero;
            }
        }                           
    #endregion


    //update suspension spring values, force and step value based on damping ratio and spring force
    public void SetSuspension(){
        // Example: 1200 kg times 0.25 times 9.81 is 2943 N; times ratio 2 gives 5886 stiffness,
        // and times 0.7 gives 4120 damping.
        this.staticLoad = this.carBody.mass * this.massFraction * -Physics.gravity.y;
        this.springStiffness = this.staticLoad * this.springForceRatio;
        this.damperForce = this.springStiffness * this.dampingRatio;
        
        this.wheelCollider.radius = this.wheelRadius;
        WheelFrictionCurve wheelFriction = this.wheelCollider.forwardFriction;
        // Zero stiffness turns off the collider's own tyre friction, so every grip force comes
        // from the model here.
        wheelFriction.stiffness = 0f;
        this.wheelCollider.forwardFriction = wheelFriction;
        this.wheelCollider.sidewaysFriction = wheelFriction;
        
        this.wheelCollider.suspensionDistance = this.suspensionTravel;
        // The old suspension uses the collider spring with a tenth of the damping; the new one
        // zeroes it and SuspensionForce pushes instead.
        if (this.oldSuspension) {//check suspension type
            JointSpring spring = this.wheelCollider.suspensionSpring;
            spring.damper = this.damperForce / 10f;//dampfix
            spring.spring = this.springStiffness;
            spring.targetPosition = 0;
            
            
            this.wheelCollider.suspensionSpring = spring;
        }else{
            JointSpring spring = this.wheelCollider.suspensionSpring;
            spring.damper = 0f;
            spring.spring = 0f;
            spring.targetPosition = 0;
            this.wheelCollider.suspensionSpring = spring;
        }
        // Must run after springStiffness is set, since the table load range depends on it.
        InitSlipMaxima();//update slip values
    }

    //initialice slip values
    private void InitSlipMaxima() {
        // Tables are rebuilt on every call, so changing the coefficients only affects peaks after
        // SetSuspension runs again.
        slipR = new float[100];
        slipA = new float[100];
        // With stiffness 5886 each step is 58.86 N, so the entries run from 58.86 N up to 5886 N.
        float step = springStiffness / slipR.Length;
        float loadForce = 0;
        for (int i = 0; i < slipR.Length; i++) {
            loadForce += step;
            // x holds the peak slip angle in radians and y the peak slip ratio.
            Vector2 result = CalcMaxLongitudinalLateralSlips(loadForce);
            slipR[i] = result.y;
            slipA[i] = result.x;
        }
    }
        
    void Awake(){//backup some stuff
    //suspensionType control
    basicSuspension.Init(transform.localPosition);
    // The basic hinge takes the wheel's local position; the strut and wishbone work only from
    // their own serialized points.
    macPhersonSuspension.Init();
    wishBoneSuspension.Init();
    //setup wheel position values
    
        if (!transform.parent) {//check dummy collider (wheelcollider)
            // A wheel with no parent never keeps wear on; Start checks this again.
            wearEnabled = false;//disables wear
        }
        
        wheelLocalPosition = transform.localPosition;//save original local position
        // Any other wheelPosition leaves isLeft and isFront false, so the wheel acts as a right
        // rear wheel.
        if(this.wheelPosition == "FL"){//check wheelpos and init
            isLeft = true;
            isFront = true;
            
        }else if(this.wheelPosition == "FR"){//check wheelpos and init
            isLeft = false;
            isFront = true;
            
        }else if(this.wheelPosition == "RL"){//check wheelpos and init
            isLeft = true;
            isFront = false;
            
        }else if(this.wheelPosition == "RR"){//check wheelpos and init
            isLeft = false;
            isFront = false;
            
        }
        
        //make sure inertia is not too small
        this.inertia = Mathf.Clamp(this.inertia, 2.2f, float.MaxValue);
        
        //check Pacejka C coefficints values
        if (this.cCoefficients.Length < 18) {
            // Replaces the array instead of extending it, so all 18 values become the defaults.
            GetCCoefficientsDefault();
        }
        
        //create camber object
        this.camberTransform = new GameObject().transform;
        this.camberTransform.parent = transform;
        this.camberTransform.localScale = Vector3.one;
        this.camberTransform.localPosition = Vector3.zero;
        this.camberTransform.localEulerAngles = Vector3.zero;
        this.tireModel.transform.parent = this.camberTransform;

        //keep oringal values
        this.originalb2 = this.bCoefficients[2];
        this.originala2 = this.aCoefficients[2];

        //assign variables
        this.wheelTransform = transform;
        // The car is the root of the hierarchy; its Rigidbody and IRDSCarControllInput are looked
        // up there.
        Transform car = transform.root;
        if (car != null) {
            this.carBody = car.rigidbody;
        }
        this.carInput = car.GetComponent<IRDSCarControllInput>();
        
        // Example: a centre of gravity 0.3 above the wheel in its local space gives 0.3; values
        // fall in the 0.05 to 1 range.
        torqueDist = Mathf.Clamp(transform.InverseTransformPoint(carInput.gravityCenter.transform.position).y, 0.05f, 1f);
        
        //Get wheelCollider component and add if missing
        this.wheelCollider = gameObject.GetComponent<WheelCollider>();//Get wheelCollider component
        // A collider is added if missing, since SetSuspension and FixedUpdate write to and read
        // from it.
        if (this.wheelCollider == null) {//backup no wheelCollider
            this.wheelCollider = gameObject.AddComponent<WheelCollider>();//sets wheelCollider component
        }
        
		
		// steerAngle keeps the configured maximum because RoadForce rewrites maxSteeringAngle
		// every step.
		this.steerAngle = this.maxSteeringAngle;
		this.camberAngle = this.currentCamberAngle;
		
		this.SetSuspension();//setup suspension spring and step values

        // If inertia is below radius over 0.095 it becomes radius times 2.8 over 0.34. With radius
        // 0.34 the limit is about 3.58, so 2.2 becomes 2.8; with radius 0.2 the limit is about
        // 2.1, so 2.2 stays.
        this.inertia = ((this.wheelRadius / this.inertia / 0.095f) > 1f) ? (this.wheelRadius * 2.8f) / 0.34f : this.inertia;
        
        tempRadius = wheelRadius;

        // One FixedUpdate runs with wear off, so the first grounded state exists without changing
        // the coefficients, then the flag is restored.
        if (wearEnabled) {//check if wear is enabled
            this.wearEnabled = false;
            this.FixedUpdate();
            this.wearEnabled = true;
        }

    }

    //init slip values and visuals
    void Start(){
        // Repeats the Awake check, since SetACoefficients and SetBCoefficients also call Start.
        if (!transform.parent) {//if no parent dummy wheelCollider object
            this.wearEnabled = false;
        }
        if (this.wearEnabled) {//check if wear is enabled
            // Wear starts from 90% of a2 and b2 and lowers both peaks by 10%; warm-up gives the
            // difference back. Example: b2 1688 becomes 1519.2 and tyreWarmb2 is 168.8.
            this.bCoefficients[2] = this.originalb2 * 0.9f;
            this.aCoefficients[2] = this.originala2 * 0.9f;
            this.tyreWarmb2 = this.originalb2 - this.bCoefficients[2];
            this.maxSlipLower = this.maxSlipRatio;
            this.maxAngleLower = this.maxSlipAngle;
            this.maxSlipAngle -= this.maxAngleLower * 0.1f;
            this.maxSlipRatio -= this.maxSlipLower * 0.1f;
            this.tyreWarma2 = this.originala2 - this.aCoefficients[2];
        }
        
        //Locating cointainer object in heyrachy and cheking if visual car exist
        if(carInput != null && carInput.GetCarVisuals() != null && carInput.GetCarVisuals().GetSkidmarks() != null){
            skidmarks = carInput.GetCarVisuals().GetSkidmarks();
            return;
        }
        skidmarks = transform.parent.GetComponent<IRDSCarVisuals>().GetSkidmarks();
    }
    
    //calculates suspension spring force, returns Vector3 value
    private Vector3 SuspensionForce(float tempSuspensionT) {
        // New suspension: the spring grows with compression, and damping opposes the compression
        // rate with separate bounce and rebound rates.
        if (!oldSuspension){//check if uses old suspension
            float damp = newSuspensionBounce;
            // A negative rate means extending, so rebound damping applies.
            if(compresionRatio < 0){
            damp = newSuspensionRebound;
            }
            
            float absCompresionRatio = Mathf.Abs(compresionRatio);
			// SmoothStep clamps its input, so damping falls from the max factor at rest to the min
			// factor at 1 compression per second and above.
			float dampFactor = Mathf.SmoothStep(newSuspensionDampFactorMax, newSuspensionDampFactorMin, absCompresionRatio );
			
			float upclampratio = compression;
			if(upclampratio > 1){
			    upclampratio = 1;
			}
			
			// Compression is capped at 1, so the spring force stops growing past full compression.
			float springFactor = Mathf.SmoothStep(newSuspensionSpringFactorMin,newSuspensionSpringFactorMax , upclampratio );
			
		// Example: compression 0.5 gives a factor of 0.15 and a force of 0.5 times 0.15 times
		// 50000, which is 3750 N.
		float suspensionForce = upclampratio*springFactor*newSuspensionSpring;
		
		// Only the spring part counts as the normal force for slip peaks and rolling friction.
		normalForce = suspensionForce;
		
			// Compressing at 0.5 per second gives factor 0.15 and dampForce 0.15 times 2500 times
			// -0.5, about -187.5; subtracting it adds 187.5 N.
			float dampForce = dampFactor*damp* -compresionRatio;
			tempRadius = wheelRadius-materialSinkFactor;
			return (suspensionForce - dampForce + springForce)*upVector;
			
		}else{ //use old method (old code)
			// Old suspension: a random spring target within plus or minus roadHard makes the ride
			// bumpy; it grows with forward speed up to 10 m/s and stays within the travel.
			float roadHard = Mathf.Clamp(Mathf.Lerp(0, materialBumpFactor, localVelocity.z/10), 0, tempSuspensionT);

			tempRadius = wheelRadius-materialSinkFactor;

            JointSpring newSpring = this.wheelCollider.suspensionSpring;
            newSpring.targetPosition = Random.Range(-roadHard, roadHard);
            this.wheelCollider.suspensionSpring = newSpring;
            if (this.wheelCollider.radius != tempRadius) {
            this.wheelCollider.radius = tempRadius;
            }
            // The collider spring carries the car here, so only the extra springForce is returned.
            return this.springForce * this.upVector;
		}
    }

    //calculate slip ratio formula, returns float value	
    private float SlipRatio (float radius, float wMagnitud){
        float overSpeedClamp = 6;
        
        float groundVelo = Mathf.Abs(localVelocity.z);
        // No forward speed gives zero slip, and the radius argument is not used.
        if (groundVelo == 0) {
            return 0;
        }
        // Slip fades in linearly up to 6 m/s ground speed.
        float groundSpeed = Mathf.Clamp01(groundVelo / overSpeedClamp);
        float ws = Mathf.Max(wMagnitud, float.Epsilon);
		float vx = localVelo.z;
		// Example going straight at 10 m/s with a tread speed of 11 m/s: localVelo.z is -1, so the
		// slip is 1 over 10, which is 0.1.
		float sx = -vx / ws;
		
		return sx * groundSpeed;
    }
    
    //calculate slip angle formula, returns float value
    private float SlipAngle (float wMagnitud){
        float overSpeedClamp = 6;
        
        // Slip angle fades in with the square of speed over 6 m/s; at 3 m/s it is scaled by 0.25.
        float groundSpeed = Mathf.Clamp01(wMagnitud / overSpeedClamp);
		
		// The ratio of sideways contact velocity to forward contact velocity minus tread speed, in
		// radians.
		float sa = Mathf.Atan (localVelo.x / (localVelo.z - (angularVelocity * wheelRadius))) * (groundSpeed*groundSpeed);
        
		return sa;
    }
    
    
    //calculate brake torque + rolling resistance + suspension power force + friction torque
    private Vector3 RoadForce(Vector3 pos1, float radius) {    
        // Velocity of the wheel point on the body; its magnitude gates low-speed behaviour
        // throughout this method.
        wheelVelo = this.carBody.GetPointVelocity(pos1);
        float wMagn = wheelVelo.magnitude;
        float iner = (this.inertia + this.additionalInertia);
        // Drive torque times deltaTime, applied later as a change in angular velocity.
        float bTorque = driveTorque * Time.deltaTime;
        
        float frictionTorque = this.frictionTorque;

        // Mathf.Lerp clamps, so rolling friction fully replaces frictionTorque at a car speed of
        // 15 and above.
        if(rollingFriction != 0){
        frictionTorque = Mathf.Lerp(this.frictionTorque, rollingFriction*normalForce, carInput.GetCarSpeed() / 15);
        }

        float brakeTorque = brakeFrictionTorque;
        float handBrakeTorque = handBrakeFrictionTorque;
        // Below 3 m/s the brake and handbrake torques are doubled.
        if (wMagn <= 3f) {
            brakeTorque *= 2f;
            handBrakeTorque *= 2f;
        }

    	float taTorque = brakeTorque * brakeInput + handBrakeTorque * handBrakeInput + frictionTorque + extraBrakeTorque;
    	
    	float tTorque = taTorque * Time.deltaTime;
    	// Spin lost per step. Example: brake 4000 at full input plus friction 10, times 0.02 s,
    	// over inertia 2.8, is about 28.6.
    	float a2 = tTorque / iner;
            
    		// Toe is fed in as a share of the steering range, with opposite signs on left and
    		// right wheels.
    		if(isLeft && maxSteeringAngle != 0){
    			steerInput += toeAngle / maxSteeringAngle;
    			if (steerInput < 0) {
    				maxSteeringAngle = steerAngle * steerAngleFactor;
    				// Camber shifts by the absolute base camber plus 3.5, times the steer input
    				// and the factor; left wheels use the opposite input sign.
    				currentCamberAngle = this.camberAngle + ((Mathf.Abs(this.camberAngle)+3.5f) * -steerInput * camberSteeringFactor);
    			} else {
    				maxSteeringAngle = this.steerAngle;
    				if (steerInput > 0) {
    					currentCamberAngle = this.camberAngle + ((Mathf.Abs(this.camberAngle)+3.5f) * -steerInput * camberSteeringFactor);
    				} else {
    					currentCamberAngle = this.camberAngle;
    				}
                }
            }
            if(!isLeft && maxSteeringAngle != 0){
                steerInput -= toeAngle / maxSteeringAngle;
                if (steerInput > 0) {
                    maxSteeringAngle = steerAngle * steerAngleFactor;
                    currentCamberAngle = camberAngle + ((Mathf.Abs(camberAngle)+3.5f) * steerInput*camberSteeringFactor);
                } else {
                    maxSteeringAngle = steerAngle;
                    if (steerInput < 0) {
                        currentCamberAngle = camberAngle + ((Mathf.Abs(camberAngle)+3.5f) * steerInput*camberSteeringFactor);
                    } else {
                        currentCamberAngle = camberAngle;
                    }
                }
            }
		
			// Steer angle in degrees; toe is already inside steerInput.
			float steer = maxSteeringAngle * steerInput;
		

		steerRotation = Quaternion.Euler(0, steer, 0);
        localVelocity = this.wheelTransform.InverseTransformDirection(wheelVelo);
        // Only ground-plane motion drives rolling and slip, so the vertical part is removed.
        localVelocity = new Vector3(localVelocity.x, 0f, localVelocity.z);
        
        // With no throttle and no brake or handbrake torque the wheel snaps to free rolling,
        // forward speed over radius, then loses a2.
        bool idle = false;
        if(carInput.throttleInput == 0){ //check if there is no throttle
            if(brakeInput == 0 || brakeFrictionTorque == 0){ //disables friction if no digital brake torque is applied
                if(handBrakeInput == 0 || handBrakeFrictionTorque == 0){ //disables friction if no digital handbrake torque is applied
                    idle = true;
                    angularVelocity = localVelocity.z / radius;
                    if (Mathf.Abs(angularVelocity) > a2) {
                        angularVelocity -= a2 * Mathf.Sign(angularVelocity);
                    }else{
                        angularVelocity = 0;
                    }
                }
            }
		}
        
        // Sum of the tread velocity along the steered backward axis and the ground velocity; free
        // rolling straight ahead gives about zero.
        localVelo = steerRotation * -Vector3.forward * angularVelocity * radius + localVelocity;
        // Below 1 m/s with no steering, the contact velocity is scaled by speed over 5, for
        // example 0.1 at 0.5 m/s.
        if(wMagn < 1 && steerInput == 0){
            float ln = wMagn / 5f;
            localVelo *= ln;
        }
        
    	slipRatio = this.SlipRatio(radius, wMagn);
    	
    	slipAngle = this.SlipAngle(wMagn);
        // Slip angle is held within 1.5 times the current peak.
        slipAngle = Mathf.Clamp(slipAngle, -maxSlipAngle*1.5f, maxSlipAngle*1.5f);
        
        Vector3 tyreForce = grip * this.CombinedForce(normalForce, slipRatio, slipAngle);
        
        // Reaction torque of the forward force over the radius, faded in up to 2 m/s wheel speed.
        float temp = Mathf.Clamp01(wMagn/2) * tyreForce.z * radius * Time.deltaTime;
        
        // While carInput.absTriggered is set, neither drive nor road torque changes the spin this
        // step.
        if(!carInput.absTriggered){
            this.angularVelocity += (bTorque - temp) / iner;
        }
        
        // Friction loss applies here only when the idle path above has not already applied it.
        if (!idle) {
            if (Mathf.Abs(this.angularVelocity) > a2) {
                this.angularVelocity -= a2 * Mathf.Sign(this.angularVelocity);
            }else{
                this.angularVelocity = 0;
            }
        }

        // Contact patch speed; wear and temperature use it.
        slipVelo = localVelo.magnitude;
        return tyreForce;
    }

    // Transform movement control
    void FixedUpdate(){
    	//Wheel Position and Suspension Values 
        float radius = this.wheelRadius * this.wheelTransform.lossyScale.y;
		// Radius and travel follow the wheel's vertical scale.
		float travel = this.suspensionTravel * this.wheelTransform.lossyScale.y;
		Vector3 pos1 = this.wheelTransform.position;
	        upVector = this.wheelTransform.up;
		// GetGroundHit fills wheelHit; it is read here and by UpdatePhysicsMaterialFactors.
		bool grounded = this.wheelCollider.GetGroundHit(out this.wheelHit);
        if (grounded) {
            this.groundNormal = this.wheelHit.normal;
            if (suspensionType == SuspensionType.Old) {
                calcCamberAngle = currentCamberAngle;
            }else{
                // Camber is 90 degrees minus the angle between the ground normal and the camber
                // child's left axis; an upright wheel on flat ground gives 0.
                float Fraction = Vector3.Dot((this.groundNormal), -this.camberTransform.right);
                calcCamberAngle = ((isLeft)? -1 : 1) * (1.5707964f - Mathf.Acos(Fraction)) * Mathf.Rad2Deg;
            }
        	
            Vector3 t = Vector3.zero;
            // Kept before the update so the compression rate can be taken below.
            float lastCompression = compression;
            
            // Runs before compression because the sink factor feeds tempRadius through the next
            // SuspensionForce.
            UpdatePhysicsMaterialFactors();
            t = wheelHit.point;//update position
            if(oldSuspension){
            // With the old suspension the collider's hit force is the normal force.
            normalForce = wheelHit.force;//apply suspension force
            }
            // Example: hub-to-hit distance 0.44 along up, tempRadius 0.34 and travel 0.2 give 1
            // minus 0.1 over 0.2, which is 0.5.
            compression = 1 - ((Vector3.Dot(pos1 - this.wheelHit.point, this.wheelTransform.up) - tempRadius) / travel);
            
            // New suspension: a small random bump, a tenth of the speed-scaled bump factor, is
            // added to the gap before recomputing compression.
            if(!oldSuspension){
                float roadHard = Mathf.Clamp(Mathf.SmoothStep(0, materialBumpFactor, localVelocity.z/10), 0, travel);
                roadHard = Random.Range(-roadHard, roadHard)*0.1f;
                compression = 1 - ((Vector3.Dot(pos1 - this.wheelHit.point, this.wheelTransform.up) - tempRadius - roadHard) / travel);
            }
            tempRadius *= wheelTransform.lossyScale.y;
            
            // Beyond the travel, compression is held at 0.
            if(compression < 0){
                compression = 0;
            }
            
            // On the first frame the rate is zero, with no jump from the stored value.
            if (Time.timeSinceLevelLoad == 0) {//prevents high speed launch
                lastCompression = compression;
            }
            
            // Example: 0.50 to 0.52 in 0.02 s gives a rate of 1 per second.
            compresionRatio = (compression - lastCompression) / Time.deltaTime;
			
        	// Peaks must match the current load before RoadForce normalises slip by them; with the
        	// new suspension normalForce is still last step's value.
        	UpdateMaxSlips();

        	// Past the camber limit no road force is produced.
        	if (Mathf.Abs(calcCamberAngle) < maxCamberAngle) {//eliminate forces when camber is too much
            	roadForceVector = this.RoadForce(pos1, radius);//Get road force and change idle and brake modes
        	}else{
            	roadForceVector = Vector3.zero;
        	}
            
        	// Runs after RoadForce, so with the new suspension this step's normalForce only
        	// affects the next step's slips.
        	this.suspensionForceVector = this.SuspensionForce(travel);//Get suspension force
            
        	Vector3 gForce = this.wheelTransform.TransformDirection(roadForceVector);//Transform force to wheel rotation
			
			if (this.showDebug) {//debug
			    Debug.DrawRay(wheelTransform.position, this.localVelo.normalized, Color.yellow);
				Debug.DrawRay(new Vector3(this.wheelTransform.position.x, t.y, this.wheelTransform.position.z), this.wheelTransform.right * roadForceVector.x/1000, Color.white);
				Debug.DrawRay(new Vector3(this.wheelTransform.position.x, t.y, this.wheelTransform.position.z), this.wheelTransform.forward * roadForceVector.z/1000, Color.blue);
				Debug.DrawLine(this.wheelTransform.position, this.wheelTransform.position + Vector3.up * this.normalForce/1000, Color.red);
				Debug.DrawLine(this.wheelTransform.position, this.wheelTransform.position + this.wheelVelo, Color.grey);
			}
			
			//torque controll
			float f2 = roadForceVector.x * torqueDist;
			float f3 = roadForceVector.x * (torqueDist+radius);
			float frd = f3 - f2;
			
            float sqrSpeed = this.carBody.velocity.sqrMagnitude;
            // Full tyre force and roll torque apply above about 2.83 m/s (sqrSpeed 8) or when
            // carInput.throttleInput is non-zero. Below that, only the force's size is applied, against the
            // wheel's point velocity.
            if (sqrSpeed > 8f || carInput.throttleInput != 0) {
                this.carBody.AddForceAtPosition(gForce, wheelTransform.position);
                this.carBody.AddTorque(wheelTransform.forward * frd);
            }else {
                Vector3 locWhelVel = (wheelVelo*100.0f).normalized; //test to prevent forcefull reaction between the colliders when the wheels are blocked
                this.carBody.AddForceAtPosition(gForce.magnitude * -locWhelVel, wheelTransform.position);//soft block and little torque?
            }
			
            // Suspension force is applied at every grounded step, whatever the speed.
            this.carBody.AddForceAtPosition(this.suspensionForceVector, this.wheelTransform.position);

			//tyre wear and temperature
			if (this.currentMaterial && this.currentMaterial.dynamicFriction == 1f &&
			this.wearEnabled) {//check tyre life mode and if is the default material
			
			    // Temperature rises with slip speed over 4, divided by hardness times 100;
			    // slipVelo 4 with hardness 10000 adds one millionth per step.
			    this.tyreTemperature = Mathf.Clamp(this.tyreTemperature + (Mathf.Abs(this.slipVelo / 4f) * (1f / (this.tyreHardness * 100))), 0f, 1f);
			    
				// Wear phase: a2 and b2 lose slip speed over 2 divided by hardness each step, down
				// to 10% of the originals, and the peaks scale with them.
				if (this.tyreWarmUp >= this.originalb2) {
				    this.tyreWear = (Mathf.Abs(this.slipVelo / 2f) * (1f / this.tyreHardness));
						this.bCoefficients[2] = Mathf.Clamp((this.bCoefficients[2] - this.tyreWear), this.originalb2 * 0.1f, this.originalb2);
						this.maxSlipRatio = (this.maxSlipLower * this.bCoefficients[2]) / this.originalb2;
						this.aCoefficients[2] = Mathf.Clamp((this.aCoefficients[2] - this.tyreWear), this.originala2 * 0.1f, this.originala2);
						this.maxSlipAngle = (this.maxAngleLower * this.aCoefficients[2]) / this.originala2;
				}
				// Warm-up: b2 is 90% of the original plus temperature times the removed part.
				// Temperature 0.5 gives 1519.2 plus 84.4, 1603.6, and the peak ratio is about
				// 0.95.
				if (this.tyreWarmUp < this.originalb2) {
					this.bCoefficients[2] = (this.originalb2 * 0.9f) + this.tyreTemperature * this.tyreWarmb2;
					this.tyreWarmUp = this.bCoefficients[2];
					this.maxSlipRatio =
						(this.maxSlipLower * this.bCoefficients[2]) / this.originalb2;
					this.aCoefficients[2] = (this.originala2 * 0.9f) + this.tyreTemperature * this.tyreWarma2;
					this.maxSlipAngle = (this.maxAngleLower * this.aCoefficients[2]) / this.originala2;
				}
			}
			//slide when stoped or parked			
			if (sqrSpeed <= 8f) {//for performance and increase slope force on higher speeds
			
                // Below this speed, slope forces are added. This vector lies in the ground plane
                // across the wheel, so its vertical part measures sideways tilt.
                Vector3 upWheel = Vector3.Cross(this.wheelTransform.forward, this.groundNormal);
                
                float heightVeloDiff = Vector3.Dot(upWheel, Vector3.up);
                if(heightVeloDiff < 0){ heightVeloDiff = -heightVeloDiff; }
                
                // Slope angle in radians between the ground normal and world up.
                float divVal = Mathf.Acos(Vector3.Dot(this.groundNormal, Vector3.up) / this.groundNormal.magnitude * Vector3.up.magnitude);
                                
                // Ratio of the tilt measure to the slope angle, both in degrees, held in 0 to 1;
                // it sets how much of the slope feeds the force.
                float slopeGroundAngle = Mathf.Clamp01(heightVeloDiff * Mathf.Rad2Deg / Mathf.Clamp(divVal * Mathf.Rad2Deg, float.MinValue, float.MaxValue));
        	
        		// The steered right axis is projected onto the ground, giving the downhill
        		// direction for the sideways pull.
        		Vector3 forward = this.wheelTransform.TransformDirection(steerRotation * Vector3.right);
                Vector3 forwardProject = forward - (Vector3.Dot(forward, this.groundNormal)) * this.groundNormal;
                Vector3 forwardDir = forwardProject.normalized;
                
        		// The sign makes the force follow whichever way the projected axis leans downhill.
        		float forwardVelSide = Vector3.Dot(-forwardDir, Vector3.up);
                
                float pressure = carBody.mass * this.massFraction * -Physics.gravity.y;
                
                // Example: a 10 degree slope with full ratio, 2943 N and coefficient 1 gives
                // sin(0.1745) times 2943, about 511 N.
                Vector3 staticFriction = staticFrictionCoefficient * Mathf.Sin(divVal*slopeGroundAngle) * pressure * -forwardDir * Mathf.Sign(forwardVelSide);

            	if(slopeGroundAngle > float.MinValue){
                carBody.AddForceAtPosition(staticFriction, t);
            	}
			
            	Debug.DrawRay(wheelTransform.position, staticFriction/1000,Color.blue);
            	
            	// Hold force: under about 1.73 m/s, with a brake or handbrake on and no drive
            	// torque.
            	if (sqrSpeed < 3 && (handBrakeInput != 0 || brakeInput != 0) && driveTorque == 0) {//hold car while braking
                
                    // Direction along the ground in the wheel's forward plane, whose vertical part
                    // measures the uphill or downhill tilt.
                    Vector3 speedPerpendicular = Vector3.Cross(this.wheelTransform.right, this.groundNormal);
            	    
                    float heightVeloDiff2 = Vector3.Dot(speedPerpendicular, Vector3.up);
                    if(heightVeloDiff2 < 0){ heightVeloDiff2 = -heightVeloDiff2; }
                    
                    float divv2 = Vector3.Dot(speedPerpendicular, Vector3.up) / speedPerpendicular.magnitude * Vector3.up.magnitude;
                    float divVal2 = Mathf.Acos(divv2);
                	
                    float slopeGroundAngle2 = Mathf.Clamp01(heightVeloDiff2 * Mathf.Rad2Deg / Mathf.Clamp(divVal2 * Mathf.Rad2Deg, float.MinValue, float.MaxValue));
                    
                    // The steered forward axis is projected with the tilt factor, and the force is
                    // applied along it by the same sine and load rule.
                    Vector3 speedDirt = this.wheelTransform.TransformDirection(steerRotation * Vector3.forward);
                    
            	    Vector3 projection = speedDirt - (Vector3.Dot(speedDirt, this.groundNormal)) * this.groundNormal * Vector3.Dot(speedPerpendicular, Vector3.up);
            	    
            	    float velSide = Vector3.Dot(-projection, Vector3.up);
            	    
            	    Vector3 staticFriction2 = staticFrictionCoefficient * Mathf.Sin(divVal2*slopeGroundAngle2) * pressure * -projection * Mathf.Sign(velSide);
            	    if(slopeGroundAngle2 > float.MinValue){
            	    carBody.AddForceAtPosition(staticFriction2, t);
            	    }
            	    Debug.DrawRay(wheelTransform.position, staticFriction2.normalized,Color.green);
                }
            }
        }else{//make wheel go free spinning
            
            // In the air all forces, compression and smoothed force values are cleared, and the
            // spin runs on its own.
            Fx = 0;
            Fy = 0;
            
            calcCamberAngle = 0;
            this.normalForce = 0;//no normal force (useful to detect if grounded)
            this.compresionRatio = 0;
            this.compression = 0;
            this.suspensionForceVector = Vector3.zero;
            this.roadForceVector = Vector3.zero;

			#region free wheel Code
				// Same drive-then-friction update as on the ground, but with no road reaction;
				// bTorque is already divided by inertia here.
				float iner = (this.inertia + this.additionalInertia);
				float bTorque = driveTorque * Time.deltaTime / iner;
				float taTorque = this.brakeFrictionTorque * brakeInput + this.handBrakeFrictionTorque * handBrakeInput + this.frictionTorque + extraBrakeTorque;
				float a2 = taTorque * Time.deltaTime / iner;
			
			this.angularVelocity += bTorque;
			if (Mathf.Abs(this.angularVelocity) > a2) {
				this.angularVelocity -= a2 * Mathf.Sign(this.angularVelocity);
			}else{
                this.angularVelocity = 0;
            }
			#endregion
			
            slipRatio = 0;
			slipAngle = 0;
			this.slipVelo = 0;
        }
        // Accumulates spin rate times deltaTime, a rotation angle in radians rather than a
        // distance in metres.
        this.distanceTraveled += this.angularVelocity * Time.deltaTime;
    }
   
    //update wheel material on ground to apply material values onto the wheel (rolling controll, bump)
    private void UpdatePhysicsMaterialFactors(){
        
        // Runs only from the grounded branch, so wheelHit holds this step's collider.
        currentMaterial = this.wheelHit.collider.sharedMaterial;
        
        if(skidmarks != null && wheelHit.collider != null && currentMaterial != null){
            // Lookup only when the material changes; afterwards the cached factors stay in use.
            if(lastMaterial == null || lastMaterial != currentMaterial){
                materialIndex = -5;//default material dummy
                
                lastMaterial = currentMaterial;
                
                // The skidmarks list is searched first; the first entry with this material wins.
                for(int i = 0; i < skidmarks.physicsMaterials.Count; i++){
                    if(skidmarks.physicsMaterials[i].physicsMaterials == currentMaterial){
                        materialIndex = i;
                        break;
                    }
                }
                
                // A list match copies bump, rolling resistance, sink and the material's dynamic
                // friction.
                if(materialIndex != -5){
                    materialBumpFactor = skidmarks.physicsMaterials[materialIndex].bumpFactor;
                    
                    
                    rollingFriction = skidmarks.physicsMaterials[materialIndex].rollingResistCoef;
                    
                    materialSinkFactor = skidmarks.physicsMaterials[materialIndex].sinkFactor;
                    
                    materialFriction = skidmarks.physicsMaterials[materialIndex].physicsMaterials.dynamicFriction;
                }else{
                if(currentMaterial != null){
                // The four named surfaces are checked with separate ifs, so a later match
                // overrides an earlier one.
                if(currentMaterial == skidmarks.trackPhysicMaterial.physicsMaterials){
                materialIndex = -1;
                
                materialBumpFactor = skidmarks.trackPhysicMaterial.bumpFactor;
                
                rollingFriction = skidmarks.trackPhysicMaterial.rollingResistCoef;
                
                materialSinkFactor = skidmarks.trackPhysicMaterial.sinkFactor;
                
                materialFriction = skidmarks.trackPhysicMaterial.physicsMaterials.dynamicFriction;
                }
                
                if(currentMaterial == skidmarks.grassPhysicMaterial.physicsMaterials){
                materialIndex = -2;
                
                materialBumpFactor = skidmarks.grassPhysicMaterial.bumpFactor;
                
                rollingFriction = skidmarks.grassPhysicMaterial.rollingResistCoef;
                
                materialSinkFactor = skidmarks.grassPhysicMaterial.sinkFactor;
                
                materialFriction = skidmarks.grassPhysicMaterial.physicsMaterials.dynamicFriction;
                }
                
                if(currentMaterial == skidmarks.sandPhysicMaterial.physicsMaterials){
                materialIndex = -3;
                
                materialBumpFactor = skidmarks.sandPhysicMaterial.bumpFactor;
                
                rollingFriction = skidmarks.sandPhysicMaterial.rollingResistCoef;
                
                materialSinkFactor = skidmarks.sandPhysicMaterial.sinkFactor;
                
                materialFriction = skidmarks.sandPhysicMaterial.physicsMaterials.dynamicFriction;
                }
                
                if(currentMaterial == skidmarks.grassSandPhysicMaterial.physicsMaterials){
                materialIndex = -4;
                
                materialBumpFactor = skidmarks.grassSandPhysicMaterial.bumpFactor;
                
                rollingFriction = skidmarks.grassSandPhysicMaterial.rollingResistCoef;
                
                materialSinkFactor = skidmarks.grassSandPhysicMaterial.sinkFactor;
                
                materialFriction = skidmarks.grassSandPhysicMaterial.physicsMaterials.dynamicFriction;
                }
                
                // No match clears lastMaterial, so the search is repeated each step while the
                // wheel is on that material.
                if(materialIndex == -5){ //no index found use default
                lastMaterial = null;
                
                materialBumpFactor = skidmarks.defaulNoPhysicMaterial.bumpFactor;
                
                rollingFriction = skidmarks.defaulNoPhysicMaterial.rollingResistCoef;
                
                materialSinkFactor = skidmarks.defaulNoPhysicMaterial.sinkFactor;
                
                materialFriction = skidmarks.defaulNoPhysicMaterial.noMaterialFriction;
                }
                }else{
                materialIndex = -5;
                
                materialBumpFactor = skidmarks.defaulNoPhysicMaterial.bumpFactor;
                
                rollingFriction = skidmarks.defaulNoPhysicMaterial.rollingResistCoef;
                
                materialSinkFactor = skidmarks.defaulNoPhysicMaterial.sinkFactor;
                
                materialFriction = skidmarks.defaulNoPhysicMaterial.noMaterialFriction;
                }
                }
            }
        }else{
        // A hit with no material, or no skidmarks, uses the default entry's values; with a
        // material but no skidmarks the previous factors stay.
        if(currentMaterial == null){
        lastMaterial = null;
        if(skidmarks != null && wheelHit.collider != null){
        materialIndex = -5;
        
        materialBumpFactor = skidmarks.defaulNoPhysicMaterial.bumpFactor;
        
        rollingFriction = skidmarks.defaulNoPhysicMaterial.rollingResistCoef;
        
        materialSinkFactor = skidmarks.defaulNoPhysicMaterial.sinkFactor;
        
        materialFriction = skidmarks.defaulNoPhysicMaterial.noMaterialFriction;
        
        }else{
        // Neutral values: full friction, no sink, no rolling resistance and no bump.
        materialFriction = 1;
        
        materialSinkFactor = 0;
        
        rollingFriction = 0;
        
        materialBumpFactor = 0;
        
        }
        }
        }
        
    }

    //methods for getting pacejka details
    #region pacejka
            public float CalcMz() {
                // Aligning moment from the C coefficients, with load in kN and no 20 kN cap; it
                // returns 0 when the collider is not grounded.
                if (this.wheelCollider.isGrounded) {
                    float fZ = normalForce * 0.001f;
                    float slipAngleDeg = slipAngle * Mathf.Rad2Deg;
                    float camber = calcCamberAngle;
                    float Fz2 = fZ * fZ;
                    float B = cCoefficients[0];
                    // Scales with grip but not with materialFriction, unlike the A and B formulas.
                    float a = (cCoefficients[1] * Fz2 + cCoefficients[2] * fZ) * grip;
                    float b = (cCoefficients[7] * Fz2 + cCoefficients[8] * fZ + cCoefficients[9]) * (1f - cCoefficients[10] * Mathf.Abs(camber));
                    var C = (cCoefficients[3] * Fz2 + cCoefficients[4]*fZ) * (1 - cCoefficients[6] * Mathf.Abs(camber)) * Mathf.Exp(-cCoefficients[5] * fZ)/(B * a);
                    float de = cCoefficients[11] * camber + cCoefficients[12] * fZ + cCoefficients[13];
                    float SVCorr = (cCoefficients[14] * Fz2 + cCoefficients[15] * fZ) * camber + cCoefficients[16] * fZ+cCoefficients[17];
        
                    // The curve uses PseudoAtan in place of atan and adds a camber- and
                    // load-dependent vertical term.
                    float y1 = a * Mathf.Sin(B * PseudoAtan(C * (1f - b) * (slipAngleDeg + de) + b * PseudoAtan(C * (slipAngleDeg + de)))) + SVCorr;
                    
					if(float.IsNaN(y1)){
	                    return 0f;
	                }else{
	                    // The sign follows the sideways contact velocity, so the moment flips with
	                    // sliding direction.
	                    return y1*Mathf.Sign(-localVelo.x);
	                }
                }else{
                    return 0f;
                }
            }
            
            private float PseudoAtan(float x) {//used in the mz coefficients formula
                // Rational approximation of atan: at 1 it gives about 0.772 against 0.785, and for
                // large values it tends to plus or minus pi over 2.
                float ax = Mathf.Abs(x);
                return x * (1f + 1.1f * ax) / (1f + 2.0f * (1.6f * ax + 1.1f * x * x) / Mathf.PI);
            }
            
                //pcejka CCoefficients array
                private void GetCCoefficientsDefault() {
                    // Default aligning-moment set, used when the serialized array has fewer than
                    // 18 values.
                    cCoefficients = new float[18];
                    cCoefficients[0] = 2.2f;
                    cCoefficients[1] = -3.9f;
                    cCoefficients[2] = -3.9f;
                    cCoefficients[3] = -1.26f;
                    cCoefficients[4] = -8.2f;
                    cCoefficients[5] = 0.025f;
                    cCoefficients[6] = 0f;
                    cCoefficients[7] = 0.044f;
                    cCoefficients[8] = -0.58f;
                    cCoefficients[9] = 0.18f;
                    cCoefficients[10] = 0.043f;
                    cCoefficients[11] = 0.048f;
                    cCoefficients[12] = -0.0035f;
                    cCoefficients[13] = -0.18f;
                    cCoefficients[14] = 0.14f;
                    cCoefficients[15] = -1.029f;
                    cCoefficients[16] = 0.27f;

                    cCoefficients[17] = -1.1f;
                }
            
            #endregion

    //sets maximun slip limit based on force
    private Vector2 CalcMaxLongitudinalLateralSlips(float load) {
        // Walks slip upward in 0.001 steps until the force stops rising; the step before that is
        // the peak.
        float peakForce = 0f;
        Vector2 result = Vector2.zero;
        float slip = 0.001f;
        float lateralForce;

        while (true) {
            // Uses the set-up camber, not the per-step camber, so the tables do not follow the
            // ground angle.
            lateralForce = CalcLateralForce(load, slip, this.currentCamberAngle);
            if (peakForce < lateralForce) {
                peakForce = lateralForce;
            } else if (peakForce > 0f) {
                // The lateral search only stops after a positive force has been seen, and the
                // result is the slip of the peak in radians.
                result.x = slip - 0.001f;
                break;
            }
            slip += 0.001f;
        }

        peakForce = 0f;
        slip = 0.001f;

        float longitudinalForce;
        while (true) {
            longitudinalForce = CalcLongitudinalForce(load, slip);
            if (peakForce < longitudinalForce) {
                peakForce = longitudinalForce;
            } else {
                // The longitudinal search stops at the first step that does not rise, so a
                // non-positive first force gives a peak slip of 0.
                result.y = slip - 0.001f;
                break;
            }
            slip += 0.001f;
        }
        return result;
    }

    //update max slip values based on the current normal force
    private void UpdateMaxSlips() {
        // Maps the load onto the 100-entry tables built by InitSlipMaxima. Each entry spans
        // springStiffness/100 N, so 2943 N with stiffness 5886 gives ssA 50, on entry 49, the
        // peaks at 50 steps.
        int ssA = (int)((normalForce * slipA.Length) / springStiffness);
        // Loads under one step use entry 0.
        if (ssA == 0) {
            this.maxSlipRatio = this.slipR[0];
            this.maxSlipAngle = this.slipA[0];
        } else if (ssA > this.slipA.Length - 1) {
            // Loads at or beyond springStiffness use the last entry.
            maxSlipRatio = this.slipR[this.slipA.Length - 1];
            this.maxSlipAngle = this.slipA[this.slipA.Length - 1];
        } else {
            // Linear blend inside the step. Example: 3000 N with stiffness 5886 gives ssA 50 and a
            // fraction of 57 over 58.86, about 0.97 of the way to entry 50.
            this.maxSlipRatio = Mathf.Lerp(this.slipR[ssA - 1], this.slipR[ssA],
                (this.normalForce - ssA * this.springStiffness / this.slipA.Length) / (this.springStiffness / this.slipA.Length));
            this.maxSlipAngle = Mathf.Lerp(this.slipA[ssA - 1], this.slipA[ssA],
                (this.normalForce - ssA * this.springStiffness / this.slipA.Length) / (this.springStiffness / this.slipA.Length));
        }
        // Wear and warm-up scale these bases, so they restart from the table peaks every step.
        this.maxSlipLower = this.maxSlipRatio;
        this.maxAngleLower = this.maxSlipAngle;
    }

    #region Suspension custom controll

    //angle from 3 sides
    static float angle_from_sides(
        float a,
        float h,
        float o)
    {
        // Law of cosines: the angle opposite side o. Sides 0.3, 0.3 and 0.3 give about 1.047 rad;
        // an impossible triangle gives NaN.
        return Mathf.Acos ((a * a + h * h - o * o) / (2f * a * h));
    }
        
    //side from angle
    static float side_from_angle(
        float theta,
        float a,
        float h)
    {
        return Mathf.Sqrt (a * a + h * h - 2f * a * h * Mathf.Cos (theta));
    }
    
    //rotate point
    static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
        // Angles are Euler degrees applied about the pivot.
        Vector3 dir = point - pivot;
        dir = Quaternion.Euler(angles) * dir;
        point = dir + pivot;
        return point;
    }

	/// <summary>
	/// Swing-arm hinge: the wheel moves on a circle around an anchor, placed so the serialized hub
	/// lands on the wheel's local position.
	/// </summary>
	[System.Serializable]
	//basic suspension
	public class IRDSBasicSuspension {
		public Vector3 hinge_anchor;
		public Vector3 wheel_hub;

		private Vector3 hinge_arm;
		private float hinge_radius;

		private Vector3 hinge_anchor1;
		
		public Vector3 GetWheelPosition(
		    float displacement_fraction,
		    float suspensionTravel) {
    		// The arm is raised by the displacement, then rescaled to the arm length. Example: arm
    		// (0.5, 0, 0) and raise 0.1 give about (0.490, 0.098, 0).
    		Vector3 local_wheel = hinge_arm + Vector3.up * displacement_fraction * suspensionTravel;
    		local_wheel = local_wheel.normalized * hinge_radius;
            return hinge_anchor1 + local_wheel;
		}
		
		public void Init(Vector3 localPos) {
		    hinge_anchor1 = hinge_anchor;
		    hinge_arm = wheel_hub - hinge_anchor1;
    		hinge_radius = hinge_arm.magnitude;
    		// Shifts the anchor by the hub's offset from the wheel's local position so both share
    		// the same frame.
    		hinge_anchor1 += localPos - wheel_hub;
		}
		
	}
	
	/// <summary>
	/// Strut: a lower arm swings around the hinge and the strut runs from its end to the top point;
	/// mountrot gives the strut tilt.
	/// </summary>
	[System.Serializable]
	//mac pherson strut suspension
    public class IRDSMacPhersonSuspension {
        public Vector3 top;
        public Vector3 end;
        public Vector3 hinge;
        public Quaternion mountrot;

        private Vector3 hinge_end;
        private Vector3 end_top;
        private Vector3 rotaxis;
        private Vector3 localwheelpos;
        private float hinge_end_magnitude;
		
        public Vector3 tempEnd;//temp end location (wheel end location)
    	
    	public Vector3 GetWheelPosition(
    	    float displacement_fraction,
    	    float suspensionTravel,
    	    Vector3 wheelLocalPosition,
    	    bool isLeft) {
            float displacment = displacement_fraction * suspensionTravel;
            
    		// Isosceles triangle of two arm lengths with the vertical offset as the third side;
    		// the sign of the offset picks the swing direction.
    		float angle = angle_from_sides(hinge_end_magnitude, hinge_end_magnitude, displacment - (wheelLocalPosition.y - hinge.y)) * Mathf.Sign(displacment - (wheelLocalPosition.y - hinge.y));

    		// An offset longer than twice the arm gives NaN, which is treated as no swing.
    		if(float.IsNaN(angle)){
    		angle = 0f;
    		}

    		this.tempEnd = RotatePointAroundPivot(end, hinge, rotaxis * -angle * Mathf.Rad2Deg);
    		hinge_end = tempEnd - (hinge);
    		// The axis is recomputed from the swung arm and kept, so each call depends on the
    		// previous one.
    		rotaxis = (Vector3.Cross(-hinge_end, end_top)).normalized;

            Vector3 rel = top - tempEnd;
            // Strut lean in degrees from the top point to the swung arm end; the left side uses
            // the opposite sign.
            float new_angle = Mathf.Atan2(rel.x, rel.y) * Mathf.Rad2Deg;

    		localwheelpos = RotatePointAroundPivot(wheelLocalPosition, hinge, rotaxis * angle * Mathf.Rad2Deg);

    		
    		// Height is set from the displacement, not from the rotation. Example: fraction 0.5
    		// with travel 0.2 gives -0.1.
    		localwheelpos.y = (displacement_fraction - 1f) * suspensionTravel;
    		
    		mountrot = Quaternion.AngleAxis(new_angle * (isLeft? -1 : 1), rotaxis);

    		return localwheelpos;
    	}
    	
    	public void Init() {
        tempEnd = end;
		hinge_end = end - hinge;
		end_top = top - end;
		hinge_end_magnitude = hinge_end.magnitude;
		// Rotation axis at right angles to the arm and to the strut.
		rotaxis = (Vector3.Cross(-hinge_end, end_top)).normalized;
		
    	}
	}
	
	/// <summary>
	/// Double wishbone: upper and lower arms swing by their own angles about a shared axis, and the
	/// upright's tilt gives mountrot.
	/// </summary>
	[System.Serializable]
	//double whisbone suspension
	public class IRDSWishboneSuspension {
	    private enum pointType {
	        UPPER_CHASSIS,
	        LOWER_CHASSIS,
	        UPPER_HUB,
	        LOWER_HUB
	    }
	    public Quaternion mountrot;
		public Vector3 up_ch0;
		public Vector3 up_hub;
		public Vector3 lo_ch0;
		public Vector3 lo_hub;

		private Vector3 rel_uc_uh;
		private Vector3 rel_lc_lh;
		private Vector3 rel_lh_uh;
		private float rel_uc_uh_magnitude;
		private float rel_lc_lh_magnitude;
		private Vector3 localwheelpos;
		private Vector3 axiswd;

        public Vector3 rot_lo_hub;
        public Vector3 rot_up_hub;
        
    	
    	public Vector3 GetWheelPosition(
    	    float displacement_fraction,
    	    Vector3 wheelLocalPosition,
    	    float suspensionTravel,
    	    bool isLeft) {
            

    		float displacment = displacement_fraction * suspensionTravel;
    	    
    		// Both arm angles use the same vertical offset, measured from the lower chassis point.
    		float angle = angle_from_sides(rel_uc_uh_magnitude, rel_uc_uh_magnitude, displacment - (wheelLocalPosition.y - lo_ch0.y))
    		    * Mathf.Sign(displacment - (wheelLocalPosition.y - lo_ch0.y));
    		float angle2 = angle_from_sides(rel_lc_lh_magnitude, rel_lc_lh_magnitude, displacment - (wheelLocalPosition.y - lo_ch0.y))
    		    * Mathf.Sign(displacment - (wheelLocalPosition.y - lo_ch0.y));

    		if(float.IsNaN(angle)){
    		angle = 0f;
    		}
    		if(float.IsNaN(angle2)){
    		angle2 = 0f;
    		}

    		// The hub points are swung around their chassis points; the upright between them sets
    		// the mount angle.
    		rot_lo_hub = RotatePointAroundPivot(lo_hub, lo_ch0, axiswd * -angle2 * Mathf.Rad2Deg);
    		rot_up_hub = RotatePointAroundPivot(up_hub, up_ch0, axiswd * -angle * Mathf.Rad2Deg);
    		Vector3 new_up_hub = rot_up_hub - rot_lo_hub;
    		float new_angle = Mathf.Atan2(new_up_hub.x, new_up_hub.y) * Mathf.Rad2Deg;

    		
    		// The wheel follows the lower arm swing; its height is then set directly from the
    		// displacement.
    		localwheelpos = RotatePointAroundPivot(wheelLocalPosition, lo_ch0, axiswd * angle2 * Mathf.Rad2Deg);

    		localwheelpos.y = (displacement_fraction - 1f) * suspensionTravel;
    		
    		mountrot = Quaternion.AngleAxis(new_angle * (isLeft? -1 : 1), axiswd);
    		
    		return localwheelpos;
    	}
    	
    	public void Init() {
    	
		rel_lc_lh = lo_hub - lo_ch0;
		rel_lc_lh_magnitude = rel_lc_lh.magnitude;
		rel_uc_uh = up_hub - up_ch0;
		rel_uc_uh_magnitude = rel_uc_uh.magnitude;
		rel_lh_uh = up_hub - lo_hub;
		// Axis at right angles to the lower arm and the upright; scaling by 100 before normalising
		// leaves the direction unchanged.
		axiswd = (Vector3.Cross(-rel_lc_lh, rel_lh_uh) * 100).normalized;
		
		}
	}
	
	#endregion
}
