/*
 * Drives a scripted NPC car along marker points that are children of a group transform, then ends
 * its run in one of several ways. Start collects and numbers the points. Each Update waits for the
 * player to enter a start zone before starting the engine, then runs the current task (drive
 * forward, drive reverse, hold or park) against the NpcEngine. It also refreshes the distance to
 * the targeted point and lets cycleWaypoints react once the car is in range. Coroutines handle
 * timed waits, direction changes and the final conversion into a static prop, a parked NpcStatic,
 * a removed object or a free NpcDefault driver. The waiting, ended and contactExecuted flags stop
 * these coroutines from being restarted every frame or from overriding a collision reaction.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(NpcFx))]
[RequireComponent(typeof(NpcEngine))]
public class NpcStooge : MonoBehaviour
{
    public NpcCarTypes Type;
    public Transform WaypointGroup;
    /// <summary>
    /// Filled at Start from the children of WaypointGroup, in the order GetComponentsInChildren
    /// returns them; targetedWaypoint indexes into it, and the editor gizmo also rewrites it in
    /// name order.
    /// </summary>
    public NpcStoogePoint[] waypoints;
    /// <summary>
    /// Read by Update every frame while the engine runs; waypoint orders, the wait coroutines and
    /// the contact reaction all overwrite it.
    /// </summary>
    public TaskCollection task;
    /// <summary>
    /// Reaction to the first qualifying collision; Ignore turns the reaction off entirely.
    /// </summary>
    public ContactCollection onContact;
    /// <summary>
    /// maxKmh and maxReverseKmh are overwritten by every point the car reaches, so the inspector
    /// values only hold until the first arrival.
    /// </summary>
    public Directive directives;
    /// <summary>
    /// Ground rectangle centred on Position: Position.x and Dimension.x map to world x, Position.y
    /// and Dimension.y to world z. At the default zero size the startup test passes only on an
    /// exact match, and no gizmo is drawn.
    /// </summary>
    public Areal StartZone = new Areal(){ Position = Vector2.zero, Dimension = Vector2.zero};
    public bool showDebug;
    [HideInInspector]
    public float wpDistCurrent;
    [HideInInspector]
    public int  targetedWaypoint;
    [HideInInspector]
    public bool contacted;
    [HideInInspector]
    public bool startupNow;
    /// <summary>
    /// Mirrors whether NpcSound reports the engine as Off.
    /// </summary>
    private bool alreadyPark;
    /// <summary>
    /// True while a wait or a direction-switch pause is pending, so cycleWaypoints does not start
    /// another coroutine on each frame the car stays inside the collect range.
    /// </summary>
    private bool waiting;
    /// <summary>
    /// Once set, the player search and waypoint cycling stop; set by the finishing orders and by
    /// the contact reaction.
    /// </summary>
    private bool ended;
    /// <summary>
    /// Makes the contact reaction run once and stops pending coroutines from switching the task
    /// back to driving afterwards.
    /// </summary>
    private bool contactExecuted;
    /// <summary>
    /// Latches after the start zone has triggered, so startupEngine is called only once.
    /// </summary>
    private bool triggerStart;
    private GUIText outText;
    private Transform myChassie;
    /// <summary>
    /// Child named "navi" that deviationAngle turns toward the target; its yaw is the wanted
    /// heading.
    /// </summary>
    private Transform navi;
    private Transform player;
    private NpcEngine myEngine;
    private NpcSound mySfx;
    private NpcFx myFx;
    /// <summary>
    /// Inspector tuning: fwdRvsSwitchTime is the pause in seconds before a direction change takes
    /// effect, and maxThrottle caps the gas value the drive methods send.
    /// </summary>
    [System.Serializable]
    public class Directive
    {
        public float maxKmh = 150;
        public float maxReverseKmh = 25;
        public float maxThrottle = 0.8f;
        public float fwdRvsSwitchTime = 1;
        public float speedAngleRatio = 1.05f;
    }

    /// <summary>
    /// Tasks carried out by Update, and only while the engine reports Run.
    /// </summary>
    public enum TaskCollection
    {
        DriveFwd,
        DriveRvs,
        Hold,
        Park
    }

    /// <summary>
    /// MakeStatic and Destory first force the Park task and wait for the engine to stop.
    /// </summary>
    public enum ContactCollection
    {
        Hold,
        Park,
        MakeStatic,
        Destory,
        Ignore
    }

    /// <summary>
    /// Caches components and builds the point list; the closing calls need at least one point,
    /// because dynamicVars indexes waypoints[targetedWaypoint].
    /// </summary>
    void Start()
    {
        myChassie = transform;
        // deviationAngle turns this child every steering call, so the car needs a child named
        // "navi".
        navi = transform.FindChild("navi");
        myEngine = GetComponent<NpcEngine>();
        // NpcSound is not among the required components, yet Start and Update read its engine
        // state on every pass.
        mySfx = GetComponent<NpcSound>();
        myFx = GetComponent<NpcFx>();

        // Collect all waypoints
        if (WaypointGroup)
            waypoints = WaypointGroup.GetComponentsInChildren<NpcStoogePoint>();
        else
        {
            Debug.LogError("[" + name + "]: Unable to find waypoint group..");
            // Without a point group the car cannot be driven, so the whole object is removed and
            // Start returns early.
            Destroy(gameObject);
            return;
        }

        // Give every waypoint a number to recognize which one is the current one.
        for (int wp = 0; wp < waypoints.Length; wp++)
        { waypoints[wp].autoID = wp; }

        // DEBUG
        if (showDebug)
        { outText = GameObject.Find("outText").GetComponent<GUIText>(); }

        // Pre-shutdown / Startup
        if (mySfx.engineState.Equals(NpcSound.EngineState.Off))
        { myFx.forceOff = true; }

        // Sets the distance and an initial steer before the first Update.
        dynamicVars();
        steering();
    }

    void Update()
    {
        // Lookout for player activation.
        if (!triggerStart && !ended)
        {
            // The player is looked up by tag until found, so the zone test only runs from the
            // frame after that; the search stops once triggerStart latches or the run has ended.
            if (player && checkStartup())
            {
                triggerStart = true;
                mySfx.startupEngine();
            }
            else if (GameObject.FindGameObjectWithTag("Player"))
            { player = GameObject.FindGameObjectWithTag("Player").transform; }
        }
        
        // While the engine is starting, shutting down or off, the car is held with full brake and
        // no task runs.
        if (mySfx.engineState.Equals(NpcSound.EngineState.Run))
        {
            switch (task)
            {
                case TaskCollection.DriveFwd:
                    driveFwd();
                    break;

                case TaskCollection.DriveRvs:
                    driveRvs();
                    break;

                case TaskCollection.Hold:
                    hold();
                    break;

                case TaskCollection.Park:
                    if (!alreadyPark)
                        park();
                    break;
            }
        }
        else
        { myEngine.Brake = 1; }

        // Refreshed every frame, even with the engine off, so the arrival test and steering always
        // measure against the current target.
        dynamicVars();

        // Check if we're done yet..
        if (!ended)
        { cycleWaypoints(); }

        // Are we pushe-smashed yet? ^^
        if (contacted && !contactExecuted && onContact != ContactCollection.Ignore)
        {
            // Setting ended also stops cycleWaypoints, so later waypoint orders cannot undo the
            // reaction.
            contactExecuted = ended = true;

            switch (onContact)
            {
                case ContactCollection.Hold:
                    task = TaskCollection.Hold;
                    // Hazard blinkers mark a car stopped by an impact.
                    myFx.BlinkMode = NpcFx.BlinkModes.Hazard;
                    break;

                case ContactCollection.Park:
                    task = TaskCollection.Park;
                    myFx.BlinkMode = NpcFx.BlinkModes.Hazard;
                    break;

                case ContactCollection.MakeStatic:
                    // Both conversions first force the Park task until the engine is off.
                    StartCoroutine(convertToStatic());
                    break;

                case ContactCollection.Destory:
                    StartCoroutine(destoryCompletely());
                    break;
            }
        }

        if (showDebug)
        { showForDebug(); }
    }
    // ============


    // ==================================================== [[ .NET CODING METHODS ]]
    void OnCollisionEnter(Collision info)
    {
        // Only bodies with a rigidbody count, and those tagged "Obstacle" are skipped; colliders
        // without a rigidbody never set contacted.
        if (info.contacts.Length > 0 && info.rigidbody && info.rigidbody.tag != "Obstacle")
        { contacted = true; }
    }
    // ============

    // ==================================================== [[ INTERN CODING METHODS ]]
    float deviationAngle()
    {
        // Place our debugging wheel onto the markered waypoint.
        Vector3 targetDir = new Vector3(waypoints[targetedWaypoint].transform.position.x, navi.position.y, waypoints[targetedWaypoint].transform.position.z);
        // The target is flattened to navi's own height, so LookAt yields a pure yaw.
        navi.LookAt(targetDir);

        // Take our chassies direction and compare it to the NPC asked waypoint. The Deviation shows us the needed steering value.
        //  -> Reverse driving needs to subtract 180deg of the current y-rotation.
        float Dev = task == TaskCollection.DriveFwd ? myChassie.rotation.eulerAngles.y : myChassie.rotation.eulerAngles.y - 180;   
        // DeltaAngle returns the signed shortest difference in -180..180. For example, chassis yaw
        // 350 and navi yaw 20 give +30, not -330. The 180 shift applies to every task other than
        // DriveFwd.
        Dev = Mathf.DeltaAngle(Dev, navi.rotation.eulerAngles.y);   
        return Dev;
    }

    // Actualize the dynamic values.
    void dynamicVars()
    {
        // Measured in 3D, so a height difference between car and point also counts against
        // collectRange.
        wpDistCurrent = Vector3.Distance(myChassie.position, waypoints[targetedWaypoint].transform.position);
        alreadyPark = mySfx.engineState.Equals(NpcSound.EngineState.Off);
    }
    // ============

    // ==================================================== [[ DRIVING METHLODS ]]
    // Steer towards the targeted waypoint, softer the farther away it is.
    void steering()
    {
        // Example: a 30 degree deviation at 7 units gives 30/40 = 0.75, and the same angle at 67
        // units gives 0.3. At distance 0 a 33 degree deviation already reaches full lock.
        float Strength = Mathf.Clamp(deviationAngle() / (33 + wpDistCurrent), -1, 1);
        // In reverse gear the sign is flipped, because the rear of the car leads.
        myEngine.Steer = !myEngine.Reverse ? Strength : Strength* -1;
    }

    // NPC is driving forwards.
    void driveFwd()
    {
        steering();

        // Switching lever forwards/reverse (ReverseControl) : Drive-to-Brake ( || --> >|) Stop: (| --> <|) Brake-to-Drive ( < | --> < ||) 
        if (myEngine.Reverse)
        {
            // The car is braked to below 0.3 before the gear flips; on the frame it flips, gas and
            // brake keep their previous values.
            if (myEngine.Kmh > .3f)
            {
                myEngine.Gas = 0;
                myEngine.Brake = 1;
            }
            else { myEngine.Reverse = false; }
        }
        else
        {
            // Throttle falls linearly with speed and reaches 0 at 1.3 times maxKmh. With maxKmh
            // 30: 15 km/h gives 0.8, 27 km/h gives 0.4 and 39 km/h gives 0, each then capped by
            // maxThrottle.
            float Throttle = 1.3f -(myEngine.Kmh / directives.maxKmh);
            myEngine.Gas = Mathf.Clamp(Throttle, 0, directives.maxThrottle);            
            // Braking starts only above maxKmh and rises by 1 per full limit of overspeed: 45 of
            // 30 km/h gives 0.5, and 60 gives full brake.
            float BrakeStrength = Mathf.Clamp((myEngine.Kmh / directives.maxKmh) - 1, 0, 1);
            myEngine.Brake = BrakeStrength;
        }
    }

    // NPC is driving reverse.
    void driveRvs()
    {
        steering();

        // Switching lever forwards/reverse (ReverseControl) : Drive-to-Brake ( < | --> < ||) Stop: (| --> <|) Brake-to-Drive ( || --> >|) 
        if (myEngine.Reverse)
        {
            // Same curves as driving forward, scaled to maxReverseKmh; with a 15 limit, 6 km/h
            // gives 0.9 before the maxThrottle cap.
            float Throttle = 1.3f - (myEngine.Kmh / directives.maxReverseKmh);
            myEngine.Gas = Mathf.Clamp(Throttle, 0, directives.maxThrottle);            
            float BrakeStrength = Mathf.Clamp((myEngine.Kmh / directives.maxReverseKmh) - 1, 0, 1); 
            myEngine.Brake = BrakeStrength;
        }
        else if (myEngine.Kmh > .01f)
        {
            // Still rolling forward, so the car stops first, using a tighter 0.01 threshold than
            // the forward case, before reverse engages.
            myEngine.Gas = 0;
            myEngine.Brake = 1;
        }
        else
        { myEngine.Reverse = true; }
    }

    // [ (||) ] NPC hold still ~ gas off, brake on, steering off.
    void hold()
    {
        myEngine.Gas = 0;
        myEngine.Brake = 1;
        myEngine.Steer = 0;
    }

    // [ (P) ] NPC shut down engine then hold.
    void park()
    {
        // Update calls this every frame while the engine still reports Run; once NpcSound leaves
        // Run, it is no longer reached.
        mySfx.shutdownEngine();
        myEngine.Gas = 0;
        myEngine.Brake = 1;
        myEngine.Steer = 0;
        myEngine.Reverse = false;
    }
    // ============

    // ==================================================== [[ MOVEMENT METHODS ]]
    // Detect area based entering to startup
    bool checkStartup()
    {
        // Passes when the player's x and z lie within half the zone size of its centre, edges
        // included. Example: with centre (10, 20) and size (4, 6), a player at x 11.5, z 22
        // passes, and one at x 12.5 fails.
        if(StartZone.Position.x >= player.position.x - StartZone.Dimension.x / 2
            && StartZone.Position.x <= player.position.x + StartZone.Dimension.x / 2
            && StartZone.Position.y >= player.position.z - StartZone.Dimension.y / 2
            && StartZone.Position.y <= player.position.z + StartZone.Dimension.y / 2)
        { return true; }
        else
        { return false; }
    }

    // Fwd/Reverse drive or Wait for X seconds.
    void cycleWaypoints()
    {
        // Check for distance and manouver when close enough.
        if (wpDistCurrent <= waypoints[targetedWaypoint].collectRange)
        {
            // The point's limits stay in force for the drive to the next point; they are copied
            // again on every frame spent in range.
            directives.maxKmh = waypoints[targetedWaypoint].maxKmh;
            directives.maxReverseKmh = waypoints[targetedWaypoint].maxReverseKmh;

            switch (waypoints[targetedWaypoint].OnArrival)
            {
                // just continue..
                case NpcStoogePoint.ArrivalOrders.ForwardNext:
                    // Without a direction change, wpContinue completes inside StartCoroutine and
                    // advances the target at once; only a direction change sets waiting.
                    if (!waiting) StartCoroutine(wpContinue(TaskCollection.DriveFwd));
                    break;

                case NpcStoogePoint.ArrivalOrders.ReverseNext:
                    if (!waiting) StartCoroutine(wpContinue(TaskCollection.DriveRvs));
                    break;

                // wait then continue..
                case NpcStoogePoint.ArrivalOrders.WaitBeforeForward:
                    // wpWait sets waiting before its first yield, so later frames inside the range
                    // skip this order.
                    if (!waiting) StartCoroutine(wpWait(true));
                    break;

                case NpcStoogePoint.ArrivalOrders.WaitBlinkLeftFwd:
                    if (!waiting)
                    {
                        StartCoroutine(wpWait(true));
                        // The blinker runs alongside the wait and stays on for the wait time plus
                        // 3 seconds.
                        StartCoroutine(blinkOverride(true));
                    };
                    break;

                case NpcStoogePoint.ArrivalOrders.WaitBlinkRightFwd:
                    if (!waiting)
                    {
                        StartCoroutine(wpWait(true));
                        StartCoroutine(blinkOverride(false));
                    };
                    break;

                case NpcStoogePoint.ArrivalOrders.WaitBeforeReverse:
                    if (!waiting) StartCoroutine(wpWait(false));
                    break;

                // finish..
                case NpcStoogePoint.ArrivalOrders.FinishForwardLoop:
                    // Loop orders restart at index 0 without setting ended, so the route repeats.
                    if (task != TaskCollection.DriveFwd) task = TaskCollection.DriveFwd;
                    targetedWaypoint = 0;
                    break;

                case NpcStoogePoint.ArrivalOrders.FinishReverseLoop:
                    if (task != TaskCollection.DriveRvs) task = TaskCollection.DriveRvs;
                    targetedWaypoint = 0;
                    break;

                case NpcStoogePoint.ArrivalOrders.FinishHold:
                    if (task != TaskCollection.Hold) task = TaskCollection.Hold;
                    // The car stays braked, and ended stops further cycling and the player search.
                    ended = true;
                    break;

                case NpcStoogePoint.ArrivalOrders.FinishPark:
                    if (task != TaskCollection.Park) task = TaskCollection.Park;
                    // convertToParker waits for the engine to stop before handing the car over.
                    StartCoroutine(convertToParker());
                    ended = true;
                    break;

                case NpcStoogePoint.ArrivalOrders.FinishMakeStatic:
                    StartCoroutine(convertToStatic());
                    ended = true;
                    break;

                case NpcStoogePoint.ArrivalOrders.FinishDestory:
                    StartCoroutine(destoryCompletely());
                    ended = true;
                    break;

                case NpcStoogePoint.ArrivalOrders.FinishLeave:
                    leaveIntoFreedom();
                    ended = true;
                    break;
            }

        }
    }
    // ============

    // ==================================================== [[ COROUTINES ]]
    // Switch direction when needed and continue with the next waypoint.
    IEnumerator wpContinue(TaskCollection targetTask)
    {
        // During the fwdRvsSwitchTime pause the old task keeps running; afterwards the task
        // switches unless a contact reaction has taken over.
        if(targetTask != task) 
        {
            waiting = true;
            yield return new WaitForSeconds(directives.fwdRvsSwitchTime);
            waiting = false;
            if(!contactExecuted) task = targetTask;
        }

        // Clamped so that the last point stays targeted: with 5 points, autoID 4 gives target 4
        // again.
        targetedWaypoint = Mathf.Clamp(waypoints[targetedWaypoint].autoID + 1, 0, waypoints.Length - 1);
    }

    // Wait at current position and then go to next waypoint.
    IEnumerator wpWait(bool fwd)
    {
        waiting = true;
        if(task != TaskCollection.Hold) task = TaskCollection.Hold;
        
        // Reads the wait time of the point just reached, because the index moves only after the
        // wait.
        yield return new WaitForSeconds(waypoints[targetedWaypoint].WaitTime);
        targetedWaypoint = Mathf.Clamp(waypoints[targetedWaypoint].autoID + 1, 0, waypoints.Length - 1);

        // A contact reaction during the wait keeps its own task.
        if(!contactExecuted)
        {
            if (fwd)
            { if (task != TaskCollection.DriveFwd) task = TaskCollection.DriveFwd; }
            else
            { if (task != TaskCollection.DriveRvs) task = TaskCollection.DriveRvs; }
        }

        waiting = false;
    }

    // Kindly overriding blinking states.
    IEnumerator blinkOverride(bool left)
    {
        if (left) myFx.BlinkMode = NpcFx.BlinkModes.Left;
        else myFx.BlinkMode = NpcFx.BlinkModes.Right;

        // Read when the coroutine starts, while targetedWaypoint is still the arrival point.
        yield return new WaitForSeconds(waypoints[targetedWaypoint].WaitTime + 3);
        myFx.BlinkMode = NpcFx.BlinkModes.None;
    }

    // SFX shutdown, destroy everything useless (effects, wheels, rigidbody..) and convert the car to be static.
    IEnumerator convertToStatic()
    {
        // WaitForEndOfFrame lets the engine-off check repeat once per frame while Park is
        // enforced.
        while(!mySfx.engineState.Equals(NpcSound.EngineState.Off))
        {
            // Do nice parkings..
            if (task != TaskCollection.Park) task = TaskCollection.Park;
            yield return new WaitForEndOfFrame();
        }

        GameObject allAudios = transform.FindChild("Sfx").gameObject;
        // GetComponentsInChildren includes the "chassie" transform itself, which the name check
        // below keeps.
        Transform[] allFx = transform.FindChild("chassie").GetComponentsInChildren<Transform>();
        NpcWheel[] allWheels = transform.GetComponentsInChildren<NpcWheel>();
        
        // The removals are staggered from 0.2 to 0.6 seconds.
        Destroy(myFx, .2f);
        Destroy(mySfx, .3f);
        Destroy(myEngine, .4f);
        Destroy(allAudios, .5f);
        foreach (Transform t in allFx)
        { if (t.name != "chassie") Destroy(t.gameObject, .5f); }
        foreach (NpcWheel w in allWheels)
        {
            // Each wheel model moves under the car root before its wheel object is destroyed, so
            // the visible mesh stays.
            w.Model.parent = transform;
            Destroy(w.gameObject, .5f);
        }
        // The rigidbody goes last, leaving a fixed object.
        Destroy(rigidbody, .6f);

        Debug.Log ("[NpcStooge]: '" + name.ToUpper() + "' converted to static..");
        Destroy(this);
    }

    // SFX shutdown, destroy everything useless but keep the wheels to give this car a chance to start again.
    IEnumerator convertToParker()
    {
        while(!mySfx.engineState.Equals(NpcSound.EngineState.Off))
        {
            // Do nice parkings..
            if (task != TaskCollection.Park) task = TaskCollection.Park;
            yield return new WaitForEndOfFrame();
        }

        GameObject allAudios = transform.FindChild("Sfx").gameObject;
        NpcWheel[] allWheels = transform.GetComponentsInChildren<NpcWheel>();

        // Fx, sound and engine scripts are removed, but the wheels and rigidbody stay for
        // NpcStatic.
        Destroy(myFx, .2f);
        Destroy(mySfx, .3f);
        Destroy(myEngine, .4f);
        Destroy(allAudios, .5f);
        
        gameObject.AddComponent<NpcStatic>();
        NpcStatic npc = GetComponent<NpcStatic>();
        npc.myWheels = allWheels;
        // myFx can still be read here because its Destroy call is delayed by 0.2 seconds.
        npc.HazardBlinkerLeft = (MeshRenderer)myFx.BlinkerLeft;
        npc.HazardBlinkerRight = (MeshRenderer)myFx.BlinkerRight;
        npc.BrakeLight = (MeshRenderer)myFx.BrakeLights;
        // Both alarm sources come from optional children; a missing child leaves the field null.
        npc.AlarmLoop = transform.FindChild("sfx_alarm_loop") ? transform.FindChild("sfx_alarm_loop").audio : null;
        npc.AlarmQuit = transform.FindChild("sfx_alarm_off") ? transform.FindChild("sfx_alarm_off").audio : null;

        Debug.Log ("[NpcStooge]: '" + name.ToUpper() + "' converted to parking car..");
        Destroy(this);
    }

    // SFX shutdown and destory completely.
    IEnumerator destoryCompletely()
    {
        while(!mySfx.engineState.Equals(NpcSound.EngineState.Off))
        {
            // Do nice parkings..
            if (task != TaskCollection.Park) task = TaskCollection.Park;
            yield return new WaitForEndOfFrame();
        }
        myFx.BlinkMode = NpcFx.BlinkModes.Hazard;
        // The hazard blinkers show for 5 seconds before removal.
        yield return new WaitForSeconds(5);
        // The point group is removed with the car, so anything else referencing it loses it too.
        Destroy(WaypointGroup.gameObject);
        Destroy(gameObject);
    }

    // Hand the car over to the default NPC behaviour and drop the waypoint group.
    void leaveIntoFreedom()
    {
        gameObject.AddComponent<NpcDefault>();
        NpcDefault npc = GetComponent<NpcDefault>();
        npc.castAgainst = LayerMask.GetMask(new string[]{"Default", "chassie", "NpcChassie"});
        Destroy(WaypointGroup.gameObject);
        Destroy(this);
    }
    // ============
	
    // ==================================================== [[ DEBUG METHODS ]]
    void showForDebug()
    {
        string gear = myEngine.Reverse ? "RVS" : "FWD";
        // Calls deviationAngle again, which also re-aims navi.
        outText.text = "Steer: " + myEngine.Steer.ToString("n2") 
            + " [Deviation: " + deviationAngle().ToString("n2") + "deg/s] " 
            + "\nGas: " + myEngine.Gas.ToString("n2") + " Brake: " + myEngine.Brake.ToString("n2") 
            + " [myEngine.Kmh: " + myEngine.Kmh.ToString("n0") + "kmh / " + directives.maxKmh.ToString("n0") 
            + "kmh allowed]" + "\n Gear: " + gear + " Task: [" + task.ToString() + "]";
        // Ray along navi's forward axis, which is the heading toward the target.
        Debug.DrawRay(navi.position, navi.forward, Color.cyan );
    }

    /// <summary>
    /// Besides drawing, the editor pass renames and reorders the point children.
    /// </summary>
    void OnDrawGizmos()
    {
        // Start point of NPC (Startup)
        if (StartZone.Dimension.x > 0 && StartZone.Dimension.y > 0)
        {
	        Gizmos.color = new Color (0.5f, 1, 0, 0.5f);
	        // The zone is drawn 2 units tall at height 1, with Position.y mapped to world z.
	        Gizmos.DrawCube(new Vector3(StartZone.Position.x, 1, StartZone.Position.y), new Vector3(StartZone.Dimension.x, 2, StartZone.Dimension.y));
        }

        if (WaypointGroup)
        {
	        NpcStoogePoint[] waypoints = WaypointGroup.GetComponentsInChildren<NpcStoogePoint>();
	        // OrderBy is stable, so points with equal numbers keep their child order; names that
	        // are not integers count as -1 and sort first.
	        var points = waypoints.OrderBy(
	            rawPoint => GetNumberFromRawPoint(rawPoint)
	        ).ToArray();

	        int lastValue = -2;
	        foreach(NpcStoogePoint point in points)
	        {
	        	int val = GetNumberFromRawPoint(point);
	        	if(val == lastValue)
	        	{
	        		val++;
	        		point.name = val.ToString();
	        	}

	        	lastValue = val;
	        }

	        // Every point is renamed 0, 1, 2 and so on in sorted order.
	        lastValue = -1;
	        foreach(NpcStoogePoint point in points)
	        {
	            lastValue++;
	            point.name = lastValue.ToString();
	        }
	        
	        // Start later rebuilds this array from child order, not from these names.
	        this.waypoints = points;

	        if (this.waypoints.Length > 1)
	        {
	            int n = this.waypoints.Length;
	            for (int i = 0; i < n; i++)
	            {
	                if (i == n - 1) 
	                {
	                    // The last point links back to the first, in red, only when it ends in a
	                    // loop.
	                    if (this.waypoints[i].OnArrival == NpcStoogePoint.ArrivalOrders.FinishForwardLoop || this.waypoints[i].OnArrival == NpcStoogePoint.ArrivalOrders.FinishReverseLoop)
	                    {
	                        Gizmos.color = Color.red;
	                        Gizmos.DrawLine(this.waypoints[i].transform.position + Vector3.up, this.waypoints[0].transform.position + Vector3.up);
	                    }
	                }
	                else if (i + 1 <= n - 1)
	                {
	                    // Segments leaving a point whose order drives in reverse are yellow; all
	                    // others are green.
	                    Gizmos.color = this.waypoints[i].OnArrival == NpcStoogePoint.ArrivalOrders.ReverseNext || this.waypoints[i].OnArrival == NpcStoogePoint.ArrivalOrders.WaitBeforeReverse ? Color.yellow : Color.green;
	                    Gizmos.DrawLine(this.waypoints[i].transform.position + Vector3.up, this.waypoints[i + 1].transform.position + Vector3.up);
	                }
	            }
	        }
		}
    }

    private int GetNumberFromRawPoint(NpcStoogePoint rawPoint)
    {
        int result;
        // Names that are not integers give -1.
        if (!int.TryParse(rawPoint.name, out result))
        {
            result = -1;
        }

        return result;
    }
    // ============
}

/// <summary>
/// Per-point settings that NpcStooge reads when the car comes within collectRange.
/// </summary>
public class NpcStoogePoint : MonoBehaviour
{
    public ArrivalOrders OnArrival;
    /// <summary>
    /// Copied into the car's directives on arrival.
    /// </summary>
    public float maxKmh = 30;
    public float maxReverseKmh = 15;
    /// <summary>
    /// Arrival radius, compared with the car's 3D distance to this point.
    /// </summary>
    public float collectRange = 3;
    /// <summary>
    /// Stays -1 until NpcStooge.Start sets it to the point's array index.
    /// </summary>
    [HideInInspector]
    public int autoID = -1;

    /// <summary>
    /// Pause for the wait orders; the turn blinkers stay on for this plus 3 seconds.
    /// </summary>
    public float WaitTime = 3; // Seconds

    public enum ArrivalOrders
    { 
        ForwardNext, ReverseNext, 
        WaitBeforeForward, WaitBlinkLeftFwd, WaitBlinkRightFwd, WaitBeforeReverse, 
        FinishForwardLoop, FinishReverseLoop, FinishHold, FinishPark, FinishMakeStatic, FinishDestory, FinishLeave
    }

    /// <summary>
    /// Icon drawn one unit above the point, chosen by its order.
    /// </summary>
    void OnDrawGizmos()
    {
        switch(OnArrival)
        {
        case ArrivalOrders.ForwardNext:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_fwd_next");
            break;

        case ArrivalOrders.ReverseNext:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_rvs_next");
            break;

        case ArrivalOrders.WaitBeforeForward:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_fwd_wait");
            break;

        case ArrivalOrders.WaitBeforeReverse:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_rvs_wait");
            break;

        case ArrivalOrders.WaitBlinkLeftFwd:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_fwd_wait_l");
            break;

        case ArrivalOrders.WaitBlinkRightFwd:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_fwd_wait_r");
            break;

        case ArrivalOrders.FinishForwardLoop:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_end_loop_fwd");
            break;

        case ArrivalOrders.FinishReverseLoop:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_end_loop_rvs");
            break;

        case ArrivalOrders.FinishHold:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_end_wait");
            break;

        case ArrivalOrders.FinishPark:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_end_park");
            break;

        case ArrivalOrders.FinishDestory:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_end_destroy");
            break;

        case ArrivalOrders.FinishLeave:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_end_free");
            break;

        case ArrivalOrders.FinishMakeStatic:
            Gizmos.DrawIcon(transform.position + Vector3.up, "gizmo_stooge_case_invariant");
            break;
        }
    }
}
