/*
 * Mirrors the engine's Brake and Reverse inputs onto brake and reverse light renderers, writing
 * them only when the state flips. It also runs turn signals as coroutines. While forceOff is set,
 * which the sound component does during shutdown, all lights are held off.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(NpcEngine))]
public class NpcFx : MonoBehaviour
{
	#region Vars

	public Renderer BlinkerLeft;
	public Renderer BlinkerRight;
	public Renderer BrakeLights;
	public Renderer ReverseLights;
	public Renderer HeadLights;

	public enum BlinkModes
	{
		None,
		Left,
		Right,
		Hazard
	}

	public BlinkModes BlinkMode;
	private BlinkModes lastBlinkMode;

	// Private
	private bool blink;
	private bool brake;
	private bool reverse;

	[HideInInspector]
	public bool forceOff;

	private NpcEngine myEngine;
	private int blinkRun;

	#endregion

	#region InitProcess

	private void Start()
	{
		myEngine = GetComponent<NpcEngine>();
	}

	#endregion

	#region UpdateProces

	private void Update()
	{
		if (!forceOff)
		{
			// The cached brake flag keeps the renderer from being rewritten every frame.
			// BrakeLights has no null check, so it must be assigned; reverse lights are optional.
			if (myEngine.Brake >= .1f && !brake)
				brake = BrakeLights.enabled = true;
			else if (myEngine.Brake < .1f && brake)
				brake = BrakeLights.enabled = false;

			if (ReverseLights)
			{
				if (myEngine.Reverse && !reverse)
					reverse = ReverseLights.enabled = true;
				else if (!myEngine.Reverse && reverse)
					reverse = ReverseLights.enabled = false;
			}
		}
		else
		{
			brake = BrakeLights.enabled = false;
			if (ReverseLights)
				reverse = ReverseLights.enabled = false;

			if (HeadLights)
				HeadLights.enabled = false;
		}

		// lastBlinkMode starts as None, so a preset mode starts blinking on the first frame.
		if (BlinkMode != lastBlinkMode)
		{
			// abort current running coroutine
			blink = false;
			// Bumping the counter ends any older blink coroutine at its next loop check, after it
			// finishes its current cycle with the lamp off. For example, a run captured as 3 stops
			// once blinkRun is 4.
			blinkRun++;
			switch (BlinkMode)
			{
				case BlinkModes.None:
					// both off
					blink = false;
					break;
				case BlinkModes.Left:
					// left on and off in cycle
					blink = true;
					StartCoroutine(blinkProcess(BlinkerLeft));
					break;
				case BlinkModes.Right:
					// right on and off in cycle
					blink = true;
					StartCoroutine(blinkProcess(BlinkerRight));
					break;
				case BlinkModes.Hazard:
					// both on and off in cycle
					blink = true;
					StartCoroutine(blinkProcess(null));
					break;
			}

			lastBlinkMode = BlinkMode;
		}
	}

	public void setHeadlight(bool active)
	{
		if (HeadLights)
			// for forced turn off
			HeadLights.enabled = active;
	}

	private IEnumerator blinkProcess(Renderer element)
	{
		// A null renderer selects hazard mode, which flashes both blinkers. Each cycle is 0.4 s on
		// and 0.4 s off.
		var hazard = !element;
		var run = blinkRun;

		while (blink && run == blinkRun)
		{
			if (!hazard)
			{
				element.enabled = true;
				yield return new WaitForSeconds(.4f);
				element.enabled = false;
				yield return new WaitForSeconds(.4f);
			}
			else
			{
				BlinkerLeft.enabled = BlinkerRight.enabled = true;
				yield return new WaitForSeconds(.4f);
				BlinkerLeft.enabled = BlinkerRight.enabled = false;
				yield return new WaitForSeconds(.4f);
			}
		}
	}

	#endregion
}
