using UnityEngine;

[RequireComponent(typeof(UiTextureBuilder))]
public class Superblend : MonoBehaviour {
	GUITexture myTex;
	float bias;
	float tOff;
	float target;
	Color On=new Color(0.5f,0.5f,0.5f,0.334f);
	Color Off=new Color(0.5f,0.5f,0.5f,0);
	void Start(){
		myTex=guiTexture;
		target=bias=0;
	}
	void Update(){
		//simple linear cut, since there is no more time difference within the transition holders
		myTex.color=Color.Lerp(Off,On,Mathf.Clamp01(target>0?bias+((Time.time-tOff)*1.334f):bias-((Time.time-tOff)*1.334f)));
	}
	public void Blend(bool state){
		// Captures the current progress before restarting the timer, so reversing mid-fade
		// continues from the current alpha instead of jumping.
		bias=Mathf.Clamp01(target>0?bias+((Time.time-tOff)*1.334f):bias-((Time.time-tOff)*1.334f));
		tOff=Time.time;
		target=state?1:0;
	}
}
