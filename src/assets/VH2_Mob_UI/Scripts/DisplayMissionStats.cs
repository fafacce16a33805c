using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class DisplayMissionStats : MonoBehaviour
{
	// Written by GamePlayControl (the rating) and SuccessMenuControl (what was saved)
	[HideInInspector] public string rating = string.Empty;
	[HideInInspector] public string saved = string.Empty;

	void Update ()
	{
		guiText.text = rating + (saved.Length > 0 ? "\n" + saved : string.Empty);
	}
}
