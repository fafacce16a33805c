/*
 * Shows one unlock notice that waits for a delay, then slides in from the left and fades in.
 * StartUp must run first: it picks the pos or neg status icon, destroys the other one, and places
 * the row lower on screen for each positionIndex step.
 */
using UnityEngine;

public class MenuUnlockInfo : MonoBehaviour {
	GUIText Message;
	GUITexture myBase;
	GUITexture state;
	public AnimationCurve flyCurve;//needed for non-linaer easings
	bool go=false;
	float tOff;
	float fac;
	Vector3 inside;
	Vector3 outside;
	Transform my;
	public void StartUp(bool status,string msg,float offset,int positionIndex){
		my=transform;
		myBase=transform.FindChild("base").guiTexture;
		myBase.enabled=true;
		Message=transform.FindChild("msg").guiText;
		Message.enabled=true;
		Message.text=msg;
		Message.transform.localPosition=new Vector3(myBase.pixelInset.width*-0.48f/Screen.width,myBase.pixelInset.height*-0.175f/Screen.height,myBase.transform.localPosition.z+1);
		state=transform.FindChild(status?"status_pos":"status_neg").guiTexture;
		Destroy(transform.FindChild(status?"status_neg":"status_pos").gameObject);
		state.enabled=true;
		state.transform.localPosition=new Vector3((myBase.pixelInset.width*0.5f+2)/Screen.width,0,myBase.transform.localPosition.z+1);

		float offsetY=(myBase.pixelInset.height+8)/Screen.height;

		outside=new Vector3(-0.5f,0.3f-(offsetY*positionIndex),2f);
		inside=new Vector3(0.5f,0.3f-(offsetY*positionIndex),2f);
		// offset delays the start; e.g. 0.5 starts the animation half a second after StartUp.
		tOff=Time.time+offset;
		go=true;
	}
	void Update(){
		if(go){
			fac=Time.time-tOff;
			if(fac<=1){
				// Position reads the curve at twice the elapsed time, so the slide runs through
				// curve time 0 to 2 while the fade covers 0 to 1. Both stop updating once a second
				// has passed.
				move(flyCurve.Evaluate(fac*2));
				opac(flyCurve.Evaluate(fac));
			}
		}
	}
	void move(float bias){
		bias=Mathf.Clamp01(bias);
		my.transform.position=Vector3.Lerp(outside,inside,bias);
	}
	void opac(float bias){
		bias=Mathf.Clamp01(bias);
		Color curr=Color.Lerp(new Color(0.5f,0.5f,0.5f,0),new Color(0.5f,0.5f,0.5f,0.5f),bias);
		state.color=curr;
		myBase.color=curr;
		Message.color=Color.Lerp(new Color(1,1,1,0),Color.white,bias);
	}
	public void RemoveImmediate(){
		Destroy(gameObject);
	}
}
