/*
 * Turns keyboard or touch input into smoothed throttle, brake and steer values and writes them
 * each frame into the vehicle's vIO input channel. Start picks desktop or mobile mode and builds
 * the mobile HUD buttons, hit areas and optional steering wheel through mobileInit. Update fills
 * the private target fields, through desktopControl or, only when mKeys.Clickable is set, through
 * mobileControl. LateUpdate then ramps the public Throttle, Brake and Steer toward those targets
 * in transportToVehicle and sends them on. The wheel's angle is written by touch handling and read
 * by OnGUI to draw the rotated wheel.
 */
using UnityEngine;

/// <summary>
/// Unity adds a VehicleCOM alongside this component; Start caches it in com, and every per-frame
/// method dereferences com.
/// </summary>
[RequireComponent(typeof(VehicleCOM))]
public class VehicleInput : MonoBehaviour {
	/// <summary>
	/// Start casts gSys.Settings.Steering straight to this enum, so the declared order Wheel=0,
	/// Tilt=1, Arrows=2 must match that setting's integer values.
	/// </summary>
	public enum MobileSteeringMethod {
		Wheel,
		Tilt,
		Arrows
	}

	[System.Serializable]
	public class MobileSteeringWheel {
		[HideInInspector] public bool held;
		[HideInInspector] public bool draw;
		[HideInInspector] public float size;
		/// <summary>
		/// Current wheel rotation in degrees. It is clamped to ±maxAngle while held and eased back
		/// toward zero at deturn degrees per second once released.
		/// </summary>
		[HideInInspector] public float angle;
		/// <summary>
		/// Unsigned angle between screen-up and the finger from the previous frame; the difference
		/// to the current angle is what rotates the wheel.
		/// </summary>
		[HideInInspector] public float tempAngle;
		[HideInInspector] public Vector2 cornerOffset = Vector2.zero;
		[HideInInspector] public Vector2 deltaPivot = Vector2.zero;
		/// <summary>
		/// Wheel centre in touch coordinates (origin bottom-left), while placement and touchArea
		/// use GUI coordinates (origin top-left).
		/// </summary>
		[HideInInspector] public Vector2 texCenter;
		[HideInInspector] public Range toSteerAngle;
		[HideInInspector] public Rect placement;
		/// <summary>
		/// Finger id that grabbed the wheel, or -1 when no finger holds it. Camera spinning ignores
		/// this finger.
		/// </summary>
		[HideInInspector] public int touchId = -1;
		[HideInInspector] public Rect touchArea;
		[HideInInspector] public Texture2D texture;
		
		/// <summary>
		/// Maximum wheel rotation in both directions. It also sets the Min/Max of toSteerAngle, so
		/// changing it changes how far the wheel must turn for full steer.
		/// </summary>
		public float maxAngle = 460.0f;
		/// <summary>
		/// Return speed in degrees per second. With 640 and a frame time of 0.016 s, the wheel
		/// moves about 10.24 degrees per frame, so it centres from 460 in about 0.72 s.
		/// </summary>
		public float deturn = 640.0f;
	}

	[System.Serializable]
	public class MobileKeyData {
		/// <summary>
		/// Button textures created by mobileInit. Left and Right are only built for Arrows steering
		/// and stay null otherwise, which is why the touch loop null-checks them.
		/// </summary>
		public GUITexture Gas;
		public GUITexture Brake;
		public GUITexture Reverse;

		public GUITexture Left;
		public GUITexture Right;

		public GUITexture FlasherLeft;
		public GUITexture FlasherRight;
		public GUITexture FlasherHazard;

		/// <summary>
		/// Hit rectangles in touch coordinates, tested with Contains against touch positions only
		/// when a touch ends.
		/// </summary>
		public Rect AreaCamReset;
		public Rect AreaCamTop;
		public Rect AreaCamNear;

		public Rect AreaBlinkLeft;
		public Rect AreaBlinkRight;
		public Rect AreaBlinkHazard;
		
		public MobileSteeringMethod SteeringMethod = MobileSteeringMethod.Arrows;
		public MobileSteeringWheel Wheel;
		
		/// <summary>
		/// Gates mobileControl in Update; while false on a non-desktop device, the targets keep
		/// whatever values they last had.
		/// </summary>
		public bool Clickable = false;
	}

	/// <summary>
	/// Smoothed outputs written in LateUpdate. After clamping, Throttle lies in
	/// 0..com.allowedThrottle, Brake in 0..1 and Steer in -1..1.
	/// </summary>
	public float Throttle;
	public float Brake;
	public float Steer;
	public float SteerCorrection;

	[HideInInspector] public MobileKeyData mKeys;

	/// <summary>
	/// True while Steer is still ramping toward the current target; steerVelo is the remaining
	/// distance between them.
	/// </summary>
	public bool isSteering { get { return targetSteer != Steer; } }
	public float steerVelo { get { return Mathf.Abs(targetSteer - Steer); } }
	/// <summary>
	/// Seconds for a full 0-to-1 travel. ThrottleTime 0.5 raises Throttle by 2 per second, about
	/// 0.033 per frame at 60 fps.
	/// </summary>
	public float ThrottleTime = 0.5f;
	public float ThrottleReleaseTime = 0.25f;
	public float BrakeTime = 0.25f;
	public float BrakeReleaseTime = 0.1f;
	public float SteerTime = 0.1f;
	public float SteerReleaseTime = 0.1f;
	/// <summary>
	/// Added to the steer times per unit of com.Data.Velo, so steering slows with speed. At Velo
	/// 20, a full travel takes 0.1 + 0.025 × 20 = 0.6 s instead of 0.1 s.
	/// </summary>
	public float SteerVeloDamp = 0.025f;
	/// <summary>
	/// One-shot requests that stay set until transportToVehicle sends them while no shift is in
	/// progress; handbrake, in contrast, is sent every frame.
	/// </summary>
	[HideInInspector] public bool triggerGearUp;
	[HideInInspector] public bool triggerGearDown;
	[HideInInspector] public bool handbrake;

	/// <summary>
	/// Written by the Update-time input methods and read in LateUpdate, so the input gathered in a
	/// frame is applied in that same frame.
	/// </summary>
	float targetThrottle;
	float targetBrake;
	float targetSteer;

	bool desktop;
	bool blinkLeft, blinkRight, blinkHazard;
	bool holdL, holdR;
	/// <summary>
	/// Centre screen strip in bottom-left coordinates, used for camera yaw dragging with both mouse
	/// and touch.
	/// </summary>
	Rect spinTouchArea;

	VehicleCOM com;
	/// <summary>
	/// Rebuilt on every mobileControl pass and only read by debugLineTouchLog.
	/// </summary>
	string touchLog;

	/// <summary>
	/// The steering method must be set before mobileInit, because mobileInit picks arrow buttons or
	/// the wheel from it. mobileInit runs on desktop as well.
	/// </summary>
	void Start() {
		// reference
		com = GetComponent<VehicleCOM>();
		
		// define input style
		desktop = gSys.Info.isDesktop;

		// area settings
		float sWidth = Screen.width;
		float sHeight = Screen.height;
		// Upper half of the screen, middle quarter of the width. At 1920×1080 this is x 720..1200
		// and y 540..1080.
		spinTouchArea = new Rect(sWidth * 0.5f - sWidth * 0.125f, sHeight * 0.5f, sWidth * 0.25f, sHeight * 0.5f);
		
		// set mobile steering method
		mKeys.SteeringMethod = (MobileSteeringMethod)gSys.Settings.Steering;

		// steer mobile ui elements
		mobileInit();

		// reset input to get default axes
		Input.ResetInputAxes();
	}
	
	/// <summary>
	/// Only one input source runs per frame; the desktop flag is fixed in Start.
	/// </summary>
	void Update() {
		// desktop control
		if (desktop) {
			desktopControl();
		}
		// mobiles only
		else if (mKeys.Clickable) {
			mobileControl();
		}
	}

	/// <summary>
	/// Runs after every Update, so targets set by either input method this frame are applied before
	/// the frame ends.
	/// </summary>
	void LateUpdate() {
		// transport application to vehicle
		transportToVehicle();
	}


	// ==============================================
	// MAIN METHODS
	// =============================
	void transportToVehicle() {
		// Throttle only follows a positive target while not shifting; otherwise it falls at the
		// release rate, so throttle drops during a gear shift.
		if (targetThrottle > 0.0f && !com.Data.IsShifting) {
			if (targetThrottle < Throttle) {
				Throttle -= ((Time.deltaTime / ThrottleReleaseTime));
				
				// Stepping down can overshoot the target; this snaps back to it. The mirrored
				// check below does the same when rising.
				if (targetThrottle > Throttle) {
					Throttle = targetThrottle;
				}
			}
			else if (targetThrottle > Throttle) {
				Throttle += ((Time.deltaTime / ThrottleTime));
				
				if (targetThrottle < Throttle) {
					Throttle = targetThrottle;
				}
			}
		}
		else {
			// Can go below zero here; the clamp further down brings it back to 0.
			Throttle -= ((Time.deltaTime / ThrottleReleaseTime));
		}
		
		// Same ramp scheme as throttle, using BrakeTime and BrakeReleaseTime, without the shift
		// condition.
		if (targetBrake > 0.0f) {
			if (targetBrake < Brake) {
				Brake -= ((Time.deltaTime / BrakeReleaseTime));
				
				if (targetBrake > Brake) {
					Brake = targetBrake;
				}
			}
			else if (targetBrake > Brake) {
				Brake += ((Time.deltaTime / BrakeTime));
				
				if (targetBrake < Brake) {
					Brake = targetBrake;
				}
			}
		}
		else {
			Brake -= ((Time.deltaTime / BrakeReleaseTime));
		}
		
		if (targetSteer < Steer) {
			// SteerReleaseTime applies only when returning to centre from the positive side; any
			// other decrease uses SteerTime. With Steer 1, target 0, Velo 0 and SteerReleaseTime
			// 0.1, the rate is 10 per second and Steer reaches 0 in 0.1 s.
			float forceSteerReleaseTime = ((Steer > 0.0f && targetSteer == 0.0f) ? (1.0f / (SteerReleaseTime + (SteerVeloDamp * com.Data.Velo))) : (1.0f / (SteerTime + (SteerVeloDamp * com.Data.Velo))));
				
			Steer -= forceSteerReleaseTime * Time.deltaTime;
			
			if (targetSteer > Steer) {
				Steer = targetSteer;
			}
		}
		else if (targetSteer > Steer) {
			// Mirror of the branch above: release timing applies only when coming back from the
			// negative side to zero.
			float forceSteerReleaseTime = ((Steer < 0.0f && targetSteer == 0.0f) ? (1.0f / (SteerReleaseTime + (SteerVeloDamp * com.Data.Velo))) : (1.0f / (SteerTime + (SteerVeloDamp * com.Data.Velo))));
				
			Steer += forceSteerReleaseTime * Time.deltaTime;
			
			if (targetSteer < Steer) {
				Steer = targetSteer;
			}
		}
		
		// The external brake terms are added before Clamp01, so their combined brake saturates at
		// 1.
		Throttle = Mathf.Clamp(Throttle, 0.0f, com.allowedThrottle);
		Brake = Mathf.Clamp01(Brake + com.forceBrake + com.shiftBrake);
		Steer = Mathf.Clamp(Steer, -1.0f, 1.0f);
		
		// Values are sent as integers scaled by 10000; the cast truncates toward zero, so Steer
		// -0.45678 becomes -4567.
		com.vIO.Set(Channel.Input, InputData.Throttle, (int)(Throttle * 10000));
		// parkBrake is added after the clamp, so the sent brake value can exceed 10000.
		com.vIO.Set(Channel.Input, InputData.Brake, (int)((Brake + com.parkBrake) * 10000));
		com.vIO.Set(Channel.Input, InputData.Steer, (int)(Steer * 10000));
		com.vIO.Set(Channel.Input, InputData.Handbrake, (handbrake ? 10000 : 0));
		
		// A pending shift request waits across frames until the vehicle is no longer shifting,
		// then is sent once and cleared.
		if (triggerGearUp && !com.Data.IsShifting) {
			com.vIO.Set(Channel.Input, InputData.GearShift, 1);
			triggerGearUp = false;
		}
		
		if (triggerGearDown && !com.Data.IsShifting) {
			com.vIO.Set(Channel.Input, InputData.GearShift, -1);
			triggerGearDown = false;
		}
	}

	#region INPUT: [LEGACY CONTROL] Desktop keyboard
	/// <summary>
	/// Arrow keys give all-or-nothing targets; the Horizontal axis gives the steer target, which
	/// the ramps in transportToVehicle smooth further.
	/// </summary>
	void desktopControl() {
		targetThrottle = ((Input.GetKey(KeyCode.UpArrow)) ? 1.0f : 0.0f);
		targetBrake = ((Input.GetKey(KeyCode.DownArrow)) ? 1.0f : 0.0f);
		targetSteer = Input.GetAxis("Horizontal");
		
		handbrake = Input.GetKey(KeyCode.Space);
		
		// alt gear control
		if (Input.GetKeyUp(KeyCode.A)) {
			com.AutoShiftMode = VehicleInfo.AutoShiftModes.Drive;
		}
		
		if (Input.GetKeyUp(KeyCode.Y)) {
			com.AutoShiftMode = VehicleInfo.AutoShiftModes.Reverse;
		}
		
		if (Input.GetKeyUp(KeyCode.Alpha4)) {
			com.switchHeadlight = !com.switchHeadlight;
		}
		
		// Cycles AutomaticGear through 0..5. A value of 5 or more becomes -1 and is written as 0,
		// so 5 wraps to 0 and 3 becomes 4.
		if (Input.GetKeyUp(KeyCode.Tab)) {
			int _gear = com.vIO.Get(Channel.Input, InputData.AutomaticGear);
			
			_gear = ((_gear < 5) ? _gear : -1);
						
			com.vIO.Set(Channel.Input, InputData.AutomaticGear, _gear + 1);
		}
		
		if (Input.GetKeyUp(KeyCode.I)) {
			com.StartEngine();
		}

		// blink control
		if (Input.GetKeyUp(KeyCode.Alpha1)) {
			// Each blink key toggles between Off and its mode. From any non-Off mode it goes to
			// Off, so pressing Alpha3 while Left is active turns the blinkers off instead of
			// switching to Right.
			com.BlinkMode = (com.BlinkMode == VehicleInfo.BlinkModes.Off) ? VehicleInfo.BlinkModes.Left : VehicleInfo.BlinkModes.Off;
		}
		if (Input.GetKeyUp(KeyCode.Alpha2)) {
			com.BlinkMode = (com.BlinkMode == VehicleInfo.BlinkModes.Off) ? VehicleInfo.BlinkModes.Hazard : VehicleInfo.BlinkModes.Off;
		}
		if (Input.GetKeyUp(KeyCode.Alpha3)) {
			com.BlinkMode = (com.BlinkMode == VehicleInfo.BlinkModes.Off) ? VehicleInfo.BlinkModes.Right : VehicleInfo.BlinkModes.Off;
		}
		
		// camera control
		if (Input.GetMouseButton(0) && com.allowCamTurn && spinTouchArea.Contains(Input.mousePosition)) {
			// Mouse X is scaled by 10 and limited to ±15 degrees of yaw per frame.
			com.vCamera.yawAngle += Mathf.Clamp(Input.GetAxis("Mouse X") * 10.0f, -15.0f, 15.0f);
		}
		
		if (Input.GetKeyDown(KeyCode.R)) {
			// Yaw is reset, to 180 when the camera is reversed and to 0 otherwise, only when
			// already in Default view; switching back from Top or Near keeps the yaw.
			if (com.vCamera.ViewMode == VehicleCamera.ViewModes.Default) {
				if (com.vCamera.reverse) {
					com.vCamera.yawAngle = 180.0f;
				} else {
					com.vCamera.yawAngle = 0.0f;
				}
			}
			
			com.vCamera.ViewMode = VehicleCamera.ViewModes.Default;
		}
		
		if (Input.GetKeyDown(KeyCode.T)) {
			com.vCamera.ViewMode = VehicleCamera.ViewModes.Top;
		}
		
		if (Input.GetKeyDown(KeyCode.F)) {
			com.vCamera.ViewMode = VehicleCamera.ViewModes.Near;
		}
	}
	#endregion

	#region INPUT: [MAIN CONTROL] Mobile (gui)
	/// <summary>
	/// Throttle and brake targets are zeroed each frame, so they only hold while a touch keeps
	/// setting them. The steering method updates the steer target before the touch loop.
	/// </summary>
	void mobileControl() {
		touchLog = string.Empty;
		targetThrottle = targetBrake = 0.0f;
		
		switch (mKeys.SteeringMethod) {
			case MobileSteeringMethod.Arrows:
				// holdL and holdR still hold the previous frame's touches. If neither arrow was
				// held, steer snaps to zero; otherwise the flags are cleared here and set again by
				// this frame's touches.
				if (!holdL && !holdR) {
					targetSteer = 0.0f;
				}
				
				holdL = holdR = false;
				break;
			
			case MobileSteeringMethod.Tilt:
				// Dead zone of ±0.025, then a sign-preserving power of 1.5 scaled by 2.5. An
				// acceleration of 0.4 gives 0.253 × 2.5 ≈ 0.63, and full steer is reached near
				// 0.54. Values above 1 are clamped later in transportToVehicle.
				float _acceleX = Input.acceleration.x;
				
				float _tilt = ((-0.025f > _acceleX) ? (Mathf.Clamp(_acceleX, -1.0f, -0.025f)) :
							(_acceleX > 0.025f ? (Mathf.Clamp(_acceleX, 0.025f, 1.0f)) : 0.0f));
				
				targetSteer = (((_tilt < 0.0f) ? -Mathf.Pow(-_tilt, 1.5f) : (Mathf.Pow(_tilt, 1.5f))) * 2.5f);
				break;
			
			case MobileSteeringMethod.Wheel:
				// no touch
				if (!mKeys.Wheel.held && !Mathf.Approximately(0.0f, mKeys.Wheel.angle)) {
					// The wheel eases back only while no finger holds it and it is not already at
					// zero.
					float deturnDeltaTime = mKeys.Wheel.deturn * Time.deltaTime;
				
					// If this frame's step would pass zero, the angle snaps to 0 and the switch is
					// left, so targetSteer updates on the next frame. Otherwise the angle is
					// converted through toSteerAngle and the result negated.
					if (Mathf.Abs(deturnDeltaTime) > Mathf.Abs(mKeys.Wheel.angle)) {
						mKeys.Wheel.angle = 0.0f;
						break;
					}
					else {
						if (mKeys.Wheel.angle > 0.0f) {
							mKeys.Wheel.angle -= deturnDeltaTime;
						}
						else {
							mKeys.Wheel.angle += deturnDeltaTime;
						}
					}
				}
				
				// valid
				targetSteer = mKeys.Wheel.toSteerAngle.ConvertSymMinus1(mKeys.Wheel.angle) * -1.0f;
				break;
		}
		
		// touch processing
		for (int i = 0, iMax = Input.touchCount; i < iMax; i++) {
			Touch _touch = Input.GetTouch(i);
			
			switch (mKeys.SteeringMethod) {
				case MobileSteeringMethod.Arrows:
					if (_touch.phase != TouchPhase.Ended) {
						if (mKeys.Left != null && mKeys.Left.HitTest(_touch.position)) {
							// Each touching finger moves the target by 3 per second, capped at ±1.
							// At a frame time of 0.016 s that is 0.048 per frame, or about 0.33 s
							// to full lock; two fingers on one arrow double the speed.
							targetSteer = Mathf.Max(targetSteer - Time.deltaTime * 3.0f, -1.0f);
							holdL = true;
						}
						
						if (mKeys.Right != null && mKeys.Right.HitTest(_touch.position)) {
							targetSteer = Mathf.Min(targetSteer + Time.deltaTime * 3.0f, 1.0f);
							holdR = true;
						}
					}
					break;
				
				case MobileSteeringMethod.Wheel:
					// Only a starting touch can grab the wheel. touchArea is in GUI coordinates,
					// so the touch y is flipped before testing.
					if (_touch.phase == TouchPhase.Began) {
						if (mKeys.Wheel.touchArea.Contains(new Vector2(_touch.position.x, Screen.height - _touch.position.y))) {
							// Starting from the current finger angle makes the first frame's delta
							// zero, so grabbing does not jump the wheel.
							mKeys.Wheel.tempAngle = Vector2.Angle(Vector2.up, _touch.position - mKeys.Wheel.texCenter);
							mKeys.Wheel.touchId = _touch.fingerId;
							mKeys.Wheel.held = true;
						}
					}
				
					if (mKeys.Wheel.held && (_touch.fingerId == mKeys.Wheel.touchId)) {
						// Vector2.Angle is unsigned (0..180), so the finger's side of the centre
						// picks the sign. On the right side, moving from 30° to 50° subtracts 20
						// from the angle; on the left side the same change adds 20.
						float _angle = Vector2.Angle(Vector2.up, _touch.position - mKeys.Wheel.texCenter);
						
						touchLog += "[" + _touch.fingerId + "] Wheel ";
						
						// Within 20 px of the centre the angle is too unstable to use, so rotation
						// is skipped, although tempAngle still updates.
						if (Vector2.Distance(_touch.position, mKeys.Wheel.texCenter) > 20.0f) {
							if (_touch.position.x > mKeys.Wheel.texCenter.x) {
								mKeys.Wheel.angle -= _angle - mKeys.Wheel.tempAngle;
							}
							else {
								mKeys.Wheel.angle += _angle - mKeys.Wheel.tempAngle;
							}
						}
						
						if (mKeys.Wheel.angle > mKeys.Wheel.maxAngle) {
							mKeys.Wheel.angle = mKeys.Wheel.maxAngle;
						}
						else if (mKeys.Wheel.angle < -mKeys.Wheel.maxAngle) {
							mKeys.Wheel.angle = -mKeys.Wheel.maxAngle;
						}
						
						mKeys.Wheel.tempAngle = _angle;
					}
				
					// Only the finger that grabbed the wheel can release it.
					if (_touch.phase == TouchPhase.Ended && (_touch.fingerId == mKeys.Wheel.touchId)) {
						mKeys.Wheel.held = false;
						mKeys.Wheel.touchId = -1;
					}
					break;
			}
			
			if (_touch.phase != TouchPhase.Ended && mKeys.Brake != null && mKeys.Brake.HitTest(_touch.position)) {
				targetBrake = 1.0f;
				touchLog += "[" + _touch.fingerId + "] Brake ";
			}
			
			if (_touch.phase != TouchPhase.Ended) {
				// A touch on Gas first switches to Drive (Reverse likewise switches to Reverse)
				// with no throttle on that frame; throttle only comes once the mode matches. Gas
				// is tested first, so it wins where both overlap.
				if (mKeys.Gas.enabled && mKeys.Gas.HitTest(_touch.position)) {
					if (com.AutoShiftMode != VehicleInfo.AutoShiftModes.Drive) {
						com.AutoShiftMode = VehicleInfo.AutoShiftModes.Drive;
					}
					else if (com.AutoShiftMode == VehicleInfo.AutoShiftModes.Drive) {
						targetThrottle = 1.0f;
					}
					
					touchLog += "[" + _touch.fingerId + "] Throttle ";
				}
				else if (mKeys.Reverse.enabled && mKeys.Reverse.HitTest(_touch.position)) {
					if (com.AutoShiftMode != VehicleInfo.AutoShiftModes.Reverse) {
						com.AutoShiftMode = VehicleInfo.AutoShiftModes.Reverse;
					}
					else if (com.AutoShiftMode == VehicleInfo.AutoShiftModes.Reverse) {
						targetThrottle = 1.0f;
					}
					
					touchLog += "[" + _touch.fingerId + "] Reverse ";
				}
			}
			
			// camera control
			if (com.allowCamTurn) {
				// The view buttons act when the touch lifts, not on press. The reset branch
				// follows the same yaw rule as the desktop R key.
				if (_touch.phase == TouchPhase.Ended && mKeys.AreaCamTop.Contains(_touch.position)) {
					com.vCamera.ViewMode = VehicleCamera.ViewModes.Top;
				}
				
				if (_touch.phase == TouchPhase.Ended && mKeys.AreaCamReset.Contains(_touch.position)) {
					if (com.vCamera.ViewMode == VehicleCamera.ViewModes.Default) {
						if (com.vCamera.reverse) {
							com.vCamera.yawAngle = 180.0f;
						} else {
							com.vCamera.yawAngle = 0.0f;
						}
					}
					
					com.vCamera.ViewMode = VehicleCamera.ViewModes.Default;
				}
				
				if (_touch.phase == TouchPhase.Ended && mKeys.AreaCamNear.Contains(_touch.position)) {
					com.vCamera.ViewMode = VehicleCamera.ViewModes.Near;
				}
				
				// Camera spin ignores the wheel finger and limits touch delta to ±15 degrees per
				// frame.
				if (_touch.phase != TouchPhase.Ended && spinTouchArea.Contains(_touch.position) && _touch.fingerId != mKeys.Wheel.touchId) {
					com.vCamera.yawAngle += Mathf.Clamp(_touch.deltaPosition.x, -15.0f, 15.0f);
				}
			}
			
			// blinker control
			if (_touch.phase == TouchPhase.Ended && mKeys.AreaBlinkLeft.Contains(_touch.position)) {
				// Same Off-or-mode toggle as the desktop keys, triggered when the touch lifts
				// inside the area.
				com.BlinkMode = (com.BlinkMode == VehicleInfo.BlinkModes.Off) ? VehicleInfo.BlinkModes.Left : VehicleInfo.BlinkModes.Off;
			}
			
			if (_touch.phase == TouchPhase.Ended && mKeys.AreaBlinkRight.Contains(_touch.position)) {
				com.BlinkMode = (com.BlinkMode == VehicleInfo.BlinkModes.Off) ? VehicleInfo.BlinkModes.Right : VehicleInfo.BlinkModes.Off;
			}
			
			if (_touch.phase == TouchPhase.Ended && mKeys.AreaBlinkHazard.Contains(_touch.position)) {
				com.BlinkMode = (com.BlinkMode == VehicleInfo.BlinkModes.Off) ? VehicleInfo.BlinkModes.Hazard : VehicleInfo.BlinkModes.Off;
			}
		}
		
		// blinker application
		switch (com.BlinkMode) {
			// BlinkerSwapper drives only the active mode's flasher. All flashers are cleared in
			// the Off case, which the toggles always pass through between modes.
			case VehicleInfo.BlinkModes.Left:
				mKeys.FlasherLeft.enabled = com.BlinkerSwapper;
				break;
			
			case VehicleInfo.BlinkModes.Right:
				mKeys.FlasherRight.enabled = com.BlinkerSwapper;
				break;
			
			case VehicleInfo.BlinkModes.Hazard:
				mKeys.FlasherHazard.enabled = com.BlinkerSwapper;
				break;
			
			default:
				mKeys.FlasherHazard.enabled = mKeys.FlasherRight.enabled = mKeys.FlasherLeft.enabled = false;
				break;
		}
	}
	#endregion

	#region GUI: Wheel
	/// <summary>
	/// The matrix is saved and restored so that only the wheel texture is drawn rotated, by -angle
	/// around the placement centre offset by deltaPivot.
	/// </summary>
	void OnGUI() {
		if (mKeys.SteeringMethod == MobileSteeringMethod.Wheel && com.allowDraw) {
			Matrix4x4 _guiMatrix = GUI.matrix;
			GUIUtility.RotateAroundPivot(-mKeys.Wheel.angle, mKeys.Wheel.placement.center + mKeys.Wheel.deltaPivot);
			GUI.DrawTexture(mKeys.Wheel.placement, mKeys.Wheel.texture);
			GUI.matrix = _guiMatrix;
		}
	}
	#endregion

	#region INITIALIZE MOBILE CONTROL
	/// <summary>
	/// Button size is 112 px × SizeMul plus 6 px × SizeMul per step of ControlButtonSize; SizeMul 1
	/// with setting 3 gives 130 px. Positions are screen fractions for each button's centre, and
	/// the found GamePlayControl is passed to every HUD element.
	/// </summary>
	void mobileInit() {
		// screen size
		var _sSize = new Vector2(Screen.width, Screen.height);
		// size multiplier
		var _sizeMul = gSys.Info.SizeMul;

		// base pixel dimension * size + pad step (additional dimension * setting
		int _buttonDimension = Mathf.FloorToInt(112.0f * _sizeMul) + (Mathf.FloorToInt(6.0f * _sizeMul)  * gSys.Settings.ControlButtonSize);

		// transports
		GamePlayControl _gamePlay = FindObjectOfType(typeof(GamePlayControl)) as GamePlayControl; 

		// gas
		mKeys.Gas = buildButton("mKey_gas", "UI/Controls/steer_forward", new Vector2(0.9f, 0.45f), _sSize, _buttonDimension, _gamePlay, new Vector3(0.3f, 0.0f, 0.0f));

		// brake
		mKeys.Brake = buildButton("mKey_brake", "UI/Controls/steer_brake", new Vector2(0.75f, 0.32f), _sSize, _buttonDimension, _gamePlay, new Vector3(0.15f, -0.5f, 0.0f));

		// reverse
		mKeys.Reverse = buildButton("mKey_reverse", "UI/Controls/steer_reverse", new Vector2(0.9f, 0.2f), _sSize, _buttonDimension, _gamePlay, new Vector3(0.2f, -0.2f, 0.0f));

		// steering
		switch (mKeys.SteeringMethod) {
			// arrows
			case MobileSteeringMethod.Arrows:
				// Tilt builds no steering buttons, so Left and Right stay null in that mode.
				mKeys.Left = buildButton("mKey_left", "UI/Controls/steer_arrows_left", new Vector2(0.1f, 0.32f), _sSize, _buttonDimension, _gamePlay, new Vector3(-0.3f, -0.1f, 0.0f));
				mKeys.Right = buildButton("mKey_right", "UI/Controls/steer_arrows_right", new Vector2(0.25f, 0.25f), _sSize, _buttonDimension, _gamePlay, new Vector3(-0.2f, -0.5f, 0.0f));
				break;
			
			// wheel
			case MobileSteeringMethod.Wheel:
				mobileWheelInit();
				break;
		}
		
		// custom camera control
		if (!gSys.Settings.LegacyViewSwitch) {
			// The combined view texture sits 2 px from the top-right corner and is split into
			// three areas, each 30% of its width. At width 200: near covers x..x+60, top
			// x+70..x+130, reset x+140..x+200.
			GUITexture _sourceNew = Instantiate(Resources.Load<GUITexture>("UI/Controls/mKey_legacy_view")) as GUITexture;
			_sourceNew.pixelInset = new Rect(_sSize.x - 2.0f - _sourceNew.pixelInset.width, _sSize.y - 2.0f - _sourceNew.pixelInset.height, _sourceNew.pixelInset.width, _sourceNew.pixelInset.height);
			
			float _functionalWidth = _sourceNew.pixelInset.width * 0.3f;
			Rect _sourceCamRef = _sourceNew.pixelInset;
			
			mKeys.AreaCamReset = new Rect(_sourceCamRef.x + (_sourceCamRef.width - _functionalWidth), _sourceCamRef.y, _functionalWidth, _sourceCamRef.height);
			mKeys.AreaCamTop = new Rect(_sourceCamRef.x + (_sourceCamRef.width * 0.5f - _functionalWidth * 0.5f), _sourceCamRef.y, _functionalWidth, _sourceCamRef.height);
			mKeys.AreaCamNear = new Rect(_sourceCamRef.x, _sourceCamRef.y, _functionalWidth, _sourceCamRef.height);
			
			_gamePlay.HudElementAdd(_sourceNew.transform, _sourceNew.transform.position, new Vector3(1.35f, _sourceNew.transform.position.y, _sourceNew.transform.position.z), true);
		} else {
			GUITexture _sourceCamReset = buildButton("mKey_camReset", "UI/Controls/cam_reset", new Vector2(0.75f, 0.4955f), _sSize, _buttonDimension, _gamePlay, new Vector3(0.4f, 0.3f, 1.0f));
			// Reset is placed above Brake and Top below it, each offset vertically by 0.775 of its
			// own height.
			_sourceCamReset.pixelInset = sourceRelative(mKeys.Brake.pixelInset, _sourceCamReset.pixelInset.height * 0.775f);
			
			GUITexture _sourceCamTop = buildButton("mKey_camTop", "UI/Controls/cam_top", new Vector2(0.75f, 0.1475f), _sSize, _buttonDimension, _gamePlay, new Vector3(0.25f, -0.4f, 1.0f));
			_sourceCamTop.pixelInset = sourceRelative(mKeys.Brake.pixelInset, -(_sourceCamTop.pixelInset.height * 0.775f));
			
			// Only bands of each texture are live. Reset covers 17.5%..57.5% of its height; on a
			// 130 px camTop, near covers y 0..39 and top y 68.25..107.25.
			mKeys.AreaCamReset = new Rect(_sourceCamReset.pixelInset.x, _sourceCamReset.pixelInset.y + (_sourceCamReset.pixelInset.height * 0.175f), _sourceCamReset.pixelInset.width, _sourceCamReset.pixelInset.height * 0.4f);
			mKeys.AreaCamTop = new Rect(_sourceCamTop.pixelInset.x, _sourceCamTop.pixelInset.y + (_sourceCamTop.pixelInset.height * 0.525f), _sourceCamTop.pixelInset.width, _sourceCamTop.pixelInset.height * 0.3f);
			mKeys.AreaCamNear = new Rect(_sourceCamTop.pixelInset.x, _sourceCamTop.pixelInset.y, _sourceCamTop.pixelInset.width, _sourceCamTop.pixelInset.height * 0.3f);
		}

		// blinkers
		GUITexture _blinkerIndicator = Instantiate(Resources.Load<GUITexture>("UI/Controls/mKey_blink_base")) as GUITexture;
		// Base indicator centred horizontally, raised by half its height from the bottom edge.
		_blinkerIndicator.pixelInset = new Rect(_sSize.x * 0.5f - _blinkerIndicator.pixelInset.width * 0.5f, _blinkerIndicator.pixelInset.height * 0.5f, _blinkerIndicator.pixelInset.width, _blinkerIndicator.pixelInset.height);
		_gamePlay.HudElementAdd(_blinkerIndicator.transform, _blinkerIndicator.transform.position, new Vector3(_blinkerIndicator.transform.position.x, -0.5f, _blinkerIndicator.transform.position.z), true);

		// The three flashers share the base rect and overlap it exactly. Touch areas are its left,
		// centre and right 30% strips.
		float _areaBlink = _blinkerIndicator.pixelInset.width * 0.3f;
		Rect _sourceBlink = _blinkerIndicator.pixelInset;

		// left
		mKeys.FlasherLeft = Instantiate(Resources.Load<GUITexture>("UI/Controls/mKey_blink_left")) as GUITexture;
		_gamePlay.HudElementAdd(mKeys.FlasherLeft.transform, mKeys.FlasherLeft.transform.position, new Vector3(mKeys.FlasherLeft.transform.position.x, -0.5f, mKeys.FlasherLeft.transform.position.z), true);
		
		mKeys.FlasherLeft.pixelInset = _blinkerIndicator.pixelInset;
		mKeys.AreaBlinkLeft = new Rect(_sourceBlink.x, _sourceBlink.y, _areaBlink, _sourceBlink.height);
		
		// right
		mKeys.FlasherRight = Instantiate(Resources.Load<GUITexture>("UI/Controls/mKey_blink_right")) as GUITexture;
		_gamePlay.HudElementAdd(mKeys.FlasherRight.transform, mKeys.FlasherRight.transform.position, new Vector3(mKeys.FlasherRight.transform.position.x, -0.5f, mKeys.FlasherRight.transform.position.z), true);
		
		mKeys.FlasherRight.pixelInset = _blinkerIndicator.pixelInset;
		mKeys.AreaBlinkRight = new Rect(_sourceBlink.x + (_sourceBlink.width - _areaBlink), _sourceBlink.y, _areaBlink, _sourceBlink.height);
		
		// hazard
		mKeys.FlasherHazard = Instantiate(Resources.Load<GUITexture>("UI/Controls/mKey_blink_center")) as GUITexture;
		_gamePlay.HudElementAdd(mKeys.FlasherHazard.transform, mKeys.FlasherHazard.transform.position, new Vector3(mKeys.FlasherHazard.transform.position.x, -0.5f, mKeys.FlasherHazard.transform.position.z), true);
		
		mKeys.FlasherHazard.pixelInset = _blinkerIndicator.pixelInset;
		// Centre strip of the same width; all flashers start hidden until mobileControl enables
		// them.
		mKeys.AreaBlinkHazard = new Rect(_sourceBlink.x + (_sourceBlink.width * 0.5f - _areaBlink * 0.5f), _sourceBlink.y, _areaBlink, _sourceBlink.height);
		
		// switch everything off
		mKeys.FlasherHazard.enabled = mKeys.FlasherRight.enabled = mKeys.FlasherLeft.enabled = false;
	}
	
	void mobileWheelInit() {
		// texture
		mKeys.Wheel.texture = Resources.Load("UI/Controls/steer_wheel") as Texture2D;
		
		// Wheel size is 240 px × SizeMul plus 6 px × SizeMul per step of ControlWheelSize; SizeMul
		// 1 with setting 2 gives 252.
		var _sizeMul = gSys.Info.SizeMul;
		
		// base pixel dimension * size + pad step (additional dimension * setting
		mKeys.Wheel.size = Mathf.FloorToInt(240.0f * _sizeMul) + (Mathf.FloorToInt(6.0f * _sizeMul) * gSys.Settings.ControlWheelSize);
		
		// corner offset
		mKeys.Wheel.cornerOffset = new Vector2(Mathf.FloorToInt(25.0f * _sizeMul), Mathf.FloorToInt(25.0f * _sizeMul));
		
		// reset
		mKeys.Wheel.held = false;
		// GUI coordinates, bottom-left corner with the offset. At height 1080, size 252 and offset
		// 25, y = 1080 - 252 - 25 = 803.
		mKeys.Wheel.placement = new Rect(mKeys.Wheel.cornerOffset.x, Screen.height - mKeys.Wheel.size - mKeys.Wheel.cornerOffset.y, mKeys.Wheel.size, mKeys.Wheel.size);
		// Same centre flipped to touch coordinates. With the numbers above this gives (151, 1080 -
		// 803 - 126 = 151).
		mKeys.Wheel.texCenter = new Vector2(mKeys.Wheel.placement.x + mKeys.Wheel.placement.width * 0.5f, Screen.height - mKeys.Wheel.placement.y - mKeys.Wheel.placement.height * 0.5f);
		mKeys.Wheel.angle = 0.0f;
		
		// touch space
		float _touchAreaSize = mKeys.Wheel.size * 1.4f;
		// A square 1.4 times the wheel size, centred on it, so a touch slightly outside the
		// texture still grabs the wheel.
		mKeys.Wheel.touchArea = new Rect(mKeys.Wheel.placement.center.x - _touchAreaSize * 0.5f, mKeys.Wheel.placement.center.y - _touchAreaSize * 0.5f, _touchAreaSize, _touchAreaSize);
		
		// set draw
		mKeys.Wheel.draw = true;

		// conversion
		mKeys.Wheel.toSteerAngle = new Range() {
			Min = -mKeys.Wheel.maxAngle,
			Max = mKeys.Wheel.maxAngle
		};
	}
	#endregion

	#region DEBUG / COMMENTARY
	/// <summary>
	/// Shows each smoothed value beside the integer actually sent, divided back by 10000; the
	/// placeholder text appears until com and vIO exist.
	/// </summary>
	public string inputDebugLine {
		get {
			if (com && com.vIO != null) {
				string _gear = "Gear [Mode: " + com.AutoShiftMode + " VI: " + com.vIO.Get(Channel.Vehicle, VehicleData.Gear) + "] ";
				string _throttle = "Throttle [" + Throttle.ToString("n2") + "/" + com.allowedThrottle.ToString("n2") + " VI: " + (com.vIO.Get(Channel.Input, InputData.Throttle) / 10000.0f).ToString("n2") + "] ";
				string _brake = "Brake [" + Brake.ToString("n2") + " Force(" + com.forceBrake.ToString("n1") + "/" + com.parkBrake.ToString("n1") + ") VI: " + (com.vIO.Get(Channel.Input, InputData.Brake) / 10000.0f).ToString("n2") + "] ";
				string _steer = "Steer [" + Steer.ToString("n2") + " VI: " + (com.vIO.Get(Channel.Input, InputData.Steer) / 10000.0f).ToString("n2") + "]";
				
				return _gear + _throttle + _brake + _steer;
			}
			
			return "NOT INITIALIZED";
		}
	}
	
	public string debugLineTouchLog {
		// Wheel hold state, finger id and angle, followed by the touches handled this frame.
		get { return "Wheel[ Held(" + mKeys.Wheel.held + ") Id(" + mKeys.Wheel.touchId + ") Angel(" + mKeys.Wheel.angle.ToString("n0") + ")] / Touches: " + touchLog; }
	}
	#endregion

	#region BUTTON CONSTRUCTORKIT
	/// <summary>
	/// The button centre lands at the given screen fraction. At width 1920, fraction 0.9 and
	/// dimension 130, x = 1728 - 65 = 1663. Zero scale leaves pixelInset alone to size the texture;
	/// the HUD registration is skipped when no GamePlayControl is given.
	/// </summary>
	GUITexture buildButton(string name, string dataPath, Vector2 screenPosition, Vector2 screenSize, float dimension, GamePlayControl transportGPC, Vector3 outside) {
		Texture2D _source = Resources.Load(dataPath) as Texture2D;
		
		Rect _pixel = new Rect(axisToPixel(screenPosition.x, screenSize.x, dimension * 0.5f), axisToPixel(screenPosition.y, screenSize.y, dimension * 0.5f), dimension, dimension);
		
		GameObject _guiClone = new GameObject(name);
		_guiClone.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		
		_guiClone.AddComponent<GUITexture>();
		
		_guiClone.guiTexture.texture = _source;
		_guiClone.guiTexture.pixelInset = _pixel;
		
		if (transportGPC) {
			transportGPC.HudElementAdd(_guiClone.transform, Vector3.zero, outside, true);
		}
		
		return _guiClone.guiTexture;
	}

	float axisToPixel(float relativePlacement, float screenAxisSize, float halfTexSize) {
		// Converts a screen fraction for a button centre into the pixel coordinate of its
		// lower-left corner.
		return (screenAxisSize * relativePlacement - halfTexSize);
	}
	
	Rect sourceRelative(Rect source, float horizontalRelative) {
		// Offsets only the y position of the rect and keeps its size.
		return new Rect(source.x, source.y + horizontalRelative, source.width, source.height);
	}

	/// <summary>
	/// Spawns an area-marker texture over rect, choosing one of two marker assets by the flag.
	/// </summary>
	void setDebugPoint(bool red, Rect rect) {
		if (red) {
			GUITexture _checker = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
			_checker.pixelInset = rect;
			_checker.name = "_[AREA]: held not detected";
		}
		else {
			GUITexture _checker = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker2")) as GUITexture;
			_checker.pixelInset = rect;
			_checker.name = "_[AREA]: fingerId";
		}
	}
	
	void showCamAreas() {
		// Spawns a marker over every camera and blinker hit area and the spin area, for seeing
		// them on screen.
		GUITexture _checker1 = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
		_checker1.pixelInset = mKeys.AreaCamNear;
		_checker1.name = "_[AREA]: CamNear";
		
		GUITexture _checker2 = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
		_checker2.pixelInset = mKeys.AreaCamTop;
		_checker2.name = "_[AREA]: CamTop";
		
		GUITexture _checker3 = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
		_checker3.pixelInset = mKeys.AreaCamReset;
		_checker3.name = "_[AREA]: CamReset";
		
		GUITexture _checker4 = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
		_checker4.pixelInset = mKeys.AreaBlinkLeft;
		_checker4.name = "_[AREA]: BlinkLeft";
		
		GUITexture _checker5 = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
		_checker5.pixelInset = mKeys.AreaBlinkHazard;
		_checker5.name = "_[AREA]: BlinkHazard";
		
		GUITexture _checker6 = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
		_checker6.pixelInset = mKeys.AreaBlinkRight;
		_checker6.name = "_[AREA]: BlinkRight";
		
		GUITexture _checker7 = Instantiate(Resources.Load<GUITexture>("UI/Global/area_checker")) as GUITexture;
		_checker7.pixelInset = spinTouchArea;
		_checker7.name = "_[AREA]: SpinArea";
	}
	#endregion
}
