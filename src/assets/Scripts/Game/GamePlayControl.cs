/*
 * Runs one mission in the driving scene. Start loads the mission through Mission (a normal load,
 * or one of three edit-mode paths), abandons the run on a theme mismatch, spawns the selected car
 * at the start point and prepares an interstitial. Each Update calls initialize until zones, lives
 * and the start camera are set and the engine runs. After that it counts down mission and sector
 * time, turns damage hits into lost lives, steers the arrow marker and precision readout toward
 * the active zone, and ends the run on any fail or finish condition. zoneCurrentId and TrailerLost
 * are only read here, so zone progress and trailer loss come from outside this class.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlayControl : MonoBehaviour
{
    /// <summary>
    /// One timed sector. Update computes current as total minus the time since offset. Once current
    /// reaches zero, failed becomes true, and because the countdown branch then stops running, it
    /// stays true.
    /// </summary>
    [System.Serializable]
    public class SectorTimer
    {
        public bool enabled;
        public bool failed;
        public float offset;
        public float rating;
        public float best;
        public float total = 15f;
        public float current = 15f;
    }

    /// <summary>
    /// A HUD transform with an on-screen position (vStore) and an off-screen position (vOut).
    /// hudControl blends between them, using controlFac when isControl is set and uiFac otherwise.
    /// </summary>
    [System.Serializable]
    public class HudElementData
    {
        public Transform handle;
        public Vector3 vStore;
        public Vector3 vOut;
        public bool isControl;
    }

    // Infos zu Carconfig
    public Themes Theme;
    /// <summary>
    /// Every edit-mode branch in Start uses EditModeCar, but EditModeMission is used only when
    /// Mission has no File assigned.
    /// </summary>
    public bool EditMode;
    public int EditModeMission;
    public int EditModeCar;

    // Indikatoren Früher "State"
    [HideInInspector]
    public bool missionStarted;
    [HideInInspector]
    public bool missionDone;
    [HideInInspector]
    public bool Paused;
    [HideInInspector]
    public bool TrailerLost;

    // Zonenstrukturen
    [HideInInspector]
    public int zoneCurrentId;
    [HideInInspector]
    public int zonesUndone;
    [HideInInspector]
    public int zonesTotal;
    [HideInInspector]
    public int zoneLast;

    // Missionsleben
    [HideInInspector]
    public int lifeCurrent = 6;
    [HideInInspector]
    public int lifeLast = 6;

    // Missionszeit
    [HideInInspector]
    public float timeCurrent = 1200f;
    [HideInInspector]
    public float timeStarted;
    [HideInInspector]
    public float timeTotal = 1200f;

    // Sektorenszeiten
    [HideInInspector]
    public List<SectorTimer> sectorTimers = new List<SectorTimer>();
    /// <summary>
    /// Index of the newest sector timer. It starts at -1 so that the first
    /// createNewSectorTimerField call moves it to 0, matching the first Add.
    /// </summary>
    private int sectorTimerIndex = -1;

    [HideInInspector]
    public float playerZoneDistance;
    [HideInInspector]
    public float playerZoneAngle;
    /// <summary>
    /// Marker height stored by repositionMarker; Update lifts the arrow above this base as the
    /// player closes in.
    /// </summary>
    [HideInInspector]
    public float arrowFixedHeight;

    // HUD und Spielerkontrollen
    [HideInInspector]
    public bool drawControls;
    [HideInInspector]
    public bool drawUI;
    [HideInInspector]
    public bool optionalIncluded;
    [HideInInspector]
    public int rank;
    [HideInInspector]
    public float zonesRating;
    [HideInInspector]
    public float timeRating;
    [HideInInspector]
    public float lifeRating;
    [HideInInspector]
    public float sectorTimeRating;

    // Referenzen
    [HideInInspector]
    public List<HudElementData> HudElements = new List<HudElementData>();
    [HideInInspector]
    public Transform arrowMarker;
    [HideInInspector]
    public Transform pTrans;
    [HideInInspector]
    public Transform trailerTrans;
    [HideInInspector]
    public Transform trailerLink;
    [HideInInspector]
    public InfometerControl InfoUi;
    [HideInInspector]
    public VehicleCOM pInfo;
    [HideInInspector]
    public ZoneControl zoneActive;

    /// <summary>
    /// Blend factors from 0 (elements at vOut) to 1 (elements at vStore), eased by hudControl.
    /// </summary>
    private float controlFac;
    private float uiFac;
    
    [HideInInspector]
    public OptionalTask optional;
    [HideInInspector]
    public Mission mc;

    /// <summary>
    /// All three are passed to gSys.LogLevelStatus or InterstitialManager.Prepare. Inid is used
    /// normally, and Vaid is used once MissionsSinceVideoAd reaches 8.
    /// </summary>
    public string LogStatsUrl;
    public string Inid;
    public string Vaid;

    /// <summary>
    /// Zones in the order taken from mc.presortedZones; zoneCurrentId indexes into this array.
    /// </summary>
    private ZoneControl[] Zones;

    void Start()
    {
        arrowMarker = GameObject.Find("arrowMarker").transform;
        InfoUi = FindObjectOfType<InfometerControl>();
        mc = FindObjectOfType<Mission>();

        // Outside edit mode a Mission object must already be in the scene; without one the scene
        // loads loader_m and Start stops.
        if (!EditMode)
        {
            if (mc)
            {
                mc.Load(false);
            }
            else
            {
                Debug.LogError("Unable to find an instance of <Mission>.");
                Application.LoadLevel("loader_m");
                return;
            }
        }
        else
        {
            // Edit mode uses the shortest available path. If a mission file is assigned and
            // loaded, only preBuildManually runs. If a file is assigned but not loaded, it loads
            // with true. Otherwise the definition text is read from Resources, e.g. car 2 and
            // mission 5 read Missions/Car2/Mission5.
            if (mc && mc.File && mc.loadingDone)
            {
                gSys.LoadInfo.Car = EditModeCar;
                mc.preBuildManually();
            }
            else if (mc && mc.File)
            {
                gSys.LoadInfo.Car = EditModeCar;
                mc.Load(true);
            }
            else if (mc)
            {
                gSys.LoadInfo.Car = EditModeCar;
                gSys.LoadInfo.Mission = EditModeMission;
                gSys.LoadInfo.MissionDef = ((TextAsset)Resources.Load("Missions/Car" + gSys.LoadInfo.Car + "/Mission" + gSys.LoadInfo.Mission)).text;
                mc.Load(false);
            }
            else
            {
                Debug.LogError("Unable to find an instance of <Mission>.");
                Application.LoadLevel("loader_m");
                return;
            }
        }

        // The scene's Theme must match the mission's theme, or the run is abandoned before any car
        // is spawned.
        if (mc.Info.Theme != Theme)
        {
            Debug.LogError("Try to load a mission in a wrong theme! (Mission Theme: " + mc.Info.Theme + " / World: " + Theme + ")");
            Application.LoadLevel("loader_m");
            return;
        }

        // The car prefab is looked up under Player/ by the CarName name of the selected car index,
        // then rotated only around the vertical axis. pInfo is whichever VehicleCOM
        // FindObjectOfType returns.
        GameObject player = Instantiate(Resources.Load<GameObject>("Player/" + (CarName)gSys.LoadInfo.Car), mc.Svar.Point, Quaternion.Euler(new Vector3(0f, mc.Svar.Orientation, 0f))) as GameObject;
        pTrans = player.transform;
        pInfo = FindObjectOfType<VehicleCOM>();

        // Only a previous run lasting more than 12 seconds (LastLvTime, written when a run ends)
        // counts toward the video counter.
        if (gSys.LoadInfo.LastLvTime > 12)
        {
            gSys.LoadInfo.MissionsSinceVideoAd++;
        }

        // When the counter reaches 8, Vaid is prepared instead of Inid and the counter resets to
        // 0, so the eighth counted run gets Vaid and counting starts over.
        InterstitialManager.Prepare(gSys.LoadInfo.MissionsSinceVideoAd >= 8 ? Vaid : Inid, null);
        InterstitialManager.LoadAd();

        if (gSys.LoadInfo.MissionsSinceVideoAd >= 8)
        {
            gSys.LoadInfo.MissionsSinceVideoAd = 0;
        }

        gSys.LogLevelStatus(LogStatsUrl, LevelLogState.Start, Theme);
    }

    void Update()
    {
        if (missionStarted && !missionDone)
        {
            // Elapsed time is measured from timeStarted, e.g. 45 s after the start the value is
            // 1200 - 45 = 1155.
            timeCurrent = timeTotal - (Time.timeSinceLevelLoad - timeStarted);

            // damage is a one-shot flag. Clearing it here means each time it is raised costs one
            // life and also stops the optional task.
            if (pInfo.damage)
            {
                pInfo.damage = false;
                lifeCurrent--;

                if (optional)
                {
                    optional.StopByHit = true;
                }
            }

            // Only the newest sector timer is tracked. While it is enabled and not failed, the
            // display is started once (if Off), the countdown is shown clamped at zero, and failed
            // is set when it runs out.
            if (sectorTimers.Count > 0 && sectorTimers[sectorTimerIndex].enabled && !sectorTimers[sectorTimerIndex].failed)
            {
                if (InfoUi.timerState == InfometerControl.TimerDisplayStates.Off)
                {
                    InfoUi.stSetState(InfometerControl.TimerDisplayStates.StartUp);
                    playFromLib("sound_timer_start");
                }

                sectorTimers[sectorTimerIndex].current = sectorTimers[sectorTimerIndex].total - (Time.timeSinceLevelLoad - sectorTimers[sectorTimerIndex].offset);
                InfoUi.refreshSectorTime(Mathf.Max(sectorTimers[sectorTimerIndex].current, 0f));
                sectorTimers[sectorTimerIndex].failed = sectorTimers[sectorTimerIndex].current <= 0f;
            }
            else if (InfoUi.timerState != InfometerControl.TimerDisplayStates.Off)
            {
                // Runs while the display is not Off after the timer stopped or failed; the latched
                // failed flag chooses the Failed or Success state and sound.
                if (sectorTimers[sectorTimerIndex].failed)
                {
                    InfoUi.stSetState(InfometerControl.TimerDisplayStates.Failed);
                    playFromLib("sound_timer_failed");
                }
                else
                {
                    InfoUi.stSetState(InfometerControl.TimerDisplayStates.Success);
                    playFromLib("sound_timer_success");
                }
            }

            if (zoneActive)
            {
                // A change of zoneCurrentId means the active zone was cleared. The old zone's
                // distance is parked at 1000 so it no longer reads as close. The next zone becomes
                // active only if one remains, so after the final zone the last one stays active.
                if (zoneCurrentId != zoneLast)
                {
                    InfoUi.lockPrecisionField();
                    playerZoneDistance = zoneActive.distance = 1000f;

                    if (zoneCurrentId < zonesTotal)
                    {
                        zoneActive = Zones[zoneCurrentId];
                    }

                    repositionMarker();
                }

                zoneLast = zoneCurrentId;
                // deltaDist and deltaAngle measure from the player, the trailer or its hitch link,
                // depending on the zone type. The results are written both to the zone and to the
                // player fields.
                playerZoneDistance = zoneActive.distance = deltaDist;
                playerZoneAngle = zoneActive.angle = Mathf.Abs(deltaAngle);

                // The readout appears inside 8 units and shows ratingForDisplay times 10, clamped
                // to 0..100, e.g. 7.3 shows 73.
                InfoUi.displayPrecision(playerZoneDistance < 8f);
                InfoUi.refreshPrecision(Mathf.RoundToInt(Mathf.Clamp(zoneActive.ratingForDisplay * 10f, 0f, 100f)));

                // Within 6 units the arrow rises by up to 0.5 as distance shrinks. At 3 units it
                // is 0.5 * (1 - 3/6) = 0.25 higher; at 0 units it is the full 0.5.
                if (playerZoneDistance < 6f)
                {
                    arrowMarker.position = new Vector3(arrowMarker.position.x, arrowFixedHeight + 0.5f * (1f - (playerZoneDistance / 6f)), arrowMarker.position.z);
                }

                // A pickup zone that reports abstractReady enables the trailer and the hitch
                // display. Its extra condition holds only while the trailer is mounted.
                if (zoneActive.Type == ZoneTypes.Pickup && zoneActive.abstractReady)
                {
                    pInfo.SetTrailer(true);
                    InfoUi.displayHitch(true);
                    zoneActive.abstractConditionDone = pInfo.trailer.mounted;
                }
            }

            InfoUi.refresh(pInfo.Data.VeloKmh, lifeCurrent, zonesUndone);

            // Any of five conditions ends the run: no lives, no zones left, time up, trailer lost,
            // or vehicle stuck.
            if (lifeCurrent == 0 || zonesUndone == 0 || timeCurrent <= 0f || TrailerLost || pInfo.Stucking)
            {
                missionDone = true;
                // Stores the seconds used, rounded up, e.g. timeCurrent 1170.4 gives 30. The next
                // Start reads this for the ad counter.
                gSys.LoadInfo.LastLvTime = Mathf.CeilToInt(1200f - timeCurrent);

                if (pInfo.Data.IsRunning)
                {
                    pInfo.StartEngine();
                }

                if (optionalIncluded)
                {
                    optional.StopByMission = true;
                }

                // Failure wins over success, even when the last zone was cleared in the same frame
                // as a fail condition.
                if ((lifeCurrent == 0 || timeCurrent <= 0f || TrailerLost ||  pInfo.Stucking))
                {
                    if (TrailerLost)
                    {
                        InfoUi.displayHitch(false);
                    }

                    gSys.LogLevelStatus(LogStatsUrl, LevelLogState.Fail, Theme);
                    Instantiate(Resources.Load("UI/ingame_menu/fail"));
                }
                else
                {
                    // rank is computed only on success; on failure it keeps its previous value.
                    rank = getRating();
                    gSys.LogLevelStatus(LogStatsUrl, LevelLogState.Success, Theme);
                    Instantiate(Resources.Load("UI/ingame_menu/success"));
                }
            }
        }
        else if (!missionDone)
        {
            // Until the mission starts, initialize is retried every frame.
            initialize();
        }

        // Escape opens the pause menu once. Paused is set true here and never cleared in this
        // class.
        if (Input.GetKeyUp(KeyCode.Escape) && !Paused && !missionDone)
        {
            Paused = true;
            Instantiate(Resources.Load("UI/ingame_menu/pause"));
        }

        // Runs every frame, including after the mission ends, so HUD elements keep easing toward
        // their targets.
        hudControl();
    }

    /// <summary>
    /// Makes a new sector timer the one Update tracks. Its offset is the current level time, so the
    /// countdown begins now. Earlier timers stay in the list for getRating.
    /// </summary>
    public void createNewSectorTimerField(int timeTotal, int timeBest)
    {
        sectorTimerIndex++;

        sectorTimers.Add(new SectorTimer()
        {
            total = timeTotal,
            offset = Time.timeSinceLevelLoad,
            best = timeBest,
            enabled = true
        });
    }

    /// <summary>
    /// Requires a prior createNewSectorTimerField call, because at index -1 the list access throws.
    /// The rating is 10 times (1 minus Range.Convert01 of the time used, taken over best..total).
    /// </summary>
    public void StopSectorTimerField()
    {
        sectorTimers[sectorTimerIndex].enabled = false;
        Range rng = new Range();
        rng.Min = sectorTimers[sectorTimerIndex].best;
        rng.Max = sectorTimers[sectorTimerIndex].total;
        sectorTimers[sectorTimerIndex].rating = (1f - rng.Convert01(sectorTimers[sectorTimerIndex].total - sectorTimers[sectorTimerIndex].current)) * 10f;
    }

    /// <summary>
    /// Returns 0 with a warning until missionDone. After that it returns a rank from 1 to 9, built
    /// from a weighted score of zone, time, life and, if any exist, sector ratings.
    /// </summary>
    public int getRating()
    {
        if (missionDone)
        {
            // Lives are rated over the range 1 to the starting count 3 + AddLife.
            Range rangeR2 = new Range();
            rangeR2.Min = 1f;
            rangeR2.Max = 3f + mc.Conditions.AddLife;

            // Time uses two ranges, best to average and average to least. timeRating is 5 times (2
            // minus the player's position in both ranges).
            Range rangeTb = new Range();
            rangeTb.Min = mc.TimeBest;
            rangeTb.Max = mc.TimeAverage;

            Range rangeTa = new Range();
            rangeTa.Min = mc.TimeAverage;
            rangeTa.Max = mc.TimeLeast;

            float playerTimeNeed = 1200f - timeCurrent;
            string trating = string.Empty;

            // zonesRating sums the zone ratings and is then divided by zonesTotal to give the
            // mean. trating collects each zone's rating times 10 for the breakdown text.
            foreach (ZoneControl zc in Zones)
            {
                zonesRating += zc.rating;
                trating += " " + zc.ZoneId + ": {" + (zc.rating * 10f).ToString("n1") + "%}";
            }

            zonesRating /= zonesTotal;
            lifeRating = rangeR2.Convert01(lifeCurrent) * 10f;
            timeRating = (2f - (rangeTb.Convert01(playerTimeNeed) + rangeTa.Convert01(playerTimeNeed))) * 5f;
            float finalRating = 0f;

            // Without sector timers the weights are 0.35 zone, 0.35 time and 0.3 life.
            // sectorTimeRating is set to -1 to mark that no sectors were rated.
            if (sectorTimers.Count == 0)
            {
                sectorTimeRating = -1f;
                finalRating = (zonesRating * 0.35f) + (timeRating * 0.35f) + (lifeRating * 0.3f);
                
                // The breakdown goes to a DisplayMissionStats object if one exists, otherwise to
                // the console.
                if (FindObjectOfType<DisplayMissionStats>())
                {
                    FindObjectOfType<DisplayMissionStats>().rating =
                     "[Rating]: Final(" + finalRating.ToString("n2") + ") Zone(" + zonesRating.ToString("n2") + ") Time(" + timeRating.ToString("n2") + ") Life(" + lifeRating.ToString("n2") + ")" +
                    "\n[Zones: " + trating + "]";
                }
                else
                {
                    Debug.Log("[Rating]: Final(" + finalRating.ToString("n2") + ") Zone(" + zonesRating.ToString("n2") + ") Time(" + timeRating.ToString("n2") + ") Life(" + lifeRating.ToString("n2") + ") [Zones: " + trating + "]");
                }
            }
            else
            {
                string src = string.Empty;

                foreach (SectorTimer st in sectorTimers)
                {
                    sectorTimeRating += st.rating;
                    src += " {" + st.rating.ToString("n3") + "(" + (st.total - st.current).ToString("n2") + ")}";
                }

                sectorTimeRating /= sectorTimers.Count;
                // With sectors, life drops to 0.16 and the others use 0.28, e.g. zone 9, time 8,
                // life 10, sector 9 gives 2.52 + 2.24 + 1.6 + 2.52 = 8.88, which is rank 7.
                finalRating = (zonesRating * 0.28f) + (timeRating * 0.28f) + (lifeRating * 0.16f) + (sectorTimeRating * 0.28f);

                if (FindObjectOfType<DisplayMissionStats>())
                {
                    FindObjectOfType<DisplayMissionStats>().rating =
                        "[Rating]: Final(" + finalRating.ToString("n2") + ") Zone(" + zonesRating.ToString("n2") + ") Time(" + timeRating.ToString("n2") + ") Life(" + lifeRating.ToString("n2") + ") Sector(" + sectorTimeRating.ToString("n2") + ")" +
                        "\n[Zones: " + trating + "]" +
                        "\n[Sector: " + src + "]";
                }
                else
                {
                    Debug.Log("[Rating]: Final(" + finalRating.ToString("n2") + ") Zone(" + zonesRating.ToString("n2") + ") Time(" + timeRating.ToString("n2") + ") Life(" + lifeRating.ToString("n2") + ") Sector(" + sectorTimeRating.ToString("n2") + ") [Zones: " + trating + "] [Sector: " + src + "]");
                }
            }

            // Rank 9 also needs a perfect life rating and, when sectors exist, a perfect sector
            // rating. Each threshold is exclusive, e.g. exactly 8.0 gives 5, not 6.
            if (finalRating > 9.8f && lifeRating == 10f && (sectorTimers.Count > 0 ? (sectorTimeRating == 10f) : true))
            {
                return 9;
            }
            else if (finalRating > 9.25f)
            {
                return 8;
            }
            else if (finalRating > 8.75f)
            {
                return 7;
            }
            else if (finalRating > 8f)
            {
                return 6;
            }
            else if (finalRating > 7.5f)
            {
                return 5;
            }
            else if (finalRating > 7f)
            {
                return 4;
            }
            else if (finalRating > 6f)
            {
                return 3;
            }
            else if (finalRating > 5f)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
        else
        {
            Debug.LogWarning("You can not read the rank until the mission is running!");
        }

        return 0;
    }

    /// <summary>
    /// Registers the element and snaps it to its outside position, so it appears only as hudControl
    /// eases its factor up.
    /// </summary>
    public void HudElementAdd(Transform element, Vector3 target, Vector3 outside, bool control)
    {
        HudElementData elm = new HudElementData()
        {
            handle = element,
            vStore = target,
            vOut = outside,
            isControl = control
        };

        elm.handle.position = elm.vOut;
        HudElements.Add(elm);
    }

    void hudControl()
    {
        drawControls = pInfo.Data.IsRunning;

        if ((drawControls && controlFac < 1f) || (!drawControls && controlFac > 0f))
        {
            // Each frame moves the factor a quarter of the way to its target (0.25, 0.4375, 0.578
            // from 0). Values within 0.01 of the target snap to 0 or 1 so the easing can finish.
            controlFac = Mathf.Lerp(controlFac, drawControls ? 1f : 0f, 0.25f);
            controlFac = drawControls && controlFac >= 0.99f ? 1f : !drawControls && controlFac <= 0.01f ? 0f : controlFac;
            pInfo.allowDraw = controlFac > 0.25f;

            foreach (HudElementData element in HudElements)
            {
                if (element.isControl)
                {
                    element.handle.position = Vector3.Lerp(element.vOut, element.vStore, controlFac);
                }
            }
        }

        if ((drawUI && uiFac < 1f) || (!drawControls && uiFac > 0f))
        {
            uiFac = Mathf.Lerp(uiFac, drawUI ? 1f : 0f, 0.25f);
            uiFac = drawUI && uiFac >= 0.99f ? 1f : !drawUI && uiFac <= 0.01f ? 0f : uiFac;

            foreach (HudElementData element in HudElements)
            {
                if (!element.isControl)
                {
                    element.handle.position = Vector3.Lerp(element.vOut, element.vStore, uiFac);
                }
            }
        }
    }

    void repositionMarker()
    {
        // The marker sits 1.25 above the active zone, and that height becomes the base Update
        // raises it from.
        arrowMarker.transform.position = zoneActive.transform.position + new Vector3(0f, 1.25f, 0f);
        arrowFixedHeight = arrowMarker.transform.position.y;
    }

    /// <summary>
    /// Horizontal (x/z) distance to the active zone. Pickup zones marked TrailerOnly measure to the
    /// hitch link, other TrailerOnly zones to the trailer, and all other zones to the player. While
    /// the needed transform is missing, it starts a lookup and returns 1000 so the zone reads as
    /// far away.
    /// </summary>
    float deltaDist
    {
        get
        {
            if (zoneActive.TrailerOnly)
            {
                if (zoneActive.Type == ZoneTypes.Pickup) // PICKUP ZONE
                {
                    if (trailerLink)
                    {
                        return (Vector2.Distance(new Vector2(trailerLink.position.x, trailerLink.position.z), new Vector2(zoneActive.transform.position.x, zoneActive.transform.position.z)));
                    }
                    else
                    {
                        lookForTrailerLinkNow();
                        return 1000f;
                    }
                }
                else // DESTINATION ZONE
                {
                    if (trailerTrans)
                    {
                        return (Vector2.Distance(new Vector2(trailerTrans.position.x, trailerTrans.position.z), new Vector2(zoneActive.transform.position.x, zoneActive.transform.position.z)));
                    }
                    else
                    {
                        lookForTrailerNow();
                        return 1000f;
                    }
                }
            }
            else // OVER ZONE IS ALLOWED
            {
                return (Vector2.Distance(new Vector2(pTrans.position.x, pTrans.position.z), new Vector2(zoneActive.transform.position.x, zoneActive.transform.position.z)));
            }
        }
    }

    /// <summary>
    /// Signed yaw difference in degrees, using the same sources as deltaDist; Update takes its
    /// absolute value. It returns 100 until the trailer or link is found.
    /// </summary>
    float deltaAngle
    {
        get
        {
            if (zoneActive.TrailerOnly)
            {
                if (zoneActive.Type == ZoneTypes.Pickup) // PICKUP ZONE
                {
                    if (trailerLink)
                    {
                        return Mathf.DeltaAngle(trailerLink.eulerAngles.y, zoneActive.transform.eulerAngles.y);
                    }
                    else
                    {
                        Debug.Log("[GamePlayControl]: Looking for trailer link!");
                        lookForTrailerLinkNow();
                        return 100f;
                    }
                }
                else // DESTINATION ZONE
                {
                    if (trailerTrans)
                    {
                        return Mathf.DeltaAngle(trailerTrans.eulerAngles.y, zoneActive.transform.eulerAngles.y);
                    }
                    else
                    {
                        Debug.Log("[GamePlayControl]: Looking for trailer!");
                        lookForTrailerNow();
                        return 100f;
                    }
                }
            }
            else // OVER ZONE IS ALLOWED
            {
                return Mathf.DeltaAngle(pTrans.eulerAngles.y, zoneActive.transform.eulerAngles.y);
            }
        }
    }

    /// <summary>
    /// Player position on the ground plane, or the origin before the car exists.
    /// </summary>
    public Vector2 Player2dPosition
    {
        get
        {
            return pTrans ? new Vector2(pTrans.position.x, pTrans.position.z) : Vector2.zero;
        }
    }

    void lookForTrailerNow()
    {
        if (FindObjectOfType<TrailerControl>())
        {
            trailerTrans = FindObjectOfType<TrailerControl>().transform;
        }
    }

    /// <summary>
    /// The link is searched as a child named link of the vehicle, and only once a TrailerControl
    /// exists in the scene.
    /// </summary>
    void lookForTrailerLinkNow()
    {
        if (FindObjectOfType<TrailerControl>())
        {
            trailerLink = pInfo.transform.FindChild("link");
        }
    }

    /// <summary>
    /// Instantiates the Effects prefab of that name; Update plays its timer sounds this way.
    /// </summary>
    public void playFromLib(string filename)
    {
        Instantiate(Resources.Load("Effects/" + filename));
    }

    void initialize()
    {
        // The setup block runs once, because drawUI stays false until it completes. It waits for
        // the mission to finish loading and for the vehicle to exist.
        if (mc && mc.loadingDone && pInfo && !drawUI)
        {
            Zones = mc.presortedZones;
            zonesUndone = zonesTotal = Zones.Length;
            // With zoneCurrentId at its default 0, the first presorted zone becomes active.
            zoneActive = Zones[zoneCurrentId];
            zoneActive.state = ZoneControl.States.Active;
            zoneActive.distance = 1000f;
            // Lives start at 3 plus AddLife, the top of getRating's life range.
            lifeCurrent = lifeLast = 3 + mc.Conditions.AddLife;
            pInfo.vCamera.SetStaticView(mc.Svar.CamSelfPoint, mc.Svar.CamLookPoint);
            
            if (FindObjectOfType<OptionalTask>())
            {
                optional = FindObjectOfType<OptionalTask>();
                optionalIncluded = true;
                optional.WriteInfo();
                InfoUi.optSetup(optionalIncluded, optional.description, optional.respond);
            }
            else
            {
                InfoUi.optSetup(optionalIncluded, string.Empty, string.Empty);
            }

            repositionMarker();
            drawUI = true;
        }

        // The mission clock starts only once the engine runs after setup.
        if (!missionStarted && drawUI && pInfo.Data.IsRunning)
        {
            if (optional)
            {
                optional.StartUpNow(pInfo, this);
            }

            drawControls = pInfo.vInput.mKeys.Clickable = true;
            pInfo.startCamCorrection(mc.Svar.CamReleaseDistance);
            timeStarted = Time.timeSinceLevelLoad;
            repositionMarker();
            missionStarted = true;
        }
    }
}
