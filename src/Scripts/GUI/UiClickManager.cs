/*
 * Turns single-pointer input, from the first touch or the left mouse button, into
 * screen-normalized positions and per-frame motion values that other components read from its
 * public fields. OnGUI samples the input and records the press point (initVec), the current point
 * (heldVec), the release point and the hold time. Update then derives drag distance, per-frame
 * deltas and smoothed deltas that decay after release. It also raises Clicked for one frame when a
 * release follows a short, nearly still press.
 */
using System;
using UnityEngine;
public class UiClickManager : MonoBehaviour
{
	#region Fields (8) 

	public bool TouchAsInput;
	[HideInInspector]
	public Vector2 initVec, heldVec, releaseVec, releasePixel;
	[HideInInspector]
	public float delta, lastDelta,
		accM, accV, accH, accSmV, accSmH;
	[HideInInspector]
	public bool IsHeldDown, Clicked, Released;
	/// <summary>
	/// clickTracked starts true so no click fires before the first press. preventDoubleEvent stops
	/// one touch's Ended phase from recording the release twice when OnGUI runs more than once per
	/// frame.
	/// </summary>
	private bool clickTracked = true, preventDoubleEvent;
	private float heldDownTime, heldDownTimeOffset;
	private int sw,
		sh;
	private Vector2 lastHeldVec;
	private Range CutOff = new Range { Min = -0.001f, Max = 0.001f };

	#endregion Fields 

	#region Methods (5) 

	// Private Methods (5) 

	private void Start()
	{
		TouchAsInput = false;
		// (-2,-2) lies outside the 0..1 normalized range and marks "no pointer".
		heldVec = releaseVec = new Vector2(-2, -2);
	}

	private void Update()
	{
		// clickTracked is cleared on each press and set here, so a press is judged once and
		// Clicked is true for a single Update.
		if (Released && !clickTracked)
		{
			clickTracked = true; // prevent instant redo
			// Thresholds are a fraction of the screen and seconds. A 0.05 drag released after 0.3
			// s is a click; a 0.15 drag, or a 0.5 s hold, is not.
			if (lastDelta < 0.1f && heldDownTime < 0.4f)
			{
				Clicked = true;
				// Converts back to pixels: a release at (0.5, 0.25) on an 800x600 screen gives
				// (400, 150).
				releasePixel = new Vector2(releaseVec.x * sw, releaseVec.y * sh);
			}
		}
		else
		{
			Clicked = false;
			releasePixel = -Vector2.one;
		}

		if (IsHeldDown)
		{
			// Straight-line distance from the press point, not the length of the path travelled.
			delta = Vector2.Distance(initVec, heldVec);
			accM = delta - lastDelta;
			lastDelta = delta;
			accH = accSmH = heldVec.x - lastHeldVec.x;
			accV = accSmV = heldVec.y - lastHeldVec.y;
			lastHeldVec = heldVec;
		}
		else
		{
			delta = accM = accH = accV = 0f;
			if (accSmH != 0f || accSmV != 0f)
			{
				// After release the smoothed deltas shrink linearly by 0.025 per second of frame
				// time and snap to zero once inside CutOff (±0.001). At 60 fps that removes about
				// 0.0004 per frame.
				float s = Time.deltaTime * 0.025f;
				if (!CutOff.InsideIncl(accSmH))
					accSmH = (Mathf.Sign(accSmH) >= 0) ? accSmH - s : accSmH + s;
				else
					accSmH = 0f;
				if (!CutOff.InsideIncl(accSmV))
					accSmV = (Mathf.Sign(accSmV) >= 0) ? accSmV - s : accSmV + s;
				else
					accSmV = 0f;
			}
		}
	}

	/// <summary>
	/// Perpetrates the timer while input is beeing held down.
	/// </summary>
	private void timerWhileHeld()
	{
		heldDownTime = Time.time - heldDownTimeOffset;
	}

	/// <summary>
	/// Generica the input manager.
	/// </summary>
	private void OnGUI()
	{
		sw = Screen.width;
		sh = Screen.height;
		if (TouchAsInput)
		{
			// Only the first touch is followed; additional fingers are ignored.
			IsHeldDown = (Input.touchCount > 0);
			if (IsHeldDown)
			{
				Touch t0 = Input.GetTouch(0);
				if (t0.phase == TouchPhase.Began)
				{
					preventDoubleEvent = false;
					initVec = new Vector2(t0.position.x / sw, t0.position.y / sh);
					clickTracked = false;
					lastDelta = delta;
					lastHeldVec = heldVec;
					heldDownTimeOffset = Time.time;
				}
				// Ended is still reported while touchCount is above zero, so the release point is
				// captured here before the touch disappears.
				if (t0.phase == TouchPhase.Ended && !preventDoubleEvent)
				{
					preventDoubleEvent = true;
					releaseVec = new Vector2(t0.position.x / sw, t0.position.y / sh);
					timerWhileHeld();
				}
				heldVec = new Vector2(t0.position.x / sw, t0.position.y / sh);
				Released = false;
				timerWhileHeld();
			}
			else
			{
				Released = true;
				heldVec = new Vector2(-2, -2);
			}
		}
		else
		{
			IsHeldDown = Input.GetMouseButton(0);

			if (Input.GetMouseButtonDown(0))
			{
				initVec = new Vector2(Input.mousePosition.x / sw, Input.mousePosition.y / sh);
				clickTracked = false;
				lastDelta = delta;
				lastHeldVec = heldVec;
				heldDownTimeOffset = Time.time;
			}
			if (Input.GetMouseButtonUp(0))
			{
				releaseVec = new Vector2(Input.mousePosition.x / sw, Input.mousePosition.y / sh);
				timerWhileHeld();
			}
			if (IsHeldDown)
			{
				heldVec = new Vector2(Input.mousePosition.x / sw, Input.mousePosition.y / sh);
				Released = false;
				timerWhileHeld();
			}
			else
			{
				Released = true;
				heldVec = new Vector2(-2, -2);
			}
		}
	}

	#endregion Methods 
}
