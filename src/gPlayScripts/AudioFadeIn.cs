/*
 * Fades its audio source in to MaxVolume or out to silence over FadeTime; Start sets the volume to
 * zero and fades in when menu music is on.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioFadeIn : MonoBehaviour {
	public float MaxVolume = 1f;
	public float FadeTime = 2f;
	int mode;//0x01 fade in, 0x02 fade out
	void Start(){
		audio.volume=0f;
		if(gSys.Settings.MusicMenu)StartUp(0x01);
	}
	public void StartUp(int direction){
		mode=direction;
		if(mode==0x01&&!audio.isPlaying)audio.Play();
	}
	void Update(){
		// The volume rises by MaxVolume/FadeTime per second, so MaxVolume 1 and FadeTime 2 give
		// 0.5 a second.
		if(mode==0x01)audio.volume=Mathf.Min(MaxVolume,audio.volume+MaxVolume*Time.deltaTime/FadeTime);
		else if(mode==0x02){
			audio.volume=Mathf.Max(0f,audio.volume-MaxVolume*Time.deltaTime/FadeTime);
			if(audio.volume<=0f){audio.Stop();mode=0;}
		}
	}
}
