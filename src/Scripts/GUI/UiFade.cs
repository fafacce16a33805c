/*
 * Fades the color of a GUIText or GUITexture on the same object between StartingColor and
 * TargetColor over TravelDuration seconds. Start finds the component, optionally takes its current
 * color as the target, snaps to the starting color and may launch a fade-in. FadeIn and FadeOut
 * start the fade coroutine directly when idle. While a fade runs, they only record the latest
 * direction, and a single queueLastOrder coroutine plays that direction once the fade ends. With
 * FadeEqualActive, the component is enabled before a fade-in and disabled after a fade-out
 * completes.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// Fade.
/// </summary>
public class UiFade : MonoBehaviour
{
	#region Fields (10) 

	public Color StartingColor = Color.clear;
	public bool UseAcutalColorAsTarget = true;
	public Color TargetColor = Color.grey;
	public float TravelDuration = 1f;
	public bool AutomaticStart = true, OffsetOnce;
	public float StartingOffset;
	public bool DestroyOnTarget, DestroyCompletely,
		FadeEqualActive;
	private bool useOffset, colorIsShwubbling, 
		isText, queueOrderDir, queued;

	#endregion Fields 

	#region Methods (6) 

	// Private Methods (6) 

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		isText = (GetComponent<GUIText>() != null);
		// With neither component present the script removes itself, because every method writes to
		// one of them.
		if (GetComponent<GUIText>() == null && GetComponent<GUITexture>() == null)
		{
			Destroy(this);
			return;
		}
		// Keeps the divisor in shwubbleColor above zero and caps a fade at 10 seconds.
		TravelDuration = Mathf.Clamp(TravelDuration, 0.001f, 10f);
		useOffset = StartingOffset > 0;
		if (UseAcutalColorAsTarget)
			TargetColor = (isText) ? guiText.color : guiTexture.color;
		if (isText)
			guiText.color = StartingColor;
		else
			guiTexture.color = StartingColor;

		if (DestroyOnTarget || AutomaticStart || DestroyCompletely)
			StartCoroutine(shwubbleColor(StartingColor, TargetColor, true));
	}

	/// <summary>
	/// Call this exclusively to make this element disappear.
	/// </summary>
	public void HideImmediate()
	{
		if (isText)
			guiText.color = StartingColor;
		else
			guiTexture.color = StartingColor;
	}

	/// <summary>
	/// Call this exclusively to activate this element.
	/// </summary>
	public void FadeIn()
	{
		if (!colorIsShwubbling)
		{
			StartCoroutine(shwubbleColor(StartingColor, TargetColor, true));
		}
		else
		{
			// Repeated calls during a fade only overwrite the direction; the queued flag keeps a
			// single waiting coroutine.
			queueOrderDir = true;
			if (!queued)
				StartCoroutine(queueLastOrder());
		}
	}

	/// <summary>
	/// Call this exclusibely to deactivate this element.
	/// </summary>
	public void FadeOut()
	{
		if (!colorIsShwubbling)
		{
			StartCoroutine(shwubbleColor(TargetColor, StartingColor, false));
		}
		else
		{
			queueOrderDir = false;
			if (!queued)
				StartCoroutine(queueLastOrder());
		}
	}

	/// <summary>
	/// Queues the last order.
	/// </summary>
	/// <returns>The last order.</returns>
	private IEnumerator queueLastOrder()
	{
		queued = true;
		for (;colorIsShwubbling;)
			yield return new WaitForEndOfFrame();

		if (queueOrderDir)
			StartCoroutine(shwubbleColor(StartingColor, TargetColor, true));
		else
			StartCoroutine(shwubbleColor(TargetColor, StartingColor, false));
		queued = false;

	}

	/// <summary>
	/// Fade coroutine.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	/// <param name="state">If set to <c>true</c> state.</param>
	private IEnumerator shwubbleColor(Color from, Color to, bool state)
	{
		colorIsShwubbling = true;
		// The offset delays everything, including enabling the component, and is applied before
		// the timer starts.
		if (useOffset)
			yield return new WaitForSeconds(StartingOffset);
		if (isText)
		{
			if (FadeEqualActive && state)
				guiText.enabled = state;
		}
		else if (FadeEqualActive && state)
			guiTexture.enabled = state;
		float timeStamp = Time.time, lerp = 0f;
		
		while (lerp < 1f)
		{
			// Example: with TravelDuration 0.5 and 0.25 s elapsed, lerp is 0.5, halfway. lerp can
			// pass 1 on the last frame; Color.Lerp clamps it, and the assignment after the loop
			// sets the exact end color.
			lerp = (Time.time - timeStamp) / TravelDuration;
			if (isText)
				guiText.color = Color.Lerp(from, to, lerp);
			else
				guiTexture.color = Color.Lerp(from, to, lerp);
			yield return new WaitForEndOfFrame();
		}
		if (isText)
		{
			guiText.color = to;
			if (FadeEqualActive)
				guiText.enabled = state;
		}
		else
		{
			guiTexture.color = to;
			if (FadeEqualActive)
				guiTexture.enabled = state;
		}

		// With OffsetOnce the starting delay applies to the first fade only.
		if (useOffset && OffsetOnce)
			useOffset = false;

		colorIsShwubbling = false;

		// DestroyCompletely removes the whole GameObject; DestroyOnTarget removes just this script
		// and leaves the element at its end color.
		if (DestroyCompletely)
			Destroy(gameObject);
		if (DestroyOnTarget)
			Destroy(this);
	}

	#endregion Methods 
}
