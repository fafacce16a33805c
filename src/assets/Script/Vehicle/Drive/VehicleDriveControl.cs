/*
 * Runs a vehicle's automatic gearbox, throttle limit and clutch by writing inputs into the
 * VehicleCOM on the same object. While the engine runs, Update first takes the active shift
 * thresholds and allowed throttle from the per-gear power-regulation table. automaticShifting then
 * compares rpm and speed with those thresholds and requests shifts through doShiftNow, which
 * starts a timed lock that later checks wait out. The auto clutch runs after that, whether or not
 * the engine runs. Start caches the VehicleCOM, the table's last index and the first thresholds,
 * and the debug properties read the same state.
 */
using UnityEngine;

/// <summary>
/// VehicleDriveControl.
/// Controlling vehicle drive features like Power-Rationing, Intelligent-Shifting, Clutch-/Torqueconvertermanipulation
/// </summary>

[RequireComponent(typeof(VehicleCOM))]
public class VehicleDriveControl : MonoBehaviour 
{
	//
	//	[Properties]
	//
	
	// Use auto clutch functions 
	[Tooltip("Automatically en- & disengage the clutch (allows to idle while gear is engaged)")]
	public bool AutoClutch = false;
	
	// Use auto shift functions
	[Tooltip("Shift automatically over all gears. (Auto-Brake while switching forward and reverse)")]
	public bool AutoShift = false;
	
	// Shifting RPMs
	[Tooltip ("Set the shifting revs when driving regular.")]
	public Range AutoShiftRevs = new Range{Min = 1800f, Max = 4500f};
	
	/// <summary>
	/// Used only in Drive when PowerRegulation is Off, the gear is above 1 and the steer input
	/// exceeds 0.5 either way.
	/// </summary>
	[Tooltip ("Set the shifting revs while the engine needs maximum power(e.g. full turning maneuver, hard slopes or towing heavy trailer). This prevent from shift up/down cycling due the engine power is 'for short' to low to complete the shifting process.")]
	public Range AutoShiftRevsMax = new Range{Min = 1200f, Max = 5250f};
	/// <summary>
	/// Thresholds in effect: seeded in Start, then rewritten by power regulation or by the
	/// wider-window pick in automaticShifting.
	/// </summary>
	private Range shiftRevs;
	
	// Delay shifting
	private float blockShiftTime = 0f;
	/// <summary>
	/// Lock length in seconds: Start seeds 1.5 × GearChangeTime, and each doShiftNow call resets
	/// it.
	/// </summary>
	private float blockShiftSpan = 0.0f;
	/// <summary>
	/// Time.time at which the current shift lock began.
	/// </summary>
	private float blockShiftTOff = 0f;
	
	// True if auto clutch is being kept down
	private bool autoClutchEngaged = false;
	
	// [Allow] true if shifting in general is allowed.
	private bool blockShift = false;
	
	// Use regulation of power output of engine
	public PowerRegulationData PowerRegulation;

	// VehicleCOM
	private VehicleCOM com;

		 
	private void Start()
	{
		// General
		com = GetComponent<VehicleCOM>();
		
		// Klick setting or use defaults!
		if(this.PowerRegulation.Mode != PowerRegulationData.Modes.Off) {
			com.MakeTCCapable();
			// Last valid index of Forward, which Update checks before indexing; an empty array
			// gives -1, so no forward gear uses the table.
			PowerRegulation.fwdLength = PowerRegulation.Forward.Length - 1;
		} 

		// Set diverging startup values
		shiftRevs = AutoShiftRevs;
		blockShiftSpan = com.Data.GearChangeTime * 1.5f;
	}

	//
	//	[Logic]
	//
	
	// Level [UPDATE]: Processing all data which needed for shifting and clutch
	private void Update()
	{
		if(com.Data.IsRunning) {
			// Power Regulation
			int regGear = com.Data.Gear - 1;
			
			// Maps gear to table slot: Gear -1 gives -2 (Reverse), 0 gives -1 (Neutral), and Gear
			// n uses Forward[n-1], so Gear 3 reads Forward[2]. Off has no case, so neither
			// shiftRevs nor allowedThrottle is changed here.
			switch(PowerRegulation.Mode) {
				case PowerRegulationData.Modes.Full:
					if(regGear == -2) {
						com.allowedThrottle = PowerRegulation.Reverse.accelCurve.Evaluate(com.Data.RpmPositionAbs);
					} else if(regGear == -1) {
						com.allowedThrottle = PowerRegulation.Neutral.accelCurve.Evaluate(com.Data.RpmPositionAbs);
					} else if(regGear <= PowerRegulation.fwdLength) {
						shiftRevs.Max = PowerRegulation.Forward[regGear].shiftUpRpm;
						shiftRevs.Min = PowerRegulation.Forward[regGear].shiftDownRpm;
						com.allowedThrottle = PowerRegulation.Forward[regGear].accelCurve.Evaluate(com.Data.RpmPositionAbs);
					} else {
						shiftRevs.Max = AutoShiftRevs.Max;
						shiftRevs.Min = AutoShiftRevs.Min;
						com.allowedThrottle = 1f;
					}
				break;
				// Only reverse still caps the throttle; Neutral falls to the else branch and gets
				// AutoShiftRevs.
				case PowerRegulationData.Modes.ShiftingOnly:
					if(regGear == -2) {
						com.allowedThrottle = PowerRegulation.Reverse.accelCurve.Evaluate(com.Data.RpmPositionAbs);
					} else if(regGear >= 0 && regGear <= PowerRegulation.fwdLength) {
						shiftRevs.Max = PowerRegulation.Forward[regGear].shiftUpRpm;
						shiftRevs.Min = PowerRegulation.Forward[regGear].shiftDownRpm;
					} else {
						shiftRevs.Max = AutoShiftRevs.Max;
						shiftRevs.Min = AutoShiftRevs.Min;
					}
				break;
			}
		
			// Intelligent gear shifting
			if(AutoShift) automaticShifting();
		}
		
		if(this.AutoClutch) {
			// Releasing the clutch! Vehicle is low and gas is low while switching gears!!!
			if(com.Data.VeloKmh < 10f && com.vInput.Throttle <= 0.05f) {
				// Below 10 km/h with throttle at most 0.05, the clutch input is held at 10000 on
				// every frame.
				com.vIO.Set(Channel.Input,InputData.Clutch,10000);
				autoClutchEngaged = true;
			} else { 				
				if(autoClutchEngaged) {
					// Zero is written once, and only after this code pressed the clutch, so other
					// writes to that input are not overwritten on each frame.
					com.vIO.Set(Channel.Input,InputData.Clutch,0);
					autoClutchEngaged = false;
				}
			}
		}

	}
	
	// Process shifting automatically 
	private void automaticShifting()
	{
		// Toolset
		switch(com.AutoShiftMode) {
			// DRIVE
			case VehicleInfo.AutoShiftModes.Drive:
				// Reset shift brake
				if(com.Data.VeloInReverse && com.Data.VeloKmh > 1f && com.Data.Gear <= 0) {
					// Brakes while rolling backwards faster than 1 km/h in reverse or neutral; no
					// shifting happens until that ends.
					com.shiftBrake = 1f;
				} else { 
					// While the lock holds, the frame only re-tests elapsed time against
					// blockShiftSpan, so shifting resumes on the frame after it expires.
					com.shiftBrake = 0f;
					
					// Block shifting
					if(blockShift)
						blockShift = (Time.time - blockShiftTOff) < blockShiftSpan;
					else {
						// Allow more shifting revs
						if(this.PowerRegulation.Mode == PowerRegulationData.Modes.Off)
							shiftRevs = (com.Data.Gear > 1 && Mathf.Abs(com.vInput.Steer) > 0.5f)?AutoShiftRevsMax:AutoShiftRevs;
							
						// Force first gear if v < 10km/h
						if((com.Data.VeloKmh < 10f && com.Data.Gear > 2) || com.Data.VeloKmh < 1f && com.Data.Gear < 1) {
							// At most one request per frame, with force-first checked before up
							// and down. It fires below 10 km/h in third gear or higher, or below 1
							// km/h in neutral or reverse, with a short 0.1 lock multiplier.
							doShiftNow(0,0.1f);	
						// Engine hit max rpms
						} else if(com.Data.Rpm > shiftRevs.Max && com.Data.Gear + 1 <= com.Data.GearsFwdTotal) {
							// With 1800–4500, third gear at 4600 rpm shifts up if a fourth forward
							// gear exists.
							doShiftNow(1);
						// Engine hit min rpms
						} else if(com.Data.Rpm < shiftRevs.Min && com.Data.Gear - 1 >= 1) {
							// First gear is never shifted down here.
							doShiftNow(-1);
						}
					}
				}
				
			break;
			// REVERSE
			case VehicleInfo.AutoShiftModes.Reverse:
				// Reset shift brake
				if(!com.Data.VeloInReverse && com.Data.VeloKmh > 1f && com.Data.Gear >= 0) {
					// Brakes while still rolling forward faster than 1 km/h in neutral or a
					// forward gear.
					com.shiftBrake = 1f;
				} else if (com.Data.Gear > -1) {
					// Selects gear -1 directly and starts no new lock. Once in reverse neither
					// branch runs, so shiftBrake keeps its last value.
					com.shiftBrake = 0f;

					// Block shifting
					if(blockShift)
						blockShift = (Time.time - blockShiftTOff) < blockShiftSpan;
					else {
						// Set shift
						com.vIO.Set(Channel.Input,InputData.ManualGear,-1);
					}
					
				}
			break;
			// PARK
			case VehicleInfo.AutoShiftModes.Park:
				
				// Brakes while moving, then keeps braking and selects gear 0. Nothing here resets
				// shiftBrake to 0.
				if(com.Data.VeloKmh > 0.05f) {
					com.shiftBrake = 1f;
				} else { 
					if(com.Data.Gear != 0) {
						com.shiftBrake = 1f;
					
						// Block shifting
						if(blockShift)
							blockShift = (Time.time - blockShiftTOff) < blockShiftSpan;
						else {
							// Set shift
							com.vIO.Set(Channel.Input,InputData.ManualGear,0);
						}
					}
				}
			break;	
		}
		
	}

	// Set shifting now!
    private void doShiftNow(int dir, float blockTimeMultiplier = 0.4f)
    {
		// Up and down requests are skipped while a shift is in progress, but force-first is always
		// written.
		if(dir < 0)
		{
			if(!com.Data.IsShifting)
				com.vIO.Set(Channel.Input,InputData.GearShift,-1);	// set gear DOWN
		} else if(dir > 0) {
			if(!com.Data.IsShifting)
				com.vIO.Set(Channel.Input,InputData.GearShift,1);		// set gear UP
		} else {
			com.vIO.Set(Channel.Input,InputData.ManualGear,1);			// Force first
		}
		
		// Block shift
		blockShiftSpan = com.Data.GearChangeTime * (1 + blockTimeMultiplier);
		blockShift = true;
		blockShiftTOff = Time.time;
    }
	
	// Debug informations drive system
	public string debugLineIntelliShift
    {
        get 
        {  
			if(AutoShift)
            	return "[IntelliShift]: Direction(Mode: "+com.AutoShiftMode+") GearShift("+((com.Data.Rpm > shiftRevs.Max && com.Data.Gear + 1 <= com.Data.GearsFwdTotal)?"UP":((com.Data.Rpm < shiftRevs.Min && com.Data.Gear - 1 >= 1)?"DOWN":((com.Data.VeloKmh < 10f && com.Data.Gear > 2)?"FORCE FIRST":"NO CHANGES"))) + ") ShiftLock("+(blockShift?(Time.unscaledTime - blockShiftTOff).ToString("n2")+"/"+blockShiftSpan.ToString("n2"):"0.00")+") AntiCycle("+((com.Data.Gear > 1 && Mathf.Abs(com.vInput.Steer) > 0.5f && com.Data.RpmPosition < 0.93f))+")";
        	else
				return "[IntelliShift]: DISABLED!";
		}
	}
	
	public string debugLinePowerRegulation
    {
        get 
        {  
			if(PowerRegulation.Mode == PowerRegulationData.Modes.Full)
            	return "[PowerRegulation]: Throttle Applied/Allowed["+com.vInput.Throttle.ToString("n2")+"/"+com.allowedThrottle.ToString("n2") +"] ShiftDown["+ shiftRevs.Min + "] ShiftUp["+ shiftRevs.Max + "] RpmPos["+ com.Data.RpmPosition.ToString("n2") +"] RpmPosAbs["+ com.Data.RpmPositionAbs.ToString("n2") + "]";
			else if (PowerRegulation.Mode == PowerRegulationData.Modes.ShiftingOnly)
				return "[PowerRegulation]: ShiftDown["+ shiftRevs.Min + "] ShiftUp["+ shiftRevs.Max + "]";
			else
				return "[PowerRegulation]: DISABLED!";
		}
	}
	
	public string debugLineAutoClutch
    {
        get 
        {  
			// A ClutchLock value below 500 is shown as Engaged.
			if(AutoClutch)
            	return "[AutoClutch]: " + ((com.vIO.Get(Channel.Vehicle,VehicleData.ClutchLock) < 500)?"Engaged":"Disengaged") + " (LockRatio: "+Mathf.Clamp01((float)(com.vIO.Get(Channel.Vehicle,VehicleData.ClutchLock) / 1000)).ToString("n2")+")";
        	else
				return "[AutoClutch]: DISABLED!";
		}
	}
	
	// Edit-Mode Script
	void OnDrawGizmosSelected()
	{
		// Fill-In
		if(PowerRegulation.AutoFillIn) {
			// Load presets
			PowerRegulation.Reverse = getPresetData(0);
			PowerRegulation.Neutral = getPresetData(1);
			
			// Get used gears
			int fwds = GetComponent<VPVehicleController>() ? GetComponent<VPVehicleController>().gearbox.forwardGearRatios.Length : PowerRegulation.Forward.Length;
			// Sized from the VPVehicleController gearbox's forward ratios when present, otherwise
			// from the current length; existing entries are replaced.
			PowerRegulation.Forward = new VehicleInfo.GearData[fwds];
			
			for(int i=0; i<fwds; i++) PowerRegulation.Forward[i] = getPresetData(2); 
			
			// Clearing the flag makes the fill-in run once, so later inspector edits survive.
			PowerRegulation.AutoFillIn = false;
		}
		
		// Control auto shifting revs
		if(AutoShift) {
			// Precept error
			if(AutoShiftRevs.Min < 100f || AutoShiftRevs.Max < 100f) {
				// Values below 100 rpm count as unset and are taken from the forward preset. For
				// example, Min 1800 with Max 0 keeps 1800 and takes the preset up-rpm as Max.
				VehicleInfo.GearData gd = getPresetData(2);

				if(AutoShiftRevs.Min < 100f && AutoShiftRevs.Max < 100f) {
					AutoShiftRevs = new Range{Min = gd.shiftDownRpm, Max = gd.shiftUpRpm};
				} else if(AutoShiftRevs.Min > AutoShiftRevs.Max) {
					AutoShiftRevs = new Range{Min = AutoShiftRevs.Min, Max = gd.shiftUpRpm};
				} else if(AutoShiftRevs.Min < 100f){
					AutoShiftRevs = new Range{Min = gd.shiftDownRpm, Max = AutoShiftRevs.Max};
				} else if(AutoShiftRevs.Max < 100f) {
					AutoShiftRevs = new Range{Min = AutoShiftRevs.Min, Max = gd.shiftUpRpm};
				}
			}
		}
	}
	
	// Internal useage
	private VehicleInfo.GearData getPresetData(int gear) {
		// The reverse curve falls from 1 at rpm position 0 to 0 at position 1, so the reverse
		// throttle cap shrinks as revs rise. Neutral and forward presets use a flat curve of 1.
		if(gear == 0)
			return new VehicleInfo.GearData{shiftDownRpm = 2500f, shiftUpRpm = 5000f, accelCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(0.2f, 0.8f, -3.0f, -3.0f), new Keyframe(1f, 0f) })};
		else if(gear == 1)
			return new VehicleInfo.GearData{shiftDownRpm = 2500f, shiftUpRpm = 5000f, accelCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f) })};
		else {
			// Forward thresholds come from the engine when a VPVehicleController is present,
			// otherwise they are fixed at 1250 and 3800.
			if(GetComponent<VPVehicleController>()) 
				return new VehicleInfo.GearData{shiftDownRpm = getShiftRPM(GetComponent<VPVehicleController>(),true), shiftUpRpm = getShiftRPM(GetComponent<VPVehicleController>(),false), accelCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f) })};
			else
				return new VehicleInfo.GearData{shiftDownRpm = 1250f, shiftUpRpm = 3800f, accelCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f) })};				
		}
	}
	
	// Internal useage
	private float getShiftRPM(VPVehicleController source, bool down)
	{
		// With idle 800 and max 6000, down is 1200 and up is 5200.
		return (down)?source.engine.idleRpm*1.5f:(source.engine.maxRpm - source.engine.idleRpm);
	}

	// Internal Class
	[System.Serializable]
	public class PowerRegulationData
	{
		// Modes
		public enum Modes {Off,Full,ShiftingOnly}
		
		/// <summary>
		/// Reverse, Neutral and Forward entries are read through the gear mapping in Update.
		/// </summary>
		public VehicleInfo.GearData Reverse;
		public VehicleInfo.GearData Neutral;
		public VehicleInfo.GearData[] Forward;
		public Modes Mode = Modes.Off;
		public bool AutoFillIn = true;
		/// <summary>
		/// Computed in Start and never edited in the inspector.
		/// </summary>
		[HideInInspector]
		public int fwdLength = 0;
	}

}
