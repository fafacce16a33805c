/*
 * Runs one optional side task during a mission and reports its result. WriteInfo fills the
 * description and status text by Type and system language. StartUpNow stores the player and
 * controller, starts the time base and the scrolling OK text, and sets Running. Each Update then
 * runs the mode method for Type and pushes respond to the info UI. Once the mission stop flag, the
 * hit flag, a timeout or a failed condition ends the task, evaluateNow runs once to set the final
 * status and play a success or failure sound.
 */
using UnityEngine;
using System.Collections;

public class OptionalTask : MonoBehaviour 
{
    public enum States { Waiting, Running, Evaluate, Complete, Failed, FailedHit, FailedTime }
    public enum TypeCollection { OnlyForward, OnlyReverse, SlowerAsSpeed, GetSpeed, DistanceLimit, TimeLimit, SteerOnlyLeft, SteerOnlyRight, NoTask }
    public TypeCollection Type = TypeCollection.TimeLimit;

    public float Speed = 80f;
    public float Distance = 100f;
    public float TimerTime = 100f;
    public float BrakeDuration = 10f;

    public bool StopByHit;
    public bool StopByMission;
    public bool closed;

    [HideInInspector]
    public string description = string.Empty;
    [HideInInspector]
    public string respond = string.Empty;
    [HideInInspector]
    public string floatingMsg;

    public States Status = States.Waiting;
    /// <summary>
    /// 0 means ongoing, 1 means the GetSpeed target was reached and 2 means the condition failed;
    /// evaluateNow treats 2 as Failed ahead of every other outcome.
    /// </summary>
    private int currentConditionState;

    private bool startTrackingDistance;
    /// <summary>
    /// Set only in WriteInfo, so the mode texts are English unless WriteInfo ran with German as the
    /// system language.
    /// </summary>
    private bool de;

    /// <summary>
    /// Distance summed by trackDistance. It is never reset, so separate violations add up.
    /// </summary>
    private float distTreshold;
    private float distThisFrame;
    /// <summary>
    /// Seconds left, written as a side effect of reading timeLimit; the mode texts show the value
    /// from the last read.
    /// </summary>
    private float timeTreshold;
    private float timeTresholdCache;
    private float timeOffset;
    private float highestSpeed;
    private Vector3 lastPos;

    private VehicleCOM player;
    private GamePlayControl gpc;

    public void WriteInfo()
    {
        de = gSys.Info.SysLang == "German";

        switch (Type)
        {
            case TypeCollection.OnlyForward:
                description = de ? "Fahre nicht rückwärts." : "Do not drive reverse.";
                respond = de ? "WARTE" : "WAITING";
                break;
            case TypeCollection.OnlyReverse:
                description = de ? "Fahre nicht vorwärts." : "Do not drive forward.";
                respond = de ? "WARTE" : "WAITING";
                break;
            case TypeCollection.GetSpeed:
                description = de ? "Erreiche die\nGeschwindigkeit." : "Reach the shown speed.";
                // For speed, distance and time tasks, respond starts as the target value,
                // formatted n0 without decimals.
                respond = Speed.ToString("n0") + "kmh";
                break;
            case TypeCollection.SlowerAsSpeed:
                description = de ? "Fahre nicht schneller als.." : "Stay below the shown speed.";
                respond = Speed.ToString("n0") + "kmh";
                break;
            case TypeCollection.DistanceLimit:
                description = de ? "Begrenzte Fahrstrecke." : "Limited driving distance.";
                respond = Distance.ToString("n0") + "m";
                break;
            case TypeCollection.TimeLimit:
                description = de ? "Beende die Mission vor\nAblauf der Zeit." : "Complete the mission before\nthe expiration of time.";
                respond = TimerTime.ToString("n0") + "s";
                break;
            case TypeCollection.SteerOnlyLeft:
                description = de ? "Lenke niemals nach Rechts." : "Do not steer to the right.";
                respond = de ? "WARTE" : "WAITING";
                break;
            case TypeCollection.SteerOnlyRight:
                description = de ? "Lenke niemals nach Links." : "Do not steer to the left.";
                respond = de ? "WARTE" : "WAITING";
                break;
        }
    }

    /////

    public void StartUpNow(VehicleCOM getPlayer, GamePlayControl controller)
    {
        player = getPlayer;
        gpc = controller;
        // Time origin for timeLimit; TimerTime counts from here.
        timeOffset = Time.time;
        StartCoroutine(scrollMessage());
        Status = States.Running;
    }

    void Update()
    {
        if (Status == States.Running)
        {
            switch (Type)
            {
                case TypeCollection.OnlyForward:
                    modeOnlyFwdRvs(true);
                    break;
                case TypeCollection.OnlyReverse:
                    modeOnlyFwdRvs(false);
                    break;
                case TypeCollection.TimeLimit:
                    modeTimeLimit();
                    break;
                case TypeCollection.GetSpeed:
                    modeGetSpeed();
                    break;
                case TypeCollection.SlowerAsSpeed:
                    modeSlowerAsSpeed();
                    break;
                case TypeCollection.DistanceLimit:
                    modeDistanceLimit();
                    break;
                case TypeCollection.SteerOnlyLeft:
                    modeOnlySteerLR(true);
                    break;
                case TypeCollection.SteerOnlyRight:
                    modeOnlySteerLR(false);
                    break;
            }

            //running calculation and forwarding info to gui component
            gpc.InfoUi.refreshOptional(respond, 0);

            //set states yo
            if (StopByMission || timeLimit <= 0f || StopByHit || currentConditionState == 2)
            {
                // Setting Evaluate stops Update from running the modes again, so evaluateNow runs
                // once. A timeout ends every task type, not only TimeLimit.
                Status = States.Evaluate;
                evaluateNow();
            }
        }
    }

    //modes update method
    //mode unlimited forward carriage OR reverse
    private void modeOnlyFwdRvs(bool fwd)
    {
        // A negative Gear counts as a violation for forward-only; a Gear of 0 or above counts for
        // reverse-only.
        if ((player.Data.Gear < 0 && fwd) || (player.Data.Gear > -1 && !fwd))
        {
            respond = (de ? "ACHTUNG" : "CAUTION") + " (" + timeTreshold.ToString("n0") + "s)";

            // Distance counts only while moving faster than 0.1 km/h. Stopping clears
            // startTrackingDistance, so the next counted frame starts from the current position.
            if (player.Data.VeloKmh > 0.1f)
            {
                trackDistance();
                startTrackingDistance = true;
            }
            else
                startTrackingDistance = false;
        }
        else
        {
            respond = floatingMsg + " (" + timeTreshold.ToString("n0") + "s)";
            startTrackingDistance = false;
        }

        // More than 4 units of summed violation distance fails the task; for example, 3 then 2
        // gives 5 > 4.
        currentConditionState = distTreshold > 4f ? 2 : 0;
    }

    //mode steering only left OR right
    private void modeOnlySteerLR(bool left)
    {
        // Steering between -0.1 and 0.1 is ignored as a dead zone; in this mode the speed
        // threshold is 1 km/h.
        if ((player.vInput.Steer < -0.1f && !left) || (player.vInput.Steer > 0.1f && left))
        {
            respond = (de ? "ACHTUNG" : "CAUTION") + " (" + timeTreshold.ToString("n0") + "s)";

            if (player.Data.VeloKmh > 1f)
            {
                trackDistance();
                startTrackingDistance = true;
            }
            else
                startTrackingDistance = false;
        }
        else
        {
            respond = floatingMsg + " (" + timeTreshold.ToString("n0") + "s)";
            startTrackingDistance = false;
        }

        currentConditionState = distTreshold > 4f ? 2 : 0;
    }

    private void modeTimeLimit()
    {
        respond = timeLimit.ToString("n0") + "s";
        // On timeout this sets 2, so evaluateNow reports Failed rather than FailedTime for this
        // type.
        currentConditionState = timeLimit <= 0f ? 2 : 0; //shout translate to (2)
    }

    private void modeGetSpeed()
    {
        // Ceil rounds the speed up: 63.2 km/h records 64, which is shown as 64/80 when Speed is
        // 80.
        highestSpeed = Mathf.Max(Mathf.Ceil(player.Data.VeloKmh), highestSpeed);
        respond = Mathf.Min(highestSpeed, Speed).ToString("n0") + "/" + Speed.ToString("n0") + " kmh (" + timeTreshold.ToString("n0") + "s)";
        // Reaching Speed gives 1, which does not end the task by itself. Once StopByMission is
        // set, a 1 leads to Complete and an unmet target gives 2 and Failed; a timeout first gives
        // FailedTime.
        currentConditionState = highestSpeed >= Speed ? 1 : !StopByMission ? 0 : 2; //dont translate bruh, requirements checkin'..
    }

    private void modeSlowerAsSpeed()
    {
        highestSpeed = Mathf.Max(Mathf.Ceil(player.Data.VeloKmh), highestSpeed);
        respond = "max. " + Speed.ToString("n0") + " kmh (" + timeTreshold.ToString("n0") + "s)";
        // Because of the ceiling, 80.1 km/h counts as 81 and fails a limit of 80, while exactly 80
        // passes.
        currentConditionState = highestSpeed > Speed ? 2 : 0; //shout translate to (2)
    }

    private void modeDistanceLimit()
    {
        trackDistance();
        startTrackingDistance = true;
        respond = (Mathf.Max(0f, Distance - distTreshold)).ToString("n0") + "m" + (de ? " übrig" : " remaining") + " (" + timeTreshold.ToString("n0") + "s)";
        // Fails once less than 1 is left: a Distance of 100 with 99.2 travelled leaves 0.8. The
        // display clamps at 0.
        currentConditionState = Distance - distTreshold < 1f ? 2 : 0; //shout translate to (2)
    }

    private float timeLimit
    {
        // For example, TimerTime 100 started at Time.time 20 and read at 50 gives 100 - 30 = 70
        // seconds left.
        get { return timeTreshold = TimerTime - (Time.time - timeOffset); }
    }

    /// <summary>
    /// Precedence is failed condition, then hit, then timeout, then Complete. UI code 1 marks
    /// success and 2 marks failure, against 0 while running.
    /// </summary>
    private void evaluateNow()
    {
        //state could be anything
        if (currentConditionState == 2)
            Status = States.Failed;

        else if (StopByHit)
            Status = States.FailedHit;

        else if (timeLimit <= 0f)
            Status = States.FailedTime;

        else
            Status = States.Complete;

        //put info (ui, sound)
        if (Status == States.Complete)
        {
            gpc.InfoUi.refreshOptional(respond, 1);
            gpc.playFromLib("sound_timer_success");
        }
        else
        {
            gpc.InfoUi.refreshOptional(respond, 2);
            gpc.playFromLib("sound_achive_failed");
        }
    }

    private void trackDistance()
    {
        // When tracking was off, lastPos is moved to the current position, so the first counted
        // frame adds 0 instead of the gap since the last violation.
        if (!startTrackingDistance) lastPos = player.transform.position;
        // Rounds to three decimals: 0.12345 becomes 123 / 1000 = 0.123.
        distThisFrame = Mathf.RoundToInt(Vector3.Distance(lastPos, player.transform.position) * 1000f) / 1000f;
        distTreshold += distThisFrame;
        lastPos = player.transform.position;
    }

    private IEnumerator scrollMessage()
    {
        // Cycles an OK marquee every 0.3 s, 2.4 s per loop, which the direction and steering modes
        // show while there is no violation. It stops only when StopByHit is set.
        while (!StopByHit)
        {
            floatingMsg = ".....O"; yield return new WaitForSeconds(0.3f);
            floatingMsg = "....OK"; yield return new WaitForSeconds(0.3f);
            floatingMsg = "...OK."; yield return new WaitForSeconds(0.3f);
            floatingMsg = "..OK.."; yield return new WaitForSeconds(0.3f);
            floatingMsg = ".OK..."; yield return new WaitForSeconds(0.3f);
            floatingMsg = "OK...."; yield return new WaitForSeconds(0.3f);
            floatingMsg = "K....."; yield return new WaitForSeconds(0.3f);
            floatingMsg = "......"; yield return new WaitForSeconds(0.3f);
        }

        floatingMsg = "......";
    }

    //editor notify
    void OnDrawGizmosSelected()
    {
        // Editor callback while the object is selected. NoTask has no case in WriteInfo or Update,
        // so it is switched to TimeLimit and an error is logged.
        if (Type == TypeCollection.NoTask)
        {
            Type = TypeCollection.TimeLimit;
            Debug.LogError("[OptionalTask]: Using 'NoTask' is for internal data format only, delete this object instead!");
        }
    }
}
