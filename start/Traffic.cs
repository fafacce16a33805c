// The cars around the player: the mission NPCs (scripted and parked), the traffic cars, and the world's roads with
// their waypoint chains, drop-in and prewarm points and a crossing with traffic lights.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Game
{
	static void RegisterTraffic()
	{
		// NpcCarTypes has only Sedan, so this registers Sedan_1 to Sedan_3 under each of
		// Npc/Directed, Npc/Parking and Npc/Traffic, nine builders in all.
		foreach (NpcCarTypes type in Enum.GetValues(typeof(NpcCarTypes)))
			for (int i = 1; i <= 3; i++)
			{
				string name = type + "_" + i;
				// name and t are fresh in each pass, so each lambda keeps its own values rather
				// than sharing a loop variable.
				NpcCarTypes t = type;
				Engine.AddPrefab("Npc/Directed/" + name, () => DirectedNpc(name, t));
				Engine.AddPrefab("Npc/Parking/" + name, () => ParkedNpc(name, t));
				Engine.AddPrefab("Npc/Traffic/" + name, () => TrafficNpc(name));
			}
	}

	/// <summary>
	/// Two keys: Curve(35, 100, 10) runs from 35 at 0 to 10 at 100.
	/// </summary>
	static AnimationCurve Curve(float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(0f, v0), new Keyframe(t1, v1)); }

	/// <summary>The body every NPC car shares: rigidbody, chassis, four wheels, lights, rays and view point.</summary>
	static GameObject NpcBody(string name, string tag, out NpcWheel[] wheels, out MeshRenderer[] lights)
	{
		GameObject car = new GameObject(name);
		car.tag = tag;
		car.AddComponent<Rigidbody>().mass = 1200f;
		GameObject chassie = Child("chassie", car.transform, Vector3.zero);
		chassie.tag = tag;
		chassie.layer = 10;
		Mesh(chassie, "npc_" + name);
		Box(chassie, new Vector3(0f, 0.85f, 0f), new Vector3(1.8f, 0.9f, 4.2f));
		wheels = new NpcWheel[4];
		// The order is front left, front right, rear left, rear right; NpcDrive assigns Fl, Fr, Rl
		// and Rr by these indices.
		Vector3[] at = { new Vector3(-0.8f, 0.33f, 1.3f), new Vector3(0.8f, 0.33f, 1.3f), new Vector3(-0.8f, 0.33f, -1.3f), new Vector3(0.8f, 0.33f, -1.3f) };
		for (int i = 0; i < 4; i++)
		{
			GameObject wheel = Child("wheel_" + i, car.transform, at[i]);
			wheel.AddComponent<WheelCollider>().radius = 0.33f;
			// The visible wheel is a child of the car, not of the collider, placed at the same
			// spot; NpcWheel gets both.
			GameObject model = Child("model", car.transform, at[i]);
			Mesh(model, "npc_wheel");
			NpcWheel w = wheel.AddComponent<NpcWheel>();
			w.Model = model.transform;
			w.wCollider = wheel.GetComponent<WheelCollider>();
			wheels[i] = w;
		}
		// The index order matters: NpcDrive and ParkedNpc read 0 as the left blinker, 1 right, 2
		// brake, 3 reverse and 4 head light.
		string[] names = { "light_blink_left", "light_blink_right", "light_brake", "light_reverse", "light_head" };
		lights = new MeshRenderer[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// The first four lights sit at z -2.1 and the head light at z 2.1; all of them start
			// off.
			lights[i] = Mesh(Child(names[i], chassie.transform, new Vector3(0f, 0.7f, i < 4 ? -2.1f : 2.1f)), "npc_" + names[i]);
			lights[i].enabled = false;
		}
		Child("navi", car.transform, new Vector3(0f, 0.5f, 0f));
		Mesh(Child("shadow", car.transform, new Vector3(0f, 0.02f, 0f)), "npc_shadow");
		return car;
	}

	/// <summary>Engine, lights and sounds of a driving NPC.</summary>
	static void NpcDrive(GameObject car, NpcWheel[] wheels, MeshRenderer[] lights)
	{
		NpcEngine engine = car.AddComponent<NpcEngine>();
		engine.Wheels.Fl = wheels[0]; engine.Wheels.Fr = wheels[1]; engine.Wheels.Rl = wheels[2]; engine.Wheels.Rr = wheels[3];
		// Falls from 35 at key 0 to 10 at key 100.
		engine.EngineStats.SpeedAngle = Curve(35f, 100f, 10f);
		engine.EngineStats.BrakePower = 1000f;
		engine.TorqueAtRpmFirst = Curve(1f, 1f, 0.7f);
		engine.TorqueAtRpm = Curve(0.9f, 1f, 0.4f);
		// Six ranges: index 0 goes up to 25, index 1 is left at the Range default, then come 0 to
		// 20, 20 to 45, 45 to 80 and 80 to 200.
		engine.GearVeloRange = new[] { new Range { Max = 25f }, new Range(), new Range { Max = 20f }, new Range { Min = 20f, Max = 45f }, new Range { Min = 45f, Max = 80f }, new Range { Min = 80f, Max = 200f } };
		NpcFx fx = car.AddComponent<NpcFx>();
		fx.BlinkerLeft = lights[0]; fx.BlinkerRight = lights[1]; fx.BrakeLights = lights[2]; fx.ReverseLights = lights[3]; fx.HeadLights = lights[4];
		NpcSound sound = car.AddComponent<NpcSound>();
		GameObject sfx = Child("Sfx", car.transform, Vector3.zero);
		// Each of the six sound slots gets a pitch range of 0.8 to 1.4 before its source is
		// attached below.
		foreach (NpcSound.NpcCarAudio audio in new[] { sound.Engine, sound.Rolling, sound.Brake, sound.Horn, sound.Startup, sound.Shutdown })
			audio.PitchRange = new Range { Min = 0.8f, Max = 1.4f };
		sound.Engine.source = Sound(Child("sfx_engine", sfx.transform, Vector3.zero), "npc_engine");
		sound.Rolling.source = Sound(Child("sfx_rolling", sfx.transform, Vector3.zero), "npc_rolling");
		sound.Brake.source = Sound(Child("sfx_brake", sfx.transform, Vector3.zero), "npc_brake");
		sound.Horn.source = Sound(Child("sfx_horn", sfx.transform, Vector3.zero), "npc_horn");
		sound.Startup.source = Sound(Child("sfx_startup", sfx.transform, Vector3.zero), "npc_startup");
		sound.Shutdown.source = Sound(Child("sfx_shutdown", sfx.transform, Vector3.zero), "npc_shutdown");
		sound.EngineVolume = Curve(0.6f, 100f, 1f);
		sound.RollingPitch = Curve(0.8f, 100f, 1.5f);
	}

	static void AlarmSounds(GameObject car)
	{
		Sound(Child("sfx_alarm_loop", car.transform, Vector3.zero), "npc_alarm_loop");
		Sound(Child("sfx_alarm_off", car.transform, Vector3.zero), "npc_alarm_off");
	}

	// a mission NPC driving its waypoints: it waits with the engine off until the player enters its start zone
	static GameObject DirectedNpc(string name, NpcCarTypes type)
	{
		NpcWheel[] wheels; MeshRenderer[] lights;
		GameObject car = NpcBody(name, "NpcDynamic", out wheels, out lights);
		NpcDrive(car, wheels, lights);
		// Directed cars start with their engine state Off.
		car.GetComponent<NpcSound>().engineState = NpcSound.EngineState.Off;
		// rayFL sits at x -0.7, rayFM at the centre and rayFR at 0.7, all 2.2 forward; rayCenter
		// sits at the car's middle; all are 0.6 up.
		foreach (string ray in new[] { "rayFL", "rayFM", "rayFR", "rayCenter" })
			Child(ray, car.transform, new Vector3(ray == "rayFL" ? -0.7f : ray == "rayFR" ? 0.7f : 0f, 0.6f, ray == "rayCenter" ? 0f : 2.2f));
		AlarmSounds(car);
		car.AddComponent<NpcStooge>().Type = type;
		return car;
	}

	// a parked car: braked, its alarm and lights go off when it is hit
	static GameObject ParkedNpc(string name, NpcCarTypes type)
	{
		NpcWheel[] wheels; MeshRenderer[] lights;
		GameObject car = NpcBody(name, "NpcStatic", out wheels, out lights);
		// A parked car gets no NpcDrive, so it has no NpcEngine, NpcFx or NpcSound, only NpcStatic
		// with the wheels and three of the lights.
		NpcStatic npc = car.AddComponent<NpcStatic>();
		npc.Type = type;
		npc.myWheels = wheels;
		npc.HazardBlinkerLeft = lights[0];
		npc.HazardBlinkerRight = lights[1];
		npc.BrakeLight = lights[2];
		AlarmSounds(car);
		// FindChild needs the children AlarmSounds has just made, so that call must come first.
		npc.AlarmLoop = car.transform.FindChild("sfx_alarm_loop").audio;
		npc.AlarmQuit = car.transform.FindChild("sfx_alarm_off").audio;
		return car;
	}

	// a traffic car: it finds its road and follows the waypoint chain
	static GameObject TrafficNpc(string name)
	{
		NpcWheel[] wheels; MeshRenderer[] lights;
		GameObject car = NpcBody(name, "NpcDynamic", out wheels, out lights);
		NpcDrive(car, wheels, lights);
		foreach (string ray in new[] { "rayFL", "rayFM", "rayFR", "rayCenter" })
			Child(ray, car.transform, new Vector3(ray == "rayFL" ? -0.7f : ray == "rayFR" ? 0.7f : 0f, 0.6f, ray == "rayCenter" ? 0f : 2.2f));
		// Traffic cars cast against the Default, chassie and NpcChassie layers.
		car.AddComponent<NpcDefault>().castAgainst = LayerMask.GetMask("Default", "chassie", "NpcChassie");
		return car;
	}

	static NpcWaypoint Waypoint(Transform group, int index, Vector3 at, float heading, NpcWaypoint last)
	{
		GameObject go = Child("wp_" + index, group, at);
		go.transform.eulerAngles = new Vector3(0f, heading, 0f);
		NpcWaypoint wp = go.AddComponent<NpcWaypoint>();
		// Vertical is true when the heading lies within 45 degrees of 0 or 180: 0 or 170 gives
		// true, 90 gives false, and exactly 45 gives false.
		wp.Vertical = Mathf.Abs(Mathf.DeltaAngle(heading, 0f)) < 45f || Mathf.Abs(Mathf.DeltaAngle(heading, 180f)) < 45f;
		wp.ReCheck = false;
		// Links both ways, so each new point becomes the previous point's next.
		if (last != null)
		{
			last.NextChainLink = wp;
			wp.LastChainLink = last;
		}
		return wp;
	}

	static TrafficControlCenter.RoadData Road(string name, Vector3 center, Vector3 size, Vector3 dropIn, float heading, Vector3[] points, out NpcWaypoint[] chain)
	{
		GameObject road = new GameObject("road_" + name);
		road.layer = 8;
		road.tag = "Ground";
		TrafficControlCenter.RoadData data = new TrafficControlCenter.RoadData { Name = name, collider = Box(road, center, size), Waypoints = new List<NpcWaypoint>() };
		Transform drop = Child("dropIn", road.transform, dropIn).transform;
		drop.eulerAngles = new Vector3(0f, heading, 0f);
		// One drop-in point per road, turned to the given heading.
		data.DropInPoints = new[] { drop };
		data.WaypointGroup = Child("waypoints", road.transform, Vector3.zero).transform;
		// The chain needs at least two points, because the last one takes its heading from the
		// step before it.
		chain = new NpcWaypoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			// Each point faces the next: (-140,98) to (-80,98) gives atan2(60,0) = 90, and (50,98)
			// to (62,106) gives atan2(12,8), about 56.
			Vector3 to = i + 1 < points.Length ? points[i + 1] - points[i] : points[i] - points[i - 1];
			chain[i] = Waypoint(data.WaypointGroup, i, points[i], Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, i > 0 ? chain[i - 1] : null);
		}
		// Only the last point of a chain is marked removeHere.
		chain[points.Length - 1].removeHere = true;
		return data;
	}

	static TrafficLight Light(string name, Vector3 at, params NpcWaypoint[] connected)
	{
		// Child with a null parent, so the light is a root object; its chips sit 3, 2.6 and 2.2
		// above it.
		TrafficLight light = Child(name, null, at).AddComponent<TrafficLight>();
		light.ConnectedWaypoints = connected;
		light.LightChipsRed = new Renderer[] { Mesh(Child("red", light.transform, Vector3.up * 3f), "light_red") };
		light.LightChipsYellow = new Renderer[] { Mesh(Child("yellow", light.transform, Vector3.up * 2.6f), "light_yellow") };
		light.LightChipsGreen = new Renderer[] { Mesh(Child("green", light.transform, Vector3.up * 2.2f), "light_green") };
		// Every connected waypoint is flagged TrafficLightControlled.
		foreach (NpcWaypoint wp in connected)
			wp.TrafficLightControlled = true;
		return light;
	}

	// the traffic north of the mission area: an east road turning left at a crossing into a north road
	static void Traffic()
	{
		NpcWaypoint[] east, north;
		// The east road's box spans x -150 to 150 and z 95 to 105; its chain runs east along z 98,
		// then north along x 62 up to z 190.
		TrafficControlCenter.RoadData eastRoad = Road("east", new Vector3(0f, -0.05f, 100f), new Vector3(300f, 0.12f, 10f), new Vector3(-145f, 0f, 98f), 90f,
			new[] { new Vector3(-140f, 0f, 98f), new Vector3(-80f, 0f, 98f), new Vector3(-20f, 0f, 98f), new Vector3(50f, 0f, 98f), new Vector3(62f, 0f, 106f), new Vector3(62f, 0f, 140f), new Vector3(62f, 0f, 190f) }, out east);
		// The north road's box, x 59 to 67 and z 0 to 200, also covers the east chain's leg at x
		// 62; its own chain runs along x 64.
		TrafficControlCenter.RoadData northRoad = Road("north", new Vector3(63f, -0.05f, 100f), new Vector3(8f, 0.12f, 200f), new Vector3(64f, 0f, 25f), 0f,
			new[] { new Vector3(64f, 0f, 30f), new Vector3(64f, 0f, 88f), new Vector3(64f, 0f, 140f), new Vector3(64f, 0f, 190f) }, out north);
		// east[3] at (50,98) starts the left blinker, east[4] at (62,106) is the turn, and east[5]
		// at (62,140) stops the blinker.
		east[3].FxOrder = NpcWaypoint.FxOrders.BlinkLeft;
		east[4].TurnPoint = true;
		east[5].FxOrder = NpcWaypoint.FxOrders.DisableBlinker;

		TrafficLightControl crossing = new GameObject("crossing").AddComponent<TrafficLightControl>();
		// The east light guards east[3], the point before the turn, and the north light guards
		// north[1] at (64,88); hLight holds the side whose waypoints are not Vertical, vLight the
		// side whose waypoints are.
		crossing.hLight = new[] { Light("light_east", new Vector3(52f, 0f, 94f), east[3]) };
		crossing.vLight = new[] { Light("light_north", new Vector3(68f, 0f, 88f), north[1]) };

		TrafficControlCenter center = new GameObject("traffic").AddComponent<TrafficControlCenter>();
		center.Roads = new[] { eastRoad, northRoad };
		GameObject[] sedans = new GameObject[3];
		for (int i = 0; i < 3; i++)
			sedans[i] = Resources.Load<GameObject>("Npc/Traffic/Sedan_" + (i + 1));
		center.availableCars = new[] { new TrafficControlCenter.CarParam { Name = "Sedan", Prefabs = sedans } };
		center.TrainSrc = Sound(center.gameObject, "train");
		// The train clip list holds only the clip of the source's own sound.
		center.TrainClips = new[] { center.TrainSrc.clip };
		center.Prewarm = true;
		center.PrewarmCount = 2;
		// Three prewarm spots on the east lane at z 98, facing 90 like the east road.
		foreach (float x in new[] { -110f, -60f, 0f })
			center.PrewarmPoints.Add(new AbstractTransform { PosH = x, PosV = 98f, Orientation = 90 });
	}
}
