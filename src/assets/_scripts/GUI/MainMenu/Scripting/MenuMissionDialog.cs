/*
 * Shows the detail dialog for one mission and animates it in over one second. StartupNow takes a
 * mission index and its MissionInfoData, enables and positions the child texts and icons, writes
 * the localized labels and the best time, and creates two transparent textures over the start and
 * cancel labels. It then records the start time and sets the flag that lets Update drive the
 * animation. Each frame, the dialog slides from beyond the right edge toward the center and fades
 * its parts in. In the second half of the animation it also counts the rank circle and mission
 * number up.
 */
using UnityEngine;



public class MenuMissionDialog : MonoBehaviour 
{
	
	GUIText NumField;
	GUIText txRecord;
	GUIText txStart;
	GUIText txCancel;
	GUIText RatingPrefix;
	GUIText RatingSign;

	GUITexture myBase;
	GUITexture curCircle;
	GUITexture iconAchi;
	GUITexture iconTimer;
	GUITexture iconTrailer;
	GUITexture iconRecord;
	

	GUITexture[] circles;

	public AnimationCurve flyCurve;

	[HideInInspector]public int refRank;
	[HideInInspector]public int refMissionNum;

	[HideInInspector]public GUITexture buttonOk;
	[HideInInspector]public GUITexture buttonCancel;


	Transform my;
	/// <summary>
	/// True while the intro animation runs; set at the end of StartupNow and cleared by Update once
	/// a second has passed.
	/// </summary>
	bool go;
	bool hasAch;
	bool hasTimer;
	bool hasTrailer;
	/// <summary>
	/// Time.time at the moment the animation began, used by Update to measure elapsed time.
	/// </summary>
	float tOff;
	float fac;

	public void StartupNow(int number,MissionInfoData data) 
	{
		my = transform;
		myBase = transform.FindChild("base").guiTexture;
		myBase.enabled = true;
		refRank = data.rank;
		// The number passed in is zero-based, so index 0 is shown as mission 01.
		refMissionNum = number+1;
		// Needs myBase first, since the circle positions come from its pixelInset.
		gatherTextures(refRank);
		//Mission Number:
		NumField = transform.FindChild("number").guiText;
		NumField.enabled = true;
		NumField.transform.localPosition = new Vector3(myBase.pixelInset.width * -0.3485f / Screen.width, (myBase.pixelInset.height * 0.12f) / Screen.height, myBase.transform.localPosition.z+1);
		
		
		// Rating:
		setupRatingField(refRank);
		
		txRecord = transform.FindChild("txRecord").guiText;
		txRecord.enabled = true;
		txRecord.transform.localPosition = new Vector3((myBase.pixelInset.width * 0.345f) / Screen.width, (myBase.pixelInset.height * -0.17f) / Screen.height, myBase.transform.localPosition.z+1);
		
		// data.time is in hundredths of a second, and zero or less means no record; for example,
		// 12345 becomes 123.45 s and shows as "02:03:45".
		txRecord.text = (data.time <= 0)? (gSys.Info.SysLang == "German")? "Kein Rekord":"No Record" :formatTime(data.time/100f);
		
		Color ccMain = new Color(0.5f,0.5f,0.5f,0.5f);
		Color ccOff = new Color(0.5f,0.5f,0.5f,0.15f);
		
		hasAch = data.hasAchievement;
		// Keeps whichever achievement icon matches the done state and destroys the other one.
		if(data.achievementDone) { iconAchi = transform.FindChild("icon_achie_done").guiTexture;
			Destroy(transform.FindChild("icon_achie").gameObject);}
		else { iconAchi = transform.FindChild("icon_achie").guiTexture;
			Destroy(transform.FindChild("icon_achie_done").gameObject);}

		// A feature the mission has gets half alpha; a missing feature gets a faint 0.15.
		iconAchi.color = hasAch? ccMain : ccOff;
		iconAchi.enabled = true;
		
		iconTimer = transform.FindChild("icon_timer").guiTexture;
		iconTimer.enabled = true;
		hasTimer = data.hasTimer;
		iconTimer.color = hasTimer? ccMain : ccOff;
		
		iconTrailer = transform.FindChild("icon_trailer").guiTexture;
		iconTrailer.enabled = true;
		hasTrailer = data.hasTrailer;
		iconTrailer.color = hasTrailer? ccMain : ccOff;
		
		// All three feature icons share one position.
		iconTimer.transform.localPosition = iconTrailer.transform.localPosition = iconAchi.transform.localPosition = 
				new Vector3(myBase.pixelInset.width * -0.02f / Screen.width, (myBase.pixelInset.height * 0.14f) / Screen.height, myBase.transform.localPosition.z+1);
		
		iconRecord = transform.FindChild("icon_record").guiTexture;
		iconRecord.enabled = true;
		iconRecord.transform.localPosition = new Vector3((myBase.pixelInset.width * 0.345f) / Screen.width, (myBase.pixelInset.height * 0.065f) / Screen.height, myBase.transform.localPosition.z+1);
		
		
		txStart = transform.FindChild("txStart").guiText;
		txStart.enabled = true;
		txStart.text = (gSys.Info.SysLang == "German")? "STARTEN": "START";
		txStart.transform.localPosition = new Vector3(myBase.pixelInset.width * 0.345f / Screen.width, (myBase.pixelInset.height * -0.42f) / Screen.height, myBase.transform.localPosition.z+1);
		
		txCancel = transform.FindChild("txCancel").guiText;
		txCancel.enabled = true;
		txCancel.text = (gSys.Info.SysLang == "German")? "ZURUECK": "CANCEL";
		txCancel.transform.localPosition = new Vector3(myBase.pixelInset.width * 0.03f / Screen.width, (myBase.pixelInset.height * -0.42f) / Screen.height, myBase.transform.localPosition.z+1);

		// Button size in pixels is 128 by 40, scaled by the screen size; on HD that gives 275.2 by
		// 86.
		float SMod 	= 128f*(gSys.Info.SizeModeLegacy == ScreenSizes.HD? 2.15f:gSys.Info.SizeModeLegacy == ScreenSizes.MD? 1.6f:1f);
		float SModY = 40f*(gSys.Info.SizeModeLegacy == ScreenSizes.HD? 2.15f:gSys.Info.SizeModeLegacy == ScreenSizes.MD? 1.6f:1f);
		// Offsetting by half the size centers the rect on the texture's position.
		Rect r = new Rect(SMod*-0.5f,SModY*-0.5f,SMod,SModY);

		// Copies of the base with the button rect, parented to the dialog and placed on the Start
		// and Cancel labels; they are made fully transparent and exposed through public fields.
		buttonOk = Instantiate(myBase) as GUITexture;
		buttonOk.transform.parent = my;
		buttonOk.pixelInset = r;
		buttonOk.transform.localPosition = txStart.transform.localPosition;
		
		buttonCancel = Instantiate(myBase) as GUITexture;
		buttonCancel.transform.parent = my;
		buttonCancel.pixelInset = r;
		buttonCancel.transform.localPosition = txCancel.transform.localPosition;

		buttonOk.color = buttonCancel.color =Color.clear;

		// Setting go only after every field is assigned means Update never animates a half-built
		// dialog.
		tOff = Time.time;
		go = true;
	}
	
	void Update() 
	{
		if(go)
		{
			fac = Time.time - tOff;
			// Once past one second, progress is held at 1 and the flag is cleared, so this last
			// frame draws the finished state and later frames do nothing.
			if(fac > 1f) { fac = 1f; go = false; }
			if(fac <= 1f){
				// The slide reads the curve at double the input, with the result clamped in move,
				// while the fade reads it at normal speed.
				move(flyCurve.Evaluate(fac*2));
				// Gets raw elapsed time rather than the eased value.
				buildUpStats(fac);
				opac(flyCurve.Evaluate(fac));
			}

			
		}
	}

	void buildUpStats(float bias)
	{
		
		// Maps progress 0.5..1 to 0..1, so the counters stay at zero for the first half; for
		// example, 0.75 gives 0.5, which shows circle round(rank * 0.5) and half the mission
		// number.
		bias = Mathf.Clamp01((bias-0.5f)*2);
		curCircle.enabled = false;
		// Rank must be 0 to 9 to index the ten circles.
		curCircle = circles[Mathf.RoundToInt(refRank*bias)];
		curCircle.enabled = true;
		int number = Mathf.RoundToInt(refMissionNum*bias);
		NumField.text = number < 10? "0"+number.ToString():number.ToString();
	}

	void move(float bias) 
	{
		 bias = Mathf.Clamp01(bias);
		// Slides from x 1.25, beyond the right edge, to the screen center at 0.5.
		transform.position = Vector3.Lerp(new Vector3(1.25f,0.5f,1f), new Vector3(0.5f,0.5f,1f), bias);
	}
	
	void opac(float bias) 
	{
		 bias = Mathf.Clamp01(bias);
		// Base, circle and record icon fade to half alpha, and the feature icons fade to the same
		// targets StartupNow gave them.
		iconRecord.color = 
		curCircle.color = myBase.color = Color.Lerp(new Color(0.5f,0.5f,0.5f,0f),new Color(0.5f,0.5f,0.5f,0.5f),bias);
		iconAchi.color = Color.Lerp(new Color(0.5f,0.5f,0.5f,0f),hasAch? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.15f),bias);
		iconTimer.color = Color.Lerp(new Color(0.5f,0.5f,0.5f,0f),hasTimer? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.15f),bias);
		iconTrailer.color = Color.Lerp(new Color(0.5f,0.5f,0.5f,0f),hasTrailer? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0.15f),bias);
		if(RatingPrefix)
		{
			txCancel.color = txStart.color = txRecord.color = NumField.color = RatingPrefix.color = Color.Lerp(new Color(1f,1f,1f,0f),Color.white,bias);
		}
		else
		{
			txCancel.color = txStart.color = txRecord.color = 
					  NumField.color = Color.Lerp(new Color(1f,1f,1f,0f),Color.white,bias);
		}
		RatingSign.color = gReg.GetRankColor(refRank,bias);
	}

	void gatherTextures(int rank)
	{
		circles = new GUITexture[10];
		for(int i=0, c = 10; i < c; i++)
		{
			// Expects children named circle_0 to circle_9; only circle_0 starts visible and
			// becomes the current circle.
			circles[i] = transform.FindChild("circle_"+i.ToString()).guiTexture;
			circles[i].transform.localPosition = new Vector3(myBase.pixelInset.width * -0.3485f / Screen.width, (myBase.pixelInset.height * 0.185f) / Screen.height, myBase.transform.position.z+1);
			if(i > 0)
				circles[i].enabled = false;
			
		}
		curCircle = circles[0];
		
	}
	string formatTime(float data)
	{
		// Splits the seconds into minutes, whole seconds and the last two digits of the
		// two-decimal form, padding each to two digits; 123.45 gives min 2 and sek 3.45, so
		// "02:03:45".
		float min = Mathf.Floor(data/60);
		float sek = data - (min * 60) ;
		string hundredths = sek.ToString("n2").Substring(sek.ToString("n2").Length-2,2);
		return (min < 10? "0"+min.ToString():min.ToString())+":"+(Mathf.Floor(sek) < 10? "0"+Mathf.FloorToInt(sek).ToString():Mathf.FloorToInt(sek).ToString())+":"+hundredths;
	}

	private void setupRatingField(int rank)
	{
		bool German = (gSys.Info.SysLang=="German");
		// Scale factor for pixel offsets and font sizes: 2.15 on HD, 1.6 on MD, 1 otherwise.
		float SMod = gSys.Info.SizeModeLegacy == ScreenSizes.HD? 2.15f:gSys.Info.SizeModeLegacy == ScreenSizes.MD? 1.6f:1f;
		
		// SMALL TEXT ONLY FOR 1 - 8 
		if((rank < 9) && (rank > 0 ))
		{
			// Ranks 1 to 8 keep the prefix; for other ranks it is destroyed and RatingPrefix stays
			// null, which opac checks.
			RatingPrefix = transform.FindChild("rating_prefix").guiText;
			RatingPrefix.enabled = true;
			RatingPrefix.transform.localPosition = new Vector3((myBase.pixelInset.width * -0.5f+6 * SMod) / Screen.width, (myBase.pixelInset.height * -0.5f+52 * SMod) / Screen.height, myBase.transform.position.z+1);
			RatingPrefix.fontSize = Mathf.RoundToInt(12*	SMod);
			
			RatingPrefix.text = German? "WERTUNG": "RATING";
		}
		else
		{
			Destroy(transform.FindChild("rating_prefix").gameObject);
		}
		
		RatingSign = transform.FindChild("rating_sign").guiText;
		RatingSign.enabled = true;
		RatingSign.transform.localPosition = new Vector3((myBase.pixelInset.width * 0.5f - 320 *  SMod) / Screen.width, (myBase.pixelInset.height * -0.5f + 45* SMod) / Screen.height, myBase.transform.position.z+1);
		
		// Font size is 15 for rank 0, 24 for rank 9 and 30 otherwise, times the scale factor.
		RatingSign.fontSize = rank==0? Mathf.RoundToInt(15*	SMod): rank==9? Mathf.RoundToInt(24*	SMod): Mathf.RoundToInt(30*	SMod);
		
		
		RatingSign.color = gReg.GetRankColor(rank,1f);
		RatingSign.text = gReg.GetRankSign(rank);
		
		if(rank == 0)
		{
			RatingSign.font = null;
			RatingSign.font = Resources.Load<Font>("UI/Fonts/ingame_general");
			// Rank 0 switches to its own font and moves further left and slightly up.
			RatingSign.transform.localPosition = new Vector3((myBase.pixelInset.width * 0.5f - 354 *  SMod) / Screen.width, (myBase.pixelInset.height * -0.5f + 48 * SMod) / Screen.height, RatingSign.transform.localPosition.z);	
		}
		
		if(rank == 9)
		{
			RatingSign.font = null;
			RatingSign.font = Resources.Load<Font>("UI/Fonts/boltIT");
			// Rank 9 also moves left but keeps the y set above.
			RatingSign.transform.localPosition = new Vector3((myBase.pixelInset.width * 0.5f - 354 *  SMod) / Screen.width, RatingSign.transform.localPosition.y, RatingSign.transform.localPosition.z);	
		}
		
		
	}

}
