/*
 * Builds the on-screen driving controls while allowAction is true and tears them down when it
 * turns false. loadInterface creates the gas, brake, reverse, camera and flasher-base GUITextures
 * and sets up the steering wheel, which OnGUI draws rotated. While the controls exist, a mouse
 * release on one of the two scale buttons lowers or raises the stored button or wheel size in
 * gSys.Settings, and updateInterface then recomputes the control rectangles from those sizes.
 * requireLoad records whether the controls must be built again, and loadedTex holds what
 * DisableImmediate destroys.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetupControlSizes : MonoBehaviour {
	public UiButton ButtonScaleButtons;
	public UiButton ButtonScaleWheel;
	GUITexture Gas;
	GUITexture Brake;
	GUITexture Reverse;
	
	GUITexture FastViewReset;
	GUITexture FastViewSwitch;

	GUITexture FlasherBase;//needed for consistency

	public VehicleInput.MobileSteeringWheel Wheel;

	/// <summary>
	/// Set from outside; while true the controls are kept built and size clicks are handled.
	/// </summary>
	public bool allowAction=false;
	/// <summary>
	/// True only when both scale buttons are assigned; without them the controls still load, but
	/// sizes cannot be changed.
	/// </summary>
	bool setable=false;

	/// <summary>
	/// True while no controls are built; loadInterface clears it and DisableImmediate(false) sets
	/// it again.
	/// </summary>
	bool requireLoad=true;
	List<GUITexture>loadedTex=new List<GUITexture>();

	void Start(){
		setable=ButtonScaleButtons&&ButtonScaleWheel;
	}
	void Update(){		
		if(!allowAction&&!requireLoad){
			DisableImmediate(false);
			return;
		}
		else if(allowAction&&requireLoad)loadInterface();

		if(allowAction&&setable&&!requireLoad){
			if(Input.GetMouseButtonUp(0)){
				if(ButtonScaleButtons.Area.HitTest(Input.mousePosition)){
					float checkWidth=ButtonScaleButtons.Area.pixelInset.width*0.3f;
					// Converts the button's viewport center into its pixel rectangle with a
					// bottom-left origin, the same origin Input.mousePosition uses.
					Rect trueArea=new Rect(axisToPixel(ButtonScaleButtons.transform.position.x,Screen.width,ButtonScaleButtons.Area.pixelInset.width*0.5f),axisToPixel(ButtonScaleButtons.transform.position.y,Screen.height,ButtonScaleButtons.Area.pixelInset.height*0.5f),ButtonScaleButtons.Area.pixelInset.width,ButtonScaleButtons.Area.pixelInset.height);
					Rect checkButtonMinus=new Rect(trueArea.x,trueArea.y,checkWidth,trueArea.height);
					// The left and right 30% of the button are the minus and plus zones; e.g. a
					// 200 px wide button gives minus at x..x+60, plus at x+140..x+200, and an
					// inert middle.
					Rect checkButtonPlus=new Rect(trueArea.x+(trueArea.width-checkWidth),trueArea.y,checkWidth,trueArea.height);
					if(checkButtonMinus.Contains(Input.mousePosition))gSys.Settings.ControlButtonSize--;
					else if(checkButtonPlus.Contains(Input.mousePosition))gSys.Settings.ControlButtonSize++;
					// Positive sizes get a leading plus sign; zero and negatives print as they
					// are.
					ButtonScaleButtons.TextMsgReplace(gSys.Settings.ControlButtonSize>0?"+"+gSys.Settings.ControlButtonSize:gSys.Settings.ControlButtonSize.ToString());
				}
				if(ButtonScaleWheel.Area.HitTest(Input.mousePosition)){
					float checkWidth=ButtonScaleWheel.Area.pixelInset.width*0.3f;
					Rect trueArea=new Rect(axisToPixel(ButtonScaleWheel.transform.position.x,Screen.width,ButtonScaleWheel.Area.pixelInset.width*0.5f),axisToPixel(ButtonScaleWheel.transform.position.y,Screen.height,ButtonScaleWheel.Area.pixelInset.height*0.5f),ButtonScaleWheel.Area.pixelInset.width,ButtonScaleWheel.Area.pixelInset.height);
					Rect checkButtonMinus=new Rect(trueArea.x,trueArea.y,checkWidth,trueArea.height);
					Rect checkButtonPlus=new Rect(trueArea.x+(trueArea.width-checkWidth),trueArea.y,checkWidth,trueArea.height);
					if(checkButtonMinus.Contains(Input.mousePosition))gSys.Settings.ControlWheelSize--;
					else if(checkButtonPlus.Contains(Input.mousePosition))gSys.Settings.ControlWheelSize++;
					ButtonScaleWheel.TextMsgReplace(gSys.Settings.ControlWheelSize>0?"+"+gSys.Settings.ControlWheelSize:gSys.Settings.ControlWheelSize.ToString());
				}
				// Runs on every release while allowed, even when neither button was hit.
				updateInterface();
			}
		}
	}
	void updateInterface(){
		Vector2 screen=new Vector2(Screen.width,Screen.height);
		float globalMul=gSys.Info.SizeMul;
		// A base size plus a per-step increment, each floored separately; e.g. SizeMul 1.5 and
		// size 2 give 168 + 9*2 = 186 px.
		int buttonSize=Mathf.FloorToInt(112f*globalMul)+Mathf.FloorToInt(6f*globalMul)*gSys.Settings.ControlButtonSize;

		Gas.pixelInset=rearrange(new Vector2(0.9f,0.45f),screen,buttonSize);
		Brake.pixelInset=rearrange(new Vector2(0.75f,0.32f),screen,buttonSize);
		Reverse.pixelInset=rearrange(new Vector2(0.9f,0.2f),screen,buttonSize);

		Wheel.size=Mathf.FloorToInt(240f*globalMul)+Mathf.FloorToInt(6f*globalMul)*gSys.Settings.ControlWheelSize;
		// placement is in GUI coordinates with a top-left origin, so the wheel sits cornerOffset
		// from the bottom-left corner; e.g. a 720 px screen, size 240 and offset 25 give y 455.
		Wheel.placement=new Rect(Wheel.cornerOffset.x,screen.y-Wheel.size-Wheel.cornerOffset.y,Wheel.size,Wheel.size);
		// texCenter flips back to a bottom-origin y: 720 - 455 - 120 = 145, which is the wheel
		// center measured from the bottom edge.
		Wheel.texCenter=new Vector2(Wheel.placement.x+(Wheel.placement.width*0.5f),screen.y-Wheel.placement.y-(Wheel.placement.height*0.5f));

		FastViewReset.pixelInset=rearrange(new Vector2(0.75f,0.4955f),screen,buttonSize);
		// The rearranged rect only supplies a height of buttonSize. The final rect is Brake's,
		// shifted up by 0.775 of that height, and FastViewSwitch below is shifted down by the same
		// amount.
		FastViewReset.pixelInset=sourceRelative(Brake.pixelInset,FastViewReset.pixelInset.height*0.775f);

		FastViewSwitch.pixelInset=rearrange(new Vector2(0.75f,0.1475f),screen,buttonSize);
		FastViewSwitch.pixelInset=sourceRelative(Brake.pixelInset,-(FastViewSwitch.pixelInset.height*0.775f));
	}
	void OnGUI(){
		if(Wheel.draw){
			Matrix4x4 matrixBackup=GUI.matrix;
			GUIUtility.RotateAroundPivot(-Wheel.angle,Wheel.placement.center+Wheel.deltaPivot);
			GUI.DrawTexture(Wheel.placement,Wheel.texture);
			// Restoring the matrix keeps the rotation from affecting other GUI drawing later in
			// the frame.
			GUI.matrix=matrixBackup;//reset
		}
	}
	void loadInterface(){
		// Cleared first so that Update does not call this again on the next frame.
		requireLoad=false;
		if(setable){
			ButtonScaleButtons.Visible=ButtonScaleWheel.Visible=true;
			ButtonScaleButtons.TextMsgReplace(gSys.Settings.ControlButtonSize>0?"+"+gSys.Settings.ControlButtonSize:gSys.Settings.ControlButtonSize.ToString());
			ButtonScaleWheel.TextMsgReplace(gSys.Settings.ControlWheelSize>0?"+"+gSys.Settings.ControlWheelSize:gSys.Settings.ControlWheelSize.ToString());
		}

		Vector2 screen=new Vector2(Screen.width,Screen.height);
		float globalMul=gSys.Info.SizeMul;
		int buttonSize=Mathf.FloorToInt(112f*globalMul)+Mathf.FloorToInt(6f*globalMul)*gSys.Settings.ControlButtonSize;

		Gas=buildButton("mKey_gas","UI/Controls/steer_forward",new Vector2(0.9f,0.45f),screen,buttonSize);
		loadedTex.Add(Gas);
		Brake=buildButton("mKey_brake","UI/Controls/steer_brake",new Vector2(0.75f,0.32f),screen,buttonSize);
		loadedTex.Add(Brake);
		Reverse=buildButton("mKey_reverse","UI/Controls/steer_reverse",new Vector2(0.9f,0.2f),screen,buttonSize);
		loadedTex.Add(Reverse);

		Wheel.texture=Resources.Load("UI/Controls/steer_wheel")as Texture2D;
		Wheel.size=Mathf.FloorToInt(240f*globalMul)+Mathf.FloorToInt(6f*globalMul)*gSys.Settings.ControlWheelSize;
		Wheel.cornerOffset=new Vector2(Mathf.FloorToInt(25*globalMul),Mathf.FloorToInt(25*globalMul));
		Wheel.held=false;
		Wheel.placement=new Rect(Wheel.cornerOffset.x,screen.y-Wheel.size-Wheel.cornerOffset.y,Wheel.size,Wheel.size);
		Wheel.texCenter=new Vector2(Wheel.placement.x+(Wheel.placement.width*0.5f),screen.y-Wheel.placement.y-(Wheel.placement.height*0.5f));
		Wheel.angle=0;
		Wheel.draw=true;
		Wheel.toSteerAngle=new Range(){Min=-450,Max=450};//hard code

		FastViewReset=buildButton("mKey_camReset","UI/Controls/cam_reset",new Vector2(0.75f,0.4955f),screen,buttonSize);
		FastViewReset.pixelInset=sourceRelative(Brake.pixelInset,FastViewReset.pixelInset.height*0.775f);
		loadedTex.Add(FastViewReset);
		FastViewSwitch=buildButton("mKey_camTop","UI/Controls/cam_top",new Vector2(0.75f,0.1475f),screen,buttonSize);
		FastViewSwitch.pixelInset=sourceRelative(Brake.pixelInset,-(FastViewSwitch.pixelInset.height*0.775f));
		loadedTex.Add(FastViewSwitch);

		FlasherBase=Instantiate(Resources.Load<GUITexture>("UI/Controls/mKey_blink_base"))as GUITexture;
		// Centers the flasher base horizontally and raises it by half its own height.
		FlasherBase.pixelInset=new Rect(screen.x*0.5f-FlasherBase.pixelInset.width*0.5f,FlasherBase.pixelInset.height*0.5f,FlasherBase.pixelInset.width,FlasherBase.pixelInset.height);
		loadedTex.Add(FlasherBase);
	}
	GUITexture buildButton(string name,string dataPath,Vector2 screenPosition,Vector2 screenSize,float dimension){
		Texture2D tempTex=Resources.Load(dataPath)as Texture2D;
		Rect tempPixel=new Rect(axisToPixel(screenPosition.x,screenSize.x,dimension*0.5f),axisToPixel(screenPosition.y,screenSize.y,dimension*0.5f),dimension,dimension);
		GameObject temp=new GameObject(name);
		// Zero x and y scale makes the GUITexture draw exactly at its pixelInset.
		temp.transform.localScale=new Vector3(0,0,1f);
		temp.AddComponent<GUITexture>();
		temp.guiTexture.texture=tempTex;
		temp.guiTexture.pixelInset=tempPixel;
		loadedTex.Add(temp.guiTexture);
		return temp.guiTexture;
	}
	float axisToPixel(float relativePlacement,float screenAxisSize,float halfTexSize){
		// Turns a viewport fraction into the left or bottom pixel edge of a texture centered
		// there; e.g. 0.9 on a 1280 px axis with a 112 px texture gives 1152 - 56 = 1096.
		return screenAxisSize*relativePlacement-halfTexSize;
	}
	Rect sourceRelative(Rect source,float horizontalRelative){
		Rect temp=new Rect(source.x,source.y+horizontalRelative,source.width,source.height);
		return temp;
	}
	Rect rearrange(Vector2 screenPosition,Vector2 screenSize,float dimension){
		return new Rect(axisToPixel(screenPosition.x,screenSize.x,dimension*0.5f),axisToPixel(screenPosition.y,screenSize.y,dimension*0.5f),dimension,dimension);
	}
	public void DisableImmediate(bool remove){
		if(ButtonScaleButtons&&ButtonScaleWheel)ButtonScaleButtons.Visible=ButtonScaleWheel.Visible=false;

		// Destroys the GameObjects collected by loadInterface and buildButton, then starts an
		// empty list.
		foreach(GUITexture def in loadedTex)Destroy(def.gameObject);
		loadedTex=new List<GUITexture>();
		Wheel.draw=false;
		Wheel.texture=null;
		// remove drops this component for good; otherwise requireLoad lets the next allowAction
		// rebuild everything.
		if(remove)Destroy(this);
		else requireLoad=true;
	}
}
