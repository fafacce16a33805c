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
}
