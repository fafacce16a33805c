/*
 * Runs a vehicle's gameplay layer on top of a VPVehicleController. Each frame it copies engine,
 * gear, speed, RPM and torque values from the controller's data bus into a shared data object,
 * derives suspension and slip figures, reacts to stalls and swaps wheel meshes and materials by
 * camera angle. Chassis collisions record impact and scrape data and can trigger alarms, obstacle
 * hits and a short immunity window. Public methods start and stop the engine, switch to a manual
 * gearbox, couple a trailer through a CharacterJoint and time the blinker, with coroutines
 * sequencing brake release, stall blocking and immunity. Awake gathers components before Start
 * initializes data and quality-dependent materials.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Awake reads vpSource.data at once, so the controller must sit on the same GameObject.
/// </summary>
[RequireComponent(typeof(VPVehicleController))]
public class VehicleCOM : MonoBehaviour
{
	public CarName Type;
	public float Shininess = 1.0f;
	/// <summary>
	/// SetTrailer uses JointLift as the hitch anchor's local height and places the trailer's
	/// connected anchor at minus twice this value.
	/// </summary>
	public float JointLift;
	public float JointFwd;

	public VehicleInfo.WheelLodData WheelLod = new VehicleInfo.WheelLodData();
	public VehicleInfo.VehicleSharedData Data = new VehicleInfo.VehicleSharedData();

	[HideInInspector] public bool          allowCamTurn;
	[HideInInspector] public bool          allowDraw;
	[HideInInspector] public bool          switchHeadlight;
	[HideInInspector] public bool          isIgniting;
	/// <summary>
	/// True during short windows after a collision or a trailer coupling, while grandImmunity runs.
	/// </summary>
	[HideInInspector] public bool          immun;
	/// <summary>
	/// Set true by a chassis hit outside immunity; this class only ever sets it.
	/// </summary>
	[HideInInspector] public bool          damage;
	/// <summary>
	/// True once two or more wheels have been airborne for more than 2 s without a break (see
	/// StuckFailCheck).
	/// </summary>
	[HideInInspector] public bool          Stucking;
	/// <summary>
	/// Turns true only when the starter clip has finished in releaseBrakes, and Data.IsRunning
	/// requires it, so the engine reads as off while cranking.
	/// </summary>
	[HideInInspector] public bool          StarterAudioSync;
	/// <summary>
	/// Lets other code request a stall; OnEngineStall clears it only when it actually acts.
	/// </summary>
	[HideInInspector] public bool          forceStall;

	[HideInInspector] public float         allowedThrottle = 1.0f;
	[HideInInspector] public float         forceBrake;					// force brake after start engine
	/// <summary>
	/// Stays 0.5 from Awake until the first start, then 0 while running and 1 after a stop or
	/// stall.
	/// </summary>
	[HideInInspector] public float         parkBrake;
	[HideInInspector] public float         shiftBrake;
	[HideInInspector] public float         blinkerFreq = 1.0f;
	/// <summary>
	/// Yaw difference to the trailer divided by 75°, written by the TowHitchOverloaded getter.
	/// </summary>
	[HideInInspector] public float         TowHitchPressure;			
	
	[HideInInspector] public Material      CarMaterial;

	public VehicleInfo.AutoShiftModes AutoShiftMode;

	[HideInInspector] public VehicleInput  vInput;
	[HideInInspector] public VehicleSound  vSound;
	[HideInInspector] public VehicleLights vLights;
	[HideInInspector] public VehicleCamera vCamera;
	[HideInInspector] public VPVehicleController vpSource;
	[HideInInspector] public VehiclePhysics.DataBus vIO;
	[HideInInspector] public TrailerControl trailer;
	private	CharacterJoint         myJoint;
	private	VehicleInfo.BlinkModes lastBlinkMode;
	/// <summary>
	/// Seconds accumulated by StuckFailCheck while too few wheels are grounded.
	/// </summary>
	private	float                  stuckTreshold;

	void Awake()
	{
		vpSource = GetComponent<VPVehicleController>();
		vIO = vpSource.data;
		vpSource.disableContactProcessing = true;

		vInput   = GetComponent<VehicleInput>();
		vSound   = GetComponent<VehicleSound>();
		vLights  = GetComponent<VehicleLights>();
		// Searched scene-wide; Start and Update use vCamera unchecked, so the scene needs a
		// VehicleCamera.
		vCamera  = FindObjectOfType<VehicleCamera>();

		// -1 is the stopped request used by every stop path; OnEngineStall ignores stalls while it
		// is -1, so the vehicle begins stopped.
		vIO.Set( Channel.Controller, ControllerData.EngineStart, -1 );
		parkBrake = 0.5f;
	}

	void Start()
	{
		Data.Initialize( vpSource );
		WheelLod.Initialize( vpSource.axles );
		vCamera.allCarFlares = this.transform.GetComponentsInChildren<wsFlareCar>(); // for lod
		SetQualityLevel();
	}

	void Update()
	{
		updateVehicleData();
		if( Data.RegularWheels )
			updateData();

		if( vIO.Get( Channel.Vehicle, VehicleData.EngineStall ) == 1 || forceStall )
			OnEngineStall();
		if( WheelLod.isUsable )
		{
			// High detail (1) when the yaw magnitude lies between 12° and 172° outside Top view,
			// for example -90° gives 1, while 5° or Top view gives 0.
			int level = (Mathf.Abs( vCamera.yawAngle ) > 12.0f && Mathf.Abs( vCamera.yawAngle ) < 172.0f && vCamera.ViewMode != VehicleCamera.ViewModes.Top)? 1 : 0;	// center camera
			lodWheels( level );
		}
	}

	void updateVehicleData()
	{
		           // Needs both the bus flag and the starter sync, so it stays false until the
		           // start sound ends.
		           Data.IsRunning     = vIO.Get( Channel.Vehicle, VehicleData.EngineRunning ) == 1 && StarterAudioSync;
		           Data.IsShifting    = vIO.Get( Channel.Vehicle, VehicleData.GearChange )    == 1;
		           Data.Gear          = vIO.Get( Channel.Vehicle, VehicleData.Gear );
		vCamera.reverse     = Data.Gear < 0;

		Data.VeloInReverse = vIO.Get( Channel.Vehicle, VehicleData.Velocity ) < 0;
		// The bus stores values scaled by 1000: raw 25000 gives 25 m/s, and the next line turns
		// that into 90 km/h.
		Data.Velo          = Mathf.Abs( vIO.Get( Channel.Vehicle, VehicleData.Velocity )/1000.0f );
		           Data.VeloKmh    = vCamera.kmh = Data.Velo * 3.6f;
		
		Data.Rpm           = vIO.Get( Channel.Vehicle, VehicleData.EngineRpm )/1000;
		Data.RpmPosition    = Data.Rpm / Data.RpmMax;
		// Maps idle to 0 and max to 1: with idle 800, max 6000 and 3400 rpm, (3400-800)/5200 =
		// 0.5.
		Data.RpmPositionAbs = (Data.Rpm - Data.RpmIdle) / (Data.RpmMax - Data.RpmIdle);

		Data.TorqueCurrent = vIO.Get( Channel.Vehicle, VehicleData.TorqueCurrent )/1000.0f;
	}
	
	void updateData()
	{
		                    // Indices 0 and 1 are treated as front wheels and 2 and 3 as rear, so
		                    // Wheels needs at least four entries.
		                    Data.SuspensionCombinedFront = Data.Wheels[0].suspensionCompression + Data.Wheels[1].suspensionCompression;
		                    Data.SuspensionCombinedRear  = Data.Wheels[2].suspensionCompression + Data.Wheels[3].suspensionCompression;

		// Only grounded wheels add slip, but the sum is divided by the full wheel count: two
		// grounded wheels at 0.6 on a four-wheeler give 1.2/4 = 0.3.
		float totalSlip = 0.0f;
		foreach( var ws in Data.Wheels )
		{
			if( ws.grounded )
				totalSlip += ws.combinedTireSlip;
		}

		// Above 0.3 brake input a separate curve maps the average slip into 0..1.
		if( vInput.Brake > 0.3f )
		              Data.SlipFactorCombined = Data.SlipBrakeRatio.Convert01( totalSlip/vpSource.wheelState.Length );
		else          Data.SlipFactorCombined = Data.SlipRatio     .Convert01( totalSlip/vpSource.wheelState.Length );
		// Runs only under RegularWheels, since it indexes four wheels.
		StuckFailCheck();
	}

	void OnCollisionEnter( Collision cInfo )
	{
		// Only the first contact is read, and only when it touches the collider tagged ChassisTag.
		if( cInfo.contacts.Length > 0 && cInfo.contacts[0].thisCollider.tag == "ChassisTag" )
		{
			Data.HitCollider = cInfo.contacts[0].otherCollider;
			// Wheel colliders change the hit collider but keep the previous hit material.
			if( cInfo.contacts[0].otherCollider.tag != "WheelTag" )
				Data.HitMaterial = cInfo.contacts[0].otherCollider.sharedMaterial;
			
			Data.ImpactStrength = cInfo.relativeVelocity;
			Data.ImpactNormal   = cInfo.contacts[0].normal;
			Data.Contact        = true;


			// Colliders on layer 8 still fill in impact data but skip alarms, obstacle hits and
			// damage.
			if( cInfo.contacts[0].otherCollider.gameObject.layer != 8 )
			{
				if( cInfo.contacts[0].otherCollider.transform.parent &&
					cInfo.contacts[0].otherCollider.transform.parent.tag == "NpcStatic" )
				{
					NpcStatic ns = cInfo.contacts[0].otherCollider.transform.parent.GetComponent<NpcStatic>();
					ns.DoAlarmNow();
				}
				if( cInfo.contacts[0].otherCollider.tag == "Obstacle" )
				{
					// The ObstacleControl is read from the obstacle's parent, so tagged obstacles
					// need a parent carrying it.
					ObstacleControl oc = cInfo.contacts[0].otherCollider.transform.parent.GetComponent<ObstacleControl>();
					oc.beHitted();
				}
				if( !immun )
				{
					// grandImmunity clears immun after 0.4 s; hits inside that window neither set
					// damage nor start another timer.
					damage = immun = true;
					StartCoroutine( grandImmunity( 0.4f ) );
				}
			}
		}
	}

	void OnCollisionStay( Collision cInfo )
	{
		// Updates scrape data only after OnCollisionEnter has set Contact; a stay event whose
		// first contact is not the chassis clears all contact data.
		if( Data.Contact && cInfo.contacts.Length > 0 && cInfo.contacts[0].thisCollider.tag == "ChassisTag" )
		{
			Data.HitCollider = cInfo.contacts[0].otherCollider;
			if( cInfo.contacts[0].otherCollider.tag != "WheelTag" )
				Data.HitMaterial = cInfo.contacts[0].otherCollider.sharedMaterial;

			Data.ScrapeStrength = cInfo.relativeVelocity;
			Data.ScrapeNormal   = cInfo.contacts[0].normal;
		}
		else if( Data.Contact )
		{
			Data.Contact        = false;
			Data.HitCollider    = null;
			Data.HitMaterial    = null;
			Data.ScrapeStrength = Data.ScrapeNormal = Data.ImpactStrength = Data.ImpactNormal = Vector3.zero;
		}
	}

	// =================================================================================
	// engine controls
	// =================================================================================

	public void StartEngine()
	{
		// Acts as a toggle: it starts a stopped engine and stops a running one.
		if( !Data.IsRunning )
		{
			// For 4 s OnEngineStall ignores stalls; a press during that window starts no second
			// timer.
			if( !isIgniting )
				StartCoroutine( blockStall( 4.0f ) );
			
			vIO.Set( Channel.Controller, ControllerData.EngineStart, 1 );
			if( vSound && vSound.StartEngine.enabled )
			{
				vSound.StartEngine.source.Play();
				// With a 2 s clip and StartBlendFactor 0.5, forceBrake holds for 1 s, the exhaust
				// starts at 1 s and StarterAudioSync turns true at 2 s.
				StartCoroutine( releaseBrakes( vSound.StartEngine.source.clip.length * vSound.StartBlendFactor,
											   vSound.StartEngine.source.clip.length ) );
			}
			else
				StartCoroutine( releaseBrakes( 0.0f, 0.0f ) );
			if( vLights )
			{
				if( vLights.HeadlightMode == VehicleLights.HeadlightModes.FixedByAngle ||
					vLights.HeadlightMode == VehicleLights.HeadlightModes.SwitchableDefaultOn )
					switchHeadlight = true;
			}
			// These take effect at once, while StarterAudioSync still holds Data.IsRunning false
			// until the starter sound finishes.
			AutoShiftMode   = VehicleInfo.AutoShiftModes.Drive;
			allowedThrottle = 1.0f;
			parkBrake       = 0.0f;
		}
		else
		{
			if( vLights )
			{
				if( vLights.HeadlightMode == VehicleLights.HeadlightModes.FixedByAngle ||
					vLights.HeadlightMode == VehicleLights.HeadlightModes.SwitchableDefaultOn )
					switchHeadlight = false;
			}
			
			if( vSound && vSound.StopEngine.enabled )
				vSound.StopEngine.source.Play();

			setExhaust( false );
			vIO.Set( Channel.Controller, ControllerData.EngineStart, -1 );
			allowedThrottle = 0.0f;
			parkBrake       = 1.0f;
			AutoShiftMode   = VehicleInfo.AutoShiftModes.Park;

			// Clearing the sync makes Data.IsRunning false on the next Update, whatever the bus
			// reports.
			StarterAudioSync = false;
			checkStarterButton();
		}
	}

	/// <summary>
	/// Without start audio both waits are zero, yet each WaitForSeconds still yields at least one
	/// frame.
	/// </summary>
	IEnumerator releaseBrakes( float span, float total )
	{
		parkBrake  = 0.0f;
		forceBrake = 1.0f;
		yield return new WaitForSeconds( span );

		setExhaust( true );
		forceBrake = 0.0f;
		yield return new WaitForSeconds( total - span );

		StarterAudioSync = true;
	}

	IEnumerator blockStall( float span )
	{
		isIgniting = true;
		yield return new WaitForSeconds( span );
		isIgniting = false;
	}

	void OnEngineStall()
	{
		// Skipped during ignition or when the engine-start request is already -1; forceStall then
		// stays set, so a stall requested during ignition fires once blockStall ends.
		if( !isIgniting && vIO.Get( Channel.Controller, ControllerData.EngineStart ) > -1 )
		{
			if( vLights )
			{
				if( vLights.HeadlightMode == VehicleLights.HeadlightModes.FixedByAngle ||
					vLights.HeadlightMode == VehicleLights.HeadlightModes.SwitchableDefaultOn )
					switchHeadlight = false;
			}

			if( vSound && vSound.StopEngine.enabled )
				vSound.StopEngine.source.Play();

			setExhaust( false );
			vIO.Set( Channel.Controller, ControllerData.EngineStart, -1 );
			// A one-off velocity jolt upward and backward, applied at a point built by adding the
			// axle offsets to the world position components.
			rigidbody.AddForceAtPosition
			(
				transform.up*0.085f + -transform.forward*0.2f,
				new Vector3( transform.position.x, transform.position.y+Data.CombinedAxlePosition.y, transform.position.z+Data.CombinedAxlePosition.x ),
				ForceMode.VelocityChange
			);
			allowedThrottle  = 0.0f;
			parkBrake        = 1.0f;
			AutoShiftMode    = VehicleInfo.AutoShiftModes.Park;
			
			StarterAudioSync = false;
			forceStall       = false;
			checkStarterButton();
		}
	}

	void checkStarterButton()
	{
		// Spawns a starter button only if none exists and the mission is not done; with no
		// GamePlayControl present it always spawns.
		if( !FindObjectOfType<VehicleStarterButton>() )
		{
			bool spawn = true;
			if( FindObjectOfType<GamePlayControl>() )
				spawn = !FindObjectOfType<GamePlayControl>().missionDone;
			if( spawn )
				Instantiate( Resources.Load( "Effects/vehicleStarter" ), Vector3.zero, Quaternion.identity );
		}
	}

	// =================================================================================
	// transmission controls
	// =================================================================================

	public void MakeTCCapable()
	{
		vpSource.gearbox.type            = VehiclePhysics.Gearbox.Type.Manual;
		vpSource.gearbox.autoShift       = false;
		vpSource.gearbox.allowParkInManual = false;
		// vIO is set only in Awake, hence the null check before selecting first gear.
		if( vIO != null )
			vIO.Set( Channel.Controller, ControllerData.Gear, 1 );
	}

	// =================================================================================
	// tow hitch controls
	// =================================================================================

	public bool TowHitchOverloaded
	{
		get
		{
			if( trailer )
			{
				// DeltaAngle gives the shortest yaw difference: trailer at 350° and car at 20°
				// give 30°, so the pressure is 0.4, and 75° or more reports overloaded.
				TowHitchPressure = Mathf.Abs( Mathf.DeltaAngle( trailer.transform.eulerAngles.y, transform.eulerAngles.y ) )/75.0f;
				return TowHitchPressure >= 1.0f;
			}
			else
				return false;
		}
	}
	
	public void SetTrailer( bool connect )
	{
		// Looks up the scene's TrailerControl once, on first use.
		if( !trailer )
			trailer = FindObjectOfType<TrailerControl>();
		
		if( connect && trailer && !trailer.mounted )
		{
			// The 1.4 s immunity keeps collisions while coupling from setting damage.
			StartCoroutine( grandImmunity( 1.4f ) );
			myJoint = gameObject.AddComponent<CharacterJoint>();
			myJoint.connectedBody = trailer.rigidbody;
			myJoint.anchor        = new Vector3( 0.0f, JointLift, JointFwd );
			myJoint.axis          = Vector3.right;
			myJoint.autoConfigureConnectedAnchor = false;
			myJoint.connectedAnchor = new Vector3( 0.0f, -(JointLift*2.0f), trailer.JointOffset );
			myJoint.swingAxis     = new Vector3( 0.0f, 1.0f, 0.0f );	// y-Axis
			// Twist is limited to ±25°, swing about the y swing axis to 85° and the second swing
			// to 10°, so the 75° overload point comes before the joint limit.
			myJoint.lowTwistLimit      = new SoftJointLimit { limit=-25.0f, bounciness=0.0f, spring=0.0f, damper=0.0f };
			myJoint.highTwistLimit     = new SoftJointLimit { limit=25.0f,  bounciness=0.0f, spring=0.0f, damper=0.0f };
			myJoint.swing1Limit        = new SoftJointLimit { limit=85.0f,  bounciness=0.0f, spring=0.0f, damper=0.0f };
			myJoint.swing2Limit        = new SoftJointLimit { limit=10.0f,  bounciness=0.0f, spring=0.0f, damper=0.0f };
			// The joint never breaks on its own; only SetTrailer(false) removes it.
			myJoint.breakForce = myJoint.breakTorque = Mathf.Infinity;
			myJoint.enableCollision = false;

			vCamera.SetViewData( trailer.transform );
			trailer.mounted = true;
		}
		else if( trailer && trailer.mounted )
		{
			if( myJoint )
				Destroy( myJoint );
			
			vCamera.SetViewData( null );
			trailer.mounted = false;
		}
	}
	private void debugTestTrailers()
	{
		if( Input.GetKeyUp(KeyCode.L) && trailer )
		{
			SetTrailer( !trailer.mounted );
		}
	}

	// =================================================================================
	// lighting controls
	// =================================================================================

	public bool BlinkerSwapper { get; private set; }
	/// <summary>
	/// The blinker coroutine starts only on a change from Off to another mode; switching between
	/// non-Off modes keeps the running one.
	/// </summary>
	public VehicleInfo.BlinkModes BlinkMode
	{
		get	{ return lastBlinkMode; }
		set
		{
			if( value != lastBlinkMode )
			{
				if( value != VehicleInfo.BlinkModes.Off && lastBlinkMode == VehicleInfo.BlinkModes.Off )
					StartCoroutine( swapFrequenceBaseState() );
				lastBlinkMode = value;
			}
		}
	}

	/// <summary>
	/// Plays sound 1 until it ends, then sound 0 and the loop gap, before the timed toggling
	/// starts; without sound it waits blinkerFreq instead.
	/// </summary>
	IEnumerator swapFrequenceBaseState()
	{
		if( vSound )
		{
			vSound.BlinkerPlaySpecificSound( 1 );
			while( vSound.Blinker.On.enabled && vSound.Blinker.On.source.isPlaying )
				yield return new WaitForEndOfFrame();
			vSound.BlinkerPlaySpecificSound( 0 );
			yield return new WaitForSeconds( vSound.Blinker.LoopGapBeforeTick );
		}
		else
			yield return new WaitForSeconds( blinkerFreq );

		float timer = 0.0f;
		float toff  = Time.unscaledTime;
		// A full period is twice blinkerFreq: with blinkerFreq 1, BlinkerSwapper is false for 1 s
		// and true for the next second, on unscaled time so a paused timeScale keeps blinking.
		float freq  = blinkerFreq*2.0f;
		while( lastBlinkMode != VehicleInfo.BlinkModes.Off )
		{
			timer = Time.unscaledTime - toff;
			BlinkerSwapper = timer > freq*0.5f;

			if( timer > freq )
				toff = Time.unscaledTime;
			yield return new WaitForEndOfFrame();
		}

		if( vSound ) vSound.BlinkerPlaySpecificSound( -1 );
		BlinkerSwapper = false;
	}

	// =================================================================================
	// other controls
	// =================================================================================

	IEnumerator grandImmunity( float duration )
	{
		immun = true;
		yield return new WaitForSeconds( duration );
		immun = false;
	}

	void lodWheels( int lvl )
	{
		// Acts only on a level change; 0 loads the Lo meshes and materials, 1 the Hi ones.
		// RightWheels is indexed with LeftWheels' length, so it must be at least as long.
		if( lvl != WheelLod.Level )
		{
			if( lvl == 0 )
			{
				for( int k=0, kount=WheelLod.LeftWheels.Length; k<kount; k++ )
				{
					if( WheelLod.canLodMesh )
					{
						WheelLod.LeftWheels [k].mesh = WheelLod.ModelLeftLo;
						WheelLod.RightWheels[k].mesh = WheelLod.ModelRightLo;
					}
					if( WheelLod.canLodMaterial )
					{
						Renderer rend = WheelLod.LeftWheels[k].gameObject.renderer;
						Material mtrl = WheelLod.MaterialLo;
						WheelLod.RightWheels[k].gameObject.renderer.sharedMaterial = mtrl;
						rend.sharedMaterial = mtrl;
						if( WheelLod.hasCaliper )
							foreach( Renderer caliper in WheelLod.Calipers )
								caliper.sharedMaterial = WheelLod.MaterialLo;
					}
				}
				WheelLod.Level = 0;
			}
			else if( lvl == 1 )
			{
				for( int k=0, kount=WheelLod.LeftWheels.Length; k<kount; k++ )
				{
					if( WheelLod.canLodMesh )
					{
						WheelLod.LeftWheels [k].mesh = WheelLod.ModelLeftHi;
						WheelLod.RightWheels[k].mesh = WheelLod.ModelRightHi;
					}
					if( WheelLod.canLodMaterial )
					{
						Renderer rend = WheelLod.LeftWheels[k].gameObject.renderer;
						Material mtrl = WheelLod.MaterialHi;
						WheelLod.RightWheels[k].gameObject.renderer.sharedMaterial = mtrl;
						rend.sharedMaterial = mtrl;
						if( WheelLod.hasCaliper )
							foreach( Renderer caliper in WheelLod.Calipers )
								caliper.sharedMaterial = WheelLod.MaterialHi;
					}
				}
				WheelLod.Level = 1;
			}
		}
	}

	void StuckFailCheck()
	{
		// True when any two or more of the four wheels are airborne, for example wheels 1 and 3
		// match the second clause.
		if( (!Data.Wheels[0].grounded && (!Data.Wheels[1].grounded || !Data.Wheels[2].grounded || !Data.Wheels[3].grounded)) ||
			(!Data.Wheels[1].grounded && (!Data.Wheels[2].grounded || !Data.Wheels[3].grounded)) ||
			(!Data.Wheels[2].grounded && !Data.Wheels[3].grounded) )
			stuckTreshold += Time.deltaTime;
		else
			stuckTreshold = 0.0f;
		// Needs more than 2 s in a row; a single frame with three grounded wheels resets the
		// count.
		Stucking = stuckTreshold > 2.0f;
	}

	void setExhaust( bool state )
	{
		if( GetComponent<VehicleExhaust>() )
			GetComponent<VehicleExhaust>().State( state );
	}

	public void startCamCorrection( float neutralize )
	{
		if( GetComponent<VehicleCameraSetup>() )
			GetComponent<VehicleCameraSetup>().StartCorrection( neutralize );
	}

	void SetQualityLevel()
	{
		if( gSys.Settings.Quality != QualityStage.Low )
		{
			// Above Low quality a volume effect is parented to the car 1.545 units above its
			// origin.
			GameObject vfx      = Instantiate( Resources.Load<GameObject>("Effects/volumeFx")) as GameObject;
			       vfx.transform.parent = transform;
			       vfx.transform.localPosition = new Vector3( 0.0f, 1.545f, 0.0f );
			       vfx.transform.localRotation = Quaternion.identity;
		}
		if( gSys.Settings.Quality == QualityStage.Low && GetComponent<VehicleExhaust>() )
			Destroy( GetComponent<VehicleExhaust>() );

		// On Low and Medium this getter also replaces the Body renderer's material.
		CarMaterial = getCarMaterial;
		if( WheelLod.isUsable )
		{
			for( int k=0, kount=WheelLod.LeftWheels.Length; k<kount; k++ )
			{
				if( WheelLod.canLodMesh &&  gSys.Settings.Quality == QualityStage.Low )
				{
					WheelLod.LeftWheels [k].mesh = WheelLod.ModelLeftLo;
					WheelLod.RightWheels[k].mesh = WheelLod.ModelRightLo;
				}
				Renderer rend = WheelLod.LeftWheels[k].gameObject.renderer;
				Material mtrl = getWheelMaterial;
				WheelLod.RightWheels[k].gameObject.renderer.sharedMaterial = mtrl;
				rend.sharedMaterial = mtrl;
			}
			// Calipers copy whatever material the first left wheel ended up with.
			if( WheelLod.hasCaliper )
				foreach( Renderer caliper in WheelLod.Calipers )
					caliper.sharedMaterial = WheelLod.LeftWheels[0].gameObject.renderer.sharedMaterial;
			// Low quality disables wheel LOD, so Update stops swapping and the low meshes stay in
			// place.
			if( gSys.Settings.Quality == QualityStage.Low )
				WheelLod.Disable();
		}
	}

	Material getCarMaterial
	{
		get
		{
			// Needs a direct child named Body with a renderer.
			Material orig = transform.FindChild("Body").renderer.sharedMaterial;
			switch( gSys.Settings.Quality )
			{
				default:
					return orig;

				case QualityStage.Low:
				case QualityStage.Medium:
					// The loaded asset itself is modified, so the textures set on it are shared by
					// every renderer using that material.
					Material lowMat = Resources.Load<Material>("Player/_lowChassisMat");

					lowMat.SetTexture( "_MainTex", orig.GetTexture( "_MainTex" ) );
					lowMat.SetTexture( "_Cube",    orig.GetTexture( "_Cube" ) );
					transform.FindChild("Body").renderer.sharedMaterial = lowMat;
					return lowMat;
			}
		}
	}

	Material getWheelMaterial
	{
		get
		{
			// Unlike getCarMaterial this assigns nothing; SetQualityLevel applies the result to
			// the wheels.
			Material orig = WheelLod.LeftWheels[0].gameObject.renderer.sharedMaterial;
			switch( gSys.Settings.Quality )
			{
				default:
					return orig;

				case QualityStage.Low:
				case QualityStage.Medium:
					Material lowMat = Resources.Load<Material>("Player/_lowWheelMat");

					lowMat.SetTexture( "_MainTex", orig.GetTexture( "_MainTex" ) );
					lowMat.SetTexture( "_Cube",    orig.GetTexture( "_Cube" ) );
					return lowMat;
			}
		}
	}
}
