using UnityEngine;

/// <summary>
/// VehicleExhaust.
/// Simple particle system-based class to handle exhausts for any vehicle. Built-in partilce system must be used! Will also kill its gameobject if called and quality is set to low.
/// </summary>

// Standard requirements
[RequireComponent(typeof(VehicleCOM))]
public class VehicleExhaust : MonoBehaviour
{
	[Tooltip("Set the position of the exhaust(will be loaded). The current setting of the loaded particle system will be used for idling(slower than two km/h).")]
		public Transform PosA;
	[Tooltip("Set the position of the exhaust(will be loaded). The current setting of the loaded particle system will be used for idling(slower than two km/h).")]
		public Transform PosB;
	[Tooltip("The velocity(km/h) before the particles going to disappear.")]
		[Range(40f,180f)]
        public float DisappearSpeed = 60f;
	[Tooltip("Maximum allowed particle distance from emitting point in meters.")]
	    public float MaxDistance = 1f;
	[Range(15,200)]
	[Tooltip("How much particles should be emitted per second.")]
		public int Density = 15;
	[Tooltip("Multiplier by which the particles grow until disappear speed is reached. (Looks more dense so 'Density' can be quite low)")]
		[Range(0f,10f)]
		public float SpeedGrow = 2f;
	
	// Values of particle system settings we need to control
	[System.Serializable]
	public class ParticleSystemSettings{ public float Speed, Life, Size, Rate, Alpha; }
	private ParticleSystemSettings setSource = new ParticleSystemSettings();
	private ParticleSystemSettings setMotion = new ParticleSystemSettings();
	private ParticleSystemSettings setIdle = new ParticleSystemSettings();

	// Idle lerp to avoid jumps between max idle and motion states
	private float lerp2Idle = 0f;
	
	// System load
	private ParticleSystem[] psys;
	
	// VehicleCOM
	private VehicleCOM com;
	
	// Remove if no exhaust position is set
	private void Awake()
	{
		// Only PosA is required; PosB is optional.
		if(PosA == null) {
			Destroy(this);
			print("No exhaust!");
			return;
		}
	}
	
	// Set settings in the beginning
	private void Start()
	{
		// On low quality only this component is destroyed, and the return below skips the
		// MaxDistance check.
		if(gSys.Settings.Quality != QualityStage.Low) {
			// Get communicator
			com = GetComponent<VehicleCOM>();
			
			// Load
			loadParticleSystem(PosA,PosB);
			
			// One set of settings
			setSource.Speed = psys[0].startSpeed;
			// All values are read from the first system; every copy is loaded from the same
			// resource.
			setSource.Life = psys[0].startLifetime;
			setSource.Size = psys[0].startSize;
			setSource.Rate = psys[0].emissionRate;
			setSource.Alpha = psys[0].startColor.a;
			// lerp2Idle starts above the 1.1 threshold, so no idle blend runs until the vehicle
			// has moved once.
			applySettings(setSource);
			
			// Avoid spawning beginnings on idle
			lerp2Idle = 2f;
			
			// Need curve
			State (com.Data.IsRunning);
		} else {
			Destroy(this);
			print("Exhaust removed due quality level!");
			return;
		}
		
		if(MaxDistance < 0.5f){
			MaxDistance = 0.5f;
			Debug.LogWarning("[VehicleExhaust]: Maximum distance must be greater than 0.5 meter. The lower the values (below 0.5m) the lower the sense!");
		}
	}
		
	//
	//	[Logic]
	//
	
	/// [Level: UPDATE] Update current settings for the motion state
	private void Update()
	{
		// Idle state
		if(com.Data.VeloKmh < 2f) {
			// The blend runs about 1.1 s of unscaled time; Lerp clamps t at 1, so the last step
			// lands on the source values.
			if(lerp2Idle < 1.1f) {
				lerp2Idle += Time.unscaledDeltaTime; 
				
				setIdle.Life = Mathf.Lerp(setMotion.Life, setSource.Life, lerp2Idle);
				setIdle.Rate = setSource.Rate;
				setIdle.Size = Mathf.Lerp(setMotion.Size, setSource.Size, lerp2Idle);
				setIdle.Speed = Mathf.Lerp(setMotion.Speed, setSource.Speed, lerp2Idle); 
				setIdle.Alpha = Mathf.Lerp(setMotion.Alpha, setSource.Alpha, lerp2Idle);
				
				applySettings(setIdle);
			}
		// Motion state
		} else {
			// Life is distance over speed, so particles reach at most MaxDistance. Example: 1 m at
			// 20 m/s gives 0.05 s. The speed is capped at DisappearSpeed (60 km/h = 16.7 m/s),
			// giving 0.06 s.
			setMotion.Life = this.MaxDistance / (Mathf.Clamp(com.Data.Velo,this.MaxDistance,DisappearSpeed / 3.6f));
			
			if(psys[0].enableEmission) {
				// Rate is nudged by 5% of the gap between particleCount and Density each frame,
				// writing straight into the first system.
				setMotion.Rate = (psys[0].particleCount < this.Density)?psys[0].emissionRate += (Density - psys[0].particleCount)*0.05f:((psys[0].particleCount > this.Density)?psys[0].emissionRate -= (psys[0].particleCount - Density)*0.05f:psys[0].emissionRate);	
				// Example: SpeedGrow 2 at 30 of 60 km/h makes size twice the source.
				setMotion.Size = setSource.Size + setSource.Size*(SpeedGrow * Mathf.Clamp01(com.Data.VeloKmh / this.DisappearSpeed)); // Gets bigger by speed growing
				// Fades linearly over the 10 km/h above DisappearSpeed, e.g. from 60 to 70 km/h.
				setMotion.Alpha = Mathf.Lerp(setSource.Alpha,0f, Mathf.Clamp01((com.Data.VeloKmh - this.DisappearSpeed)/10f)); // Invisible beyond DISAPPEAR-SPEED
				setMotion.Speed = 0.01f;
			}
			applySettings(setMotion);
			
			lerp2Idle = 0f;
		}
	}
	
	// Start or stop playing the systems
	public void State(bool on)
	{
		// ...off
		if(!on) { 
			// Stop if still running
			foreach(ParticleSystem ps in psys) {
				if(ps.isPlaying) {
			   		ps.Stop();
				}
			}
		} else { 
			// Start if wasn't already started earlier
			foreach(ParticleSystem ps in psys) {
				if(ps.isStopped) { 
					// Reset
					ps.Play(); 
				}
			}
		}
	}
	
	// Apply settings
	private void applySettings(ParticleSystemSettings setting)
	{
		foreach(ParticleSystem ps in psys) {
			// Emission stops when life is 0.01 s or less.
			ps.enableEmission = setting.Life > 0.01f;
			ps.startLifetime = setting.Life;
			// Rate never drops below the loaded source rate.
			ps.emissionRate = Mathf.Max(setting.Rate, setSource.Rate);
			ps.startSize = setting.Size;
			ps.startSpeed = setting.Speed;
			ps.startColor = new Color(ps.startColor.r,ps.startColor.g,ps.startColor.b,setting.Alpha);
		}
	}
	
	// Load the standard particle system to destination
	private void loadParticleSystem(Transform left, Transform right)
	{
		// Init
		GameObject sideA = null;
		GameObject sideB = null;
		
		// Create source, apply position and parent it
		if(left) {
			// Parented to PosA only to take its pose, then moved to PosA's parent because PosA is
			// destroyed next.
			sideA = Instantiate(Resources.Load("Effects/exhaustFx"),Vector3.zero,Quaternion.identity) as GameObject;
			sideA.transform.parent = PosA; 
			sideA.transform.localPosition = Vector3.zero;
			sideA.transform.localRotation = Quaternion.identity;
			sideA.transform.parent = PosA.parent;
			
			Destroy(PosA.gameObject);
		}
		
		// Create source, apply position and parent it
		if(right) {
			sideB = Instantiate(Resources.Load("Effects/exhaustFx"),Vector3.zero,Quaternion.identity) as GameObject;
			sideB.transform.parent = PosB;
			sideB.transform.localPosition = Vector3.zero;
			sideB.transform.localRotation = Quaternion.identity;
			sideB.transform.parent = PosB.parent;
			
			Destroy(PosB.gameObject);
		}
		
		// Create combinations
		if(sideA && sideB) psys = new ParticleSystem[] { sideA.particleSystem, sideB.particleSystem };
		else psys = new ParticleSystem[] { sideA.particleSystem };
		
		foreach(ParticleSystem ps in psys) {
			ps.loop = true;
			// Example: Density 15 allows 60 particles.
			ps.maxParticles = Density*4;
		}
	}
}
