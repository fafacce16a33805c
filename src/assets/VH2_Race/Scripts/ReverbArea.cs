using UnityEngine;

public class ReverbArea : MonoBehaviour {
	
	// Helping
	[HideInInspector]
	public float fac;
	/// <summary>
	/// True while within AffectRange.Max of the origin.
	/// </summary>
	private bool state;
	
	// Distance
	public Range AffectRange = new Range { Min = 15f, Max = 30f };
	
	private float dist = 1000;
	
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Distance in the XZ plane to the world origin; height is ignored.
		dist = Vector2.Distance (new Vector2 (transform.position.x, transform.position.z), Vector2.zero);
		fac = 1 - AffectRange.Convert01 (dist);
		
		// Set flags
		if (!state && dist <= AffectRange.Max)
			state = true;
		// Set flags
		if (state && dist > AffectRange.Max)
			state = false;
	}
}
