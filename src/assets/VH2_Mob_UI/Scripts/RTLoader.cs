/*
 * Shows a full-screen loading overlay: a black blend texture plus a "Loading" text whose dots
 * animate. With AutomaticOff it starts black in Start, waits, fades out to reveal the scene and
 * then destroys itself. Without it, a caller invokes StartUp to fade to black. loadProgress sets
 * continueAllowed at its end, and the menu scripts poll that flag before loading a scene. The
 * loading flag blocks a second run and keeps the dot animation going.
 */
using UnityEngine;
using System.Collections;

public class RTLoader : MonoBehaviour {
	
	// Automatic IO
	public bool	AutomaticOff;
	
	// Speed
	public bool Fast;
	
	public bool	ScaleVolume = false;
	
	public GUIText msg;
	public GUITexture blend;
	
	[HideInInspector]
	public bool continueAllowed = false;
	[HideInInspector]
	public bool loading = false;
	
	
	
	void Awake ()
	{
		if (ScaleVolume)
		{
			// ScaleVolume is reused to record whether an AudioListener exists. Only then is the
			// volume muted here and later ramped in loadProgress.
			ScaleVolume = FindObjectOfType (typeof (AudioListener));
			if (ScaleVolume)
				AudioListener.volume = 0;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Clear
		if (AutomaticOff && !loading)
		{
			// Setting loading here makes a later StartUp call a no-op, so loadProgress runs only
			// once.
			loading = true;
			blend.color = new Color (0,0,0,1);
			StartCoroutine (loadProgress ());
		}
		
		// Text
		StartCoroutine (msgText ());
	}
	
	
	public void StartUp ()
	{
		if (!loading)
		{
			loading = true;
			StartCoroutine (loadProgress ());
		}
	}
	
	
	
	IEnumerator loadProgress ()
	{
		float fac = 0;
		
		// Mute
		if (ScaleVolume)
			AudioListener.volume = 0f; 
			
		// The blend goes fully black at fac 0.5 because its factor is doubled, and the text
		// reaches white at fac 1. This takes about one second of scaled time.
		if (!AutomaticOff)
		{
			// Show Pre-Clear screen
			while (fac <= 1)
			{
				// Step
				fac += Time.deltaTime;
				
				// Fade out
				blend.color = Color.Lerp (Color.clear, new Color (0,0,0,1), fac*2);
				
				// Fade Text phase 2
				msg.color = Color.Lerp (Color.clear, Color.white, fac);
				
				yield return new WaitForEndOfFrame ();
			}
		}
		
		// Wait
		if (AutomaticOff && !Fast)
			yield return new WaitForSeconds (1f);
		
		// Loading complete
		loading = false;
		
		// Fade in
		if (AutomaticOff)
		{
			// Pause
			yield return new WaitForSeconds (Fast ? 0.5f : 1f);
			
			// Reset
			fac = 0;
			
			// Halving the step makes the fade-out of the black last about two seconds. The text
			// clears within the first second, and the volume climbs from 0 to 1 along with fac.
			while (fac <= 1)
			{
				// Step
				fac += Time.deltaTime * 0.5f;
				
				// Fade in
				blend.color = Color.Lerp (new Color (0,0,0,1), Color.clear, fac);
				
				// Unfade text
				msg.color = Color.Lerp (Color.white, Color.clear, fac * 2);
				
				// Done Text
				msg.text = gSys.Info.SysLang == "German" ? "Bereit.." : "Done..";
				
				// Volume
				if (ScaleVolume)
					AudioListener.volume = fac;
				
				yield return new WaitForEndOfFrame ();
			}
				
			// Destroy
			Destroy (gameObject, 2f);
		}
		
		// Default AudioListener
		if (FindObjectOfType (typeof (AudioListener)))
			AudioListener.volume = 1f;
			
		// Done
		continueAllowed = true;
	}
	
	
	
	IEnumerator msgText ()
	{
		string prefix = gSys.Info.SysLang == "German" ? "Lade" : "Loading";
		
		// loading is checked once per four-step cycle, so the dots can keep cycling up to 1.2 s
		// after loading ends.
		while (loading)
		{
			msg.text = prefix;
			yield return new WaitForSeconds (0.3f);
			msg.text = prefix + ".";
			yield return new WaitForSeconds (0.3f);
			msg.text = prefix + "..";
			yield return new WaitForSeconds (0.3f);
			msg.text = prefix + "...";
			yield return new WaitForSeconds (0.3f);
		}
	}
	
}
