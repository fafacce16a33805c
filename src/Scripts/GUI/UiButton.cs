/*
 * Slides a GUI button between PosOutside and PosInside whenever Visible changes. With UseColorToo
 * it also fades its 'base' GUITexture together with an optional icon, text and rotating circle.
 * Start snaps everything to the current state. Update detects a mismatch, records the start and
 * the target, then eases along flyCurve until the curve reaches 1 or Visible flips again.
 * syncActiveState hides parts whose alpha is nearly zero, and the two text methods set the
 * caption.
 */
using UnityEngine;

public class UiButton : MonoBehaviour {

	//---

	[System.Serializable]
	public class AttachedTextData
	{
	   public GUIText Node;
	   public string CaptionEN;
	   public string CaptionDE;
	   public Vector2 PivotOffset = Vector2.zero;
	}

	[System.Serializable]
	public class AttachedIconData
	{
	   public GUITexture Node;
	   public Vector2 PivotOffset = Vector2.zero;
	}

	[System.Serializable]
	public class AttachedCircleData
	{
	   public UiRotate Node;
	   public Vector2 PivotOffset = Vector2.zero;
	   public float SpinSpeed = 1f;
	}

	public bool UseColorToo = false;
	public bool UseUnscaledTime = false;
	[HideInInspector]
	public bool Visible = false;

	public Vector3 PosInside = Vector3.zero;
	public Vector3 PosOutside = Vector3.zero;

	public float Speed = 0.5f;
	public float Shift = 0f;

	public AnimationCurve flyCurve = new AnimationCurve(new Keyframe[]{new Keyframe(0f, 1f), new Keyframe(1f, 1f)});

	public AttachedTextData AttachedText;
	public AttachedIconData AttachedIcon;
	public AttachedCircleData AttachedCircle;

	[HideInInspector]
	public GUITexture Area;

	//private
	private Vector3 to = Vector3.zero;
	private Vector3 from = Vector3.zero;
	private bool move;
	private bool lastState;
	private float timeOffset;
	private float fac;

	private Color colSource;
	private Color colCurrent;
	private Color colZero;
	private Color colTarget;

	private Transform my;
	private GUIText myText;

	//---

	void Start () 
	{
		my = transform;
		// The button needs a child named 'base' with a GUITexture. Without it setup is skipped and
		// colour fading is switched off below.
		Area = (my.FindChild("base")) ? my.FindChild("base").guiTexture : null;
		Shift = Mathf.Max(Shift, 0f);

		// error handler
		if (Area == null)
		{
		   Debug.LogError("[UiButton]: Unable to find child attached GUITexture and named 'base'! '"+name+"'");
		}
		else
		{
		   setupButton();
		}

		my.position = (Visible) ? PosInside : PosOutside;

		// color support
		if(UseColorToo)
		{ 
		   if(Area)
		   { 
			  colSource = Area.color; 

			  // The hidden colour has negative alpha, so a fade crosses zero before fac reaches 1.
			  // With a source alpha of 0.5, alpha at fac f is 0.5 - 0.834f and drops under the
			  // 0.05 cut-off near f = 0.54.
			  colZero = new Color(colSource.r, colSource.g, colSource.b, -0.334f);
			  Area.color = (Visible) ? colSource : colZero;

			  //init the icon as well, if set
			  if(AttachedIcon.Node)
			  {
				 AttachedIcon.Node.color = Area.color;
			  }

			  //init the text as well, if set
			  if(AttachedText.Node)
			  {
				 // Text and circle use twice the base alpha on every channel, so a base alpha of
				 // 0.5 gives full white.
				 var baseFade = Area.color.a * 2f;
				 AttachedText.Node.color = new Color(baseFade, baseFade, baseFade, baseFade);
			  }

			  //init the circle as well, if set
			  if(AttachedCircle.Node)
			  {
				 var baseFade = Area.color.a * 2f;
				 AttachedCircle.Node.CircleColor = new Color(baseFade, baseFade, baseFade, baseFade);
			  }
		   }
		   else
		   {
			  UseColorToo = false;		
		   }

		   // active state
		   syncActiveState();
		}
	}

	void Update () 
	{
	   if(!move)
	   {
		  // if moving not activated, analyze
		  move = ((Visible && my.position != PosInside) || (!Visible && my.position != PosOutside));

		  // moving activation
		  if(move)
		  {
			 // Shift delays only the way in; the way out starts at once.
			 timeOffset = ((UseUnscaledTime) ? Time.unscaledTime : Time.time) + ((Visible) ? Shift : 0f);
			 from = my.position;
			 to = (Visible) ? PosInside : PosOutside;

			 if(UseColorToo)
			 {
				colCurrent = Area.color;
				colTarget = (Visible) ? colSource : colZero;
			 }

			 // memorize last state
			 lastState = Visible;
		  }
	   }

	   // active movement project
	   if(move)
	   {
		  // Speed scales time against the curve, so at Speed 0.5 a curve keyed from 0 to 1 takes
		  // two seconds. The default curve is flat at 1, which makes the button jump in a single
		  // frame.
		  fac = flyCurve.Evaluate(((((UseUnscaledTime) ? Time.unscaledTime : Time.time) - timeOffset)*Speed));
		  my.position = Vector3.Lerp(from, to, fac);

		  // color interpolation
		  if(UseColorToo)
		  {
			 Area.color = Color.Lerp(colCurrent, colTarget, fac);

			 //update the icon as well, if set
			 if(AttachedIcon.Node)
			 {
				AttachedIcon.Node.color = Area.color;
			 }

			 // update the text as well
			 if(AttachedText.Node)
			 {
				var baseFade = Area.color.a * 2f;
				AttachedText.Node.color = new Color(baseFade, baseFade, baseFade, baseFade);
			 }

			 // update the circle as well
			 if(AttachedCircle.Node)
			 {
				var baseFade = Area.color.a * 2f;
				AttachedCircle.Node.CircleColor = new Color(baseFade, baseFade, baseFade, baseFade);
			 }
		  }

		  // active state
		  syncActiveState();

		  // final movement check
		  move = (fac < 1f && lastState == Visible);
	   }

	   // The circle's drawing follows Visible directly, not the fade.
	   if(AttachedCircle.Node) { AttachedCircle.Node.Draw = Visible; }
	}

	public void TextMsgReplace(string msg)
	{
	   if(AttachedText.Node)
	   {
		  AttachedText.Node.text = msg;
	   }
	}

	public void TextMsgPrefix(string prefix)
	{
	   if(AttachedText.Node)
	   {
		  // The German caption is used only when the system language is German and that caption is
		  // not empty; otherwise the English one is used.
		  AttachedText.Node.text = prefix +" "+ ((((gSys.Info.SysLang == "German") && AttachedText.CaptionDE.Length > 0)) ? AttachedText.CaptionDE : AttachedText.CaptionEN);
	   }
	}

	void syncActiveState()
	{
	   if(!Area) return;
	   // The icon follows the base alpha and the text follows its own alpha, both with the same
	   // 0.05 cut-off.
	   Area.enabled = Area.color.a > 0.05f;
	   if(AttachedIcon.Node) { AttachedIcon.Node.enabled = Area.color.a > 0.05f; }
	   if(AttachedText.Node) { AttachedText.Node.enabled = AttachedText.Node.color.a > 0.05f; }
	}

	void setupButton()
	{
	   // additional base button only, basebutton has font anchor in corner
	   if(AttachedText.Node)
	   {
		  AttachedText.Node.text = ((((gSys.Info.SysLang == "German") && AttachedText.CaptionDE.Length > 0)) ? AttachedText.CaptionDE : AttachedText.CaptionEN);
		  // Pivot offsets are in units of the base's pixel size and are turned into screen
		  // fractions. A 200-pixel-wide base with offset x 0.5 on an 800-pixel screen gives 0.125.
		  AttachedText.Node.transform.localPosition = new Vector3((Area.pixelInset.width*AttachedText.PivotOffset.x)/Screen.width, (Area.pixelInset.height*AttachedText.PivotOffset.y)/Screen.height, 1f);
	   }

	   // additonal title icon
	   if(AttachedIcon.Node) 
	   {
		  AttachedIcon.Node.transform.localPosition = new Vector3((Area.pixelInset.width*AttachedIcon.PivotOffset.x)/Screen.width, (Area.pixelInset.height*AttachedIcon.PivotOffset.y)/Screen.height, 1f);
	   }

	   // additonal round efect
	   if(AttachedCircle.Node) 
	   {
		  AttachedCircle.Node.Speed = AttachedCircle.SpinSpeed;
		  AttachedCircle.Node.setDrawVector(my.position);
	   }
	}
}
