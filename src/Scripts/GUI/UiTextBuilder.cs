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
		string unityObject;
		if (!IsDynamicFont)
		{
			switch (gSys.Info.SizeModeLegacy)
			{
				case ScreenSizes.LD: unityObject = "_LD"; break;
				case ScreenSizes.MD:
					unityObject = (AdoptToSize == AdoptSizeMode.LdMdHd) ? "_MD" : "_LD";
					break;
				case ScreenSizes.HD:
					unityObject = (AdoptToSize == AdoptSizeMode.Ld) ? "_LD" : "_HD";
					break;
				default: unityObject = "_LD"; break;
			}
		}
		else
			unityObject = string.Empty;

		string path = "UI/" + ((SubPath.Length > 0) ? SubPath + "/" : string.Empty) + FontName + unityObject;

		Font getFont = Resources.Load(path, typeof(Font)) as Font;

		float goSize = 0f;
		if (IsDynamicFont)
		{
			switch (gSys.Info.SizeModeLegacy)
			{
				case ScreenSizes.LD:
					goSize = SmallestSize * SizeConversionFactor.LD;
					break;
				case ScreenSizes.MD:
					goSize = (AdoptToSize == AdoptSizeMode.LdMdHd) ? SmallestSize * SizeConversionFactor.MD : SmallestSize * SizeConversionFactor.LD;
					break;
				case ScreenSizes.HD:
					goSize = (AdoptToSize == AdoptSizeMode.Ld) ? SmallestSize * SizeConversionFactor.LD : SmallestSize * SizeConversionFactor.HD;
					break;
				default: goSize = SmallestSize * SizeConversionFactor.LD; break;
			}
		}

		element.font = getFont;
		element.material = getFont.material;
		element.fontSize = (IsDynamicFont) ? Mathf.RoundToInt(goSize) : 0;

		if (RemoveComponent)
			Destroy(this);
	}

	#endregion Methods 
}
