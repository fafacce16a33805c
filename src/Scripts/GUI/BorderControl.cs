using System;
using UnityEngine;
/// <summary>
/// Border control.
/// </summary>
public class BorderControl : MonoBehaviour
{
	#region Fields (5) 

	private float cacheNew, cacheCurrent,
		facLast = 100f;
	private Transform actor;
	private Vector2[] points = new Vector2[4]
	{
		new Vector2(-81.8f,-51.45f),
		new Vector2(-37.15f,104.05f),
		new Vector2(47.45f,104.05f),
		new Vector2(47.45f,-98.35f)
	};
	private Range engageRange = new Range { Min = 15f, Max = 45f };

	#endregion Fields 

	#region Properties (2) 

	/// <summary>
	/// Gets the play factor.
	/// </summary>
	/// <value>The play factor.</value>
	private float fac
	{
		get
		{
			// Start above any plausible distance, so this ends as the distance to the nearest of
			// the four points, capped at 1000.
			cacheCurrent = 1000f;
			foreach (Vector2 v in points)
			{
				// Distance on the ground plane: the actor's x and z against each point's x and y.
				cacheNew = Vector2.Distance(v, source);
				if (cacheNew < cacheCurrent)
					cacheCurrent = cacheNew;
			}
						
			return 1f - engageRange.Convert01(cacheCurrent);
		}
	}
		/// <summary>
	/// Gets the source.
	/// </summary>
	/// <value>The source.</value>
	private Vector2 source
	{
		get
		{
			// Returns Vector2.zero until the actor is known, including on the call that first
			// finds it.
			if (actor)
				return new Vector2(actor.position.x, actor.position.z);
			else if (FindObjectOfType<GamePlayControl>() && FindObjectOfType<GamePlayControl>().pTrans)
				actor = FindObjectOfType<GamePlayControl>().pTrans;
			return Vector2.zero;
		}
	}

	#endregion Properties 

	#region Methods (2) 

	// Private Methods (2) 

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// facLast starts at 100, which the factor never equals, so the first frame always applies
		// the tint.
		if (fac != facLast)
		{
			facLast = fac;
			// The renderer is hidden once the factor is 0.005 or lower.
			renderer.enabled = facLast > 0.005f;
			renderer.sharedMaterial.SetColor("_TintColor", Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0f), new Color(0.9098f, 0.8588f, 0.4549f, 0f), facLast));
		}
	}

	#endregion Methods 
}
