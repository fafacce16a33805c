using UnityEngine;
[RequireComponent (typeof (UiTextureBuilder))]
/// <summary>
/// Rotate.
/// </summary>
public class UiRotate : MonoBehaviour
{
	#region Fields (4) 

	public bool Draw;
	public float Speed = 1f;
	public Color CircleColor = Color.white;
	private Texture texture;
	private Rect circlePos, refRect;

	#endregion Fields 

	#region Methods (3) 

	// Private Methods (2) 

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		texture = guiTexture.texture;
		refRect = guiTexture.pixelInset;
		// The parent's x and y are read as screen fractions. Example: (0.5,0.5) on 800x600 with a
		// 64x64 inset gives a rect at (368,268), with y flipped because GUI space starts at the
		// top.
		Vector2 pos = new Vector2(transform.parent.position.x, transform.parent.position.y);

		circlePos = new Rect(
			Screen.width * pos.x - refRect.width * 0.5f,
			Screen.height - Screen.height * pos.y - refRect.height * 0.5f,
			refRect.width,
			refRect.height);

		// Hides the texture itself. It is drawn from OnGUI instead.
		guiTexture.enabled = false;
	}

	/// <summary>
	/// For whe stuff is fancy add some additional GUI
	/// to the already existing texture.
	/// </summary>
	private void OnGUI()
	{
		if (Draw)
		{
			// The matrix is restored after drawing so the rotation does not carry over to later
			// GUI calls.
			Matrix4x4 oldMat = GUI.matrix;
			// The angle grows by Speed degrees each second.
			GUIUtility.RotateAroundPivot(Time.time * Speed, circlePos.center);
			GUI.color = CircleColor;
			GUI.DrawTexture(circlePos, texture);
			GUI.matrix = oldMat;
		}
	}

	// Public Methods (1) 

	public void setDrawVector(Vector3 position)
	{
		circlePos = new Rect(
			Screen.width * position.x - refRect.width * 0.5f,
			Screen.height - Screen.height * position.y - refRect.height * 0.5f,
			refRect.width,
			refRect.height);
	}

	#endregion Methods 
}
