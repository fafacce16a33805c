/*
 * Drives an on-screen info panel built from legacy GUITexture and GUIText elements: a fixed strip
 * shows speed, lives and zones, and optional rows below it show a sector timer, hitch and
 * precision percentages and an optional achievement. Start lays every element out in viewport
 * units derived from pixel insets and screen size, and hides the optional groups. The show flags
 * feed realign, which computes each row's target position, and Update then slides the roots there
 * over half a second. Public calls from gameplay start coroutines that fade groups in and out
 * through blendSmooth, and these coroutines flip the show flags and call realign as they go.
 */
using UnityEngine;
using System.Collections;

public class InfometerControl : MonoBehaviour
{
	#region Unlisted members

	/// <summary>
	/// stSetState acts only on StartUp, Failed and Success; passing Off does nothing.
	/// </summary>
	public enum TimerDisplayStates { StartUp, Failed, Success, Off };
	
	// GUI-Elements
	public GUITexture InfoBase;
	public GUITexture AchievementBase, AchievementValue, AchievementFailed, AchievementSuccess;
	public GUITexture TimerBase, TimerHint, TimerFailed, TimerSuccess;
	public GUITexture Hitch;
	public GUITexture Precision;
	public GUITexture GlowTimer;

	// Minimal GUI-Text
	public GUIText txSpeed, txLife, txZone;

	// Mathematical GUI-Elements
	public GUIText txTimer;
	public GUIText txAchiContent, txAchiValue; 
	public GUIText txHitchValue;
	public GUIText txPrecision;

	// Movable root-elements
	public Transform AchievementRoot;
	public Transform HitchRoot;
	public Transform PrecisionRoot;

	// Vertical elements
	float[] vColumnsRows = new float[6] { 0.006f, -0.3f, -0.15f, -0.225f, -0.3f, -0.375f };

	// Timer warning parameters 
	Range stWarningS1 = new Range() { Min = 10.0f, Max = 15.0f };
	Range stWarningS2 = new Range() { Min = 5.0f, Max = 10.0f };

	// States
	bool showHitch, showAchievement, showTimer, showPrecision;
	/// <summary>
	/// Set by lockPrecisionField and cleared 1.6 s later; while it is set, refreshPrecision keeps
	/// the shown number and only tints it green.
	/// </summary>
	bool lockPrecision;
	int rowHitch, rowPrecision;
	
	/// <summary>
	/// tFac is slide progress and tOff its start time; realign resets tFac to 0, and Update
	/// animates only while tFac is at most 1.
	/// </summary>
	float tFac, tOff;
	/// <summary>
	/// realign captures the vLast* values from the current positions and computes the vTarget*
	/// values; Update interpolates between each pair.
	/// </summary>
	Vector3 vTargetAchievement, vLastAchievement;
	Vector3 vTargetHitch, vLastHitch;
	Vector3 vTargetPrecision, vLastPrecision;

	[HideInInspector]
	public TimerDisplayStates timerState = TimerDisplayStates.Off;
	#endregion

	#region MonoBehaviour methods

	void Start()
	{
		// Viewport position 2 pixels in from the top-left corner: with a width of 1000, x =
		// 1002/1000 - 1 = 0.002.
		transform.position = new Vector3((Screen.width + 2f) / Screen.width - 1f, (Screen.height - 2f) / Screen.height, 0f);
		GamePlayControl gamePlay = FindObjectOfType<GamePlayControl>();
		// Registers the panel root, passing its current position and a copy moved to x -0.35, left
		// of the viewport.
		gamePlay.HudElementAdd (this.transform, transform.position, new Vector3(-0.35f , transform.position.y, transform.position.z), false);

		// Minimal Elements
		txSpeed.transform.localPosition = new Vector3 (InfoBase.pixelInset.width * 0.17f / Screen.width, InfoBase.pixelInset.height * -0.51f / Screen.height, 1f);
		txSpeed.text = "n/v";
		txLife.transform.localPosition = new Vector3 (InfoBase.pixelInset.width * 0.489f / Screen.width, InfoBase.pixelInset.height * -0.51f / Screen.height, 1f);
		txLife.text = "n/v";
		txZone.transform.localPosition = new Vector3 (InfoBase.pixelInset.width * 0.816f / Screen.width, InfoBase.pixelInset.height * -0.51f / Screen.height, 1f);
		txZone.text = "n/v";

		// Initial Zone-Times
		GlowTimer.transform.localPosition = TimerBase.transform.localPosition = new Vector3(vColumnsRows[0], vColumnsRows[2], 0f);
		TimerSuccess.transform.localPosition = TimerFailed.transform.localPosition = TimerBase.transform.localPosition + new Vector3(0f, 0f, 1f);
		TimerHint.transform.localPosition = new Vector3(0.11f, vColumnsRows[2], 1f);
		txTimer.transform.localPosition = TimerBase.transform.localPosition + new Vector3 (TimerBase.pixelInset.width * 0.75f / Screen.width, TimerBase.pixelInset.height * -0.52f / Screen.height, 1f);
		txTimer.text = "NaN";
		Color cInvis = Color.clear;
		// The timer group starts disabled and fully clear, so blendSmooth later fades it in from
		// transparent.
		txTimer.enabled = GlowTimer.enabled = TimerSuccess.enabled = TimerFailed.enabled = TimerHint.enabled = TimerBase.enabled = false;
		txTimer.color = GlowTimer.color = TimerSuccess.color = TimerFailed.color = TimerHint.color = TimerBase.color = cInvis;

		// Initial Hit-Values
		AchievementRoot.localPosition = new Vector3(vColumnsRows[1], vColumnsRows[2], 0f); 
		txAchiContent.transform.localPosition = new Vector3 (AchievementBase.pixelInset.width * 0.5f / Screen.width, AchievementBase.pixelInset.height * -0.32f / Screen.height, 1f);
		txAchiValue.transform.localPosition = new Vector3 (AchievementBase.pixelInset.width * 0.5f / Screen.width, AchievementBase.pixelInset.height * -0.72f / Screen.height, 1f);
		
		txAchiContent.color = txAchiValue.color = cInvis;
		// The achievement textures stay hidden until optSetup decides whether an achievement
		// exists.
		Transform[] trCollection = new Transform[] { AchievementBase.transform, AchievementValue.transform, AchievementFailed.transform, AchievementSuccess.transform };	
		foreach(Transform trReference in trCollection) {
			trReference.guiTexture.color = cInvis;
			trReference.guiTexture.enabled = false;
		}
		
		HitchRoot.transform.localPosition = new Vector3(vColumnsRows[1], vColumnsRows[3], 0f);
		txHitchValue.transform.localPosition = Hitch.transform.localPosition + new Vector3(Hitch.pixelInset.width * 0.75f / Screen.width, Hitch.pixelInset.height * -0.52f / Screen.height, 1f);
		txHitchValue.text = "NaN";
		
		PrecisionRoot.transform.localPosition = new Vector3(vColumnsRows[1], vColumnsRows[4], 0f);
		txPrecision.transform.localPosition = Precision.transform.localPosition + new Vector3(Precision.pixelInset.width * 0.75f / Screen.width, Precision.pixelInset.height * -0.52f / Screen.height, 1f);
		txPrecision.text = "NaN";
	}

	void Update() {
		// Vector3.Lerp clamps its factor, so before tOff (negative tFac) roots stay at their last
		// positions, and one frame past 1 they sit at their targets.
		if(tFac <= 1.0f) {
			tFac = (Time.time - tOff) * 2f;
			PrecisionRoot.localPosition = Vector3.Lerp(vLastPrecision, vTargetPrecision, tFac);
			// Precision fades with the same factor as the slide; when hiding, 1 - tFac takes the
			// fade from full to clear.
			blendSmoothBiased(showPrecision ? tFac : 1.0f - tFac, txPrecision, Precision);
			HitchRoot.localPosition = Vector3.Lerp(vLastHitch, vTargetHitch, tFac);
			AchievementRoot.localPosition = Vector3.Lerp(vLastAchievement, vTargetAchievement, tFac);
		}
	}

	#endregion

	#region General methods
	
	public void refresh(float speed, int lifes, int zones)
	{
		// "n0" rounds to a whole number with group separators.
		txSpeed.text = speed.ToString("n0");
		
		txLife.text = lifes.ToString();
		txZone.text = zones.ToString();
	}

	/// <summary>
	/// Stacks the visible rows under the timer. Example: with the timer, precision and hitch all
	/// shown, precision gets row 3 (-0.225), hitch row 4 and achievement row 5. With nothing shown
	/// they all share row 2 in the hidden column. The largest possible index is 5, inside the
	/// six-entry array.
	/// </summary>
	void realign(float delay)
	{
		rowPrecision = showTimer ? 3 : 2;
		vTargetPrecision = new Vector3(showPrecision ? vColumnsRows[0] : vColumnsRows[1], vColumnsRows[rowPrecision], 0f);
		
		rowHitch = showPrecision ? (rowPrecision + 1) : rowPrecision;
		vTargetHitch = new Vector3(showHitch ? vColumnsRows[0] : vColumnsRows[1], vColumnsRows[rowHitch], 0f);
		
		vTargetAchievement = new Vector3(showAchievement ? vColumnsRows[0] : vColumnsRows[1], vColumnsRows[(showHitch ? rowHitch + 1 : rowHitch)], 0f);
		
		// Starting from the current positions lets a new realign take over mid-slide without a
		// jump.
		vLastPrecision = PrecisionRoot.localPosition;
		vLastHitch = HitchRoot.localPosition;
		vLastAchievement = AchievementRoot.localPosition;
			
		// With a delay of 0.5 at Time.time 10, tOff is 10.5, tFac is 0.5 at 10.75 and reaches 1 at
		// 11.
		tOff = Time.time + delay;
		tFac = 0f;
	}

	#endregion

	#region Timer methods

	public void refreshSectorTime(float sec)
	{
		// Copying TimerBase's alpha into the glow makes the glow follow the timer's own fade.
		txTimer.text = sec.ToString("n2");
		if(!GlowTimer.enabled) {
			GlowTimer.enabled = true;
		}

		if(sec <= 10.0f)
			GlowTimer.color = Color.Lerp(new Color(1f, 0f, 0f, TimerBase.color.a), new Color(1f, 1f, 0f, TimerBase.color.a), stWarningS2.Convert01(sec));
		else
			GlowTimer.color = Color.Lerp(new Color(1f, 1f, 0f, TimerBase.color.a), new Color(0.5f, 0.5f, 0.5f, TimerBase.color.a), stWarningS1.Convert01(sec));
	}

	/// <summary>
	/// Failed and Success set timerState to Off at once, although their fade-out takes about 2.5 s
	/// more.
	/// </summary>
	public void stSetState(TimerDisplayStates state)
	{
		switch(state) {
			case TimerDisplayStates.StartUp:
				timerState = TimerDisplayStates.StartUp;
				StartCoroutine(stStartUp());
				break;
			case TimerDisplayStates.Failed:
				timerState = TimerDisplayStates.Off;
				StartCoroutine(stFinished(false));
				break;
			case TimerDisplayStates.Success:
				timerState = TimerDisplayStates.Off;
				StartCoroutine(stFinished(true));
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// The hint grows from zero size to its cached inset near the top centre over about a third of
	/// a second, holds for 1.5 s, then slides back to its cached local position over half a second
	/// while the timer fades in.
	/// </summary>
	System.Collections.IEnumerator stStartUp()
	{
		Vector3 cacheHintPos = TimerHint.transform.localPosition;
		Rect cacheHintRect = TimerHint.pixelInset;

		TimerHint.transform.position = new Vector3(0.5f, 0.9f, 2f);
		StartCoroutine(blendSmooth(true, 0f, null, TimerHint));

		float lerp = 0f;
		while(lerp <= 1.0f) {
			lerp += Time.deltaTime * 3f;
			TimerHint.pixelInset = new Rect(cacheHintRect.x * lerp, cacheHintRect.y * lerp, cacheHintRect.width * lerp, cacheHintRect.height * lerp);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(1.5f);

		StartCoroutine(blendSmooth(false, 0.5f, null, TimerHint));
		StartCoroutine(blendSmooth(true, 0.5f, txTimer, TimerBase));
		lerp = 0f;
		Vector3 curVec = TimerHint.transform.localPosition;
		while(lerp <= 1.0f) {
			lerp += Time.deltaTime * 2f;
			TimerHint.transform.localPosition = Vector3.Lerp(curVec, cacheHintPos, lerp);
			// Once the slide is 15% done, the timer row is claimed so the rows below start moving
			// down during the slide.
			if(lerp > 0.15f && !showTimer){
				showTimer = true;
				realign(0f);
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// After 0.5 s the timer and glow fade out and the result icon fades in; 2 s later the icon
	/// fades and the rows move back up.
	/// </summary>
	System.Collections.IEnumerator stFinished(bool positive)
	{
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(blendSmooth(false, 0f, txTimer, TimerBase));
		StartCoroutine(blendSmooth(false, 0f, null, GlowTimer));
		StartCoroutine(blendSmooth(true, 0.1f, null, positive ? TimerSuccess : TimerFailed));
		yield return new WaitForSeconds(2f);
		StartCoroutine(blendSmooth(false, 0f, null, positive ? TimerSuccess : TimerFailed));
		showTimer = false;
		realign(0f);
	}

	#endregion

	#region Hitch methods

	/// <summary>
	/// Always realigns, even when the state is unchanged; hitch fades in after 0.2 s or fades out
	/// after 2 s.
	/// </summary>
	public void displayHitch(bool enable)
	{
		showHitch = enable;
		realign(0f);
		StartCoroutine(blendSmooth(enable, enable ? 0.2f : 2f, txHitchValue, Hitch));
	}

	/// <summary>
	/// Below 20 shows red, 20 to 44 yellow and 45 or more white; alpha is kept so an ongoing fade
	/// is not disturbed. Negative values display as 0% in red.
	/// </summary>
	public void refreshHitch(int val)
	{
		txHitchValue.text = Mathf.Max(val, 0).ToString() + "%";
		if(val < 20){
			txHitchValue.color = new Color(1f, 0f, 0f, txHitchValue.color.a);
		}else if(val < 45){
			txHitchValue.color = new Color(1f, 1f, 0f, txHitchValue.color.a);
		}else{
			txHitchValue.color = new Color(1f, 1f, 1f, txHitchValue.color.a);
		}
	}
	
	#endregion

	#region Precision methods

	/// <summary>
	/// Realigns only when the state changes, with a 0.5 s delay; Update does the fade through
	/// blendSmoothBiased rather than a coroutine.
	/// </summary>
	public void displayPrecision(bool enable)
	{
		if(showPrecision != enable) {
			showPrecision = enable;
			realign(.5f);
		}
	}

	/// <summary>
	/// Uses the same thresholds and alpha handling as refreshHitch.
	/// </summary>
	public void refreshPrecision(int val)
	{
		if(!lockPrecision) {
			txPrecision.text = Mathf.Max(val, 0).ToString() + "%";
			if(val < 20){
				txPrecision.color = new Color(1f, 0f, 0f, txPrecision.color.a);
			}else if(val < 45){
				txPrecision.color = new Color(1f, 1f, 0f, txPrecision.color.a);
			}else{
				txPrecision.color = new Color(1f, 1f, 1f, txPrecision.color.a);
			}
		} else {
			txPrecision.color = new Color(0.1f, 1f, 0f, txPrecision.color.a);
		}
	}

	/// <summary>
	/// The guard stops extra calls from stacking coroutines, so repeated locks within 1.6 s do not
	/// extend the lock.
	/// </summary>
	public void lockPrecisionField() {
		if(!lockPrecision) {
			lockPrecision = true;
			StartCoroutine(unlockPrecisionField());	
		}
	}

	System.Collections.IEnumerator unlockPrecisionField() {
		lockPrecision = true;
		yield return new WaitForSeconds(1.6f);
		lockPrecision = false;
	}

	#endregion

	#region Optional methods

	/// <summary>
	/// A status of 1 ends in success and any other positive status in failure; zero or negative
	/// only updates the text.
	/// </summary>
	public void refreshOptional(string msg, int status)
	{
		txAchiValue.text = msg;
		if(status > 0) {
			StartCoroutine(optFinished(status == 1));	
		}
	}

	/// <summary>
	/// Realigns with a 3 s delay. When there is no achievement, its objects are destroyed; Unity's
	/// null checks make a repeated call skip the ones already gone.
	/// </summary>
	public void optSetup(bool exsist, string content, string value)
	{
		showAchievement = exsist;
		realign(3f);

		if(exsist && AchievementBase) {
			txAchiContent.text = content;
			txAchiValue.text = value;
			StartCoroutine(optVisibility(true));	
		} else {
			if(AchievementBase)
				Destroy(AchievementBase.gameObject);
			if(AchievementFailed)
				Destroy(AchievementFailed.gameObject);
			if(AchievementSuccess)
				Destroy(AchievementSuccess.gameObject);
			if(AchievementValue)
				Destroy(AchievementValue.gameObject);
			if(txAchiContent)
				Destroy(txAchiContent.gameObject);
			if(txAchiValue)
				Destroy(txAchiValue.gameObject);
		}
	}

	/// <summary>
	/// Fades over about one second. Elements are enabled before a fade-in and disabled only after a
	/// fade-out; both texts start from txAchiContent's colour.
	/// </summary>
	System.Collections.IEnumerator optVisibility(bool show)
	{
		float lerp = 0f;
		
		Color cGrab = AchievementBase.color;
		Color cTo = show ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.clear;

		// Text-Color
		Color cGrabText = txAchiContent.color;
		Color cToText = show ? Color.white : Color.clear;
	
 		if(show)
			txAchiValue.enabled = txAchiContent.enabled = AchievementValue.enabled = AchievementBase.enabled = true;

		while(lerp <= 1.0f) {
			lerp += Time.deltaTime * 1f;
			AchievementBase.color = AchievementValue.color = Color.Lerp(cGrab, cTo, lerp);
			txAchiValue.color = txAchiContent.color = Color.Lerp(cGrabText, cToText, lerp);
			
			yield return new WaitForEndOfFrame();
		}
		txAchiValue.enabled = txAchiContent.enabled = AchievementValue.enabled = AchievementBase.enabled = show;
	}

	/// <summary>
	/// Hides the value, shows the result icon after a further 0.5 s, and 3 s later fades out the
	/// whole achievement group along with the icon.
	/// </summary>
	System.Collections.IEnumerator optFinished(bool positive)
	{
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(blendSmooth(false, 0f, txAchiValue, AchievementValue));
		StartCoroutine(blendSmooth(true, 0.5f, null, positive ? AchievementSuccess : AchievementFailed));
		yield return new WaitForSeconds(3f);
		StartCoroutine(optVisibility(false));
		StartCoroutine(blendSmooth(false, 0f, null, positive ? AchievementSuccess : AchievementFailed));
	}
	#endregion

	#region Abstract helper-methods

	/// <summary>
	/// Bias 0 to 1 maps text from clear to white and textures from clear to half grey; a bias of 0
	/// or less disables them, and null elements are skipped.
	/// </summary>
	void blendSmoothBiased(float bias, GUIText textField, GUITexture textureField)
	{
		if(textField) {
			textField.color = Color.Lerp(Color.clear, Color.white, bias);
			textField.enabled = bias > 0.0f;
		}
		
		if(textureField) {
			textureField.color = Color.Lerp(Color.clear, new Color(0.5f, 0.5f, 0.5f, 0.5f), bias);
			textureField.enabled = bias > 0.0f;
		}
	}

	/// <summary>
	/// Fades over half a second, since the factor grows by twice deltaTime. Start colours are read
	/// before the delay. Showing enables elements first, and hiding disables them only after
	/// reaching clear.
	/// </summary>
	System.Collections.IEnumerator blendSmooth(bool visible, float delay, GUIText textField, GUITexture textureField)
	{
		float lerp = 0f;
		Color textSrcColor = textField ? textField.color : ((visible) ? Color.clear : Color.white);
		Color textureSrcColor = textureField ? textureField.color : ((visible) ? Color.clear : new Color(0.5f, 0.5f, 0.5f, 0.5f));

		if(visible) {
			if(textField) {
				textField.enabled = true;
			}
			
			if(textureField) {
				textureField.enabled = true;
			}
		}

		if(delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		
		while(lerp <= 1.0f) {
			lerp += Time.deltaTime * 2f;
			if(visible) {
				if(textField) {
					textField.color = Color.Lerp(textSrcColor, Color.white, lerp);
				}
				if(textureField) {
					textureField.color = Color.Lerp(textureSrcColor, new Color(0.5f, 0.5f, 0.5f, 0.5f), lerp);
				}
			} else {
				if(textField) {
					textField.color = Color.Lerp(textSrcColor, Color.clear, lerp);
				}
				if(textureField) {
					textureField.color = Color.Lerp(textureSrcColor, Color.clear, lerp);
				}
			}
			yield return new WaitForEndOfFrame();
		}

		if(!visible) {
			if(textField) {
				textField.enabled = false;
			}
			
			if(textureField) {
				textureField.enabled = false;
			}
		}
	}
	#endregion
}
