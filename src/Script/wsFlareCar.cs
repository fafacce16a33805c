using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A flare plane that copies the camera's rotation and fades by the yaw difference between itself
/// and a reference pointing opposite the lens.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class wsFlareCar : MonoBehaviour
{
    public enum DeltaScaleTypes : int
    {
        None = 0,
        Width = 1,
        Height = 2,
        Both = 3,
        Setup = 4
    }

    /// <summary>
    /// Tint color to show on lens
    /// </summary>
    public Color color = Color.white;

    /// <summary>
    /// Can use material instance to render
    /// </summary>
    public bool MakeInstance = true;

    /// <summary>
    /// Forces flare on no matter angle rules
    /// </summary>
    public bool ForceOn = false;

    /// <summary>
    /// The fade speed of flare alpha
    /// </summary>
    public float TransitionSpeed = 2f;

    /// <summary>
    /// Angle to start fading flare off
    /// </summary>
    public int HardAngle = 45;

    /// <summary>
    /// Max flare disabled angle
    /// </summary>
    public int FadeAngle = 65;

    /// <summary>
    /// Delta scales the flare renderer dimensions based on given angles
    /// </summary>
    public DeltaScaleTypes UsingDeltaScale = DeltaScaleTypes.None;

    /// <summary>
    /// The transformed end width of the scaled flare plane with angle
    /// </summary>
    public float ScaleW;

    /// <summary>
    /// The transformed end height of the scaled flare plane with angle
    /// </summary>
    public float ScaleH;

    //ranges
    private Range ScaleWidthRange;
    private Range ScaleHeightRange;

    [HideInInspector]
    public bool doEnable;

    [HideInInspector]
    public bool ForceOff;

    private float finalInt, currentInt;

    private Transform viewer;
    private Transform refPoint;
    private Material material;
    private bool usingAdvancedAngle;
    private int angleRange;

    void Awake()
    {
        // The random suffix only varies the name; it can range from 0 to 1998 and is not
        // guaranteed unique.
        refPoint = new GameObject("refPoint" + (Random.Range(0, 1000) + Random.Range(0, 1000))).transform;

        //holds the lens rotation to check if car is facing opposite to it
        refPoint.transform.parent = transform;
        refPoint.localPosition = Vector3.zero;
        // Rotated 180° to face away from the lens. Moving it afterwards to this object's parent
        // keeps its world pose, so it does not follow the camera-facing rotation that Update
        // applies here.
        refPoint.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        refPoint.localScale = Vector3.one;

        //release creates an unscaled transform
        refPoint.transform.parent = transform.parent;

        // Example: HardAngle 45 and FadeAngle 65 give a range of 20, so a 55° difference gives
        // angleInt 0.5.
        angleRange = FadeAngle - HardAngle;
        usingAdvancedAngle = angleRange > 0;

        if (angleRange < 0)
            Debug.LogWarning(
                "[wsFlareCar(" + refPoint.name +
                ")]: HardAngle can not be greater than FadeAngle! Forcing advanced angle computing OFF. (Make HardAngle equal to FadeAngle to compute allowed luminace between 1(=facing) to 0(>hardAngle) | OR | Make FadeAngle greater than HardAngle to compute allowed lumiance between 1(<hardAngle) to 0(>fadeAngle))");

        // The scale moves from the initial scale (angleInt 0) to ScaleW/ScaleH (angleInt 1).
        ScaleWidthRange = new Range() { Min = transform.localScale.x, Max = ScaleW };
        ScaleHeightRange = new Range() { Min = transform.localScale.y, Max = ScaleH };

        doEnable = ForceOn; //semantic improvement

        lookForCam();
    }

    void lookForCam()
    {
        if (FindObjectOfType<Camera>())
            viewer = FindObjectOfType<Camera>().transform;
    }

    void Start()
    {
        // MakeInstance uses a per-object copy; otherwise tint changes affect every renderer
        // sharing the material. The flare starts fully clear.
        material = MakeInstance ? renderer.material : renderer.sharedMaterial;
        material.SetColor("_TintColor", Color.clear);
    }

    void Update()
    {
        if (viewer)
        {
            transform.rotation = Quaternion.Euler(viewer.eulerAngles.x,
                viewer.eulerAngles.y, viewer.eulerAngles.z);

            //calculates how much alpha/brightes
            if (!ForceOff)
            {
                // Eases toward 1 or 0. A TransitionSpeed of zero or less switches instantly.
                if (TransitionSpeed > 0) currentInt = Mathf.Lerp(currentInt, doEnable ? 1 : 0, Time.deltaTime*TransitionSpeed);
                else currentInt = (doEnable ? 1 : 0);

                // Example: currentInt 1 and angleInt 0.5 give 0.5. The result can go negative.
                finalInt = currentInt - angleInt; //calculates alpha radius
            }
            else
                finalInt = 0;

            // Hidden whenever the result is zero or negative, so negative values never reach the
            // tint.
            renderer.enabled = finalInt > 0;

            if (renderer.enabled)
            {
                // Brightness is carried by the RGB channels scaled by finalInt, with alpha kept at
                // 0.
                material.SetColor("_TintColor", new Color(color.r*finalInt, color.g*finalInt, color.b*finalInt, 0));

                switch (UsingDeltaScale)
                {
                    case DeltaScaleTypes.Width:
                        transform.localScale = new Vector3(ScaleWidthRange.GetRangeValue(angleInt), transform.localScale.y, 1);
                        break;
                    case DeltaScaleTypes.Height:
                        transform.localScale = new Vector3(transform.localScale.x, ScaleHeightRange.GetRangeValue(angleInt), 1);
                        break;
                    case DeltaScaleTypes.Both:
                        transform.localScale = new Vector3(ScaleWidthRange.GetRangeValue(angleInt),
                            ScaleHeightRange.GetRangeValue(angleInt), 1);
                        break;
                    case DeltaScaleTypes.Setup:
                        // Reads ScaleW and ScaleH every frame so inspector edits show live. Min
                        // stays at the scale captured in Awake.
                        ScaleWidthRange = new Range() {Min = ScaleWidthRange.Min, Max = ScaleW};
                        ScaleHeightRange = new Range() { Min = ScaleHeightRange.Min, Max = ScaleH };

                        transform.localScale = new Vector3(ScaleWidthRange.GetRangeValue(angleInt),
                            ScaleHeightRange.GetRangeValue(angleInt), 1);
                        break;
                }
            }
        }
        else
            lookForCam();
    }

    /// <summary>
    /// 0 when the flare faces opposite the lens, rising to 1 at the limit angle. Only yaw is
    /// compared.
    /// </summary>
    float angleInt
    {
        get
        {
            // Simple mode: HardAngle 45 with a 30° difference gives about 0.67.
            if (!usingAdvancedAngle)
                return Mathf.Clamp01(Mathf.Abs(Mathf.DeltaAngle(refPoint.rotation.eulerAngles.y,
                    transform.rotation.eulerAngles.y))/HardAngle);
            return Mathf.Clamp01((Mathf.Abs(Mathf.DeltaAngle(refPoint.rotation.eulerAngles.y,
                transform.rotation.eulerAngles.y)) - HardAngle)/angleRange);
        }
    }
}
