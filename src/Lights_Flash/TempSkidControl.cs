/*
 * Spins the object about its own right axis by speed degrees each frame, and lets the particle
 * system emit only while speed is above zero.
 */
using UnityEngine;

public class TempSkidControl : MonoBehaviour {

	public ParticleSystem mySys;
	public float speed = 0f;
	Transform my;

	void Start(){
		my = transform;
	} // void

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.UpArrow))
			speed +=2f;

		if (Input.GetKey(KeyCode.DownArrow))
			speed = Mathf.Clamp(speed - Time.deltaTime, 0f, 20f);

		if (Input.GetKeyDown(KeyCode.Space))
			speed = 0f;

		my.RotateAround(my.position, my.right, speed);
		skidProcess();
	} // void


	void skidProcess(){
		mySys.enableEmission = speed > 0f;
		} // void

} // class
