// The menus a mission ends or pauses in, as prefabs GamePlayControl opens, and the rank fields of the success screen.
using UnityEngine;

public static partial class Game
{
	/// <summary>
	/// Each path maps to a builder, and Engine.Prefab runs that builder once, on the first request,
	/// and keeps the result, so the language and the screen size are read at that first build.
	/// </summary>
	static void RegisterEndMenus()
	{
		Engine.AddPrefab("UI/ingame_menu/success", SuccessMenu);
		Engine.AddPrefab("UI/ingame_menu/fail", FailMenu);
		Engine.AddPrefab("UI/ingame_menu/pause", PauseMenu);
		// The two rank fields differ only in name and font size, 40 against 52.
		Engine.AddPrefab("UI/ingame_menu/ranks_default", () => RankField("ranks_default", 40));
		Engine.AddPrefab("UI/ingame_menu/rank_ultimate", () => RankField("rank_ultimate", 52));
	}

	static GameObject RankField(string name, int size)
	{
		GUIText text = Text(name, new Vector3(0.5f, 0.62f, 3f), TextAnchor.MiddleCenter);
		text.fontSize = size;
		// IngameRankField.Startup later fills in the rank sign and its colour.
		text.gameObject.AddComponent<IngameRankField>();
		return text.gameObject;
	}

	/// <summary>An end menu element: a handle flying from out to in, its graphic, and a caption and value field when given.</summary>
	static SuccessMenuControl.ElementData Element(string name, Transform menu, Vector3 vIn, Vector2 size, string en = null, string de = null, bool field = false, float delay = 0f)
	{
		Transform handle = Child(name, menu, Vector3.zero).transform;
		// vOut lies 1.2 below vIn, so a button at y 0.12 starts at -1.08; the German caption falls
		// back to the English one, then to empty.
		SuccessMenuControl.ElementData e = new SuccessMenuControl.ElementData { handle = handle, vIn = vIn, vOut = new Vector3(vIn.x, vIn.y - 1.2f, vIn.z), Delay = delay, captionEN = en ?? "", captionDE = de ?? en ?? "" };
		// The handle is placed at vOut first, so each element starts from its out position.
		handle.position = e.vOut;
		// The graphic's rect is centred on the handle: a 240 by 64 button spans -120 to 120 and
		// -32 to 32.
		e.graphic = Texture(name, Vector3.zero, new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y), handle);
		if (en != null)
			e.caption = Text("caption", Vector3.forward, TextAnchor.MiddleCenter, handle);
		// With a value field, the caption moves up to 0.25 and the field sits at -0.2.
		if (field)
		{
			e.captionPos = new Vector2(0f, 0.25f);
			e.field = Text("field", Vector3.forward, TextAnchor.MiddleCenter, handle);
			e.fieldPos = new Vector2(0f, -0.2f);
		}
		return e;
	}

	static T EndMenu<T>(string name, string music) where T : Component
	{
		T menu = new GameObject(name).AddComponent<T>();
		// A full-screen texture, built fully transparent and sized from the screen at build time.
		Texture("blend", Vector3.zero, new Rect(0f, 0f, Screen.width, Screen.height), menu.transform).color = Color.clear;
		// Pause passes null and so gets no music child.
		if (music != null)
			Sound(Child("audio_music", menu.transform, Vector3.zero), music).loop = true;
		return menu;
	}

	static Vector2 MenuButton { get { return new Vector2(240f, 64f); } }
	/// <summary>
	/// MenuLine reads Screen.width when the menu is built, so a line spans the width set at that
	/// moment.
	/// </summary>
	static Vector2 MenuLine { get { return new Vector2(Screen.width, 8f); } }

	static GameObject SuccessMenu()
	{
		SuccessMenuControl menu = EndMenu<SuccessMenuControl>("success", "music_success");
		Transform t = menu.transform;
		Sound(Child("audio_fx", t, Vector3.zero), "counter");
		// Buttons come in at 0.4, 0.5 and 0.6 seconds from left to right; the lines get no caption
		// and delay 0.
		menu.buttonQuit = Element("button_quit", t, new Vector3(0.25f, 0.12f, 2f), MenuButton, "QUIT", "BEENDEN", false, 0.4f);
		menu.buttonRestart = Element("button_restart", t, new Vector3(0.5f, 0.12f, 2f), MenuButton, "RESTART", "NEUSTART", false, 0.5f);
		menu.buttonNext = Element("button_next", t, new Vector3(0.75f, 0.12f, 2f), MenuButton, "NEXT", "WEITER", false, 0.6f);
		menu.lineTop = Element("line_top", t, new Vector3(0.5f, 0.85f, 1f), MenuLine);
		menu.lineBottom = Element("line_bottom", t, new Vector3(0.5f, 0.22f, 1f), MenuLine);
		Vector2 rating = new Vector2(140f, 80f);
		// Four rating boxes, 0.12 apart from x 0.32 to 0.68, with delays rising by 0.3 from 0.8 to
		// 1.7.
		menu.ratingPrecision = Element("rating_precision", t, new Vector3(0.32f, 0.45f, 2f), rating, "PRECISION", "PRÄZISION", true, 0.8f);
		menu.ratingTime = Element("rating_time", t, new Vector3(0.44f, 0.45f, 2f), rating, "TIME", "ZEIT", true, 1.1f);
		menu.ratingLife = Element("rating_life", t, new Vector3(0.56f, 0.45f, 2f), rating, "LIVES", "LEBEN", true, 1.4f);
		menu.ratingSector = Element("rating_sector", t, new Vector3(0.68f, 0.45f, 2f), rating, "SECTOR", "SEKTOR", true, 1.7f);
		menu.BestTime = Element("best_time", t, new Vector3(0.5f, 0.31f, 2f), new Vector2(260f, 70f), "NEW BEST TIME", "NEUE BESTZEIT", true, 2f);
		// The done and missed achievements share one spot and one delay.
		menu.AchievementPos = Element("achievement_done", t, new Vector3(0.5f, 0.75f, 2f), new Vector2(360f, 50f), "ACHIEVEMENT DONE", "ERFOLG ERREICHT", false, 2.2f);
		menu.AchievementNeg = Element("achievement_missed", t, new Vector3(0.5f, 0.75f, 2f), new Vector2(360f, 50f), "ACHIEVEMENT MISSED", "ERFOLG VERPASST", false, 2.2f);
		return menu.gameObject;
	}

	static GameObject FailMenu()
	{
		FailMenuControl menu = EndMenu<FailMenuControl>("fail", "music_fail");
		Transform t = menu.transform;
		// The failure text is picked by language when the prefab is built, not each time the menu
		// opens.
		Text("tx_failed", new Vector3(0.5f, 0.55f, 3f), TextAnchor.MiddleCenter, t).text = gSys.Info.SysLang == "German" ? "MISSION GESCHEITERT" : "MISSION FAILED";
		menu.buttonQuit = Element("button_quit", t, new Vector3(0.35f, 0.12f, 2f), MenuButton, "QUIT", "BEENDEN", false, 0.2f);
		menu.buttonRestart = Element("button_restart", t, new Vector3(0.65f, 0.12f, 2f), MenuButton, "RESTART", "NEUSTART", false, 0.3f);
		menu.lineTop = Element("line_top", t, new Vector3(0.5f, 0.85f, 1f), MenuLine);
		menu.lineBottom = Element("line_bottom", t, new Vector3(0.5f, 0.22f, 1f), MenuLine);
		return menu.gameObject;
	}

	static GameObject PauseMenu()
	{
		PauseMenuControl menu = EndMenu<PauseMenuControl>("pause", null);
		Transform t = menu.transform;
		// Resume takes the default delay 0, and restart and quit follow in 0.05-second steps,
		// stacked 0.12 apart going down.
		menu.buttonResume = Element("button_resume", t, new Vector3(0.5f, 0.6f, 2f), MenuButton, "RESUME", "WEITER");
		menu.buttonRestart = Element("button_restart", t, new Vector3(0.5f, 0.48f, 2f), MenuButton, "RESTART", "NEUSTART", false, 0.05f);
		menu.buttonQuit = Element("button_quit", t, new Vector3(0.5f, 0.36f, 2f), MenuButton, "QUIT", "BEENDEN", false, 0.1f);
		menu.lineTop = Element("line_top", t, new Vector3(0.5f, 0.8f, 1f), MenuLine);
		menu.lineBottom = Element("line_bottom", t, new Vector3(0.5f, 0.25f, 1f), MenuLine);
		return menu.gameObject;
	}
}
