using UnityEngine;
using System.Collections;

/// <summary>
/// At Start, copies its serialized view settings into the scene's VehicleCamera and removes itself
/// if there is none.
/// </summary>
public class VehicleCameraSetup : MonoBehaviour
{
  public VehicleCamera.DefaultViewData DefaultSetting; // They are no class types => hideInspector @ L36 VehicleCamera.cs at the moment
  public VehicleCamera.DefaultViewData TrailerFwdSetting;
  public VehicleCamera.DefaultViewData TrailerRvsSetting;
  public VehicleCamera.NearViewData NearSetting; // ClassType Bug for Unity v3.5 => type no more available
  public VehicleCamera.TopViewData TopSetting;
  public VehicleCamera.ClipValueData ClipView;

  VehicleCamera vehicleCamera; // VehicleCamera include Scripts

  void Start()
  {
    // Copy this data (serialized) exchange with VehicleBase cam data
    vehicleCamera = FindObjectOfType(typeof(VehicleCamera)) as VehicleCamera;
    if (vehicleCamera)
    {
      vehicleCamera.DefaultView = DefaultSetting;
      vehicleCamera.NearView = NearSetting;
      vehicleCamera.TopView = TopSetting;
      vehicleCamera.ClippingValues = ClipView;
      vehicleCamera.TrailerViewFwd = TrailerFwdSetting;
      vehicleCamera.TrailerViewRvs = TrailerRvsSetting;
      // Transfer also Tractor transform objects
      vehicleCamera.DefaultView.target = transform.FindChild("camDefault");
      vehicleCamera.NearView.bonnetPos = transform.FindChild("camFront");
      vehicleCamera.NearView.bootPos = transform.FindChild("camRear");
      vehicleCamera.TopView.target = transform.FindChild("camTop") ? transform.FindChild("camTop") : vehicleCamera.DefaultView.target; // When no camTop was found use DefaultTransform as TopViewTransform
      
      // Kept off until superCorrection restores it from the settings.
      vehicleCamera.automaticReverse = false;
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

  /// <summary>
  /// Waits each frame until the vehicle has moved more than neutralize from its start or
  /// zoneCurrentId reaches 1. It then releases the static view, re-enables camera turning and rear
  /// view, and removes this component, so it runs once.
  /// </summary>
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
    vehicleCamera.StaticView.release = true;
    GetComponent<VehicleCOM>().allowCamTurn = true;
    vehicleCamera.automaticReverse = gSys.Settings.RearView;



    Destroy(this);

  }

}
