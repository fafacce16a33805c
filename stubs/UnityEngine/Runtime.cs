// Stand-in for the Unity engine (UnityEngine): time, input, application, screen, debug output, stored preferences,
// resources, attributes and the things a coroutine can wait on. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float levelLoadedAt;

		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float timeSinceLevelLoad { get { return time - levelLoadedAt; } }

		internal static void BeginFrame(float frameTime)
		{
			unscaledDeltaTime = frameTime;
			unscaledTime += frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded() { levelLoadedAt = time; }

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadedAt = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		LeftShift = 304
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	/// <summary>Input as the host feeds it: the mouse (also seen as one touch, as on a phone) and held keys.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static bool mouseHeld;
		static Vector3 mouse, mouseLastFrame, mouseThisFrame;

		/// <summary>The host's side: where the mouse is, whether its button is down, which keys are held.</summary>
		public static void SetMouse(Vector2 position, bool down) { mouse = new Vector3(position.x, position.y, 0f); mouseHeld = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }

		static bool mouseNow, mouseLast;
		static readonly HashSet<KeyCode> now = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();

		internal static void BeginFrame()
		{
			mouseNow = mouseHeld;
			mouseThisFrame = mouse;
			now.Clear();
			now.UnionWith(held);
		}

		internal static void EndFrame()
		{
			mouseLast = mouseNow;
			mouseLastFrame = mouseThisFrame;
			last.Clear();
			last.UnionWith(now);
		}

		internal static void Reset()
		{
			held.Clear(); now.Clear(); last.Clear();
			mouseHeld = mouseNow = mouseLast = false;
			mouse = Vector3.zero;
			acceleration = new Vector3(0f, 0f, -1f);
		}

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only button 0 is ever reported, and other buttons always give false, unlike Unity, which
		/// also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseLast; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseLast; }
		public static bool GetKey(KeyCode key) { return now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !last.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && last.Contains(key); }
		public static bool anyKeyDown { get { return now.Except(last).Any() || GetMouseButtonDown(0); } }

		/// <summary>
		/// Gives exactly -1, 0 or 1 with no smoothing, unlike Unity's default axes, which ease
		/// toward the keys; an unknown axis name gives 0 here, where Unity throws an
		/// ArgumentException.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
				default: return 0f;
			}
		}

		/// <summary>
		/// Does nothing in this stub, while Unity sets all axes and buttons back to zero for one
		/// frame.
		/// </summary>
		public static void ResetInputAxes() { }

		/// <summary>The device's tilt, set by the host (lying flat, face up, unless tilted).</summary>
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);

		public static int touchCount { get { return mouseNow || mouseLast ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0)
				throw new ArgumentException("Index out of bounds.");
			return new Touch
			{
				fingerId = 0,
				position = new Vector2(mouse.x, mouse.y),
				deltaPosition = mouseNow && mouseLast ? new Vector2(mouse.x - mouseLastFrame.x, mouse.y - mouseLastFrame.y) : Vector2.zero,
				phase = mouseNow && !mouseLast ? TouchPhase.Began : !mouseNow ? TouchPhase.Ended : mouse != mouseLastFrame ? TouchPhase.Moved : TouchPhase.Stationary
			};
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum SystemLanguage { English, German, French, Spanish, Italian, Unknown }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		/// <summary>Set by the host, as Screen is.</summary>
		public static DeviceType deviceType = DeviceType.Desktop;
		/// <summary>
		/// A fixed 2048, where Unity reports the memory of the device.
		/// </summary>
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "ValleyParking");

		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void LoadLevel(int index) { Engine.RequestLevel(index); }
		/// <summary>
		/// Only writes the address to the output, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Engine.Output("[OpenURL] " + url); }
		/// <summary>
		/// Only logs and sets quitRequested, so unlike Unity the program keeps running and the host
		/// has to check the flag.
		/// </summary>
		public static void Quit() { Engine.Output("[Quit]"); quitRequested = true; }
		/// <summary>Set by Quit, for the host.</summary>
		public static bool quitRequested;
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Output(Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogWarning(object message) { Engine.Output("[warning] " + message); }
		public static void LogError(object message) { Engine.Output("[error] " + message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	/// <summary>Stored preferences, kept in a file in persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					values = new Dictionary<string, string>();
					loadedFrom = FilePath;
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}

		internal static void Reload() { values = null; }

		/// <summary>
		/// Every set writes the whole file at once, where Unity keeps changes in memory until Save
		/// or quitting.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Save();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string s; int v;
			return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string s;
			return Values.TryGetValue(key, out s) ? s : defaultValue;
		}
	}

	public class TextAsset : Object
	{
		internal string content = "";
		public TextAsset() { }
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	/// <summary>
	/// Resources: prefabs the host registers, text files under the Resources folder beside the program,
	/// and art (textures, fonts, sounds, materials, meshes) as blank placeholders named after their path.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Clear() { art.Clear(); }

		static string TextFile(string path)
		{
			foreach (string ext in new[] { ".xml", ".txt", ".bytes", ".json" })
				if (File.Exists(Path.Combine(Root, path + ext)))
					return Path.Combine(Root, path + ext);
			return null;
		}

		static TextAsset ReadText(string file, string path)
		{
			return new TextAsset { name = Path.GetFileNameWithoutExtension(path), content = File.ReadAllText(file) };
		}

		static Object Art(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object found;
			if (!art.TryGetValue(key, out found))
			{
				found = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
				found.name = Path.GetFileName(path);
				art[key] = found;
			}
			return found;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			GameObject prefab = Engine.Prefab(path);
			if (prefab != null)
			{
				if (type.IsAssignableFrom(typeof(GameObject)))
					return prefab;
				if (typeof(Component).IsAssignableFrom(type))
					return prefab.GetComponent(type);
			}
			string file = TextFile(path);
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				return ReadText(file, path);
			if (type == typeof(Object))
				return prefab == null && file == null ? Art(path, typeof(Texture2D)) : null;
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type == typeof(TextAsset))
				return null;
			// Any other type gets a blank placeholder, kept per type and path, even when nothing
			// exists there, where Unity returns null for a path with no asset.
			return Art(path, type);
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			if (type != typeof(TextAsset) || !Directory.Exists(dir))
				return new Object[0];
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => (Object)ReadText(f, Path.GetFileName(f))).ToArray();
		}

		/// <summary>
		/// Loads at once, so the request is already done, unlike Unity, which loads in the
		/// background.
		/// </summary>
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { loaded = Load<T>(path) }; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute
	{
		public readonly float height;
		public SpaceAttribute() { height = 8f; }
		public SpaceAttribute(float height) { this.height = height; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}
}
