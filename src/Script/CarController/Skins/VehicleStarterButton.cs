using UnityEngine;
using System.Collections;

public class VehicleStarterButton : MonoBehaviour {
	
	private GUITexture background;
	private GUITexture icon;
	private GUITexture iconDone;
	private GUITexture[] circles;
	/// <summary>
	/// Set on the first press so Update starts the engine only once; it is never cleared, because
	/// the object is destroyed afterwards.
	/// </summary>
	private bool activated;
	private GamePlayControl gpc;
	
	void Start () {
		gpc = FindObjectOfType<GamePlayControl>();
		background = transform.FindChild("base").guiTexture;
		background.color = new Color(0.5f, 0.5f, 0.5f, 0.2509f);
		icon = transform.FindChild("icon").guiTexture;
		iconDone = transform.FindChild("iconDone").guiTexture;
		circles = new GUITexture[10];
		for (int i = 0, l = 10; i < l; i++) {
			circles[i] = transform.FindChild("circle_" + i).guiTexture;
		}
	}
	
	void Update(){
		if(!activated)
			if(gpc.drawUI)
				if( (Input.GetMouseButtonUp(0) && background.HitTest(Input.mousePosition)) || Input.GetKeyUp(KeyCode.I) ){
					activated = true;
					gpc.pInfo.StartEngine();
					if(gpc.pInfo.vSound.StartEngine.Clip){
						StartCoroutine(progress(gpc.pInfo.vSound.StartEngine.Clip.length));
					}else{
						StartCoroutine(fadeFinally());
					}
				}
	}

	IEnumerator progress(float startClipDuration){
		float playFac = 0;
		int index = 0, lastIndex = 0;
		while(playFac < 1){
			if(gpc.pInfo.vSound.StartEngine.source){
				// playFac reaches 1 after a fifth of the clip has played; for a 2 s clip that is
				// 0.4 s. Without a source it jumps to 1 and the loop ends.
				playFac = gpc.pInfo.vSound.StartEngine.source.time/(startClipDuration * 0.2f);
			}else{
				playFac = 1f;				
			}
			// Maps progress 0..1 onto circles 0..9, so playFac 0.5 shows circle 5 (9 × 0.5 = 4.5,
			// rounded up).
			index = Mathf.RoundToInt(9 * playFac);
			if(index > lastIndex){
				for (int i = 0, l = 10; i < l; i++) {
					circles[i].enabled = i == index;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		icon.enabled = !(iconDone.enabled = true);
		// Holds the done state for another fifth of the clip before fading.
		yield return new WaitForSeconds(startClipDuration * 0.2f);
		StartCoroutine(fadeFinally());
	}

	IEnumerator fadeFinally(){
		float t = 0, tOff = Time.time;
		while(t <= 1){
			t = Time.time - tOff;
			// Fades alpha from 0.5 to 0 over about one second of game time.
			background.color = iconDone.color = circles[9].color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f, 0f), t);
			yield return new WaitForEndOfFrame();
		}
		Destroy(gameObject);
	}
}
