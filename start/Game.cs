// The engine's part: each scene and prefab the game's scripts load, built in code with only the objects,
// children and inspector values the scripts look up.
using UnityEngine;

public static class Game
{
	public static string StatsUrl = "";
	public static string AdsUrl = "";

	public static void Register()
	{
		Engine.AddScene("splash", Splash);
		Engine.AddScene("policy", Policy);
		foreach (string loader in new[] { "loader_t", "loader_s", "loader_m", "loader_w" })
			Engine.AddScene(loader, Loader);
		Engine.AddScene("tutorial", Tutorial);
		Engine.AddPrefab("UI/Global/RtLoader", RtLoader);
		Engine.AddPrefab("UI/Controls/mKey_blink_base", () => Texture("mKey_blink_base", Vector3.zero, new Rect(0f, 0f, 120f, 60f)).gameObject);
	}

	static T Ui<T>(string name, Vector3 viewport, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = viewport;
		return go.AddComponent<T>();
	}

	static GUITexture Texture(string name, Vector3 viewport, Rect inset, Transform parent = null)
	{
		GUITexture t = Ui<GUITexture>(name, viewport, parent);
		t.pixelInset = inset;
		t.texture = Resources.Load<Texture2D>("UI/" + name);
		return t;
	}

	static GUIText Text(string name, Vector3 viewport, TextAnchor anchor, Transform parent = null)
	{
		GUIText t = Ui<GUIText>(name, viewport, parent);
		t.anchor = anchor;
		return t;
	}

	/// <summary>A UiButton with its "base" area (inset centred on the button) and caption.</summary>
	static UiButton Button(string name, Vector3 inside, Vector3 outside, Vector2 size, string en, string de, Transform parent = null)
	{
		UiButton b = Ui<UiButton>(name, outside, parent);
		b.PosInside = inside;
		b.PosOutside = outside;
		Texture("base", Vector3.zero, new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y), b.transform).texture = Resources.Load<Texture2D>("UI/button_" + name);
		b.AttachedText.Node = Text("caption", Vector3.forward, TextAnchor.MiddleCenter, b.transform);
		b.AttachedText.CaptionEN = en;
		b.AttachedText.CaptionDE = de;
		return b;
	}

	static AudioSource Sound(GameObject on, string clip)
	{
		AudioSource source = on.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>("Sounds/" + clip);
		return source;
	}

	// scene 0: the studio logo, then the legal lines, then on by TeaserController
	static void Splash()
	{
		GameObject logo = new GameObject("teaser");
		logo.AddComponent<AudioListener>();
		WsLogoController wl = logo.AddComponent<WsLogoController>();
		TeaserController teaser = logo.AddComponent<TeaserController>();
		teaser.SignFor = TeaserController.SignData.GooglePlay;
		wl.Icon = Texture("logo_icon", new Vector3(0.5f, 0.6f, 1f), new Rect(-64f, -64f, 128f, 128f));
		wl.FxA = Texture("logo_fx", new Vector3(0.5f, 0.6f, 0f), new Rect(-128f, -128f, 256f, 256f));
		wl.TypeA = Texture("logo_type_a", new Vector3(0.5f, 0.4f, 1f), new Rect(-200f, -20f, 400f, 40f));
		wl.TypeB = Texture("logo_type_b", new Vector3(0.5f, 0.35f, 1f), new Rect(-200f, -10f, 400f, 20f));
		wl.Associate = Texture("logo_associate", new Vector3(0.5f, 0.1f, 1f), new Rect(-100f, -20f, 200f, 40f));
		GameObject sound = new GameObject("logo_sound");
		wl.Audio = Sound(sound, "logo");
		sound.AddComponent<GetAudioData>();
		wl.AudioPing = Sound(logo, "logo_ping");
		wl.Warning = Ui<GUIText>("legal_warning", new Vector3(0.5f, 0.6f, 1f));
		wl.Disclaim = Ui<GUIText>("legal_disclaim", new Vector3(0.5f, 0.4f, 1f));
		wl.warningMsg = "Drive carefully. Do not play while driving.";
		wl.disclaimMsg = "All vehicles and brands in this game are fictional.";
		wl.LegalElements = new[] { wl.Warning.gameObject.AddComponent<UiFade>(), wl.Disclaim.gameObject.AddComponent<UiFade>() };
		foreach (UiFade fade in wl.LegalElements)
			fade.AutomaticStart = false;
		wl.glowShader = new Material();
		wl.glowAnim = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(3f, 1.5f));
		wl.glowAlpha = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f), new Keyframe(3f, 0f));
	}

	static GameObject RtLoader()
	{
		RTLoader loader = new GameObject("RtLoader").AddComponent<RTLoader>();
		loader.blend = Texture("blend", Vector3.zero, new Rect(0f, 0f, Screen.width, Screen.height), loader.transform);
		loader.blend.color = Color.clear;
		loader.msg = Text("msg", new Vector3(0.5f, 0.5f, 1f), TextAnchor.MiddleCenter, loader.transform);
		loader.msg.color = Color.clear;
		return loader.gameObject;
	}

	static void Policy()
	{
		PolicyControl policy = new GameObject("policy").AddComponent<PolicyControl>();
		policy.Message = Text("tx_policy", new Vector3(0.1f, 0.85f, 1f), TextAnchor.UpperLeft);
		policy.PolicyEN = "PRIVACY POLICY\nThis game keeps your settings and records on this device only.\nWith a stats address set, it reports which mission you play and how it ends, with no personal data.\nTap ACCEPT to go on.";
		policy.PolicyDE = "DATENSCHUTZ\nDieses Spiel speichert Einstellungen und Rekorde nur auf diesem Gerät.\nMit einer Statistik-Adresse meldet es, welche Mission du spielst und wie sie endet, ohne persönliche Daten.\nTippe AKZEPTIEREN, um fortzufahren.";
		policy.Accept = Button("accept", new Vector3(0.5f, 0.15f, 0f), new Vector3(0.5f, -0.3f, 0f), new Vector2(320f, 80f), "ACCEPT", "AKZEPTIEREN");
	}

	// loader_t, loader_s, loader_m and loader_w: LoaderControl behind the loading overlay
	static void Loader()
	{
		new GameObject("loader").AddComponent<LoaderControl>();
		Object.Instantiate(Resources.Load<RTLoader>("UI/Global/RtLoader")).name = "RtLoader";
	}

	static TutorialControl.TutPageData Page(string headEn, string en, string headDe, string de, Vector3 cam, Vector3 look, Vector3 ghost = default(Vector3), bool trailer = false)
	{
		return new TutorialControl.TutPageData { HeadEn = headEn, En = en, HeadDe = headDe, De = de, cPos = cam, tPos = look, ghostPos = ghost, ghostRot = new Vector3(0f, 90f, 0f), ghostTrailer = trailer };
	}

	static void Tutorial()
	{
		GameObject cam = new GameObject("camera");
		Camera camera = cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		cam.transform.position = new Vector3(40f, 12f, -60f);
		GameObject tut = new GameObject("tutorial");
		SetupControlSizes scs = tut.AddComponent<SetupControlSizes>();
		TutorialControl tc = tut.AddComponent<TutorialControl>();
		tc.Cam = camera;
		tc.Look = new GameObject("look").transform;
		tc.simPlayer = new GameObject("player").transform;
		tc.simPlayer.position = new Vector3(57f, 0f, -50f);
		tc.Npc = new GameObject("npc").transform;
		tc.Npc.position = new Vector3(70f, 0f, -38f);
		tc.ghostNode = new GameObject("ghost").transform;
		tc.GhostCarShader = new Material();
		tc.GhostCarFx = new[] { new GameObject("Lights"), new GameObject("Trailer") };
		foreach (GameObject fx in tc.GhostCarFx)
			fx.transform.parent = tc.ghostNode;
		tc.travelCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

		Transform ui = new GameObject("UI").transform;
		ui.parent = tut.transform;
		tc.uiNode = ui;
		Transform line = new GameObject("line_bottom").transform;
		line.parent = ui;
		Texture("base", Vector3.zero, new Rect(0f, 0f, Screen.width, 120f), line);
		Text("tx_content", Vector3.zero, TextAnchor.LowerLeft, line);
		Texture("heading", Vector3.zero, new Rect(0f, 0f, 160f, 40f), line);
		Text("tx_heading", Vector3.zero, TextAnchor.MiddleCenter, line);
		Texture("button", Vector3.zero, new Rect(-180f, -40f, 180f, 80f), line);
		Text("tx_button", Vector3.zero, TextAnchor.MiddleCenter, line);

		scs.ButtonScaleButtons = Button("scale_buttons", new Vector3(0.5f, 0.6f, 0f), new Vector3(0.5f, 1.5f, 0f), new Vector2(360f, 70f), "BUTTONS", "TASTEN");
		scs.ButtonScaleWheel = Button("scale_wheel", new Vector3(0.5f, 0.45f, 0f), new Vector3(0.5f, 1.5f, 0f), new Vector2(360f, 70f), "WHEEL", "LENKRAD");

		Vector3 player = tc.simPlayer.position;
		tc.TutPages = new[] {
			Page("WELCOME", "Park the car in each zone, in order, before the time runs out.", "WILLKOMMEN", "Parke das Auto der Reihe nach in jeder Zone, bevor die Zeit abläuft.", player + new Vector3(-8f, 6f, -10f), player),
			Page("CONTROLS", "Set the size of the buttons and of the steering wheel with - and +.", "STEUERUNG", "Stelle die Größe der Tasten und des Lenkrads mit - und + ein.", player + new Vector3(0f, 4f, -8f), player),
			Page("ENGINE", "Tap the starter button to start the engine. The mission starts with it.", "MOTOR", "Tippe auf den Startknopf, um den Motor zu starten. Damit beginnt die Mission.", player + new Vector3(3f, 2f, -4f), player),
			Page("DRIVING", "Steer with the wheel, drive with the pedals on the right; the camera buttons switch the view.", "FAHREN", "Lenke mit dem Lenkrad, fahre mit den Pedalen rechts; die Kamera-Tasten wechseln die Sicht.", player + new Vector3(-6f, 5f, -12f), player + new Vector3(0f, 0f, 10f)),
			Page("ZONES", "The arrow leads to the next zone. Stand still inside it until it clears.", "ZONEN", "Der Pfeil führt zur nächsten Zone. Bleib darin stehen, bis sie erledigt ist.", player + new Vector3(6f, 8f, 5f), player + new Vector3(0f, 0f, 15f), player + new Vector3(0f, 0f, 15f)),
			Page("PRECISION", "The better you stand in the zone, the higher your rank.", "PRÄZISION", "Je genauer du in der Zone stehst, desto besser dein Rang.", player + new Vector3(0f, 12f, 10f), player + new Vector3(0f, 0f, 15f), player + new Vector3(0f, 0f, 15f)),
			Page("TRAILER", "Some missions give you a trailer to pick up and park.", "ANHÄNGER", "Manche Missionen geben dir einen Anhänger zum Abholen und Parken.", player + new Vector3(10f, 6f, 20f), player + new Vector3(0f, 0f, 25f), player + new Vector3(0f, 0f, 25f), true),
			Page("LIVES", "Each hit costs a life. Without lives, or time, the mission fails.", "LEBEN", "Jeder Treffer kostet ein Leben. Ohne Leben oder Zeit scheitert die Mission.", player + new Vector3(-10f, 6f, 0f), player),
			Page("TRAFFIC", "Watch the traffic: other cars do not wait for you.", "VERKEHR", "Achte auf den Verkehr: andere Autos warten nicht auf dich.", player + new Vector3(-15f, 8f, -5f), tc.Npc.position)
		};
	}
}
