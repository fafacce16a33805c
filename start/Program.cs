// The start program: does the engine's part (the scenes and prefabs, built in code), runs the frame loop
// headless and feeds typed commands in as input. See README.md for the options and commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// Options come in name-value pairs; a trailing name with no value is skipped, and an
		// unknown name ends the program with code 2 before anything is built.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--screen":
					// For example, 800x480 gives a width of 800 and a height of 480.
					string[] size = args[i + 1].Split('x');
					Screen.width = int.Parse(size[0], CultureInfo.InvariantCulture);
					Screen.height = int.Parse(size[1], CultureInfo.InvariantCulture);
					break;
				case "--data": Application.persistentDataPath = Path.GetFullPath(args[i + 1]); break;
				case "--stats": Game.StatsUrl = args[i + 1]; break;
				case "--ads": Game.AdsUrl = args[i + 1]; break;
				// Device type names match regardless of case.
				case "--device": SystemInfo.deviceType = (DeviceType)Enum.Parse(typeof(DeviceType), args[i + 1], true); break;
				default:
					Console.Error.WriteLine("unknown option " + args[i]);
					return 2;
			}
		}
		// Registration has to come first so that scene 0 can be built.
		Game.Register();
		Engine.LoadNow(0);
		string line;
		// The loop ends on an application quit, at the end of input or on a quit command, and Main
		// then returns 0.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			if (!Run(line.Trim()))
				break;
		return 0;
	}

	/// <summary>
	/// Invariant culture, so 0.5 parses the same under every system locale.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Wait(float seconds)
	{
		// The 1E-4 slack keeps float drift from adding a frame: thirty steps of 1/30 can total
		// slightly under 1, which would otherwise run a 31st frame. A wait of zero runs no frame.
		for (float t = 0f; t < seconds - 1E-4f && !Application.quitRequested; t += Engine.FrameTime)
			Engine.Frame();
	}

	/// <summary>Runs one command; false on quit.</summary>
	public static bool Run(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing.
		if (w.Length == 0 || w[0].StartsWith("#"))
			return true;
		switch (w[0])
		{
			case "wait":
				Wait(Number(w[1]));
				break;
			case "tap":
				// Press and release land in separate frames, so scripts see the button go down and
				// then come up.
				Input.SetMouse(new Vector2(Number(w[1]), Number(w[2])), true);
				Engine.Frame();
				Input.SetMouse(new Vector2(Number(w[1]), Number(w[2])), false);
				Engine.Frame();
				break;
			case "hold":
				// hold x y seconds keeps the button down through Wait, then releases it in one
				// more frame.
				Input.SetMouse(new Vector2(Number(w[1]), Number(w[2])), true);
				Wait(Number(w[3]));
				Input.SetMouse(new Vector2(Number(w[1]), Number(w[2])), false);
				Engine.Frame();
				break;
			case "drag":
				Vector2 from = new Vector2(Number(w[1]), Number(w[2])), to = new Vector2(Number(w[3]), Number(w[4]));
				// w[5] is the duration, and each frame moves the pointer FrameTime's share of the
				// way, so 0.3 s at 1/30 gives about nine or ten steps; then one frame is held at
				// the end point and one more releases.
				for (float t = 0f; t < Number(w[5]); t += Engine.FrameTime)
				{
					Input.SetMouse(Vector2.Lerp(from, to, t / Number(w[5])), true);
					Engine.Frame();
				}
				Input.SetMouse(to, true);
				Engine.Frame();
				Input.SetMouse(to, false);
				Engine.Frame();
				break;
			case "tilt":
				// Only the x tilt comes from the command, with y 0 and z -1; no frame runs, so it
				// takes effect with the next command that runs frames.
				Input.acceleration = new Vector3(Number(w[1]), 0f, -1f);
				break;
			case "key":
				// key name [seconds]: held down for one frame plus the optional hold, then
				// released in one more frame.
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
				Input.SetKey(key, true);
				Engine.Frame();
				Wait(w.Length > 2 ? Number(w[2]) : 0f);
				Input.SetKey(key, false);
				Engine.Frame();
				break;
			case "show":
				Show();
				break;
			case "load":
				// load scene edit file sets Game.EditFile to the file's full path; any other form
				// clears it.
				Game.EditFile = w.Length > 3 && w[2] == "edit" ? Path.GetFullPath(w[3]) : null;
				Application.LoadLevel(w[1]);
				Engine.Frame();
				break;
			case "save":
				// Any exception from saving is printed and the command loop goes on.
				try { UnityEngine.Object.FindObjectOfType<Mission>().Save(); }
				catch (Exception e) { Engine.ReportException(e); }
				break;
			case "find":
				// With no argument the part is empty, and every name contains the empty string, so
				// all objects are listed.
				Find(w.Length > 1 ? w[1] : "");
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + w[0]);
				break;
		}
		return true;
	}

	/// <summary>
	/// The full hierarchy path, for example success/button_quit/caption.
	/// </summary>
	static string Path2(Transform t) { return t.parent == null ? t.name : Path2(t.parent) + "/" + t.name; }

	static void Show()
	{
		Console.WriteLine("[show] scene " + Application.loadedLevelName);
		foreach (GameObject go in Engine.Objects.Where(g => g.activeInHierarchy))
		{
			GUIText text = go.GetComponent<GUIText>();
			Rect screen = new Rect(0f, 0f, Screen.width, Screen.height);
			// A text is listed only if it is enabled, non-empty, not nearly transparent and
			// anchored inside the screen.
			if (text != null && text.enabled && text.text.Length > 0 && text.color.a > 0.01f && screen.Contains(text.ScreenPosition))
			{
				Vector2 p = text.ScreenPosition;
				Console.WriteLine("  text \"" + text.text.Replace("\n", "\\n") + "\" at " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y));
			}
			GUITexture tex = go.GetComponent<GUITexture>();
			// Without a texture the screen rect stands in, but it is never printed, because the
			// test below needs tex.
			Rect r = tex != null ? tex.GetScreenRect() : screen;
			// A texture is listed when its rect overlaps the screen at all, even partly.
			if (tex != null && tex.enabled && tex.color.a > 0.01f && r.xMax > 0f && r.xMin < screen.xMax && r.yMax > 0f && r.yMin < screen.yMax)
			{
				Console.WriteLine("  texture " + Path2(go.transform) + " at " + Mathf.RoundToInt(r.x) + "," + Mathf.RoundToInt(r.y) + " size " + Mathf.RoundToInt(r.width) + "x" + Mathf.RoundToInt(r.height));
			}
		}
	}

	static void Find(string part)
	{
		foreach (GameObject go in Engine.Objects.Where(g => g.name.Contains(part)))
		{
			Vector3 p = go.transform.position;
			Renderer r = go.GetComponent<Renderer>();
			MeshFilter mf = go.GetComponent<MeshFilter>();
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			Console.WriteLine("[find] " + Path2(go.transform) + " at " + p.x.ToString("F2", CultureInfo.InvariantCulture) + "," + p.y.ToString("F2", CultureInfo.InvariantCulture) + "," + p.z.ToString("F2", CultureInfo.InvariantCulture)
				+ " y " + go.transform.eulerAngles.y.ToString("F1", CultureInfo.InvariantCulture) + (go.activeInHierarchy ? " active" : " inactive")
				+ (r != null ? " renderer " + (r.enabled ? "on" : "off") + (mf != null && mf.sharedMesh != null ? " mesh " + mf.sharedMesh.name : "") : "")
				+ (ps != null ? " particles " + (ps.enableEmission ? "on" : "off") + " rate " + ps.emissionRate.ToString("F1", CultureInfo.InvariantCulture) + " life " + ps.startLifetime.ToString("F2", CultureInfo.InvariantCulture) : ""));
		}
	}
}
