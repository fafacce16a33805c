/*
 * Runs a paged tutorial in which each TutPageData entry supplies a camera position, look target
 * and field of view, a German or English heading and message, panel sizes and an optional
 * ghost-car pose. Start caches the UI children, aims at page 0 and sets step to 0 after 2.5
 * seconds. Update notices each change of step, retargets the camera and starts advancedBlend,
 * which slides the panel out, writes the new text, slides it back in and fades the ghost car
 * before a click is accepted. LateUpdate eases the camera toward the targets.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(UiClickManager))]
public class TutorialControl : MonoBehaviour {

	public TutPageData[] TutPages;
	public Camera Cam;
	public Transform Look;
	public Transform Npc;
	public Transform uiNode;
	public Transform ghostNode;
	public Transform simPlayer;
	public AnimationCurve travelCurve;
	public Material GhostCarShader;
	public GameObject[] GhostCarFx;
	GUITexture uiBase;
	GUITexture Button;
	GUITexture Heading;
	GUITexture lineCopy;
	GUIText Message;
	GUIText ButtonCaption;
	GUIText HeadingCaption;
	public Vector3 camPosTarget;
	public Vector3 lookPosTarget;
	float camFovTarget;

	int step;
	bool de; // true if system lang is german
	/// <summary>
	/// Cleared whenever a page change starts and set only at the end of advancedBlend, so clicks
	/// during an animation are ignored.
	/// </summary>
	bool allowNext;
	/// <summary>
	/// Update compares this with step to detect a page change; both start at -1, so nothing blends
	/// until StartDelayed sets step to 0.
	/// </summary>
	int lastStep = -1;
	/// <summary>
	/// Scale for pixel sizes authored at base resolution: 2.15 for HD, 1.6 for MD, otherwise 1.
	/// </summary>
	float sizeFac;
	SetupControlSizes scs;
	
	 /// <summary>
	 /// setGhostDensity blends from gcOff at bias 0 to this colour at bias 1; its alpha is zero, so
	 /// the tint alpha falls from 1 to 0 across the blend.
	 /// </summary>
	 Color gcOn = new Color(0.52156f, 0.58823f, 0.65490f, 0f);
	 Color gcOff = Color.grey;
	
	[System.Serializable]
	public class TutPageData{
		[HideInInspector] public bool active;
		 public string heading;
		 public float Fov = 30f;
		 public Vector3 cPos;
		 public Vector3 tPos;
		 /// <summary>
		 /// A zero vector means the page has no ghost car, and advancedBlend then skips placing and
		 /// fading it.
		 /// </summary>
		 public Vector3 ghostPos;
		 public Vector3 ghostRot; 
		 public bool ghostTrailer;
		 /// <summary>
		 /// Panel height in base pixels before sizeFac scaling, e.g. 120 becomes 258 in HD mode.
		 /// </summary>
		 public int LineHeight = 120; // in 1 resolution mode
		 public int HeadingWidth = 160;
		 public string HeadEn = string.Empty; // heading english
		 public string En = string.Empty; // message english
		 public string HeadDe = string.Empty; // heading german
		 public string De = string.Empty; // message german
		}

	void Start(){
		scs = GetComponent<SetupControlSizes>();
		de = gSys.Info.SysLang == "German";

		// Legacy UI mode stuff is sized in 1-Res mode. This adjusts the size by scrren resolution 
		sizeFac = (gSys.Info.SizeModeLegacy == ScreenSizes.HD) ? 2.15f : (gSys.Info.SizeModeLegacy == ScreenSizes.MD) ? 1.6f : 1f;

		lastStep = -1;
		step = -1;

		// enable prison fence (lock choice) 
		wsFlareCar[] flareCars = FindObjectsOfType(typeof(wsFlareCar)) as wsFlareCar[];
		foreach (wsFlareCar flareCar in flareCars) 
			flareCar.doEnable = true;

		// Page 0 targets are set now, so LateUpdate already eases the camera toward them during
		// the 2.5-second delay.
		setNewTarget(0);
		prepairUi ();
		StartCoroutine(StartDelayed());
		} // void


	IEnumerator StartDelayed(){
		yield return new WaitForSeconds (2.5f);
		step = 0;
		} // void

	void Update(){

		// advanced a fancybox hide and show function [1]
		if (step != lastStep){ // switch between pages
			// A page change starts a new blend; page 0 skips the slide-out because no content is
			// shown yet.
			allowNext = false;
			StartCoroutine(advancedBlend(step == 0));
			setNewTarget(step);
			lastStep = step;
			}

		// advanced a fancybox hide and show function  [2]
		if (allowNext && lastStep == step && Input.GetMouseButtonUp(0) && Button.HitTest(Input.mousePosition)){
			// Releasing the left mouse button over the button, after the blend has finished,
			// advances one page. On the last page it stores the completion flag and loads the menu
			// scene instead.
			if (step + 1 < TutPages.Length) 
				step ++; // advanced tutorial
			else{
				PlayerPrefs.SetInt("sys_tut_ok", 1);
				Application.LoadLevel("loader_s"); // go to mainmenu
				return; // break - scene out raised
				} // end
			} // input

		// Button workaround until STEP 1 is over with disabled player netwok security
		if (step == 1){
			// allowAction is held true only during page 1; on every other page it is forced back
			// to false each frame if scs exists.
			if (!scs.allowAction)
				scs.allowAction = true;
			} // step 1
		else
			if (scs && scs.allowAction)
				scs.allowAction = false;

		// setup collider sight
		if (step == 8){
			// On page 8, once the Npc passes x 89, the look target follows it and is copied into
			// the last page's tPos. simPlayer is also moved to a fixed position every frame while
			// this holds.
			if (Npc.position.x > 89f){
				lookPosTarget = new Vector3(Npc.position.x, -0.6f, Npc.position.z);
				TutPages[TutPages.Length-1].tPos = lookPosTarget;
				// pull player center
				simPlayer.transform.position = new Vector3(57,0f,-43); // center road 
				}
			}
		} // void


	void LateUpdate(){
		// camera aiming
		float deltaTime = Time.deltaTime;
		// These are frame-rate-scaled lerps: the camera closes 3*deltaTime of the remaining gap
		// per frame (5% at 60 fps), the look point 2*deltaTime and the field of view deltaTime.
		Cam.transform.position = Vector3.Lerp(Cam.transform.position, camPosTarget, deltaTime * 3f);
		Look.position = Vector3.Lerp(Look.position, lookPosTarget, deltaTime * 2f);
		Cam.fieldOfView = Mathf.Lerp(Cam.fieldOfView, camFovTarget, deltaTime);
		Cam.transform.LookAt(Look.position);
		}

	/// <summary>
	/// Slides the panel out, swaps in the page text, slides it back in, then fades the ghost car;
	/// allowNext turns true only after all of these stages finish.
	/// </summary>
	IEnumerator advancedBlend(bool skipOut){ // using a own the style inspired by the unity docs: http://docs.unity3d.com/ScriptReference/AnimationCurve.Evaluate.html

		// reset car fx
		resetGhostCar();

		// fade out old content
		float fac = 0f;
		
		float tOff = Time.time;
		float buttonX = Button.transform.localPosition.x;
		float buttonCaptionX = ButtonCaption.transform.localPosition.x;
		float headingX = Heading.transform.localPosition.x;
		float headingCaptionX = HeadingCaption.transform.localPosition.x;
			
		if (!skipOut){// not required to animate out at first run
			// fac runs at double speed, so the slide-out takes about 0.5 s; the loop exits on the
			// first frame fac exceeds 1.
			while (fac <= 1f) {
				fac = (Time.time - tOff)*2f;
				uiNode.transform.position = new Vector3(0f, Mathf.Lerp(0f, -0.4f, travelCurve.Evaluate(fac)),0);
				Button.transform.localPosition = new Vector3(Mathf.Lerp(buttonX, 1.4f, travelCurve.Evaluate(fac)), Button.transform.localPosition.y, Button.transform.localPosition.z);
				ButtonCaption.transform.localPosition = new Vector3(Mathf.Lerp(buttonCaptionX,1.4f, travelCurve.Evaluate(fac)), ButtonCaption.transform.localPosition.y, ButtonCaption.transform.localPosition.z);
				Heading.transform.localPosition = new Vector3(Mathf.Lerp(headingX, -0.4f, travelCurve.Evaluate(fac)), Heading.transform.localPosition.y, Heading.transform.localPosition.z);
				HeadingCaption.transform.localPosition = new Vector3(Mathf.Lerp(headingCaptionX, -0.4f, travelCurve.Evaluate(fac)), HeadingCaption.transform.localPosition.y, HeadingCaption.transform.localPosition.z);
				yield return new WaitForEndOfFrame();
				}// while 
			} // out skip

		// set new text content
		setUiMessage(TutPages[step].LineHeight, TutPages[step].HeadingWidth, (de)? TutPages[step].HeadDe : TutPages[step].HeadEn, (de)? TutPages[step].De : TutPages[step].En);

		// buffer old values
		buttonX = Button.transform.localPosition.x;
		// Each element's resting x, just set by setUiMessage, is buffered before the element is
		// parked off-screen at 1.4 or -0.4, so the slide-in returns it there.
		Button.transform.localPosition = new Vector3(1.4f, Button.transform.localPosition.y, Button.transform.localPosition.z);

		// buffer values
		buttonCaptionX = ButtonCaption.transform.localPosition.x;
		ButtonCaption.transform.localPosition = new Vector3(1.4f, ButtonCaption.transform.localPosition.y, ButtonCaption.transform.localPosition.z);
			
		 // buffer values
		headingX = Heading.transform.localPosition.x;
		Heading.transform.localPosition = new Vector3(-0.4f, Heading.transform.localPosition.y, Heading.transform.localPosition.z);

		// buffer values
		headingCaptionX = HeadingCaption.transform.localPosition.x;
		HeadingCaption.transform.localPosition = new Vector3(-0.4f, HeadingCaption.transform.localPosition.y, HeadingCaption.transform.localPosition.z);
		
		// fade in new content
		 fac = 0f;
		tOff = Time.time;
		// The button and heading slide in over about 1 s, while uiNode evaluates the curve at
		// fac*2 and reaches its end in about half that time.
		while (fac <= 1f) {
			fac = Time.time - tOff;
			uiNode.transform.position = new Vector3(0f, Mathf.Lerp(-0.4f, 0f, travelCurve.Evaluate(fac*2f)),0);
			Button.transform.localPosition = new Vector3(Mathf.Lerp(1.4f, buttonX, travelCurve.Evaluate(fac)), Button.transform.localPosition.y, Button.transform.localPosition.z);
			ButtonCaption.transform.localPosition = new Vector3(Mathf.Lerp(1.4f, buttonCaptionX , travelCurve.Evaluate(fac)), ButtonCaption.transform.localPosition.y, ButtonCaption.transform.localPosition.z);
			Heading.transform.localPosition = new Vector3(Mathf.Lerp(-0.4f, headingX, travelCurve.Evaluate(fac)), Heading.transform.localPosition.y, Heading.transform.localPosition.z);
			HeadingCaption.transform.localPosition = new Vector3(Mathf.Lerp(-0.4f, headingCaptionX, travelCurve.Evaluate(fac)), HeadingCaption.transform.localPosition.y, HeadingCaption.transform.localPosition.z);
			yield return new WaitForEndOfFrame();
			}// while 

		// ghostcar fading
		if (TutPages[step].ghostPos != Vector3.zero){ // active
			// The ghost car takes the page's pose and fades in over about 1 s; the last frame may
			// pass a bias slightly above 1.
			ghostNode.transform.position = TutPages[step].ghostPos;
			ghostNode.transform.rotation = Quaternion.Euler(TutPages[step].ghostRot);
		
			fac = 0f;
			tOff = Time.time;
			while (fac <= 1f) {
				fac = Time.time - tOff;
				setGhostDensity(fac, TutPages[step].ghostTrailer);
				yield return new WaitForEndOfFrame();
				}// while 
			} // ghostcarFading

		allowNext = true;
		}// IEnumerator

	

	void setNewTarget(int index){

		if (index <= TutPages.Length-1){// safety
			camFovTarget = TutPages[index].Fov;
			camPosTarget = TutPages[index].cPos;
			lookPosTarget = TutPages[index].tPos;
	    	}
		} // void


	void setGhostDensity(float bias, bool enableTrailer){

		GhostCarShader.SetColor("_TintColor", Color.Lerp(gcOff, gcOn, bias));
		// Every effect other than the one named Trailer turns on above bias 0.6. Trailer turns on
		// above 0.1, but only when enableTrailer is set; otherwise it is left as it is.
		foreach (GameObject fx in GhostCarFx){
			if (fx.name != "Trailer") // individual behaviour only
				fx.SetActive(bias > 0.6f);
			else
				if (enableTrailer && fx.name == "Trailer")
					fx.SetActive(bias > 0.1f);
			}

		} // void

	
	void resetGhostCar(){
		ghostNode.transform.position = Vector3.zero; // move out of scene
		ghostNode.transform.rotation = Quaternion.Euler(Vector3.zero);
		// Passing bias 0 with the trailer enabled switches every effect off and sets the tint to
		// gcOff.
		setGhostDensity(0f, true);
		} // void
	

	void setUiMessage(int lineHeight,int headWidth, string head, string msg){

		// calculate sizing and position
		uiBase.pixelInset = new Rect(uiBase.pixelInset.x, uiBase.pixelInset.y, uiBase.pixelInset.width, Mathf.Round(lineHeight*sizeFac)); // set height depending on message length
		Heading.pixelInset = new Rect(Heading.pixelInset.x, Heading.pixelInset.y,Mathf.Round(headWidth*sizeFac), Heading.pixelInset.height);
		HeadingCaption.text = head; // set text
		Message.text = msg; // set text

		// reorder positions
		Vector3 diffPos = new Vector3(0f, uiBase.pixelInset.height / Screen.height, uiBase.transform.localPosition.z+1); // general offset
		// The heading sits on the panel's top edge, with y as the panel height over the screen
		// height, e.g. 258 px on 1080 gives about 0.239.
		Heading.transform.localPosition = diffPos; // override positon
		// The caption is offset by half the heading's width and height to centre it on the
		// heading, with z one higher.
		HeadingCaption.transform.localPosition = new Vector3(diffPos.x + (Heading.pixelInset.width*0.5f)/Screen.width, diffPos.y + (Heading.pixelInset.height*0.5f)/Screen.height, diffPos.z+1);

		// The button's x lies 16 base pixels, scaled by sizeFac, in from the right edge, and its y
		// is half the panel height; e.g. 1920 wide in HD gives (1920-34)/1920 ≈ 0.982.
		Vector3 buttonPos = new Vector3((Screen.width - Mathf.Round(16*sizeFac))/ Screen.width, uiBase.pixelInset.height * 0.5f / Screen.height, uiBase.transform.localPosition.z+1); 
		Button.transform.localPosition = buttonPos;
		ButtonCaption.transform.localPosition = new Vector3(buttonPos.x + -(Button.pixelInset.width*0.5f)/Screen.width, buttonPos.y, buttonPos.z+1);
		} // void
	

	void prepairUi(){

		// message stuff
		uiBase = transform.FindChild("UI/line_bottom/base").guiTexture;
		// Layout here repeats setUiMessage's arithmetic, so the first blend starts from the same
		// positions that later pages use.
		Message = transform.FindChild("UI/line_bottom/tx_content").guiText;
		Message.text = string.Empty;
		Message.transform.localPosition = new Vector3(10f/Screen.width, 10f/Screen.height, uiBase.transform.localPosition.z+1); 

		// heading 
		Heading = transform.FindChild("UI/line_bottom/heading").guiTexture; // heading boundings
			Vector3 diffPos = new Vector3(0f, uiBase.pixelInset.height / Screen.height, uiBase.transform.localPosition.z+1); // general offset
			Heading.transform.localPosition = diffPos; // override positon
		HeadingCaption = transform.FindChild("UI/line_bottom/tx_heading").guiText;
		HeadingCaption.text = string.Empty;
		 HeadingCaption.transform.localPosition = new Vector3(diffPos.x + (Heading.pixelInset.width*0.5f)/Screen.width, diffPos.y + (Heading.pixelInset.height*0.5f)/Screen.height, diffPos.z+1); 

		// button 
		Button = transform.FindChild ("UI/line_bottom/button").guiTexture;
		Button.enabled = true; 
			Vector3 buttonPos = new Vector3((Screen.width - Mathf.Round(16*sizeFac))/ Screen.width, uiBase.pixelInset.height * 0.5f / Screen.height, uiBase.transform.localPosition.z+1); // relative to uiBase
			Button.transform.localPosition = buttonPos;
		ButtonCaption = transform.FindChild ("UI/line_bottom/tx_button").guiText;
		ButtonCaption.text = (gSys.Info.SysLang == "German") ? "WEITER" : "NEXT"; // has been already checked
		ButtonCaption.transform.localPosition = new Vector3(buttonPos.x + -(Button.pixelInset.width*0.5f)/Screen.width, buttonPos.y, buttonPos.z+1); 
		} // void



} // class
