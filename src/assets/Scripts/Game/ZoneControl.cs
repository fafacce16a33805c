using UnityEngine;

public class ZoneControl : MonoBehaviour
{
    public enum SectionTimeTypes { None, Start, Stop }
    public enum States { Waiting, Active, Cleared }

    // Set by the mission (Mission.buildZones)
    [HideInInspector]
    public ZoneTypes Type;
    [HideInInspector]
    public int ZoneId;
    [HideInInspector]
    public SectionTimeTypes sectionTimeType;
    [HideInInspector]
    public int TimeAuthor;
    [HideInInspector]
    public int SectionTimeBest;
    [HideInInspector]
    public int SectionTimeTotal;

    // Set on the "_trailer" prefabs: the trailer, not the car, must reach this zone
    public bool TrailerOnly;

    // How long the car must stand still inside a parking zone
    public float HoldTime = 1.5f;

    // Written each frame by GamePlayControl while this zone is the active one
    [HideInInspector]
    public float distance = 1000f;
    [HideInInspector]
    public float angle = 180f;

    // 0 to 10: the precision reached (rating is kept once cleared)
    [HideInInspector]
    public float rating;
    [HideInInspector]
    public float ratingForDisplay;

    // Pick-up hand-shake: ready to hitch, and hitched (reported back by GamePlayControl)
    [HideInInspector]
    public bool abstractReady;
    [HideInInspector]
    public bool abstractConditionDone;

    [HideInInspector]
    public States state;

    private GamePlayControl gpc;
    private NaviGuide guide;
    private float heldSince = -1f;
    private float closest = 1000f;
    private bool guiding;

    void Start()
    {
        // Either lookup may come back empty. Update stops on a missing GamePlayControl, and
        // guideNear on a missing NaviGuide.
        gpc = FindObjectOfType<GamePlayControl>();
        guide = FindObjectOfType<NaviGuide>();

        // a pick-up zone brings its trailer along: from here on it stands on its own
        foreach (TrailerControl trailer in GetComponentsInChildren<TrailerControl>())
            trailer.transform.parent = null;
    }

    void Update()
    {
        // Only the zone whose ZoneId equals gpc.zoneCurrentId runs. clear() increments that id, so
        // zones clear strictly one after another, and a cleared zone never runs again.
        if (state == States.Cleared || !gpc || !gpc.missionStarted || gpc.missionDone || gpc.zoneCurrentId != ZoneId)
            return;

        state = States.Active;
        // closest only shrinks, so a drive-thru keeps its best point of the pass.
        closest = Mathf.Min(closest, distance);

        Range distRange = Type == ZoneTypes.DriveThru ? gReg.PrecisionPassing : Type == ZoneTypes.Pickup ? gReg.PrecisionParkingPickup : TrailerOnly ? gReg.PrecisionParkingTrailer : gReg.PrecisionParking;
        Range angleRange = TrailerOnly ? gReg.PrecisionAngelTrailer : gReg.PrecisionAngel;
        // A drive-thru checks distance only; every other type also needs the angle within range.
        bool inRange = distance <= distRange.Max && (Type == ZoneTypes.DriveThru || angle <= angleRange.Max);

        // A drive-thru rates its closest distance; the other types average distance and angle. If
        // Convert01 gives 0.2 and 0.4, the rating is (1 - 0.3) * 10 = 7. It is clamped to 0..10
        // only in clear().
        ratingForDisplay = Type == ZoneTypes.DriveThru ? (1f - distRange.Convert01(closest)) * 10f : (1f - (distRange.Convert01(distance) + angleRange.Convert01(angle)) * 0.5f) * 10f;

        switch (Type)
        {
            case ZoneTypes.DriveThru:
                // rated at the closest point of the pass, once the car moves away from it
                if (closest <= distRange.Max && distance > closest)
                    clear();
                break;

            case ZoneTypes.Pickup:
                // This latches: once the car has been in range, ready stays set even if it drifts
                // out, until GamePlayControl reports the hitch.
                abstractReady = inRange || abstractReady;
                if (abstractReady && abstractConditionDone)
                    clear();
                else
                    guideNear(abstractReady, 0f);
                break;

            default:
                // Without pInfo the car never counts as standing, so a parking zone cannot clear.
                bool standing = gpc.pInfo && gpc.pInfo.Data.VeloKmh < 0.5f;
                if (inRange && standing)
                {
                    // The hold must be unbroken: leaving the range or moving resets heldSince to
                    // -1 below.
                    if (heldSince < 0f)
                        heldSince = Time.time;
                    // Progress for the guide: 0.75 s into a 1.5 s hold gives 0.5.
                    guideNear(true, (Time.time - heldSince) / HoldTime);
                    if (Time.time - heldSince >= HoldTime)
                        clear();
                }
                else
                {
                    heldSince = -1f;
                    guideNear(false, 0f);
                }
                break;
        }
    }

    // Match when near, Wait (with its progress) while the condition is held, uTurn when facing away
    void guideNear(bool holding, float progress)
    {
        if (!guide)
            return;

        // The guide is driven only within 8 units. The guiding flag makes the hand-back to Next
        // happen once, on leaving, not every frame.
        if (distance < 8f)
        {
            guiding = true;
            // Facing more than 90 degrees away asks for a U-turn.
            guide.state = holding ? NaviGuide.GuideStates.Wait : angle > 90f ? NaviGuide.GuideStates.uTurn : NaviGuide.GuideStates.Match;
            if (holding)
                guide.SetBuckets(Mathf.Clamp01(progress));
        }
        else if (guiding)
        {
            guiding = false;
            guide.state = NaviGuide.GuideStates.Next;
            guide.BucketsState(false);
        }
    }

    void clear()
    {
        state = States.Cleared;
        rating = ratingForDisplay = Mathf.Clamp(ratingForDisplay, 0f, 10f);

        if (guide)
        {
            guide.state = NaviGuide.GuideStates.Cleared;
            guide.BucketsState(false);
        }

        // A Start zone opens a sector timer; a Stop zone closes one only while any exists.
        if (sectionTimeType == SectionTimeTypes.Start)
            gpc.createNewSectorTimerField(SectionTimeTotal, SectionTimeBest);
        else if (sectionTimeType == SectionTimeTypes.Stop && gpc.sectorTimers.Count > 0)
            gpc.StopSectorTimerField();

        foreach (Renderer r in GetComponentsInChildren<Renderer>())
            r.enabled = false;

        // Hands over to the next zone; zonesUndone counts the zones still to clear.
        gpc.zoneCurrentId++;
        gpc.zonesUndone--;
    }
}
