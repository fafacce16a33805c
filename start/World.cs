// The world scene of each theme, the player cars and the pieces a mission places, built in code with only the
// objects, children, tags and inspector values the scripts look up.
using System;
using UnityEngine;

public static partial class Game
{
	/// <summary>
	/// Nothing is built here: each entry is a lambda or method group that runs only when invoked.
	/// The registered names are the paths the game loads by, as World does with
	/// Resources.Load("Effects/vehicleStarter"), so renaming an entry breaks that lookup.
	/// </summary>
	static void RegisterWorld()
	{
		foreach (Themes theme in Enum.GetValues(typeof(Themes)))
			Engine.AddScene(theme.ToString(), () => World(theme));
		foreach (CarName car in Enum.GetValues(typeof(CarName)))
		{
			CarName c = car;
			Engine.AddPrefab("Player/" + c, () => PlayerCar(c));
			// Every car gets its own start zone, 2.2 wide by 4.6 long (Zone uses these as the
			// mark's x and z scale). The trailer start below is 2.4 by 5, and the two
			// drive-through zones are 4 by 2, wider than long.
			Engine.AddPrefab("Placeable/zone_Start_" + c, () => Zone("zone_Start_" + c, false, 2.2f, 4.6f));
		}
		Engine.AddPrefab("Placeable/zone_Start_trailer", () => Zone("zone_Start_trailer", true, 2.4f, 5f));
		Engine.AddPrefab("Placeable/zone_DriveThru", () => Zone("zone_DriveThru", false, 4f, 2f));
		Engine.AddPrefab("Placeable/zone_DriveThru_trailer", () => Zone("zone_DriveThru_trailer", true, 4f, 2f));
		// Registered as a method group, because PickupZone builds the zone together with its
		// trailer.
		Engine.AddPrefab("Placeable/zone_Pickup_trailer", PickupZone);
		foreach (HintPointControl.HintTypes hint in Enum.GetValues(typeof(HintPointControl.HintTypes)))
		{
			HintPointControl.HintTypes h = hint;
			Engine.AddPrefab("Placeable/hint_" + h, () => Hint(h));
		}
		foreach (ObstacleTypes obstacle in Enum.GetValues(typeof(ObstacleTypes)))
		{
			ObstacleTypes o = obstacle;
			Engine.AddPrefab("Placeable/obstacle_" + o, () => Obstacle(o));
		}
		Engine.AddPrefab("Effects/vehicleStarter", Starter);
		Engine.AddPrefab("Effects/volumeFx", () => new GameObject("volumeFx"));
		Engine.AddPrefab("Effects/exhaustFx", () => { GameObject fx = new GameObject("exhaustFx"); fx.AddComponent<ParticleSystem>(); return fx; });
		foreach (string sound in new[] { "sound_timer_start", "sound_timer_failed", "sound_timer_success", "sound_achive_failed" })
		{
			string s = sound;
			// Each sound prefab starts playing as soon as it is built and carries SelfDestroy.
			// SelfDestroy reads the clip that Sound put on the same object, so the instance
			// removes itself after one clip length.
			Engine.AddPrefab("Effects/" + s, () => { GameObject go = new GameObject(s); Sound(go, s).Play(); go.AddComponent<SelfDestroy>(); return go; });
		}
		foreach (string control in new[] { "mKey_legacy_view", "mKey_blink_left", "mKey_blink_right", "mKey_blink_center" })
		{
			string k = control;
			// The legacy view key is 300 by 100 pixels and the three blink keys are 120 by 60. All
			// of them sit at the viewport origin, with the inset starting at that point.
			Engine.AddPrefab("UI/Controls/" + k, () => Texture(k, Vector3.zero, new Rect(0f, 0f, k == "mKey_legacy_view" ? 300f : 120f, k == "mKey_legacy_view" ? 100f : 60f)).gameObject);
		}
	}

	/// <summary>A one-shot sound object removes itself once its clip has played.</summary>
	class SelfDestroy : MonoBehaviour
	{
		/// <summary>
		/// Destroy is delayed by the clip length in seconds, so a 1.5 s clip removes the object 1.5
		/// s after Start. It needs an AudioSource with a clip on the same object, or this line
		/// throws.
		/// </summary>
		void Start() { Destroy(gameObject, audio.clip.length); }
	}

	static GameObject Child(string name, Transform parent, Vector3 local)
	{
		GameObject go = new GameObject(name);
		// The parent is set before localPosition because assigning transform.parent keeps the
		// world position. In the other order, a parent at (0,0,10) with local (0,1,0) would leave
		// the child at world (0,1,0), which is local (0,1,-10).
		go.transform.parent = parent;
		go.transform.localPosition = local;
		return go;
	}

	static MeshRenderer Mesh(GameObject go, string mesh)
	{
		// The mesh and the material are loaded under the same name (Meshes/name and
		// Materials/name), so every visual built this way needs both assets.
		go.AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>("Meshes/" + mesh);
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		// The material is copied, so later SetFloat calls on it (the wheel and body _Intensity)
		// change only this renderer, not the loaded asset that other objects share.
		r.sharedMaterial = new Material(Resources.Load<Material>("Materials/" + mesh));
		return r;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return box;
	}

	// the world: flat ground on the road layer, the sun, the camera, the mission node and the HUD
	static void World(Themes theme)
	{
		GameObject ground = new GameObject("ground");
		ground.tag = "Ground";
		ground.layer = 8;
		// The 400 by 400 box is 1 high and centred at y -0.5, so its top face lies at y 0. Layer 8
		// keeps the ground apart from the car chassis on layer 9.
		Box(ground, new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 400f));
		Mesh(ground, "ground_" + theme);
		new GameObject("_sun").transform.eulerAngles = new Vector3(50f, 30f, 0f);
		Mesh(new GameObject("arrowMarker"), "arrow");

		GameObject cam = new GameObject("cam");
		// Tagged MainCamera so that Camera.main, which searches by that tag, returns this camera.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		cam.AddComponent<VehicleCamera>();

		GamePlayControl gpc = new GameObject("gameplay").AddComponent<GamePlayControl>();
		gpc.Theme = theme;
		gpc.LogStatsUrl = StatsUrl;
		gpc.Inid = "interstitial-default";
		gpc.Vaid = "interstitial-video";
		Mission mission = new GameObject("Mission").AddComponent<Mission>();
		// EditFile acts as a one-shot request. When it is set, this world opens in edit mode with
		// the car from gSys.LoadInfo, and the block clears it so the next World build is a normal
		// one.
		if (EditFile != null)
		{
			gpc.EditMode = true;
			gpc.EditModeCar = gSys.LoadInfo.Car;
			// A path with no file behind it gives a null File, while FilePath still keeps the
			// path.
			mission.File = System.IO.File.Exists(EditFile) ? new TextAsset(System.IO.File.ReadAllText(EditFile)) : null;
			mission.FilePath = EditFile;
			EditFile = null;
		}
		// These group nodes start empty, all at the Mission origin.
		foreach (string node in new[] { "Hints", "NpcsDynamic", "NpcsParking", "Obstacles", "Zones" })
			Child(node, mission.transform, Vector3.zero);

		Hud();
		Navi();
		Traffic();
		WorldEffects(cam.transform);
		// The mission stats text sits 1% from the left and 30% up the viewport, anchored at its
		// upper left, at z 1.
		Text("mission_stats", new Vector3(0.01f, 0.3f, 1f), TextAnchor.UpperLeft).gameObject.AddComponent<DisplayMissionStats>();
		// Built through the registered Effects/vehicleStarter prefab (Starter), then renamed,
		// because Instantiate gives the copy a (Clone) suffix.
		UnityEngine.Object.Instantiate(Resources.Load("Effects/vehicleStarter")).name = "vehicleStarter";
	}

	static void Hud()
	{
		// Every texture and text handed to InfometerControl is a child of the hud. The bases sit
		// at z 0, while the texts and the achievement overlays sit at z 1 (Vector3.forward); GUI
		// elements are drawn in order of z, so these show over their bases.
		InfometerControl hud = new GameObject("hud").AddComponent<InfometerControl>();
		Transform t = hud.transform;
		hud.InfoBase = Texture("info_base", Vector3.zero, new Rect(0f, -64f, 360f, 64f), t);
		hud.txSpeed = Text("tx_speed", Vector3.forward, TextAnchor.MiddleCenter, t);
		hud.txLife = Text("tx_life", Vector3.forward, TextAnchor.MiddleCenter, t);
		hud.txZone = Text("tx_zone", Vector3.forward, TextAnchor.MiddleCenter, t);
		// The five timer textures and the hitch and precision bases share this rect. Each is 200
		// by 48 pixels reaching 48 down from its anchor, so they lie exactly on top of each other.
		Rect row = new Rect(0f, -48f, 200f, 48f);
		hud.TimerBase = Texture("timer_base", Vector3.zero, row, t);
		hud.GlowTimer = Texture("timer_glow", Vector3.zero, row, t);
		hud.TimerSuccess = Texture("timer_success", Vector3.zero, row, t);
		hud.TimerFailed = Texture("timer_failed", Vector3.zero, row, t);
		hud.TimerHint = Texture("timer_hint", Vector3.zero, row, t);
		hud.txTimer = Text("tx_timer", Vector3.forward, TextAnchor.MiddleCenter, t);
		// The achievement, hitch and precision groups each hang under their own root transform, so
		// moving a root moves its textures and texts together.
		hud.AchievementRoot = Child("achievement", t, Vector3.zero).transform;
		hud.AchievementBase = Texture("achievement_base", Vector3.zero, new Rect(0f, -64f, 300f, 64f), hud.AchievementRoot);
		hud.AchievementValue = Texture("achievement_value", Vector3.forward, new Rect(0f, -64f, 300f, 64f), hud.AchievementRoot);
		hud.AchievementFailed = Texture("achievement_failed", Vector3.forward, new Rect(0f, -64f, 300f, 64f), hud.AchievementRoot);
		hud.AchievementSuccess = Texture("achievement_success", Vector3.forward, new Rect(0f, -64f, 300f, 64f), hud.AchievementRoot);
		hud.txAchiContent = Text("tx_achievement", Vector3.forward, TextAnchor.MiddleCenter, hud.AchievementRoot);
		hud.txAchiValue = Text("tx_achievement_value", Vector3.forward, TextAnchor.MiddleCenter, hud.AchievementRoot);
		hud.HitchRoot = Child("hitch", t, Vector3.zero).transform;
		hud.Hitch = Texture("hitch_base", Vector3.zero, row, hud.HitchRoot);
		hud.txHitchValue = Text("tx_hitch", Vector3.forward, TextAnchor.MiddleCenter, hud.HitchRoot);
		hud.PrecisionRoot = Child("precision", t, Vector3.zero).transform;
		hud.Precision = Texture("precision_base", Vector3.zero, row, hud.PrecisionRoot);
		hud.txPrecision = Text("tx_precision", Vector3.forward, TextAnchor.MiddleCenter, hud.PrecisionRoot);
	}

	static void Navi()
	{
		NaviGuide navi = new GameObject("navi").AddComponent<NaviGuide>();
		NaviGuide.GuideElementCollection g = navi.GuideElement;
		Vector3 middle = new Vector3(0.5f, 0.75f, 1f);
		// An inset of -48,-48 with a size of 96 centres every navi icon on the point halfway
		// across and three quarters up the viewport.
		Rect icon = new Rect(-48f, -48f, 96f, 96f);
		g.Cleared = Texture("navi_cleared", middle, icon, navi.transform);
		g.Match = Texture("navi_match", middle, icon, navi.transform);
		g.Next = Texture("navi_next", middle, icon, navi.transform);
		g.uTurn = Texture("navi_uturn", middle, icon, navi.transform);
		g.Wait = Texture("navi_wait", middle, icon, navi.transform);
		// Ten bar segments, each 10 pixels wide, are placed every 12 pixels. Segment 0 starts at
		// -60 and segment 9 at 48, ending at 58. They span y -64 to -54, just under the icons'
		// lower edge at -48.
		g.Bar = new GUITexture[10];
		for (int i = 0; i < g.Bar.Length; i++)
			g.Bar[i] = Texture("navi_bar_" + i, middle, new Rect(-60f + 12f * i, -64f, 10f, 10f), navi.transform);
		g.CircleTexName = "circle";
		g.ArrowTexName = "arrow";
		navi.feedback = Sound(navi.gameObject, "navi_feedback");
		navi.audWait = Sound(navi.gameObject, "navi_wait");
	}

	static VPWheelCollider Wheel(string name, Transform car, Vector3 local)
	{
		GameObject go = Child(name, car, local);
		VPWheelCollider wheel = go.AddComponent<VPWheelCollider>();
		// The radius of 0.33 equals the y of every wheel position that PlayerCar and PickupZone
		// pass, so each wheel centre sits one radius above its body origin. The visual is a
		// separate child given to wheelTransform, with _Intensity 2 set on its own material copy.
		wheel.wheelCollider.radius = 0.33f;
		GameObject visual = Child("mesh", go.transform, Vector3.zero);
		Mesh(visual, "wheel").sharedMaterial.SetFloat("_Intensity", 2f);
		wheel.wheelTransform = visual.transform;
		return wheel;
	}

	// the player's car: the vehicle asset with four wheels, the game's vehicle scripts, the chassis collider and the view points
	static GameObject PlayerCar(CarName name)
	{
		GameObject car = new GameObject(name.ToString());
		car.tag = "Player";
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 1200f;
		VPVehicleController vp = car.AddComponent<VPVehicleController>();
		// The front axle steers with ratio 1 and is driven; the rear axle only takes the
		// handbrake. The wheels sit 0.8 to either side and 1.3 forward or back, which gives a 2.6
		// wheelbase.
		vp.axles = new[] {
			new VPAxle { leftWheel = Wheel("wheel_FL", car.transform, new Vector3(-0.8f, 0.33f, 1.3f)), rightWheel = Wheel("wheel_FR", car.transform, new Vector3(0.8f, 0.33f, 1.3f)), steeringRatio = 1f, driven = true },
			new VPAxle { leftWheel = Wheel("wheel_RL", car.transform, new Vector3(-0.8f, 0.33f, -1.3f)), rightWheel = Wheel("wheel_RR", car.transform, new Vector3(0.8f, 0.33f, -1.3f)), handbrakeRatio = 1f } };
		vp.centerOfMass = Child("centerOfMass", car.transform, new Vector3(0f, 0.5f, 0f)).transform;
		Mesh(Child("Body", car.transform, Vector3.zero), "car_" + name).sharedMaterial.SetFloat("_Intensity", 1f);
		GameObject chassis = Child("chassis", car.transform, Vector3.zero);
		chassis.tag = "ChassisTag";
		chassis.layer = 9;
		// The box is 1.8 wide, 0.9 high and 4.2 long, centred 0.85 up, so it spans y 0.4 to 1.3
		// and z -2.1 to 2.1. The head and rear lights at z 2.1 and -2.1 therefore sit on its ends.
		Box(chassis, new Vector3(0f, 0.85f, 0f), new Vector3(1.8f, 0.9f, 4.2f));
		Child("camDefault", car.transform, new Vector3(0f, 0.8f, 0f));
		Child("camFront", car.transform, new Vector3(0f, 1.2f, 1.6f));
		Child("camRear", car.transform, new Vector3(0f, 1.2f, -2.4f));
		Child("camTop", car.transform, new Vector3(0f, 0f, 0f));
		// The link point and JointFwd both hold -2.3, which is 0.2 behind the chassis end.
		Child("link", car.transform, new Vector3(0f, 0.45f, -2.3f));

		VehicleCOM com = car.AddComponent<VehicleCOM>();
		com.Type = name;
		com.JointFwd = -2.3f;
		// The high and low wheel meshes are the same for the left and right sides.
		com.WheelLod.ModelLeftHi = com.WheelLod.ModelRightHi = Resources.Load<Mesh>("Meshes/wheel");
		com.WheelLod.ModelLeftLo = com.WheelLod.ModelRightLo = Resources.Load<Mesh>("Meshes/wheel_lo");
		com.WheelLod.MaterialHi = Resources.Load<Material>("Materials/wheel");
		com.WheelLod.MaterialLo = Resources.Load<Material>("Materials/wheel_lo");
		car.AddComponent<VehicleInput>();
		VehicleDriveControl drive = car.AddComponent<VehicleDriveControl>();
		drive.AutoClutch = drive.AutoShift = true;
		VehicleSound sound = car.AddComponent<VehicleSound>();
		sound.On.Clip = Resources.Load<AudioClip>("Sounds/engine_on");
		sound.Idle.Clip = Resources.Load<AudioClip>("Sounds/engine_idle");
		sound.Blend.Clip = Resources.Load<AudioClip>("Sounds/engine_blend");
		sound.StartEngine.Clip = Resources.Load<AudioClip>("Sounds/engine_start");
		sound.StopEngine.Clip = Resources.Load<AudioClip>("Sounds/engine_stop");
		sound.Brake.Clip = Resources.Load<AudioClip>("Sounds/brake");
		// One contact clip serves all five crash and scrape slots. Setting a field through the
		// foreach variable compiles only because DataSimple is a reference type, so the change
		// lands in the VehicleSound fields themselves.
		foreach (VehicleSound.DataSimple contact in new[] { sound.CrashFast, sound.CrashAverage, sound.CrashSlow, sound.HitPlastic, sound.Scrape })
			contact.Clip = Resources.Load<AudioClip>("Sounds/contact");
		sound.Blinker.On.Clip = Resources.Load<AudioClip>("Sounds/blinker_on");
		sound.Blinker.Off.Clip = Resources.Load<AudioClip>("Sounds/blinker_off");
		sound.Blinker.Loop.Clip = Resources.Load<AudioClip>("Sounds/blinker_loop");
		VehicleLights lights = car.AddComponent<VehicleLights>();
		// Each light is a mesh child at its spot on the body. The two blinkers share the
		// light_blink assets, but Mesh gives each one its own material copy.
		lights.Headlight.LightMesh = Mesh(Child("light_head", car.transform, new Vector3(0f, 0.7f, 2.1f)), "light_head");
		lights.BrakeLight.LightMesh = Mesh(Child("light_brake", car.transform, new Vector3(0f, 0.8f, -2.1f)), "light_brake");
		lights.ReverseLight.LightMesh = Mesh(Child("light_reverse", car.transform, new Vector3(0f, 0.6f, -2.1f)), "light_reverse");
		lights.Blinker.Left.LightMesh = Mesh(Child("light_blink_left", car.transform, new Vector3(-0.8f, 0.7f, 2.1f)), "light_blink");
		lights.Blinker.Right.LightMesh = Mesh(Child("light_blink_right", car.transform, new Vector3(0.8f, 0.7f, 2.1f)), "light_blink");
		VehicleExhaust exhaust = car.AddComponent<VehicleExhaust>();
		exhaust.PosA = Child("exhaust", car.transform, new Vector3(0.5f, 0.3f, -2.2f)).transform;
		car.AddComponent<VehicleCameraSetup>();
		return car;
	}

	/// <summary>A zone: ZoneControl and its ground mark, sized for what it takes in.</summary>
	static GameObject Zone(string name, bool trailerOnly, float width, float length)
	{
		// The mark's mesh and material are loaded under the zone's own name, so each registered
		// zone kind needs assets of that name (for example, one zone_Start_ per car). The mark's x
		// scale is the width and its z scale the length; y stays 1.
		ZoneControl zone = new GameObject(name).AddComponent<ZoneControl>();
		zone.TrailerOnly = trailerOnly;
		GameObject mark = Child("mark", zone.transform, Vector3.zero);
		Mesh(mark, name);
		mark.transform.localScale = new Vector3(width, 1f, length);
		return zone.gameObject;
	}

	// the pick-up zone brings its trailer, hitch point on the zone, standing behind it
	static GameObject PickupZone()
	{
		GameObject zone = Zone("zone_Pickup_trailer", true, 2f, 2f);
		GameObject trailer = Child("trailer", zone.transform, new Vector3(0f, 0f, -3f));
		trailer.AddComponent<Rigidbody>().mass = 600f;
		TrailerControl control = trailer.AddComponent<TrailerControl>();
		// The trailer stands 3 behind the zone centre, and JointOffset is also 3; the two values
		// match.
		control.JointOffset = 3f;
		Mesh(Child("Body", trailer.transform, Vector3.zero), "trailer");
		Box(Child("chassis", trailer.transform, Vector3.zero), new Vector3(0f, 0.8f, -0.4f), new Vector3(1.8f, 1f, 4f));
		control.BrakeLight = Mesh(Child("light_brake", trailer.transform, new Vector3(0f, 0.7f, -2.4f)), "trailer_light_brake");
		control.BlinkerLeft = Mesh(Child("light_blink_left", trailer.transform, new Vector3(-0.8f, 0.7f, -2.4f)), "trailer_light_blink");
		control.BlinkerRight = Mesh(Child("light_blink_right", trailer.transform, new Vector3(0.8f, 0.7f, -2.4f)), "trailer_light_blink");
		control.Reverse = Mesh(Child("light_reverse", trailer.transform, new Vector3(0f, 0.5f, -2.4f)), "trailer_light_reverse");
		control.Shadow.ShadowMesh = Mesh(Child("shadow", trailer.transform, Vector3.zero), "trailer_shadow");
		control.Shadow.source = trailer.transform;
		control.SfxRolling.Source = Sound(trailer, "trailer_rolling");
		control.SfxBrake.Source = Sound(trailer, "trailer_brake");
		control.SfxLink = Sound(trailer, "trailer_link");
		control.SfxUnlink = Sound(trailer, "trailer_unlink");
		control.SfxContact = Sound(trailer, "trailer_contact");
		// VPVehicleController is fetched, not added, so it must already be on the trailer once
		// TrailerControl is added. The trailer gets one axle, 1 behind its origin, with no
		// steering, drive or handbrake ratio set here.
		trailer.GetComponent<VPVehicleController>().axles = new[] { new VPAxle { leftWheel = Wheel("wheel_L", trailer.transform, new Vector3(-0.8f, 0.33f, -1f)), rightWheel = Wheel("wheel_R", trailer.transform, new Vector3(0.8f, 0.33f, -1f)) } };
		return zone;
	}

	static GameObject Hint(HintPointControl.HintTypes type)
	{
		GameObject hint = new GameObject("hint_" + type);
		Mesh(hint, "hint_" + type);
		hint.AddComponent<HintPointControl>().Type = type;
		return hint;
	}

	static GameObject Obstacle(ObstacleTypes type)
	{
		GameObject obstacle = new GameObject("obstacle_" + type);
		Mesh(obstacle, "obstacle_" + type);
		// A single cone weighs 4 and every other obstacle type weighs 60.
		obstacle.AddComponent<Rigidbody>().mass = type == ObstacleTypes.SingleCone ? 4f : 60f;
		ObstacleControl control = obstacle.AddComponent<ObstacleControl>();
		control.Type = type;
		// All three material levels receive the same material.
		control.MatLow = control.MatMedium = control.MatHigh = Resources.Load<Material>("Materials/obstacle_" + type);
		GameObject collider = Child("collider", obstacle.transform, Vector3.zero);
		collider.tag = "Obstacle";
		// The collider size depends on the type: a SingleCone is 0.4 by 0.8 by 0.4, a Pillar 0.5
		// by 1.1 by 0.5, and any other type a box 3 wide, 1 high and 0.4 deep. The Obstacle tag
		// goes on this child, not on the root.
		Vector3 size = type == ObstacleTypes.SingleCone ? new Vector3(0.4f, 0.8f, 0.4f) : type == ObstacleTypes.Pillar ? new Vector3(0.5f, 1.1f, 0.5f) : new Vector3(3f, 1f, 0.4f);
		Box(collider, Vector3.zero, size);
		// The box is centred on the origin, so a shadow at minus half its height lies at its
		// bottom face: -0.4 for a cone, -0.55 for a pillar and -0.5 otherwise.
		Mesh(Child("shadow", obstacle.transform, Vector3.down * size.y * 0.5f), "shadow");
		return obstacle;
	}

	// the engine starter button: tap it (or key I) to start the engine
	static GameObject Starter()
	{
		VehicleStarterButton starter = Ui<VehicleStarterButton>("vehicleStarter", Vector3.zero);
		// above the pause menu's buttons and clear of the steering wheel's touch area at its largest
		Rect inset = new Rect(-60f, -60f, 120f, 120f);
		Vector3 middle = new Vector3(0.5f, 0.85f, 1f);
		// The base sits at z 0, with the icon, the done icon and ten circle textures at z 1 on top
		// of it, all sharing one 120-pixel square. Only the base and the icon start enabled.
		Texture("base", middle, inset, starter.transform);
		Texture("icon", middle + Vector3.forward, inset, starter.transform);
		Texture("iconDone", middle + Vector3.forward, inset, starter.transform).enabled = false;
		for (int i = 0; i < 10; i++)
			Texture("circle_" + i, middle + Vector3.forward, inset, starter.transform).enabled = false;
		return starter.gameObject;
	}
}
