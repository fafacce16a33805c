/*
 * Runs a towed trailer. While mounted, it copies brake input and light states from the scene's
 * VehicleCOM, scales rolling and brake sounds by speed, and reports hitch pressure to the UI. If
 * the hitch is overloaded, it detaches the trailer. The mountInit flag turns mount and unmount
 * into one-shot transitions: on mount it unmutes, releases the brake and plays the link sound; on
 * unmount it turns lights off, applies full brake and plays the unlink sound. The shadow is
 * updated every frame whether or not the trailer is mounted.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(VPVehicleController))]
public class TrailerControl : MonoBehaviour {
	
	/// <summary>
	/// Used only to place the gizmo sphere drawn when the object is selected.
	/// </summary>
	public float JointOffset;

	[Header("Lights")]
	public MeshRenderer BrakeLight;
	public wsFlareCar[] BrakeGlow;
	
	[Space(6)]
	public MeshRenderer BlinkerLeft;
	public wsFlareCar[] BlinkerLeftGlow;
	[Space(6)]
	public MeshRenderer BlinkerRight;
	public wsFlareCar[] BlinkerRightGlow;
	[Space(6)]
	
	public MeshRenderer Reverse;
	public wsFlareCar[] ReverseGlow;

	[Space(6)]
	public ShadowData Shadow;

	[Header("Audio")]
	public SoundEffectNode SfxRolling;
	public SoundEffectNode SfxBrake;	
	public AudioSource SfxLink;
	public AudioSource SfxUnlink;	
	public AudioSource SfxContact;

	public bool mounted;
	bool mountInit;

	[System.Serializable]
	public class ShadowData {
		public MeshRenderer ShadowMesh;
		[HideInInspector] public RaycastHit rHit;
		public Transform source;
		public float Depth = 0.05f;
		[HideInInspector] public bool enabled;
		[HideInInspector] public bool state;
	}

	// sound node
	[System.Serializable]
	public class SoundEffectNode {
		public AudioSource Source;
		public AnimationCurve Volume;
		public AnimationCurve Pitch;
		public float VolumeCurveFac = 60f;
		public float PitchCurveFac = 10f;
	}

	VPVehicleController engine;
	VehicleCOM com;
	GamePlayControl gpc;

	void Start () {

		com = FindObjectOfType<VehicleCOM>();		
		engine = GetComponent<VPVehicleController>();
		// Starts with lights off and full brake so an unhitched trailer stays put.
		SetLights(false, false, false, false);
		SetBrake(1f);
	}	
	
	void Update () {

		if(mounted){
			if(! mountInit){
				mountInit = true;
				SoundMute(false);	// restore
				SetBrake(0);
				PlaySingleSfx(1);
			}

			// The first mounted frame only looks up GamePlayControl; UI refresh starts the
			// following frame. Pressure 0.25 shows as 75.
			if(! gpc) gpc = FindObjectOfType<GamePlayControl>();
			else gpc.InfoUi.refreshHitch(Mathf.RoundToInt((1f - com.TowHitchPressure) * 100f));

			// detach if over pressure
			if(com.TowHitchOverloaded){
				// After detaching and muting, lostDelayed flags the trailer as lost once two
				// seconds have passed.
				com.SetTrailer(false);
				SoundMute(true);
				StartCoroutine(lostDelayed());
			}

			// get `Brake Input` from VehicleCOM script
			if(com.vInput) SetBrake(com.vInput.Brake);

			// get `Lighting` from VehicleCOM script
			if(com.vLights)
				SetLights(com.vLights.BrakeLight.stateCurrent, com.vLights.Blinker.Left.stateCurrent, 
					com.vLights.Blinker.Right.stateCurrent, com.vLights.ReverseLight.stateCurrent);

			doSoundFx();
		}
		
		if(mountInit && !mounted){
			mountInit = false;
			SetLights(false, false, false, false);
			SetBrake(1f);
			PlaySingleSfx(2);
		}
		
		doShadow();
	}

	void SetBrake(float value){

		// Brake is sent as an integer scaled by 10000, so 0.5 becomes 5000.
		engine.data.Set(Channel.Input, InputData.Brake, (int)(value * 10000));
	}

	void SetLights(bool brake, bool blinkerL, bool blinkerR, bool reverse){

		// Each light group is touched only when its state changes, so the glow arrays are not
		// rewritten every frame.
		if(BrakeLight && BrakeLight.enabled != brake){
			BrakeLight.enabled = brake;
			
			foreach(wsFlareCar glow in BrakeGlow)
				glow.doEnable = brake;
		}

		if(BlinkerLeft && BlinkerLeft.enabled != blinkerL){
			BlinkerLeft.enabled = blinkerL;
			
			foreach(wsFlareCar glow in BlinkerLeftGlow)
				glow.doEnable = blinkerL;
		}
		
		if(BlinkerRight && BlinkerRight.enabled != blinkerR){
			BlinkerRight.enabled = blinkerR;
			
			foreach(wsFlareCar glow in BlinkerRightGlow)
				glow.doEnable = blinkerR;
		}
		
		if(Reverse && Reverse.enabled != reverse){
			Reverse.enabled = reverse;
			
			foreach(wsFlareCar glow in ReverseGlow)
				glow.doEnable = reverse;
		}
	}

	void doShadow(){
		
		// The ray starts 0.4 above the trailer and reaches 20 down; on a miss, the shadow keeps
		// its previous pose.
		if(Physics.Raycast(transform.position + Vector3.up * 0.4f, Vector3.down, out Shadow.rHit, 20)){
			
			Vector3 pos1 = Shadow.source.position;		
			// Ground at 0.1 with Depth 0.05 puts the shadow at 0.15; the height is clamped to the
			// range -0.085 to 2.
			Vector3 pos2 = new Vector3(pos1.x, Mathf.Clamp(Shadow.rHit.point.y + Shadow.Depth, -0.085f, 2f), pos1.z);
			Shadow.ShadowMesh.transform.position = pos2;
			Shadow.ShadowMesh.transform.eulerAngles = new Vector3(0, Shadow.source.eulerAngles.y, 0);
			Shadow.ShadowMesh.renderer.enabled = 
				(Shadow.source.position.y < 2f);
		}
	}

	void doSoundFx(){

		// Curves are sampled at km/h divided by the factor; with the default 60, a speed of 30
		// km/h samples volume at 0.5.
		SfxRolling.Source.volume = SfxRolling.Volume.Evaluate(com.Data.VeloKmh / SfxRolling.VolumeCurveFac);
		SfxRolling.Source.pitch = SfxRolling.Pitch.Evaluate(com.Data.VeloKmh / SfxRolling.PitchCurveFac);
		
		// Brake volume follows the towing vehicle's brake sound directly; only pitch comes from
		// this node's curve.
		SfxBrake.Source.volume = com.vSound.Brake.source.volume;
		SfxBrake.Source.pitch = SfxBrake.Pitch.Evaluate(com.Data.VeloKmh / SfxBrake.PitchCurveFac);		
	}
	
	void OnCollisionEnter(Collision collInfo){
		
		// Only the first contact is examined, and hits on the trailer's own wheel-tagged colliders
		// are ignored.
		if(collInfo.contacts.Length > 0 && collInfo.contacts[0].thisCollider.tag != "WheelTag"){
			
			// NpcStatic : trigger alarm sound
			if(collInfo.contacts[0].otherCollider.tag == "NpcStatic")
			{
				NpcStatic targetScript = collInfo.contacts[0].otherCollider.transform.parent.GetComponent<NpcStatic>();
				targetScript.DoAlarmNow();
			}

			
			if(collInfo.contacts[0].otherCollider.tag == "Obstacle")
			{
				ObstacleControl hitScript = collInfo.contacts[0].otherCollider.transform.parent.GetComponent<ObstacleControl>();
				hitScript.beHitted();
				
			}
			
			
			float contactVolume = Mathf.Clamp01(collInfo.relativeVelocity.magnitude * 0.1f);
			// Speed term times an angle term: a 5 m/s head-on hit gives 0.5 × 1 = 0.5, while a
			// grazing hit gives 0.5 × 0.3 = 0.15.
			contactVolume *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal)));
			
			// A contact sound that is already playing is not restarted or re-levelled.
			if(! SfxContact.isPlaying){
				
				SfxContact.volume = Mathf.Clamp01(contactVolume);
				SfxContact.Play();
			}
		}
	}

	/// <summary>
	/// Plays the single sfx. id 0: bump, id 1: link, id 2: unlink,
	/// </summary>
	/// <param name="id">Identifier.</param>
	void PlaySingleSfx(int id){
	
		if(id == 0 && SfxContact && !SfxContact.isPlaying) SfxContact.Play();
		else if(id == 1 && SfxLink && !SfxLink.isPlaying) SfxLink.Play();
		else if(id == 2 && SfxUnlink && !SfxUnlink.isPlaying) SfxUnlink.Play();
	}

	void SoundMute(bool state){

		SfxRolling.Source.mute = 
		SfxUnlink.mute = 
		SfxLink.mute = 
			SfxBrake.Source.mute = state;
		// The contact sound is kept audible even while the others are muted.
		SfxContact.mute = false;
		
		if(! state){
			SfxRolling.Source.Play();
			SfxBrake.Source.Play();
		}
		else {
			SfxRolling.Source.Stop();
			SfxBrake.Source.Stop();
		}

	}

	/// <summary>
	/// The two-second wait comes before GamePlayControl is told the trailer is lost.
	/// </summary>
	IEnumerator lostDelayed(){
		
		print("[TrailerControl]: Trailer lost..");
		
		yield return new WaitForSeconds(2f);
		
		if(FindObjectOfType<GamePlayControl>()){
			
			FindObjectOfType<GamePlayControl>().TrailerLost = true;
		}

	}

	void OnDrawGizmosSelected(){
		
		Gizmos.DrawSphere(transform.position + Vector3.up * 0.45f + Vector3.forward * JointOffset, 0.05f);
	}
}
