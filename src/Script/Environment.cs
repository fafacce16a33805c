using UnityEngine;

public class Environment : MonoBehaviour {

	public Transform Dome;
	[HideInInspector] public Transform reference;

	Vector3 pos;
	Quaternion rot;

	// Use this for initialization
	void Start () {
	
		// Without a Dome there is nothing to move, so the component disables and removes itself.
		if(! Dome) { enabled = false; Destroy(this); }

		reference = transform;
		rot = Quaternion.identity;
	}
	
	// Update is called once per frame
	void Update () {

		// The dome follows only the ground-plane position, with height pinned to zero and rotation
		// to identity.
		pos = new Vector3(reference.position.x, 0, reference.position.z);
		Dome.position = pos;
		Dome.rotation = rot;
	}
}
