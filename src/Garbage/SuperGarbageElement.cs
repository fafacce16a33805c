using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SuperGarbageElement : MonoBehaviour {

	public enum SuperGarbageTypes {UltraThin, Thin, Normal, CylindricThin, Cylindric}

	public SuperGarbageTypes Type;
	public int InfluencyRange = 3;
	public bool PrintStats;

	public float MaxForce = 1; // the maximum force caused by the affector
	public float EngageForce = 5; // the amount of needed external force to engage the motion
	public float affectStrength;
	public Vector3 affectorFwd;

	public Vector3 vWind;
	public Vector3 vLift;

	Rigidbody physic;
	SuperGarbageBase head;

	void Start(){

		// cache base
		physic = rigidbody;
		// Every FixedUpdate reads head.Affectors through the influenced getter, so a
		// SuperGarbageBase must exist in the scene.
		head = FindObjectOfType(typeof(SuperGarbageBase)) as SuperGarbageBase;
		
		// fluid physic and individual force each element
		switch (Type){

		case SuperGarbageElement.SuperGarbageTypes.UltraThin : 
			physic.mass = 0.05f;
			physic.drag = 0.015f; // Drag is more impression than being realistic
			physic.angularDrag = 0.05f;
			// Only UltraThin overrides the Rigidbody and force values. The other types keep their
			// inspector values and only get a lift vector.
			physic.interpolation = (gSys.Settings.Quality >= QualityStage.High) ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
			MaxForce = 38;
			EngageForce = 12;
			vLift = new Vector3(0f, 1f, 0f);
			break;
		case SuperGarbageElement.SuperGarbageTypes.Thin : 
			vLift = new Vector3(0f, 0.6f, 0f);
			break;
		case SuperGarbageElement.SuperGarbageTypes.Normal : 
			vLift = new Vector3(0f, 0.15f, 0f);
			break;
		case SuperGarbageElement.SuperGarbageTypes.CylindricThin : 
			vLift = new Vector3(0f, 0.40f, 0f);
			break;
		case SuperGarbageElement.SuperGarbageTypes.Cylindric : 
			vLift = new Vector3(0f, 0.10f, 0f);
			break;
		} 
	} 

	void FixedUpdate(){
		if (influenced)
			applyMotion ();
			
		// Remove this object after desceent
		if (transform.position.y < -3f){
			Debug.Log("["+name+"]: Removed by depth.");
			Destroy(gameObject);
			}
 	} // void

	
	void applyMotion(){

		// Acceleration mode ignores mass. The push direction is half the affector's forward, half
		// our own forward, plus lift.
		physic.AddForce( (affectorFwd *0.5f + transform.forward*0.5f + vLift) * affectStrength, ForceMode.Acceleration );
		
		// Add individual force
		switch (Type){
		case SuperGarbageElement.SuperGarbageTypes.UltraThin :
			// The torque scales with height: y/2 capped at 1. It is full at y >= 2, zero at y = 0
			// and reversed below 0.
			physic.AddTorque(transform.right * UnityEngine.Random.Range(0f, affectStrength) * Mathf.Min((transform.position.y / 2), 1f) , ForceMode.Force);
			break;
		case SuperGarbageElement.SuperGarbageTypes.Thin :
			break;
		case SuperGarbageElement.SuperGarbageTypes.Normal :
			break;
		case SuperGarbageElement.SuperGarbageTypes.CylindricThin:
			break;				
		case SuperGarbageElement.SuperGarbageTypes.Cylindric:
			break;
			} // switch
		}// void


	/// <summary>
	/// This getter has side effects. It sets affectStrength and affectorFwd, and the first affector
	/// in list order that is in range wins, not the nearest one.
	/// </summary>
	bool influenced{
		get{
			// Check until nearest influencer within InfluencyRange is found
			foreach (Rigidbody influencer in head.Affectors) {
				float dist = Vector3.Distance(transform.position, influencer.transform.position);
				// Strength falls linearly to 0 at the range edge and needs squared speed above
				// EngageForce. Example: MaxForce 38, EngageForce 12, range 3, dist 1.5, speed 6
				// m/s: 38 * 0.5 * (clamp(36-12, 0, 38) / 38) = 12.
				if (dist < InfluencyRange) {

					// Calculate: hitRange * velocity = applied external force
					affectStrength = MaxForce * (1 - (dist / InfluencyRange)) * 
						(Mathf.Clamp((influencer.velocity.sqrMagnitude - EngageForce), 0f, MaxForce)/ MaxForce); // calculate using current velocity

					affectorFwd = influencer.transform.forward;
					
					if (PrintStats){
						print ("["+name+"]: Force" + affectStrength.ToString("n2") + " ( ExternVelo: " + Mathf.Min(influencer.velocity.sqrMagnitude , MaxForce).ToString("n2") +" )" );
					} // if print stats
				  return true;
				} // if dist < range
			} // foreach

			// Influencer not detected or not in range - turn off
			affectStrength = 0f;
			affectorFwd = Vector3.zero;
			return false;
		} // get
	}// bool
	

	void OnDrawGizmos(){
		// The gizmo shows half the real range.
		Gizmos.DrawWireSphere(transform.position, InfluencyRange * 0.5f); // visualize the activity performance range - using half because its more usefull
	}
	
} // class
