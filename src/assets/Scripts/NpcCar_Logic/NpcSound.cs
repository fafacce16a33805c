/*
 * Drives the engine, rolling and brake loop audio from NpcEngine's speed, derived rpm and brake
 * input. It also plays horn, startup and shutdown clips in coroutines. Startup only begins from
 * Off and moves through Start to Run. Shutdown only begins from Run and moves through Stop to Off,
 * muting the loops. These transitions also toggle the light component's forceOff.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(NpcEngine))]
public class NpcSound : MonoBehaviour
{
	#region Vars

	#region Audio classes

	[System.Serializable]
	public class NpcCarAudio
	{
		public AudioSource source;
		public Range PitchRange;
		public float volume = 1;
		public float pitch = 1;

		public Vector2 VolumeRange = new Vector2(.3f, 1f);
	}

	#endregion

	// engine states
	public enum EngineState
	{
		Undefined,
		Start,
		Run,
		Stop,
		Off
	}

	public NpcCarAudio Engine;
	public AnimationCurve EngineVolume;
	public NpcCarAudio Rolling;
	public AnimationCurve RollingPitch;

	public NpcCarAudio Brake;
	public NpcCarAudio Horn;

	public EngineState engineState;
	public NpcCarAudio Startup;
	public NpcCarAudio Shutdown;
	private float kmh;
	private NpcEngine myEngine;
	private NpcFx fx;
	/// <summary>
	/// Starts at 1, is subtracted from loop volumes and falls to 0 over about one second: at 0.4 s,
	/// a curve value of 0.8 gives volume 0.2.
	/// </summary>
	private float fadeIn = 1f;

	#endregion

	#region InitProcesses

	// Use this for initialization
	private void Start()
	{
		myEngine = GetComponent<NpcEngine>();
		fx = GetComponent<NpcFx>();

		Engine.source.Play();
		Rolling.source.Play();

		// Only Undefined unmutes here; other starting states keep the mute flags already set on
		// the sources.
		if (engineState == EngineState.Undefined)
			Engine.source.mute = Horn.source.mute = Brake.source.mute = Rolling.source.mute = false;
	}

	#endregion

	private void Update()
	{
		kmh = myEngine.Kmh;

		if (fadeIn > 0f)
			fadeIn -= Time.deltaTime;
		else fadeIn = 0f;
		Engine.source.volume = EngineVolume.Evaluate(kmh) * Engine.volume - fadeIn;
		// Maps RpmDerived through the engine's rpm range into this pitch range, so pitch follows
		// the smoothed rpm rather than speed.
		Engine.source.pitch = Engine.PitchRange.GetRangeValue(myEngine.RpmRange.Convert01(myEngine.RpmDerived));

		// 20 km/h gives 0.5; at a standstill the default range floors volume at 0.3.
		Rolling.source.volume = Mathf.Clamp(kmh / 40f, Rolling.VolumeRange.x, Rolling.VolumeRange.y) - fadeIn;
		Rolling.source.pitch = RollingPitch.Evaluate(kmh);

		if (myEngine.Brake > .5f)
		{
			if (!Brake.source.isPlaying) Brake.source.Play();
			// Brake 1 at 10 km/h gives 0.5, capped at Brake.volume.
			Brake.source.volume = Mathf.Clamp(myEngine.Brake * Mathf.Clamp01(kmh / 20f), 0, Brake.volume) - fadeIn;
		}
		else if (Brake.source.volume > 0)
		{
			Mathf.Clamp01(Brake.source.volume -= Time.deltaTime * 2);
		}
		else if (Brake.source.isPlaying)
		{
			Brake.source.Stop();
		}
	}

	public void soundHorn(float time)
	{
		// Ignored while the horn is already sounding.
		if (!Horn.source.isPlaying)
			StartCoroutine(playHorn(time));
	}

	private IEnumerator playHorn(float time)
	{
		Horn.source.Play();
		yield return new WaitForSeconds(time);
		Horn.source.Stop();
	}

	public void startupEngine()
	{
		if (engineState == EngineState.Off && Startup.source && !Startup.source.isPlaying)
			StartCoroutine(playStartup());
	}

	private IEnumerator playStartup()
	{
		Startup.source.volume = Startup.volume;
		Startup.source.pitch = Startup.pitch;
		Startup.source.mute = false;
		Startup.source.Play();
		engineState = EngineState.Start;

		// Polls once per frame until the clip ends before unmuting the loops and enabling lights.
		while (Startup.source.isPlaying)
			yield return new WaitForEndOfFrame();

		if (fx)
			fx.forceOff = false;

		Startup.source.Stop();
		Startup.source.mute = true;
		Engine.source.mute = Horn.source.mute = Brake.source.mute = Rolling.source.mute = false;
		engineState = EngineState.Run;
	}

	public void shutdownEngine()
	{
		if (engineState == EngineState.Run && Shutdown.source && !Shutdown.source.isPlaying)
			StartCoroutine(playShutdown());
	}

	private IEnumerator playShutdown()
	{
		Shutdown.source.volume = Shutdown.volume;
		Shutdown.source.pitch = Shutdown.pitch;
		Shutdown.source.mute = false;
		Shutdown.source.Play();
		engineState = EngineState.Stop;
		if (fx)
			fx.forceOff = true;

		while (Shutdown.source.isPlaying)
			yield return new WaitForEndOfFrame();


		Shutdown.source.Stop();
		Shutdown.source.mute = true;
		Engine.source.mute = Horn.source.mute = Brake.source.mute = Rolling.source.mute = true;
		engineState = EngineState.Off;
	}
}
