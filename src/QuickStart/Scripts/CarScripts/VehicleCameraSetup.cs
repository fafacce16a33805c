using UnityEngine;
using System.Collections;

public class VehicleCameraSetup : MonoBehaviour
{
  public VehicleCamera.DefaultViewData DefaultSetting; // They are no class types => hideInspector @ L36 VehicleCamera.cs at the moment
  public VehicleCamera.DefaultViewData TrailerFwdSetting;
  public VehicleCamera.DefaultViewData TrailerRvsSetting;
  public VehicleCamera.NearViewData NearSetting; // ClassType Bug for Unity v3.5 => type no more available
  public VehicleCamera.TopViewData TopSetting;
  public VehicleCamera.ClipValueData ClipView;

  VehicleCamera cc; // VehicleCamera include Scripts

  void Start()
  {
    // Copy this data (serialized) exchange with VehicleBase cam data
    cc = FindObjectOfType(typeof(VehicleCamera)) as VehicleCamera;
    if (cc)
    {
      cc.DefaultView = DefaultSetting;
      cc.NearView = NearSetting;
      cc.TopView = TopSetting;
      cc.ClippingValues = ClipView;
      cc.TrailerViewFwd = TrailerFwdSetting;
      cc.TrailerViewRvs = TrailerRvsSetting;
      // Transfer also Tractor transform objects
      cc.DefaultView.target = transform.FindChild("camDefault");
      cc.NearView.bonnetPos = transform.FindChild("camFront");
      cc.NearView.bootPos = transform.FindChild("camRear");
      cc.TopView.target = transform.FindChild("camTop") ? transform.FindChild("camTop") : cc.DefaultView.target; // When no camTop was found use DefaultTransform as TopViewTransform
      
      cc.automaticReverse = false;
    }
    else
    {
      Destroy(this);
      return;
    }
  }

  public void StartCorrection (float neutralize)
  {

    StartCoroutine (superCorrection (neutralize));
    
  }

  IEnumerator superCorrection(float neutralize)
  {
    
    float dist = 0;
    Vector3 initPos = transform.position;
    GamePlayControl gp = FindObjectOfType<GamePlayControl>();

    while (dist <= neutralize && gp.zoneCurrentId < 1)
    {
      dist = Vector3.Distance(initPos, transform.position);
      yield return new WaitForEndOfFrame();
    }

    // Return Values to VehicleBase Cam Settings
    cc.StaticView.release = true;
    GetComponent<VehicleCOM>().allowCamTurn = true;
    cc.automaticReverse = gSys.Settings.RearView;



    Destroy(this);

  }

}
