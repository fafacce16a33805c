/*
 * Builds and drives a vehicle's audio layers from the state in VehicleCOM. Start rejects the
 * component unless the On, Idle and Blend clips are assigned. For each assigned clip it creates a
 * child AudioSource, removes turbo clips the chosen TurboType cannot use, and unmutes every
 * created source at the end. Each frame Update reads speed, throttle and RPM position from com,
 * then sets volume and pitch on the engine layers, the turbo and each optional layer whose clip
 * exists. Contact audio keeps a flag across frames, so a hit plays one crash on its first frame
 * and then a looping scrape until contact ends. The blinker sounds are switched from outside
 * through BlinkerPlaySpecificSound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(VehicleCOM))]
public class VehicleSound : MonoBehaviour
{
	[Header("ENGINE")]
    public DataRanged On;
    public IdleTypes IdleType;
    public DataRanged Idle, Blend;
	public TurboTypes TurboType;
	public TurboData Turbo;
	public DataRanged ReverseTransmission;
    public DataSimple StartEngine;
    public DataSimple StopEngine;
	[Header("WHEELS")]
    public DataSimple Brake;
    public DataSimple GravelFx;
    public DataRanged Skid;
    public SimpleAxleAudioFx Suspension;
    public DataCurved Rolling;
	[Header("CONTACT")]
	public DataSimple CrashFast;
	public DataSimple CrashAverage;
	public DataSimple CrashSlow;
	public PhysicMaterial PlasticMat;
	public DataSimple HitPlastic;
	public DataSimple Scrape;
	[Header("EXTRAS")]
	public BlinkAudio Blinker;
	private int lastContactIndex;
	
	public float StartBlendFactor = 0.2f;
	
    /// <summary>
    /// Cached each frame from com.Data in Update; factorRpmAbs is public so other components can
    /// read it.
    /// </summary>
    private float factorRpm;
    private float gas;
    private float velo;
    private float volumeFactor;
    [HideInInspector]
	public float factorRpmAbs;

	/// <summary>
	/// Armed once speed exceeds 5 km/h and disarmed while the gravel sound fades out.
	/// </summary>
	private bool gravelCanHappen;
	/// <summary>
	/// False until the first frame of a contact has played its crash; reset when contact ends.
	/// </summary>
	private bool singleContactDone;
	/// <summary>
	/// True only when all five contact clips are assigned; otherwise no contact source is created
	/// and computeContactAudios is never called.
	/// </summary>
	private bool contactSoundSet;
	
	/// <summary>
	/// Every source made by createSource, so Start can unmute them all in one pass.
	/// </summary>
	private List<AudioSource> allSources = new List<AudioSource>();
	
	private VehicleCOM com;

    void Start()
    {
		// On, Idle and Blend are used in Update without an enabled check, so a missing clip
		// removes the component. The return stops the rest of the setup.
		if(!On.Clip || !Idle.Clip || !Blend.Clip){
			Debug.LogError("[VehicleSound]: DISABLED! Engine On, Idle and Blend are required!");
			Destroy(this);
			return;
		}
		// Must be assigned before any setupAudioData call, because createSource reads com.Data to
		// place each source.
		com = GetComponent<VehicleCOM>();
		
        // Engine layers loop and start playing straight away, placed with pos 1.
        setupAudioData(On, false, true, 1);
        setupAudioData(Idle, false, true, 1);
        setupAudioData(Blend, false, true, 1);
        setupAudioData(ReverseTransmission, false, true, 1);
		
		if(TurboType != TurboTypes.None){
			//base
			Turbo.Base.enabled = Turbo.Base.Clip;
			if(Turbo.Base.enabled){
				Turbo.Base.source = createSource(Turbo.Base.Clip, Turbo.Base.Volume.Min, Turbo.Base.Pitch.Min, false, true, 1);
			}else{
				// Falling back to None makes CaculateAudioTurbo skip the turbo every frame.
				TurboType = TurboTypes.None;
				Debug.LogWarning("[VehicleSound]: Turbo disabled! To enable turbo you must assing a audio clip in 'Base'!");
			}
			//popoff - only the intake mode can use it
			if(TurboType == TurboTypes.Intake){
				Turbo.PopOff.enabled = Turbo.PopOff.Clip;
				if(Turbo.PopOff.enabled){
					Turbo.PopOff.source = createSource(Turbo.PopOff.Clip, Turbo.PopOff.Volume.Min, Turbo.PopOff.Pitch.Min, false, false, 1);
				}
			}else if(Turbo.PopOff.Clip){
				Destroy(Turbo.PopOff.Clip);
				Turbo.PopOff.Clip = null;
				Debug.LogWarning("[VehicleSound]: Turbo Popoff is assigned but was disabled! Only TurboType.Intake can optionally use the popoff effect!");
			}
		}else if(Turbo.Base.Clip || Turbo.PopOff.Clip){
			if(Turbo.Base.Clip){
				Destroy(Turbo.Base.Clip);
				Turbo.Base.Clip = null;
			}
			if(Turbo.PopOff.Clip){
				Destroy(Turbo.PopOff.Clip);
				Turbo.PopOff.Clip = null;
			}
			Debug.LogWarning("[VehicleSound]: Turbo is assigned but type is set to None! Clips has been removed..");
		}
		
		// Start and stop engine sounds are created muted and not looping, so they do not play on
		// their own here.
		setupAudioData(StartEngine, true, false, 1);
        setupAudioData(StopEngine, true, false, 1);
		
        setupAudioData(Brake, false, true, 0);
        setupAudioData(GravelFx, false, true, 0);
        setupAudioData(Skid, false, true, 0);
        setupAudioData(Rolling, false, true, 0);
		
        SetupAxleAudioFx();
		
		contactSoundSet = CrashFast.Clip && CrashAverage.Clip 
						&& CrashSlow.Clip && HitPlastic.Clip && Scrape.Clip;
		
		if(contactSoundSet){
			setupAudioData(CrashFast, false, false, 0);
			setupAudioData(CrashSlow, false, false, 0);
			// A CrashSlow volume of 1 or more is capped to 0.9. This per-play volume is also
			// scaled by 1.112 for CrashAverage, so 0.9 gives about 1.0.
			CrashSlow.Volume = (CrashSlow.Volume >= 1 ? 0.9f : CrashSlow.Volume);
			setupAudioData(CrashAverage, false, false, 0);
			setupAudioData(HitPlastic, false, false, 0);
			setupAudioData(Scrape, false, false, 0);
		}else{
			Debug.LogWarning("[VehicleSound]: Contact audios disabled! (Each contact node requires a audio clip)");
		}
		
        setupAudioData(Blinker.Loop, false, false, 0);
        setupAudioData(Blinker.On, false, false, 0);
        setupAudioData(Blinker.Off, false, false, 0);
		// The blinker counts as usable only when its Loop clip exists; On and Off stay optional.
		Blinker.enabled = Blinker.Loop.enabled;
		if(Blinker.enabled)
			Blinker.Loop.source.loop = true;
		
		//assing gap time between loops if set, otherwise use default value set in the blinker loop clip
		com.blinkerFreq = (Blinker.enabled ? Blinker.LoopGapLength : 1);
		
		// Runs after all sources exist, so even the StartEngine and StopEngine sources created
		// muted end up unmuted.
		foreach(AudioSource a in allSources){
			a.mute = false;
		}
    }

    void Update()
    {
        velo  = com.Data.VeloKmh;
        gas = com.vInput.Throttle;
        factorRpm = com.Data.RpmPosition;
        factorRpmAbs = com.Data.RpmPositionAbs;
		
        CalculateAudioOn();
        CalculateAudioIdle();
        CalculateAudioBlend();
		CaculateAudioTurbo();
		
		//optionals
        if(Brake.enabled)
			CalculateBrake();
		
        if(GravelFx.enabled)
            CalculateAudioSplitFx();
		
        if(Skid.enabled)
            CalculateAudioSkid();
		
        if(Rolling.enabled)
            CalculateAudioRolling();
		
        if(Suspension.enabled)
			CalculateAxleAudioFx();
		
        if(ReverseTransmission.enabled)
			CalculateReverseTransmission();
		
		if(contactSoundSet)
			computeContactAudios();
    }
	
	void CalculateAudioOn()
    {
        // Volume rises with throttle and RPM. With gas 0.5, Max 1 and factorRpm 0.8, it is 0.5×0.8
        // + 0.2×0.8 = 0.56.
        On.source.volume = Mathf.Clamp01(gas * (On.Volume.Max*factorRpm) + (On.Volume.Max*0.2f) * factorRpm);
        On.source.pitch = Mathf.Clamp(On.Pitch.GetRangeValue(this.factorRpmAbs), 0, 5);
    }

    void CalculateAudioIdle()
    {
		// Classic fades out as throttle rises. Muscle subtracts the absolute RPM position and
		// never exceeds 0.5. Balanced loses at most half its volume at full throttle.
		switch(IdleType){
			case IdleTypes.Classic:
				Idle.source.volume = Mathf.Clamp01((1-gas)*Idle.Volume.Max * factorRpm);
				Idle.source.pitch = Mathf.Clamp(Idle.Pitch.GetRangeValue(this.factorRpmAbs), 0, 5);
				break;
			case IdleTypes.Muscle:
				Idle.source.volume = Mathf.Clamp((1-gas)*Idle.Volume.Max - factorRpmAbs, 0, 0.5f);
				Idle.source.pitch = Mathf.Clamp(Idle.Pitch.GetRangeValue(this.factorRpmAbs), Idle.Pitch.Min, Idle.Pitch.Max);
				break;
			case IdleTypes.Balanced:
				Idle.source.volume = Mathf.Clamp01((1-gas*0.5f)*Idle.Volume.Max * factorRpm);
				Idle.source.pitch = Mathf.Clamp(Idle.Pitch.GetRangeValue(this.factorRpmAbs), 0, 5);
				break;
		}
    }

    void CalculateAudioBlend()
    {
        Blend.source.volume = Mathf.Clamp01(gas * (Blend.Volume.Max*factorRpm) + (Blend.Volume.Max*0.2f) * factorRpm);
        // Unlike the other engine layers, the blend pitch follows factorRpm rather than
        // factorRpmAbs.
        Blend.source.pitch = Mathf.Clamp(Blend.Pitch.GetRangeValue(this.factorRpm), 0, 5);
    }
	
    void CalculateReverseTransmission()
    {
        // Audible only in a negative gear. Volume is scaled by speed up to 18 km/h, so at 9 km/h
        // it is halved.
        ReverseTransmission.source.mute = com.Data.Gear > -1;
		if(!ReverseTransmission.source.mute){
			ReverseTransmission.source.volume = Mathf.Clamp01( (gas * (ReverseTransmission.Volume.Max * factorRpm) + (ReverseTransmission.Volume.Max * 0.2f) * factorRpm) * (Mathf.Clamp01(com.Data.VeloKmh/18f)) );
			ReverseTransmission.source.pitch = Mathf.Clamp(ReverseTransmission.Pitch.GetRangeValue(this.factorRpmAbs), 0,5);
		}
    }
	
	void CaculateAudioTurbo () {
		switch(TurboType){
			case TurboTypes.Intake:
				//calculate turbo preasure
				if(com.vInput.Throttle > 0.1f && Turbo.preasure < 1f && com.Data.Rpm > Turbo.EngageRpm){
					Turbo.preasure += Time.deltaTime * Turbo.LoadSpeed;
				}else if(Turbo.preasure > 0){
					Turbo.preasure -= (Time.deltaTime) * Turbo.LossSpeed;
				}
				//compute popoff
				if(Turbo.PopOff.enabled){
					if(!Turbo.canPopOff)
						Turbo.canPopOff = Turbo.preasure > 0.9f;
					if(Turbo.canPopOff && com.vInput.Throttle < 0.3f){
						Turbo.PopOff.source.volume = Turbo.PopOff.Volume.GetRangeValue(Turbo.preasure);
						Turbo.PopOff.source.pitch = UnityEngine.Random.Range(Turbo.PopOff.Pitch.Min, Turbo.PopOff.Pitch.Max);
						Turbo.PopOff.source.Play();
						
						Turbo.preasure = 0;
						Turbo.canPopOff = false;
					}
				}
				// The steps above can overshoot, so pressure is clamped back to 0..1 before use.
				Turbo.preasure = Mathf.Clamp01(Turbo.preasure);
				//compute base layer
				Turbo.Base.source.pitch = Turbo.Base.Pitch.GetRangeValue(Turbo.preasure * 0.75f + this.factorRpmAbs*0.25f);
				Turbo.Base.source.volume = Turbo.Base.Volume.GetRangeValue(Turbo.Base.Pitch.Convert01(Turbo.Base.source.pitch));
				break;
			
			case TurboTypes.Inject:
				// Torque is read as a share of peakRpmTorque. Pitch mixes it 65/35 with RPM, and
				// volume is scaled by throttle.
				Turbo.torque = Mathf.Clamp01( com.Data.TorqueCurrent / com.vpSource.engine.peakRpmTorque );
				Turbo.Base.source.pitch = Turbo.Base.Pitch.GetRangeValue(Turbo.torque * 0.65f + this.factorRpmAbs * 0.35f);
				Turbo.Base.source.volume = Turbo.Base.Volume.GetRangeValue((Turbo.torque * 0.5f + this.factorRpmAbs * 0.5f) * gas);
				break;
		}
	}

    void CalculateBrake()
    {
        // Brake input times absolute speed times 0.1, clamped, then scaled by Volume. Full brake
        // at Velo 5 gives 0.5 × Volume, and pitch rises with volume by up to 0.1.
        Brake.source.volume = Mathf.Clamp01((com.vInput.Brake * Mathf.Abs(com.Data.Velo)) * 0.1f) * Brake.Volume;
        Brake.source.pitch = Brake.Pitch + 0.1f * Brake.source.volume;
    }

    void CalculateAudioSplitFx()
    {
        // Gravel plays in three cases. When braking after being above 5 km/h, volume falls as
        // speed rises (4 km/h gives 0.25). When steering almost at a standstill, it follows
        // steering speed. Otherwise it fades at 0.5 per second and is stopped once silent.
        if (velo > 5)
        {
            gravelCanHappen = true;
        }

        if (gravelCanHappen && velo > 0.45f && com.vInput.Brake > 0)
        {
            if (!GravelFx.source.isPlaying)
            {
                GravelFx.source.Play();
            }
            GravelFx.source.volume = Mathf.Clamp(0.5f - velo / 16, -1, 0.5f);
            GravelFx.source.pitch = Mathf.Clamp(0.5f + velo / 5, 1.25f, 2.5f);
        }
        else if (velo < 0.5f && com.vInput.isSteering)
        {
            if (!GravelFx.source.isPlaying)
            {
                GravelFx.source.Play();
            }
            GravelFx.source.volume = GravelFx.Volume*(com.vInput.steerVelo * 10);
            GravelFx.source.pitch = Mathf.Clamp(GravelFx.Pitch + com.vInput.steerVelo, 1.25f, 2.5f);
        }
        else if (GravelFx.source.volume > 0)
        {
            GravelFx.source.volume -= Time.deltaTime * 0.5f;
            gravelCanHappen = false;
        }
        else if (GravelFx.source.isPlaying)
        {
            GravelFx.source.Stop();
        }
    }

    void CalculateAudioSkid()
    {
        Skid.source.volume = Skid.Volume.GetRangeValue(com.Data.SlipFactorCombined);
        Skid.source.pitch = Skid.Pitch.GetRangeValue(com.Data.SlipFactorCombined);
        // Muted at or below 0.06 so faint slip makes no sound.
        Skid.source.mute = Skid.source.volume <= 0.06f;
    }

    void CalculateAudioRolling()
    {
        // Both curves are evaluated at the speed in km/h.
        Rolling.source.volume = Rolling.Volume.Evaluate(com.Data.VeloKmh);
        Rolling.source.pitch = Rolling.Pitch.Evaluate(com.Data.VeloKmh);
    }

    void CalculateAxleAudioFx()
    {
		//pass two compression effects to a separate function for calculating compression values
        Suspension.avgFrontComp = com.Data.SuspensionCombinedFront;
        Suspension.avgRearComp = com.Data.SuspensionCombinedRear;
		
        //do normal calculation for front axles (push big compression update each tick [if triggered], should be only added to calculate once a second in stead on a 'per tick' base)
        if (Suspension.TriggerCompression < Suspension.avgFrontComp && !Suspension.asF.isPlaying)
        {
            Suspension.asF.volume = Suspension.Base.Volume.GetRangeValue(Suspension.compLoudness.GetRangeValue(Suspension.avgFrontComp));
            // Speed over MaxPitchSpeed picks the pitch, so 30 km/h at 60 gives 0.5.
            Suspension.asF.pitch = Suspension.Base.Pitch.GetRangeValue(com.Data.VeloKmh / Suspension.MaxPitchSpeed);
            Suspension.asF.Play();
        }
        //do normal calculation for rear axles (push big compression update each tick [if triggered], should be only added to calculate once a second in stead on a 'per tick' base)
        if (Suspension.TriggerCompression < Suspension.avgRearComp && !Suspension.asR.isPlaying)
        {
            Suspension.asR.volume = Suspension.Base.Volume.GetRangeValue(Suspension.compLoudness.GetRangeValue(Suspension.avgRearComp));
            Suspension.asR.pitch = Suspension.Base.Pitch.GetRangeValue(com.Data.VeloKmh / Suspension.MaxPitchSpeed);
            Suspension.asR.Play();
        }
    }
	
	private void computeContactAudios()
	{
		//execute contact audios
		if(com.Data.Contact){
			float impactStrength = com.Data.ImpactStrength.magnitude;
			
			//config the different contact audios
			volumeFactor = Mathf.Clamp01(impactStrength * 0.1f);
			//config contact audio 
			volumeFactor *= Mathf.Clamp01(0.3f + Mathf.Abs( Vector3.Dot(com.Data.ImpactStrength.normalized, com.Data.ImpactNormal)));

			// Crash sounds play only on the first contact frame; later frames fall through to the
			// looping scrape.
			if(!singleContactDone){
				//do contact
				if(com.Data.HitMaterial == PlasticMat){
					HitPlastic.source.volume = HitPlastic.Volume * (com.Data.VeloKmh/100);
					HitPlastic.source.pitch = HitPlastic.Pitch + UnityEngine.Random.Range(-0.35f, 0.35f);
					HitPlastic.source.Play();
				}else{
					// Above 0.9 plays CrashFast, below 0.55 plays CrashSlow, and anything between
					// plays CrashAverage. A source that is still playing is not restarted.
					if(volumeFactor > 0.9f){
						//important check - prevent audio layering!
						if(!CrashFast.source.isPlaying){
							CrashFast.source.volume = Mathf.Clamp01(volumeFactor * CrashFast.Volume);
							CrashFast.source.pitch = CrashFast.Pitch + UnityEngine.Random.Range(-0.05f, 0.05f);
							CrashFast.source.Play();
							// An impact stronger than 8 also sets com.forceStall.
							if(impactStrength > 8f)
								if(!com.forceStall)
									com.forceStall = true;
						}
					}else{
						if(volumeFactor < 0.55f){
							if(!CrashSlow.source.isPlaying){
								CrashSlow.source.volume = Mathf.Clamp01(CrashSlow.Volume + UnityEngine.Random.Range(-0.1f, 0.1f));
								CrashSlow.source.pitch = CrashSlow.Pitch + UnityEngine.Random.Range(-0.1f, 0.1f);
								CrashSlow.source.Play();
							}
						}else{
							if(!CrashAverage.source.isPlaying){
								// CrashAverage takes its volume and pitch from CrashSlow's
								// settings, not its own.
								CrashAverage.source.volume = Mathf.Clamp01(volumeFactor * 1.112f * CrashSlow.Volume);
								CrashAverage.source.pitch = CrashSlow.Pitch + UnityEngine.Random.Range(-0.1f, 0.1f);
								CrashAverage.source.Play();
							}
						}
					}
				}

				//do scrape
				if(!Scrape.source.isPlaying){
					// The first contact frame scrapes at full strength, once. Later frames divide
					// strength by 10 and loop.
					Scrape.source.volume = SetScrapeVolume(1);
					Scrape.source.loop = false;
					Scrape.source.Play();
				}
				
				//singleton contact - in stead of using modulo % on 'Time.time', use singleton to allow maximum sound spread
				singleContactDone = true;
			}else{
				//single loop
				Scrape.source.volume = SetScrapeVolume(10);
				Scrape.source.loop = true;
				if(!Scrape.source.isPlaying)
					Scrape.source.Play();
			}
		}else if(singleContactDone){
			//silence scrape and make ready for the next contact
			Scrape.source.volume = 0;
			// Clearing both makes the next contact start with a crash again.
			singleContactDone = Scrape.source.loop = false;
		}
	}
	
	/// <summary>
	/// Divides scrape strength by factor and weights it by 1 minus the absolute dot with the scrape
	/// normal. Sliding along a surface (dot 0) is loudest; pushing straight in (dot ±1) is silent.
	/// Returns 0 without contact.
	/// </summary>
	private float SetScrapeVolume(float factor){
		float strength = com.Data.ScrapeStrength.magnitude/factor;
		float normal = 0;
		if(com.Data.Contact)
			normal = (1-Mathf.Abs( Vector3.Dot(com.Data.ScrapeNormal, com.Data.ScrapeStrength.normalized)));
		
		return Mathf.Clamp01(strength * normal * Scrape.Volume);
	}

    /// <summary>
    /// A negative state plays Off and stops On and the loop. A positive state plays On and stops
    /// Off and the loop. Zero stops On and Off and plays the loop. It does nothing unless the Loop
    /// clip exists.
    /// </summary>
    public void BlinkerPlaySpecificSound(int state)
    {
        if (Blinker.enabled)
        {
            if (state < 0)
            {
				//stop on sound
				if(Blinker.On.enabled)
					if(Blinker.On.source.isPlaying)
						Blinker.On.source.Stop();
				//play off sound
				if(Blinker.Off.enabled)
					if(!Blinker.Off.source.isPlaying)
						Blinker.Off.source.Play();
				//stop loop sound
				Blinker.Loop.source.Stop();
            }
            else if (state > 0)
            {
				//play on sound
				if(Blinker.On.enabled)
					if(!Blinker.On.source.isPlaying){
						Blinker.On.source.Play();
					}
				//stop off sound
				if(Blinker.Off.enabled)
					if(Blinker.Off.source.isPlaying){
						Blinker.Off.source.Stop();
					}
				//stop loop sound
				Blinker.Loop.source.Stop();
            }else{
				//stop any on/off sounds
				if(Blinker.On.enabled)
					if(Blinker.On.source.isPlaying){
						Blinker.On.source.Stop();
					}
				if(Blinker.Off.enabled)
					if(Blinker.Off.source.isPlaying){
						Blinker.Off.source.Stop();
					}
				//and play loop sound
				if(!Blinker.Loop.source.isPlaying){
					Blinker.Loop.source.Play();
				}
			}
        }
    }
	
	/// <summary>
	/// Each overload marks data enabled only when a clip is set. It creates the source at the base
	/// volume and pitch: Min for ranged data, the curve value at 0 for curved data.
	/// </summary>
	void setupAudioData(DataSimple data, bool mute, bool loop, int pos){
		data.enabled = data.Clip != null;
        if(data.enabled)
			data.source = createSource(data.Clip, data.Volume, data.Pitch, mute, loop, pos);
	}
	
	void setupAudioData(DataRanged data, bool mute, bool loop, int pos){
		data.enabled = data.Clip != null;
        if(data.enabled)
			data.source = createSource(data.Clip, data.Volume.Min, data.Pitch.Min, mute, loop, pos);
	}
	
	void setupAudioData(DataCurved data, bool mute, bool loop, int pos){
		data.enabled = data.Clip != null;
        if(data.enabled)
			data.source = createSource(data.Clip, data.Volume.Evaluate(0), data.Pitch.Evaluate(0), mute, loop, pos);
	}

    /// <summary>
    /// Creates a child 3D source with logarithmic rolloff from 4 to 135 units and reduced doppler.
    /// Looping sources start at once, others wait for Play.
    /// </summary>
    AudioSource createSource(AudioClip clip, float volume, float pitch, bool mute, bool loop, int pos)
    {
        GameObject GO = new GameObject("vSfx_" + clip.name);
        AudioSource AS = GO.AddComponent<AudioSource>();
        GO.transform.parent = transform;
        AS.clip = clip;
        AS.mute = mute;
        AS.volume = volume;
        AS.pitch = pitch;
        AS.dopplerLevel = 0.25f;
        AS.minDistance = 4;
        AS.maxDistance = 135;
        AS.rolloffMode = AudioRolloffMode.Logarithmic;
        AS.playOnAwake = false;

        if (loop)
        {
            AS.loop = true;
            AS.Play();
        }		
		// Placed at the combined axle height. pos -1 uses the axle z, pos 1 uses the axle x, and
		// pos 0 uses 0 for local z.
		GO.transform.localPosition = new Vector3(0, com.Data.CombinedAxlePosition.y, 
			pos < 0 ? com.Data.CombinedAxlePosition.z : (pos > 0 ? com.Data.CombinedAxlePosition.x : 0));
		allSources.Add(AS);
		
		return AS;
    }
    private void SetupAxleAudioFx()
    {
        Suspension.enabled = Suspension.Base.Clip != null;
        if(Suspension.enabled){
			// An out-of-range trigger is rebuilt as 1.8 × SuspensionBase, so a base of 0.3 gives
			// 0.54. It is then kept within 0.02..0.98.
			if(Suspension.TriggerCompression < com.Data.SuspensionBase 
				|| Suspension.TriggerCompression > 0.999f){
				Debug.LogWarning("[VehicleSound]: Using auto calculated compression trigger settings! (TriggerCompression - Error[zero or smaller than base compression])");
				Suspension.TriggerCompression = com.Data.SuspensionBase + com.Data.SuspensionBase * 0.8f;
			}
			
			//ensure, prevent calculation faults (max value is 1, otherwise volume will be zero in editor prefab)
			Suspension.TriggerCompression = Mathf.Max(Mathf.Min(Suspension.TriggerCompression,0.98f),0.02f);
			// Loudness covers compression from the trigger up to 1.
			Suspension.compLoudness = new Range{ Min = Suspension.TriggerCompression, Max = 1 };
			
			//ensure division is not zero and thus can not become infinity!
			if(Suspension.MaxPitchSpeed <= 0){
				Debug.LogError("[CarSoundController]: Error - The suspensions maximum pitch at speed(km/h) can not be zero. This value is used for division!");
				Suspension.MaxPitchSpeed = 25;
			}
			
			//assing
            Suspension.avgFrontComp = Suspension.avgRearComp = com.Data.SuspensionBase;
			// The front source uses pos 1 and the rear uses pos -1, both starting silent.
			Suspension.asF = createSource(Suspension.Base.Clip, 0f, 1, false, false, 1);
			Suspension.asR = createSource(Suspension.Base.Clip, 0f, 1, false, false, -1);
		}
    }
	
	public enum IdleTypes
	{
		Classic = 0,
        Muscle = 1,
		Balanced = 2
	}
	
	public enum TurboTypes
	{
		None = 0,
        Intake = 1,
		Inject = 2
	}
	
	/// <summary>
	/// enabled and source are filled in by setupAudioData, not in the inspector.
	/// </summary>
	[Serializable]
    public class DataSimple{
		[HideInInspector]
		public bool enabled;
		[HideInInspector]
		public AudioSource source;
		
        public AudioClip Clip;
		public float Volume = 1;
		public float Pitch = 1;
    }

    [Serializable]
    public class DataRanged
    {
        [HideInInspector]
		public bool enabled;
		[HideInInspector]
		public AudioSource source;

        public AudioClip Clip;
        public Range Volume = new Range{ Min = 0.6f, Max = 1f };
        public Range Pitch = new Range{ Min = 0.8f, Max = 1.2f };
    }

    [Serializable]
    public class DataCurved
    {
        [HideInInspector]
		public bool enabled;
		[HideInInspector]
        public AudioSource source;
		public AudioClip Clip;
        public AnimationCurve Volume;
        public AnimationCurve Pitch;
    }
	
	/// <summary>
	/// preasure is kept within 0..1 and carries turbo state between frames; canPopOff latches the
	/// pop-off until it fires.
	/// </summary>
	[Serializable]
    public class TurboData
    {
        public DataRanged Base;
		[HideInInspector]
		public bool canPopOff;
		[HideInInspector]
		public float preasure;
		[HideInInspector]
		public float torque;
        public DataRanged PopOff;
		public float EngageRpm = 4000;
		public float LoadSpeed = 1f;
		public float LossSpeed = 0.3f;
    }

    [Serializable]
    public class SimpleAxleAudioFx{
        public DataRanged Base;
        public float TriggerCompression = 0.95f;
        public int MaxPitchSpeed = 60;
        [HideInInspector]
        public bool enabled;
        [HideInInspector]
        public float avgFrontComp, avgRearComp;
        [HideInInspector]
        public Range compLoudness;
        public AudioSource asF, asR;
    }

    [Serializable]
    public class BlinkAudio{
        public DataSimple On;
        public DataSimple Off;
        public DataSimple Loop;
		[HideInInspector]
        public bool enabled;
		/// <summary>
		/// Passed to com.blinkerFreq when the blinker is enabled; otherwise 1 is used.
		/// </summary>
		public float LoopGapLength = 0.34f;
		public float LoopGapBeforeTick = 0.15f;
    }
}
