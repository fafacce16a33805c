using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent (typeof (NpcEngine))] 
public class NpcDefault : MonoBehaviour
{
	// Editor Tools
	public bool Setup;
	public bool ShowDebug;
	public Mesh ChassieLow;
	
    // Global declarations -----------------------------------------------------------------
	#region RayDetection
	[HideInInspector] public RayData ScanFL = new RayData();
	[HideInInspector] public RayData ScanFC = new RayData();
	[HideInInspector] public RayData ScanFR = new RayData();
	[HideInInspector] public RayData ScanCenter = new RayData();
	
	// Distance sesing settings
	float frontHitDistance;
	float frontHitLength = 45;// Max distance to scan/collide
	/// <summary>
	/// 1 normally, 0.025 on minimizeNearCheck waypoints, which shrinks the scan length to near
	/// zero.
	/// </summary>
	float dampHit = 1;
	float[] fHitDistMatrix = new float[3];// FL, FR, FC
	#endregion
	
	// Common
	string monitoringTxtList = string.Empty;
	bool hasContact = false;
	
	// Relative monitoring
	float prDist = 0;
	
	// Multi-usage timers
	float overturnTime = 0;
	float unknownCaseTime = 0;
	float contactTime = 0;
	
	// Public toggles
	public bool removeImmediate;
	[HideInInspector] public bool iWaitForLight;
	[HideInInspector] public bool frontManWaitForLight;
	[HideInInspector] public bool waitForEngage;
	[HideInInspector] public bool imTurning;
	[HideInInspector] public bool frontManIsTurning;
	public bool shouldFallback;
	
	// Some default variables
	[HideInInspector] public int uid;// (Debug)
	float steer,gas,brake;
	float targetSpeed;
	/// <summary>
	/// Keeps the drawn lane offset so it can be restored after driveExact waypoints zero it.
	/// </summary>
	float cachedLaneDiviation;
	[HideInInspector] public float allowedSpeed;
	[HideInInspector] public float myKmh;
	Transform fallbackTarget;
	
	// WayPoint system
	[HideInInspector] public NpcWaypoint WpActive;
	
	// features
	public LayerMask castAgainst;// Hit scanning layers
	NpcEngine myEngine;// Reference
	NpcFx myFx;// Reference
	NpcDefault frontMan;// NPC in front
	public List<NpcDefault> relatedNpcs;// Used for turning sync
	VehicleCOM playerInFront;
	
	// transforms etc.
	TrafficControlCenter tcc;
	Transform my;
	Transform navi;
	Transform wpDebugShow;
	Transform pTrans;// Player transform
	Mesh ChassieOrig;
	MeshFilter myMesh;
	TextMesh debugText;
	string debugWpInfo;
	string debugFallbackWp;
	
	[System.Serializable]
	public class UniquesStats
	{
		public float SpeedDeviation;// km/h offset
		public float LaneDeviation;// distance from lane center (pos/neg)
		public float EngageDeviation;// Start distance to which it will not engage
		public Range SpeedOffset = new Range{Min = -10, Max = 10};
		public Range LaneOffset = new Range{Min = -0.5F, Max = 0.5F};
		public Range EngageOffset = new Range{Min = 2f, Max = 10};
	}public UniquesStats Uniques = new UniquesStats();
	
	[System.Serializable]
	public class RayData
	{
		public Transform Origin;// Empty from
		public RaycastHit Hit;
	}
	
    // Functions ===============================================================================
	void Start ()
	{
		myEngine = GetComponent <NpcEngine> ();
		myFx = GetComponent <NpcFx> ();
		my = transform;
		// The child objects named here must exist; a missing one leaves a null reference that
		// fails on first use.
		myMesh = my.FindChild("chassie").GetComponent<MeshFilter>();
		ChassieOrig = myMesh.mesh;
		navi = my.FindChild ("navi");
		wpDebugShow = my.FindChild ("waypoint");// Debug Display only
		
		ScanFL.Origin = my.FindChild ("rayFL");
		ScanFC.Origin = my.FindChild ("rayFM");
		ScanFR.Origin = my.FindChild ("rayFR");
		ScanCenter.Origin = my.FindChild ("rayCenter");
		
		ScanFL.Hit = ScanFC.Hit = ScanFR.Hit = ScanCenter.Hit = new RaycastHit();
		// Random.Range with ints excludes the max, so uid falls in 1000..9997, and two NPCs can
		// draw the same one.
		uid = Random.Range(1000,9000) + Random.Range(0,999);
		my.name = "Npc_" + uid;
		
		// Generate unique individual parameter
		Uniques.LaneDeviation = cachedLaneDiviation = Random.Range(Uniques.LaneOffset.Min,Uniques.LaneOffset.Max);
		Uniques.SpeedDeviation = Random.Range(Uniques.SpeedOffset.Min,Uniques.SpeedOffset.Max);
		Uniques.EngageDeviation = Random.Range(Uniques.EngageOffset.Min,Uniques.EngageOffset.Max);
		
		// Base cruise of 40 km/h shifted by the ±10 speed deviation, so 30..50 until ai()
		// overwrites it.
		targetSpeed = 40 + Uniques.SpeedDeviation;
		
		// In Setup mode the car is driven by manualInput and never registers with
		// TrafficControlCenter. Outside it, one must exist in the scene.
		if (!Setup){
			tcc = FindObjectOfType <TrafficControlCenter> ();
			tcc.NpcManager (this,true);
			
			StartCoroutine (optimizedLodding());// Optimized lodding coroutine
		}
	
	}
	
	void FixedUpdate ()
	{	
		if (!Setup) {
			frontalHitDistanceCalculation();
			// Cached after the scans so ai() in LateUpdate and other NPCs read one value per
			// physics step.
			myKmh = myEngine.Kmh;// Store to store-ref because will be used frequently
		}
	}
	
	void LateUpdate(){
		// Setup purpose
		if (Setup)
			manualInput();
		else
			ai();
		
		// Debugging
		if (ShowDebug)
			onShowDebug();
	}
	
	// Core function -------------
	void ai(){
		// Remove vehicle if overturned, time contacted, or somehow trafficcontrolcenter enabled removal.
		if (invalid()){
			tcc.NpcManager (this,false);// Remove from list
			
			// Also ends the optimizedLodding loop at its next check.
			removeImmediate = true;// Deactivate for optimization purpose (before coroutine registered)
			
			// Destroy takes effect after the frame, so the rest of ai() still runs once on this
			// object.
			Destroy (gameObject);// Destroy
		}
		
		// Try waypoint if not exist ----------------
		if (WpActive == null) {
			getWaypoint();
		} else {
			// Synchronization behaviour
			iWaitForLight = WpActive.TrafficLightControlled && !frontManWaitForLight && !WpActive.isPassable;//["TrafficLight" related method]
			// Likewise only the first car in a turning queue at this waypoint runs the
			// turn-clearance logic.
			imTurning = WpActive.TurnPoint && !frontManIsTurning;//["Turning" related method]
			
			// Waypoint found ...
			// OnDuty -----------------
			if (iWaitForLight) {
				// Stop!
				advancedSpeed(0);// minSpeed = 0
			} else if (imTurning && WpActive.TurnPoint) {// if turning (special attributes condition) && (npc is affected)
				// Are there any obstacles around?
				// Calculating near-by obstacle
				float leftDist = Vector3.Distance(my.position, WpActive.transform.position);
				if (WpActive.WaitUntilFree && leftDist < 30) {// and only affect when npc is on..
					relatedNpcs = getRelatedNpcs(WpActive.transform.position);
					if (relatedNpcs.Count > 0) {// related Npc should exists
						// When blocked, allowed speed equals the distance left beyond the passing
						// radius, capped to 0..20. For example, 12 m away with a radius of 4 gives
						// 8, reaching 0 at the radius.
						if (!canTurnNow(relatedNpcs,WpActive.transform.position)) {
							// Slow down in 20m radius
							allowedSpeed = Mathf.Clamp(leftDist - WpActive.PassingRadius, 0, 20);
						} else {
							// advancedSpeed scales the limit by (distance − 4) / 40 clamped to
							// 0..1, never below minSpeed. A limit of 50 at 24 m gives 25; within 4
							// m it is minSpeed.
							advancedSpeed(20);// minSpeed = 20
						}
					} else {
						advancedSpeed(20);// minSpeed = 20
					}
				} else {
					advancedSpeed(20);// minSpeed = 20
				}
			} else {// Normal
				allowedSpeed = WpActive.KmhLimit;
			}
			
			// Approaching ...
			if (Vector3.Distance(my.position,WpActive.transform.position) < WpActive.PassingRadius) {// If waypoint actually enter passing radius
				if (WpActive.NextChainLink) {// has next chain link
					WpActive = WpActive.NextChainLink;
					updateWaypointConditions();// Rescan
				}else					
					WpActive = null;// invalidate, force re-assign WP
			}
		}
		
		// Common ----------------
		float deviationLeftRight = deviationAngle();
		
		// Velocity decreasing by obstacles ------------------
		// Calculate config to affect npc
		frontHitLength = (45 - (25 * Mathf.Clamp01(myKmh / 60))) * dampHit;
			
		// frontHitLength runs from 45 m at standstill down to 20 m at 60 km/h or more, times
		// dampHit. Speed scales with the free fraction of it: 40 allowed with 15 m free of 30
		// gives 20.
		float speedEfficiency = allowedSpeed - (allowedSpeed * Mathf.Clamp01(1-frontHitDistance/frontHitLength));
		// Steering deviation trims the target down to a floor of half: 16.5° gives 0.75, and 33°
		// or more gives 0.5.
		float targetTemporary = speedEfficiency * Mathf.Clamp((1-(deviationLeftRight/66)),0.5F,1);
		
		targetSpeed = targetTemporary;
		
		// M O N I T O R I N G --------------------
		// Jam detection
		if (myKmh < 2) {
			// Front is also jammed, More than 1 vehicle state resulted on unknown case
			if ((frontMan && frontMan.myKmh < 2) || playerInFront) {
				// Set when stopped behind a stopped NPC or the player; only the gap check below
				// clears it.
				waitForEngage = true;// True only
			}
		}

		// Relax Frontal vehicle has passed
		if (frontHitDistance > Uniques.EngageDeviation) {
			// Released once the gap exceeds this car's own engage distance of 2..10 m, so cars in
			// a queue restart at different gaps.
			waitForEngage= false;// Disable (waitForEngage always false when level is below engage level)
		}

		// Force to zero state at target when WaitForEngaging activated
		if (waitForEngage) {
			targetSpeed = 0;
		}

		// Finishing output -------------------
		// engine.Brake ( full brake when target is almost zero )
		myEngine.Brake = (targetSpeed < 3) ? 1 : Mathf.Clamp01((myKmh - targetSpeed) * 0.05F);
		
		// engine.Gas (when velocity is high will cut)( hover override state)
		myEngine.Gas = (targetSpeed < 3) ? 0 : Mathf.Clamp01(1F - (myKmh - targetSpeed) - myEngine.Brake);
		
		// engine.Steer ( negative left | positive right | zero forward)
		myEngine.Steer = Mathf.Clamp(deviationLeftRight / 33, -1, 1);
	}
	
	// Sub-functions ---------------
	float deviationAngle(){
		// Lane deviation is applied only on the last waypoint of a chain. Without a waypoint it
		// aims at the fallback point, or 10 m straight ahead, which gives about zero deviation.
		Vector3 sPointAt = WpActive
				? WpActive.transform.position + //waypoint (ref)
				(WpActive.NextChainLink // has next chain link
					? Vector3.zero// RETURN: DO NOT OFFSET CENTER until there's no chain link
					: (WpActive.transform.right * Uniques.LaneDeviation)// +offset
					)// waypoint position
				: (shouldFallback) ? FallbackVector() : my.position + (my.forward*10);// Fallback waypoint must be exists
					
		navi.LookAt(sPointAt);
		// The result is in −180..180, positive when the target is to the right; Steer reaches full
		// lock at ±33°.
		return Mathf.DeltaAngle(my.rotation.eulerAngles.y, navi.rotation.eulerAngles.y);
	}
	
	// Advanced speed for waypoint
	void advancedSpeed (float minSpeed){
		// Distance / step (forced minimum)
		float wpProximitySpeed = Mathf.Clamp01((Vector3.Distance(my.position, WpActive.transform.position)-4) / 40);
		
		// Formula
		allowedSpeed = Mathf.Max(WpActive.KmhLimit * wpProximitySpeed, minSpeed);
	}
	
	// Search Waypoint -------------
	void getWaypoint(){
		RaycastHit wpScan;
		// Casts 10 m straight down from rayCenter to find the road below.
		if (Physics.Raycast(ScanCenter.Origin.position, -ScanCenter.Origin.up, out wpScan, 10.0F)) {
			// Find road (layer 8)
			if (wpScan.collider.gameObject.layer == 8) {
				
				// Index to match traffic each (by collider)
				int dx = 0;
				for (int i = 0, len = tcc.Roads.Length; i < len; i++){
					if (wpScan.collider == tcc.Roads[i].collider) {
						dx = i;
						break;//Found
					}
				}
				
				// Search waypoint from with <TrafficRoute> list
				WpActive = searchWaypoint (tcc.Roads[dx].Waypoints);
				
				// Found
				if (WpActive) updateWaypointConditions(); 
			}
		}
	}
	
	// Waypoint Conditions ---------
	void updateWaypointConditions(){
		
		// A removeHere waypoint makes invalid() remove the car on the next ai() call.
		if (WpActive.removeHere) {// Waypoint set to <removeHere> <true>
			removeImmediate = true;
		} else {
			removeImmediate = false;
		}
		
		// SpeedDeviation affects by WP
		allowedSpeed = WpActive.KmhLimit + ((WpActive.KmhLimit > 40) ? Uniques.SpeedDeviation : 0);
		
		// Lane offset is zeroed only while on such a waypoint; the cached value restores it
		// afterward.
		if (WpActive.driveExact) // JUST to driveExact waypoint will ignore LaneDeviation
			Uniques.LaneDeviation = 0;
		else
			Uniques.LaneDeviation = cachedLaneDiviation;
		
		// Certain waypoint condition
		dampHit = WpActive.minimizeNearCheck ? 0.025F : 1;
		
		// Waypoint fx order -----
		switch (WpActive.FxOrder) {
			// None keeps whatever blink mode is already set.
			case NpcWaypoint.FxOrders.None:break;
			case NpcWaypoint.FxOrders.BlinkLeft:
				myFx.BlinkMode = NpcFx.BlinkModes.Left;
			break;
			case NpcWaypoint.FxOrders.BlinkRight:
				myFx.BlinkMode = NpcFx.BlinkModes.Right;
			break;
			case NpcWaypoint.FxOrders.DisableBlinker:
				myFx.BlinkMode = NpcFx.BlinkModes.None;
			break;
		}
	}//
	
	// raycast distance detection;
	void frontalHitDistanceCalculation(){
		// Left
		if (Physics.Raycast(ScanFL.Origin.position, ScanFL.Origin.forward, out ScanFL.Hit, frontHitLength,castAgainst)) {
			// Validate
			if (ScanFL.Hit.rigidbody) {
				// Orientation check for each ray
				float prHit = Mathf.DeltaAngle(my.rotation.eulerAngles.y, ScanFL.Hit.rigidbody.rotation.eulerAngles.y);// Previous angle
				// Bodies heading within ±15° of this car count at true distance. Other headings
				// count as twice as far, so crossing traffic brakes less than a car ahead in the
				// same lane.
				if (prHit < 15 && prHit > -15) {
					fHitDistMatrix[0] = ScanFL.Hit.distance;//Fine (direction match to this)
				} else {
					fHitDistMatrix[0] = ScanFL.Hit.distance * 2;//Re
				}
			} else {
				// Hits without a rigidbody are likewise treated as twice as far.
				fHitDistMatrix[0] = ScanFL.Hit.distance * 2;
			}
		} else {//
			// A miss reports the full scan length, so it never lowers the minimum taken over the
			// three rays.
			fHitDistMatrix[0] = frontHitLength;
		}
		
		// Right
		if (Physics.Raycast(ScanFR.Origin.position,ScanFR.Origin.forward, out ScanFR.Hit, frontHitLength,castAgainst)) {
			// Validate
			if (ScanFR.Hit.rigidbody) {
				// Orientation check for each ray
				float prHit = Mathf.DeltaAngle(my.rotation.eulerAngles.y, ScanFR.Hit.rigidbody.rotation.eulerAngles.y);// Previous angle
				if (prHit < 15 && prHit > -15) {
					fHitDistMatrix[1] = ScanFR.Hit.distance;//Fine (direction match to this)
				} else {
					fHitDistMatrix[1] = ScanFR.Hit.distance * 2;//Re
				}
			} else {
				fHitDistMatrix[1] = ScanFR.Hit.distance * 2;
			}
		} else {
			fHitDistMatrix[1] = frontHitLength;
		}
		
		// Center
		frontMan = null;
		// Reset every physics step so a car that leaves the center ray stops passing on its light
		// and turning state.
		frontManWaitForLight = frontManIsTurning = false;
		if (Physics.Raycast(ScanFC.Origin.position,ScanFC.Origin.forward, out ScanFC.Hit, frontHitLength,castAgainst)) {
			// Validate
			if (ScanFC.Hit.rigidbody) {
				// Orientation check for each ray
				float prHit = Mathf.DeltaAngle(my.rotation.eulerAngles.y, ScanFC.Hit.rigidbody.rotation.eulerAngles.y);// Previous angle
				if (prHit < 15 && prHit > -15) {
					fHitDistMatrix[2] = ScanFC.Hit.distance;//Fine (direction match to this)
				} else {
					fHitDistMatrix[2] = ScanFC.Hit.distance * 2;//Re
				}
				
				// Additional part -------------------------
				// Store frontMan references ------
				if (ScanFC.Hit.rigidbody.tag == "NpcDynamic")
					frontMan = ScanFC.Hit.rigidbody.GetComponent <NpcDefault> ();
				
				// Detection player info ------
				if (ScanFC.Hit.rigidbody.tag == "Player")
					playerInFront = ScanFC.Hit.rigidbody.GetComponent <VehicleCOM> ();
				else
					playerInFront = null;// Release

				// Synchronization behaviour ====================>
				if (frontMan && WpActive) {
					//*TrafficLight related method*
					// Storing info from frontMan condition i'm waiting for stoplight.
					// Chain check of [ is frontMan waiting? ] [ AND has active wp.. ] [ AND has trafficLight.. ] [ Am I have active wp too? ] [ AND have traffic light too? ][ AND are we controlled by the same light? ]
					// => TrafficLight Related Method
					frontManWaitForLight = (frontMan.iWaitForLight || frontMan.frontManWaitForLight)
						&& ((frontMan.WpActive && frontMan.WpActive.AssociatedTrafficLight) && (WpActive && WpActive.AssociatedTrafficLight))// These conditions (previous code) will prevent " no such object reference" error
						&& (frontMan.WpActive.AssociatedTrafficLight == WpActive.AssociatedTrafficLight);// Finalized code

					//*Turning method controller*
					// Method to control npc turning sync .. should be stored.
					// Chain check of [ is frontMan on turning..? ] [ AND and his active waypoint exists ] [ AND are we at the same waypoint ]
					// => Turning per Turning sync.
					frontManIsTurning = (frontMan.imTurning || frontMan.frontManIsTurning)
						&& ((frontMan.WpActive) && (frontMan.WpActive == WpActive));// Finalized code
				}
				
			} else {
				fHitDistMatrix[2] = ScanFC.Hit.distance * 2;
			}
		} else {
			fHitDistMatrix[2] = frontHitLength;
		}
		
		// These will avoid ZERO-Value incident which can cause unknown steering && speed-target problem
		frontHitDistance = Mathf.Clamp (Mathf.Min (fHitDistMatrix), 0.01F, frontHitLength);
	}//
	
	/// <summary>
	/// True removes the car: tilted for more than 3 s, stopped or in contact for a combined 10 s,
	/// flagged removeImmediate, or fallen below y = −2.
	/// </summary>
	bool invalid(){
		// Flip/overturn time ------
		if (Mathf.Abs(my.rotation.x) > 0.2f || Mathf.Abs(my.rotation.z) > 0.2f) {
            // rotation.x and rotation.z are quaternion components; 0.2 is roughly 23° of roll or
            // pitch.
            overturnTime += Time.deltaTime;
		} else {
			overturnTime = 0;
		}
		
		// Has Nullify Waypoint & Traffic light 
		if (myKmh < 2 && !iWaitForLight && !imTurning && !playerInFront && !frontManWaitForLight && !frontManIsTurning) {
            // Counts only stops with no known cause, so waiting at a light, turning or being
            // behind the player does not add time here.
            unknownCaseTime += Time.deltaTime;
        } else {
            unknownCaseTime = 0;
        }
		
		// Collide a thing ------
		if (hasContact) {
            contactTime += Time.deltaTime;
		} else {
			contactTime = 0;
		}
		
        // Show hazard blink in certain seconds
		if ((unknownCaseTime + contactTime) > 6) {
			// Hazard blinkers come on after 6 s of the combined timers, 4 s before removal, and go
			// off when the sum drops again.
			if (myFx.BlinkMode != NpcFx.BlinkModes.Hazard)
				myFx.BlinkMode = NpcFx.BlinkModes.Hazard;
		} else if (myFx.BlinkMode == NpcFx.BlinkModes.Hazard) {
			myFx.BlinkMode = NpcFx.BlinkModes.None;
		}

		return (overturnTime > 3 || (contactTime + unknownCaseTime) > 10 || removeImmediate || my.position.y < -2);
	}

	void OnCollisionEnter(Collision collInfo) {
		// Make sure collider's name is not road
		if (collInfo.contacts.Length > 0 && (collInfo.contacts[0].otherCollider.gameObject.layer != 8)) {
			hasContact = true;
		}
	}
	
	void OnCollisionExit(Collision collInfo) {
	    // Any exit clears contact, even if another collider is still touching.
	    hasContact = false;//release
	}
	
	// Optimized LOD-ing
	IEnumerator optimizedLodding(){
		while(!removeImmediate){
			// Finding target
			if (pTrans)
				prDist = Vector3.Distance (my.position, pTrans.position);
			else {
				if (GameObject.FindGameObjectWithTag("Player"))
					pTrans = GameObject.FindGameObjectWithTag("Player").transform;
				
				// Set default state low lod
				myEngine.Wheels.Fl.matLo = myEngine.Wheels.Fr.matLo = myEngine.Wheels.Rl.matLo = myEngine.Wheels.Rr.matLo = transform.FindChild ("shadow").renderer.sharedMaterial;
			}
			
			// prDist stays 0 until a player is found, so cars keep full detail until then. Wheels
			// go low beyond 50 m, the chassis beyond 25 m, and suspension runs only within 20 m.
			yield return new WaitForSeconds (1);// Every 1 secs only
			
			// Lodding update -------
			myEngine.Wheels.Fl.setLod (prDist > 50);
			myEngine.Wheels.Fr.setLod (prDist > 50);
			myEngine.Wheels.Rl.setLod (prDist > 50);
			myEngine.Wheels.Rr.setLod (prDist > 50);
			
			// Suspension optimization
			myEngine.SwitchWheelSuspension (prDist < 20);
			if (ChassieLow)
				myMesh.mesh = (prDist > 25) ? ChassieLow : ChassieOrig;
		}
	}// 

	// Related npc method (turning)
	
	bool isInFront(Vector3 source, Transform dest){
		// True when source lies on the forward side of dest's plane, regardless of distance.
		return Vector3.Dot ((source-dest.position).normalized, dest.forward) > 0f;
	}

	/// <summary>
	/// Candidates are NPCs other than this one within 60 m of the point, then only those above 5
	/// km/h and not held by a light. Never returns null; an empty list means no related NPC.
	/// </summary>
	List <NpcDefault> getRelatedNpcs(Vector3 sourcePoint){
		if (tcc.allNpcs.Count > 0) {
			List<NpcDefault> tempList = new List<NpcDefault>();// return obj
			
			foreach (NpcDefault npc in tcc.allNpcs) {
				// npc.my is set in Start, so NPCs not yet started are skipped.
				if (npc.my && npc != this && Vector3.Distance (npc.my.position, sourcePoint) < 60) {
					tempList.Add (npc);
					if (ShowDebug) monitoringTxtList += " [" + npc.name + "]";
				}
			}
			
			monitoringTxtList += "\nDeepScan:";// (Monitor)
			
			if (tempList.Count > 0) {
				List<NpcDefault> tList = new List<NpcDefault>();
				foreach (NpcDefault npc in tempList) {
					// Has movements more than 5 kmh and not waiting the same traffic light.
					if (!npc.iWaitForLight && !npc.frontManWaitForLight && npc.myKmh > 5) {
						tList.Add (npc);
						if (ShowDebug) monitoringTxtList += " [" + npc.name + "]";
					}
				}
				
				if (tList.Count > 0)
					return tList;// Final result
				else
					return new List<NpcDefault>(0);// Obj null
			} else {
				return new List<NpcDefault>(0);// Obj null
			}
		} else {
			return new List<NpcDefault>(0);// Obj null
		}
	}
	
	/// <summary>
	/// A turn is blocked by any candidate between 20 and 30 m from the turn point moving faster
	/// than 15 km/h; closer or farther ones do not count. An empty list returns true.
	/// </summary>
	bool canTurnNow(List <NpcDefault> npcs, Vector3 sourcePoint){
		int check = 0;
		foreach (NpcDefault nextNpc in npcs) {
			// Consider from radius (clearance)
			float proxi = Vector3.Distance (nextNpc.my.position, sourcePoint);
			if (proxi > 20 && proxi < 30 && nextNpc.myKmh > 15)
				check++;
		}
		
		return (check == 0);
	}
	
	// Local (child-based) method -------
	NpcWaypoint searchWaypoint(List <NpcWaypoint> availablePoints){
		// Debug cache info
		debugWpInfo = string.Empty;
		
		// Each filter stage narrows the list, and an empty stage sets shouldFallback and returns
		// null. A lone candidate is taken unfiltered and leaves shouldFallback as it was.
		if (availablePoints.Count > 0) {
			// Only found 1 point so accept it
			if (availablePoints.Count == 1) {
				debugWpInfo = "<Single found>";
				return availablePoints [0];
			} else {
				// Orientation detection
				bool direction = getDirection();
				
				// Orientation ---------------------------------
				List <NpcWaypoint> fltrOrientation = wpFilterOrientation(availablePoints,direction);
				if (fltrOrientation.Count > 0) {
				
					// FWD angle from current npc --------------
					List <NpcWaypoint> fltrInFwdAngles = wpFilterFwdAngle(fltrOrientation);
					if (fltrInFwdAngles.Count > 0) {
					
						// Find in front only ------------------
						List <NpcWaypoint> fltrInFront = wpFilterInFront(fltrInFwdAngles);
						if (fltrInFront.Count > 0) {
							
						// Finalization ------------------------
							List <NpcWaypoint> fResult = wpFilterSideways(fltrInFront,direction);
							if (fResult.Count > 0) {
								// Remove fallback condition
								shouldFallback = false;
								fallbackTarget = null;
								
								// Only 1 so return point
								if (fResult.Count == 1) {
									return fResult [0];
								} else {
									return wpSelectRandom(fResult);// Return random
								}
							} else {
								debugWpInfo = "<No sideway match>";
								
								// Activate fall back condition
								shouldFallback = true;
								return null;
							}
						} else {
							debugWpInfo = "<No in front>";
							
							// Activate fall back condition
							shouldFallback = true;
							return null;
						}
					} else {
						debugWpInfo = "<No matching angle>";
						
						// Activate fall back condition
						shouldFallback = true;
						return null;
					}
				}else {
					debugWpInfo = "<No similar found>";
					
					// Activate fall back condition
					shouldFallback = true;
					return null;
				}
			}
		} else {
			debugWpInfo = "<Nothing found>";
					
			// Activate fall back condition
			shouldFallback = true;
			return null;
		}
	}
	
	bool getDirection(){
		// Reads the yaw quaternion's y component. |y| ≤ sin 22.5° (0.3827) means a heading within
		// 45° of +Z, and |y| ≥ cos 22.5° (0.9239) means within 45° of −Z. So true means driving
		// along the Z axis, which waypoints call Vertical.
		return (Mathf.Abs (my.rotation.y) <= 0.3826835F || Mathf.Abs (my.rotation.y) >= 0.9238796F);
	}
	
	// Orientation filter
	List <NpcWaypoint> wpFilterOrientation(List <NpcWaypoint> waypoints, bool vertical){
		
		List <NpcWaypoint> tList = new List <NpcWaypoint>();
		foreach (NpcWaypoint wp in waypoints) {
			// Only able orientation set
			if (wp.Vertical == vertical) {
				tList.Add (wp);
			}
		}
		
		// Final
		return tList;
	}
	
	// Forward limited angle filter
	List <NpcWaypoint> wpFilterFwdAngle(List <NpcWaypoint> waypoints){
		
		List <NpcWaypoint> tList = new List <NpcWaypoint>();
		foreach (NpcWaypoint wp in waypoints) {
			// Limited angle 80ish
			if (Vector3.Angle (wp.transform.forward, my.forward) < 80) {
				tList.Add (wp);
			}
		}
		
		// Final
		return tList;
	}
	
	// Front only filter
	List <NpcWaypoint> wpFilterInFront(List <NpcWaypoint> waypoints){
		
		List <NpcWaypoint> tList = new List <NpcWaypoint>();
		foreach (NpcWaypoint wp in waypoints) 
			if (isInFront (wp.transform.position, my))// ref and self
				tList.Add (wp);
		
		// Final
		return tList;
	}
	
	// Orientation selecter in sideway position (from current driving direction)
	List <NpcWaypoint> wpFilterSideways(List <NpcWaypoint> waypoints, bool vertical){

		// Flag pairs
		float mypos = vertical ? my.position.x : my.position.z;
		
		List <NpcWaypoint> tList = new List <NpcWaypoint>();
		foreach (NpcWaypoint wp in waypoints) {
			// For a car driving along Z, the waypoint's x must lie within 2 m of its own;
			// otherwise z is compared. Height may differ by up to 60 m.
			float axisPosition = vertical ? wp.transform.position.x : wp.transform.position.z;
			Range target = new Range{Min = mypos-2, Max = mypos+2};
			
			float elevation = my.position.y;
			float elevAxis = wp.transform.position.y;
			Range elevTarget = new Range{Min = elevation-60, Max = elevation+60};
			
			if( target.InsideIncl (axisPosition) && (elevTarget.InsideIncl (elevAxis))) {
				tList.Add (wp);
			}
		}
		
		// Final
		return tList;
	}
	
	// IMPORTANT ! randomizing and select in order
	NpcWaypoint wpSelectRandom(List <NpcWaypoint> waypoints){
		// Randomizing (make result)
		int nRand = Random.Range (0,waypoints.Count);
		NpcWaypoint returnVal = waypoints [nRand];
		// A chained waypoint is replaced by the first member of its chain, counted from the head,
		// that lies ahead of this car. If none does, the drawn one is kept.
		if (returnVal.LastChainLink || returnVal.NextChainLink) {// do normal on else
			// Chain determine is different, check the smallest
			return wpSelectFromChain (returnVal);
		} else {
			return returnVal;
		}
	}
	
	NpcWaypoint wpSelectFromChain(NpcWaypoint point){
		List <NpcWaypoint> tChains = new List <NpcWaypoint>();
		
		// Has last link
		NpcWaypoint head = point;
		// Walk back to the chain head so the search starts at the chain's first point.
		while (head.LastChainLink) {
			head = head.LastChainLink;
		}
		
		while (head.NextChainLink) {
			tChains.Add (head);
			head = head.NextChainLink;
		}
		// The loop stops before adding the tail, so it is added here.
		tChains.Add (head);
		
		// Find point in front only
		foreach (NpcWaypoint nearst in tChains) {
			if (isInFront (nearst.transform.position, this.my)) {
				return nearst;
			}
		}
		
		// Total miss
		return point;
	}
	
	// Return target transform to fool Npc
	Vector3 FallbackVector(){
		// Check and create
		if (!fallbackTarget) {
			// Get reference from tcc data instead 'allWaypoints'
			List <Transform> fallbackCandidate = tcc.allWaypoints;
			
			
			// Activate blink to allow the driver <OMG> is trying to fix..
			myFx.BlinkMode = NpcFx.BlinkModes.Hazard;
			

			// The first call only picks a target and shows hazard blinkers, returning the car's
			// own position. Later calls clear the blinkers and aim at the target.
			fallbackTarget = (fallbackCandidate.Count > 0) ? fallbackFiltering (fallbackCandidate) : null;
			debugFallbackWp = "<>";
			
			return my.position;// chassie.position;
		}
		
		// already has target
		myFx.BlinkMode = NpcFx.BlinkModes.None;
		
		
		// Final override for bad idea scenario -------------
		if (allowedSpeed <= 0)
			allowedSpeed = 40;
		
		// Get name
		debugFallbackWp = "<" + fallbackTarget.name + ">";
		
		// Calculated fallback point from grid/lane (vertical)
		if (getDirection()) {
			// Easing the curve by setting place forward for the front tire touch the lane
			Vector3 newPoint = new Vector3 (fallbackTarget.position.x, my.position.y, my.position.z);
			
			// Sweetener modifier
			newPoint += (fallbackTarget.forward * 10);
			
			// Takes the target's lane coordinate with this car's own along-road coordinate, then
			// adds 10 m along the target's forward so the car eases into the lane.
			return newPoint;
		}else{// horizontal
			Vector3 newPoint = new Vector3 (my.position.x, my.position.y, fallbackTarget.position.z);
			newPoint += (fallbackTarget.forward * 10);
			
			return newPoint;
		}
	}
	
	// Nearest filter and same direction for fallback objective
	Transform fallbackFiltering(List <Transform> points){
		// First find the same direction and sort with distance (filter out the closest)
		List <Transform> tList = new List<Transform>();
		foreach (Transform pnt in points) {
			// Under 89° counts as the same direction. The nearest such point wins, else the
			// nearest of all. The list must not be empty, which the caller checks.
			if (Vector3.Angle (my.forward,pnt.forward) < 89)
				tList.Add (pnt);
		}
		
		if (tList.Count > 0) {
			// Same direction, Compare distance
			float[] comparer = new float[tList.Count];
			for (int i = 0, len = tList.Count; i < len; i++)
				comparer [i] = Vector3.Distance (tList [i].position, my.position);
			
			int dx = gSys.IndexOfSmallestValue (comparer);
			return tList [dx];
		} else {
			// All opposite direction, Compare distance
			float[] comparer = new float[points.Count];
			for (int i = 0, len = points.Count; i < len; i++)
				comparer [i] = Vector3.Distance (points [i].position, my.position);
			
			int dx = gSys.IndexOfSmallestValue (comparer);
			return points [dx];
		}
	}
	
	// Manual input used only for developer debug.------
	void manualInput(){
		
		// Gas rises at 3 per second while held and falls at 5 per second, clamped to 0..1.
		if (Input.GetKey(KeyCode.UpArrow)) {
			myEngine.Gas += Time.deltaTime * 3;
		} else {
			myEngine.Gas -= Time.deltaTime * 5;
		}
		myEngine.Gas = Mathf.Clamp01 (myEngine.Gas);
		
		// Brake
		if (Input.GetKey(KeyCode.DownArrow) && myEngine.Brake < 1) {
			// Brake builds at 1 per second and releases at 5.
			myEngine.Brake += Time.deltaTime;
		} else if (myEngine.Brake > 0) {
			myEngine.Brake -= Time.deltaTime * 5;
		}
		myEngine.Brake = Mathf.Clamp01 (myEngine.Brake);
		
		// Steer
		myEngine.Steer = Input.GetAxis("Horizontal");
	}

	// For debugging
	void onShowDebug(){
		// Show Ray
		Debug.DrawRay (ScanFL.Origin.position, ScanFL.Origin.forward * fHitDistMatrix[0], Color.red);
		Debug.DrawRay (ScanFC.Origin.position, ScanFC.Origin.forward * fHitDistMatrix[2], Color.red);
		Debug.DrawRay (ScanFR.Origin.position, ScanFR.Origin.forward * fHitDistMatrix[1], Color.red);

		// Debug control is working
		if (fallbackTarget) {
			// Also sets the blink mode to None each debug frame while a fallback target exists.
			wpDebugShow.position = FallbackVector();
			
			// Prompt
			print ("["+name+"]: Is using a fallback target..");
		}
		
		// Debug mode (creating for the first time)
		if (debugText) {
			string strL = "FL: " + ScanFL.Hit.distance.ToString("n1") + "(" + ((ScanFL.Hit.rigidbody) ? ScanFL.Hit.rigidbody.gameObject.tag : "<none>") + ")";
			string strC = "FC: " + ScanFC.Hit.distance.ToString("n1") + "(" + ((ScanFC.Hit.rigidbody) ? ScanFC.Hit.rigidbody.gameObject.tag : "<none>") + ")";
			string strR = "FR: " + ScanFR.Hit.distance.ToString("n1") + "(" + ((ScanFR.Hit.rigidbody) ? ScanFR.Hit.rigidbody.gameObject.tag : "<none>") + ")";
			string strEfetive = "Eff: " + frontHitDistance.ToString("n1");
			
			string strEngine = myKmh.ToString("n1") + "kmh / (Target: " + targetSpeed.ToString("n0") + "kmh) [Allowed: " + allowedSpeed.ToString("n0") + "] (G: "+ myEngine.Gas.ToString("n1") + " B: " + myEngine.Brake.ToString("n1") + " S: " + myEngine.Steer.ToString("n1") + ")";
			string strValid = " Overturn(" +  overturnTime.ToString("n1") + "s) | UnknownStop(" + unknownCaseTime.ToString("n1") +"s) | Stuck(" + contactTime.ToString("n1") + "s)";
			
			string strNavi = "(Dist: " + ((WpActive)  ? Vector3.Distance (my.position, WpActive.transform.position).ToString("n1") + ")" : "<NoWaypoint>");
			string strWp = "\'" + ((WpActive) ? (WpActive.transform.parent) ? WpActive.transform.parent.name + "/" + WpActive.name : WpActive.name :  "<none>") + "\'(" + ((getDirection()) ? "V" : "H") + ")";
			string strLight = "TrafficLight: " + ((frontManWaitForLight) ? "<FrontManIsWaiting>" : ((iWaitForLight) ? "<ImWaiting>" : "<passing>"));
			string strTurning = "Turning: " + ((frontManIsTurning) ? "<FrontIsTurning>" : ((imTurning) ? "<ImTurning>" : "<noTurn>"));
			
			// As bill-board
			debugText.transform.rotation = Quaternion.identity;
			
			// Finalized
			debugText.text = "[SCAN]:     " + strL + " | " + strR + " | " + strC + " | " + strEfetive
								+ "\n [ENGINE]:   " + strEngine + "\n[VALIDITY]: " + strValid
								+ "\n[NAVI]:     " + strLight + " | " + strTurning + " | Waypoint: " + strWp + strNavi + "(FilterMsg: " + debugWpInfo + ")"
								+ "\n[WATCHING]: Gather:" + ((monitoringTxtList.Length > 0) ? monitoringTxtList : "<MonitoringNotNecessary>");
			
			// Reset
			monitoringTxtList = string.Empty;
		} else {
			// Built on the first debug frame; text appears from the next.
			DebugBuildTextField();
		}
	}

    // Creating debug 3D text field
	void DebugBuildTextField()
	{
		// Creating onetime only
		GameObject hObj = new GameObject("debugText");
		hObj.transform.parent = this.my;
		hObj.transform.localPosition = new Vector3(0,1,0);
		hObj.AddComponent <TextMesh>();
		
		// Settings
		debugText = hObj.GetComponent <TextMesh>();
		debugText.characterSize = 0.1F;
		debugText.anchor = TextAnchor.MiddleCenter;
		debugText.alignment = TextAlignment.Center;
		debugText.tabSize = 1.0F;
		// The font must exist under Resources, or the next line fails.
		debugText.font = (Font)Resources.Load ("UI/Fonts/DebugFont" , typeof(Font));
		hObj.renderer.material = debugText.font.material;
	}
}// End of class
