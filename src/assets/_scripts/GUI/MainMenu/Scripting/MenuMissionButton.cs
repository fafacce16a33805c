/*
 * Shows one mission entry in the main menu and slides it in or out horizontally. SetupField must
 * run first: it looks up the child text and texture objects, fills in the mission number, rating
 * and points, keeps or removes the achievement icons, and picks an easing curve from the target x.
 * After that, transition is called with a progress value and a direction. Each call eases the
 * value, counts the rank circle and mission number up with it, moves the entry, fades its parts,
 * and hides them while the entry is outside the visible area.
 */
using UnityEngine;



public class MenuMissionButton : MonoBehaviour 
{


	GUIText NumField;
	GUIText PointField;
	GUIText RatingPrefix;
	GUIText RatingSign;
	GUITexture curCircle;
	GUITexture achievementUndone;
	GUITexture achievementDone;

	GUITexture[] circles;

	public AnimationCurve Slow;
	public AnimationCurve Medium;
	public AnimationCurve Fast;

	[HideInInspector]public int refRank;
	[HideInInspector]public int refMissionNum;
	[HideInInspector]public int refThemeID;
	[HideInInspector]public int usingSpeed;
	[HideInInspector]public GUITexture myBase;
	/// <summary>
	/// Positions outside this span, slightly beyond the 0 to 1 viewport, count as off screen in
	/// syncActiveState.
	/// </summary>
	Range validSpace = new Range() { Min = -0.05f, Max = 1.05f };
	Range rLeft;
	Range rRight;
	Transform my;

	public void SetupField(int themeId,int mission, int loadedRank, int achiev, Vector3 target) 
	{
	
		my = transform;
		myBase = transform.FindChild("base").guiTexture;
		refRank = loadedRank;
		refMissionNum = mission;
		refThemeID = themeId;
		// Runs after myBase is found, because the circle positions are derived from the base's
		// pixelInset.
		gatherTextures(loadedRank);
		//Mission Number:
		NumField = transform.FindChild("number").guiText;
		// Dividing a pixel offset by the screen size turns it into viewport units, and a z one
		// above the base's keeps the text in front of it.
		NumField.transform.localPosition = new Vector3(0, (myBase.pixelInset.height * -.04f) / Screen.height, myBase.transform.position.z+1);
		// Pads single digits, so mission 7 shows as "07".
		NumField.text = mission < 10? "0"+mission.ToString():mission.ToString();

		// Rating:
		setupRatingField(refRank);

		PointField = transform.FindChild("points").guiText;
		PointField.color = gReg.GetRankColor(loadedRank,1f);
		PointField.transform.localPosition = new Vector3((myBase.pixelInset.width * 0.46f) / Screen.width, (myBase.pixelInset.height * 0.4f) / Screen.height, myBase.transform.position.z+1);
		PointField.text = "+"+loadedRank.ToString()+" "+((gSys.Info.SysLang=="German")? (loadedRank == 1?"PUNKT":"PUNKTE"): (loadedRank == 1?"POINT":"POINTS"));

		achievementDone = transform.FindChild("aDone").guiTexture;
		achievementUndone = transform.FindChild("aUndone").guiTexture;

		// achiev 0 removes both icons, 1 shows only the unfinished one and 2 only the finished
		// one; any other value leaves both as they are.
		if(achiev == 0)
		{
			Destroy(achievementDone.gameObject);
			Destroy(achievementUndone.gameObject);
		}
		else if(achiev == 1)
		{
			Destroy(achievementDone.gameObject);
			achievementUndone.enabled = true;
		}
		else if(achiev == 2)
		{
			Destroy(achievementUndone.gameObject);
			achievementDone.enabled = true;
		}

		my.position = target;
		// Start ranges just beyond the left and right edges, both ending at the target x;
		// transition uses rRight when dir is 0 and rLeft otherwise.
		rLeft = new Range() { Min = -0.25f, Max = target.x};
		rRight = new Range() { Min = 1.25f, Max = target.x};
		// Entries at x 0.4 or less use Fast, those between 0.4 and 0.6 use Medium, and the rest
		// use Slow; for example, target x 0.5 gives 1.
		usingSpeed = (target.x <= 0.4f)? 0: (target.x > 0.4f && target.x < 0.6f)? 1: 2;
		// Draws the starting state at progress 0 on the left-side range, so the counters and
		// alphas begin at zero.
		transition(0,1);

	}

	public void transition(float bias, int dir) 
	{
		switch(usingSpeed)
		{
			case 0: bias = Fast.Evaluate(Mathf.Clamp01(bias));break;
			case 1: bias = Medium.Evaluate(Mathf.Clamp01(bias));break;
			case 2: bias = Slow.Evaluate(Mathf.Clamp01(bias));break;
		}
		// Gets the eased value, so the counters follow the same curve as the movement.
		buildUpStats(bias);

		my.position = new Vector3(dir == 0? rRight.GetRangeValue(bias): rLeft.GetRangeValue(bias), my.position.y, my.position.z);
		// Base and circle reach half alpha at full progress, while the texts reach full alpha.
		myBase.color = curCircle.color = new Color(0.5f,0.5f,0.5f,bias*0.5f);
		if(RatingPrefix)
		{
			NumField.color = RatingPrefix.color = new Color(1f,1f,1f,bias);
		}
		else
		{
			NumField.color = new Color(1f,1f,1f,bias);
		}
		PointField.color = RatingSign.color = gReg.GetRankColor(refRank,bias);
		syncActiveState();
	}

	void buildUpStats(float bias)
	{

		// Curves may return values outside 0..1, hence the clamp.
		bias = Mathf.Clamp01(bias);
		curCircle.enabled = false;
		// Rank must be 0 to 9 to index the ten circles; rank 6 at bias 0.5 shows circle_3, and
		// mission 12 at that bias shows "06".
		curCircle = circles[Mathf.RoundToInt(refRank*bias)];
		curCircle.enabled = true;
		int number = Mathf.RoundToInt(refMissionNum*bias);
		NumField.text = number < 10? "0"+number.ToString():number.ToString();
	}

	void syncActiveState()
	{
		bool onScreen = validSpace.InsideExcl(my.position.x) && validSpace.InsideExcl(my.position.y);
		// Hides every part while the entry sits outside validSpace, including while it is still
		// sliding in from beyond an edge.
		RatingSign.enabled = PointField.enabled = NumField.enabled = myBase.enabled = onScreen;
		if(RatingPrefix)
		{
			RatingPrefix.enabled = myBase.enabled;

		}
		if(curCircle)
		{
			curCircle.enabled = myBase.enabled;
		}
	}

	private void setupRatingField(int rank)
	{
		bool German = (gSys.Info.SysLang=="German");
		// Scale factor for pixel offsets and font sizes: 2.15 on HD, 1.6 on MD, 1 otherwise.
		float SMod = gSys.Info.SizeModeLegacy == ScreenSizes.HD? 2.15f:gSys.Info.SizeModeLegacy == ScreenSizes.MD? 1.6f:1f;

		// SMALL TEXT ONLY FOR 1 - 8 
		if((rank < 9) && (rank > 0 ))
		{
			// Only ranks 1 to 8 get the prefix; for other ranks the child is destroyed and
			// RatingPrefix stays null, which the null checks in transition and syncActiveState
			// rely on.
			RatingPrefix = transform.FindChild("rating_prefix").guiText;
			RatingPrefix.transform.localPosition = new Vector3((myBase.pixelInset.width * -0.5f+5 * SMod) / Screen.width, (myBase.pixelInset.height * -0.5f+11 * SMod) / Screen.height, myBase.transform.position.z+1);
			RatingPrefix.fontSize = Mathf.RoundToInt(12*	SMod);
			
			RatingPrefix.text = German? "WERTUNG": "RATING";
		}
		else
		{
			Destroy(transform.FindChild("rating_prefix").gameObject);
		}
		
		RatingSign = transform.FindChild("rating_sign").guiText;
		RatingSign.transform.localPosition = new Vector3((myBase.pixelInset.width * 0.5f - 33 *  SMod) / Screen.width, (myBase.pixelInset.height * -0.5f + 4* SMod) / Screen.height, myBase.transform.position.z+1);
		
		// Rank 0 gets 15, rank 9 gets 24 and the rest get 30, times the scale; for example, 30 *
		// 1.6 = 48 on MD.
		RatingSign.fontSize = rank==0? Mathf.RoundToInt(15*	SMod): rank==9? Mathf.RoundToInt(24*	SMod): Mathf.RoundToInt(30*	SMod);

		
		RatingSign.color = gReg.GetRankColor(rank,1f);
		RatingSign.text = gReg.GetRankSign(rank);

		// Ranks 0 and 9 switch to their own font and are centered horizontally.
		if(rank == 0)
		{
			RatingSign.font = null;
			RatingSign.font = Resources.Load<Font>("UI/Fonts/ingame_general");
			RatingSign.transform.localPosition = new Vector3(0f, (myBase.pixelInset.height * -0.5f + 8 * SMod) / Screen.height, RatingSign.transform.localPosition.z);
		}

		if(rank == 9)
		{
			RatingSign.font = null;
			RatingSign.font = Resources.Load<Font>("UI/Fonts/boltIT");
			RatingSign.transform.localPosition = new Vector3(0f, (myBase.pixelInset.height * -0.5f + 6 * SMod) / Screen.height, RatingSign.transform.localPosition.z);
		}


	}

	void gatherTextures(int rank)
	{
		circles = new GUITexture[10];
		for(int i=0, c = 10; i < c; i++)
		{
			// Expects children named circle_0 to circle_9; only circle_0 starts visible and
			// becomes the current circle.
			circles[i] = transform.FindChild("circle_"+i.ToString()).guiTexture;
			circles[i].transform.localPosition = new Vector3(0, (myBase.pixelInset.height * 0.05f) / Screen.height, myBase.transform.position.z+1);
			if(i > 0)
				circles[i].enabled = false;
			   
		}
		curCircle = circles[0];

	}

}
