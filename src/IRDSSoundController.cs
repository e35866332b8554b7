/*
 * Drives a car's sounds each frame from its input component and, when present, its drivetrain.
 * Start builds child AudioSources for the built-in clips, one per wheel for bumps, an optional
 * turbo pair, and one per configured extra clip. Update then recomputes pitch and volume from
 * speed ratio, RPM, throttle, slip and ground contact, or zeroes volumes while the time scale is
 * 0. Public event flags are raised by this class's own updates (braking, scratching, shifting,
 * turbo blow-off, crash, backfire) or by other code. ProcessExtraAudioClips reads them to fire
 * extra clips and then clears most of them. Start must run before Update, silence or the getters,
 * because they use the sources Start creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The input component is fetched in Start and called without a null test; the drivetrain is
/// optional, and each use of it here sits behind a null check.
/// </summary>
[RequireComponent(typeof(IRDSCarControllInput))]
public class IRDSSoundController : MonoBehaviour
{
	/// <summary>
	/// Each extra clip lists events; ProcessExtraAudioClips maps each listed event to one of the
	/// public flags, or to race state, and plays the clip while that condition holds.
	/// </summary>
	public enum IRDSAudioEvents
	{
		None,
		Overtake,
		OvertakeLeft,
		OvertakeRight,
		Braking,
		Avoiding,
		AvoidingLeft,
		AvoidingRight,
		Backfire,
		Scratch,
		TurboBlowoff,
		StartEngine,
		/// <summary>
		/// Clips listing this event are indexed in audioWithMaterialsIndex at Start and are muted
		/// or unmuted rather than played as one-shots.
		/// </summary>
		Physic_Material,
		Crash,
		Shifting,
		Shifting_Up,
		Shifting_Down,
		WinningRace,
		LossingRace,
		PlaceOnRace,
		Nitro
	}

	/// <summary>
	/// For RpmDependent, SpeedDependent and ThrottleDependent, pitch is minPitch + maxPitch ×
	/// ratio, so maxPitch acts as a span added to minPitch; Randomized picks between the two each
	/// frame.
	/// </summary>
	public enum IRDSAudioPitchOptions
	{
		None,
		RpmDependent,
		SpeedDependent,
		ThrottleDependent,
		Randomized,
		Tire_Grip_n_Force
	}

	/// <summary>
	/// Volume modes follow the same minVol + maxVol × ratio form; SpeedDependent also uses
	/// volMinSpeed as a cutoff and volMaxSpeed as the divisor.
	/// </summary>
	public enum IRDSAudioVolumeOptions
	{
		None,
		RpmDependent,
		SpeedDependent,
		ThrottleDependent,
		Tire_Grip_n_Force
	}

	/// <summary>
	/// Chooses which Input query reads onOffInput when onOffManualCtrl is set: held, pressed this
	/// frame, or released this frame.
	/// </summary>
	public enum IRDSButtonEvents
	{
		GetButtonUp,
		GetButton,
		GetButtonDown
	}

	/// <summary>
	/// One inspector-editable extra sound. Start gives each entry its own child source, and
	/// ProcessExtraAudioClips sets its pitch, volume and playback every frame.
	/// </summary>
	[System.Serializable]
	public class IRDSAudioClips
	{
		// Audio
		public AudioClip audio;
		/// <summary>
		/// Assigned in Start, replacing any value set in the inspector.
		/// </summary>
		public AudioSource source;
		public float volume = 1;
		public float volumeMultiplier = 1;
		public float pitch = 1;
		public float volMinSpeed;
		public float pitchMinSpeed;
		public float minPitch = 1;
		public float maxPitch = 1;
		public float minVol = 1;
		public float maxVol = 1;
		public float volMaxSpeed = 100;
		public float pitchMaxSpeed = 100;
		public bool loop;
		public bool play;
		public bool playOnAwake;
		public bool onOffManualCtrl;
		public bool playOneShot;
		public string audioName = "audioClip";
		public string onOffInput = "";
		public bool isSwitch;
		/// <summary>
		/// Works with numberOfTimesPlayed in PlaySoundByEvent to cap one-shots per event; the
		/// counter returns to 0 on every frame the event's condition is false.
		/// </summary>
		public int numberOfPlaysPerEvent = 1;
		public int numberOfTimesPlayed = 0;
		public int endRacePlaceNumber = 0;
		/// <summary>
		/// Time of the last interval-gated one-shot, compared with timeInterval in
		/// PlaySoundByEvent.
		/// </summary>
		public float lastTimePlayed;
		public bool isTimeInterval;
		public bool isPerNumberOfPlays;
		public float timeInterval;
		/// <summary>
		/// Minimum seconds between one-shots under manual, non-switch control.
		/// </summary>
		public float rate = 0.2f;
		public PhysicMaterial materialName;
		/// <summary>
		/// Raised by UpdateTireBumpSound when any wheel's ground collider uses materialName, and
		/// cleared once ProcessExtraAudioClips reads it. It therefore holds for one pass unless a
		/// wheel re-raises it.
		/// </summary>
		public bool isTouchingMaterial;
		public bool playIfImCurrentCar;
		/// <summary>
		/// Shared by the switch debounce (0.2 s) and the one-shot rate check.
		/// </summary>
		public float lastimeButtonPress = 0;
		public List<IRDSAudioEvents> events;
		public IRDSAudioPitchOptions pitchOpt;
		public IRDSAudioVolumeOptions volOpt;
		public IRDSButtonEvents buttonEvents = IRDSButtonEvents.GetButton;

		// Curves

		public bool engineDependent;
		/// <summary>
		/// Curves apply only when both useCurves and engineDependent are set and a drivetrain
		/// exists.
		/// </summary>
		public bool useCurves = false;
		public AnimationCurve rpmPitch;
		public AnimationCurve rpmVol;
		public AnimationCurve throttleVol;
		/// <summary>
		/// Used by the Tire_Grip_n_Force modes: the grip curves take |slip velocity| / 20, the
		/// force curves take tiresForce, which is already in 0..1.
		/// </summary>
		public AnimationCurve gripSpeedVol;
		public AnimationCurve gripSpeedPitch;
		public AnimationCurve tireForceVol;
		public AnimationCurve tireForcePitch;
	}

	public AudioClip engineSound;
	public AudioClip startEngine;
	public AudioClip tireBump;
	public AudioClip wind;
	public AudioClip breakSound;
	public AudioClip grass;
	public AudioClip scratch;
	public AudioClip policeSiren;
	
	public AudioClip skidSound;
	public AudioClip turboSound;
	public AudioClip blowOffValveSound;
	public AudioClip gearsSound;
	public AudioClip gravelSound;
	public AudioClip crashSound;
	public AudioClip crashHighSound;
	public AudioClip backFireSound;
	
	/// <summary>
	/// The private sources are created in Start and stay null until then.
	/// </summary>
	private AudioSource crashSource;
	private AudioSource engineSource;
	public AudioSource startEngineSource;
	public bool startedEngine = false;
	/// <summary>
	/// Filled by CreateTireBumpSound, one entry per wheel.
	/// </summary>
	public AudioSource[] tireBumpSource;
	public float[] lastTireBumpTime;
	private AudioSource skidSource;
	private AudioSource turboSource;
	private AudioSource blowOffValveSource;
	private AudioSource gearsSource;
	private AudioSource gravelSource;
	private AudioSource backFireSource;
	/// <summary>
	/// lastCrashTime, lastBackFireTime and the two lengths rate-limit Crash and BackFire;
	/// blowOffValvePlayed is the blow-off latch.
	/// </summary>
	private float lastCrashTime;
	private float backFireLength;
	private float lastBackFireTime;
	private bool blowOffValvePlayed;
	public AudioSource windSource;
	public AudioSource breakSoundSource;
	public AudioSource grassSource;
	public AudioSource scratchSource;
	public AudioSource policeSirenSource;

	[SerializeField]
	public List<IRDSAudioClips> extraAudioClips;
	/// <summary>
	/// Per-frame event flags read by ProcessExtraAudioClips; the ones listed in ResetEvents are
	/// cleared at the end of each pass.
	/// </summary>
	public bool backfire;
	public bool startingEngine;
	public bool avoiding;
	public bool avoidingLeft;
	public bool avoidingRight;
	public bool overtaking;
	public bool overtakingLeft;
	public bool overtakingRight;
	public bool shifting;
	public bool braking;
	public bool scratching;
	public bool turboBlowingOff;
	public bool collision;

	/// <summary>
	/// Read only by the WinningRace, LossingRace and PlaceOnRace events; none of these are cleared
	/// here.
	/// </summary>
	public bool raceEnded;
	public bool currentCar;
	public int racePosition;

	/// <summary>
	/// Positions in extraAudioClips, not clip ids. Start appends to this list and does not clear it
	/// first.
	/// </summary>
	public List<int> audioWithMaterialsIndex;

	/// <summary>
	/// Only read in this class, by skidSoundUpdate.
	/// </summary>
	public bool isSkid;
	
	/// <summary>
	/// Average tire force over load for the current frame, computed in UpdateTireBumpSound and kept
	/// in 0..1.
	/// </summary>
	public float tiresForce;
	
	public float crashVolume = 1f;
	public float crashHighVolume = 1f;
	/// <summary>
	/// Stays at 0.2 s unless both crash clips are assigned, in which case Start uses the longer
	/// clip length.
	/// </summary>
	private float crashLength = 0.2f;
	public float startEngineVolume = 1f;
	public float timeBetweenBumps = 0.1f;

	public float engineVolumeMultiplier = 1f;
	public float skidVolumeMultiplier = 1f;
	public float turboVolumeMultiplier = 1f;
	public float blowOffValveVolumeMultiplier = 1f;
	public float gearsVolumeMultiplier = 1f;
	public float gravelVolumeMultiplier = 1f;
	public float backFireVolumeMultiplier = 1f;
	public float tireBumpVolumeMultiplier = 1f;
	public float tireBumpSensitivity = 10f;
	public float windPitchRatio = 1f;
	public float windVolume = 1f;
	public float breakSoundVolume = 1f;
	public float grassVolume = 1f;
	public float grassMinPitch = 0.5f;
	public float grassMaxPitch = 1f;
	public float grassMinVol = 0.5f;
	public float grassMaxVol = 1f;
	public float gravelMinPitch = 0.5f;
	public float gravelMaxPitch = 1f;
	public float gravelMinVol = 0.5f;
	public float gravelMaxVol = 1f;
	public float skidMinPitch = 0.8f;
	public float skidMaxPitch = 1.1f;
	public float engineMinPitch = 0.5f;
	public float engineMaxPitch = 1.3f;
	public float turboMinPitch = 0.5f;
	public float turboMaxPitch = 0.5f;
	public float turboMinVol = 0.3f;
	public float turboMaxVol = 0.6f;
	public float scratchVolume = 0f;
	public float scratchVolumeMultiplier = 1f;
	public float scratchMinPitch = 0.8f;
	public float scratchMaxPitch = 1.1f;
	public float policeSirenVolume = 1f;
	/// <summary>
	/// Multiplies most volumes set in this class; the Tire_Grip_n_Force volume mode and the curve
	/// volume do not include it.
	/// </summary>
	public float masterVolume = 1f;
	private IRDSCarControllInput carInput;
	private IRDSDrivetrain drivetrain;
	/// <summary>
	/// Speed over top speed, forced to 0 at or below 0.1; a speed of 30 with a top speed of 60
	/// gives 0.5.
	/// </summary>
	public float speedRatio;
	
    /// <summary>
    /// The getters return the sources built in Start.
    /// </summary>
    public AudioSource GetCrashSource ()
    {
        return crashSource;
    }

    public AudioSource GetEngineSource ()
    {
        return engineSource;
    }

    public AudioSource GetSkidSource ()
    {
        return skidSource;
    }

    public AudioSource GetTurboSource ()
    {
        return turboSource;
    }

    public AudioSource GetBlowOffValveSource ()
    {
        return blowOffValveSource;
    }

    public AudioSource GetGearsSource ()
    {
        return gearsSource;
    }

    public AudioSource GetGravelSource ()
    {
        return gravelSource;
    }

    public AudioSource GetBackFireSource ()
    {
        return backFireSource;
    }
    
    public AudioSource GetStartEngineSource()
    {
        return startEngineSource;
    }
    
    public AudioSource[] GetTireBumpSource()
    {
        return tireBumpSource;
    }

	/// <summary>
	/// Places the source at the car's origin with no local rotation.
	/// </summary>
	private AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio)
	{
		return CreateAudioSource(clip, loop, volume, play, playOnAwake, noAudioClip, nameAudio, Vector3.zero, Quaternion.identity);
	}

	/// <summary>
	/// Creates a child GameObject named "audio" plus nameAudio, parented to this car so the sound
	/// moves with it; pos and rot are local. noAudioClip leaves the clip unset. Every caller here
	/// passes volume 0, so looping sources start silent until an update method raises their volume.
	/// </summary>
	private AudioSource CreateAudioSource (AudioClip clip, bool loop, float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio, Vector3 pos, Quaternion rot)
	{
		GameObject gameObj = new GameObject("audio" + nameAudio);
		gameObj.transform.parent = transform;
		gameObj.transform.localPosition = pos;
		gameObj.transform.localRotation = rot;
		gameObj.AddComponent(typeof (AudioSource));
		if (!noAudioClip)
        {
            gameObj.audio.clip = clip;
        }
		gameObj.audio.loop = loop;
		gameObj.audio.volume = volume;
		if (play)
		{
            gameObj.audio.Play();
		}
		else
		{
            gameObj.audio.Stop();
		}
		if (playOnAwake)
		{
            gameObj.audio.playOnAwake = true;
		}
		else
		{
            gameObj.audio.playOnAwake = false;
		}
		
        return gameObj.audio;
	}

	void Start ()
	{
		// CREATE AUDIO SOURCES
		int i = 0;
		// Records the list position of every extra clip that reacts to a physic material, so
		// UpdateTireBumpSound can check only those clips.
		foreach(IRDSAudioClips a in extraAudioClips)
		{
			if (a.events.Contains(IRDSAudioEvents.Physic_Material))
			{
				audioWithMaterialsIndex.Add(i);
			}
			i++;
		}
		// Starts silent, because ScratchUpdate multiplies by this value and clamps it to 0..1.
		scratchVolume = 0;
		engineSource = CreateAudioSource(engineSound, true, 0f, true, true, false, "Engine");
		windSource = CreateAudioSource(wind, true, 0f, true, true, false, "Wind");
		breakSoundSource = CreateAudioSource(breakSound, true, 0f, true, true, false, "BreakSound");
		grassSource = CreateAudioSource(grass, true, 0f, true, true, false, "Grass Sound");
		scratchSource = CreateAudioSource(scratch, true, 0f, true, true, false, "ScratchSound");
		skidSource = CreateAudioSource(skidSound, true, 0f, true, true, false, "Skid");
		gravelSource = CreateAudioSource(gravelSound, true, 0f, true, true, false, "Gravel");
		backFireSource = CreateAudioSource(backFireSound, false, 0f, false, false, false, "BackFire");
		crashSource = CreateAudioSource(crashSound, false, 0f, false, false, false, "Crash");
		startEngineSource = CreateAudioSource(startEngine, false, 0f, false, false, false, "Start Engine");
		policeSirenSource = CreateAudioSource(policeSiren, true, 0f, true, true, false, "Police Siren");
		if (crashSound && crashHighSound)
		{
			crashLength = Mathf.Max(crashSound.length, crashHighSound.length);
		}
		if (backFireSound)
		{
            backFireLength = backFireSound.length;
        }
        
		gearsSource = CreateAudioSource(gearsSound, false, 0f, false, false, false, "gears");
        
        // The input component must be fetched before CreateTireBumpSound, which reads its
        // allWheels.
        carInput = GetComponent<IRDSCarControllInput>();
		drivetrain = GetComponent<IRDSDrivetrain>();
        
        CreateTireBumpSound();
        
		// Turbo sources exist only when psi is nonzero. Update repeats the same test, and silence
		// checks these two sources for null.
		if (drivetrain && drivetrain.psi != 0f)
		{
			turboSource = CreateAudioSource(turboSound, true, 0f, true, true, false, "Turbo");
			blowOffValveSource = CreateAudioSource(blowOffValveSound, false, 0f, false, false, false, "BlowoffValve");
		}

		// Each extra clip gets its own source, with loop, play and playOnAwake taken from its
		// entry.
		if (extraAudioClips.Count != 0)
		{
			foreach (IRDSAudioClips a in extraAudioClips)
			{
				a.source = CreateAudioSource(a.audio, a.loop, 0f, a.play, a.playOnAwake, false, a.audioName);
			}
		}
	}

	/// <summary>
	/// The order matters: UpdateTireBumpSound runs before ProcessExtraAudioClips, so tiresForce and
	/// isTouchingMaterial are current when the extra clips read them.
	/// </summary>
	void Update ()
	{
		// A time scale of 0, as in a pause, goes to silence instead of the updates.
		if (Time.timeScale != 0) {

			// GetCarSpeed is compared to 0.1 before dividing, so a stopped or reversing car gives
			// a ratio of 0.
			speedRatio = carInput.GetCarSpeed () > 0.1f 
				? carInput.GetCarSpeed () / carInput.GetTopSpeed () 
					: 0.0f;

			// ENGINE SOUND
			if (drivetrain && engineSound) {
				engineSoundUpdate ();
			}

			// SKID SOUND
			if (skidSound) {
				skidSoundUpdate ();
			}
        
			// GRAVEL SOUND
			if (gravelSound) {
				graveSoundUpdate ();
			}
        
			// GRASS SOUND
			if (grass) {
				GrassSoundUpdate ();
			}
        
			// GEAR SHIFT
			if (gearsSound) {
				GearShiftUpdate ();
			}

			// SCRATCH
			if (scratch) {
				ScratchUpdate ();
			}

			// TURBO
			if (drivetrain && drivetrain.psi != 0f) {
            
				// TURBO SOUND
				if (turboSound != null && turboSource != null) {
					turboSounsUpdate ();
				}
				// BLOW OFF VALVE SOUND
				if (blowOffValveSound != null && blowOffValveSource != null) {
					blowOffValveSoundUpdate ();
				}
			}

			// Edge detection: the start sound plays once when drivetrain.startEngine turns true.
			// It plays again only after startEngine has been false for at least one frame.
			if (drivetrain && drivetrain.startEngine && !startedEngine) {
				if (startEngine) {
					StartEngineSound ();
				}
				startedEngine = true;
			} else if (drivetrain && !drivetrain.startEngine) {
				startedEngine = false;
			}

			UpdateTireBumpSound ();
        
			//WIND SOUND
			if (wind) {
				WindSoundUpdate ();
			}
        
			//BREAK SOUND
			if (breakSound) {
				BreakSoundUpdate ();
			}
        
			//POLICE SIREN SOUND
			if (policeSiren) {
				PoliceSirenSoundUpdate ();
			}

			//OTHER SOUNDS
			if (extraAudioClips.Count != 0) {

				ProcessExtraAudioClips ();
			}
		} else {
            silence();
        }
	}

	/// <summary>
	/// Volumes are zeroed rather than sources stopped, so looping clips keep their position and
	/// become audible again once Update sets their volumes.
	/// </summary>
	void silence ()
	{
		engineSource.volume = 0;
		crashSource.volume = 0;
		skidSource.volume = 0;
		if (turboSource)
		{
			turboSource.volume = 0;
		}
		if (blowOffValveSource)
		{
			blowOffValveSource.volume = 0;
		}
		gearsSource.volume = 0;
		gravelSource.volume = 0;
		backFireSource.volume = 0;
		breakSoundSource.volume = 0;
		grassSource.volume = 0;
		windSource.volume = 0;
		scratchSource.volume = 0;
	}

	/// <summary>
	/// There is one source and one timestamp per wheel in carInput.allWheels, in the same order.
	/// UpdateTireBumpSound indexes both arrays by wheel position.
	/// </summary>
	void CreateTireBumpSound ()
    {
		// Both arrays take their length from allWheels, so a wheel's index matches across the
		// wheel list, the sources and the timestamps.
		tireBumpSource = new AudioSource[carInput.allWheels.Length];
		lastTireBumpTime = new float[carInput.allWheels.Length];
		int i = 0;
		foreach (IRDSWheel w in carInput.allWheels) {
			// InverseTransformPoint turns the wheel's world position into this car's local space,
			// so each bump source sits at its wheel.
			tireBumpSource [i] = CreateAudioSource (tireBump, false, 0f, false, false, false, "TireBump1", transform.InverseTransformPoint (w.transform.position), Quaternion.identity);
			i++;
		}
	}

	/// <summary>
	/// Serves three purposes in one pass over the wheels: per-wheel bump one-shots, the averaged
	/// tiresForce, and raising isTouchingMaterial for material clips.
	/// </summary>
	void UpdateTireBumpSound ()
    {
		int i = 0;
		tiresForce = 0;
		foreach (IRDSWheel w in carInput.allWheels) {
			// Per wheel this adds (Fx + Fy) / 2 over the normal force; Fx 300, Fy 100 and a normal
			// force of 2000 add 0.1.
			tiresForce += (w.Fx + w.Fy)/2/w.GetNormalForce();
			// A bump needs |compresionRatio| above 2 and at least timeBetweenBumps seconds since
			// that wheel's last bump. Volume is |ratio| / 10 clamped to 0..1, so a ratio of 5 or -5
			// gives 0.5.
			if (tireBump && Mathf.Abs (w.compresionRatio) > 2f && Time.time - lastTireBumpTime [i] > timeBetweenBumps) {
				lastTireBumpTime [i] = Time.time;
				tireBumpSource [i].volume = masterVolume * Mathf.Clamp01 (Mathf.Abs (w.compresionRatio) / 10f) * tireBumpVolumeMultiplier;
				tireBumpSource[i].PlayOneShot(tireBump);
			}

			// Material matching runs only when the wheel has a ground collider with a shared
			// material and at least one extra clip reacts to materials. Matching compares material
			// references, not names.
			if (extraAudioClips.Count != 0)
			{
				WheelHit hit = w.GetHit();
				if (hit.collider != null )
				{
					if (audioWithMaterialsIndex.Count != 0) 
					{
						if (hit.collider.sharedMaterial != null)
						{
							for (int k = 0; k < audioWithMaterialsIndex.Count; k++)
							{
								if (extraAudioClips[audioWithMaterialsIndex[k]].materialName == w.GetHit().collider.sharedMaterial)
								{
									extraAudioClips[audioWithMaterialsIndex[k]].isTouchingMaterial = true;
								}
							}
						}
					}
				}
			}

			i++;
		}

		// A NaN average, as from 0/0 with no wheels or an unloaded wheel with no force, becomes 0.
		// Otherwise the absolute value is clamped, so −0.3 gives 0.3 and 2.5 gives 1.
		tiresForce /= carInput.allWheels.Length;
		if(float.IsNaN(tiresForce)){
			tiresForce = 0f;
		}else{
			tiresForce = Mathf.Clamp01(Mathf.Abs(tiresForce));
		}
	}

	void engineSoundUpdate ()
    {
		// engineMaxPitch is added on top of engineMinPitch, not used as a ceiling. With 0.5 and
		// 1.3, a RPM / maxRPM of 0.5 gives 1.15, and a ratio of 1 gives 1.8.
		engineSource.pitch = (engineMinPitch + engineMaxPitch * (drivetrain.RPM / drivetrain.maxRPM));
		if (drivetrain.minRPM != 0) {
			// Volume runs from 40 % to 100 % of master × multiplier as RPM / maxRPM goes from 0 to 1.
			// The else branch fades by 0.01 per frame, so the fade's speed depends on frame rate,
			// and AudioSource clamps volume at 0.
			engineSource.volume = masterVolume * engineVolumeMultiplier * (0.4f + 0.6f * (drivetrain.RPM / drivetrain.maxRPM));
		} else {
            engineSource.volume -= 0.01f;
		}
	}
    
	/// <summary>
	/// The siren is switched by volume only, with no fade; its source loops from Start onward.
	/// </summary>
	void PoliceSirenSoundUpdate()
    {
		if (carInput.activatePoliceSiren) {
			policeSirenSource.volume = masterVolume * policeSirenVolume;
		} else {
            policeSirenSource.volume = 0f;
		}
	}
    
	void WindSoundUpdate ()
    {
		// With windPitchRatio 1, pitch runs from 0.5 when stopped to 1.8 at top speed; volume
		// rises linearly with speedRatio.
		windSource.pitch = 0.5f + 1.3f * (speedRatio) * windPitchRatio;
		windSource.volume = speedRatio * windVolume * masterVolume;
	}

	/// <summary>
	/// Pitch is re-randomized every frame. With scratchVolume 0.5, speedRatio 0.5 and unit
	/// multipliers, volume is 0.5 × 0.8 = 0.4, and any volume above 0 raises scratching.
	/// </summary>
	void ScratchUpdate ()
    {
		scratchSource.pitch = Random.Range (scratchMinPitch, scratchMaxPitch);
		scratchVolume = Mathf.Clamp01 (scratchVolume);
        scratchSource.volume = masterVolume * scratchVolume * scratchVolumeMultiplier * (0.3f + speedRatio);

        if (scratchSource.volume > 0.0f) {
            scratching = true;
        }
	}
    
	/// <summary>
	/// braking is raised whenever brake input is positive, even when stopped. Above 0.2 speed,
	/// volume is (0.2 + 0.8 × speedRatio) × brake input, so 0.5 and full brake give 0.6; otherwise
	/// it fades by 0.01 per frame.
	/// </summary>
	void BreakSoundUpdate ()
    {
		if (carInput.GetBrakeInput () > 0) {
            braking = true;
			if (carInput.GetCarSpeed () > 0.2f) {
				breakSoundSource.volume = masterVolume * (0.2f + 0.8f * (speedRatio)) * breakSoundVolume * carInput.GetBrakeInput ();
			} else {
				breakSoundSource.volume -= 0.01f;
			}
		} else {
			breakSoundSource.volume -= 0.01f;
		}
	}

	/// <summary>
	/// Pitch is speed / 20 clamped to the grass range. The volume floor grassMinVol applies only
	/// above 0.1 speed: speedRatio 0.02 gives 0.2 × grassVolume, lifted to 0.5 by the default
	/// floor.
	/// </summary>
	void GrassSoundUpdate ()
    {
		if (carInput.GetOnGround ()) {
			if (carInput.grassSound) {
				grassSource.pitch = Mathf.Clamp (Mathf.Abs (carInput.GetCarSpeed () / 20f), grassMinPitch, grassMaxPitch);
				grassSource.volume = masterVolume * Mathf.Clamp (Mathf.Abs(speedRatio) * 10 * grassVolume, (carInput.GetCarSpeed () > 0.1f ? grassMinVol : 0), grassMaxVol);
			} else {
				grassSource.volume = 0f;
			}
		} else {
            grassSource.volume = 0;
		}
	}

	/// <summary>
	/// Mirrors GrassSoundUpdate for gravel, but scales by gravelVolumeMultiplier and reads the
	/// input's gravelSound flag.
	/// </summary>
	void graveSoundUpdate ()
    {
		if (carInput.GetOnGround ()) {
			if (carInput.gravelSound) {
				gravelSource.pitch = Mathf.Clamp (Mathf.Abs (carInput.GetCarSpeed () / 20f), gravelMinPitch, gravelMaxPitch);
				gravelSource.volume = masterVolume * Mathf.Clamp (Mathf.Abs(speedRatio) * 10 * gravelVolumeMultiplier, (carInput.GetCarSpeed () > 0.1f ? gravelMinVol : 0), gravelMaxVol);
			} else {
				gravelSource.volume = 0f;
			}
		} else {
			gravelSource.volume = 0f;
		}
	}

	/// <summary>
	/// Volume is |slip| × 0.07 − 0.3 clamped, so it is silent until |slip| passes about 4.3; a slip
	/// of 10 gives 0.4, and full volume comes near 18.6. Pitch is |slip| / 20 within the skid
	/// range.
	/// </summary>
	void skidSoundUpdate ()
    {
		if (isSkid) {
			skidSource.pitch = Mathf.Clamp (Mathf.Abs (carInput.GetSlipVelo ()) / 20f, skidMinPitch, skidMaxPitch);
			skidSource.volume = masterVolume * Mathf.Clamp01 (Mathf.Abs (carInput.GetSlipVelo ()) * 0.07f - 0.3f) * skidVolumeMultiplier;
		} else {
			skidSource.volume = 0f;
		}
	}

	void turboSounsUpdate ()
    {
		// Pitch follows the engine formula: turboMaxPitch is added in proportion to RPM / maxRPM.
		turboSource.pitch = (turboMinPitch + turboMaxPitch * drivetrain.RPM / drivetrain.maxRPM);
		if (drivetrain.throttlePos > 0.0f && drivetrain.minRPM != 0) {
			turboSource.volume = masterVolume * (turboMinVol + turboMaxVol * drivetrain.throttlePos) * turboVolumeMultiplier;
		} else {
            turboSource.volume -= 0.01f;
		}
		// Applied after either branch: full throttle with defaults gives 0.3 + 0.6 = 0.9, stored
		// as 0.8. With throttle off, the volume drops by 0.11 per frame.
		turboSource.volume = Mathf.Clamp01 (turboSource.volume - 0.1f);
	}
    
	void blowOffValveSoundUpdate ()
    {
		// The latch lets the blow-off play once per event. It re-arms only when the condition
		// fails and throttlePos is nonzero. turboPSI and maxedRPM are zeroed on the drivetrain so
		// the same state cannot trigger it again at once.
		if (drivetrain.turboPSI > drivetrain.psi / 2 && drivetrain.maxedRPM > drivetrain.RPM && drivetrain.maxedRPM > drivetrain.maxRPM / 1.05 && drivetrain.throttlePos < 0.8f && !blowOffValvePlayed) {
            if (!blowOffValveSource.isPlaying) {
                // With turboPSI / psi at 0.9, the volume factor is 0.9 − 0.7 = 0.2. At or below 0.7 the
                // blow-off plays silent.
                blowOffValveSource.volume = masterVolume * Mathf.Clamp01 (drivetrain.turboPSI / drivetrain.psi - 0.7f) * blowOffValveVolumeMultiplier;
                blowOffValveSource.Play ();
                blowOffValvePlayed = true;
                turboBlowingOff = true;
                drivetrain.turboPSI = 0;
                drivetrain.maxedRPM = 0;
            }
		} else if (drivetrain.throttlePos != 0f) {
            blowOffValvePlayed = false;
		}
	}
    
	/// <summary>
	/// Play is called on every frame within 0.1 s of the last shift, and Time.time &gt; 1 ignores
	/// shifts in the first second of play.
	/// </summary>
	void GearShiftUpdate ()
    {
		if (Time.time - carInput.GetLastShiftTime () < 0.1f && Time.time > 1) {
			gearsSource.volume = masterVolume * gearsVolumeMultiplier;
			gearsSource.Play ();
			shifting = true;
		}
	}

	/// <summary>
	/// Called from other code. Calls closer together than crashLength after the last accepted crash
	/// are ignored.
	/// </summary>
	public void Crash (float volumeFactor)
    {
		if (Time.time - crashLength > lastCrashTime) {
            collision = true;
			// A factor above 0.9 picks the high clip at 0.5 + 0.5 × factor, so 1.0 gives full
			// crashHighVolume. Otherwise the volume is factor × crashVolume, so 0.6 gives 0.6.
			if (volumeFactor > 0.9) {
				crashSource.clip = crashHighSound;
				crashSource.volume = masterVolume * Mathf.Clamp01 ((0.5f + volumeFactor * 0.5f) * crashHighVolume);
				crashSource.PlayOneShot (crashHighSound);
			} else {
				crashSource.clip = crashSound;
				crashSource.volume = masterVolume * Mathf.Clamp01 (volumeFactor * crashVolume);
				crashSource.PlayOneShot (crashSound);
			}
			lastCrashTime = Time.time;
		}
	}

	/// <summary>
	/// Rate-limited by backFireLength, which stays 0 without a clip. The volume mixes RPM and
	/// torque ratios: 0.8 and 0.5 give 0.4 + 0.05 = 0.45.
	/// </summary>
	public void BackFire ()
    {
		if (drivetrain && Time.time - backFireLength > lastBackFireTime) {
            backfire = true;
			backFireSource.volume = masterVolume * (0.5f * drivetrain.RPM / drivetrain.maxRPM + 0.1f * drivetrain.engineTorque / drivetrain.maxTorque) * backFireVolumeMultiplier;
			backFireSource.PlayOneShot (backFireSound);
			lastBackFireTime = Time.time;
		}
	}
    
	/// <summary>
	/// Play restarts the clip if it is already playing.
	/// </summary>
	public void StartEngineSound ()
    {
		startEngineSource.volume = masterVolume * startEngineVolume;
		startEngineSource.Play ();
	}
    
	/// <summary>
	/// For each extra clip in order: set pitch from its pitch option, set volume from its volume
	/// option, handle its events, then apply engine curves. It ends by clearing the event flags.
	/// </summary>
	private void ProcessExtraAudioClips()
    {
		for (int i = 0; i < extraAudioClips.Count; i++)
        {
			switch (extraAudioClips [i].pitchOpt) {

			case IRDSAudioPitchOptions.None :

				extraAudioClips [i].source.pitch = extraAudioClips [i].pitch;

				break;

			case IRDSAudioPitchOptions.RpmDependent :
				// Without a drivetrain, the RPM modes leave the previous pitch or volume in place.
				if (drivetrain)
                {
					extraAudioClips [i].source.pitch = extraAudioClips [i].minPitch + extraAudioClips [i].maxPitch * drivetrain.RPM / drivetrain.maxRPM;
				}
				break;

			case IRDSAudioPitchOptions.SpeedDependent :

				extraAudioClips [i].source.pitch = extraAudioClips [i].minPitch + extraAudioClips [i].maxPitch * carInput.GetCarSpeed () / carInput.GetTopSpeed ();

				break;

			case IRDSAudioPitchOptions.ThrottleDependent :

				extraAudioClips [i].source.pitch = extraAudioClips [i].minPitch + extraAudioClips [i].maxPitch * carInput.throttleInput;

				break;

			case IRDSAudioPitchOptions.Randomized :

				extraAudioClips [i].source.pitch = Random.Range (extraAudioClips [i].minPitch, extraAudioClips [i].maxPitch);

				break;

			case IRDSAudioPitchOptions.Tire_Grip_n_Force :

				// Averages the two curve outputs; grip uses |slip| / 20 and force uses tiresForce.
				extraAudioClips [i].source.pitch 	= extraAudioClips[i].gripSpeedPitch.Evaluate(Mathf.Abs(carInput.GetSlipVelo())/20f);
				extraAudioClips [i].source.pitch 	+= extraAudioClips[i].tireForcePitch.Evaluate(tiresForce);
				extraAudioClips [i].source.pitch 	/= 2;

				break;
			}

			switch (extraAudioClips [i].volOpt) {

			case IRDSAudioVolumeOptions.None :
				extraAudioClips [i].source.volume = masterVolume * extraAudioClips [i].volume;
				break;
				
			case IRDSAudioVolumeOptions.RpmDependent :
				if (drivetrain){
					extraAudioClips [i].source.volume = masterVolume * (extraAudioClips [i].minVol + extraAudioClips [i].maxVol * drivetrain.RPM / drivetrain.maxRPM);
				}
				break;

			case IRDSAudioVolumeOptions.SpeedDependent :
				// At or below volMinSpeed the clip is silenced. Above it, minVol 0.2, maxVol 0.8,
				// speed 50 and volMaxSpeed 100 give 0.2 + 0.4 = 0.6 before masterVolume.
				if (carInput.GetCarSpeed () > extraAudioClips [i].volMinSpeed) {
					extraAudioClips [i].source.volume = masterVolume * (extraAudioClips [i].minVol + extraAudioClips [i].maxVol * (carInput.GetCarSpeed () / extraAudioClips [i].volMaxSpeed));
				} else {
                    extraAudioClips[i].source.volume = 0f;
                }
				break;
				
			case IRDSAudioVolumeOptions.ThrottleDependent :
				extraAudioClips [i].source.volume = masterVolume * (extraAudioClips [i].minVol + extraAudioClips [i].maxVol * carInput.throttleInput);
				break;

			case IRDSAudioVolumeOptions.Tire_Grip_n_Force :
				extraAudioClips [i].source.volume 	= extraAudioClips [i].gripSpeedVol.Evaluate(Mathf.Abs(carInput.GetSlipVelo())/20f);
				extraAudioClips [i].source.volume 	*= extraAudioClips [i].tireForceVol.Evaluate(tiresForce);
				break;
			}

			for (int j = 0; j < extraAudioClips[i].events.Count; j++)
            {
				// A clip with playIfImCurrentCar is handled only on frames where currentCar is
				// true.
				if ((extraAudioClips[i].playIfImCurrentCar && currentCar) || (!extraAudioClips[i].playIfImCurrentCar))
				{
					switch (extraAudioClips[i].events[j])
                    {
					case IRDSAudioEvents.Avoiding:
						if (avoiding){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						// Each event case continues to the next event, so only a None entry falls
						// through to manual button control below.
						continue;
					case IRDSAudioEvents.AvoidingLeft:
						if (avoidingLeft){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.AvoidingRight:
						if (avoidingRight){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Backfire:
						if (backfire){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Braking:
						if (braking){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Crash:
						if (collision){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Physic_Material:
						bool playSound = false;
						// The flag is consumed here, so the clip stays unmuted only on passes
						// after a wheel re-raises it.
						if(extraAudioClips[i].isTouchingMaterial){
							playSound = true;
							extraAudioClips[i].isTouchingMaterial = false;
						}
						if (playSound)
						{
							extraAudioClips[i].source.mute = false;
						}else{
							extraAudioClips[i].source.mute = true;
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Overtake:
						if (overtaking){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.OvertakeLeft:
						if (overtakingLeft){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.OvertakeRight:
						if (overtakingRight){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.PlaceOnRace:
						// Plays when the finishing position equals this clip's endRacePlaceNumber.
						if (raceEnded && racePosition == extraAudioClips[i].endRacePlaceNumber){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Scratch:
						if (scratching){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Shifting:
						if (shifting){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.StartEngine:
						if (startingEngine){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.TurboBlowoff:
						if (turboBlowingOff){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.WinningRace:
						if (raceEnded && racePosition == 1){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.LossingRace:
						if (raceEnded && racePosition != 1){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.Nitro:
						if (carInput.activateNitro){
							PlaySoundByEvent(extraAudioClips[i]);
						}else{
							extraAudioClips[i].numberOfTimesPlayed = 0;
						}
						continue;
					case IRDSAudioEvents.None:
						break;
					default:
						continue;
					}

					// Manual control applies only for a None event entry and reads the button
					// named by onOffInput.
					if (extraAudioClips[i].onOffManualCtrl)
					{
						bool raiseSound = false;

						switch (extraAudioClips[i].buttonEvents)
						{
						    case IRDSButtonEvents.GetButton :
						        raiseSound = Input.GetButton(extraAudioClips[i].onOffInput);
						        break;
						    case IRDSButtonEvents.GetButtonDown :
						        raiseSound = Input.GetButtonDown(extraAudioClips[i].onOffInput);
						        break;
						    case IRDSButtonEvents.GetButtonUp :
						        raiseSound = Input.GetButtonUp(extraAudioClips[i].onOffInput);
						        break;
						}

						// Switch mode toggles play and stop, debounced so presses within 0.2 s of
						// the last accepted one are ignored.
						if(extraAudioClips[i].isSwitch && raiseSound && Time.time - extraAudioClips[i].lastimeButtonPress > 0.2f)
						{
							extraAudioClips[i].lastimeButtonPress = Time.time;
							if (extraAudioClips[i].source.isPlaying)
							{
								extraAudioClips[i].source.Stop();
							}else{
								extraAudioClips[i].source.Play();
							}
						}else if (!extraAudioClips[i].isSwitch && raiseSound){
							if (!extraAudioClips[i].source.isPlaying && !extraAudioClips[i].playOneShot)
							{
								extraAudioClips[i].source.Play();
							}

							if(extraAudioClips[i].playOneShot && Time.time - extraAudioClips[i].lastimeButtonPress > extraAudioClips[i].rate)
							{
								extraAudioClips[i].source.PlayOneShot(extraAudioClips[i].audio); 
								extraAudioClips[i].lastimeButtonPress = Time.time;
							}
						}else if (!extraAudioClips[i].isSwitch && !extraAudioClips[i].playOneShot){
							extraAudioClips[i].source.Stop();
						}
					}
				}
			}


			// The curve volume multiplies whatever the volume option above produced. The source
			// plays only while RPM is nonzero and stops when RPM is 0.
			if (drivetrain && extraAudioClips [i].useCurves && extraAudioClips [i].engineDependent) {
				extraAudioClips [i].source.volume *= extraAudioClips[i].rpmVol.Evaluate (drivetrain.RPM) * extraAudioClips[i].throttleVol.Evaluate (drivetrain.throttlePos);
				// This replaces the pitch set by the pitch option above.
				extraAudioClips [i].source.pitch = extraAudioClips[i].rpmPitch.Evaluate (drivetrain.RPM);

				if(drivetrain.RPM == 0){
					extraAudioClips [i].source.Stop ();
				}else{
					if(!extraAudioClips [i].source.isPlaying){
						extraAudioClips [i].source.Play ();
					}
				}
			}
		}

        ResetEvents();
	}

    /// <summary>
    /// Runs only at the end of ProcessExtraAudioClips. avoiding and overtaking flags, raceEnded and
    /// racePosition are not cleared. currentCar is cleared, so other code must set it every frame
    /// to keep playIfImCurrentCar clips active.
    /// </summary>
    private void ResetEvents()
    {
        backfire = false;
        braking = false;
        collision = false;
        scratching = false;
        shifting = false;
        startingEngine = false;
        turboBlowingOff = false;
        currentCar = false;
	}

	/// <summary>
	/// Called on every frame that a clip's event holds. Looping clips are left to their source's
	/// own playback. Non-looping clips play a one-shot each call unless a play count or time
	/// interval limits them.
	/// </summary>
	void PlaySoundByEvent(IRDSAudioClips audioClip)
	{
		bool activated = false;
		if (!audioClip.loop)
		{
			// The counter counts calls, not sounds heard. With numberOfPlaysPerEvent 2, the first
			// two calls pass and later calls are blocked until the event ends and the counter
			// resets. Calls blocked by the time interval still count.
			if(audioClip.isPerNumberOfPlays){
				if(audioClip.numberOfTimesPlayed < audioClip.numberOfPlaysPerEvent){
					audioClip.numberOfTimesPlayed++;
				}else{
					activated = true;
				}
			}

			if (audioClip.isTimeInterval)
			{
				// Plays only when more than timeInterval seconds have passed since lastTimePlayed
				// and the play cap has not been reached.
				if(Time.time - audioClip.timeInterval > audioClip.lastTimePlayed && !activated)
				{
					audioClip.lastTimePlayed = Time.time;
					audioClip.source.PlayOneShot(audioClip.audio);
				}

			}else if (!activated)
			{
				audioClip.source.PlayOneShot(audioClip.audio);
			}
		}
	}
}
