using UnityEngine;
using MissionFormat;

// The loader scenes, behind RTLoader's overlay: "loader_s" and "loader_m" build the progress registry (gReg.AccInfo) from the
// mission files and the saved records, and open the menu; "loader_s", the way in from scene 0 that RESET PROGRESS reloads,
// first clears that progress when the reset was revealed in About (gSys.Info.DoReset), any other build drops the reset;
// "loader_t" opens the tutorial, "loader_w" the world of the chosen theme
public class LoaderControl : MonoBehaviour {
	RTLoader rl;
	string next;
	void Awake(){
		rl=FindObjectOfType<RTLoader>();
		rl.StartUp();
		// The tutorial and world loaders skip the registry; the other loader scenes rebuild it.
		if(Application.loadedLevelName=="loader_t")next="tutorial";
		else if(Application.loadedLevelName=="loader_w")next=gSys.LoadInfo.Theme.ToString();
		else{
			buildRegistry();
			next="menu";
		}
	}
	void Update(){
		// Waits for RTLoader before leaving the scene.
		if(rl.continueAllowed)Application.LoadLevel(next);
	}
	void buildRegistry(){
		CMID acc=new CMID(){Car=new MissionDataGroup[gReg.NumberOfCars]};
		Mission reader=new GameObject("missionReader").AddComponent<Mission>();
		for(int c=0;c<acc.Car.Length;c++){
			// The mission count per car comes from gReg.NativeMissionsAvailable. Each index needs
			// a file Missions/CarC/MissionI, or Resources.Load returns null and the read throws.
			MissionDataGroup car=acc.Car[c]=new MissionDataGroup(){MissionInfo=new MissionInfoData[gReg.NativeMissionsAvailable[c]]};
			for(int i=0;i<car.MissionInfo.Length;i++){
				// A fresh InfoBlock per file, so no value carries over from the previous mission.
				reader.Info=new InfoBlock();
				reader.ReadFromFile(((TextAsset)Resources.Load("Missions/Car"+c+"/Mission"+i)).text);
				// Keys are deleted before the read, so a reset mission reads as having no record.
				if(gSys.Info.DoReset&&Application.loadedLevelName=="loader_s"){//reset asked for in About
					PlayerPrefs.DeleteKey(reader.Info.SvHash);
					PlayerPrefs.DeleteKey(reader.Info.AvHash);
				}
				msvgFormat record=gReg.ReadMission(reader.Info.SvHash,reader.Info.AvHash);
				MissionInfoData info=car.MissionInfo[i]=new MissionInfoData(){associatedTheme=reader.Info.Theme,hasTrailer=reader.Info.includeTrailer,hasTimer=reader.Info.includeExtraTimer,
					hasAchievement=reader.Info.includeAchievement,achievementDone=reader.Info.includeAchievement&&record.a==1,rank=record.r,time=record.t};
				car.AchievementsTotal+=info.hasAchievement?1:0;
				car.AchievementsDone+=info.achievementDone?1:0;
				car.PointsTotal+=9;//ultimate
				car.PointsCurrent+=info.rank;
			}
			acc.AchievementsTotal+=car.AchievementsTotal;
			acc.AchievementsDone+=car.AchievementsDone;
			acc.PointsTotal+=car.PointsTotal;
			acc.PointsCurrent+=car.PointsCurrent;
		}
		// Cleared on every rebuild, so a reset runs at most once and is dropped when another
		// loader builds.
		gSys.Info.DoReset=false;
		Destroy(reader.gameObject);
		gReg.AccInfo=acc;
	}
}
