/*
 * Shows the end-of-level result panel. Start disables HUD input, sets up the animated elements,
 * reads the ratings and rank from GamePlayControl, saves the mission record and spawns a rank
 * field. Each OnGUI pass slows time towards 0.35 and counts the ratings up with a ticking sound.
 * On unscaled time it also slides the panel in and opens an interstitial once the slide-in is
 * done. After a button's fade completes, the panel quits to the menu, restarts through RTLoader,
 * or moves on to the next mission. ElementData, which describes one animated element, is shared
 * with PauseMenuControl.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UiClickManager))]
public class SuccessMenuControl : MonoBehaviour
{
	/// <summary>
	/// Set in SetData; a value of 9 selects the ultimate rank prefab in getRankFieldNow.
	/// </summary>
	public int targetRank = 0;
	
	//	### BUTTON DATA ###
	public ElementData buttonNext;
	public ElementData buttonRestart;
	public ElementData buttonQuit;
	
	public ElementData lineTop;
	public ElementData lineBottom;
		
	public ElementData ratingPrecision;
	public ElementData ratingTime;
	public ElementData ratingLife;
	public ElementData ratingSector;
	
	public ElementData BestTime;
	
	public ElementData AchievementPos;
	public ElementData AchievementNeg;
	[HideInInspector]
	public ElementData Achievement;
	
	private int operatingMode;
	private bool fadeIn;
	private bool fadeLast;
	private bool faded;
	
	private bool saved;
	private bool newBestTime;
	private bool includeAchievement;
	
	private bool adShown;
	
	private float fac;
	/// <summary>
	/// Seconds elapsed in the rating count-up; a value of 4 marks it as finished and stops
	/// countRatings from being called.
	/// </summary>
	private float cFac;
	/// <summary>
	/// Shared by timeShift, countRatings and arrange. arrange resets it whenever fadeIn flips.
	/// </summary>
	private float unscaledOffset;
	
	private float ratePrecision;
	private float rateTime;
	private float rateLife;
	private float rateSector;
	
	private GUITexture blend;
	private AudioSource music;
	private AudioSource counterFx;
	
	private UiClickManager cm;
	private GamePlayControl gpc;
	private RTLoader rLoader;
	private IngameRankField rankField;
	
	private List<ElementData> Elements = new List<ElementData>();
	
	
	
	private void Start ()
	{
		// Utils
		cm = GetComponent<UiClickManager> ();
		gpc = FindObjectOfType<GamePlayControl> ();
		gpc.drawControls = gpc.drawUI = gpc.pInfo.vInput.mKeys.Clickable = false;
		
		// Nice fade
		blend = transform.FindChild ("blend").guiTexture;
		
		// Music
		music = transform.FindChild ("audio_music").audio;
		// The music still plays and fades in through arrange; this only mutes it when game music
		// is turned off.
		music.mute = !gSys.Settings.MusicGame;
		
		// Count FX
		counterFx = transform.FindChild ("audio_fx").audio;
		
		
		// Add Items
		Elements.Add (buttonNext);
		Elements.Add (buttonRestart);
		Elements.Add (buttonQuit);
		
		Elements.Add (lineTop);
		Elements.Add (lineBottom);
		
		// BestTime and Achievement are kept out of Elements because arrange moves them only when
		// they are shown.
		Elements.Add (ratingPrecision);
		Elements.Add (ratingTime);
		Elements.Add (ratingLife);
		Elements.Add (ratingSector);		
		
		// Setup Items
		foreach (ElementData data in Elements) 
			data.Setup ();
		
		// Mission complete
		if (gSys.LoadInfo.Mission >= gReg.NativeMissionsAvailable[gSys.LoadInfo.Car]-1)
			buttonNext.vIn = new Vector3 (2,2,0);
		
		// Default data
		SetData (gpc.zonesRating, gpc.timeRating, gpc.lifeRating, gpc.sectorTimeRating, gpc.rank);
		
		// Default Input
		Input.ResetInputAxes ();
	}
	
	
	/// <summary>
	/// targetRank must be set before saveNow, which compares the stored rank against it. A sector
	/// value of -1 means there is no sector rating, so the other three fields are recentred and the
	/// sector field is moved off-screen.
	/// </summary>
	void SetData (float precision, float time, float life, float sector, int rank)
	{
		// Values to float
		ratePrecision = precision;
		rateTime = time;
		rateLife = life;
		rateSector = sector;
		// Rank
		targetRank = rank;
		
		// Swap
		if (sector == -1) 
			swapSectorField ();
		
		// Save
		saveNow ();
		
		// Show field
		getRankFieldNow ();
	}
	
	
	
	private void OnGUI ()
	{
		// Ad
		if (faded && !adShown)
		{
			// Shoot once
			adShown = true;
			// Show!
			InterstitialManager.OpenInterstitial ();
			
			// Logging
			Debug.Log ("[INTERSTITIAL]: Shoot!");
		}
		
		if (operatingMode == 0)
		{
			// Who's hit
			operatingMode = cm.Clicked && buttonQuit.graphic.HitTest (cm.releasePixel) ? 1 :
							cm.Clicked && buttonRestart.graphic.HitTest (cm.releasePixel) ? 2 :
							cm.Clicked && buttonNext.graphic.HitTest (cm.releasePixel) ? 3 : 0;
							
			// Quit (mode 1) keeps fadeIn true, so it acts only after fac passes 5.5 in the
			// slide-in. Restart and next set fadeIn to false and act at the end of the slide-out.
			fadeIn = operatingMode <= 1;
			
			// Timer
			if (Time.timeScale > 0.2f)
				timeShift ();
				
			{
				// While idle, braking rises with fac and reaches full at fac 2. The camera also
				// turns by the unscaled frame time each frame, and throttle is held at zero.
				gpc.pInfo.forceBrake = Mathf.Lerp (0,1,fac * 0.5f);
				gpc.pInfo.vCamera.yawAngle += Time.unscaledDeltaTime;
				gpc.pInfo.allowedThrottle = 0;
			}
		}
		
		// Count
		if (cFac < 4)
			countRatings ();
			
		// Arrange
		arrange ();
		
		// Do something
		getDone (operatingMode);
	}
	
	
	/// <summary>
	/// Called every frame. Time and volume are restored before any load. Restart and next each
	/// create the loader once and then poll continueAllowed.
	/// </summary>
	private void getDone (int mode)
	{
		if (mode > 0 && faded)
		{
			Time.timeScale = 1f;
			AudioListener.volume = 1f;
			
			if (mode == 1)
				Application.LoadLevel ("loader_m");
			else if (mode == 2)
			{
				// Load level
				if (rLoader == null) 
				{
					RTLoader sceneprefab = Resources.Load <RTLoader> ("UI/Global/RtLoader");
					rLoader = Instantiate (sceneprefab) as RTLoader;
					// Set
					gpc.pInfo.allowDraw = false;
					// Startup
					rLoader.StartUp ();
					// Log
					gSys.LogLevelStatus (gpc.LogStatsUrl, LevelLogState.RestartOnSuccess, gpc.Theme);
				}
				
				if (rLoader && rLoader.continueAllowed)
					Application.LoadLevel (Application.loadedLevelName);
			}
			else
			{
				if (rLoader == null) 
				{
					RTLoader sceneprefab = Resources.Load <RTLoader> ("UI/Global/RtLoader");
					rLoader = Instantiate (sceneprefab) as RTLoader;
					// Set
					gpc.pInfo.allowDraw = false;
					// Startup
					rLoader.StartUp ();
					// Set
					gSys.LoadInfo.Mission += 1;
					// Next moves the mission index up and loads its text from a path built from
					// car and mission, e.g. car 2, mission 4 gives "Missions/Car2/Mission4"; the
					// same scene then reloads.
					gSys.LoadInfo.MissionDef = ((TextAsset)Resources.Load("Missions/Car" + gSys.LoadInfo.Car + "/Mission" + gSys.LoadInfo.Mission)).text;
				}
				
				if (rLoader && rLoader.continueAllowed)
					Application.LoadLevel (Application.loadedLevelName);
			}
		}
	}
	
	
	
	/// <summary>
	/// Runs once, and only when the mission controller exists and both hashes are non-empty. t
	/// holds hundredths of a second, and a missing time (t &lt;= 0) counts as 1201 s so any finish
	/// beats it. The current time is 1200 - timeCurrent, so a timeCurrent of 1110 gives 90 s, which
	/// beats a stored 9500.
	/// </summary>
	private void saveNow ()
	{
		if (!saved && gpc.mc && gpc.mc.Info.SvHash.Length > 0 && gpc.mc.Info.AvHash.Length > 0) 
		{
			msvgFormat record = gReg.ReadMission (gpc.mc.Info.SvHash, gpc.mc.Info.AvHash);
			
			// Read
			if (record.t / 100f > 600)
				print (string.Empty);
			
			// Level Time
			float levelTime = record.t <= 0 ? 1201f : record.t / 100f;
			
			// Proof rank
			record.r = record.r > 9 ? 0 : record.r;
			
			// New Best time
			newBestTime = record.r <= targetRank && levelTime > 1200f - gpc.timeCurrent;
			
			// The record is saved only when the stored rank is not above targetRank. In that case
			// it keeps the new time if that time is a best, and the old one otherwise.
			if (newBestTime)
			{
				BestTime.Setup ();
				BestTime.field.text = gEncrypt.ToMMSSMS (1200 - gpc.timeCurrent);
			}
							
			// Achievements
			includeAchievement = gpc.optionalIncluded;
			
			if (includeAchievement && gpc.optional)
			{
				if (gpc.optional.Status == OptionalTask.States.Evaluate)
					Debug.LogError ("ERROR: Try to get state from - OptionalTask - while state is still evaluating!");
			
				// Any state other than Complete shows the negative achievement.
				Achievement = gpc.optional.Status == OptionalTask.States.Complete ? AchievementPos : AchievementNeg;
				Achievement.Setup ();
			}
			
			// Store
			if (record.r <= targetRank)
				gReg.SaveMission (gpc.mc.Info.SvHash, targetRank, newBestTime ? (1200f - gpc.timeCurrent) : (record.t / 100f));
			
			// Store achievements
			if (includeAchievement && gpc.optional && gpc.optional.Status == OptionalTask.States.Complete)
				gReg.SaveAchievement (gpc.mc.Info.AvHash);
				
			// Logging
			if (FindObjectOfType<DisplayMissionStats> ())
				FindObjectOfType<DisplayMissionStats> ().saved = "[SMC]: " + (record.r <= targetRank ? "Saved!" : "Not saved!") + " [CR: " + targetRank + " LR: " + record.r + " | CT: " + (1200f - gpc.timeCurrent) + " LT: " + levelTime + " | A: " + (includeAchievement ? "YES" : "NO") + " CA: " + (gpc.optional && gpc.optional.Status == OptionalTask.States.Complete ? "TRUE" : "FALSE") + " LA: " + (record.a > 0 ? "TRUE" : "FALSE") + "]";

			saved = true;
		}
	}
	
	
	
	/// <summary>
	/// While timeScale is still 1, the offset follows the clock and fac stays at 0.01; after the
	/// first slowdown the offset stays put. timeScale reaches 0.35 at fac of about 1.82. arrange
	/// runs later in the same frame and overwrites fac and the offset.
	/// </summary>
	private void timeShift ()
	{
		if (Time.timeScale >= 1)
			unscaledOffset = Time.unscaledTime;
		
		fac = Time.unscaledTime - unscaledOffset + 0.01f;
		
		Time.timeScale = Mathf.Lerp (1, 0.35f, fac*0.55f);
	}
	
	
	private void countRatings ()
	{
		// The test uses last frame's cFac. The ratings start counting at 0.8, 1.1, 1.4 and 1.7 s
		// and each takes one second. Min holds each one at its value minus 0.01 until the final
		// pass. For example, at cFac 1.5 a precision of 8 shows "5.60".
		if (cFac - 1.6f <= 1)
		{
			cFac = Time.unscaledTime - unscaledOffset;
			
			ratingPrecision.field.text = Mathf.Min (Mathf.Lerp (0f, ratePrecision, cFac-0.8f), Mathf.Max (ratePrecision - 0.01f,0)).ToString("n2");
			ratingTime.field.text =	 Mathf.Min (Mathf.Lerp (0f, rateTime, cFac-1.1f),  Mathf.Max (rateTime - 0.01f,0)).ToString("n2");
			ratingLife.field.text =	 Mathf.Min (Mathf.Lerp (0f, rateLife, cFac-1.4f),  Mathf.Max (rateLife - 0.01f,0)).ToString("n2");
			ratingSector.field.text =	 Mathf.Min (Mathf.Lerp (0f, rateSector,  cFac-1.7f), Mathf.Max (rateSector - 0.01f,0)).ToString("n2");
			
			// Update Sound
			counterFx.volume = 0.5f * (cFac-0.8f);
			
			if (!counterFx.isPlaying)
				counterFx.Play ();
		}
		else
		{
			// Values of 10 or more are shown with one decimal place.
			ratingPrecision.field.text =	ratePrecision.ToString (ratePrecision < 10 ? "n2" : "n1");
			ratingTime.field.text =			rateTime.ToString (rateTime < 10 ? "n2" : "n1");
			ratingLife.field.text =			rateLife.ToString (rateLife < 10 ? "n2" : "n1");
			ratingSector.field.text =		rateSector.ToString (rateSector < 10 ? "n2" : "n1");
			
			// Reset
			cFac = 4;
			
			// Mute
			if (counterFx.isPlaying)
				counterFx.Stop ();
		}
	}
	
	
	/// <summary>
	/// Rank 9 loads the ultimate prefab; every other rank loads the default one.
	/// </summary>
	private void getRankFieldNow ()
	{
		// Create Prefab
		IngameRankField sceneprefab = targetRank == 9 ? Resources.Load <IngameRankField> ("UI/ingame_menu/rank_ultimate") : Resources.Load <IngameRankField> ("UI/ingame_menu/ranks_default");
		rankField = Instantiate (sceneprefab) as IngameRankField;
		// Assign Time and Rank
		rankField.Startup (targetRank);
	}
	
	
	
	// Positioning
	private void arrange ()
	{
		// Music restarts on each flip of fadeIn, starting with the first OnGUI. While fading in,
		// fac keeps growing: the blend is full at fac 1/3, the music reaches 0.25 at fac 8, and
		// faded waits until fac passes 5.5.
		if (fadeIn != fadeLast) 
		{
			fadeLast = fadeIn;
			unscaledOffset = Time.unscaledTime; 
			
			// Music
			music.Play ();
		}
		
		
		if (fadeIn)
			fac = Time.unscaledTime - unscaledOffset;
		else
			fac = 1 - (Time.unscaledTime - unscaledOffset);
		
		
		// Items
		foreach (ElementData data in Elements) 
			data.handle.position = Vector3.Lerp (data.vOut, data.vIn, (fac + (fadeIn ? -data.Delay : 0)) * data.Speed);
		
		if (newBestTime) 
			BestTime.handle.position = Vector3.Lerp (BestTime.vOut, BestTime.vIn, (fac + (fadeIn ? -BestTime.Delay : 0)) * BestTime.Speed);
		
		if (includeAchievement) 
			Achievement.handle.position = Vector3.Lerp (Achievement.vOut, Achievement.vIn, (fac + (fadeIn ? -Achievement.Delay : 0)) * Achievement.Speed);
			
			
		// Blend
		blend.color = Color.Lerp (Color.clear, new Color (0.5f,0.5f,0.5f,0.453f), fac * 3f);
		
		// Music
		music.volume = Mathf.Lerp (0f, 0.25f, fac * 0.125f);
		
		// Check Fade State
		faded = fadeIn ? fac > 5.5f : fac < 0f;
	}
	
	
	
	// Easy way to process this special case - min level time
	private void swapSectorField ()
	{
		// Setup has already placed the elements at vOut, so these changes only alter the slide
		// targets. The three remaining fields use precision's y and z, and sector is sent to
		// (2,2), off-screen.
		ratingPrecision.vIn = new Vector3 (0.38f, ratingPrecision.vIn.y, ratingPrecision.vIn.z);
		ratingTime.vIn = new Vector3 (0.50f, ratingPrecision.vIn.y, ratingPrecision.vIn.z);
		ratingLife.vIn = new Vector3 (0.62f, ratingPrecision.vIn.y, ratingPrecision.vIn.z);
		ratingSector.vIn = new Vector3 (2f, 2f, 0);
	}
	
	
	
	private string formatTime (float data)
	{
		// sec holds whole minutes and msec the seconds left over; the hundredths come from the
		// last two characters of the "n2" text. For example, 125.37 gives "02:05:37".
		float sec = Mathf.Floor (data/60);
		float msec = data - sec * 60;
		
		string rest = msec.ToString ("n2").Substring (msec.ToString ("n2").Length-2,2);
		
		return (sec < 10 ? "0" + sec : sec.ToString ()) + ":" + 
			   (Mathf.Floor (msec) < 10 ? "0" + Mathf.FloorToInt (msec) : Mathf.FloorToInt (msec).ToString ()) + ":" +
				rest;
	}
	
	
	
	/// <summary>
	/// Setup puts the handle at vOut and the graphic at vIn's z. It offsets the caption and field
	/// by a fraction of the graphic's pixel size, e.g. width 200, x 0.5 and screen 1000 give 0.1.
	/// Because those offsets read graphic, an element with a caption or field needs a graphic.
	/// </summary>
	[System.Serializable]
	public class ElementData
	{
		public Transform handle;
		public float Delay;
		public GUITexture graphic;
		public GUIText caption;
		public string captionEN;
		public string captionDE;
		public Vector2 captionPos;
		public GUIText field;
		public Vector2 fieldPos;
		public Vector3 vIn = Vector3.zero;
		public Vector3 vOut = Vector3.zero;
		public float Speed = 1f;
		
		public void Setup ()
		{			
			handle.position = vOut;
			if (graphic)
				graphic.transform.localPosition = new Vector3 (0,0,vIn.z);
			if (caption)
			{
				caption.transform.localPosition = new Vector3 (graphic.pixelInset.width * captionPos.x / Screen.width, 
															   graphic.pixelInset.height * captionPos.y / Screen.height, 
															   graphic.transform.position.z + 1);
				caption.text = gSys.Info.SysLang == "German" ? captionDE : captionEN;
			}
			if (field)
				field.transform.localPosition = new Vector3 (graphic.pixelInset.width * fieldPos.x / Screen.width, 
															 graphic.pixelInset.height * fieldPos.y / Screen.height, 
															 graphic.transform.position.z + 1);
		}
	}
}
