// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures, meshes, cameras, particles
// and the screen-space GUI elements (GUITexture, GUIText). Nothing is drawn; the values are kept so the
// host can show what the screen would show. Written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int textureWidth = 2, textureHeight = 2;
		public int width { get { return textureWidth; } }
		public int height { get { return textureHeight; } }
	}

	public class Texture2D : Texture
	{
		[NonSerialized] internal byte[] encoded;

		public Texture2D() { }
		public Texture2D(int width, int height) { textureWidth = width; textureHeight = height; }

		/// <summary>Reads the size of a PNG or JPEG image; false (and a 8x8 red-question-mark-like blank) when the bytes are no image.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
			{
				textureWidth = textureHeight = 8;
				encoded = null;
				return false;
			}
			textureWidth = w;
			textureHeight = h;
			encoded = (byte[])data.Clone();
			return true;
		}

		/// <summary>
		/// Returns a copy of the bytes LoadImage took in (or an empty array) and ignores quality.
		/// Unity instead encodes the texture's current pixels as a new JPEG, so an image loaded
		/// from PNG comes back here as PNG bytes.
		/// </summary>
		public byte[] EncodeToJPG(int quality) { return encoded == null ? new byte[0] : (byte[])encoded.Clone(); }

		internal static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null)
				return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF)
					return false;
				byte marker = d[i + 1];
				int length = d[i + 2] << 8 | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = d[i + 5] << 8 | d[i + 6];
					width = d[i + 7] << 8 | d[i + 8];
					return true;
				}
				i += 2 + length;
			}
			return false;
		}
	}

	public class Cubemap : Texture { }

	public class Font : Object
	{
		Material fontMaterial = new Material();
		public Material material { get { return fontMaterial; } set { fontMaterial = value; } }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		internal Material() { }
		public Material(Material source)
		{
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string property, Color value) { properties[property] = value; }
		public Color GetColor(string property) { object v; return properties.TryGetValue(property, out v) && v is Color ? (Color)v : Color.white; }
		public void SetFloat(string property, float value) { properties[property] = value; }
		public float GetFloat(string property) { object v; return properties.TryGetValue(property, out v) && v is float ? (float)v : 0f; }
		public void SetTexture(string property, Texture value) { properties[property] = value; }
		public Texture GetTexture(string property) { object v; return properties.TryGetValue(property, out v) ? v as Texture : null; }
		/// <summary>True for the properties the material has been given (its shader's, as the host sets them up).</summary>
		public bool HasProperty(string property) { return properties.ContainsKey(property); }
	}

	public struct Bounds
	{
		Vector3 boundsCenter, boundsExtents;

		public Bounds(Vector3 center, Vector3 size) { boundsCenter = center; boundsExtents = size * 0.5f; }

		public Vector3 center { get { return boundsCenter; } set { boundsCenter = value; } }
		public Vector3 extents { get { return boundsExtents; } }
		public Vector3 min { get { return boundsCenter - boundsExtents; } }
		public Vector3 max { get { return boundsCenter + boundsExtents; } }

		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
			boundsCenter = (lo + hi) * 0.5f;
			boundsExtents = (hi - lo) * 0.5f;
		}
	}

	public class Mesh : Object
	{
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		bool rendererEnabled = true;
		Material[] rendererMaterials = new Material[0];
		bool instanced;

		public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }

		public Material sharedMaterial
		{
			get { return rendererMaterials.Length > 0 ? rendererMaterials[0] : null; }
			set { if (rendererMaterials.Length == 0) rendererMaterials = new Material[1]; rendererMaterials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])rendererMaterials.Clone(); } set { rendererMaterials = (Material[])value.Clone(); } }

		/// <summary>As in Unity, the first use gives this renderer its own copies of its materials.</summary>
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; instanced = true; }
		}

		void Instance()
		{
			if (instanced)
				return;
			instanced = true;
			for (int i = 0; i < rendererMaterials.Length; i++)
				if (rendererMaterials[i] != null)
					rendererMaterials[i] = new Material(rendererMaterials[i]) { name = rendererMaterials[i].name + " (Instance)" };
		}

		/// <summary>World-space box around the mesh (a unit cube where there is no mesh).</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 8; i++)
					world.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return world;
			}
		}

	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float startLifetime = 5f;
		public float emissionRate = 10f;
		public Color startColor = Color.white;
		public int maxParticles = 1000;
		public bool loop = true;
		public bool enableEmission = true;
		public bool playOnAwake = true;
		/// <summary>
		/// Starts as playing regardless of playOnAwake, and only Play and Stop change it. In Unity,
		/// a system with playOnAwake off starts stopped.
		/// </summary>
		[NonSerialized] bool playing = true;

		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		/// <summary>Particles alive: what the emission rate keeps alive over the lifetime, up to maxParticles.</summary>
		public int particleCount { get { return playing && enableEmission ? Mathf.Min(maxParticles, Mathf.RoundToInt(emissionRate * startLifetime)) : 0; } }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public float characterSize = 1f;
		public int fontSize;
		public Color color = Color.white;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public float tabSize = 4f;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	/// <summary>Base of the screen-space GUI elements; its transform position is a viewport position (0..1).</summary>
	public class GUIElement : Behaviour
	{
		public virtual Rect GetScreenRect() { return new Rect(0f, 0f, 0f, 0f); }
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(new Vector2(screenPosition.x, screenPosition.y)); }
		public bool HitTest(Vector2 screenPosition) { return HitTest((Vector3)screenPosition); }
	}

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;

		/// <summary>The rect on screen: transform position times screen size, plus pixelInset (pixels, bottom-left origin).</summary>
		public override Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public Vector2 pixelOffset;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public float lineSpacing = 1f;
		public Material material = new Material();

		/// <summary>Where the text stands, in pixels (bottom-left origin).</summary>
		public Vector2 ScreenPosition { get { Vector3 p = transform.position; return new Vector2(p.x * Screen.width + pixelOffset.x, p.y * Screen.height + pixelOffset.y); } }

		/// <summary>A rough box around the text: half a font size a character wide, a font size a line high.</summary>
		public override Rect GetScreenRect()
		{
			int size = fontSize > 0 ? fontSize : 16;
			string[] lines = text.Split('\n');
			float w = 0f;
			foreach (string line in lines)
				w = Mathf.Max(w, line.Length * size * 0.5f);
			float h = lines.Length * size * lineSpacing;
			Vector2 p = ScreenPosition;
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Rect(p.x - w * col * 0.5f, p.y - h + h * row * 0.5f, w, h);
		}
	}

	public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }

	public class Event
	{
		public EventType type;
		public static Event current { get; internal set; }
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static int depth;

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// The empty body leaves GUI.matrix unchanged. Unity's RotateAroundPivot rotates GUI.matrix
		/// about the pivot.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public static class QualitySettings
	{
	}

	public struct LayerMask
	{
		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		/// <summary>
		/// Only Unity's built-in layer names are listed, so NameToLayer gives -1 for any layer a
		/// project defines and GetMask leaves it out. Unity would find such a layer under the name
		/// set in the project settings.
		/// </summary>
		internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
					m |= 1 << layer;
			}
			return m;
		}
	}
}
