using UnityEngine;

public class TeaserController : MonoBehaviour {
	public SignData SignFor;
	bool logoUnavailable=false;
	float tStarted;
	WsLogoController wl;

	/// <summary>
	/// Defaults are written only when "sys_fs" is absent, i.e. on the first run.
	/// </summary>
	void Start(){
		//pre-flight, to feed latteles etc
		if(!PlayerPrefs.HasKey("sys_fs")){
			//default stuff
			PlayerPrefs.SetInt("sys_ram",SystemInfo.systemMemorySize<=600?0:1);
			gSys.Settings.MusicMenu=true;//default
			gSys.Settings.MusicGame=true;
			gSys.Settings.RearView=true;
			gSys.Settings.AutoDeturn=false;//important: disable auto detour rescue
			gSys.Settings.LegacyViewSwitch=true;
			gSys.Settings.Steering=0;//by default, set to auto
			// High requires both RamOk and SizeMul above 2, Medium requires RamOk only, and Low
			// covers the rest.
			gSys.Settings.Quality=gSys.Info.RamOk&&gSys.Info.SizeMul>2f?QualityStage.High:(gSys.Info.RamOk?QualityStage.Medium:QualityStage.Low);
			gSys.Settings.sTone=gSys.Settings.Quality==QualityStage.High;

			string k=gEncrypt.ACCAH;
			PlayerPrefs.SetInt("sys_fs",1);
		}
		// Stored as the enum's int value; renumbering SignData changes what gets stored.
		gSys.Info.BackLink=(int)SignFor;//mark store entry
		wl=GetComponent<WsLogoController>();
		if(wl==null)logoUnavailable=true;
		tStarted=Time.time;
	}
	void Update(){
		// Moves on when there is no WsLogoController, when the logo is done, or after 20 s at
		// most.
		if(logoUnavailable||wl.done||(Time.time-tStarted>20)){
			if(policyOk){//skip the second main menu on policy approved
				if(tutorialOk)Application.LoadLevel("loader_s");//second is the only available legacy tutorial mode
				else Application.LoadLevel("loader_t");
			}
			else Application.LoadLevel("policy");//forward to policy if required
		}
	}
	/// <summary>
	/// Only the presence of the key matters, not its value.
	/// </summary>
	bool tutorialOk{
		get{
			return PlayerPrefs.HasKey("sys_tut_ok");
		}
	}
	bool policyOk{
		get{
			return PlayerPrefs.HasKey("sys_policy_ok");
		}
	}
	public enum SignData{
		Unsigned=0,
		GooglePlay=1,
		SlideMe=2
	};
}
