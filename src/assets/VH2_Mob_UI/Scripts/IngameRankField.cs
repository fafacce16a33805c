using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class IngameRankField : MonoBehaviour
{
	// Shows the reached rank on the success screen
	public void Startup (int rank)
	{
		guiText.text = gReg.GetRankSign (rank);
		guiText.color = gReg.GetRankColor (rank, 1f);
	}
}
