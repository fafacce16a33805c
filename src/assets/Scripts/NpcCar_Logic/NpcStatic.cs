/*
 * Controls a parked car. At Start it spins the wheel models to random angles, locks the brakes
 * and, with at least four wheels, gives the first two a random steer angle. On Low quality it
 * strips wheels and the rigidbody after two seconds. DoAlarmNow fires once, playing a looping
 * alarm and a closing clip while lights alternate. It then destroys the sources and lights.
 */
using System.Collections;
using UnityEngine;

public class NpcStatic : MonoBehaviour
{
	#region Vars

	public NpcCarTypes Type;
	public NpcWheel[] myWheels;

	public MeshRenderer HazardBlinkerLeft;
	public MeshRenderer HazardBlinkerRight;
	public MeshRenderer BrakeLight;

	public AudioSource AlarmLoop;
	public AudioSource AlarmQuit;
	private bool SoundAlarm;

	[HideInInspector]
	public bool down;

	#endregion

	#region init

	private void Start()
	{
		// Estuffiy - wheels look
		foreach (var W in myWheels)
		{
			W.Model.localRotation = Quaternion.AngleAxis(Random.Range(0f, 359f), Vector3.left);
			W.wCollider.brakeTorque = 350f;
		}

		// Crazy steering
		if (myWheels.Length >= 4)
			myWheels[0].wCollider.steerAngle = myWheels[1].wCollider.steerAngle = Random.Range(-23, 23);

		// Low mem object
		if (gSys.Settings.Quality == QualityStage.Low)
			StartCoroutine(convertToLow());

		// The alarm can only play when both sources and both clips are present.
		SoundAlarm = AlarmLoop && AlarmLoop.clip && AlarmQuit && AlarmQuit.clip;
	}

	private IEnumerator convertToLow()
	{
		yield return new WaitForSeconds(2f);
		foreach (var w in myWheels)
		{
			// Each model is moved under this object first so it survives when its wheel object is
			// destroyed.
			w.Model.transform.parent = transform;
			Destroy(w.gameObject);
		}

		myWheels = new NpcWheel[0];
		Destroy(GetComponent<Rigidbody>());
	}

	#endregion

	#region public_methods

	public void DoAlarmNow()
	{
		// down is set even without sound, so later calls do nothing.
		if (down) return;

		if (SoundAlarm) StartCoroutine(playAlarmSound());
		down = true;
	}

	private IEnumerator playAlarmSound()
	{
		// Lights only alternate when all three renderers are assigned.
		if (HazardBlinkerLeft && HazardBlinkerRight && BrakeLight)
			StartCoroutine(switchLights(.371f));

		AlarmLoop.mute = false;
		AlarmLoop.loop = true;
		AlarmLoop.Play();
		yield return new WaitForSeconds(6f);
		AlarmLoop.Stop();
		AlarmQuit.loop = false;
		AlarmQuit.mute = false;
		AlarmQuit.Play();
		while (AlarmQuit.isPlaying)
			yield return new WaitForEndOfFrame();

		Destroy(AlarmLoop.gameObject);
		Destroy(AlarmQuit.gameObject);

		AlarmLoop = AlarmQuit = null;
		SoundAlarm = false;
	}

	private IEnumerator switchLights(float frq)
	{
		// The loop ends when the alarm coroutine clears SoundAlarm after the closing clip. The
		// light objects are then destroyed. Each phase lasts frq seconds.
		while (SoundAlarm)
		{
			HazardBlinkerLeft.enabled = HazardBlinkerRight.enabled = true;
			BrakeLight.enabled = false;
			yield return new WaitForSeconds(frq);
			HazardBlinkerLeft.enabled = HazardBlinkerRight.enabled = false;
			BrakeLight.enabled = true;
			yield return new WaitForSeconds(frq);
		}

		Destroy(HazardBlinkerLeft.gameObject);
		Destroy(HazardBlinkerRight.gameObject);
		Destroy(BrakeLight.gameObject);
		HazardBlinkerLeft = HazardBlinkerRight = null;
		BrakeLight = null;
	}
	#endregion
}
