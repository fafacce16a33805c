using UnityEngine;
using VehicleInfo;
using System;

/// <summary>
/// Follows DefaultView.target in LateUpdate, so it runs after the vehicle has moved this frame.
/// Nothing happens while that target is null.
/// </summary>
public class VehicleCamera : MonoBehaviour
{

  // PUBIC VARs ################################################################################
  public ViewModes ViewMode = ViewModes.Default;

  [HideInInspector]
  public DefaultViewData DefaultView;
  [HideInInspector]
  public DefaultViewData TrailerView;
  [HideInInspector]
  public DefaultViewData TrailerViewFwd;
  [HideInInspector]
  public DefaultViewData TrailerViewRvs;
  [HideInInspector]
  public TopViewData TopView;
  [HideInInspector]
  public NearViewData NearView;
  public ClipValueData ClippingValues;
  [HideInInspector]
  public StaticViewData StaticView;
  [HideInInspector]
  public float x; // For rotation caused by accelerating towards the back
  [HideInInspector]
  public float y; // For rotation caused by turning left and right
  [HideInInspector]
  public Transform myTransform;
  [HideInInspector]
  public Transform myStaticTransform;
  [HideInInspector]
  public float kmh = 0; // related to climbing motion and Shaky Cam
  [HideInInspector]
  public bool reverse = false;
  [HideInInspector]
  public bool automaticReverse = false;
  [HideInInspector]
  public bool autoDeturn = false;
  bool setYaw = false;
  bool trailerActive = false;

  [System.Serializable]
  public class DefaultViewData
  {
    [HideInInspector]
    public Transform target; // Default target of the player vehicle / vehicle combination

    public float Distance = 6f;
    public float Height = 1.6f;
    public float Pitch = -1.65f;
    public float Fov = 35f;
  }
  [System.Serializable]
  public class TopViewData
  {
    [HideInInspector]
    public Transform target;
    [HideInInspector]
    public Transform targetTrailer;
    public float Offset = -0.5f;
    public float Height = 8f;
    public float Fov = 50f;
  }
  [System.Serializable]
  public class NearViewData
  {
    [HideInInspector]
    public Transform bonnetPos;    // Position in front of tractor
    [HideInInspector]
    public Transform bootPos;    // Position behind trailer
    public float Fov = 35f;
  }
  [System.Serializable]
  public class ClipValueData
  {
    // RayCast Collision info container
    public RaycastHit detector;
    public bool enable = true;
    public float range = 8f;
    // Values
    public float Distance = 3.15f;
    public float Height = 2.7f;
    public float Pitch = -5f;
    public float Fov = 10f;
  }

  [System.Serializable]
  public class StaticViewData
  {
    [HideInInspector]
    public bool release = false; // check when occlusion is complete
    public float Fov = 35f;
    [HideInInspector]
    public Vector3 camPos = Vector3.up;
    [HideInInspector]
    public Vector3 target = Vector3.zero;
  }

  // PRIVATE VARs ##############################################################################
  public float distance;
  public float height;
  public float pitchAngle;
  // Point of View
  public float yawAngle = 0;
  public float fov;
  // For collision
  Transform myRayTransform;
  public LayerMask DeflectTo;
  float nearFac = 0; // amount to smooth DisstanceFromWall
  // Rotation
  float rotationDamping = 4.5f;
  float currentYawRotationAngle;
  float wantedYawRotationAngle;
  float currentHeight;                    // CUSTOMIZED
  float wantedHeight;                     // CUSTOMIZED
  float heightDamping = 2.0f;
  Quaternion rotation = Quaternion.identity;
  // BehindCar ShakyCam
  [HideInInspector]
  public wsFlareCar[] allCarFlares;
  // Camera view change help function
  ViewModes viewModeLast = ViewModes.Unknown;
  GamePlayControl gpc;

  // INITIALIZATION ############################################################################
  void Start()
  {
    gpc = FindObjectOfType<GamePlayControl>();

    myTransform = transform;
    myStaticTransform = transform;
    myRayTransform = new GameObject("camRayPoint").transform;
    camera.nearClipPlane = 1f;
    camera.farClipPlane = 450f;

    autoDeturn = gSys.Settings.AutoDeturn;
    automaticReverse = gSys.Settings.RearView;
    setYaw = reverse;
    // These starting values only matter outside Default view. In Default view, section (3) of
    // LateUpdate rewrites distance, height, pitch and fov every frame.
    distance = DefaultView.Distance;
    height = DefaultView.Height;
    pitchAngle = DefaultView.Pitch;
    fov = DefaultView.Fov;
  }

  // SCRIPTS ###################################################################################
  void LateUpdate()
  {
    // Basic checking, if *player* veh exist
    if (DefaultView.target != null)
    {
      // (1) CHANGE BASIC VALUES [only once when view mode was changed] ######
      if (ViewMode != viewModeLast)
      {
        // Runs once per view change. AutoTop and Unknown have no case and keep the previous fov.
        switch (ViewMode)
        {
          case ViewModes.Default:
            fov = DefaultView.Fov;
            break;
          // Has to be adjusted in RayCasting Part!
          case ViewModes.Near:
            fov = NearView.Fov;
            break;
          case ViewModes.Top:
            fov = TopView.Fov;
            break;
          case ViewModes.Static:
            fov = DefaultView.Fov; // Should be the same like normal view
            break;
        }

        // Turn on/off the valid ShakyCam Flares
        if (allCarFlares.Length > 0)
        {
          foreach (wsFlareCar carFlare in allCarFlares)
          {
            // Whether we want it or NOT!
            carFlare.ForceOff = (ViewMode == ViewModes.Top) || (ViewMode == ViewModes.Near);
          }
        }

        // reset effect done by reverse setting
        if (reverse && !automaticReverse)
          yawAngle = 0;

        // Finish view change task and save last view
        viewModeLast = ViewMode;
      }

      // SWITCH THROUGH VIEWMODES #############################################
      switch (ViewMode)
      {
        // (2A) DEFAULT VIEW ##################################################
        case ViewModes.Default:

          // If automatic change is set, cam pos and yaw change with reverse setting
          if (automaticReverse && reverse != setYaw)
          {
            if (reverse)
              yawAngle = 180f;
            else
              yawAngle = 0;
            setYaw = reverse;
          }

          // If automatic detour on close to target
          if (autoDeturn && deturnNow)
          {
            yawAngle = 0;
            // The automatic block runs first, so while deturnNow holds the yaw ends at 0. Once it
            // stops holding, the mismatch makes that block restore the reverse-based yaw on the
            // next frame.
            setYaw = !reverse;  // differ to reverse just one time
          }

          // Standardize yawangle (short version of function)
          if (yawAngle >= 180f)
            yawAngle -= 360f;
          else if (yawAngle <= -180f)
            yawAngle += 360f;

          // Calculate the current rotation angles and substitute w/ smooth value
          wantedYawRotationAngle = DefaultView.target.eulerAngles.y + yawAngle;
          currentYawRotationAngle = myTransform.eulerAngles.y;

          // Calculate the current height and substitute w/ smooth value
          wantedHeight = DefaultView.target.position.y + height;
          currentHeight = myTransform.position.y;

          // use some damping
          currentYawRotationAngle = Mathf.LerpAngle(currentYawRotationAngle, wantedYawRotationAngle, rotationDamping * Time.deltaTime);
          currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

          // Convert the angle into a rotation
          rotation = Quaternion.Euler(0f, currentYawRotationAngle, 0f);

          // Set the position of the camera on the x-z plane to:
          // distance meters behind the player
          myTransform.position = DefaultView.target.position;
          // The x-z offset comes from the damped yaw; the y value is replaced by the damped height
          // on the next line.
          myTransform.position -= rotation * Vector3.forward * distance;
          // CUSTOMIZED: Lookat target with some pitch angle
          myTransform.position = new Vector3(myTransform.position.x, currentHeight, myTransform.position.z);
          // pitchAngle shifts the look point vertically. With defaults, 1.6 + (-1.65) aims 0.05
          // below the target.
          myTransform.LookAt(new Vector3(DefaultView.target.position.x, DefaultView.target.position.y + height + pitchAngle, DefaultView.target.position.z)); // NEW LOOKAT WITH OFFSET TO TARGET POS

          break;

        // (2B) TOP VIEW ######################################################
        case ViewModes.Top:
          // Only the height is smoothed (rate 3); x-z follows the target exactly.
          float topHeight = Mathf.Lerp(myTransform.position.y, TopView.target.position.y + TopView.Height, Time.deltaTime * 3f);
          // The trailer is followed only while reversing; targetTrailer is non-null whenever
          // trailerActive is true.
          if (trailerActive && reverse)
          {
            myTransform.position = new Vector3(TopView.targetTrailer.position.x, topHeight, TopView.targetTrailer.position.z) + (TopView.targetTrailer.forward * TopView.Offset);
            myTransform.rotation = Quaternion.Euler(88f, TopView.targetTrailer.rotation.eulerAngles.y, 0f);
          }
          else
          {
            myTransform.position = new Vector3(TopView.target.position.x, topHeight, TopView.target.position.z) + (TopView.target.forward * TopView.Offset);
            myTransform.rotation = Quaternion.Euler(88f, TopView.target.rotation.eulerAngles.y, 0f);
          }
          break;

        // (2C) NEAR VIEW #####################################################
        case ViewModes.Near:
          myTransform.position = reverse ? NearView.bootPos.position : NearView.bonnetPos.position;
          // Turning catches up faster with speed: at 20 km/h the factor is 1 and the rotation
          // snaps; when stopped at 60 fps it is 0.2.
          myTransform.rotation = Quaternion.Lerp(myTransform.rotation, reverse ? NearView.bootPos.rotation :
                                        NearView.bonnetPos.rotation, Mathf.Max(kmh * 0.05f, Time.deltaTime * 12f));
          break;

        // (2D) STATIC VIEW ###################################################
        case ViewModes.Static:
          if (!StaticView.release)
          {
            myTransform.position = StaticView.camPos;
            myTransform.LookAt(StaticView.target);
          }
          else
          {
            // After release the view returns to Default. viewModeLast still holds Static, so next
            // frame's change block resets fov.
            ViewMode = ViewModes.Default;
          }
          break;
      }

      // Collision avoidance only in DefaultView (3) ############################################
      if (ClippingValues.enable && ViewMode == ViewModes.Default)
        this.avoidClip();
      else if (ViewMode == ViewModes.Default)
      {
        if (trailerActive)
          trailerViewCorrection();
        DefaultViewData view = trailerActive ? TrailerView : DefaultView;
        distance = view.Distance;
        height = view.Height;
        pitchAngle = view.Pitch;
        fov = view.Fov;
      }

      // Adjust FOV ###########################################################
      if (camera.fieldOfView != fov)
        applyFov();
    }
  }

  // (3) Collision avoidance for Default View only
  void avoidClip()
  {
    // NEW APPROACH: Set ray tranform, align with DefaultView
    myRayTransform.position = DefaultView.target.position + Vector3.up;
    // Only the camera's yaw is used, so the ray runs horizontally backwards from one unit above
    // the target.
    myRayTransform.rotation = Quaternion.AngleAxis(myTransform.rotation.eulerAngles.y, Vector3.up);

    // Check for collision
    if (Physics.Raycast(myRayTransform.position, myRayTransform.TransformDirection(Vector3.back), out ClippingValues.detector, ClippingValues.range, DeflectTo))
    {
      // Closer hits give a larger factor. With range 8 and a hit at 2, nearFac = 0.75 and the
      // default distance becomes 6 - 3.15 × 0.75 ≈ 3.64.
      nearFac = 1f - Mathf.Min(ClippingValues.detector.distance, ClippingValues.range) / ClippingValues.range;
    }
    else // slowly correct the values back to default
      if (nearFac > 0)
        nearFac -= 0.1f;

    // No negative values allowed, please
    nearFac = Mathf.Clamp01(nearFac);

    // Change values related to DefaultView
    if (!trailerActive)
    {
      distance = DefaultView.Distance - ClippingValues.Distance * nearFac;
      height = DefaultView.Height + ClippingValues.Height * nearFac;
      pitchAngle = DefaultView.Pitch + ClippingValues.Pitch * nearFac;
      fov = DefaultView.Fov + ClippingValues.Fov * nearFac;
    }
    else
    {
      trailerViewCorrection();
      distance = TrailerView.Distance - ClippingValues.Distance * nearFac;
      height = TrailerView.Height + ClippingValues.Height * nearFac;
      pitchAngle = TrailerView.Pitch + ClippingValues.Pitch * nearFac;
      fov = TrailerView.Fov + ClippingValues.Fov * nearFac;
    }
  }

  /// <summary>
  /// Blends the trailer view between its forward and reverse settings by |yaw| / 180. Yaw ±90 gives
  /// the midpoint; Fov is not blended.
  /// </summary>
  void trailerViewCorrection()
  {
    if (yawAngle >= 0)
    {
      float interpolate = yawAngle / 180f;
      TrailerView.Distance = Mathf.Lerp(TrailerViewFwd.Distance, TrailerViewRvs.Distance, interpolate);
      TrailerView.Height = Mathf.Lerp(TrailerViewFwd.Height, TrailerViewRvs.Height, interpolate);
      TrailerView.Pitch = Mathf.Lerp(TrailerViewFwd.Pitch, TrailerViewRvs.Pitch, interpolate);
    }
    else
    {
      float interpolate = yawAngle / -180f;
      TrailerView.Distance = Mathf.Lerp(TrailerViewFwd.Distance, TrailerViewRvs.Distance, interpolate);
      TrailerView.Height = Mathf.Lerp(TrailerViewFwd.Height, TrailerViewRvs.Height, interpolate);
      TrailerView.Pitch = Mathf.Lerp(TrailerViewFwd.Pitch, TrailerViewRvs.Pitch, interpolate);
    }

  }

  // (4) Return when yawangle should deturn automatically
  bool deturnNow
  {
    get {
      // Turns back only when looking more than 120° away, in an active zone that is not DriveThru,
      // and not a trailer-only zone unless it is Pickup. The mission must also be unfinished, with
      // the player within 3.5 of the zone.
      return Mathf.Abs(yawAngle) > 120 && gpc.zoneActive && gpc.zoneActive.Type != ZoneTypes.DriveThru && (!gpc.zoneActive.TrailerOnly || gpc.zoneActive.Type == ZoneTypes.Pickup) && // first restrict all this
             !gpc.missionDone && gpc.playerZoneDistance < 3.5f;
    }
  }

  // (5) Apply FieldOfView
  void applyFov()
  {
    // Snaps once within 0.05; otherwise the exponential approach at rate 2 would never reach fov
    // exactly.
    if ((fov < camera.fieldOfView && camera.fieldOfView - 0.05f <= fov) || (fov > camera.fieldOfView && camera.fieldOfView + 0.05f >= fov))
      camera.fieldOfView = fov;
    else
      camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, fov, Time.deltaTime * 2f);
  }

  // METHODS ###################################################################################
  public void SetViewData(Transform target)
  {
    // A null target leaves trailer mode, and the top view goes back to the tractor.
    trailerActive = target != null;
    TopView.targetTrailer = target;
  }
  public void SetStaticView(Vector3 camPos, Vector3 targetPos)
  {
    StaticView.camPos = camPos;
    StaticView.target = targetPos;
    // Stays static until StaticView.release is set true.
    ViewMode = ViewModes.Static;
  }

  // MAKE THE POSSIBLE VIEW-MODES AVIALABLE #####################################################
  public enum ViewModes
  {
    Default,
    Near,
    Top,
    AutoTop,
    Static,
    Unknown
  }

}
