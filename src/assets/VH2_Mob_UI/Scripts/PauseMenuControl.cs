/*
 * Runs the in-game pause overlay. Start hides the gameplay UI, puts each menu element at its
 * off-screen position, and starts a coroutine that mutes audio and then freezes time. On each
 * OnGUI pass the script checks for a button release, slides the elements and the grey blend by a
 * factor taken from unscaled time, and acts on the chosen button once its slide-out is over.
 * Resume restores input, audio and time, restart reloads the scene through an RTLoader, and quit
 * loads the menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UiClickManager))]
public class PauseMenuControl : MonoBehaviour
{
	//	### BUTTON DATA ###
	public SuccessMenuControl.ElementData buttonResume;
	public SuccessMenuControl.ElementData buttonRestart;
	public SuccessMenuControl.ElementData buttonQuit;
	
	public SuccessMenuControl.ElementData lineTop;
	public SuccessMenuControl.ElementData lineBottom;
		
	private int operatingMode;
	private bool fadeIn;
	private bool fadeLast;
	private bool faded;
	
	private bool logOnce;
	
	private float fac;
	private float unscaledOffset;
	
	private GUITexture blend;
	
	private UiClickManager cm;
	private GamePlayControl gpc;
	private RTLoader rLoader;
	
	private List<SuccessMenuControl.ElementData> Elements = new List<SuccessMenuControl.ElementData>();
	
	
	
	private void Start ()
	{
		// Utils
		cm = GetComponent<UiClickManager> ();
		gpc = FindObjectOfType<GamePlayControl> ();
		// Hides the HUD and disables the touch keys so clicks only reach this menu; only the
		// resume branch turns them back on.
		gpc.drawControls = gpc.drawUI = gpc.pInfo.vInput.mKeys.Clickable = false;
		
		// Add Items
		Elements.Add (buttonResume);
		Elements.Add (buttonRestart);
		Elements.Add (buttonQuit);
		
		Elements.Add (lineTop);
		Elements.Add (lineBottom);
		
		// Setup Items
		foreach (SuccessMenuControl.ElementData data in Elements) 
			data.Setup ();
		
		// Nice fade
		blend = transform.FindChild ("blend").guiTexture;
		
		StartCoroutine (pauseNextFrames ()); 
	}
	
	
	
	/// <summary>
	/// WaitForSeconds runs on scaled time, so the 0.15 s wait has to finish before timeScale drops
	/// to 0, or the coroutine would stall.
	/// </summary>
	IEnumerator pauseNextFrames ()
	{
		AudioListener.volume = 0;
		yield return new WaitForSeconds (0.15f);
		Time.timeScale = 0;
		fadeIn = true;
		
		// Reset Input
		Input.ResetInputAxes ();
	}
	
	
	
	private void OnGUI ()
	{
		// A button is picked only once, and a nonzero mode stays fixed from then on.
		if (operatingMode == 0)
		{
			// Who's hit
			operatingMode = cm.Clicked && buttonResume.graphic.HitTest (cm.releasePixel) ? 1 :
							cm.Clicked && buttonRestart.graphic.HitTest (cm.releasePixel) ? 2 :
							cm.Clicked && buttonQuit.graphic.HitTest (cm.releasePixel) ? 3 : 0;
							
			// Picking any button sets fadeIn to false, which makes arrange reset its clock and run
			// fac down from 1, sliding the elements back out.
			fadeIn = operatingMode == 0;
		}
			
		arrange ();
		Unpause (operatingMode);
		
		
	}
	
	
	
	// Positioning
	private void arrange ()
	{
		// The offset resets at each change of direction, so fac starts at 0 for a fade-in and at 1
		// for a fade-out. For example, 0.4 s after a click, fac is 0.6.
		if (fadeIn != fadeLast) 
		{
			fadeLast = fadeIn;
			unscaledOffset = Time.unscaledTime; 
		}
		
		// Lerp clamps t. With fac 0.5, Delay 0.2 and Speed 2, t is 0.6. The faded flag turns true
		// 0.6 s into the fade-in, or once fac drops below 0, which is just over 1 s after a click.
		if (fadeIn)
			fac = Time.unscaledTime - unscaledOffset;
		else
			fac = 1 - (Time.unscaledTime - unscaledOffset);
		
		
		// Items
		foreach (SuccessMenuControl.ElementData data in Elements) 
			data.handle.position = Vector3.Lerp (data.vOut, data.vIn, (fac + (fadeIn ? -data.Delay : 0)) * data.Speed);
			
		// Blend
		blend.color = Color.Lerp (Color.clear, new Color (0.5f,0.5f,0.5f,0.5f), fac * 3f);
		
		// Check Fade State
		faded = fadeIn ? fac > 0.6f : fac < 0f;
	}
	
	
	
	// Pause unpausing
	private void Unpause (int mode)
	{
		// Runs every frame, so the chosen branch repeats until the object is destroyed or a scene
		// loads.
		if (mode > 0 && faded)
		{
			// Default
			Time.timeScale = 1f;
			gpc.Paused = false;
			
			if (mode == 1)
			{
				gpc.drawControls = gpc.drawUI = gpc.pInfo.vInput.mKeys.Clickable = true;
				
				AudioListener.volume = 1f;
				Input.ResetInputAxes ();
				
				Destroy (gameObject); 
			}
			else if (mode == 2)
			{
				// Load level
				if (rLoader == null) 
				{
					// The loader is created only once; later frames only poll continueAllowed and
					// reload the current scene when it turns true.
					RTLoader sceneprefab = Resources.Load <RTLoader> ("UI/Global/RtLoader");
					rLoader = Instantiate (sceneprefab) as RTLoader;
					// Set
					gpc.pInfo.allowDraw = false;
					// Startup
					rLoader.StartUp ();
					// Log Once
					if (!logOnce)
					{
						// logOnce stops the status log from being sent again on each frame this
						// branch repeats.
						logOnce = true;
						gSys.LogLevelStatus (gpc.LogStatsUrl, LevelLogState.RestartOnPause, gpc.Theme);
					}
				}
				
				if (rLoader && rLoader.continueAllowed)
					Application.LoadLevel (Application.loadedLevelName);
			}
			else
			{
				if (!logOnce)
				{
					logOnce = true;
					gSys.LogLevelStatus (gpc.LogStatsUrl, LevelLogState.Cancel, gpc.Theme);
				}
				
				// Load menu
				Application.LoadLevel ("loader_m");
			}
		}
	}
}
