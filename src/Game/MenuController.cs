//=====
using UnityEngine;
//---
using System.Collections;
//---
//=====

[RequireComponent(typeof(UiClickManager))]
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Each page's data block carries two hidden flags: active says the page should be shown, and
    /// init says its toggle setup has run. Update compares the two every frame. It runs setup when
    /// a page is active but not yet set up, and teardown when a page is set up but no longer
    /// active.
    /// </summary>
    public MainMenuData    MenuMain        ;
    public MainAboutData   MenuAbout       ;
    public SettingsMenuData MenuSettings    ;
    public SettingsMenuScaleData MenuSettingsScale;
    public CarSelectData    MenuCarSelect   ;
    public MissionSelectData MenuMissionSelect;
    public MissionDisplayData MissionDisplay;
    
    /// <summary>
    /// Receives Blend(true) when the settings or mission select page opens, and Blend(false) when
    /// it closes. The blend is skipped when moving straight to the scale page or to the mission
    /// display.
    /// </summary>
    public Superblend      SuperBlend      ;
    
    public Camera          Cam             ;
    /// <summary>
    /// Transform that the camera is aimed at after both have been eased toward their targets in
    /// LateUpdate.
    /// </summary>
    public Transform       Look            ;

    /// <summary>
    /// One entry per page of mission cards, with six buttons each; built on entering mission select
    /// and emptied on leaving.
    /// </summary>
    [HideInInspector] public MissionDictData[]MissionDict        ;
            /// <summary>
            /// A value of -1 means no mission page is shown, and missionTreeBrowse skips all card
            /// animation while it stays negative.
            /// </summary>
            private   int           PageCurrent     = -1      ;
            /// <summary>
            /// The PageCurrent seen at the end of the last missionTreeBrowse call; a difference
            /// marks a page change and restarts the transition clock.
            /// </summary>
            private   int           PageLast                  ;
            /// <summary>
            /// Number of full six-card pages, computed by integer division in missionTreeBuild.
            /// </summary>
            private   int           PageTotal                 ;
    
    /// <summary>
    /// Holds the shared display materials and the currently spawned car model.
    /// </summary>
    public  DisplayCarData  LoadedCar       ;
    public  LightLeakData   LightLeak       ;
    
    public  AudioSource     SfxButton       ;
    public  AudioSource     SfxDialog       ;

    /// <summary>
    /// Direction passed to the card transitions: Previous sets it true and Next sets it false. The
    /// incoming and outgoing pages get opposite values.
    /// </summary>
    private bool            PagesOutR       ;
    /// <summary>
    /// True from LoadCar until UpdateMaterials has assigned every texture and waited half a second.
    /// While it is set, Next and Previous are ignored.
    /// </summary>
    private bool            isLoading       ;
    /// <summary>
    /// Set by rescanCarStats when any unlock condition of the shown car is not done; it blocks the
    /// Enter button.
    /// </summary>
    private bool            isLocked        ;

    /// <summary>
    /// Index of the shown car, cast to CarName and used to index gReg.AccInfo.Car; it wraps within
    /// 0 to NumberOfCars - 1.
    /// </summary>
    private int             currentCar      ;
    
    /// <summary>
    /// Time.time at which the current mission page transition started.
    /// </summary>
    private float           tOff            ;
    /// <summary>
    /// Transition progress, growing by 1.334 per second from tOff.
    /// </summary>
    private float           fac             ;

    /// <summary>
    /// Target field of view that LateUpdate eases the camera toward; set by the page toggles.
    /// </summary>
    private float           camFovTarget    ;
    /// <summary>
    /// Seconds the pointer has been held down without a break on the About page.
    /// </summary>
    private float           dbFac           ;

    /// <summary>
    /// Camera position target written by each page's toggle when the page is activated.
    /// </summary>
    private Vector3         camPosTarget    ;
    private Vector3         lookPosTarget   ;

    /// <summary>
    /// Scene instances found once in Start and cloned with Instantiate for mission cards, the
    /// mission dialog and unlock hints.
    /// </summary>
    private MenuMissionButton mbTemplate    ;
    private MenuMissionDialog mdTemplate    ;
    private MenuUnlockInfo  muiTemplate     ;

    private UiClickManager  cm              ;

    //=====    Unity    ========================================

    //========  Start   ========================================
    void Start()
    {
        // RequireComponent guarantees this component exists; its Clicked, IsHeldDown and
        // releasePixel drive all input handling below.
        cm = GetComponent<UiClickManager>();

        mbTemplate = FindObjectOfType<MenuMissionButton>();
        mdTemplate = FindObjectOfType<MenuMissionDialog>();
        muiTemplate = FindObjectOfType<MenuUnlockInfo>();

        // setup version info
        {
            // The first UiShwubble in the scene gets the credits and version line.
            UiShwubble sh = FindObjectOfType<UiShwubble>();
            // Combines the master and sub version, the size mode, R1 or R0 depending on RamOk, and
            // the BackLink number. BackLink also picks which store page the More and ad buttons
            // open.
            sh.guiText.text = "© 2016-2017 QUASAVIO STUDIOS | VERSION " + gSys.Info.MasterVersion + "." + gSys.Info.SubVersion + " " + gSys.Info.SizeMode.ToString() + (gSys.Info.RamOk ? "R1" : "R0") + gSys.Info.BackLink;
        }

        // if there is no persistent data, or invalid persistent data, reload the utilities scene (which it point to the main scene)
        if (gReg.AccInfo.Car.Length == 0 || gReg.AccInfo.AchievementsTotal == 0 || gReg.AccInfo.PointsTotal == 0)
        {
            // The return skips the rest of setup, so no page is ever activated in this scene and
            // Update does nothing until the level changes.
            Application.LoadLevel("loader_m");
            return;
        }

        // setup shader properties (do NOT move before Awake of PlayerSettings)
        LightLeak.Source.enabled = gSys.Settings.sTone;
        // Intensity and target both start at 0, so the leak fades in only once toggleMain sets the
        // main menu's target.
        LightLeak.intensity = LightLeak.target = 0;

        // setup main menu, load first car
        MenuMain.active = true;
        // The car model is spawned before the car select page opens, so it is already visible
        // behind the main menu.
        LoadCar(CarName.Eco);
    }
    //===
    //=====

    //========  Update  ========================================
    void Update()
    {
        #region Main Menu
        // Main Menu
        if (MenuMain.active)
        {
            // perform setup of newly activated menu
            if (!MenuMain.init) { MenuMain.init = true; toggleMain(true); }

            // handle input
            if (cm.Clicked)
            {
                // handle button [START]
                if (MenuMain.Start.Area.HitTest(cm.releasePixel))
                {
                    // Only the flags change here. The car select block runs later in this same
                    // frame and performs its setup now, while the main menu's teardown runs on the
                    // next frame through its else branch.
                    MenuMain.active = false;
                    MenuCarSelect.active = true;
                }

                // handle button [SETTINGS]
                if (MenuMain.Settings.Area.HitTest(cm.releasePixel))
                {
                    // The settings block further down this frame sees active and calls
                    // toggleSettings(true, false).
                    MenuMain.active = false;
                    MenuSettings.active = true;
                }

                // handle button [ABOUT]
                if (MenuMain.About.Area.HitTest(cm.releasePixel))
                {
                    // The About block later in this frame runs toggleAbout(true) and the page's
                    // camera targets take over.
                    MenuMain.active = false;
                    MenuAbout.active = true;
                }

                // handle button [FACEBOOK]
                if (MenuMain.Fasche.Area.HitTest(cm.releasePixel))
                {
                    // Opens the fixed external page in the system browser and reports the click
                    // through gSys with the endpoint stored in LogActionUrl.
                    Application.OpenURL("https://www.facebook.com/QuasavioStudios");
                    gSys.LogActionCall(MenuMain.LogActionUrl, ActionName.Fasche);
                }

                // handle button [MORE GAMES]
                if (MenuMain.More.Area.HitTest(cm.releasePixel))
                {
                    // BackLink 1 and 2 each pick a fixed store page; any other value opens the
                    // default site.
                    switch (gSys.Info.BackLink)
                    {
                        case 1: Application.OpenURL("https://play.google.com/store/apps/developer?id=Quasavio+Studios"); break;
                        case 2: Application.OpenURL("http://slideme.org/user/quasaviostudios");break;
                        default: Application.OpenURL("http://www.studio.example/");break;
                    }

                    gSys.LogActionCall(MenuMain.LogActionUrl, ActionName.MoreGamesButton);
                }

                // handle button [AD IMAGE]
                if (MenuMain.adf.displayTex && MenuMain.adf.displayTex.texture && MenuMain.adf.displayTex.HitTest(cm.releasePixel))
                {
                    // Same mapping as the More button. The guard above skips the hit test until
                    // the ad widget has a display texture with a texture assigned.
                    switch (gSys.Info.BackLink)
                    {
                        case 1: Application.OpenURL("https://play.google.com/store/apps/developer?id=Quasavio+Studios"); break;
                        case 2: Application.OpenURL("http://slideme.org/user/quasaviostudios");break;
                        default: Application.OpenURL("http://www.studio.example/");break;
                    }

                    gSys.LogActionCall(MenuMain.LogActionUrl, ActionName.AdImage);
                }

                // handle button [EXIT]
                if (MenuMain.Exit.Area.HitTest(cm.releasePixel))
                {
                    // The return skips every later page block and the click sound for this frame.
                    Application.Quit();
                    return;
                }
            }
        }
        // check if setup was called before (call only shutdown at the end of block since there are number of returns)
        else if (MenuMain.init) { MenuMain.init = false; toggleMain(false); }
        #endregion
        #region Settings (Normal)
        // Settings (Normal)
        if (MenuSettings.active)
        {
            // perform setup of newly activated menu
            if (!MenuSettings.init) { MenuSettings.init = true; toggleSettings(true, false); }

            // handle input
            if (cm.Clicked)
            {
                // handle back navigation
                if (MenuSettings.Back.Area.HitTest(cm.releasePixel))
                {
                    // applySettings may reload loader_m when a restart is needed; otherwise the
                    // flags below hand control back to the main menu.
                    applySettings();

                    MenuSettings.active = false;
                    MenuMain.active = true;
                }

                // handle sub navigation: control scaling
                if (MenuSettings.ControlScaling.respond == 1)
                {
                    // ControlScaling is a settings button whose respond becomes 1 when chosen. It
                    // is only polled on a click, and pending settings are stored before switching
                    // pages.
                    applySettings();

                    MenuSettings.active = false;
                    // On the next frame the settings teardown passes MenuSettingsScale.active as
                    // ignoreBlend, so the blend overlay stays up across both settings pages.
                    MenuSettingsScale.active = true;
                }
            }
        }
        // check if setup was called before (call only shutdown at the end of block since there are number of returns)
        else if (MenuSettings.init) { MenuSettings.init = false; toggleSettings(false, MenuSettingsScale.active); }
        #endregion
        #region Settings (Control Scaling)
        // Settings (Control Scaling)
        if (MenuSettingsScale.active)
        {
            // perform setup of newly activated menu
            if (!MenuSettingsScale.init) { MenuSettingsScale.init = true; toggleSettingsScale(true); }

            // handle input
            if (cm.Clicked)
            {
                // handle back navigation
                if (MenuSettingsScale.Back.Area.HitTest(cm.releasePixel))
                {
                    // The settings setup runs again next frame with ignoreBlend false. This
                    // reloads every field from gSys.Settings and calls SuperBlend.Blend(true).
                    MenuSettingsScale.active = false;
                    MenuSettings.active = true;
                }
            }
        }
        // check if setup was called before (call only shutdown at the end of block since there are number of returns)
        else if (MenuSettingsScale.init) { MenuSettingsScale.init = false; toggleSettingsScale(false); }
        #endregion
        #region About
        // About
        if (MenuAbout.active)
        {
            // perform setup of newly activated menu
            if (!MenuAbout.init) { MenuAbout.init = true; toggleAbout(true); }

            // handle input
            if (cm.Clicked)
            {
                // handle button [BACK]
                if (MenuAbout.Back.Area.HitTest(cm.releasePixel))
                {
                    // The main menu block has already run this frame, so its setup and camera
                    // targets take effect on the next frame, the same frame the About teardown
                    // runs.
                    MenuAbout.active = false;
                    MenuMain.active = true;
                }

                // handle button [RESET]
                if (MenuAbout.DBB.Area.HitTest(cm.releasePixel))
                {
                    // Loads the first scene in the build list. DBB only becomes visible after
                    // gSys.Info.DoReset has been set by the long hold below.
                    Application.LoadLevel(0);
                }
            }

            // Holding the pointer anywhere on this page for more than 15 seconds in a row reveals
            // DBB. At 60 fps that is about 900 frames. Releasing earlier, or DBB already being
            // visible, sends dbFac back to 0.
            if (cm.IsHeldDown && !MenuAbout.DBB.Visible)
            {
                dbFac += Time.deltaTime;
                // The chained assignment gives DoReset and DBB.Visible the same value, false until
                // dbFac passes 15. Once it is true the condition above stops adding time.
                gSys.Info.DoReset = MenuAbout.DBB.Visible = dbFac > 15;
            }
            else dbFac = 0;
        }
        // check if setup was called before (call only shutdown at the end of block since there are number of returns)
        else if (MenuAbout.init) { MenuAbout.init = false; toggleAbout(false); }
        #endregion
        #region CarSelect
        // CarSelect
        if (MenuCarSelect.active)
        {
            // perform setup of newly activated menu
            if (!MenuCarSelect.init) { MenuCarSelect.init = true; toggleCarSelect(true); }

            // handle input
            if (cm.Clicked)
            {
                // Cycling is blocked while a car is loading, so a second LoadCar can't clear the
                // materials under the running UpdateMaterials coroutine.
                if (!isLoading)
                {
                    // handle button [NEXT]
                    if (MenuCarSelect.Next.Area.HitTest(cm.releasePixel))
                    {
                        // Wraps past the end: with 4 cars, index 3 becomes 0. Lock state and
                        // labels are refreshed before the model starts loading.
                        currentCar = currentCar < gReg.NumberOfCars - 1 ? ++currentCar : 0;
                        rescanCarStats();
                        LoadCar((CarName)currentCar);
                    }

                    // handle button [PREVIOUS]
                    if (MenuCarSelect.Previous.Area.HitTest(cm.releasePixel))
                    {
                        // Wraps below zero: index 0 becomes NumberOfCars - 1.
                        currentCar = currentCar > 0 ? --currentCar : gReg.NumberOfCars - 1;
                        rescanCarStats();
                        LoadCar((CarName)currentCar);
                    }
                }

                // handle button [ENTER]
                if (!isLocked && MenuCarSelect.Enter.Area.HitTest(cm.releasePixel))
                {
                    // Only reachable when rescanCarStats found every unlock condition done.
                    // LoadInfo.Car is later used to build the mission resource path.
                    MenuCarSelect.active = false;
                    MenuMissionSelect.active = true;
                    gSys.LoadInfo.Car = currentCar;
                }

                // handle button [BACK]
                if (MenuCarSelect.Back.Area.HitTest(cm.releasePixel))
                {
                    // Returning to the main menu leaves the spawned car in place.
                    MenuCarSelect.active = false;
                    MenuMain.active = true;
                }
            }
        }
        // check if setup was called before (call only shutdown at the end of block since there are number of returns)
        else if (MenuCarSelect.init) { MenuCarSelect.init = false; toggleCarSelect(false); }
        #endregion
        #region Mission Select
        // Mission
        if (MenuMissionSelect.active)
        {
            // perform setup of newly activated menu
            if (!MenuMissionSelect.init) 
            { 
                // missionTreeBuild creates every card and hides it, and resets tOff. PageCurrent 0
                // then lets the missionTreeBrowse call below animate page 0 in, even when PageLast
                // is already 0 and no page change is detected.
                MenuMissionSelect.init = true; 
                missionTreeBuild(); 
                toggleMissionSelect(true, false); 
                PageCurrent = 0; 
            }

            // handle input
            if (cm.Clicked)
            {
                // handle button [PREVIOUS]
                if (MenuMissionSelect.Previous.Area.HitTest(cm.releasePixel))
                {
                    // Wraps from the first page to the last, so with 3 pages 0 becomes 2.
                    // PagesOutR true reverses the slide direction.
                    PageCurrent = PageCurrent == 0 ? PageTotal - 1 : PageCurrent - 1;
                    PagesOutR = true;
                }

                // handle button [NEXT]
                if (MenuMissionSelect.Next.Area.HitTest(cm.releasePixel))
                {
                    // Wraps from the last page to the first, so with 3 pages 2 becomes 0.
                    PageCurrent = PageCurrent < PageTotal - 1 ? PageCurrent + 1 : 0;
                    PagesOutR = false;
                }

                // handle button [BACK]
                if (MenuMissionSelect.Back.Area.HitTest(cm.releasePixel))
                {
                    // The mission select teardown next frame destroys all cards through
                    // missionTreeClear.
                    MenuMissionSelect.active = false;
                    MenuCarSelect.active = true;
                }

                // handle mission cards.
                if (MissionDict.Length > 0)
                {
                    // Every page places its six cards at the same positions (see
                    // getRightButtonPos), so only the current page's cards are hit tested.
                    for (int i = 0, i_max = 6; i < i_max; i++)
                    {
                        // only react if player clicked the active page buttons
                        if (MissionDict[PageCurrent].Elements[i].myBase.HitTest(cm.releasePixel))
                        {
                            // refMissionNum is 1-based, so subtracting 1 gives the index into
                            // MissionInfo and the resource name. For example, page 1 slot 2 holds
                            // number 9, which stores Mission 8.
                            gSys.LoadInfo.Mission = MissionDict[PageCurrent].Elements[i].refMissionNum - 1;
                            gSys.LoadInfo.Theme = (Themes)MissionDict[PageCurrent].Elements[i].refThemeID;
                            // The display block later this frame opens the dialog. The next
                            // frame's mission select teardown keeps the blend because
                            // MissionDisplay.active is then true.
                            MenuMissionSelect.active = false;
                            MissionDisplay.active = true;
                            break;
                        }
                    }
                }
            }

            //check for animations every frame...
            missionTreeBrowse();
        }
        // check if setup was called before (call only shutdown at the end of block since there are number of returns)
        else if (MenuMissionSelect.init) { MenuMissionSelect.init = false; missionTreeClear(); toggleMissionSelect(false, MissionDisplay.active); }
        #endregion
        #region Mission Display
        // Mission Display
        if (MissionDisplay.active)
        {
            // perform setup of newly activated menu
            if (!MissionDisplay.init) { MissionDisplay.init = true; toggleMissionDisplay(true); }

            // handle input
            if (MissionDisplay.Dialog && cm.Clicked)
            {
                // handle button [OK]
                if (MissionDisplay.Dialog.buttonOk.HitTest(cm.releasePixel))
                {
                    // By this point gSys.LoadInfo holds the car, mission index, theme and mission
                    // definition text.
                    Application.LoadLevel("loader_w");
                }

                // handle button [CANCEL]
                if (MissionDisplay.Dialog.buttonCancel.HitTest(cm.releasePixel))
                {
                    // Mission select runs its setup again next frame, rebuilding all cards. This
                    // display's teardown destroys the dialog on that same frame.
                    MissionDisplay.active = false;
                    MenuMissionSelect.active = true;
                }
            }
        }
        // check if setup was called before (call only shutdown at the end of block since there are number of returns)
        else if (MissionDisplay.init) { MissionDisplay.init = false; toggleMissionDisplay(false); }
        #endregion
        #region Any Clicks
        // Every click plays the button sound, even one that hits no button; only the Exit path
        // returns before this.
        if (cm.Clicked)
        {
            playAudio(0);
        }
        #endregion
    }
    //===
    //=====

    //========  LUpdate  =======================================
    void LateUpdate()
    {
        // alter camera positin / lookat / fov
        float tFac = Time.deltaTime * 4f;

        // Exponential easing: each frame covers deltaTime * 4 of the remaining gap. At 60 fps that
        // is about 6.7% per frame, closing half the gap in about 10 frames. Lerp clamps t, so
        // frames longer than 0.25 s snap to the target.
        Cam.transform.position = Vector3.Lerp(Cam.transform.position, camPosTarget, tFac);
        Look.position = Vector3.Lerp(Look.position, lookPosTarget, tFac);
        Cam.fieldOfView = Mathf.Lerp(Cam.fieldOfView, camFovTarget, tFac);

        // Aiming after both moves makes the camera face the eased look point, not the raw target.
        Cam.transform.LookAt(Look.position);
        
        // make light leak sine wave effect
        if (LightLeak.modCurrent == LightLeak.modTarget)
        {
            // Once modCurrent lands on modTarget, a new segment starts: the old value is kept as
            // the start, a random target is drawn from Modulate, and the start time is recorded.
            // Both values start at 0, so the first frame starts a segment.
            LightLeak.modLast = LightLeak.modCurrent;
            LightLeak.modTarget = Random.Range(LightLeak.Modulate.Min, LightLeak.Modulate.Max);
            LightLeak.offset = Time.time;
        }
        else LightLeak.modCurrent = Mathf.Lerp(LightLeak.modLast, LightLeak.modTarget, (Time.time - LightLeak.offset) * LightLeak.Speed);

        // Intensity eases at a quarter of the camera rate toward the target set by the active
        // page's toggle.
        LightLeak.intensity = Mathf.Lerp(LightLeak.intensity, LightLeak.target, tFac * 0.25f);
        // All three colour channels get intensity plus modulation, and alpha stays at 0.5. For
        // example, 0.03 + 0.05 gives a grey of 0.08.
        LightLeak.Mat.SetColor("_TintColor",new Color(LightLeak.intensity + LightLeak.modCurrent, LightLeak.intensity + LightLeak.modCurrent, LightLeak.intensity + LightLeak.modCurrent, 0.5f));
    }
    //===
    //=====
    //=====

    //========    Utils   ========================================
    //========  applySet  ======================================
    void applySettings()
    {
        // Collects the reasons that require reloading loader_m at the end.
        bool restart = false;

        // A respond of 1 means a toggle is on; Steering below stores the raw respond value.
        gSys.Settings.MusicMenu = MenuSettings.MusicMenu.respond == 1;
        gSys.Settings.MusicGame = MenuSettings.MusicGame.respond == 1;

        // The old tone value is kept so a change can trigger a restart. LightLeak.Source.enabled
        // is only set from sTone in Start.
        bool lastTone = gSys.Settings.sTone;
        gSys.Settings.sTone = MenuSettings.Toning.respond == 1;
        gSys.Settings.RearView = MenuSettings.RearView.respond == 1;
        gSys.Settings.AutoDeturn = MenuSettings.AutoDeturn.respond == 1;
        gSys.Settings.LegacyViewSwitch = MenuSettings.LegacyViewSwitching.respond == 1;
        gSys.Settings.Steering = MenuSettings.Steering.respond;



        // toggle music
        if (GameObject.Find("menu_music"))
        {
            // The music object's AudioFadeIn receives 0x02 when menu music is off and 0x01 when
            // on. If the object is missing while music is wanted, only a reload can bring it back.
            AudioFadeIn aud = GameObject.Find("menu_music").GetComponent<AudioFadeIn>();
            
            if (!gSys.Settings.MusicMenu) aud.StartUp(0x02);
            else aud.StartUp(0x01);
        }
        else if (gSys.Settings.MusicMenu) restart = true;

        // lastQuality is the value captured when the settings page opened, so only a change made
        // during this visit forces a reload.
        if (MenuSettings.lastQuality != MenuSettings.Quality.respond)
        {
            gSys.Settings.Quality = (QualityStage)MenuSettings.Quality.respond;
            restart = true;
        }

        if (lastTone != gSys.Settings.sTone) restart = true;

        // The reload replaces the scene, so the page flag changes the caller makes afterwards in
        // the same frame have no lasting effect.
        if (restart) Application.LoadLevel("loader_m");
    }

    //========  rescanCar  =====================================
    void rescanCarStats()
    {
        // Does nothing unless the car select page is active; toggleCarSelect calls this after its
        // own active flag is already set.
        if (MenuCarSelect.active)
        {
            // Unlock hints from the previously shown car are removed before new ones are built.
            cleanUpUnlockInfo();

            isLocked = false;
            // The car counts as locked if any returned condition is not Done; an empty array
            // leaves it unlocked.
            CarLockStruct[] nodes = gReg.CheckLock((CarName)currentCar);
            foreach (CarLockStruct node in nodes)
            {
                if (!node.Done)
                {
                    isLocked = true;
                    break;
                }
            }

            if (isLocked)
            {
                // A locked car gets one hint per condition, done ones included. Hints are
                // staggered by 0.2 s each, so three conditions start at 0, 0.2 and 0.4 s.
                MenuCarSelect.UnlockInfo = new MenuUnlockInfo[nodes.Length];
                for (int i = 0, i_max = nodes.Length; i < i_max; i++)
                {
                    MenuCarSelect.UnlockInfo[i] = Instantiate(muiTemplate) as MenuUnlockInfo;
                    MenuCarSelect.UnlockInfo[i].StartUp(nodes[i].Done, nodes[i].Msg, 0.2f * i, i);
                }
            }

            // The chained assignment makes exactly one of Enter and Lock visible: Enter when the
            // car is unlocked, Lock when it is locked.
            MenuCarSelect.Lock.Visible = !(MenuCarSelect.Enter.Visible = !isLocked);
            // The enum name is shown as the title on both the car and mission pages.
            MenuCarSelect.Name.TextMsgReplace(((CarName)currentCar).ToString());
            MenuMissionSelect.Name.TextMsgReplace(((CarName)currentCar).ToString());
            // Shows progress as current/total, for example 12/40 points.
            MenuCarSelect.InfoPoints.TextMsgPrefix(gReg.AccInfo.Car[currentCar].PointsCurrent + "/" + gReg.AccInfo.Car[currentCar].PointsTotal);
            MenuCarSelect.InfoAchievement.TextMsgPrefix(gReg.AccInfo.Car[currentCar].AchievementsDone + "/" + gReg.AccInfo.Car[currentCar].AchievementsTotal);
        }
    }

    //========  cleanULoc  =====================================
    void cleanUpUnlockInfo()
    {
        // Each hint is removed immediately and the array is replaced by an empty one, so a second
        // call finds Length 0 and does nothing.
        if (MenuCarSelect.UnlockInfo.Length > 0)
        {
            foreach (MenuUnlockInfo node in MenuCarSelect.UnlockInfo)
            {
                node.RemoveImmediate();
            }
            MenuCarSelect.UnlockInfo = new MenuUnlockInfo[0];
        }
    }

    //========  playAudio   ====================================
    void playAudio(int index)
    {
        // Index 0 is the button click and index 1 is the dialog sound; any other value plays
        // nothing.
        if (index == 0x00) SfxButton.Play();
        if (index == 0x01) SfxDialog.Play();
    }

    //========  loadCar    =====================================
    void LoadCar(CarName car)
    {
        // The loading flag and indicator are cleared only at the end of UpdateMaterials.
        isLoading = true;
        MenuCarSelect.Load.Visible = true;

        // clear slot
        if (LoadedCar.data)
        {
            // Only one menu car exists at a time; the old instance is destroyed before the new one
            // spawns.
            Destroy(LoadedCar.data.gameObject);
            LoadedCar.data = null;
        }

        // These materials are shared assets reused for every car. Clearing their textures keeps
        // the previous car's textures off the new model while it loads.
        Material matB = LoadedCar.MatBody, matW = LoadedCar.MatWheel, matL = LoadedCar.MatLight, matS = LoadedCar.MatShadow;

        // clear non essential materials
        matS.mainTexture = matL.mainTexture = matW.mainTexture = matB.mainTexture = null;

        // load new car
        LoadedCar.data = Instantiate(Resources.Load<MenuCar>("PlayerMenu/"+car.ToString()), Vector3.zero, Quaternion.identity) as MenuCar;
        // The prefab is instantiated at the origin and then moved to its own stored spawn pose.
        LoadedCar.data.transform.position = LoadedCar.data.SpawnPosition;
        LoadedCar.data.transform.rotation = LoadedCar.data.SpawnRotation;
        // The clone's name is set to the enum name, the same name used to find its textures.
        LoadedCar.data.name = car.ToString();

        // load car textures async
        StartCoroutine(UpdateMaterials(car.ToString(), LoadedCar.data));
    }

    //========  updateMat  =====================================
    IEnumerator UpdateMaterials(string name, MenuCar car)
    {
        // assign cubemaps
        LoadedCar.MatBody.SetTexture("_Cube", LoadedCar.ShadeBody);
        // The intensity is set only when the body shader has an _Intensity property; its value
        // comes from the newly loaded car's ShadePower.
        if(LoadedCar.MatBody.HasProperty("_Intensity")) LoadedCar.MatBody.SetFloat("_Intensity", LoadedCar.data.ShadePower);

        LoadedCar.MatWheel.SetTexture("_Cube", LoadedCar.ShadeWheels);

        // Three textures load one after another, each polled once per frame: body by name, wheel
        // with _wheel, and alpha with _alpha.
        ResourceRequest requestBodyMap = Resources.LoadAsync<Texture>("Textures/" + name);
        while (!requestBodyMap.isDone) yield return 0;
        LoadedCar.MatBody.mainTexture = requestBodyMap.asset as Texture;

        ResourceRequest requestWheelMap = Resources.LoadAsync<Texture>("Textures/" + name + "_wheel");
        while (!requestWheelMap.isDone) yield return 0;
        LoadedCar.MatWheel.mainTexture = requestWheelMap.asset as Texture;

        ResourceRequest requestAlphaMap = Resources.LoadAsync<Texture>("Textures/" + name + "_alpha");
        while (!requestAlphaMap.isDone) yield return 0;
        // The single alpha texture is shared by the light and shadow materials.
        LoadedCar.MatLight.mainTexture = LoadedCar.MatShadow.mainTexture = requestAlphaMap.asset as Texture;

        // AwakeNow is called only after every texture has been assigned to the shared materials.
        car.AwakeNow();

        // An extra half second passes before Next and Previous are re-enabled and the load
        // indicator hides.
        yield return new WaitForSeconds(0.5f);
        isLoading = MenuCarSelect.Load.Visible = false;
    }



    //========    Main    ========================================
    void toggleMain(bool state)
    {
        // Only these six buttons are toggled; the ad widget is not touched here. Camera and leak
        // targets change only on activation, so the next page's toggle overwrites them.
        MenuMain.About.Visible = MenuMain.Exit.Visible = MenuMain.Fasche.Visible =
        MenuMain.More.Visible = MenuMain.Settings.Visible = MenuMain.Start.Visible = state;

        if (state)
        {
            // The LateUpdate easing moves the camera toward the main menu view from wherever it
            // currently is.
            camPosTarget = MenuMain.CameraPos;
            lookPosTarget = MenuMain.LookPos;
            camFovTarget = MenuMain.Fov;

            LightLeak.Modulate = MenuMain.LeakModulate;
            LightLeak.target = MenuMain.LeakIntensity;
        }
    }

    //========    Settings    ====================================
    void toggleSettings(bool state, bool ignoreBlend)
    {
        // Name and Back are plain buttons; the option buttons below use vWanted (1 shown, 0
        // hidden).
        MenuSettings.Name.Visible =
        MenuSettings.Back.Visible = state;

        MenuSettings.MusicMenu.vWanted =
        MenuSettings.MusicGame.vWanted =
        MenuSettings.Toning.vWanted =
        MenuSettings.RearView.vWanted =
        MenuSettings.AutoDeturn.vWanted =
        MenuSettings.LegacyViewSwitching.vWanted =
        MenuSettings.Quality.vWanted =
        MenuSettings.Steering.vWanted = 
        MenuSettings.ControlScaling.vWanted = state ? 1 : 0;

        // ignoreBlend is true only when leaving for the scale page, which keeps the overlay up
        // across both settings pages.
        if (!ignoreBlend) SuperBlend.Blend(state);

        if (state)
        {
            // A snapshot taken on entry, compared by applySettings to detect a quality change.
            MenuSettings.lastQuality = (int)gSys.Settings.Quality;

            MenuSettings.MusicMenu.SetupField(gSys.Settings.MusicMenu ? 1 : 0);
            MenuSettings.MusicGame.SetupField(gSys.Settings.MusicGame ? 1 : 0);
            MenuSettings.Toning.SetupField(gSys.Settings.sTone ? 1 : 0);
            MenuSettings.RearView.SetupField(gSys.Settings.RearView ? 1 : 0);
            MenuSettings.AutoDeturn.SetupField(gSys.Settings.AutoDeturn ? 1 : 0);
            MenuSettings.Quality.SetupField(MenuSettings.lastQuality);
            MenuSettings.Steering.SetupField(gSys.Settings.Steering);
            MenuSettings.LegacyViewSwitching.SetupField(gSys.Settings.LegacyViewSwitch ? 1 : 0);

            // Reset to 0 so its respond is not still 1 from the last visit, which would jump to
            // the scale page on the first click.
            MenuSettings.ControlScaling.SetupField(0);

            camPosTarget = MenuSettings.CameraPos;
            lookPosTarget = MenuSettings.LookPos;
            camFovTarget = MenuSettings.Fov;

            LightLeak.Modulate = MenuSettings.LeakModulate;
            LightLeak.target = MenuSettings.LeakIntensity;
        }
    }

    //========    Settings Scale    ==============================
    void toggleSettingsScale(bool state)
    {
        // The scale page sets no camera or leak targets, so the view stays where the settings page
        // put it.
        MenuSettingsScale.Name.Visible =
        MenuSettingsScale.Back.Visible = state;

        // Input on the control size editor is allowed only while this page is shown.
        MenuSettingsScale.extNode.allowAction = state;
    }

    //========    About   ========================================
    void toggleAbout(bool state)
    {
        MenuAbout.Back.Visible =
        MenuAbout.HeadAuthors.Visible =
        MenuAbout.HeadST.Visible = state;

        // Every credit entry in Content follows the page's visibility.
        foreach (UiButton node in MenuAbout.Content)
            node.Visible = state;

        if (state)
        {
            camPosTarget = MenuAbout.CameraPos;
            lookPosTarget = MenuAbout.LookPos;
            camFovTarget = MenuAbout.Fov;

            LightLeak.Modulate = MenuAbout.LeakModulate;
            LightLeak.target = MenuAbout.LeakIntensity;
        }
    }

    //========    CarSelect    ========================================
    void toggleCarSelect(bool state)
    {
        // Enter is made visible here and then rescanCarStats hides it again if the current car is
        // locked.
        if (state)
        {
            MenuCarSelect.Back.Visible =
            MenuCarSelect.Enter.Visible =
            MenuCarSelect.Name.Visible =
            MenuCarSelect.Next.Visible =
            MenuCarSelect.Previous.Visible = true;

            MenuCarSelect.InfoPoints.Visible = MenuCarSelect.InfoAchievement.Visible = true;

            rescanCarStats();

            camPosTarget = MenuCarSelect.CameraPos;
            lookPosTarget = MenuCarSelect.LookPos;
            camFovTarget = MenuCarSelect.Fov;

            LightLeak.Modulate = MenuCarSelect.LeakModulate;
            LightLeak.target = MenuCarSelect.LeakIntensity;
        }
        else
        {
            // Hiding also covers Lock and destroys the unlock hints; the Load indicator is left
            // alone and clears when loading ends.
            MenuCarSelect.Back.Visible =
            MenuCarSelect.Enter.Visible =
            MenuCarSelect.Name.Visible =
            MenuCarSelect.Next.Visible =
            MenuCarSelect.Previous.Visible =
            MenuCarSelect.InfoPoints.Visible =
            MenuCarSelect.InfoAchievement.Visible =
            MenuCarSelect.Lock.Visible = false;

            cleanUpUnlockInfo();
        }
    }

    //========    MissionSelect    ====================================
    void toggleMissionSelect(bool state, bool ignoreBlend)
    {
        // Card visibility is handled separately by missionTreeBuild, missionTreeBrowse and
        // missionTreeClear.
        MenuMissionSelect.Back.Visible =
        MenuMissionSelect.Name.Visible =
        MenuMissionSelect.Next.Visible =
        MenuMissionSelect.Previous.Visible = state;

        // Skipped when closing toward the mission display, so the overlay stays up behind the
        // dialog.
        if (!ignoreBlend) SuperBlend.Blend(state);

        if (state)
        {
            camPosTarget = MenuMissionSelect.CameraPos;
            lookPosTarget = MenuMissionSelect.LookPos;
            camFovTarget = MenuMissionSelect.Fov;

            LightLeak.Modulate = MenuMissionSelect.LeakModulate;
            LightLeak.target = MenuMissionSelect.LeakIntensity;
        }
    }

    //========   MissionDisplay    ===================================
    void toggleMissionDisplay(bool state)
    {
        // A dialog is cloned only when none exists, and StartupNow fills it with the selected
        // mission index and that car's MissionInfo entry.
        if (state)
        {
            // load gui
            if (MissionDisplay.Dialog == null)
            {
                MissionDisplay.Dialog = Instantiate(mdTemplate) as MenuMissionDialog;
            }

            MissionDisplay.Dialog.StartupNow(gSys.LoadInfo.Mission, gReg.AccInfo.Car[currentCar].MissionInfo[gSys.LoadInfo.Mission]);

            // load environment
            camPosTarget = MissionDisplay.CameraPos;
            lookPosTarget = MissionDisplay.LookPos;
            camFovTarget = MissionDisplay.Fov;

            // The mission text is then read from Missions/Car{Car}/Mission{Mission}, for example
            // Missions/Car1/Mission8, and the dialog sound plays.
            LightLeak.Modulate = MissionDisplay.LeakModulate;
            LightLeak.target = MissionDisplay.LeakIntensity;

            // load mission definition
            gSys.LoadInfo.MissionDef = ((TextAsset)Resources.Load("Missions/Car" + gSys.LoadInfo.Car + "/Mission" + gSys.LoadInfo.Mission)).text;

            // play info sound
            playAudio(0x01);
        }
        else
        {
            // unload gui
            if (MissionDisplay.Dialog != null)
            {
                // The dialog is destroyed and the reference cleared, so the next activation clones
                // a fresh one.
                Destroy(MissionDisplay.Dialog.gameObject);
                MissionDisplay.Dialog = null;
            }

            // The definition text is emptied whenever the dialog closes without starting the
            // mission.
            gSys.LoadInfo.MissionDef = string.Empty;
        }
    }

    //========    Tree Terminal    ================================

    //========    missionTreeBrowse    ============================
    void missionTreeBrowse()
    {
        // A page change since the last call restarts the transition clock, which both the incoming
        // and outgoing page use.
        if (PageCurrent != PageLast)
        {
            tOff = Time.time;

            // An index below zero or above PageTotal hides every card and parks both counters at
            // -1. Animation then stops until PageCurrent is set again.
            if (PageCurrent < 0 || PageCurrent > PageTotal)
            {
                missionTreeHide();
                PageCurrent = PageLast = -1;
            }
        }

        if (PageCurrent >= 0)
        {
            // At 1.334 per second the incoming page reaches full bias in about 0.75 s.
            fac = (Time.time - tOff) * 1.334f;

            for (int i = 0, i_max = PageTotal; i < i_max; i++)
            {
                if (i == PageCurrent)
                {
                    // The current page's bias follows the clock, clamped to 0..1, and its cards
                    // move with direction PagesOutR ? 1 : 0.
                    MissionDict[i].currentBias = Mathf.Clamp01(fac);

                    for (int j = 0, j_max = 6; j < j_max; j++)
                    {
                        MissionDict[i].Elements[j].transition(MissionDict[i].currentBias, PagesOutR ? 1 : 0);
                    }

                    // The reached bias is kept so that, once this page is left, it fades out from
                    // that value instead of from 1.
                    MissionDict[i].lastBias = MissionDict[i].currentBias;
                }
                else if (MissionDict[i].lastBias > 0.0f)
                {
                    // An outgoing page counts down from its stored bias with the opposite
                    // direction. For example, lastBias 1 and fac 0.5 after 0.375 s give a bias of
                    // 0.5.
                    MissionDict[i].currentBias = Mathf.Clamp01(MissionDict[i].lastBias - fac);

                    for (int j = 0, j_max = 6; j < j_max; j++)
                    {
                        MissionDict[i].Elements[j].transition(MissionDict[i].currentBias, PagesOutR ? 0 : 1);
                    }

                    // lastBias stays at its start value during the fade, since each frame
                    // subtracts from it. It drops to 0 only when the fade ends, which stops
                    // further updates to this page.
                    if (MissionDict[i].currentBias <= 0.0f) MissionDict[i].lastBias = MissionDict[i].currentBias;
                }
            }
        }

        // Storing the current page lets the next call detect Previous or Next clicks.
        PageLast = PageCurrent;
    }

    //========    missionTreeBuild    ============================
    void missionTreeBuild()
    {
        // Only full pages are built. For example, 20 missions give 3 pages, and missions 19 and 20
        // get no card.
        int numData = gReg.NativeMissionsAvailable[currentCar];
        PageTotal = numData / 6;

        MissionDict = new MissionDictData[PageTotal];
        for (int i = 0, i_max = PageTotal; i < i_max; i++)
        {
            MissionDict[i] = new MissionDictData();

            MissionDict[i].Elements = new MenuMissionButton[6];
            for (int j = 0, j_max = 6; j < j_max; j++)
            {
                // Each slot clones the scene template card.
                MissionDict[i].Elements[j] = Instantiate(mbTemplate) as MenuMissionButton;

                // Page i, slot j maps to mission index j + i * 6 in the car's MissionInfo.
                MissionInfoData info = gReg.AccInfo.Car[currentCar].MissionInfo[j + i * 6];

                // The card receives its theme id, its 1-based number, its rank, an achievement
                // state (0 none, 1 open, 2 done) and its slot position.
                MissionDict[i].Elements[j].SetupField
                (
                    (int)info.associatedTheme,
                    j + 1 + i * 6,
                    info.rank,
                    info.hasAchievement ? (info.achievementDone ? 2 : 1) : 0x00,
                    getRightButtonPos(j)
                );
            }
        }

        // The clock restarts and every card starts hidden, so page 0 animates in from bias 0.
        tOff = Time.time;
        missionTreeHide();
    }

    //========    missionTreeHide     ============================
    void missionTreeHide()
    {
        // Every card on every page is set to bias 0 with direction 1.
        for (int i = 0, i_max = PageTotal; i < i_max; i++)
        {
            for (int j = 0, j_max = 6; j < j_max; j++)
            {
                MissionDict[i].Elements[j].transition(0f, 1);
            }
        }
    }

    //========    missionTreeClear    ============================
    void missionTreeClear()
    {
        // Destroys every card object; PageTotal is left as is and reset by the next
        // missionTreeBuild.
        for (int i = 0, i_max = PageTotal; i < i_max; i++)
        {
            for (int j = 0, j_max = 6; j < j_max; j++)
            {
                Destroy(MissionDict[i].Elements[j].gameObject);
            }
        }
        MissionDict = new MissionDictData[] { };
    }

    //========    getRightButtonPos   ============================
    Vector3 getRightButtonPos(int index)
    {
        // Two rows of three in normalized positions: x is 0.25, 0.50 or 0.75, the top row is at y
        // 0.65 and the bottom at y 0.30. Any other index falls back to slot 0.
        switch (index)
        {
            case 0x00: return new Vector3(0.25f, 0.65f, 0f);
            case 0x01: return new Vector3(0.50f, 0.65f, 0f);
            case 0x02: return new Vector3(0.75f, 0.65f, 0f);

            case 0x03: return new Vector3(0.25f, 0.30f, 0f);
            case 0x04: return new Vector3(0.50f, 0.30f, 0f);
            case 0x05: return new Vector3(0.75f, 0.30f, 0f);
            default: return new Vector3(0.25f, 0.65f, 0f);
        }
    }
    //=====

    [System.Serializable]
    public class MainMenuData
    {
        /// <summary>
        /// Main menu page: its buttons, the ad widget, camera view and leak settings.
        /// </summary>
        public UiButton Start           ;
        public UiButton Settings        ;
        public UiButton About           ;
        public UiButton Fasche          ;
        public UiButton More            ;
        public UiButton Exit            ;

        /// <summary>
        /// Ad widget whose displayTex is hit tested only when it has a texture.
        /// </summary>
        public wsSuperAd adf;

        /// <summary>
        /// Hidden flags driving the per-frame setup and teardown in Update.
        /// </summary>
        [HideInInspector] public bool active      ;
        [HideInInspector] public bool init        ;

        /// <summary>
        /// Camera position and look point eased toward while this page is active.
        /// </summary>
        public Vector3 CameraPos;
        public Vector3 LookPos  ;

        public float Fov = 30;
        public Range LeakModulate       ;
        public float LeakIntensity = 0.03f;
        /// <summary>
        /// Passed to gSys.LogActionCall with the external button actions.
        /// </summary>
        public string LogActionUrl      = string.Empty;
    }

    /// <summary>
    /// About page data: the credits content, Back, and DBB, which appears after a 15-second hold.
    /// </summary>
    [System.Serializable]
    public class MainAboutData
    {
        public UiButton Back            ;
        public UiButton HeadAuthors     ;
        public UiButton HeadST          ;
        public UiButton DBB             ;
        public UiButton[] Content       ;

        [HideInInspector]public bool active      ;
        [HideInInspector]public bool init        ;

        public Vector3 CameraPos;
        public Vector3 LookPos  ;

        public float Fov = 30;
        public Range LeakModulate       ;
        public float LeakIntensity = 0.03f;
    }

    /// <summary>
    /// Settings page data; each MenuSettingsButton exposes respond, vWanted and SetupField.
    /// </summary>
    [System.Serializable]
    public class SettingsMenuData
    {
        public UiButton Name        ;
        public UiButton Back        ;
       
        public MenuSettingsButton MusicMenu        ;
        public MenuSettingsButton MusicGame        ;
        public MenuSettingsButton Toning        ;
        public MenuSettingsButton LegacyViewSwitching;
        public MenuSettingsButton AutoDeturn        ;
        public MenuSettingsButton RearView       ;
        public MenuSettingsButton Quality       ;
        public MenuSettingsButton Steering       ;
        public MenuSettingsButton ControlScaling       ;

        [HideInInspector] public bool active      ;
        [HideInInspector] public bool init        ;

        public Vector3 CameraPos;
        public Vector3 LookPos  ;

        public float Fov = 30.0f;
        public Range LeakModulate;
        public float LeakIntensity = 0.03f;

        /// <summary>
        /// Quality value captured when the page opens.
        /// </summary>
        [HideInInspector] public int lastQuality;
    }

    /// <summary>
    /// Data for the control scaling page, which reuses the settings camera view.
    /// </summary>
    [System.Serializable]
    public class SettingsMenuScaleData
    {
        public UiButton Name        ;
        public UiButton Back        ;
       
        /// <summary>
        /// Control size editor whose allowAction follows the page's visibility.
        /// </summary>
        public SetupControlSizes extNode;

        [HideInInspector] public bool active      ;
        [HideInInspector] public bool init        ;

        public Vector3 CameraPos;
        public Vector3 LookPos  ;

        public float Fov = 30.0f;
        public Range LeakModulate;
        public float LeakIntensity = 0.03f;
    }

    /// <summary>
    /// Car select page data, including the load indicator and the lock marker.
    /// </summary>
    [System.Serializable]
    public class CarSelectData
    {
        public UiButton Back            ;
        public UiButton InfoAchievement ;
        public UiButton InfoPoints      ;
        public UiButton Load            ;
        public UiButton Lock            ;
        public UiButton Name            ;
        public UiButton Next            ;
        public UiButton Previous        ;
        public UiButton Enter           ;
        /// <summary>
        /// Unlock hints cloned by rescanCarStats; the array is emptied by cleanUpUnlockInfo.
        /// </summary>
        public MenuUnlockInfo[] UnlockInfo;

        [HideInInspector]public bool active      ;
        [HideInInspector]public bool init        ;

        public Vector3 CameraPos;
        public Vector3 LookPos  ;

        public float Fov = 30.0f;
        public Range LeakModulate;
        public float LeakIntensity = 0.03f;
    }

    /// <summary>
    /// Mission select page controls; the cards themselves live in MissionDict.
    /// </summary>
    [System.Serializable]
    public class MissionSelectData
    {
        public UiButton Back            ;
        public UiButton Name            ;
        public UiButton Next            ;
        public UiButton Previous        ;

        [HideInInspector]public bool active      ;
        [HideInInspector]public bool init        ;

        public Vector3 CameraPos;
        public Vector3 LookPos  ;

        public float Fov = 30.0f;
        public Range LeakModulate;
        public float LeakIntensity = 0.03f;
    }

    [System.Serializable]
    public class MissionDisplayData
    {
        /// <summary>
        /// Created on demand by toggleMissionDisplay and destroyed on close.
        /// </summary>
        public MenuMissionDialog Dialog           ;

        [HideInInspector] public bool active      ;
        [HideInInspector] public bool init        ;

        public Vector3 CameraPos;
        public Vector3 LookPos  ;

        public float Fov = 30.0f;
        public Range LeakModulate;
        public float LeakIntensity = 0.03f;
    }

    /// <summary>
    /// One page of mission cards and its fade state.
    /// </summary>
    [System.Serializable]
    public class MissionDictData
    {
        /// <summary>
        /// Always six cards, one per position from getRightButtonPos.
        /// </summary>
        public MenuMissionButton[] Elements;
        /// <summary>
        /// currentBias is the bias applied this frame; lastBias is the value an outgoing page fades
        /// down from.
        /// </summary>
        public float lastBias = 0.0f, currentBias = 1.0f;
    }

    /// <summary>
    /// Shared display materials, cubemaps and the spawned menu car.
    /// </summary>
    [System.Serializable]
    public class DisplayCarData
    {
        /// <summary>
        /// Shared materials whose textures UpdateMaterials swaps for each car.
        /// </summary>
        public Material MatBody         ;
        public Material MatWheel        ;
        public Material MatLight        ;
        public Material MatShadow       ;

        public Cubemap  ShadeBody       ;
        public Cubemap  ShadeWheels     ;

        /// <summary>
        /// The spawned car instance, replaced on every LoadCar.
        /// </summary>
        public MenuCar  data            ;
    }

    /// <summary>
    /// State for the light leak overlay tint that LateUpdate animates.
    /// </summary>
    [System.Serializable]
    public class LightLeakData
    {
        /// <summary>
        /// Renderer enabled or disabled from gSys.Settings.sTone in Start.
        /// </summary>
        public MeshRenderer Source      ;
        public Material Mat             ;

        /// <summary>
        /// The eased base brightness and the target set by the active page.
        /// </summary>
        [HideInInspector] public float intensity  ;
        [HideInInspector] public float target     ;

        /// <summary>
        /// Start value and start time of the current modulation segment.
        /// </summary>
        [HideInInspector] public float modLast    ;
        [HideInInspector] public float offset     ;

        /// <summary>
        /// Current modulation value and the random target it is heading for.
        /// </summary>
        [HideInInspector] public float modCurrent ;
        [HideInInspector] public float modTarget  ;

        /// <summary>
        /// Range for random modulation targets; each page's toggle replaces it with its own
        /// LeakModulate.
        /// </summary>
        public Range Modulate = new Range { Min = 0.03f, Max = 0.12f };
        /// <summary>
        /// Each segment lasts 1 / Speed seconds, so 10 s at 0.1.
        /// </summary>
        public float Speed = 0.1f;
    }
}
