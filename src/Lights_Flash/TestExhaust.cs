/*
 * Drives a test rigidbody toward a chosen speed and shapes the exhaust particles from that speed.
 * FixedUpdate measures forward speed and pushes toward SimulateKmh. Below 2 km/h, Update blends
 * the settings back toward the values captured from the first system in Start. Otherwise it
 * computes speed-based motion settings. applySettings then writes the chosen set to every system
 * in ExhaustFx.
 */
using UnityEngine;

public class TestExhaust : MonoBehaviour {

	[Range(0, 100)] public int SimulateKmh;
	public int CurrentKmh;
	public float force;

	[Header("Exhaust")][Tooltip("The current setting will be used when idling(slower than two km/h).")]
	public ParticleSystem[] ExhaustFx;

	[Tooltip("Multiplier by which the particles grow until 'SpeedBeforeDispers' is reached. (Looks more dense so 'Density' can be quite low)"), Range(0,10)]
	public float SpeedGrow = 0f;

	[Tooltip("The velocity(km/h) before the particles going to disappear."), Range(40,180)]
	public float DisappearSpeed = 60f;

	[Tooltip("Maximum allowed particle distance from emitting point in meters.")] public float MaxDistance = 1f;
	[Range(15, 200), Tooltip("How much particles should be emitted per second.")] public int Density = 15;
	public ParticleSystemSettings setSource = new ParticleSystemSettings();
	public ParticleSystemSettings setMotion = new ParticleSystemSettings();
	public ParticleSystemSettings setIdle = new ParticleSystemSettings();
	public float lerp2Idle;
	
	float velo;
	Rigidbody rb;

	[System.Serializable]
	public class ParticleSystemSettings{
		public float Speed;
		public float Life;
		public float Size;
		public float Rate;
		}


	void Start(){
		rb = rigidbody;
		setSource.Speed = ExhaustFx[0].startSpeed;
		setSource.Life = ExhaustFx[0].startLifetime;
		setSource.Size = ExhaustFx[0].startSize;
		setSource.Rate = ExhaustFx[0].emissionRate;
		ExhaustFx[0].loop = true;
		// The particle cap is four times the target count Density, e.g. 15 allows 60.
		ExhaustFx[0].maxParticles = Density * 4;
		applySettings(setSource);
		// Starting above 1.1 skips the idle blend until the car has moved, because the motion
		// branch resets this to 0.
		lerp2Idle = 2f;
		if (MaxDistance < 0.5f){
			MaxDistance = 0.5f;
			Debug.LogWarning("[VehicleExhaust]: Maximum distance must be greater than 0.5 meter. The lower the values (below 0.5m) the lower the sense!");
			}
	} // void


	void Update () {

		if (CurrentKmh < 2f){ // player car - use idle
			if (lerp2Idle < 1.1f){ // use idle settings
				// Unscaled time makes the motion-to-source blend take about one second whatever
				// the time scale; the lerps clamp t at 1.
				lerp2Idle += Time.unscaledDeltaTime;
				setIdle.Life = Mathf.Lerp(setMotion.Life, setSource.Life, lerp2Idle);
				setIdle.Rate = Mathf.Lerp(setMotion.Rate, setSource.Rate, lerp2Idle);
				setIdle.Size = Mathf.Lerp(setMotion.Size, setSource.Size, lerp2Idle);
				setIdle.Speed = Mathf.Lerp(setMotion.Speed, setSource.Speed, lerp2Idle);
				applySettings(setIdle);
				}
			} // player car
		else{ // traffic or AI car - use motion

			// Lifetime is the time needed to cover MaxDistance at the current speed, with speed
			// clamped between MaxDistance and DisappearSpeed in m/s. For example, MaxDistance 1,
			// DisappearSpeed 60 and 10 m/s give 0.1 s, while any speed up to 1 m/s gives 1 s.
			setMotion.Life = MaxDistance / Mathf.Clamp(velo, MaxDistance, DisappearSpeed / 3.6f); // calculate how fast the fx disappear

			// Each frame the rate moves by 5% of the gap between the live particle count and
			// Density, writing emissionRate directly as well; e.g. 5 particles against 15 adds
			// 0.5.
			if (ExhaustFx[0].enableEmission){ // speed up emission
				// set back emission after overdriving it (caused by fast accelerations)
				setMotion.Rate = (ExhaustFx[0].particleCount < Density) ? ExhaustFx[0].emissionRate += (Density-ExhaustFx[0].particleCount) * 0.05f :
					(ExhaustFx[0].particleCount > Density) ? ExhaustFx[0].emissionRate -= (ExhaustFx[0].particleCount-Density) * 0.05f : ExhaustFx[0].emissionRate;
				// Size grows linearly to (1 + SpeedGrow) times the source size at DisappearSpeed
				// and stays there; e.g. SpeedGrow 2 at 30 of 60 km/h doubles it.
				setMotion.Size = setSource.Size + (setSource.Size) * (SpeedGrow * Mathf.Clamp01(CurrentKmh/DisappearSpeed));
				setMotion.Speed = 0.01f;
				applySettings(setMotion);
				} // emit
			lerp2Idle = 0f;
			} // traffic or AI
			// DEBUG
			print ("[Exhaust-Particle]: Speed(" + ExhaustFx[0].startSpeed.ToString("n2") + ") Life(" +  ExhaustFx[0].startLifetime.ToString("n2") + ") Size(" + ExhaustFx[0].startSize.ToString("n2") +
				") Rate(" + ExhaustFx[0].emissionRate.ToString("n2") + ") CurrentParticles(" + ExhaustFx[0].particleCount + ")");
		} // void


	 void applySettings(ParticleSystemSettings setting){
		foreach (ParticleSystem Fx in ExhaustFx){
			Fx.enableEmission = setting.Life > 0.01f; // safety - turn emitting off if life time is nearly 0 
			Fx.startLifetime = setting.Life;
			// The emission rate never falls below the rate captured in Start.
			Fx.emissionRate = Mathf.Max(setting.Rate, setSource.Rate);
			Fx.startSize = setting.Size;
			Fx.startSpeed = setting.Speed;
    		}
		} // void


	void FixedUpdate(){ // DEBUG: see simulation of physic impacts

		// Traffic simulation ONLY -> TEMP "fake" engine force
		velo = Mathf.Abs(transform.InverseTransformDirection(rigidbody.velocity).z);
		// velo is the absolute local z speed in m/s, so reversing counts too; 3.6 converts it to
		// km/h.
		CurrentKmh = Mathf.RoundToInt(velo * 3.6f);

		// "fake" engine force for simulation 
		if (CurrentKmh < SimulateKmh){
			// The shortfall in km/h, times 10, becomes the acceleration; e.g. target 50 at 40
			// gives 100.
			force = SimulateKmh - CurrentKmh;
			rigidbody.AddForceAtPosition(transform.forward * (force * 10), transform.forward*-0.5f, ForceMode.Acceleration);
			} // add force to keep kmh
		} // void

} // class
