/*
 * Keeps a wheel's visual model following the WheelCollider on the same object, and can swap that
 * model to a low-detail mesh and material. Awake caches the collider, half the suspension travel,
 * and the model's starting mesh and shared material. Update places the model each frame, either
 * resting on a downward raycast hit or hanging at half suspension travel, then applies an
 * accumulated spin angle and the steer angle.
 */
using UnityEngine;

/* WheelCollider wrapper function & suspension visual.
 * Controling wheel mesh transform by the local setting of WheelCollider component at the parent game object.
 * 
 * Supporting compound object (original mesh + Lod mesh) Swap.*/

[RequireComponent(typeof(WheelCollider))]
public class NpcWheel : MonoBehaviour {

	// public field
	public Transform Model;
	public Mesh LodMesh;	
	public bool usingSuspension = true;
	[HideInInspector] public WheelCollider wCollider;
	[HideInInspector] public WheelHit wHit;
	public bool isGrounded;

	// private field
	RaycastHit rHit;
	float fwdAngle;
	float avgSuspensionDist;
	Transform wColliderTransform;
	Vector3 center;
	Mesh origMesh;
	MeshFilter meshFilter;
	/// <summary>
	/// matHi is captured in Awake; matLo is not set here and must be assigned elsewhere before
	/// setLod(true) is called.
	/// </summary>
	[HideInInspector] public Material matHi;
	[HideInInspector] public Material matLo;

	// Use this for initialization
	void Awake () {
		wCollider = GetComponent<WheelCollider>();
		wColliderTransform = wCollider.transform;
		avgSuspensionDist = wCollider.suspensionDistance * 0.5f;
		meshFilter = Model.GetComponent<MeshFilter>();
		origMesh = meshFilter.mesh;

		// getting a current material reference.
		matHi = Model.renderer.sharedMaterial;
	}
	
	// Update is called once per frame
	void Update () {

		center = wColliderTransform.TransformPoint(wCollider.center);
		isGrounded = wCollider.GetGroundHit(out wHit);

		if(usingSuspension){
			// The ray covers suspension travel plus one radius, scaled by local Y, so the model
			// centre ends up one radius above the hit point.
			if(Physics.Raycast(center, -wColliderTransform.up, out rHit, (wCollider.suspensionDistance + wCollider.radius) * transform.localScale.y)){
				Model.position = rHit.point + wColliderTransform.up * wCollider.radius * transform.localScale.y;
			
				float susTravel = (-wColliderTransform.InverseTransformPoint(wHit.point).y - wCollider.radius) / wCollider.suspensionDistance;
				
				Debug.DrawLine(wHit.point, wHit.point + wColliderTransform.up * (wHit.force / 8000f), (susTravel <= 0)? Color.magenta : Color.white);
				Debug.DrawLine(wHit.point, wHit.point - wColliderTransform.forward * wHit.forwardSlip, Color.green);
				Debug.DrawLine(wHit.point, wHit.point - wColliderTransform.right * wHit.sidewaysSlip, Color.red);
			}
			else {
				
				Model.position = center - wColliderTransform.up * avgSuspensionDist * transform.localScale.y;
			}
		}
		else {
			
			Model.position = center - wColliderTransform.up * avgSuspensionDist * transform.localScale.y;
		}

		// Resets the spin angle once it exceeds 360000 degrees so the float does not keep growing.
		if(fwdAngle > 360000) fwdAngle = 0;
		// Multiplying rpm by 6 converts it to degrees per second (360/60). For example, 100 rpm
		// gives 600°/s, adding 12° in a 0.02 s frame; the clamp caps this at 9000°/s.
		fwdAngle += Mathf.Clamp(wCollider.rpm, -1500, 1500) * 6 * Time.deltaTime;
		Model.rotation = wColliderTransform.rotation * Quaternion.Euler( fwdAngle, wCollider.steerAngle, 0f);			
	}

	public void setLod(bool low){

		// Without a LodMesh assigned, the call does nothing.
		if(LodMesh){
			if(low){
				meshFilter.mesh = LodMesh;
				Model.renderer.sharedMaterial = matLo;
			}else{
				meshFilter.mesh = origMesh;
				Model.renderer.sharedMaterial = matHi;
			}
		}

	}

}
