/*
 * Places a GUITexture at Placement.ScreenPosition in Start and, unless the mode is PlaceOnly,
 * replaces its inset with a centered rectangle. The rectangle's size comes from the
 * CalculateSizeBy mode and gSys.Info.SizeModeLegacy. The script then removes itself. Because it
 * runs in Start, for objects present at load the inset it starts from is the one UiTextureBuilder
 * set in Awake.
 */
using System;
using UnityEngine;
/// <summary>
/// Texture position override.
/// </summary>
[RequireComponent(typeof(UiTextureBuilder))]
public class UiTexturePositionOverride : MonoBehaviour
{
	#region Fields (2) 

	private GUITexture Element;

	/// <summary>
	/// The placement.
	/// </summary>
	public ButtonPlacement Placement;

	#endregion Fields 

	#region Queries (1) 

	/// <summary>
	/// Button placement.
	/// </summary>
	[Serializable]
	public class ButtonPlacement
	{
		#region Queries (1) 

		[Serializable]
		public enum CalcSizeMode : int
		{
			Never,
			LoadedTexture,
			LdSize,
			PlaceOnly
		}
		#endregion Queries 

		#region Fields (5) 

		[HideInInspector]
		public Rect finalData;
		public Vector3 ScreenPosition;
		public CalcSizeMode CalculateSizeBy;
		public Vector2 LdSize, MdSize, HdSize;

		#endregion Fields 
	}

	#endregion Queries 

	#region Methods (1) 

	// Private Methods (1) 

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		Element = guiTexture;

		// The current inset size is the starting value that LoadedTexture scales.
		float w = Element.pixelInset.width, h = Element.pixelInset.height;
		switch (Placement.CalculateSizeBy)
		{
			// Never uses the explicit size given for each screen class, with LD as the default.
			case ButtonPlacement.CalcSizeMode.Never:
				switch (gSys.Info.SizeModeLegacy)
				{
					case ScreenSizes.LD: w = Placement.LdSize.x; h = Placement.LdSize.y; break;
					case ScreenSizes.MD: w = Placement.MdSize.x; h = Placement.MdSize.y; break;
					case ScreenSizes.HD: w = Placement.HdSize.x; h = Placement.HdSize.y; break;
					default: w = Placement.LdSize.x; h = Placement.LdSize.y; break;
				}
				break;
			case ButtonPlacement.CalcSizeMode.LoadedTexture:
				switch (gSys.Info.SizeModeLegacy)
				{
					case ScreenSizes.LD: break;
					// Scales the loaded size by 1.4 on MD and 2.15 on HD, so a 100 px wide inset
					// becomes 140 on MD.
					case ScreenSizes.MD: w *= 1.4f; h *= 1.4f; break;
					case ScreenSizes.HD: w *= 2.15f; h *= 2.15f; break;
					default: break;
				}
				break;
			case ButtonPlacement.CalcSizeMode.LdSize:
				switch (gSys.Info.SizeModeLegacy)
				{
					case ScreenSizes.LD: w = Placement.LdSize.x; h = Placement.LdSize.y; break;
					// Example: LdSize (80, 40) on HD gives 172x86.
					case ScreenSizes.MD: w = Placement.LdSize.x * 1.4f; h = Placement.LdSize.y * 1.4f; break;
					case ScreenSizes.HD: w = Placement.LdSize.x * 2.15f; h = Placement.LdSize.y * 2.15f; break;
					default: w = Placement.LdSize.x; h = Placement.LdSize.y; break;
				}
				break;
		}
		transform.position = Placement.ScreenPosition;

		if (Placement.CalculateSizeBy != ButtonPlacement.CalcSizeMode.PlaceOnly)
			Element.pixelInset = new Rect(-w * 0.5f, -h * 0.5f, w, h);

		Destroy(this);
	}

	#endregion Methods 
}
