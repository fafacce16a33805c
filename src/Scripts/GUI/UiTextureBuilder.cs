/*
 * Loads a texture from Resources at Awake for the GUITexture on this object, then sizes and
 * anchors it through pixelInset. The resource name can get a screen-size suffix and a language
 * suffix; if nothing loads, an error is logged and a fallback texture is used. The drawn size
 * comes from the texture or the custom sizes. It may be scaled by 1.6 for MD or 2.15 for HD
 * relative to LD, or stretched to the screen. It is then offset so the point chosen by AnchorAt
 * sits at the object's position. width and height keep the final size for other components.
 */
using UnityEngine;
/// <summary>
/// Texture builder - adjusts Textures to the Screen Size.
/// </summary>
[RequireComponent (typeof (GUITexture))]
public class UiTextureBuilder : MonoBehaviour
{
	#region Fields (10) 

	public Capabilities Capable = Capabilities.LowHigh;
	public Anchors AnchorAt = Anchors.CenterBottom;
	private float pivotX, pivotY;
	public Vector2 CustomPxSize = Vector2.zero,
		CustomMdSize, CustomHdSize;
	public StretchMode Stretch = StretchMode.None;

	[HideInInspector]
	public float width, height;
	public bool LanguageCheck;

	/// <summary>
	/// The sub path.
	/// </summary>
	public string SubPath, TexName;

	[HideInInspector]
	public GUITexture my;

	#endregion Fields 

	#region Queries (3) 

	public enum Anchors : int
	{
		Left,
		Right,
		Center,
		CenterTop,
		CenterBottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
	
	public enum Capabilities : int
	{
		Low,
		LowHigh,
		LowMedHigh,
		None,
		RecalculateFromHd,
		RecalculateFromLd,
		CustomFromLd,
		CustomFixed
	}
	
	public enum StretchMode : int
	{
		None,
		FullWidth,
		FullHeight,
		FullScreen
	}

	#endregion Queries 

	#region Methods (1) 

	// Private Methods (1) 

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		my = guiTexture;
		string sizeSuffix;
		// Only these three capabilities have per-size files. Low always uses _LD, LowHigh uses _HD
		// on HD and _LD otherwise, and LowMedHigh uses all three.
		if (Capable == Capabilities.Low || Capable == Capabilities.LowHigh || Capable == Capabilities.LowMedHigh)
		{
			switch (gSys.Info.SizeModeLegacy)
			{
				case ScreenSizes.LD: sizeSuffix = "_LD"; break;
				case ScreenSizes.MD:
					sizeSuffix = (Capable == Capabilities.LowMedHigh) ? "_MD" : "_LD";
					break;
				case ScreenSizes.HD:
					sizeSuffix = (Capable == Capabilities.Low) ? "_LD" : "_HD";
					break;
				default: sizeSuffix = "_LD"; break;
			}
		}
		else
			sizeSuffix = string.Empty;

		string languageExtention;
		
		// A German system language picks _DE; any other language picks _EN.
		if (LanguageCheck)
		{
			if (gSys.Info.SysLang == "German")
				languageExtention = "_DE";
			else
				languageExtention = "_EN";
		}
		else
			languageExtention = string.Empty;
		
		// Example: empty SubPath, TexName "play", LowHigh on HD, LanguageCheck with English gives
		// "UI/play_HD_EN".
		string path = "UI/" + ((SubPath.Length > 0) ? SubPath + "/" : string.Empty) + TexName + sizeSuffix + languageExtention;

		my.texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
		if (my.texture == null)
		{
			Debug.LogError("[UiTextureBuilder]: <" + name + "> Could not find the texture at '" + path + "'. Leave 'SubPath' blank if the texture is located at 'Resources/UI/'. Do not enter any slashes in the <TexName> field. ");
			Debug.LogWarning(name + ": Using FALLBACK texture!");
			my.texture = Resources.Load("UI/Global/fallback", typeof(Texture2D)) as Texture2D;
		}
		
		
		// CustomFixed takes an explicit size for each class; CustomFromLd takes the LD size and
		// scales it below.
		if (Capable == Capabilities.CustomFromLd || Capable == Capabilities.CustomFixed)
		{
			if (Capable == Capabilities.CustomFixed)
			{
				switch (gSys.Info.SizeModeLegacy)
				{
					case ScreenSizes.LD: width = CustomPxSize.x; height = CustomPxSize.y; break;
					case ScreenSizes.MD: width = CustomMdSize.x; height = CustomMdSize.y; break;
					case ScreenSizes.HD: width = CustomHdSize.x; height = CustomHdSize.y; break;
					default: width = CustomPxSize.x; height = CustomPxSize.y; break;
				}
			}
			else
			{
				width = CustomPxSize.x;
				height = CustomPxSize.y;
			}
		}
		else
		{
			width = my.texture.width;
			height = my.texture.height;
		}
		// Treats the texture as authored for HD and shrinks it; HD is left unchanged. A 430 px
		// wide texture becomes 200 on LD and 320 on MD.
		if (Capable == Capabilities.RecalculateFromHd)
		{
			switch (gSys.Info.SizeModeLegacy)
			{
				case ScreenSizes.LD: width /= 2.15f; height /= 2.15f; break;
				case ScreenSizes.MD: width /= 2.15f / 1.6f; height /= 2.15f / 1.6f; break;
			}
		}
		// Example: an LD size of 100x40 on HD becomes 215x86; results are rounded to whole pixels.
		if (Capable == Capabilities.RecalculateFromLd || Capable == Capabilities.CustomFromLd)
		{
			switch (gSys.Info.SizeModeLegacy)
			{
				case ScreenSizes.MD: width *= 1.6f; height *= 1.6f; break;
				case ScreenSizes.HD: width *= 2.15f; height *= 2.15f; break;
			}
			width = Mathf.RoundToInt(width);
			height = Mathf.RoundToInt(height);
		}
		
		// Stretching comes after scaling and replaces only the stretched dimension, so the aspect
		// ratio is not kept.
		switch (Stretch)
		{
			case StretchMode.FullWidth: width = Screen.width; break;
			case StretchMode.FullHeight: height = Screen.height; break;
			case StretchMode.FullScreen: width = Screen.width; height = Screen.height; break;
		}
		
		// The inset is relative to the object's screen position with y pointing up, so negative
		// offsets put the chosen point on that position. Center with 200x100 gives an inset of
		// (-100, -50, 200, 100).
		switch (AnchorAt)
		{
			case Anchors.Left:
				pivotX = 0f;
				pivotY = -(height * 0.5f);
				break;
			case Anchors.Right:
				pivotX = -width;
				pivotY = -(height * 0.5f);
				break;
			case Anchors.Center:
				pivotX = -(width * 0.5f);
				pivotY = -(height * 0.5f);
				break;
			case Anchors.CenterTop:
				pivotX = -(width * 0.5f);
				pivotY = -height;
				break;
			case Anchors.CenterBottom:
				pivotX = -(width * 0.5f);
				pivotY = 0f;
				break;
			case Anchors.TopRight:
				pivotX = -width;
				pivotY = -height;
				break;
			case Anchors.TopLeft:
				pivotX = 0f;
				pivotY = -height;
				break;
			case Anchors.BottomRight:
				pivotX = -width;
				pivotY = 0f;
				break;
			case Anchors.BottomLeft:
				pivotX = 0f;
				pivotY = 0f;
				break;
			// The default matches CenterBottom.
			default:
				pivotX = -(width * 0.5f);
				pivotY = 0f;
				break;
		}
		my.pixelInset = new Rect(pivotX, pivotY, width, height);

	}

	#endregion Methods 
}
