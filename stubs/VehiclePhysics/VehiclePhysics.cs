// Stand-in for the vehicle physics asset (VPVehicleController, VPAxle, VPWheelCollider and VehiclePhysics.*).
// Written from the game's calls: a data bus of int values on channels, a plain engine (running/stalled, rpm from
// speed) and gearbox (reverse, neutral, forward gears, timed shifts), and wheel torques and steering handed to the
// engine stand-in's WheelColliders, which move the car. The values the game reads are written back on the bus.
using UnityEngine;

/// <summary>The channels of the data bus.</summary>
public static class Channel
{
	public const int Input = 0;
	public const int Vehicle = 1;
	public const int Controller = 2;
}

/// <summary>Channel.Input: what the driver does (x10000 for the pedal and steer values).</summary>
public static class InputData
{
	public const int Steer = 0;
	public const int Throttle = 1;
	public const int Brake = 2;
	public const int Handbrake = 3;
	public const int Clutch = 4;
	public const int ManualGear = 5;
	public const int AutomaticGear = 6;
	public const int GearShift = 7;
}

/// <summary>Channel.Vehicle: the state of the car (velocity m/s, rpm and torque x1000).</summary>
public static class VehicleData
{
	public const int Velocity = 0;
	public const int EngineRpm = 1;
	public const int EngineRunning = 2;
	public const int EngineStall = 3;
	public const int TorqueCurrent = 4;
	public const int GearChange = 5;
	public const int ClutchLock = 10;
	public const int Gear = 11;
}

/// <summary>Channel.Controller: engine start (1 start, -1 stop) and the gear mode.</summary>
public static class ControllerData
{
	public const int EngineStart = 0;
	public const int Gear = 1;
}

namespace VehiclePhysics
{
	public class DataBus
	{
		readonly int[,] values = new int[3, 16];
		readonly bool[,] written = new bool[3, 16];

		public int Get(int channel, int id) { return values[channel, id]; }
		public void Set(int channel, int id, int value) { values[channel, id] = value; written[channel, id] = true; }

		/// <summary>True once for each write: for the one-shot inputs (gear choice and shift).</summary>
		internal bool Take(int channel, int id)
		{
			bool w = written[channel, id];
			written[channel, id] = false;
			return w;
		}
	}

	[System.Serializable]
	public class Engine
	{
		public float idleRpm = 800f;
		public float maxRpm = 6500f;
		public float peakRpmTorque = 250f;
	}

	[System.Serializable]
	public class Gearbox
	{
		public enum Type { Manual, Automatic }

		public Type type = Type.Automatic;
		public bool autoShift = true;
		public bool allowParkInManual = true;
		public float[] forwardGearRatios = { 3.5f, 2.1f, 1.4f, 1.0f, 0.8f };
		public float reverseGearRatio = 3.2f;
		public float finalRatio = 4.1f;
		public float manualShiftTime = 0.2f;
	}

	public class VehicleBase : MonoBehaviour
	{
		public class WheelState
		{
			public VPWheelCollider wheelCol;
			public bool grounded;
			public float suspensionCompression;
			public float combinedTireSlip;
		}

		[System.NonSerialized] public DataBus data = new DataBus();
		[System.NonSerialized] public WheelState[] wheelState = new WheelState[0];
	}
}

/// <summary>A wheel of the asset: its WheelCollider, the visual wheel and caliper it turns.</summary>
[RequireComponent(typeof(WheelCollider))]
public class VPWheelCollider : MonoBehaviour
{
	public Transform wheelTransform;
	public Transform caliperTransform;
	public float suspensionAnchor = 0.5f;

	public WheelCollider wheelCollider { get { return GetComponent<WheelCollider>(); } }
}

[System.Serializable]
public class VPAxle
{
	public VPWheelCollider leftWheel;
	public VPWheelCollider rightWheel;
	public float steeringRatio;
	public float brakeRatio = 1f;
	public float handbrakeRatio;
	public bool driven;
}

public class VPVehicleController : VehiclePhysics.VehicleBase
{
	public VPAxle[] axles;
	public Transform centerOfMass;
	public VehiclePhysics.Engine engine = new VehiclePhysics.Engine();
	public VehiclePhysics.Gearbox gearbox = new VehiclePhysics.Gearbox();
	public float maxSteerAngle = 35f;
	public float maxBrakeTorque = 3000f;
	public bool disableContactProcessing;

	bool running, stalled;
	int gear;
	float rpm, shiftUntil;

	void Awake()
	{
		System.Collections.Generic.List<WheelState> states = new System.Collections.Generic.List<WheelState>();
		foreach (VPAxle axle in axles)
			foreach (VPWheelCollider wheel in new[] { axle.leftWheel, axle.rightWheel })
				if (wheel != null)
					states.Add(new WheelState { wheelCol = wheel });
		wheelState = states.ToArray();
		rpm = engine.idleRpm;
	}

	void FixedUpdate()
	{
		float steer = data.Get(Channel.Input, InputData.Steer) / 10000f;
		float throttle = Mathf.Clamp01(data.Get(Channel.Input, InputData.Throttle) / 10000f);
		float brake = Mathf.Clamp01(data.Get(Channel.Input, InputData.Brake) / 10000f);
		float handbrake = Mathf.Clamp01(data.Get(Channel.Input, InputData.Handbrake) / 10000f);
		bool clutchOpen = data.Get(Channel.Input, InputData.Clutch) > 5000;

		// engine on and off
		int start = data.Get(Channel.Controller, ControllerData.EngineStart);
		if (start > 0 && !running)
		{
			running = true;
			stalled = false;
			rpm = engine.idleRpm;
		}
		else if (start < 0)
			running = false;

		// gears: a chosen gear, or one up or down, each taking the shift time
		if (data.Take(Channel.Input, InputData.ManualGear))
			Shift(data.Get(Channel.Input, InputData.ManualGear));
		if (data.Take(Channel.Input, InputData.GearShift))
			Shift(gear + data.Get(Channel.Input, InputData.GearShift));
		bool shifting = Time.time < shiftUntil;

		// the drivetrain: rpm follows the wheels when the clutch holds, else the throttle
		float speed = Vector3.Dot(rigidbody != null ? rigidbody.velocity : Vector3.zero, transform.forward);
		float ratio = gear == 0 ? 0f : (gear < 0 ? -gearbox.reverseGearRatio : gearbox.forwardGearRatios[gear - 1]) * gearbox.finalRatio;
		float radius = axles.Length > 0 && axles[0].leftWheel != null ? Mathf.Max(axles[0].leftWheel.wheelCollider.radius, 0.1f) : 0.3f;
		bool engaged = running && gear != 0 && !clutchOpen && !shifting;
		float wheelRpm = speed / (2f * Mathf.PI * radius) * 60f;
		float freeRpm = engine.idleRpm + throttle * (engine.maxRpm - engine.idleRpm);
		if (!running)
			rpm = Mathf.MoveTowards(rpm, 0f, 3000f * Time.deltaTime);
		else if (engaged)
		{
			float driven = Mathf.Abs(wheelRpm * ratio);
			if (driven < engine.idleRpm * 0.3f && brake > 0.5f && throttle < 0.1f && Mathf.Abs(speed) < 0.2f)
			{
				running = false;
				stalled = true;
			}
			rpm = Mathf.Clamp(Mathf.Max(driven, engine.idleRpm + throttle * 600f), 0f, engine.maxRpm);
		}
		else
			rpm = Mathf.MoveTowards(rpm, freeRpm, 6000f * Time.deltaTime);

		float torque = engaged && rpm < engine.maxRpm ? throttle * engine.peakRpmTorque : 0f;
		int drivenWheels = 0;
		foreach (VPAxle axle in axles)
			if (axle.driven)
				drivenWheels += 2;
		foreach (VPAxle axle in axles)
			foreach (VPWheelCollider wheel in new[] { axle.leftWheel, axle.rightWheel })
			{
				if (wheel == null)
					continue;
				WheelCollider wc = wheel.wheelCollider;
				wc.motorTorque = axle.driven && drivenWheels > 0 ? torque * ratio / drivenWheels : 0f;
				wc.brakeTorque = maxBrakeTorque * Mathf.Max(brake * axle.brakeRatio, handbrake * axle.handbrakeRatio);
				wc.steerAngle = steer * maxSteerAngle * axle.steeringRatio;
			}

		foreach (WheelState ws in wheelState)
		{
			WheelHit hit;
			ws.grounded = ws.wheelCol.wheelCollider.GetGroundHit(out hit);
			ws.combinedTireSlip = ws.grounded ? Mathf.Abs(hit.forwardSlip) + Mathf.Abs(hit.sidewaysSlip) : 0f;
			ws.suspensionCompression = ws.grounded ? 0.5f : 0f;
		}

		data.Set(Channel.Vehicle, VehicleData.Velocity, (int)(speed * 1000f));
		data.Set(Channel.Vehicle, VehicleData.EngineRpm, (int)(rpm * 1000f));
		data.Set(Channel.Vehicle, VehicleData.EngineRunning, running ? 1 : 0);
		data.Set(Channel.Vehicle, VehicleData.EngineStall, stalled ? 1 : 0);
		data.Set(Channel.Vehicle, VehicleData.TorqueCurrent, (int)(torque * 1000f));
		data.Set(Channel.Vehicle, VehicleData.GearChange, shifting ? 1 : 0);
		data.Set(Channel.Vehicle, VehicleData.ClutchLock, engaged ? 1000 : 0);
		data.Set(Channel.Vehicle, VehicleData.Gear, gear);
	}

	void Shift(int wanted)
	{
		wanted = Mathf.Clamp(wanted, -1, gearbox.forwardGearRatios.Length);
		if (wanted == gear)
			return;
		gear = wanted;
		shiftUntil = Time.time + gearbox.manualShiftTime;
	}
}
