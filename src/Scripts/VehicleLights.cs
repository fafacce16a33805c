/*
 * Drives a vehicle's light meshes and a ground shadow decal from state read through the VehicleCOM
 * component. Start prepares each light group once, removing headlight and dual-light objects that
 * the chosen mode or the wiring leaves unused. Update then sets every light each frame from
 * headlight mode, brake input, gear and blink mode. Shared lights read the brake light's state, so
 * the brake light must be switched before them. FixedUpdate waits until a decal and a centre of
 * mass exist, then keeps the decal on the ground under the car.
 */
using UnityEngine;

[RequireComponent(typeof(VehicleCOM)), RequireComponent(typeof(VehicleInput))]
public class VehicleLights : MonoBehaviour {

    /// <summary>
    /// Fixed modes are settled in Start and never follow the switch again. FixedByAngle ties the
    /// headlight to the camera yaw, except when the camera is in the Static view.
    /// </summary>
    public enum HeadlightModes { FixedDefaultOff, FixedDefaultOn, FixedByAngle, SwitchableDefaultOn, SwitchableDefaultOff };
    public HeadlightModes HeadlightMode = HeadlightModes.SwitchableDefaultOff;
    /// <summary>
    /// Yaw limit in degrees for FixedByAngle. With 80, a yaw of 95 or -85 turns the headlight on
    /// and a yaw of 30 turns it off.
    /// </summary>
    public int HeadlightFixedAngle = 80;

    [System.Serializable]
    public class SingleLightData {

        public MeshRenderer LightMesh = null;
        [HideInInspector]
        public wsFlareCar[] Glow;

        public bool enabled { get; private set; }
        public bool canGlow { get; private set; }
        public bool stateCurrent { get; private set; }

        /// <summary>
        /// Does nothing when the mesh is missing or the renderer already matches, so calling it
        /// every frame is cheap. stateCurrent records the last state that was applied.
        /// </summary>
        public void Switch(bool stateWanted)
        {
            if (enabled && LightMesh.renderer.enabled != stateWanted)
            {
                LightMesh.enabled =
                    stateCurrent = stateWanted;
                if (canGlow)
                    foreach (wsFlareCar _glow in Glow)
                        _glow.doEnable = stateWanted;
            }
        }
        /// <summary>
        /// Hides the mesh so every light starts off. Glow is only filled when flare children exist,
        /// and canGlow guards its use in Switch.
        /// </summary>
        public void Initialize()
        {
            enabled = LightMesh != null;
            if (enabled)
            {
                wsFlareCar[] _glows = LightMesh.GetComponentsInChildren<wsFlareCar>();

                LightMesh.renderer.enabled = false;
                canGlow = _glows.Length > 0;

                if (canGlow)
                    Glow = _glows;
            }
        }
        /// <summary>
        /// Destroys the flare children and the mesh object. It clears the flags so Switch and
        /// Update skip this light from then on.
        /// </summary>
        public void Clear()
        {
            if (LightMesh)
            {
                wsFlareCar[] _glows = LightMesh.GetComponentsInChildren<wsFlareCar>();
                if (_glows.Length > 0)
                    foreach (wsFlareCar _glow in _glows)
                        Destroy(_glow.gameObject);

                enabled = canGlow = false;

                Debug.Log("[VehicleLights]: '" + LightMesh.name + "' and it's glowing was removed.");
                Destroy(LightMesh.gameObject);
            }
        }

    }

    [System.Serializable]
    public class DualLightData {

        public SingleLightData Left;
        public SingleLightData Right;

        /// <summary>
        /// A pair must have both sides or neither. If only one side is set, both sides are removed
        /// and an error is logged.
        /// </summary>
        public void Initialize()
        {
            Left.Initialize();
            Right.Initialize();

            if ((!Left.enabled && Right.enabled) || (Left.enabled && !Right.enabled))
            {
                Left.Clear();
                Right.Clear();
                Debug.LogError("[VehicleLights]: Missing left or light input.");
            }

        }
        /// <summary>
        /// side &lt; 0 switches only the left light, side &gt; 0 only the right, and 0 switches
        /// both.
        /// </summary>
        public void Switch(bool state, int side)
        {
            if (side < 0) Left.Switch(state);
            else if (side > 0) Right.Switch(state);
            else
            {
                Left.Switch(state);
                Right.Switch(state);
            }
        }
    }

    [System.Serializable]
    public class ShadowData {

        public MeshRenderer Decal;

        [HideInInspector]
        public RaycastHit rHit;
        [HideInInspector]
        public bool enabled;
        [HideInInspector]
        public bool state;
        /// <summary>
        /// Height added above the ground hit before the decal's height is clamped.
        /// </summary>
        public float Depth = 0.05f;

    }

    public SingleLightData
        Headlight,
        BrakeLight,
        ReverseLight;

    public DualLightData
        Blinker,
        Shared;

    public ShadowData Shadow;

    private VehicleCOM com;

    /// <summary>
    /// FixedDefaultOn lights the headlight once and sets com.switchHeadlight to match. Update has
    /// no case for that mode, so the light stays on.
    /// </summary>
    void Start()
    {
        com = GetComponent<VehicleCOM>();

        switch (HeadlightMode)
        {
            case HeadlightModes.FixedDefaultOn:
                Headlight.Initialize();
                Headlight.Switch(true);
                com.switchHeadlight = true;
                break;
            case HeadlightModes.FixedDefaultOff:
                Headlight.Clear();
                break;
            default:
                Headlight.Initialize();
                break;
        }

        BrakeLight.Initialize();
        ReverseLight.Initialize();
        Blinker.Initialize();
        Shared.Initialize();
    }

    /// <summary>
    /// The brake light turns on when brake input is above 0.6, and the reverse light when the gear
    /// is negative.
    /// </summary>
    void Update()
    {
        //  headlight
        if (Headlight.enabled)
            switch (HeadlightMode)
            {
                case HeadlightModes.SwitchableDefaultOn:
                case HeadlightModes.SwitchableDefaultOff:
                    Headlight.Switch(com.switchHeadlight);
                    break;
                case HeadlightModes.FixedByAngle:
                    if (com.vCamera.ViewMode != VehicleCamera.ViewModes.Static)
                        Headlight.Switch(com.vCamera.yawAngle > HeadlightFixedAngle || com.vCamera.yawAngle < -HeadlightFixedAngle);
                    else Headlight.Switch(com.switchHeadlight);
                    break;
            }

        //  brake
        BrakeLight.Switch(com.vInput.Brake > 0.6f);

        //  reverse
        ReverseLight.Switch(com.Data.Gear < 0);
        
        //  blinker
        switch (com.BlinkMode)
        {
            // For a single-side blink, only the named side is switched, so the other side keeps
            // its last state.
            case VehicleInfo.BlinkModes.Left:
                Blinker.Left.Switch(com.BlinkerSwapper);
                break;
            case VehicleInfo.BlinkModes.Right:
                Blinker.Right.Switch(com.BlinkerSwapper);
                break;
            case VehicleInfo.BlinkModes.Hazard:
                Blinker.Switch(com.BlinkerSwapper, 0);
                break;
            default:
                Blinker.Switch(false, 0);
                break;
        }

        // shared
        if (Shared.Left.enabled && Shared.Right.enabled)
        {
            // Shared lights act as brake lights. The side that matches the blink mode flashes
            // instead, and both sides flash for hazard.
            switch (com.BlinkMode)
            {
                case VehicleInfo.BlinkModes.Left:
                    Shared.Left.Switch(com.BlinkerSwapper);
                    Shared.Right.Switch(BrakeLight.stateCurrent);
                    break;
                case VehicleInfo.BlinkModes.Right:
                    Shared.Left.Switch(BrakeLight.stateCurrent);
                    Shared.Right.Switch(com.BlinkerSwapper);
                    break;
                case VehicleInfo.BlinkModes.Hazard:
                    Shared.Switch(com.BlinkerSwapper, 0);
                    break;
                default:
                    Shared.Switch(BrakeLight.stateCurrent, 0);
                    break;
            }
        }
    }

    /// <summary>
    /// Shadow.enabled latches to true once the decal and the centre of mass are both set. Until
    /// then, no raycast is made.
    /// </summary>
    void FixedUpdate()
    {
        if (Shadow.enabled)
            computeShadow();
        else Shadow.enabled = Shadow.Decal && com.Data.CenterOfMass;
    }

    private void computeShadow()
    {
        if (Physics.Raycast(com.Data.CenterOfMass.position, Vector3.down, out Shadow.rHit, 20))
        {
            Vector3 _carPos = transform.position;
            // The decal keeps the car's x and z. For its height, a hit at 0.3 with depth 0.05
            // gives 0.35, and a hit at -1 gives -0.95, which is clamped to 0.05.
            Vector3 _decalPos = new Vector3(_carPos.x, Mathf.Clamp(Shadow.rHit.point.y + Shadow.Depth, 0.05f, 2), _carPos.z);

            Shadow.Decal.transform.position = _decalPos;
            Shadow.Decal.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);

            // The decal is hidden once the car's own height reaches 2 or more, and also when the
            // 20-unit ray finds no ground.
            Shadow.Decal.renderer.enabled = transform.position.y < 2;
        }
        else
        {
            Shadow.Decal.renderer.enabled = false;
        }
    }

}
