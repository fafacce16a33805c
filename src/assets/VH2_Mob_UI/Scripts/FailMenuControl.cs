/*
 * Runs the fail screen. Start hides the HUD and controls, collects the four animated elements, and
 * finds the blend overlay and music. Until a button is picked, OnGUI slows time toward 0.35,
 * brakes the car and turns the camera. arrange slides the elements and overlay in, then out after
 * a choice. Once the fade-out finishes, getDone restores time and volume, then either restarts the
 * level through an RTLoader or loads loader_m.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UiClickManager))]
public class FailMenuControl : MonoBehaviour
{
    public SuccessMenuControl.ElementData buttonRestart;
    public SuccessMenuControl.ElementData buttonQuit;
    public SuccessMenuControl.ElementData lineTop;
    public SuccessMenuControl.ElementData lineBottom;

    private AudioSource music;

    private int operatingMode;

    private bool fadeIn;
    private bool fadeLast;
    private bool faded;
    private bool adShown;

    private float fac;
    private float unscaledOffset;

    private GUITexture blend;

    private UiClickManager cm;
    private GamePlayControl gpc;
    private RTLoader rLoader;

    List<SuccessMenuControl.ElementData> Elements = new List<SuccessMenuControl.ElementData>();

    void Start()
    {
        cm = GetComponent<UiClickManager>();
        gpc = FindObjectOfType<GamePlayControl>();
        gpc.drawControls = gpc.drawUI = gpc.pInfo.vInput.mKeys.Clickable = false;
        Elements.Add(buttonRestart);
        Elements.Add(buttonQuit);
        Elements.Add(lineTop);
        Elements.Add(lineBottom);

        foreach (SuccessMenuControl.ElementData element in Elements)
        {
            element.Setup();
        }

        blend = transform.FindChild("blend").guiTexture;
        music = transform.FindChild("audio_music").audio;
        music.mute = !gSys.Settings.MusicGame;
        Input.ResetInputAxes();
    }

    void OnGUI()
    {
        if (operatingMode == 0)
        {
            // operatingMode latches the first choice: 1 for restart, 2 for quit. Once it is
            // non-zero this block stops, fadeIn turns false and the menu fades out.
            operatingMode = cm.Clicked && buttonRestart.graphic.HitTest(cm.releasePixel) ? 1 :
                cm.Clicked && buttonQuit.graphic.HitTest(cm.releasePixel) ? 2 : 0;

            fadeIn = operatingMode == 0;

            if (Time.timeScale > 0.2f)
            {
                timeShift();
            }

            gpc.pInfo.forceBrake = Mathf.Lerp(0f, 1f, fac * 0.5f);
            if (Event.current.type == EventType.Repaint) gpc.pInfo.vCamera.yawAngle += Time.unscaledDeltaTime;
            gpc.pInfo.allowedThrottle = 0f;
        }

        arrange();
        getDone(operatingMode);
    }

    void timeShift()
    {
        // The offset resets only while time still runs at full speed, so timeScale reaches 0.35
        // when fac * 0.55 hits 1, about 1.8 s later. unscaledOffset and fac are shared with
        // arrange, which also writes them every OnGUI.
        if (Time.timeScale >= 1f)
        {
            unscaledOffset = Time.unscaledTime;
        }

        fac = Time.unscaledTime - unscaledOffset + 0.01f;
        Time.timeScale = Mathf.Lerp(1f, 0.35f, fac * 0.55f);
    }

    void getDone(int mode)
    {
        if (mode > 0 && faded)
        {
            Time.timeScale = 1f;
            AudioListener.volume = 1f;

            if (mode == 1) // Restart
            {
                // Restart creates the loader once and logs the restart. On a later call, once the
                // loader allows it, it reloads the current level.
                if (rLoader == null)
                {
                    gpc.pInfo.allowDraw = false;
                    rLoader = Instantiate(Resources.Load<RTLoader>("UI/Global/RtLoader")) as RTLoader;
                    rLoader.StartUp();

                    gSys.LogLevelStatus(gpc.LogStatsUrl, LevelLogState.RestartOnFail, gpc.Theme);
                }

                if (rLoader && rLoader.continueAllowed)
                {
                    Application.LoadLevel(Application.loadedLevelName);
                }
            }
            else // Quit
            {
                Application.LoadLevel("loader_m");
            }

            // getDone keeps running every OnGUI until the level changes, so adShown limits the
            // interstitial to one call.
            if (!adShown)
            {
                adShown = true;
                InterstitialManager.OpenInterstitial();
            }
        }
    }

    void arrange()
    {
        // A change of fade direction restarts the fade clock and replays the music.
        if (fadeIn != fadeLast)
        {
            fadeLast = fadeIn;
            unscaledOffset = Time.unscaledTime;
            music.Play();
        }

        if (fadeIn)
        {
            fac = Time.unscaledTime - unscaledOffset;
        }
        else
        {
            // Fading out runs fac down from 1, and faded becomes true once it drops below 0, about
            // one second after the choice.
            fac = 1f - (Time.unscaledTime - unscaledOffset);
        }

        foreach (SuccessMenuControl.ElementData element in Elements)
        {
            // Fading in, each element waits for its Delay and moves at its Speed. The lerp clamps,
            // e.g. Delay 0.2 and Speed 2 put an element halfway at fac 0.45.
            element.handle.position = Vector3.Lerp(element.vOut, element.vIn, (fac + (fadeIn ? -element.Delay : 0f)) * element.Speed);
        }

        blend.color = Color.Lerp(Color.clear, new Color(0.5f, 0.5f, 0.5f, 0.5411f), fac * 3f);
        music.volume = Mathf.Lerp(0f, 0.15f, fac * 0.125f);
        faded = fadeIn ? fac > 0.6f : fac < 0f;
    }
}
