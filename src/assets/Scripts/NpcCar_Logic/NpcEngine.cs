/*
 * Runs a simple car model on each physics step. It converts the body's forward speed to km/h,
 * picks an automatic gear and torque factor from speed bands, then writes motor, brake and steer
 * values to four wheel colliders and adds anti-roll forces. Gas, Brake, Steer and Reverse are
 * inputs written from outside. Kmh, RpmDerived and the current values are outputs that the sound
 * and light components read.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class NpcEngine : MonoBehaviour
{
	#region vars

	// Wheel elements
	[System.Serializable]
	public class NpcWheels
	{
		/// <summary>
		/// All four wheels are dereferenced every physics step. Only the front pair gets motor
		/// torque and steering.
		/// </summary>
		public NpcWheel Fl;
		public NpcWheel Fr;
		public NpcWheel Rl;
		public NpcWheel Rr;
		/// <summary>
		/// Scales the left-right difference in suspension travel into a force: a difference of 0.2
		/// at 5000 gives 1000.
		/// </summary>
		public float AntiRollBar = 5000;
	}

	public NpcWheels Wheels;

	// Engine settings collection
	[System.Serializable]
	public class NpcStatsCollection
	{
		/// <summary>
		/// Evaluated at Kmh to cap the front steer angle, so the curve's shape sets how steering
		/// narrows with speed.
		/// </summary>
		public AnimationCurve SpeedAngle;
		public float BrakePower = 300;
		public float SteerSpeed = 3;
		public float DesteerSpeed = 6;
		public float Torque = 300;
		/// <summary>
		/// Applied once in Start and replaces the Rigidbody's computed centre of mass; a negative y
		/// puts it below the body origin.
		/// </summary>
		public Vector3 CenterOfMass = new Vector3(0f, -.36f, 0f);
	}

	public NpcStatsCollection EngineStats;

	// Engine state machine
	public float RpmDerived;
	private bool wSuspensionState = true;

	// Transmission

	// Gears list
	public enum Gears
	{
		Reverse,
		Neutral,
		First,
		Second,
		Thrid,
		Fourth
	}

	/// <summary>
	/// The gear is cast to int to index GearVeloRange, so that array must follow this enum order:
	/// Reverse 0, Neutral 1, First 2 up to Fourth 5.
	/// </summary>
	public Gears Gear = Gears.Neutral;

	// RevCurve for
	public float TorqueFac;

	public AnimationCurve TorqueAtRpmFirst;
	public AnimationCurve TorqueAtRpm;

	[HideInInspector]
	public Range RpmRange = new Range {Min = 600, Max = 6000};

	// Calc gear by max speed
	public Range[] GearVeloRange;


	// In
	[HideInInspector]
	public float Gas;

	[HideInInspector]
	public float Brake;

	[HideInInspector]
	public float Steer;

	[HideInInspector]
	public float Kmh;

	// Out
	[HideInInspector]
	public float currentPower;

	[HideInInspector]
	public float currentBrake;

	[HideInInspector]
	public float currentSteer;

	[HideInInspector]
	public float maxSteerAngle;

	// For Sound and fx
	[HideInInspector]
	public bool Reverse;

	#endregion

	#region engine_init

	private void Start()
	{
		// Custom center of mass
		GetComponent<Rigidbody>().centerOfMass = EngineStats.CenterOfMass;
	}

	#endregion

	#region run_process

	/// <summary>
	/// Order matters: Kmh must be fresh before doTransmission reads it, and TorqueFac must be set
	/// by doTransmission before wheelOrder turns it into motor torque.
	/// </summary>
	private void FixedUpdate()
	{
		// Calc driveshaft angular velocity into kmh
		Kmh = velo2Kmh();
		// Find the best gear to put and hold power on the wheels

		doTransmission();

		// Wheel control and anti swing
		wheelOrder();
		antiRollBarCalc();
	}

	/// <summary>
	/// With no gas or brake (sum under 0.1) a fixed 20 brake torque holds the car. Otherwise brake
	/// is BrakePower times Brake clamped to 0 to 1. Steering eases toward a larger target on the
	/// same side at deltaTime times SteerSpeed but snaps back at once: from 0 toward 1 at a 0.02
	/// step and speed 3 it reaches 0.06.
	/// </summary>
	private void wheelOrder()
	{
		// Power out by actual rpm
		currentPower = TorqueFac * Gas;

		// Brake handling
		currentBrake = Gas + Brake < .1f
			? 20f
			: EngineStats.BrakePower * Mathf.Clamp01(Brake);

		// Max steering angle via speed
		maxSteerAngle = EngineStats.SpeedAngle.Evaluate(Kmh);

		// Steer inertia
		if (Mathf.Sign(Steer) >= 0f)
			currentSteer = currentSteer < Steer ? Mathf.Lerp(currentSteer, Steer, Time.deltaTime * EngineStats.SteerSpeed) : Steer;
		else
			currentSteer = currentSteer > Steer ? Mathf.Lerp(currentSteer, Steer, Time.deltaTime * EngineStats.SteerSpeed) : Steer;

		// Order wheels
		// Motor
		Wheels.Fr.wCollider.motorTorque = Wheels.Fl.wCollider.motorTorque = currentPower;
		// Brakes
		Wheels.Fr.wCollider.brakeTorque = Wheels.Fl.wCollider.brakeTorque = currentBrake * .35f;
		// Brake 0.5 at power 300 gives 150, so each front wheel gets 52.5 and each rear wheel
		// 112.5.
		Wheels.Rr.wCollider.brakeTorque = Wheels.Rl.wCollider.brakeTorque = currentBrake * .75f;
		// Steering
		Wheels.Fr.wCollider.steerAngle = Wheels.Fl.wCollider.steerAngle = maxSteerAngle * Mathf.Clamp(currentSteer, -1f, 1f);
	}

	/// <summary>
	/// The Reverse flag wins first, then a brake above 0.1 or gas under 0.05 forces Neutral, and
	/// otherwise getGear chooses from speed. A coupled gear sets the rpm target from its speed
	/// band; Neutral uses RpmRange.Min. RpmDerived jumps up to a higher target but only eases down
	/// toward a lower one. Near standstill (Kmh plus Gas under 0.1) it drifts toward 1100.
	/// </summary>
	private void doTransmission()
	{
		// Set gear automatically
		Gear = Reverse ? Gears.Reverse : Brake > .1f || Gas < .05f ? Gears.Neutral : getGear;

		// Torque look at rev
		switch (Gear)
		{
			case Gears.Reverse:
				// Negated so that motor torque drives the wheels backwards.
				TorqueFac = EngineStats.Torque * TorqueAtRpm.Evaluate(GearVeloRange[(int) Gears.Reverse].Convert01(Kmh)) * -1f;
				break;
			case Gears.Neutral:
				TorqueFac = 0f;
				break;
			case Gears.First:
				TorqueFac = EngineStats.Torque * TorqueAtRpmFirst.Evaluate(GearVeloRange[(int) Gears.First].Convert01(Kmh));
				break;
			default:
				// Second through Fourth share TorqueAtRpm, each read through its own speed band.
				TorqueFac = EngineStats.Torque * TorqueAtRpm.Evaluate(GearVeloRange[(int) Gear].Convert01(Kmh));
				break;
		}

		// Is engine coupled?
		var rpmTarget = Gear == Gears.Neutral
			? RpmRange.Min
			: RpmRange.GetRangeValue(GearVeloRange[(int) Gear].Convert01(Kmh));

		// Derive engine rp with dc motor notations
		if (Kmh + Gas < .1f)
			RpmDerived = Mathf.Lerp(RpmDerived, 1100f, Time.deltaTime);
		else RpmDerived = rpmTarget < RpmDerived ? Mathf.Lerp(RpmDerived, rpmTarget, Time.deltaTime) : rpmTarget;
	}

	/// <summary>
	/// Current Gear via Velocity
	/// </summary>
	private Gears getGear
	{
		get
		{
			// Scans First to Fourth and returns the first band that contains Kmh, so overlapping
			// bands favour the lower gear. A speed outside all bands yields Neutral and zero
			// torque.
			for (var i = (int) Gears.First; i <= (int) Gears.Fourth; i++)
				// If inside range, then we are there
				if (GearVeloRange[i].InsideIncl(Kmh))
					return (Gears) i;

			return Gears.Neutral;
		}
	}

	/// <summary>
	/// An airborne wheel counts as travel 1. Each axle's force is the left travel minus the right
	/// travel, times AntiRollBar, pushed in opposite directions on its two grounded wheels. With Fl
	/// at 0.4 and Fr at 0.6, force is -1000, so Fl is pushed up by 1000 and Fr down by 1000.
	/// </summary>
	private void antiRollBarCalc()
	{
		var travelFl = 1.0f;
		var travelFr = 1.0f;
		var travelRl = 1.0f;
		var travelRr = 1.0f;

		if (Wheels.Fl.isGrounded)
			travelFl = (-Wheels.Fl.wCollider.transform.InverseTransformPoint(Wheels.Fl.wHit.point).y - Wheels.Fl.wCollider.radius) / Wheels.Fl.wCollider.suspensionDistance;

		if (Wheels.Fr.isGrounded)
			travelFr = (-Wheels.Fr.wCollider.transform.InverseTransformPoint(Wheels.Fr.wHit.point).y - Wheels.Fr.wCollider.radius) / Wheels.Fr.wCollider.suspensionDistance;

		var antiRollForceFront = (travelFl - travelFr) * Wheels.AntiRollBar;

		if (Wheels.Fl.isGrounded)
			GetComponent<Rigidbody>().AddForceAtPosition(Wheels.Fl.wCollider.transform.up * -antiRollForceFront, Wheels.Fl.wCollider.transform.position);
		if (Wheels.Fr.isGrounded)
			GetComponent<Rigidbody>().AddForceAtPosition(Wheels.Fr.wCollider.transform.up * antiRollForceFront, Wheels.Fr.wCollider.transform.position);
		if (Wheels.Rl.isGrounded)
			travelRl = (-Wheels.Rl.wCollider.transform.InverseTransformPoint(Wheels.Rl.wHit.point).y - Wheels.Rl.wCollider.radius) / Wheels.Rl.wCollider.suspensionDistance;
		if (Wheels.Rr.isGrounded)
			travelRr = (-Wheels.Rr.wCollider.transform.InverseTransformPoint(Wheels.Rr.wHit.point).y - Wheels.Rr.wCollider.radius) / Wheels.Rr.wCollider.suspensionDistance;

		var antiRollForceRear = (travelRl - travelRr) * Wheels.AntiRollBar;
		if (Wheels.Rl.isGrounded)
			GetComponent<Rigidbody>().AddForceAtPosition(Wheels.Rl.wCollider.transform.up * -antiRollForceRear, Wheels.Rl.wCollider.transform.position);
		if (Wheels.Rr.isGrounded)
			GetComponent<Rigidbody>().AddForceAtPosition(Wheels.Rr.wCollider.transform.up * antiRollForceRear, Wheels.Rr.wCollider.transform.position);
	}

	public void SwitchWheelSuspension(bool state)
	{
		// Writes only when the state changes; the cached flag starts true.
		if (state != wSuspensionState)
			Wheels.Fl.usingSuspension = Wheels.Fr.usingSuspension = Wheels.Rl.usingSuspension = Wheels.Rr.usingSuspension = wSuspensionState = state;
	}

	private float velo2Kmh()
	{
		// Absolute value, so reversing also gives positive Kmh. Example: 10 m/s becomes 36.
		var forwardSpeed = Mathf.Abs(transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).z);

		return forwardSpeed * 3.6f;
	}

	#endregion

	#region secondary_process

	/// <summary>
	/// Runs in the editor when the car is selected and rebuilds GearVeloRange with six fresh
	/// entries if its length differs, which discards any existing entries.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		// Gear Preset
		if (GearVeloRange.Length != 6)
		{
			GearVeloRange = new Range[6];
			for (var i = 0; i < GearVeloRange.Length; i++)
				GearVeloRange[i] = new Range();
		}
	}

	#endregion
}
