/*
 * Turns mission text into scene objects and back again. Load hands a text source to
 * MissionDefinition.ReadFromFile to fill the block arrays. If the result passes isBuildable, it
 * instantiates prefabs under the named child transforms "Hints", "NpcsDynamic", "NpcsParking",
 * "Obstacles" and "Zones", then empties each block array. Save runs the reverse path. It reads
 * those children back into blocks, destroying each scene object as it goes, sets the Info include
 * flags from the packed zones, writes the text with MissionDefinition.WriteToFile and then empties
 * the blocks again. The Time* and OptionalTimer properties derive par times from Conditions.
 */
using System;
using UnityEngine;
using System.IO;
using MissionFormat;

[Serializable]
public class Mission : MonoBehaviour
{
    /// <summary>
    /// Theme is overwritten from GamePlayControl on every Save; the include flags are recomputed by
    /// setIncludes.
    /// </summary>
    public InfoBlock Info = new InfoBlock();
    /// <summary>
    /// Start point data. Load requires Point to differ from Vector3.zero, and the gizmo code
    /// rewrites Point.y while the object is selected in the editor.
    /// </summary>
    public StartingBlock Svar = new StartingBlock();
    /// <summary>
    /// The block arrays hold data only between reading and building, or between packing and
    /// writing; after a build or a successful save they are empty arrays.
    /// </summary>
    public HintBlock[] Hints;
    public NpcDynamicBlock[] NpcDynamics;
    public NpcStaticBlock[] NpcStatics;
    public ObstacleBlock[] Obstacles;
    public ZoneBlock[] Zones;
    public ConditionBlock Conditions = new ConditionBlock();

    [NotSaveable]
    public bool loadingDone = false;
    
    [NotSaveable]
    public bool editmode = false;
    
    [NotSaveable]
    public ZoneControl[] presortedZones;

    [NotSaveable]
    public TextAsset File;

    [NotSaveable]
    public string FilePath;

    [NotSaveable]
    public string PackLog;

#region SAVING & LOADING MISSION DATA
    //save the current mission data to file
    public void Save()
    {
        // Both conditions must hold: the target file must already exist, and a GamePlayControl
        // must exist to supply the theme.
        if (System.IO.File.Exists(FilePath) && FindObjectOfType<GamePlayControl>())
        {
            Info.Theme = FindObjectOfType<GamePlayControl>().Theme;
            // Packing destroys the scene objects it reads. If no zones exist it returns false and
            // nothing is written or destroyed.
            if (!PackContentIntoBlocks())
                return;
            // Must follow packing, because it counts stopwatches and trailers from the freshly
            // filled Zones array.
            setIncludes();
			try
            {
                string text = MissionDefinition.WriteToFile(this);
                System.IO.File.WriteAllText(FilePath, text);
                // Reached only after a successful write. If writing throws, the packed blocks stay
                // filled while the scene objects they came from are already gone.
                clearContentBlocks();
            }
            catch(Exception ex)
            {
                Debug.LogError("Error while writing data: " + ex.Message);
                throw;
            }
            
        }
        else
        {
            // The else branch chooses its message by which condition failed: a GamePlayControl is
            // present only when the file is missing.
            if (FindObjectOfType<GamePlayControl>())
                throw new Exception("Unable to locate file at path '" + FilePath + "'!");
            else
                throw new Exception("Saving is only allowed if the scene contains an instance of <GamePlayControl>!");
        }
    }

    //load mission data from file
    public void Load(bool edit)
    {
        try
        {
            if (!edit)
            {
                // Outside edit mode the text comes from gSys.LoadInfo.MissionDef and is parsed
                // only when longer than 20 characters; shorter text leaves the blocks as they
                // were.
                if (gSys.LoadInfo.MissionDef.Length > 20)
                    MissionDefinition.ReadFromFile(this, gSys.LoadInfo.MissionDef);
            }
            else
            {
                // In edit mode the assigned TextAsset is parsed, and nothing is read when none is
                // assigned.
                if (File)
                    MissionDefinition.ReadFromFile(this, File.text);
            }
        }
        catch
        {
            Debug.LogError("Unable to read the file.");
            // A read failure outside edit mode sends the player back to the "loader_m" level; in
            // edit mode it only logs.
            if (!edit)
                Application.LoadLevel("loader_m");
            return;
        }

        // The build runs only on data that passes isBuildable. Otherwise edit mode gets a warning
        // and play mode returns to "loader_m".
        if (!isBuildable)
        {
            if (edit)
                Debug.LogWarning("The file contains not enough information to build a mission.");
            else
                Application.LoadLevel("loader_m");
        }
        else
        {
            BuildContentFromBlocks();
        }
    }

    public bool isBuildable
    {
        get
        {
            // Buildable means at least one zone, SvHash of exactly 16 characters, AvHash of
            // exactly 20, a start point other than the origin, and a camera point other than
            // (1,1,1).
            return Zones.Length > 0 && Info.SvHash.Length == 16 && Info.AvHash.Length == 20 && Svar.Point != Vector3.zero && Svar.CamSelfPoint != Vector3.one;
        }
    }
    #endregion SAVING & LOADING MISSION DATA

#region BUILD CONTENT
    public void BuildContentFromBlocks()
    {
        // Zones are built after the NPCs, which receive only a StartZone id at this point, so
        // presortedZones is filled before loadingDone becomes true.
        buildHints();
        buildNpcsDyn();
        buildNpcsStatic();
        buildObstacles();
        buildZones();
        buildOptionalTask();
        loadingDone = true;
    }

    void buildHints()
    {
        // Each build method skips its section on an empty array, and after building it replaces
        // the array with an empty one so the data is not built twice.
        if (Hints.Length > 0)
        {
            foreach (HintBlock block in Hints)
            {
                // The prefab path comes from the block type, so every hint type needs a matching
                // "Placeable/hint_<Type>" resource.
                string objName = "Placeable/hint_";
                objName += block.Type.ToString();
                
                // X and Z tilt come from RotHV, which autoAlign computed from the ground normal at
                // pack time, and yaw comes from Orientation.
                GameObject obj = Instantiate(Resources.Load<GameObject>(objName), new Vector3(block.TransformData.PosH, block.TransformData.PosGround, block.TransformData.PosV), Quaternion.Euler(new Vector3(block.TransformData.RotHV.x, block.TransformData.Orientation, block.TransformData.RotHV.y))) as GameObject;
                obj.transform.parent = transform.FindChild("Hints").transform;
                obj.name = "hint_" + block.Type.ToString();
                HintPointControl script = obj.GetComponent<HintPointControl>();
                script.EnableOnId = block.OnId;
                script.DisableOnClearedId = block.OffId;
            }
            Hints = new HintBlock[0];
        }
    }

    void buildNpcsDyn()
    {
        if (NpcDynamics.Length > 0)
        {
            foreach (NpcDynamicBlock block in NpcDynamics)
            {
                // Random.Range with int arguments excludes the upper bound, so one of three prefab
                // variants, _1 to _3, is picked per NPC.
                GameObject objNpc = Instantiate(Resources.Load<GameObject>("Npc/Directed/" + block.Type.ToString() + "_" + UnityEngine.Random.Range(1, 4)), new Vector3(block.TransformData.PosH, block.TransformData.PosGround, block.TransformData.PosV), Quaternion.Euler(new Vector3(0, block.TransformData.Orientation, 0))) as GameObject;
                objNpc.transform.parent = transform.FindChild("NpcsDynamic").transform;
                // The suffix is 1000–8998 plus 0–998, giving 1000–9996, so names are random and
                // can repeat.
                objNpc.name = "npc_" + block.Type.ToString() + "_" + (UnityEngine.Random.Range(1000, 9000) + UnityEngine.Random.Range(0, 999)).ToString();
                NpcStooge controlScript = objNpc.GetComponent<NpcStooge>();
                controlScript.StartZone = block.StartZone;
                controlScript.onContact = block.doOnContact;
                controlScript.task = block.initDir;

                // The waypoint group is a sibling of the NPC under "NpcsDynamic" rather than its
                // child, and packNpcsDyn destroys it separately through WaypointGroup.
                GameObject objWayGroup = new GameObject(objNpc.name + "_wpGroup");
                objWayGroup.transform.parent = objNpc.transform.parent;
                for(int i = 0, l = block.WaypointData.Length; i<l; i++)
                {
                    // Each waypoint object is named by its index, keeping the saved order of the
                    // path readable in the hierarchy.
                    GameObject wp = new GameObject(i.ToString());
                    wp.transform.parent = objWayGroup.transform;
                    wp.transform.position = new Vector3(block.WaypointData[i].TransfromData.PosH, block.WaypointData[i].TransfromData.PosGround, block.WaypointData[i].TransfromData.PosV);
                    // Waypoints keep only yaw; the saved data has no tilt for them.
                    wp.transform.rotation = Quaternion.AngleAxis(block.WaypointData[i].TransfromData.Orientation, Vector3.up);
                    NpcStoogePoint controller = wp.AddComponent<NpcStoogePoint>();
                    controller.maxKmh = block.WaypointData[i].maxKmh;
                    controller.maxReverseKmh = block.WaypointData[i].maxReverseKmh;
                    controller.collectRange = block.WaypointData[i].collectRange;
                    controller.OnArrival = block.WaypointData[i].OnArrival;
                    controller.WaitTime = block.WaypointData[i].WaitTime;
                    controller.autoID = block.WaypointData[i].autoID;
                }
                
                controlScript.WaypointGroup = objWayGroup.transform;
            }
            NpcDynamics = new NpcDynamicBlock[0];
        }
    }
    
    void buildNpcsStatic()
    {
        if (NpcStatics.Length > 0)
        {
            foreach (NpcStaticBlock parking in NpcStatics)
            {
                // Parked cars use the same random _1.._3 variant pick as dynamic NPCs but get no
                // control data, only placement.
                GameObject objCar = Instantiate(Resources.Load<GameObject>("Npc/Parking/" + parking.Type.ToString() + "_" + UnityEngine.Random.Range(1, 4)), new Vector3(parking.TransformData.PosH, parking.TransformData.PosGround, parking.TransformData.PosV), Quaternion.Euler(new Vector3(0, parking.TransformData.Orientation, 0))) as GameObject;
                objCar.transform.parent = transform.FindChild("NpcsParking").transform;
                objCar.name = "npc_static_" + parking.Type.ToString() + "_" + (UnityEngine.Random.Range(1000, 9000) + UnityEngine.Random.Range(0, 999)).ToString();
            }
            NpcStatics = new NpcStaticBlock[0];
        }
    }

    void buildObstacles()
    {
        if (Obstacles.Length > 0)
        {
            foreach (ObstacleBlock block in Obstacles)
            {
                string objName = "obstacle_";
                objName += block.Type.ToString();
                // The height is clamped to at least 0.025, so an obstacle saved at or below zero
                // still sits slightly above y = 0.
                GameObject obj = Instantiate(Resources.Load<GameObject>("Placeable/" + objName), new Vector3(block.TransformData.PosH, Mathf.Max(block.TransformData.PosGround, 0.025f), block.TransformData.PosV), Quaternion.Euler(new Vector3(block.TransformData.RotHV.x, block.TransformData.Orientation, block.TransformData.RotHV.y))) as GameObject;
                obj.transform.parent = transform.FindChild("Obstacles").transform;
                obj.name = block.Type.ToString() + "_" + (UnityEngine.Random.Range(1000, 9000) + UnityEngine.Random.Range(0, 999)).ToString();
            }
            Obstacles = new ObstacleBlock[0];
        }
    }

    void buildZones()
    {
        if (Zones.Length > 0)
        {
            // Ids index this array directly, so the zone ids must be exactly 0..Zones.Length-1. An
            // id outside that range throws, and a repeated id overwrites an earlier zone and
            // leaves a null slot.
            presortedZones = new ZoneControl[Zones.Length];
            foreach (ZoneBlock block in Zones)
            {
                string objN = "Placeable/zone_";
                objN += block.Type.ToString();
                // Start zones pick a trailer prefab or a car-specific prefab built from
                // gSys.LoadInfo.Car; for example, car value k becomes "Placeable/zone_Start_"
                // followed by the name of CarName k.
                if (block.Type == ZoneTypes.Start)
                {
                    if (block.isForTrailer)
                        objN += "_trailer";
                    else
                        objN += "_" + ((CarName)gSys.LoadInfo.Car).ToString();
                }
                    
                // Pickup zones always use the trailer prefab, while DriveThru uses it only when
                // flagged for a trailer.
                if (block.Type == ZoneTypes.Pickup)
                    objN += "_trailer";

                if (block.Type == ZoneTypes.DriveThru && block.isForTrailer)
                    objN += "_trailer";

                GameObject obj = Instantiate(Resources.Load<GameObject>(objN), new Vector3(block.TransformData.PosH, block.TransformData.PosGround, block.TransformData.PosV), Quaternion.Euler(new Vector3(block.TransformData.RotHV.x, block.TransformData.Orientation, block.TransformData.RotHV.y))) as GameObject;
                obj.transform.parent = transform.FindChild("Zones").transform;
                obj.name = block.Id.ToString() + "(" + block.Type.ToString() + ")";
                ZoneControl script = obj.GetComponent<ZoneControl>();
                script.Type = block.Type;
                script.ZoneId = block.Id;
                script.sectionTimeType = block.TimerType;
                script.TimeAuthor = block.TimeAuthor;
                // The offsets are percentages over the author time. With TimeAuthor 40 and an
                // offset of 10, the result is 40 × 1.1 = 44, rounded up to 44.
                script.SectionTimeBest = Mathf.CeilToInt(block.TimeAuthor * (1f + (block.TimeBestOffset / 100f)));
                script.SectionTimeTotal = Mathf.CeilToInt(block.TimeAuthor * (1f + (block.TimeTotalOffset / 100f)));
                presortedZones[block.Id] = script;
            }
            Zones = new ZoneBlock[0];
        }
    }

    void buildOptionalTask()
    {
        // An OptionalTask object is created only when a task type is set. setIncludes destroys one
        // again before saving.
        if (Conditions.Type != OptionalTask.TypeCollection.NoTask)
        {
            GameObject taskObj = new GameObject("optionalTask<" + Conditions.Type.ToString() + ">");
            taskObj.transform.parent = transform;
            OptionalTask task = taskObj.AddComponent<OptionalTask>();
            task.Type = Conditions.Type;
            task.Speed = Conditions.Speed;
            task.Distance = Conditions.Distance;
            // The timer is derived through OptionalTimer, not copied from the data.
            task.TimerTime = OptionalTimer;
        }
    }
    #endregion BUILD CONTENT
    
#region PACK MANUALLY EDITED CONTENT
    //allow pack complete set of markers 
    public bool PackContentIntoBlocks()
    {
        // Zones are required; without them nothing is packed, so the other content stays in the
        // scene untouched.
        ZoneControl[] allZones = transform.FindChild("Zones").transform.GetComponentsInChildren<ZoneControl>();
        if (allZones.Length > 0)
        {
            PackLog += "[PackLog]: ";
            // Each pack method reads its objects and destroys them in the same loop, so after this
            // call the scene holds no packed mission content.
            packHints();
            packNpcsDyn();
            packNpcsStatic();
            packObstacles();
            packZones(allZones);
            loadingDone = false;
            Debug.Log(PackLog);
            return true;
        }
        else
        {
            Debug.LogError("[Mission]: PACKING DENIED! It is not allowed to pack a mission without zones!");
            return false;
        }
    }
    
    //allow pack hints
    void packHints()
    {
        // GetComponentsInChildren includes the parent itself and inactive children are skipped, so
        // only active hint objects under "Hints" are packed.
        HintPointControl[] allHints = transform.FindChild("Hints").transform.GetComponentsInChildren<HintPointControl>();
        if (allHints.Length > 0)
        {
            Hints = new HintBlock[allHints.Length];
            for (int i = 0, l = allHints.Length; i < l; i++)
            {
                Hints[i] = new HintBlock();
                Hints[i].Type = allHints[i].Type;
                Hints[i].OnId = allHints[i].EnableOnId;
                Hints[i].OffId = allHints[i].DisableOnClearedId;
                // Only x, z and yaw rounded to whole degrees are read from the scene; height and
                // tilt are recomputed by raycasts below.
                Hints[i].TransformData = new AbstractTransform()
                {
                    PosH = allHints[i].transform.position.x,
                    PosV = allHints[i].transform.position.z,
                    Orientation = Mathf.RoundToInt(allHints[i].transform.eulerAngles.y)
                };
                // Hints get ground height with no offset and without the physics margin.
                Hints[i].TransformData.PosGround = getGroundPoint(new Vector2(Hints[i].TransformData.PosH, Hints[i].TransformData.PosV), 0f, false, allHints[i].name);
                Hints[i].TransformData.RotHV = autoAlign(new Vector2(Hints[i].TransformData.PosH, Hints[i].TransformData.PosV), Hints[i].TransformData.Orientation, Hints[i].Type.ToString());
                DestroyImmediate(allHints[i].gameObject);
            }
            PackLog += "| " + Hints.Length + " hint(s) packed. |";
        }
        else
        {
            Hints = new HintBlock[0];
            PackLog += "| No hints to pack. |";
        }
    }

    //allow pack dynamic NPC's
    void packNpcsDyn()
    {
        NpcStooge[] allNpcDyn = transform.FindChild("NpcsDynamic").transform.GetComponentsInChildren<NpcStooge>();
        if (allNpcDyn.Length > 0)
        {
            NpcDynamics = new NpcDynamicBlock[allNpcDyn.Length];
            for (int i = 0, l = allNpcDyn.Length; i < l; i++)
            {
                NpcDynamics[i] = new NpcDynamicBlock();
                NpcDynamics[i].Type = allNpcDyn[i].Type;
                NpcDynamics[i].TransformData = new AbstractTransform()
                {
                    PosH = allNpcDyn[i].transform.position.x,
                    PosV = allNpcDyn[i].transform.position.z,
                    Orientation = Mathf.RoundToInt(allNpcDyn[i].transform.eulerAngles.y)
                };

                NpcDynamics[i].doOnContact = allNpcDyn[i].onContact;
                NpcDynamics[i].initDir = allNpcDyn[i].task;
                NpcDynamics[i].StartZone = allNpcDyn[i].StartZone;
                // Waypoints are read from the NPC's waypoints array, not from the children of its
                // group object.
                NpcDynamics[i].WaypointData = new WaypointProperty[allNpcDyn[i].waypoints.Length];
                for (int i1 = 0, l1 = allNpcDyn[i].waypoints.Length; i1 < l1; i1++)
                {
                    NpcDynamics[i].WaypointData[i1] = new WaypointProperty()
                    {
                        maxKmh = allNpcDyn[i].waypoints[i1].maxKmh,
                        maxReverseKmh = allNpcDyn[i].waypoints[i1].maxReverseKmh,
                        collectRange = allNpcDyn[i].waypoints[i1].collectRange,
                        OnArrival = allNpcDyn[i].waypoints[i1].OnArrival,
                        WaitTime = allNpcDyn[i].waypoints[i1].WaitTime,
                        autoID = allNpcDyn[i].waypoints[i1].autoID
                    };
                    var transData = new AbstractTransform()
                    {
                        PosH = allNpcDyn[i].waypoints[i1].transform.position.x,
                        PosV = allNpcDyn[i].waypoints[i1].transform.position.z,
                        Orientation = Mathf.RoundToInt(allNpcDyn[i].waypoints[i1].transform.eulerAngles.y)
                    };
                    NpcDynamics[i].WaypointData[i1].TransfromData = transData;
                    // Waypoint heights are measured on the bare ground with no offset.
                    NpcDynamics[i].WaypointData[i1].TransfromData.PosGround = getGroundPoint(new Vector2(transData.PosH, transData.PosV), 0f, false, allNpcDyn[i].name + ": Waypoint " + i1.ToString());
                }
                // The group is destroyed before the NPC because the reference to it is read from
                // the NPC component.
                DestroyImmediate(allNpcDyn[i].WaypointGroup.gameObject);
                DestroyImmediate(allNpcDyn[i].gameObject);
                // The NPC height is sampled after its object is destroyed, so its own collider is
                // gone when the ray is cast. With offset 0.5 plus the 0.1 physics margin, ground
                // at 0 gives 0.6.
                NpcDynamics[i].TransformData.PosGround = getGroundPoint(new Vector2(NpcDynamics[i].TransformData.PosH, NpcDynamics[i].TransformData.PosV), 0.5f, true, "Npc_dynamic_" + NpcDynamics[i].Type.ToString());
            }
            PackLog += "| " + NpcDynamics.Length + " dynamic npc(s) packed! |";
        }
        else
        {
            NpcDynamics = new NpcDynamicBlock[0];
            PackLog += "| No dynamic npcs to pack! |";
        }
    }

    //allow pack static NPC's
    void packNpcsStatic()
    {
        NpcStatic[] allNpcStatic = transform.FindChild("NpcsParking").transform.GetComponentsInChildren<NpcStatic>();
        if (allNpcStatic.Length > 0)
        {
            NpcStatics = new NpcStaticBlock[allNpcStatic.Length];
            for (int i = 0, l = allNpcStatic.Length; i < l; i++)
            {
                NpcStatics[i] = new NpcStaticBlock();
                NpcStatics[i].Type = allNpcStatic[i].Type;
                NpcStatics[i].TransformData = new AbstractTransform()
                {
                    PosH = allNpcStatic[i].transform.position.x,
                    PosV = allNpcStatic[i].transform.position.z,
                    Orientation = Mathf.RoundToInt(allNpcStatic[i].transform.eulerAngles.y)
                };
                // Destroyed before the ground raycast, so the car's own collider is no longer
                // there when getGroundPoint casts down.
                DestroyImmediate(allNpcStatic[i].gameObject);
                NpcStatics[i].TransformData.PosGround = getGroundPoint(new Vector2(NpcStatics[i].TransformData.PosH, NpcStatics[i].TransformData.PosV), 0.5f, true, "npc_parking_" + i.ToString());
            }
            PackLog += "| " + NpcStatics.Length + " parking npc(s) packed! |";
        }
        else
        {
            NpcStatics = new NpcStaticBlock[0];
            PackLog += "| No parking npcs to pack! |";
        }
    }

    //allow pack obstacles
    void packObstacles()
    {
        ObstacleControl[] allObstacles = transform.FindChild("Obstacles").transform.GetComponentsInChildren<ObstacleControl>();
        if (allObstacles.Length > 0)
        {
            Obstacles = new ObstacleBlock[allObstacles.Length];
            for (int i = 0, l = allObstacles.Length; i < l; i++)
            {
                Obstacles[i] = new ObstacleBlock();
                Obstacles[i].Type = allObstacles[i].Type;
                Obstacles[i].TransformData = new AbstractTransform()
                {
                    PosH = allObstacles[i].transform.position.x,
                    PosV = allObstacles[i].transform.position.z,
                    Orientation = Mathf.RoundToInt(allObstacles[i].transform.eulerAngles.y)
                };
                DestroyImmediate(allObstacles[i].gameObject);
                // The per-type lift is 0.41 for SingleCone, 0.54 for Pillar and 0 otherwise, and
                // everything except Barrier also gets the 0.1 physics margin. A SingleCone on
                // ground at y = 0 gets 0.51; a Barrier gets 0.
                Obstacles[i].TransformData.PosGround = getGroundPoint(new Vector2(Obstacles[i].TransformData.PosH, Obstacles[i].TransformData.PosV),
                    Obstacles[i].Type == ObstacleTypes.SingleCone ? 0.41f : (Obstacles[i].Type == ObstacleTypes.Pillar ? 0.54f : 0f),
                    !(Obstacles[i].Type == ObstacleTypes.Barrier), Obstacles[i].Type.ToString());
                Obstacles[i].TransformData.RotHV = autoAlign(new Vector2(Obstacles[i].TransformData.PosH, Obstacles[i].TransformData.PosV), Obstacles[i].TransformData.Orientation, Obstacles[i].Type.ToString());
            }
            PackLog += "| " + Obstacles.Length + " obstacles packed! |";
        }
        else
        {
            Obstacles = new ObstacleBlock[0];
            PackLog += "| No Obstacles to pack! |";
        }
    }

    //allow pack zones
    void packZones(ZoneControl[] allZones)
    {
        // Counts section-timer start zones only for the log line; setIncludes repeats the count
        // for Info.
        int stopWatches = 0;
        if (allZones.Length > 0)
        {
            Zones = new ZoneBlock[allZones.Length];
            for (int i = 0, l = allZones.Length; i < l; i++)
            {
                int zidx = allZones[i].ZoneId;
                // Blocks are stored at their zone id, not in scene order. The ids must therefore
                // be 0..allZones.Length-1 and unique, or the write throws or leaves gaps in Zones.
                Zones[zidx] = new ZoneBlock();
                Zones[zidx].Type = allZones[i].Type;
                Zones[zidx].isForTrailer = allZones[i].TrailerOnly;
                Zones[zidx].TransformData = new AbstractTransform()
                {
                    PosH = allZones[i].transform.position.x,
                    PosV = allZones[i].transform.position.z,
                    Orientation = Mathf.RoundToInt(allZones[i].transform.eulerAngles.y)
                };
                Zones[zidx].TransformData.PosGround = getGroundPoint(new Vector2(Zones[zidx].TransformData.PosH, Zones[zidx].TransformData.PosV), 0f, false, allZones[i].name);
                Zones[zidx].Id = allZones[i].ZoneId;
                Zones[zidx].TimerType = allZones[i].sectionTimeType;
                Zones[zidx].TimeAuthor = allZones[i].TimeAuthor;
                
                Zones[zidx].TransformData.RotHV = autoAlign(new Vector2(Zones[zidx].TransformData.PosH, Zones[zidx].TransformData.PosV), Zones[zidx].TransformData.Orientation, Zones[zidx].Type.ToString());
                if (Zones[zidx].TimerType == ZoneControl.SectionTimeTypes.Start)
                    stopWatches++;
                DestroyImmediate(allZones[i].gameObject);
            }
            PackLog += "| " + Zones.Length + " zones saved! |" + (stopWatches > 0 ? "| " + stopWatches.ToString() + " SectionTimePath saved! |" : string.Empty);
        }
    }

    //clear finished blocks
    void clearContentBlocks()
    {
        // Only the content arrays are reset; Info, Svar and Conditions keep their values.
        Hints = new HintBlock[0];
        NpcDynamics = new NpcDynamicBlock[0];
        NpcStatics = new NpcStaticBlock[0];
        Obstacles = new ObstacleBlock[0];
        Zones = new ZoneBlock[0];
    }
    #endregion PACK AND CLEAR CONTENT BLOCKS

    public void preBuildManually()
    {
        // Searches the whole scene rather than only the "Zones" child and requires the same
        // contiguous, unique ids as buildZones.
        ZoneControl[] allZones = FindObjectsOfType<ZoneControl>();
        presortedZones = new ZoneControl[allZones.Length];
        foreach (var zone in allZones)
            presortedZones[zone.ZoneId] = zone;
    }

    float timeDamper
    {
        get
        {
            // Damps the time offsets for longer missions as max(A / (30 + (A/30) × D), 1). With
            // AuthorTime 60 and D = 1 the result is 60 / 32 = 1.875; with AuthorTime 20 and D = 0
            // it is 0.667, which is raised to 1.
            return Mathf.Max((Conditions.AuthorTime / (30f + ((Conditions.AuthorTime / 30f) * Conditions.TimeOffsetDamper))), 1f);
        }
    }
    public int TimeBest
    {
        get
        {
            // The offset is a percentage divided by the damper. With A = 60, an offset of 15 and a
            // damper of 1.875, 15 / 1.875 = 8%, so 64.8 rounds up to 65.
            return Mathf.CeilToInt(Conditions.AuthorTime * (1f + ((Conditions.TimeBestOffset / timeDamper) / 100f)));
        }
    }
    public int TimeAverage
    {
        get
        {
            // When the average offset is not larger than the best offset, the best offset plus 15
            // is used instead. This keeps the average from being stricter than the best; with
            // equal inputs, ties are still possible after rounding up.
            if (Conditions.TimeBestOffset < Conditions.TimeAverageOffset)
                return Mathf.CeilToInt(Conditions.AuthorTime * (1f + ((Conditions.TimeAverageOffset / timeDamper) / 100f)));
            else
                return Mathf.CeilToInt(Conditions.AuthorTime * (1f + (((Conditions.TimeBestOffset + 15f) / timeDamper) / 100f)));
        }
    }
    public int TimeLeast
    {
        get
        {
            // Extends twice the best-to-average gap past the average. With best 65 and average 70
            // the result is 70 + 5 × 2 = 80.
            return TimeAverage + (TimeAverage - TimeBest) * 2;
        }
    }
    public int OptionalTimer
    {
        get
        {
            if (Conditions.Type != OptionalTask.TypeCollection.NoTask)
            {
                // Timer works as a selector: a negative value gives the author time, 0 gives
                // TimeBest, values above 0 and below 10 give TimeAverage, and 10 or more is used
                // as seconds, rounded up. For example, 12.3 gives 13.
                if(Conditions.Timer < 0f)
                {
                    return Conditions.AuthorTime;
                }
                else if (Conditions.Timer == 0f)
                {
                    return TimeBest;
                }
                else if (Conditions.Timer < 10f)
                {
                    return TimeAverage;
                }
                else
                {
                    return Mathf.CeilToInt(Conditions.Timer);
                }
            }
            // Fallback when no optional task is set.
            return 1200;
        }
    }

    void setIncludes()
    {
        int sw = 0,
            tr = 0;
        //additional scan for stopwatches and trailers
        foreach (var zone in Zones)
        {
            if (zone.TimerType == ZoneControl.SectionTimeTypes.Start)
                sw++;
            if (zone.isForTrailer)
                tr++;
        }
        Info.includeTrailer = tr > 0;
        Info.includeExtraTimer = sw > 0;
        Info.includeAchievement = !(Conditions.Type == OptionalTask.TypeCollection.NoTask);
        // Removes the task object created by buildOptionalTask, which is not itself saved as scene
        // content.
        if (FindObjectOfType<OptionalTask>())
            DestroyImmediate(FindObjectOfType<OptionalTask>().gameObject);
    }

    void OnDrawGizmosSelected()
    {
        if (Svar.Point != Vector3.zero)
        {
            // Writes the start point's height back into Svar while drawing. The ground height is
            // rounded to two decimals and capped at 1; for example, 0.347 becomes 35 / 100 = 0.35.
            Svar.Point.y = Mathf.Min((Mathf.RoundToInt(getGroundPoint(new Vector2(Svar.Point.x, Svar.Point.z), 0f, false, "StartingPoint") * 100f) / 100f), 1f);
            Gizmos.DrawIcon(Svar.Point + (Vector3.up * 0.5f), "gizmo_startpoint");
            Gizmos.color = new Color(0.1f, 0.5f, 1f, 0.334f);
            Gizmos.DrawSphere(Svar.Point + (Vector3.up * 0.5f), 1f);
            Gizmos.color = new Color(0.1f, 0.5f, 1f, 0.667f);
            // The matrix places the ray at the start point turned by Orientation, so the 3-unit
            // ray shows the starting heading. It is reset afterwards so later gizmos are
            // unaffected.
            Gizmos.matrix = Matrix4x4.TRS(Svar.Point, Quaternion.Euler(new Vector3(0f, Svar.Orientation, 0f)), Vector3.one);
            Gizmos.DrawRay((Vector3.up * 0.5f), (Vector3.forward * 3f));
            Gizmos.matrix = Matrix4x4.identity;
        }
    }

    float getGroundPoint(Vector2 pos, float additionalOffset, bool isPhysicObj, string requesterName)
    {
        // Physics objects get an extra 0.1 on top of the requested offset.
        if (isPhysicObj) additionalOffset += 0.1f;
        RaycastHit hit;
        // The ray starts at y = 10 and reaches down to y = -10, so ground above 10 or below -10
        // counts as a miss.
        if (Physics.Raycast(new Vector3(pos.x, 10f, pos.y), Vector3.down, out hit, 20f))
        {
            // Hits on "Ground" are clamped to at least 0. Other colliders return their raw height
            // plus offset, which can be negative. A miss returns the offset alone, as if the
            // ground were at 0.
            if (hit.collider.tag == "Ground")
                return Mathf.Max((hit.point.y + additionalOffset), 0f);
            else
            {
                Debug.Log("[MissionData] INFO: '" + requesterName + "' do not stay on road/square or sidewalk.");
                return hit.point.y + additionalOffset;
            }
        }
        else {
            Debug.LogWarning("[MissionData] CAUTION: Unable to detect any ground collider '" + requesterName + "'.");
            return additionalOffset;
        }
    }

    Vector2 autoAlign(Vector2 point, int heading, string requester)
    {
        RaycastHit hit;
        // Uses a 200-unit ray, far longer than the 20 units in getGroundPoint, so tilt can be
        // found where height sampling misses.
        if (Physics.Raycast(new Vector3(point.x, 10f, point.y), Vector3.down, out hit, 200f))
        {
            // A temporary GameObject is used to compose the rotation and is destroyed before
            // returning.
            Transform t = new GameObject("temp").transform;
            t.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
            // Tilts under 2 degrees are snapped to flat. Euler angles here run from 0 to 360, so a
            // small tilt the other way reads near 360 and is kept.
            t.rotation = Quaternion.Euler((t.eulerAngles.x < 2f) ? 0f : t.eulerAngles.x, (t.eulerAngles.y), (t.eulerAngles.z < 2f) ? 0f : t.eulerAngles.z);
            // Turns the slope-aligned frame about its own up axis by the heading, so the returned
            // x and z tilt match the object's yaw on that slope.
            t.RotateAround(t.position, t.up, heading);
            Quaternion newRot = t.rotation;
            DestroyImmediate(t.gameObject);
            return new Vector2(newRot.eulerAngles.x, newRot.eulerAngles.z);
        }
        else
        {
            Debug.LogError("[MissionData] ERROR: Warning failed to auto align (" + requester + ")");
            // A miss gives no tilt, so the object is built level.
            return Vector2.zero;
        }
    }

}

namespace MissionFormat
{
    [MissionRecord]
    [Serializable]
    public class InfoBlock
    {
        /// <summary>
        /// Load requires this string to be exactly 16 characters, and AvHash exactly 20.
        /// </summary>
        public string SvHash = string.Empty;
        public string AvHash = string.Empty;
        public string AuthorName = "Native";
        [Tooltip("Set the allowed theme for this mission. Loading this mission in a different theme cancel quit to main menu.")]
        public Themes Theme;
        /// <summary>
        /// The three include flags are recomputed from zones and Conditions by setIncludes before
        /// each write.
        /// </summary>
        public bool includeTrailer;
        public bool includeExtraTimer;
        public bool includeAchievement;
        public int EstimatedLength;
    }
}
