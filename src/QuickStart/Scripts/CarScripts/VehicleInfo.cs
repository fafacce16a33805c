/*
 * Fills per-vehicle data from a VPVehicleController and sets up wheel level-of-detail swapping.
 * VehicleSharedData.Initialize clamps the rpm limits, reads the gear count and shift time, pairs
 * each axle's left and right colliders with their wheel states, and derives a suspension anchor
 * and axle positions from them. WheelLodData.Initialize counts the wheel transforms that have mesh
 * filters, renderers and caliper renderers, and turns on mesh or material swapping only when every
 * wheel qualifies. Disable clears all of that state again. GearData and two enums hold gear curves
 * and blink and shift modes.
 */
using UnityEngine;
namespace VehicleInfo
{
  // Container class with public variables
  public class VehicleSharedData
  {
    #region Public def
    public bool IsShifting;
    public bool IsRunning;
    public bool IsStalling;
    public bool VeloInReverse;

    public int Gear;
    public int GearsFwdTotal;
    public int Rpm;
    
    public float TorqueCurrent;
    public float VeloKmh;
    public float Velo;
    public float GearChangeTime = 1f;
    public float RpmIdle = 1000f;
    public float RpmMax = 6000f;
    public float RpmPosition;
    public float RpmPositionAbs;
    public float SuspensionBase = .5f;
    public float SuspensionCombinedFront = .5f;
    public float SuspensionCombinedRear = .5f;
    
    public bool RegularWheels;
    
    /// <summary>
    /// Starts as an empty array, so code that reads it before Initialize sees zero wheels instead
    /// of null.
    /// </summary>
    public VehiclePhysics.VehicleBase.WheelState[] Wheels = new VehiclePhysics.VehicleBase.WheelState [0];
    public Range SlipRatio = new Range { Min = .5f, Max = 5 };
    public Range SlipBrakeRatio = new Range { Min = 2.5f, Max = 10 };
    public float SlipFactorCombined;

    public bool Contact;
    public Collider HitCollider;
    public PhysicMaterial HitMaterial;
    public Transform CenterOfMass;
    public Vector3 ScrapeStrength = Vector3.zero;
    public Vector3 ScrapeNormal = Vector3.zero;
    public Vector3 ImpactStrength = Vector3.zero;
    public Vector3 ImpactNormal = Vector3.zero;
    public Vector3 CombinedAxlePosition = Vector3.zero;
    #endregion

    #region Initialize
    // Init Variables after Start
    public void Initialize (VPVehicleController source)
    {
      // The clamps keep RpmIdle at 1 or more and RpmMax at least one above it, so the rpm span is
      // always positive. For example, idle 0 and max 0 become 1 and 2.
      RpmIdle = Mathf.Max (source.engine.idleRpm, 1f);
      RpmMax = Mathf.Max (source.engine.maxRpm, RpmIdle + 1f);
      GearsFwdTotal = source.gearbox.forwardGearRatios.Length; // These values are used for GUI reasons: there is no neutral in this content!
      // The shift time is doubled here, so a manualShiftTime of 0.5 s gives 1 s.
      GearChangeTime = source.gearbox.manualShiftTime * 2f;
      // Falls back to the vehicle's own transform when no center of mass is assigned.
      CenterOfMass = source.centerOfMass ? source.centerOfMass : source.transform;
      
      // Wheel Finder
      Wheels = new VehiclePhysics.VehicleBase.WheelState [source.axles.Length * 2];
      // Each axle fills two slots: the left wheel at index 2i and the right at 2i+1. Axle 1
      // therefore fills slots 2 and 3.
      for (int i = 0, j = source.axles.Length; i < j; i++)
      {       
        // If no entry in wheelState uses this axle's left collider, the slot keeps a fresh default
        // WheelState. Otherwise the first match wins.
        VehiclePhysics.VehicleBase.WheelState left = new VehiclePhysics.VehicleBase.WheelState();
        foreach (VehiclePhysics.VehicleBase.WheelState ws in source.wheelState)
          if (ws.wheelCol == source.axles[i].leftWheel)          
            { left = ws; break; }
        
        Wheels [i + i] = left; // double current value
        
        VehiclePhysics.VehicleBase.WheelState right = new VehiclePhysics.VehicleBase.WheelState();
        foreach (VehiclePhysics.VehicleBase.WheelState ws in source.wheelState)
          if (ws.wheelCol == source.axles[i].rightWheel)
            { right = ws; break; }

        Wheels [i + i + 1] = right; // double current value + 1
         
      }
      
      // Calculate new FactorFront, if regular-type Wheels found
      if (Wheels.Length > 3)
      {
        // More than three wheels means at least two axles. With a single axle, RegularWheels stays
        // false and SuspensionBase keeps its 0.5 default.
        SuspensionBase = Wheels [0].wheelCol.suspensionAnchor;
        RegularWheels = true;
      }
      
      // x is the z of the first axle's left wheel, y is that wheel's height, and z is the z of the
      // last axle's left wheel. Without regular wheels the fixed (1, .25, -1) is used.
      CombinedAxlePosition = RegularWheels ?
                             new Vector3 (source.axles [0].leftWheel.transform.localPosition.z, source.axles [0].leftWheel.transform.localPosition.y, source.axles [source.axles.Length - 1].leftWheel.transform.localPosition.z) :
                             new Vector3 (1, .25f, -1);

    }
    #endregion
  }

  // WHEELS
  // ------------------------------
  [System.Serializable]
  public class WheelLodData
  {
    // Low poly and high poly meshes to be used to ^^
    [Header ("High Meshes")]
    public Mesh ModelLeftHi = null;
    public Mesh ModelRightHi = null;
    public Material MaterialHi = null;
    [Header("Low Meshes")]
    public Mesh ModelLeftLo = null;
    public Mesh ModelRightLo = null;
    [Header ("Optional Low Material")]
    public Material MaterialLo = null;

    // process vars
    [HideInInspector]
    public bool isUsable = false;
    [HideInInspector]
    public bool canLodMesh = false;
    [HideInInspector]
    public bool canLodMaterial = false;
    [HideInInspector]
    public bool hasCaliper = false;
    [HideInInspector]
    public MeshFilter [] LeftWheels;
    [HideInInspector]
    public MeshFilter [] RightWheels;
    [HideInInspector]
    public Renderer [] Calipers;
    [HideInInspector]
    public int Level = -1;

    public void Initialize (VPAxle [] axles)
    {
      int availMeshes = 0;
      int availMaterials = 0;
      int availCalipers = 0;
      // Wheels are counted per side, once for each component found: a mesh filter, a renderer, and
      // a caliper that has its own renderer. Wheels without a transform count for nothing.
      if (axles.Length > 0)
        foreach (VPAxle a in axles)
        {
          // left
          if (a.leftWheel.wheelTransform != null)
          {
            if (a.leftWheel.wheelTransform.GetComponent<MeshFilter> () != null)
              availMeshes++;
            if (a.leftWheel.wheelTransform.renderer != null)
              availMaterials++;
            if (a.leftWheel.caliperTransform != null && a.leftWheel.caliperTransform.renderer != null)
              availCalipers++;
          }
          // right
          if (a.rightWheel.wheelTransform != null)
          {
            if (a.rightWheel.wheelTransform.GetComponent<MeshFilter> () != null)
              availMeshes++;
            if (a.rightWheel.wheelTransform.renderer != null)
              availMaterials++;
            if (a.rightWheel.caliperTransform != null && a.rightWheel.caliperTransform.renderer != null)
              availCalipers++;
          }
        }
      
      // Mesh swapping needs a MeshFilter on every wheel (two per axle, so four for two axles) and
      // all four hi and lo meshes assigned.
      canLodMesh = (availMeshes == axles.Length * 2) && ModelLeftHi != null && ModelRightHi != null && ModelLeftLo != null && ModelRightLo != null;
      if (canLodMesh)
      {
        LeftWheels = new MeshFilter [axles.Length];
        RightWheels = new MeshFilter [axles.Length];
        for (int i = 0, j = axles.Length; i < j; i++)
        {
          LeftWheels [i] = axles [i].leftWheel.wheelTransform.GetComponent<MeshFilter> ();
          RightWheels [i] = axles [i].rightWheel.wheelTransform.GetComponent<MeshFilter> ();
        }
      }

      hasCaliper = (availCalipers == axles.Length * 2);
      if (hasCaliper)
      {
        // availCalipers equals twice the axle count here, so the array holds each axle's left
        // caliper at 2i and its right caliper at 2i+1.
        Calipers = new MeshRenderer [availCalipers];
        for (int i = 0, j = axles.Length; i < j; i++)
        {
          Calipers [i + i] = axles [i].leftWheel.caliperTransform.renderer;         
          Calipers [i + i + 1] = axles [i].rightWheel.caliperTransform.renderer;
        }
      }

      // Material swapping needs a renderer on every wheel and both the hi and lo materials.
      canLodMaterial = (availMaterials == axles.Length * 2) && MaterialHi != null && MaterialLo != null;

      // Calipers alone never make the data usable; mesh or material swapping must be possible.
      isUsable = canLodMesh || canLodMaterial;
      if (!isUsable) Debug.LogWarning ("[WheelLodData]: Lodding completely disabled!");
    }
    
    public void Disable()
    {
      // Resets every flag and replaces the arrays with empty ones instead of null, so loops over
      // them run zero times.
      isUsable = canLodMaterial = canLodMesh = hasCaliper = false;
      LeftWheels = RightWheels = new MeshFilter[0];
      Calipers = new MeshRenderer[0];
      MaterialHi = MaterialLo = null;
      ModelLeftHi = ModelLeftLo = ModelRightHi = ModelRightLo = null;
    }
  }

  // Gears
  // ------------------------------
  [System.Serializable]
  public class GearData
  {
    public AnimationCurve accelCurve = new AnimationCurve ();
    public float shiftDownRpm;
    public float shiftUpRpm;
  }
  
  public enum BlinkModes { Off = 0, Left, Right, Hazard }

  public enum AutoShiftModes { Drive, Reverse, Park }
}
