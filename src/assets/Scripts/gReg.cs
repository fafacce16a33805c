/*
 * Static registry of game data: car and mission counts, precision ranges, rank labels and colours,
 * car unlock conditions, and mission results and achievements kept in PlayerPrefs through
 * gEncrypt. Mission results pass through MsvgEncode and then ToDB on save, and the reverse on
 * read. An achievement is stored as a value within a tolerance of the per-install ACCAH and counts
 * as done when its stored value falls inside that tolerance. AccInfo holds the shared progress
 * totals that CheckLock reads.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class CarLockStruct
{
	public bool Done;
	public string Msg;
}

public class MissionInfoData
{
	public Themes 	associatedTheme;
	public bool 	hasTrailer;
	public bool 	hasTimer;
	public bool 	hasAchievement;
	public bool 	achievementDone;
	public int  	rank;
	public float	time;
}


// ---------	ACHIEVEMENT INDEX 	---------//
public class MissionDataGroup
{
	public MissionInfoData[]	MissionInfo;
	public int AchievementsTotal	= 0;
	public int AchievementsDone		= 0;
	public int PointsTotal 			= 0;
	public int PointsCurrent 		= 0;
}
/// <summary>
/// Totals across all cars, with one MissionDataGroup per car in Car; CheckLock reads Car by
/// position 0 to 2.
/// </summary>
public class CMID
{
	public MissionDataGroup[]	Car;
	public int AchievementsTotal	= 0;
	public int AchievementsDone		= 0;
	public int PointsTotal 			= 0;
	public int PointsCurrent 		= 0;
}

public class CarData
{
	public string PrefabName;
	public string pHash;
	public int ioHash;
	public int MissionsAvailable;
}

// ---------	GLOBAL DATA REGISTRY	---------//
public static class gReg
{
	// ---------	DATABASE BASIS		---------//
	private static int numberOfCars						= 0;
	/// <summary>
	/// Filled lazily by the NativeMissionsAvailable getter, with one count per car.
	/// </summary>
	private static int[] nativeMissionsAvailable		= new int[0];
	
	// ---------	DATABASE INSTANCE	---------//
	private static CMID accInfo		= new CMID(){Car=new MissionDataGroup[0]};

// ---------	Properties	---------//
	public static int NumberOfCars
	{
		get{
			// Recounts the CarName values while the cache is 1 or less, so an enum with a single
			// value is recounted on every call.
			if(numberOfCars <= 1) numberOfCars = Enum.GetValues(typeof(CarName)).Length;
			return(numberOfCars);
		}
	}
	public static int[] NativeMissionsAvailable
	{
		get{
			// Rebuilds when the array is empty or its first count is below 1, so an assigned array
			// whose first entry is 0 is replaced by counts from Resources on the next read.
			if(nativeMissionsAvailable.Length < 1 || (nativeMissionsAvailable.Length > 0 && nativeMissionsAvailable[0] < 1))
			{
				nativeMissionsAvailable = new int[NumberOfCars];
				for(int i=0, n=nativeMissionsAvailable.Length; i<n; i++)
				{
					// Counts the TextAssets under Resources/Missions/Car0, Car1 and so on, one
					// folder per car index.
					nativeMissionsAvailable[i] = Resources.LoadAll("Missions/Car"+i,typeof(TextAsset)).Length;
				}
			}
			return(nativeMissionsAvailable);
		}
		set{
			nativeMissionsAvailable = value;
		}
	}

// ---------	Static Ranges	---------//
    public static Range PrecisionAngel
    {
        // Each getter builds a new Range, so a caller that changes the value it gets does not
        // affect other callers; 05f is simply 5.
        get { return new Range { Min = 1f, Max = 05f }; }
    }
    public static Range PrecisionAngelTrailer
    {
        get { return new Range { Min = 8f, Max = 18f }; }
    }
    public static Range PrecisionParking
    {
        get { return new Range { Min = 0.15f, Max = 0.6f }; }
    }
    public static Range PrecisionParkingTrailer
    {
        get { return new Range { Min = 0.5f, Max = 1.25f }; }
    }
    public static Range PrecisionParkingPickup
    {
        get { return new Range { Min = 0.5f, Max = 1.1f }; }
    }
    public static Range PrecisionPassing
    {
        get { return new Range { Min = 0.35f, Max = 2.1f }; }
    }

// ---------	Functions	---------//
	
	public static string GetRankSign(int rank)
	{
		switch(rank)
		{
			// Ranks 0 and 9 are the only localized labels, and values outside 0–9 return an empty
			// string.
			case 0: return gSys.Info.SysLang == "German"?"OHNE WERTUNG":"NO RATING";
			case 1: return "C";
			case 2: return "C+";
			case 3: return "C++";
			case 4: return "B";
			case 5: return "B+";
			case 6: return "B++";
			case 7: return "A";
			case 8: return "A+";
			case 9: return gSys.Info.SysLang == "German"?"ULTIMATIV":"ULTIMATE";
			default: return string.Empty;
		}
	}

	public static Color GetRankColor(int rank, float bias)
	{
		switch(rank)
		{
			// bias becomes the alpha. Ranks 1–3, 4–6 and 7–8 share a colour, and unknown ranks
			// return a fully transparent grey.
			case 0: return new Color(0.5f,		0.5f,	0.5f, 		bias);
			case 1: return new Color(0.4392f,	0.749f,	0f, 		bias);
			case 2: return new Color(0.4392f,	0.749f,	0f, 		bias);
			case 3: return new Color(0.4392f,	0.749f,	0f, 		bias);
			case 4: return new Color(1f,		0.8f, 	0f, 		bias);
			case 5: return new Color(1f,		0.8f, 	0f, 		bias);
			case 6: return new Color(1f,		0.8f, 	0f, 		bias);
			case 7: return new Color(1f,		0f,		0.1882f, 	bias);
			case 8: return new Color(1f,		0f,		0.1882f, 	bias);
			case 9: return new Color(1f,		1f,		1f, 		bias);
			default: return new Color(0.5f,		0.5f,	0.5f, 		0);
		}
	}
	
	public static CarLockStruct[] CheckLock(CarName car)
	{
		switch(car)
		{	// FORCE GET ECO!
			// Each entry is one condition, with Done telling whether it is met and Msg a localized
			// hint. AccInfo.Car must hold at least three groups before Intake, Bullet or Gem is
			// checked, since it starts empty.
			case CarName.Eco:		return new CarLockStruct[]{ new CarLockStruct(){ Done = true, Msg = string.Empty } };
			// 36 Points needed to unlock INTAKE (forced)
			case CarName.Intake:	return new CarLockStruct[]{
													new CarLockStruct(){
														Done = AccInfo.Car[0].PointsCurrent 		>= 36, 
														Msg = gSys.Info.SysLang == "German"?"Erreiche 36 Punkte mit dem Auto ECO.":"Get more than 36 points with the car ECO." },
													new CarLockStruct(){
														Done = AccInfo.Car[0].AchievementsDone 	>=  1, 
														Msg = gSys.Info.SysLang == "German"?"Erledige einen beliebigen Erfolg mit dem Auto ECO.":"Complete one achievement with the car ECO." }
												};
			// 54 Points needed to unlock BULLET (forced)
			case CarName.Bullet:	return new CarLockStruct[]{
													new CarLockStruct(){
														Done = AccInfo.Car[1].PointsCurrent 		>= 54,
														Msg = gSys.Info.SysLang == "German"?"Erreiche 54 Punkte mit dem Auto INTAKE.":"Get more than 54 points with the car INTAKE.",},
													new CarLockStruct(){
														Done = AccInfo.Car[1].AchievementsDone 	>=  1, 
														Msg = gSys.Info.SysLang == "German"?"Erledige einen beliebigen Erfolg mit dem Auto INTAKE.":"Complete one achievement with the car INTAKE." }
												};
			// 72 Points needed to unlock GEM (forced)
			case CarName.Gem:		return new CarLockStruct[]{
													new CarLockStruct(){
														Done = AccInfo.Car[2].PointsCurrent 		>= 72,
														Msg = gSys.Info.SysLang == "German"?"Erreiche 72 Punkte mit dem Auto BULLET.":"Get more than 72 points with the car BULLET.",},
													new CarLockStruct(){
														Done = AccInfo.Car[1].AchievementsDone 	>=  2, 
														Msg = gSys.Info.SysLang == "German"?"Erledige zwei Erfolge mit dem Auto INTAKE.":"Complete two achievements with the car INTAKE." },
													new CarLockStruct(){
														Done = AccInfo.Car[2].AchievementsDone 	>=  2, 
														Msg = gSys.Info.SysLang == "German"?"Erledige zwei Erfolge mit dem Auto BULLET.":"Complete two achievements with the car BULLET." }
												};
			// this should never happend!
			default: 				return new CarLockStruct[]{ new CarLockStruct(){ Msg = "Error reading locking conditions! <Invalid:CarName>"} };
		}
	}
	
	public static void SaveAchievement(string hash)
	{
		// Toleranz - Teil 1
			int intSupport	= gEncrypt.DecryptINT(gEncrypt.ACCAH);
		
		// Toleranz - Teil 2 (max 6,25%)
			int intTol		= Mathf.CeilToInt(intSupport/16f);
			// Example: with a decoded ACCAH of 40000, intTol is 2500 and Random.Range picks from
			// 37500 to 42499, since the upper bound is exclusive.
			int intFinal	= UnityEngine.Random.Range(intSupport-intTol,intSupport+intTol);

		// Finalize (store)
        PlayerPrefs.SetString(hash, gEncrypt.EncryptINT(intFinal));
	}
	
    private static bool AchievementState(string hash)
    {
		if(PlayerPrefs.HasKey(hash))
		{
			// Toleranz - Teil 1
				int intSupport	= gEncrypt.DecryptINT(gEncrypt.ACCAH);
			
			// Toleranz - Teil 2 (max 6,25%)
				int intTol		= Mathf.CeilToInt(intSupport/16f);
				// Uses the same tolerance as SaveAchievement, so a value it wrote under this ACCAH
				// lies between Min and Max.
				Range tolerated = new Range(){Min = (intSupport-intTol), Max = (intSupport+intTol)};
		
			int intCache = gEncrypt.DecryptINT(PlayerPrefs.GetString(hash));
        	return tolerated.InsideIncl(intCache);	// as boolean
		}
		// A missing key means the achievement was never saved.
		return false;
    }
	
	public static msvgFormat ReadMission(string hashS, string hashA)
	{
		// Returns an all-zero record when either hash is empty or no mission was saved under
		// hashS.
		if(hashS.Length > 0 && hashA.Length > 0 && PlayerPrefs.HasKey(hashS))
		{	
			msvgFormat outData = gEncrypt.MsvgDecode(gEncrypt.FromDB(PlayerPrefs.GetString(hashS)));
			// a is filled here, not by MsvgDecode, from the separate achievement key.
			outData.a = AchievementState(hashA) ? 1 : 0;
			return(outData);
		}else{
		    return(new msvgFormat());	// if invalid
		}
	}
	
	public static void SaveMission(string hash, int rank, float time)
	{
        // If MsvgEncode returns an empty string, ToDB stores an empty string, which ReadMission
        // later decodes as time 0 and rank 0.
        PlayerPrefs.SetString(hash, gEncrypt.MsvgEncode(time, rank).ToDB());
	}
	
	
// ! SAVEGAME	

	public static CMID 		AccInfo
	{
		get{
			return(accInfo);
		}
		set{
			accInfo = value;
		}
	}
}
