/*
 * Each frame measures how loud the attached source's output is: the root mean square of its latest
 * SampleCount output samples.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GetAudioData : MonoBehaviour {
	public int SampleCount = 256;
	[HideInInspector] public float rmsValue; // loudness of what the source plays now

	float[] samples;

	void Start(){
		samples = new float[SampleCount];
	}

	void Update(){
		audio.GetOutputData(samples, 0);
		float sum = 0f;
		for (int i = 0; i < samples.Length; i++)
			sum += samples[i] * samples[i];
		rmsValue = Mathf.Sqrt(sum / samples.Length);
	}
}
