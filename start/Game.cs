// The engine's part: each scene and prefab the game's scripts load, built in code with only the objects,
// children and inspector values the scripts look up.
using System.Linq;
using UnityEngine;

public static partial class Game
{
	/// <summary>
	/// Copied into the main menu's LogActionUrl when the menu scene is built. A later change only
	/// reaches menus built after it.
	/// </summary>
	public static string StatsUrl = "";
	/// <summary>
	/// Read when the menu scene is built, both whole and as its prefix up to the last slash. It
	/// must not be null by then, because Substring and LastIndexOf are called on it.
	/// </summary>
	public static string AdsUrl = "";
	/// <summary>The mission file the next world scene opens in edit mode (the designer's `load NAME edit FILE`).</summary>
	public static string EditFile;

	/// <summary>
	/// Hands Engine every scene builder and prefab factory by the name the scripts load. The scene
	/// names match the ones LoaderControl and PolicyControl pass to Application.LoadLevel. The
	/// prefab paths match the Resources.Load paths, such as "UI/Global/RtLoader", which Loader
	/// instantiates. Renaming one side without the other leaves the load with nothing registered
	/// under that name.
	/// </summary>
	public static void Register()
	{
		// script execution order: the click manager first, then the setting rows that read it, then the menu controls
		Engine.ExecutionOrder[typeof(UiClickManager)] = -100;
		Engine.ExecutionOrder[typeof(MenuSettingsButton)] = -50;
		// the project's layers: 8 the roads and ground, 9 the player's chassis, 10 the chassis of the other cars;
		// a hit obstacle (moved to Ignore Raycast) no longer collides with the cars
		Engine.NameLayer(8, "Road");
		// Layer names are kept exactly as spelled. Anything that looks a layer up by name has to
		// use the same spelling.
		Engine.NameLayer(9, "chassie");
		Engine.NameLayer(10, "NpcChassie");
		// Layer 2 is Unity's built-in Ignore Raycast layer. Turning off its collisions with
		// Default (0), the player's chassis (9) and other chassis (10) also lets the litter pieces
		// that WorldEffects puts on layer 2 pass through cars. Road (8) still collides with layer
		// 2, so the pieces rest on the ground.
		foreach (int layer in new[] { 0, 9, 10 })
			Physics.IgnoreLayerCollision(layer, 2);
		Engine.AddScene("splash", Splash);
		Engine.AddScene("policy", Policy);
		// All four loader scenes share one builder. LoaderControl tells them apart by the loaded
		// scene's name, so the names registered here are the ones it compares against.
		foreach (string loader in new[] { "loader_t", "loader_s", "loader_m", "loader_w" })
			Engine.AddScene(loader, Loader);
		Engine.AddScene("tutorial", Tutorial);
		Engine.AddScene("menu", Menu);
		Engine.AddScene("rigs", Rigs);
		RegisterWorld();
		RegisterEndMenus();
		RegisterTraffic();
		// Registers one menu-car prefab per CarName value, under "PlayerMenu/" plus the value's
		// name. A new enum value also needs meshes named Meshes/NAME_body, NAME_wheels and
		// NAME_lights.
		foreach (CarName car in System.Enum.GetValues(typeof(CarName)))
		{
			// Each lambda captures its own local, so every prefab builds the car it was registered
			// for.
			string name = car.ToString();
			Engine.AddPrefab("PlayerMenu/" + name, () => MenuCar(name));
		}
		Engine.AddPrefab("UI/Global/RtLoader", RtLoader);
		// The inset starts at 0,0, so this 120 by 60 pixel texture hangs up and right from its
		// viewport point rather than being centred on it.
		Engine.AddPrefab("UI/Controls/mKey_blink_base", () => Texture("mKey_blink_base", Vector3.zero, new Rect(0f, 0f, 120f, 60f)).gameObject);
	}

	/// <summary>
	/// The parent is set before localPosition, so the position counts from the parent. For
	/// GUITexture and GUIText, x and y are viewport units (0 to 1) and z orders drawing, with
	/// higher z in front. A null parent makes the local position the world position.
	/// </summary>
	static T Ui<T>(string name, Vector3 viewport, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = viewport;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The inset is a pixel rectangle around the viewport point. For example, Rect(-64,-64,128,128)
	/// centres a 128 pixel square on it. The object's name also picks the texture under "UI/", so
	/// renaming an element changes its image.
	/// </summary>
	static GUITexture Texture(string name, Vector3 viewport, Rect inset, Transform parent = null)
	{
		GUITexture t = Ui<GUITexture>(name, viewport, parent);
		t.pixelInset = inset;
		t.texture = Resources.Load<Texture2D>("UI/" + name);
		return t;
	}

	/// <summary>
	/// The anchor decides which point of the text block sits on the viewport position, for example
	/// its middle or its upper-left corner.
	/// </summary>
	static GUIText Text(string name, Vector3 viewport, TextAnchor anchor, Transform parent = null)
	{
		GUIText t = Ui<GUIText>(name, viewport, parent);
		t.anchor = anchor;
		return t;
	}

	/// <summary>A UiButton with its "base" area (inset centred on the button) and caption.</summary>
	static UiButton Button(string name, Vector3 inside, Vector3 outside, Vector2 size, string en, string de, Transform parent = null)
	{
		// The button object sits at its outside position. The inside and outside points are both
		// stored on it for UiButton to use.
		UiButton b = Ui<UiButton>(name, outside, parent);
		b.PosInside = inside;
		b.PosOutside = outside;
		// The child has to be named "base", because Menu looks the background up with
		// FindChild("base"). Texture first loads "UI/base" by that name, and the assignment then
		// replaces it with "UI/button_" plus the button's name.
		Texture("base", Vector3.zero, new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y), b.transform).texture = Resources.Load<Texture2D>("UI/button_" + name);
		// The caption sits at local z 1 above the base's z 0, so it is drawn in front of the
		// button image.
		b.AttachedText.Node = Text("caption", Vector3.forward, TextAnchor.MiddleCenter, b.transform);
		b.AttachedText.CaptionEN = en;
		b.AttachedText.CaptionDE = de;
		return b;
	}

	/// <summary>
	/// Only loads and assigns the clip from "Sounds/". Playing, looping and volume are left to the
	/// caller; the menu music, for example, sets loop itself.
	/// </summary>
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
		// The icon and both type lines sit at z 1, while the glow effect sits at z 0. The glow is
		// therefore drawn behind them.
		wl.Icon = Texture("logo_icon", new Vector3(0.5f, 0.6f, 1f), new Rect(-64f, -64f, 128f, 128f));
		wl.FxA = Texture("logo_fx", new Vector3(0.5f, 0.6f, 0f), new Rect(-128f, -128f, 256f, 256f));
		wl.TypeA = Texture("logo_type_a", new Vector3(0.5f, 0.4f, 1f), new Rect(-200f, -20f, 400f, 40f));
		wl.TypeB = Texture("logo_type_b", new Vector3(0.5f, 0.35f, 1f), new Rect(-200f, -10f, 400f, 20f));
		wl.Associate = Texture("logo_associate", new Vector3(0.5f, 0.1f, 1f), new Rect(-100f, -20f, 200f, 40f));
		GameObject sound = new GameObject("logo_sound");
		wl.Audio = Sound(sound, "logo");
		// The logo sound gets its own object carrying GetAudioData, apart from the ping source on
		// the logo object.
		sound.AddComponent<GetAudioData>();
		wl.AudioPing = Sound(logo, "logo_ping");
		wl.Warning = Ui<GUIText>("legal_warning", new Vector3(0.5f, 0.6f, 1f));
		wl.Disclaim = Ui<GUIText>("legal_disclaim", new Vector3(0.5f, 0.4f, 1f));
		wl.warningMsg = "Drive carefully. Do not play while driving.";
		wl.disclaimMsg = "All vehicles and brands in this game are fictional.";
		// The fades are added to the legal texts' own objects and also listed on the controller.
		wl.LegalElements = new[] { wl.Warning.gameObject.AddComponent<UiFade>(), wl.Disclaim.gameObject.AddComponent<UiFade>() };
		foreach (UiFade fade in wl.LegalElements)
			fade.AutomaticStart = false;
		wl.glowShader = Resources.Load<Material>("Materials/logo_glow");
		// Curve keys are time and value pairs. The glow value rises from 0.5 at time 0 to 1.5 at
		// time 3, while its alpha climbs from 0 to 1 by time 1 and falls back to 0 at time 3.
		wl.glowAnim = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(3f, 1.5f));
		wl.glowAlpha = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f), new Keyframe(3f, 0f));
	}

	static GameObject RtLoader()
	{
		RTLoader loader = new GameObject("RtLoader").AddComponent<RTLoader>();
		// The cover is sized from Screen.width and Screen.height as read at build time, so a later
		// screen-size change does not resize it. Both cover and message start fully transparent.
		loader.blend = Texture("blend", Vector3.zero, new Rect(0f, 0f, Screen.width, Screen.height), loader.transform);
		loader.blend.color = Color.clear;
		loader.msg = Text("msg", new Vector3(0.5f, 0.5f, 1f), TextAnchor.MiddleCenter, loader.transform);
		loader.msg.color = Color.clear;
		return loader.gameObject;
	}

	static void Policy()
	{
		PolicyControl policy = new GameObject("policy").AddComponent<PolicyControl>();
		// PolicyControl picks between the two texts at Start by the system language, falling back
		// to English when the German text is empty.
		policy.Message = Text("tx_policy", new Vector3(0.1f, 0.85f, 1f), TextAnchor.UpperLeft);
		policy.PolicyEN = "PRIVACY POLICY\nThis game keeps your settings and records on this device only.\nWith a stats address set, it reports which mission you play and how it ends, with no personal data.\nTap ACCEPT to go on.";
		policy.PolicyDE = "DATENSCHUTZ\nDieses Spiel speichert Einstellungen und Rekorde nur auf diesem Gerät.\nMit einer Statistik-Adresse meldet es, welche Mission du spielst und wie sie endet, ohne persönliche Daten.\nTippe AKZEPTIEREN, um fortzufahren.";
		// The accept button's outside point is below the screen (y -0.3), and its inside point is
		// near the bottom (y 0.15).
		policy.Accept = Button("accept", new Vector3(0.5f, 0.15f, 0f), new Vector3(0.5f, -0.3f, 0f), new Vector2(320f, 80f), "ACCEPT", "AKZEPTIEREN");
	}

	// loader_t, loader_s, loader_m and loader_w: LoaderControl behind the loading overlay
	static void Loader()
	{
		new GameObject("loader").AddComponent<LoaderControl>();
		// Instantiate appends "(Clone)" to the copy's name, and renaming it keeps the plain
		// "RtLoader".
		Object.Instantiate(Resources.Load<RTLoader>("UI/Global/RtLoader")).name = "RtLoader";
	}

	/// <summary>
	/// The ghost position defaults to the origin, and every page's ghost faces the same way, 90
	/// degrees about y.
	/// </summary>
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
		tc.GhostCarShader = Resources.Load<Material>("Materials/ghost_car");
		// The ghost's two effect objects, named Lights and Trailer, become children of the ghost
		// node.
		tc.GhostCarFx = new[] { new GameObject("Lights"), new GameObject("Trailer") };
		foreach (GameObject fx in tc.GhostCarFx)
			fx.transform.parent = tc.ghostNode;
		tc.travelCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

		Transform ui = new GameObject("UI").transform;
		ui.parent = tut.transform;
		tc.uiNode = ui;
		Transform line = new GameObject("line_bottom").transform;
		line.parent = ui;
		// The bottom bar spans the screen width as read at build time and is 120 pixels high.
		Texture("base", Vector3.zero, new Rect(0f, 0f, Screen.width, 120f), line);
		Text("tx_content", Vector3.zero, TextAnchor.LowerLeft, line);
		Texture("heading", Vector3.zero, new Rect(0f, 0f, 160f, 40f), line);
		Text("tx_heading", Vector3.zero, TextAnchor.MiddleCenter, line);
		Texture("button", Vector3.zero, new Rect(-180f, -40f, 180f, 80f), line);
		Text("tx_button", Vector3.zero, TextAnchor.MiddleCenter, line);

		// These are the same two size buttons, with the same names and values, that the settings
		// menu builds for its control-sizes page.
		scs.ButtonScaleButtons = Button("scale_buttons", new Vector3(0.5f, 0.6f, 0f), new Vector3(0.5f, 1.5f, 0f), new Vector2(360f, 70f), "BUTTONS", "TASTEN");
		scs.ButtonScaleWheel = Button("scale_wheel", new Vector3(0.5f, 0.45f, 0f), new Vector3(0.5f, 1.5f, 0f), new Vector2(360f, 70f), "WHEEL", "LENKRAD");

		// Page cameras and targets are offsets from the simulated player at (57,0,-50). For
		// example, the first page's camera is at (49,6,-60) and looks at the player. The zone
		// pages place the ghost at (57,0,-35), and the last page looks at the other car at
		// (70,0,-38).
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

	/// <summary>
	/// One curve instance is shared by every field it is assigned to. Editing its keys changes all
	/// of them at once.
	/// </summary>
	static readonly AnimationCurve Linear = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

	static GameObject MenuCar(string name)
	{
		MenuCar car = new GameObject(name).AddComponent<MenuCar>();
		foreach (string part in new[] { "body", "wheels", "lights" })
		{
			GameObject go = new GameObject(part);
			go.transform.parent = car.transform;
			// Each part's mesh is loaded as Meshes/NAME_PART, for example Meshes/Eco_wheels. No
			// material is set on the renderer here.
			go.AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>("Meshes/" + name + "_" + part);
			go.AddComponent<MeshRenderer>();
		}
		return car.gameObject;
	}

	/// <summary>A menu template: a parent whose GUITexture and GUIText children start disabled (the scripts enable their copies).</summary>
	static T Template<T>(string name, Vector2 baseSize, string[] textures, string[] texts) where T : Component
	{
		// The template sits at the viewport centre, and the base and all its named children are
		// created disabled.
		T template = Ui<T>(name, new Vector3(0.5f, 0.5f, 0f));
		Texture("base", Vector3.zero, new Rect(-baseSize.x * 0.5f, -baseSize.y * 0.5f, baseSize.x, baseSize.y), template.transform).enabled = false;
		foreach (string texture in textures)
			Texture(texture, Vector3.forward, new Rect(-24f, -24f, 48f, 48f), template.transform).enabled = false;
		foreach (string text in texts)
			Text(text, Vector3.forward, TextAnchor.MiddleCenter, template.transform).enabled = false;
		return template;
	}

	/// <summary>
	/// Gives "circle_0" through "circle_9".
	/// </summary>
	static string[] Circles() { return System.Linq.Enumerable.Range(0, 10).Select(i => "circle_" + i).ToArray(); }

	static MenuSettingsButton SettingsRow(string name, Vector3 inside, params string[] captions)
	{
		// The row starts at x -0.5, off the left edge, at its inside height.
		MenuSettingsButton row = Ui<MenuSettingsButton>(name, new Vector3(-0.5f, inside.y, 0f));
		row.Inside = inside;
		row.Outside = new Vector3(-0.5f, inside.y, 0f);
		row.flyCurve = Linear;
		row.Fields = new MenuSettingsButton.SwitchData[captions.Length];
		Rect inset = new Rect(-150f, -18f, 300f, 36f);
		for (int i = 0; i < captions.Length; i++)
		{
			// The first field takes the row's own name, and with several captions the later fields
			// append an underscore and the caption. Quality, for example, gives Quality,
			// Quality_LOW, Quality_MEDIUM and Quality_HIGH.
			string field = name + (captions.Length > 1 && i > 0 ? "_" + captions[i] : "");
			MenuSettingsButton.SwitchData data = row.Fields[i] = new MenuSettingsButton.SwitchData { CaptionEN = captions[i] };
			data.Caption = Text("tx_" + field, Vector3.forward, TextAnchor.MiddleCenter, row.transform);
			// A one-caption row gets NAME_on and NAME_off textures. In a multi-caption row the
			// first field is a heading with a single texture named after the row and no negative,
			// while each option gets FIELD_on and FIELD_off.
			data.Positive = Texture(captions.Length > 1 && i == 0 ? field : field + "_on", Vector3.forward, inset, row.transform);
			if (captions.Length == 1 || i > 0)
				data.Negative = Texture(field + "_off", Vector3.forward, inset, row.transform);
		}
		return row;
	}

	// the main menu: MenuController with every page's buttons, the templates it copies, the car on show and the music
	static void Menu()
	{
		Vector2 wide = new Vector2(280f, 64f), small = new Vector2(200f, 64f);
		GameObject cam = new GameObject("camera");
		Camera camera = cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		MenuController menu = new GameObject("menu").AddComponent<MenuController>();
		menu.Cam = camera;
		menu.Look = new GameObject("look").transform;
		menu.SfxButton = Sound(menu.gameObject, "menu_button");
		menu.SfxDialog = Sound(menu.gameObject, "menu_dialog");

		MenuController.MainMenuData main = menu.MenuMain;
		// MORE GAMES last, with room below it for the ad image wsSuperAd hangs under it
		string[] mainNames = { "START", "SETTINGS", "ABOUT", "FACEBOOK", "EXIT", "MORE GAMES" };
		UiButton[] mainButtons = new UiButton[mainNames.Length];
		for (int i = 0; i < mainNames.Length; i++)
			mainButtons[i] = Button("main_" + mainNames[i].ToLowerInvariant().Replace(' ', '_'), new Vector3(0.82f, 0.9f - 0.12f * i, 0f), new Vector3(1.3f, 0.9f - 0.12f * i, 0f), wide, mainNames[i], "");
		main.Start = mainButtons[0]; main.Settings = mainButtons[1]; main.About = mainButtons[2];
		main.Fasche = mainButtons[3]; main.Exit = mainButtons[4]; main.More = mainButtons[5];
		main.LogActionUrl = StatsUrl;
		main.CameraPos = new Vector3(4f, 1.5f, -6f);
		main.LookPos = new Vector3(0f, 0.5f, 0f);
		wsSuperAd ad = new GameObject("superAd").AddComponent<wsSuperAd>();
		ad.ca = AdsUrl;
		// Keeps everything up to and including the last slash: a/b/c.png gives a/b/. With no
		// slash, LastIndexOf returns -1 and the prefix is cut to length zero.
		ad.caa = AdsUrl.Substring(0, AdsUrl.LastIndexOf('/') + 1);
		// This finds the "base" child that Button creates and uses its GUITexture as the reference
		// for the ad.
		ad.ReferenceField = main.More.transform.FindChild("base").guiTexture;
		main.adf = ad;

		MenuController.SettingsMenuData settings = menu.MenuSettings;
		settings.Name = Button("settings_name", new Vector3(0.5f, 0.92f, 0f), new Vector3(0.5f, 1.3f, 0f), wide, "SETTINGS", "EINSTELLUNGEN");
		settings.Back = Button("settings_back", new Vector3(0.1f, 0.08f, 0f), new Vector3(-0.3f, 0.08f, 0f), small, "BACK", "ZURÜCK");
		// The left column steps down 0.075 per row, from y 0.82 to 0.37. The two multi-choice rows
		// sit in a right column at x 0.72.
		settings.MusicMenu = SettingsRow("MusicMenu", new Vector3(0.3f, 0.82f, 0f), "MENU MUSIC");
		settings.MusicGame = SettingsRow("MusicGame", new Vector3(0.3f, 0.745f, 0f), "GAME MUSIC");
		settings.Toning = SettingsRow("Toning", new Vector3(0.3f, 0.67f, 0f), "TONING");
		settings.LegacyViewSwitching = SettingsRow("LegacyView", new Vector3(0.3f, 0.595f, 0f), "LEGACY VIEW SWITCH");
		settings.AutoDeturn = SettingsRow("AutoDetour", new Vector3(0.3f, 0.52f, 0f), "AUTO DETOUR");
		settings.RearView = SettingsRow("RearView", new Vector3(0.3f, 0.445f, 0f), "REAR VIEW");
		settings.ControlScaling = SettingsRow("ControlScaling", new Vector3(0.3f, 0.37f, 0f), "CONTROL SIZES");
		settings.Quality = SettingsRow("Quality", new Vector3(0.72f, 0.82f, 0f), "QUALITY", "LOW", "MEDIUM", "HIGH");
		settings.Steering = SettingsRow("Steering", new Vector3(0.72f, 0.5f, 0f), "STEERING", "WHEEL", "TILT", "ARROWS");
		settings.CameraPos = new Vector3(-3f, 1.2f, -5f);
		settings.LookPos = new Vector3(0f, 0.5f, 0f);

		MenuController.SettingsMenuScaleData scale = menu.MenuSettingsScale;
		scale.Name = Button("scale_name", new Vector3(0.5f, 0.92f, 0f), new Vector3(0.5f, 1.3f, 0f), wide, "CONTROL SIZES", "STEUERUNGSGRÖSSE");
		scale.Back = Button("scale_back", new Vector3(0.1f, 0.08f, 0f), new Vector3(-0.3f, 0.08f, 0f), small, "BACK", "ZURÜCK");
		// This copy of the control-size buttons lives under its own object, separate from the
		// tutorial's.
		scale.extNode = new GameObject("control_sizes").AddComponent<SetupControlSizes>();
		scale.extNode.ButtonScaleButtons = Button("scale_buttons", new Vector3(0.5f, 0.6f, 0f), new Vector3(0.5f, 1.5f, 0f), new Vector2(360f, 70f), "BUTTONS", "TASTEN");
		scale.extNode.ButtonScaleWheel = Button("scale_wheel", new Vector3(0.5f, 0.45f, 0f), new Vector3(0.5f, 1.5f, 0f), new Vector2(360f, 70f), "WHEEL", "LENKRAD");

		MenuController.MainAboutData about = menu.MenuAbout;
		about.Back = Button("about_back", new Vector3(0.1f, 0.08f, 0f), new Vector3(-0.3f, 0.08f, 0f), small, "BACK", "ZURÜCK");
		about.HeadAuthors = Button("about_authors", new Vector3(0.3f, 0.8f, 0f), new Vector3(-0.3f, 0.8f, 0f), wide, "AUTHORS", "AUTOREN");
		about.HeadST = Button("about_soundtrack", new Vector3(0.7f, 0.8f, 0f), new Vector3(1.3f, 0.8f, 0f), wide, "SOUNDTRACK", "MUSIK");
		about.Content = new[] {
			Button("about_studio", new Vector3(0.3f, 0.7f, 0f), new Vector3(-0.3f, 0.7f, 0f), wide, "QUASAVIO STUDIOS", ""),
			Button("about_music", new Vector3(0.7f, 0.7f, 0f), new Vector3(1.3f, 0.7f, 0f), wide, "STUDIO SOUNDS", "") };
		about.DBB = Button("about_reset", new Vector3(0.5f, 0.3f, 0f), new Vector3(0.5f, -0.3f, 0f), wide, "RESET PROGRESS", "FORTSCHRITT LÖSCHEN");
		about.CameraPos = new Vector3(0f, 3f, -7f);
		about.LookPos = new Vector3(0f, 0.5f, 0f);

		MenuController.CarSelectData cars = menu.MenuCarSelect;
		cars.Back = Button("cars_back", new Vector3(0.1f, 0.08f, 0f), new Vector3(-0.3f, 0.08f, 0f), small, "BACK", "ZURÜCK");
		cars.Previous = Button("cars_previous", new Vector3(0.08f, 0.5f, 0f), new Vector3(-0.3f, 0.5f, 0f), new Vector2(120f, 64f), "<", "");
		cars.Next = Button("cars_next", new Vector3(0.92f, 0.5f, 0f), new Vector3(1.3f, 0.5f, 0f), new Vector2(120f, 64f), ">", "");
		cars.Enter = Button("cars_enter", new Vector3(0.5f, 0.12f, 0f), new Vector3(0.5f, -0.3f, 0f), wide, "ENTER", "AUSWÄHLEN");
		// Enter and Lock share one position.
		cars.Lock = Button("cars_lock", new Vector3(0.5f, 0.12f, 0f), new Vector3(0.5f, -0.3f, 0f), wide, "LOCKED", "GESPERRT");
		cars.Name = Button("cars_name", new Vector3(0.5f, 0.9f, 0f), new Vector3(0.5f, 1.3f, 0f), wide, "", "");
		cars.InfoPoints = Button("cars_points", new Vector3(0.2f, 0.8f, 0f), new Vector3(-0.3f, 0.8f, 0f), wide, "POINTS", "PUNKTE");
		cars.InfoAchievement = Button("cars_achievements", new Vector3(0.8f, 0.8f, 0f), new Vector3(1.3f, 0.8f, 0f), wide, "ACHIEVEMENTS", "ERFOLGE");
		cars.Load = Button("cars_loading", new Vector3(0.5f, 0.5f, 0f), new Vector3(0.5f, -0.3f, 0f), small, "LOADING", "LADE");
		cars.CameraPos = new Vector3(3f, 1.2f, -5f);
		cars.LookPos = new Vector3(0f, 0.6f, 0f);

		MenuController.MissionSelectData missions = menu.MenuMissionSelect;
		missions.Back = Button("missions_back", new Vector3(0.1f, 0.08f, 0f), new Vector3(-0.3f, 0.08f, 0f), small, "BACK", "ZURÜCK");
		missions.Name = Button("missions_name", new Vector3(0.5f, 0.92f, 0f), new Vector3(0.5f, 1.3f, 0f), wide, "", "");
		missions.Previous = Button("missions_previous", new Vector3(0.06f, 0.48f, 0f), new Vector3(-0.3f, 0.48f, 0f), new Vector2(100f, 64f), "<", "");
		missions.Next = Button("missions_next", new Vector3(0.94f, 0.48f, 0f), new Vector3(1.3f, 0.48f, 0f), new Vector2(100f, 64f), ">", "");
		missions.CameraPos = new Vector3(0f, 6f, -4f);
		menu.MissionDisplay.CameraPos = new Vector3(0f, 8f, -2f);

		GameObject blend = new GameObject("superblend");
		UiTextureBuilder blendTex = blend.AddComponent<UiTextureBuilder>();
		blendTex.TexName = "superblend";
		blendTex.Stretch = UiTextureBuilder.StretchMode.FullScreen;
		blendTex.AnchorAt = UiTextureBuilder.Anchors.BottomLeft;
		// Superblend sits on the same object as the full-screen UiTextureBuilder, which loads the
		// "superblend" texture.
		menu.SuperBlend = blend.AddComponent<Superblend>();

		menu.LoadedCar.MatBody = Resources.Load<Material>("Materials/menu_car_body");
		menu.LoadedCar.MatWheel = Resources.Load<Material>("Materials/menu_car_wheel");
		menu.LoadedCar.MatLight = Resources.Load<Material>("Materials/menu_car_light");
		menu.LoadedCar.MatShadow = Resources.Load<Material>("Materials/menu_car_shadow");
		menu.LoadedCar.ShadeBody = Resources.Load<Cubemap>("Cubemaps/body");
		menu.LoadedCar.ShadeWheels = Resources.Load<Cubemap>("Cubemaps/wheels");
		GameObject leak = new GameObject("light_leak");
		leak.AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>("Meshes/light_leak");
		menu.LightLeak.Source = leak.AddComponent<MeshRenderer>();
		// The same light-leak material is set on the renderer and kept in Mat.
		menu.LightLeak.Mat = menu.LightLeak.Source.sharedMaterial = Resources.Load<Material>("Materials/light_leak");

		// A mission card gets ten circles plus the done and undone achievement marks. It is placed
		// below the screen at y -1.
		MenuMissionButton card = Template<MenuMissionButton>("mission_card", new Vector2(240f, 180f), Circles().Concat(new[] { "aDone", "aUndone" }).ToArray(), new[] { "number", "points", "rating_prefix", "rating_sign" });
		card.Slow = card.Medium = card.Fast = Linear;
		card.transform.position = new Vector3(0.5f, -1f, 0f);
		// The dialog has the same ten circles plus its icons and texts.
		MenuMissionDialog dialog = Template<MenuMissionDialog>("mission_dialog", new Vector2(640f, 320f), Circles().Concat(new[] { "icon_achie", "icon_achie_done", "icon_timer", "icon_trailer", "icon_record" }).ToArray(),
			new[] { "number", "txRecord", "txStart", "txCancel", "rating_prefix", "rating_sign" });
		dialog.flyCurve = Linear;
		// The dialog starts off the right edge at x 1.25, with z 1.
		dialog.transform.position = new Vector3(1.25f, 0.5f, 1f);
		// Of the unlock-info template, only its curve is set here, and no field keeps a reference
		// to it.
		Template<MenuUnlockInfo>("unlock_info", new Vector2(600f, 40f), new[] { "status_pos", "status_neg" }, new[] { "msg" }).flyCurve = Linear;

		// The version text sits at the bottom centre, and UiShwubble is added to it.
		Text("version", new Vector3(0.5f, 0.02f, 1f), TextAnchor.LowerCenter).gameObject.AddComponent<UiShwubble>();
		GameObject music = new GameObject("menu_music");
		// The menu music loops, and AudioFadeIn is added on the same object.
		Sound(music, "menu_music").loop = true;
		music.AddComponent<AudioFadeIn>();
	}
}
