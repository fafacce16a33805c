using UnityEngine;

// The policy scene: the policy text and an accept button; accepting goes on the way TeaserController routes
[RequireComponent(typeof(UiClickManager))]
public class PolicyControl : MonoBehaviour {
	public UiButton Accept;
	public GUIText Message;
	public string PolicyEN = string.Empty;
	public string PolicyDE = string.Empty;
	UiClickManager cm;
	void Start(){
		cm=GetComponent<UiClickManager>();
		Message.text=gSys.Info.SysLang=="German"&&PolicyDE.Length>0?PolicyDE:PolicyEN;
		Accept.Visible=true;
	}
	void Update(){
		if(cm.Clicked&&Accept.Area.HitTest(cm.releasePixel)){
			PlayerPrefs.SetInt("sys_policy_ok",1);
			Application.LoadLevel(PlayerPrefs.HasKey("sys_tut_ok")?"loader_s":"loader_t");
		}
	}
}
