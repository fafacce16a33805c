/*
 * Loads a font from Resources at Awake and assigns it to the GUIText on this object, choosing it
 * by gSys.Info.SizeModeLegacy. A non-dynamic font gets a size suffix in its resource name, limited
 * by AdoptToSize to the variants that exist. A dynamic font is loaded by plain name and given a
 * size of SmallestSize times the matching SizeConversionFactor. The script then removes itself
 * unless RemoveComponent is false.
 */
using System;
using UnityEngine;
/// <summary>
/// Text builder.
/// </summary>
[RequireComponent (typeof (GUIText))]
public class UiTextBuilder : MonoBehaviour
{
	#region Fields (8) 

	public bool IsDynamicFont;
	public AdoptSizeMode AdoptToSize;
	public AdaptTypes AdoptTyp;
	public LMHValues ManualSizes;

	/// <summary>
	/// The sub path.
	/// </summary>
	public string SubPath, FontName;

	/// <summary>
	/// The GUI text element. Just a reference copy for others.
	/// </summary>
	[HideInInspector]
	public GUIText element;
	public bool RemoveComponent = true;
	public float SmallestSize = 10f;
	public LMHValues SizeConversionFactor = new LMHValues
	{
		LD = 1.0f,
		MD = 1.6f,
		HD = 2.15f
	};

	#endregion Fields 

	#region Queries (3) 

	public enum AdaptTypes : int
	{
		AutomaticFromLow,
		UseManualSizes
	}

	public enum AdoptSizeMode : int
	{
		Ld,
		LdHd,
		LdMdHd
	}

	[Serializable]
	public class LMHValues
	{
		public float LD;
		public float MD;
		public float HD;
	}
	#endregion Queries 

	#region Methods (1) 

	// Private Methods (1) 

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		element = guiText;
		string sizeSuffix;
		if (!IsDynamicFont)
		{
			switch (gSys.Info.SizeModeLegacy)
			{
				case ScreenSizes.LD: sizeSuffix = "_LD"; break;
				case ScreenSizes.MD:
					// On MD, _MD is used only when all three variants exist; on HD, _LD is used
					// only when the font has a single LD variant.
					sizeSuffix = (AdoptToSize == AdoptSizeMode.LdMdHd) ? "_MD" : "_LD";
					break;
				case ScreenSizes.HD:
					sizeSuffix = (AdoptToSize == AdoptSizeMode.Ld) ? "_LD" : "_HD";
					break;
				default: sizeSuffix = "_LD"; break;
			}
		}
		else
			sizeSuffix = string.Empty;

		// Example: SubPath "Menu", FontName "Title", HD with LdHd gives "UI/Menu/Title_HD"; an
		// empty SubPath drops the folder and slash.
		string path = "UI/" + ((SubPath.Length > 0) ? SubPath + "/" : string.Empty) + FontName + sizeSuffix;

		Font font = Resources.Load(path, typeof(Font)) as Font;

		float fontSize = 0f;
		if (IsDynamicFont)
		{
			switch (gSys.Info.SizeModeLegacy)
			{
				case ScreenSizes.LD:
					fontSize = SmallestSize * SizeConversionFactor.LD;
					break;
				case ScreenSizes.MD:
					// Example: SmallestSize 10 on MD gives 16 with LdMdHd, but 10 with LdHd.
					fontSize = (AdoptToSize == AdoptSizeMode.LdMdHd) ? SmallestSize * SizeConversionFactor.MD : SmallestSize * SizeConversionFactor.LD;
					break;
				case ScreenSizes.HD:
					fontSize = (AdoptToSize == AdoptSizeMode.Ld) ? SmallestSize * SizeConversionFactor.LD : SmallestSize * SizeConversionFactor.HD;
					break;
				default: fontSize = SmallestSize * SizeConversionFactor.LD; break;
			}
		}

		element.font = font;
		element.material = font.material;
		// A size of 0 leaves a non-dynamic font at its own built-in size.
		element.fontSize = (IsDynamicFont) ? Mathf.RoundToInt(fontSize) : 0;

		if (RemoveComponent)
			Destroy(this);
	}

	#endregion Methods 
}
