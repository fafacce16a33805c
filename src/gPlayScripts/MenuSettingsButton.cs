/*
 * Drives a sliding settings panel of stacked GUITexture switches. Start localizes the captions,
 * stacks the rows and parks the panel at Outside. Update turns click releases reported by
 * UiClickManager into a new respond value, and eases the panel between Outside and Inside whenever
 * vWanted differs from the current blend. With one entry the panel is an on/off toggle; with
 * several, entry 0 is a caption row and every later entry is one option of a single choice.
 */
using UnityEngine;

public class MenuSettingsButton : MonoBehaviour {
	public Vector3 Inside;
	public Vector3 Outside;
	public AnimationCurve flyCurve;
	public SwitchData[] Fields;
	[System.Serializable]
	public class SwitchData{
		public GUIText Caption;
		public Vector2 CaptionOffset;
		public GUITexture Positive;
		public GUITexture Negative;
		public string CaptionEN;
		public string CaptionDE;
		[HideInInspector]public float subFieldOffset;
		[HideInInspector]public string name=string.Empty;
	}
	/// <summary>
	/// The current choice: in single mode 1 or 0 for on/off, otherwise the selected option index,
	/// which is the field index minus one. Start sets it through SetupField(1).
	/// </summary>
	[HideInInspector]public int respond=-1;
	/// <summary>
	/// Target blend set from outside: 0 parks the panel at Outside, and 1 moves it to Inside.
	/// </summary>
	[HideInInspector]public int vWanted=0;
	bool single=false;
	bool hidden=false;
	float curBias=0;
	GUITexture myBase;
	Transform my;
	UiClickManager cm;
	void Start(){
		my=transform;
		my.position=Outside;//really off screen for better performance, since there is no physical colider component
		vWanted=0;
		curBias=0;
		single=Fields.Length==1;
		myBase=Fields[0].Positive;
		cm=(UiClickManager)FindObjectOfType(typeof(UiClickManager));
		bool isGerman=gSys.Info.SysLang=="German";
		for(int i=0,imax=Fields.Length;i<imax;i++){
			Fields[i].Caption.text=isGerman?Fields[i].CaptionDE:Fields[i].CaptionEN;
			// Row offset in viewport units, one base height plus 2 pixels per row; e.g. a 40 px
			// base on a 720 px screen puts row 2 at 84/720, about 0.117 below row 0.
			Fields[i].subFieldOffset=(myBase.pixelInset.height+2f)*i/Screen.height;
			if(Fields[i].Positive)Fields[i].Positive.transform.localPosition=new Vector3(0,-Fields[i].subFieldOffset,1f);
			if(Fields[i].Negative)Fields[i].Negative.transform.localPosition=new Vector3(0,-Fields[i].subFieldOffset,1);
			// Captions sit at z 2, one step in front of the switch textures at z 1.
			if(Fields[i].Caption)Fields[i].Caption.transform.localPosition=new Vector3(Fields[i].CaptionOffset.x,Fields[i].CaptionOffset.y+-Fields[i].subFieldOffset,2f);
		}
		SetupField(1);
	}
	void Update(){
		// True whenever the panel has left Outside; the children below are activated to match this
		// value.
		hidden=my.position!=Outside;
		if(single){
			if(respond==1&&Fields[0].Positive.HitTest(cm.releasePixel)){
				respond=0;
				Fields[0].Negative.enabled=true;
				Fields[0].Positive.enabled=false;
			}
			else if(respond==0&&Fields[0].Negative.HitTest(cm.releasePixel)){
				respond=1;
				Fields[0].Positive.enabled=true;
				Fields[0].Negative.enabled=false;
			}
			if(Fields[0].Caption.gameObject.activeSelf!=hidden){
				Fields[0].Caption.gameObject.SetActive(hidden);
				if(Fields[0].Positive)Fields[0].Positive.gameObject.SetActive(hidden);
				if(Fields[0].Negative)Fields[0].Negative.gameObject.SetActive(hidden);
			}
		}
		else{
			for(int i=0,imax=Fields.Length;i<imax;i++){
				if(i>0){
					// A release on an unselected option's Negative texture first clears all
					// options, then marks option i-1 as chosen.
					if(respond!=i-1&&Fields[i].Negative.enabled&&Fields[i].Negative.HitTest(cm.releasePixel)){
						SetSubFieldsNeg();//one could easily rebuild with less bottleneck if there would be >1 chooseable elements
						respond=i-1;
						Fields[i].Positive.enabled=true;
						Fields[i].Negative.enabled=false;
					}
				}
				if(Fields[i].Caption.gameObject.activeSelf!=hidden){
					Fields[i].Caption.gameObject.SetActive(hidden);
					if(Fields[i].Positive)Fields[i].Positive.gameObject.SetActive(hidden);
					if(Fields[i].Negative)Fields[i].Negative.gameObject.SetActive(hidden);
				}
			}
		}

		if(curBias!=vWanted){
			// Moves curBias a frame-rate-scaled fraction of the remaining distance toward vWanted,
			// so the slide slows as it approaches.
			curBias=Mathf.Clamp01(Mathf.Lerp(curBias,vWanted,Time.deltaTime*2f));
			Blend(curBias);
		}
	}
	public void Blend(float bias){
		bias=flyCurve.Evaluate(bias);
		my.position=Vector3.Lerp(Outside,Inside,bias);
		for(int i=0,imax=Fields.Length;i<imax;i++){
			if(Fields[i].Positive)if(Fields[i].Positive.enabled)Fields[i].Positive.color=Color.Lerp(new Color(0.5f,0.5f,0.5f,0),new Color(0.5f,0.5f,0.5f,0.5f),bias);
			if(Fields[i].Negative)if(Fields[i].Negative)Fields[i].Negative.color=Color.Lerp(new Color(0.5f,0.5f,0.5f,0),new Color(0.5f,0.5f,0.5f,0.5f),bias);
			if(Fields[i].Caption)Fields[i].Caption.color=Color.Lerp(new Color(1f,1f,1f,0),Color.white,bias);
		}
	}
	public void SetupField(int state){
		respond=state;
		if(single){
			Fields[0].Positive.enabled=state==1;
			Fields[0].Negative.enabled=!Fields[0].Positive.enabled;
		}
		else for(int i=0,imax=Fields.Length;i<imax;i++){
			if(i>0){
				// For example, state 1 turns on only field 2's Positive texture, and every other
				// option shows its Negative.
				Fields[i].Positive.enabled=state==i-1;
				Fields[i].Negative.enabled=!Fields[i].Positive.enabled;
			}
		}
	}
	void SetSubFieldsNeg(){
		for(int i=0,imax=Fields.Length;i<imax;i++){
			if(i>0){//handle all except top setting
				Fields[i].Negative.enabled=true;//miss respond=-1 to have exactly one open field by default
				Fields[i].Positive.enabled=false;
			}
		}
	}
	/// <summary>
	/// Editor-only labels so inspector entries read as SingleSwitch, CaptionOnly or SwitchN.
	/// </summary>
	void OnDrawGizmosSelected(){//easy naming
		if(Fields.Length>0){
			if(Fields.Length==1){
				Fields[0].name="SingleSwitch";
			}
			else{
				for(int i=0,imax=Fields.Length;i<imax;i++){
					if(i>0)Fields[i].name="Switch"+i;
					else Fields[i].name="CaptionOnly";
				}
			}
		}
	}
}
