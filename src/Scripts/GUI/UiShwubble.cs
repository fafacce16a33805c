/*
 * Slides this object's world position along one axis, x or y, between StartPosition and
 * TargetPosition over TravelDuration seconds by linear interpolation. Start resolves both
 * positions, optionally shifting them by the parent's coordinate, places the object at
 * StartPosition and may begin sliding in. shwubbleIn and shwubbleOut start from the current
 * coordinate. While a slide runs, they store only the latest direction for a single queueLastOrder
 * coroutine to play afterwards. FinalPos is true only after a slide in has finished. A positive
 * DotTime makes the object slide back out and destroy itself.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// Shwubble.
/// </summary>
public class UiShwubble : MonoBehaviour
{
	#region Fields (12) 

	public ShwubbleAxis AlongAxis;
	public bool OffsetOnce;
	public float StartingOffset;
	public bool AnimateLocal,
		DestroyOnTarget;
	public float StartPosition = 0.1f, DotTime;
	public bool ActualPositionIsTarget = true;
	public float TargetPosition = 0.5f, TravelDuration = 1f;
	public bool AutomaticStart = true;
	[HideInInspector]
	public bool FinalPos;
	private bool useOffset, isShwubbling, queueOrderDir, queued;
	private Transform my;

	#endregion Fields 

	#region Queries (1) 

	public enum ShwubbleAxis : int
	{
		Horizontal,
		Vertical
	}

	#endregion Queries 

	#region Methods (6) 

	// Private Methods (4) 

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		my = transform;
		TravelDuration = Mathf.Clamp(TravelDuration, 0.001f, 10f);
		useOffset = StartingOffset > 0;
		if (ActualPositionIsTarget)
			TargetPosition = (AlongAxis == ShwubbleAxis.Horizontal) ? my.position.x : my.position.y;

		if (AnimateLocal)
		{
			// AnimateLocal treats StartPosition, and an explicit target, as offsets from the
			// parent's coordinate on the same axis; with no parent the offset is 0. With parent x
			// 0.5 and StartPosition 0.1, the start becomes 0.6.
			float factor = (AlongAxis == ShwubbleAxis.Horizontal) ? ((transform.parent) ? transform.parent.position.x : 0f) : ((transform.parent) ? transform.parent.position.y : 0f);
			StartPosition += factor;
			// A target taken from the actual position is already a world value, so it is not
			// shifted.
			if (!ActualPositionIsTarget)
				TargetPosition += factor;
		}

		if (AlongAxis == ShwubbleAxis.Horizontal)
			transform.position = new Vector3(StartPosition, my.position.y, my.position.z);
		else
			transform.position = new Vector3(my.position.x, StartPosition, my.position.z);

		if (DestroyOnTarget || AutomaticStart)
			StartCoroutine(shwubble(StartPosition, TargetPosition, true));
	}

	/// <summary>
	/// Call this exclusively to move ths element in.
	/// </summary>
	public void shwubbleIn()
	{
		// Cleared at once so readers see the element as not in place while it moves.
		FinalPos = false;
		if (!isShwubbling)
		{
			// Starting from the current coordinate lets a reversed slide continue without a jump.
			float from = (AlongAxis == ShwubbleAxis.Horizontal) ? transform.position.x : transform.position.y;
			StartCoroutine(shwubble(from, TargetPosition, true));
		}
		else
		{
			queueOrderDir = true;
			if (!queued)
				StartCoroutine(queueLastOrder());
		}
	}
	
	/// <summary>
	/// Call this exclusibely to move this element out.
	/// </summary>
	public void shwubbleOut()
	{
		FinalPos = false;
		if (!isShwubbling)
		{
			float from = (AlongAxis == ShwubbleAxis.Horizontal) ? transform.position.x : transform.position.y;
			StartCoroutine(shwubble(from, StartPosition, false));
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
		for (;isShwubbling;)
			yield return new WaitForEndOfFrame();

		// Read after the wait, so the queued slide begins where the previous one ended.
		float from = (AlongAxis == ShwubbleAxis.Horizontal) ? transform.position.x : transform.position.y;
		if (queueOrderDir)
			StartCoroutine(shwubble(from, TargetPosition, true));
		else
			StartCoroutine(shwubble(from, StartPosition, false));
		queued = false;

	}

	/// <summary>
	/// Shwubble coroutine.
	/// </summary>
	/// <returns>The shwubble.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	/// <param name="toFinalPos">If set to <c>true</c> to final position.</param>
	private IEnumerator shwubble(float from, float to, bool toFinalPos)
	{
		isShwubbling = true;
		if (useOffset)
			yield return new WaitForSeconds(StartingOffset);
		float timeStamp = Time.time, lerp = 0f;
		
		while (lerp < 1f)
		{
			// Example: with TravelDuration 1 and 0.25 s elapsed, the object is a quarter of the
			// way. Mathf.Lerp clamps t to 0..1, so overshoot on the last frame lands exactly on
			// the target.
			lerp = (Time.time - timeStamp) / TravelDuration;
			if (AlongAxis == ShwubbleAxis.Horizontal)
				transform.position = new Vector3(Mathf.Lerp(from, to, lerp), my.position.y, my.position.z);
			else
				transform.position = new Vector3(my.position.x, Mathf.Lerp(from, to, lerp), my.position.z);
			yield return new WaitForEndOfFrame();
		}
		if (AlongAxis == ShwubbleAxis.Horizontal)
			transform.position = new Vector3(to, my.position.y, my.position.z);
		else
			transform.position = new Vector3(my.position.x, to, my.position.z);

		if (useOffset && OffsetOnce)
			useOffset = false;

		// When DotTime is positive, a finished slide schedules deleteDelay, which shows the
		// element for DotTime seconds.
		if (DotTime > 0)
			StartCoroutine(deleteDelay());

		FinalPos = toFinalPos;
		isShwubbling = false;
	}

	/// <summary>
	/// Deletes the delay.
	/// </summary>
	/// <returns>The delay.</returns>
	private IEnumerator deleteDelay()
	{
		yield return new WaitForSeconds(DotTime);
		shwubbleOut();

		// Waits one slide's duration plus the starting offset before destroying the object.
		yield return new WaitForSeconds(TravelDuration + StartingOffset);
		Destroy(gameObject);
	}

	#endregion Methods 
}
