/*
 * Drives an on-screen navigation guide made of a heading arrow, a spinning circle when a stage is
 * cleared, fading hint textures and a segmented progress bar. Start loads textures sized for the
 * screen mode, and leadFirst waits for the player transform, a camera and drawn controls before
 * showing the arrow. Update fades in the texture that matches state, runs per-state countdowns,
 * reopens the arrow when the heading drifts past 70 degrees and plays cue sounds. OnGUI draws the
 * rotated arrow or circle, using the same deviationAngle as Update.
 */
using UnityEngine;
using System.Collections;

public class NaviGuide : MonoBehaviour
{
    public GuideStates state;
    /// <summary>
    /// State for which a cue was last played. Update sets it only when entering a state other than
    /// Invisible or Cleared, so returning to that same state after Invisible plays no second cue at
    /// that check.
    /// </summary>
    private GuideStates lastState;

    //primary data storage for the whole UI thingy
    [System.Serializable]
    public class GuideElementCollection
    {
        public GUITexture Cleared;
        public GUITexture Match;
        public GUITexture Next;
        public GUITexture uTurn;
        public GUITexture Wait;

        //the progress bar
        public GUITexture[] Bar;

        //background texture names
        public string CircleTexName;
        /// <summary>
        /// Start appends _HD, _MD or _LD to these names by screen size mode and loads them from
        /// Resources under UI/Navi/.
        /// </summary>
        public string ArrowTexName;

        //standard colors (except wait and default)
        public Color ClearedCol = new Color(0.212f, 0.573f, 0.11f, 1f);
        public Color WaitCol = new Color(0.295f, 0.58f, 1f, 0.941f);

        //the speed of the rotating background
        public float CircleSpeed = 40f;
    }

    public GuideElementCollection GuideElement;

    public enum GuideStates
    {
        Invisible, uTurn, Match, Wait, Cleared, Finished, Next, Ignore
    }

    //statics
    private Color defaultColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Same grey as defaultColor with zero alpha, so lerping from this to defaultColor fades a
    /// texture in without shifting its hue.
    /// </summary>
    private Color ColorClearGrey = new Color(0.5f, 0.5f, 0.5f, 0f);

    //data storages
    public AudioSource feedback;
    public AudioSource audWait;
    /// <summary>
    /// lerp is one fade factor shared by all five textures, and it is reset to 0 when a shown
    /// texture is hidden. The countdowns drain at twice real time, so 2, 8 and 6 last about 1, 4
    /// and 3 seconds.
    /// </summary>
    private float lerp, maxClearedTime = 2f, maxNextTime = 8f, maxTurnTime = 6f;
    private Texture2D circle, arrow;
    private Rect circlePos;
    /// <summary>
    /// Created in Start and parented to the player in leadFirst; deviationAngle rotates it toward
    /// the arrow marker to read a yaw.
    /// </summary>
    private Transform navPoint;
    private Transform eye;
    private GamePlayControl gpc;

    /////

    void Start()
    {
        //load, prepare materials and find requirements
        circle = (Texture2D)Resources.Load("UI/Navi/" + (gSys.Info.SizeModeLegacy == ScreenSizes.HD ? GuideElement.CircleTexName + "_HD" : gSys.Info.SizeModeLegacy == ScreenSizes.MD ? GuideElement.CircleTexName + "_MD" : GuideElement.CircleTexName + "_LD"));
        arrow = (Texture2D)Resources.Load("UI/Navi/" + (gSys.Info.SizeModeLegacy == ScreenSizes.HD ? GuideElement.ArrowTexName + "_HD" : gSys.Info.SizeModeLegacy == ScreenSizes.MD ? GuideElement.ArrowTexName + "_MD" : GuideElement.ArrowTexName + "_LD"));
        // Centres the texture: Screen.height - Screen.height * 0.5 is half the height. At 1280x720
        // with a 256 px texture, x = 640 - 128 = 512 and y = 360 - 128 = 232.
        circlePos = new Rect(Screen.width * 0.5f - circle.width * 0.5f, Screen.height - Screen.height * 0.5f - circle.height * 0.5f, circle.width, circle.height);
        gpc = Object.FindObjectOfType<GamePlayControl>();
        GameObject g = new GameObject("navPoint");
        navPoint = g.transform;

        // Hides every element and sets both state and lastState to Invisible, so nothing shows or
        // sounds before leadFirst switches to Next.
        hideImmediate();
        StartCoroutine(leadFirst());
    }

    IEnumerator leadFirst() // wait a bit and turn on the guide
    {
        feedback.volume = 0.15f;

        while (!gpc.pTrans)
            yield return new WaitForEndOfFrame();

        eye = Object.FindObjectOfType<Camera>().transform;

        navPoint.transform.parent = gpc.pTrans;
        navPoint.localPosition = Vector3.zero;
        navPoint.localRotation = Quaternion.identity;

        while (!gpc.drawControls)
            yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(2f);

        //turn on arrow guide
        state = GuideStates.Next;
    }

    void Update()
    {
        // Each visible texture adds Time.deltaTime * 2 per frame, so lerp reaches 1 in about half
        // a second; clamping keeps it within 0..1 between frames.
        lerp = Mathf.Clamp01(lerp);
        // deviationAngle turns navPoint on each call. A heading more than 70 degrees to either
        // side of the arrow marker counts as off course.
        bool matchFailed = deviationAngle() > 70f || deviationAngle() < -70f;

        //fading
        if (state == GuideStates.Match)
        {
            GuideElement.Match.enabled = gpc.drawControls;
            GuideElement.Match.color = Color.Lerp(ColorClearGrey, defaultColor, lerp += Time.deltaTime * 2f);
        }
        else
        {
            // The reset runs only while the texture is still enabled, so leaving a state clears
            // the shared lerp once rather than every frame.
            if (GuideElement.Match.enabled)
            {
                GuideElement.Match.enabled = false;
                GuideElement.Match.color = ColorClearGrey;
                lerp = 0f;
            }
        }

        if (state == GuideStates.Wait)
        {
            GuideElement.Wait.enabled = gpc.drawControls;
            GuideElement.Wait.color = Color.Lerp(ColorClearGrey, defaultColor, lerp += Time.deltaTime * 2f);
        }
        else
        {
            if (GuideElement.Wait.enabled)
            {
                GuideElement.Wait.enabled = false;
                GuideElement.Wait.color = ColorClearGrey;
                lerp = 0f;
            }
        }

        if (state == GuideStates.Cleared)
        {
            BucketsState(false);
            float deltaTime = Time.deltaTime * 2f;
            GuideElement.Cleared.enabled = gpc.drawControls;
            GuideElement.Cleared.color = Color.Lerp(ColorClearGrey, defaultColor, lerp += deltaTime);

            maxClearedTime -= deltaTime;
            // After the countdown the guide moves on to the arrow; the else branch restores the
            // countdown to 2 once the texture is hidden.
            if (maxClearedTime <= 0f)
                state = GuideStates.Next;
        }
        else
        {
            if (GuideElement.Cleared.enabled)
            {
                GuideElement.Cleared.enabled = false;
                GuideElement.Cleared.color = ColorClearGrey;
                lerp = 0f;
                maxClearedTime = 2f;
            }
        }

        if (state == GuideStates.Next)
        {
            float deltaTime = Time.deltaTime * 2f;
            GuideElement.Next.enabled = gpc.drawControls;
            GuideElement.Next.color = Color.Lerp(ColorClearGrey, defaultColor, lerp += deltaTime);

            maxNextTime -= deltaTime;

            // The arrow hides after its countdown only if the heading is within 70 degrees;
            // otherwise it stays until the player turns back.
            if (maxNextTime <= 0f && !matchFailed)
                state = GuideStates.Invisible;
        }
        else
        {
            if (GuideElement.Next.enabled)
            {
                GuideElement.Next.enabled = false;
                GuideElement.Next.color = ColorClearGrey;
                lerp = 0f;
                maxNextTime = 8f;
            }
        }

        if (state == GuideStates.uTurn)
        {
            float deltaTime = Time.deltaTime * 2f;
            GuideElement.uTurn.enabled = gpc.drawControls;
            GuideElement.uTurn.color = Color.Lerp(ColorClearGrey, defaultColor, lerp += deltaTime);

            maxTurnTime -= deltaTime;

            if (maxTurnTime <= 0f)
                state = GuideStates.Invisible;
        }
        else
        {
            if (GuideElement.uTurn.enabled)
            {
                GuideElement.uTurn.enabled = false;
                GuideElement.uTurn.color = ColorClearGrey;
                lerp = 0f;
                maxTurnTime = 6f;
            }
        }

        //sounds
        if (gpc.drawControls && (matchFailed) && state == GuideStates.Invisible)
        {
            // Being off course while hidden reopens the arrow with a cue. This runs after the fade
            // blocks, so the arrow starts fading on the next frame.
            state = GuideStates.Next;
            feedback.Play();
        }
        
        // Whenever controls are not drawn the guide falls back to Invisible, and on the next frame
        // the else branches disable any shown texture.
        if (!gpc.drawControls && state != GuideStates.Invisible)
            state = GuideStates.Invisible;

        if (lastState != state && state != GuideStates.Invisible && state != GuideStates.Cleared)
        {
            if (state == GuideStates.Wait)
                audWait.Play();
            else
                feedback.Play();

            lastState = state;
        }
    }

    /// <summary>
    /// Draws only while the mission is running and drawUI is set. In Cleared the circle spins at
    /// CircleSpeed degrees per second; in Next the arrow is rotated by the current deviation.
    /// GUI.matrix is saved and restored so that later GUI drawing is not rotated.
    /// </summary>
    void OnGUI()
    {
        if (!gpc.missionDone && gpc.drawUI)
        {
            if (state == GuideStates.Cleared)
            {
                //turn screen around its center with arrow direction
                Matrix4x4 backupMatrix = GUI.matrix;
                //adapt rotation speed of circle
                GUIUtility.RotateAroundPivot(Time.time * GuideElement.CircleSpeed, circlePos.center);

                switch (state)
                {
                    case GuideStates.Cleared:
                        // Multiplying by lerp scales alpha as well as RGB, so the circle fades in
                        // together with the Cleared texture.
                        if (GUI.color != GuideElement.ClearedCol)
                            GUI.color = GuideElement.ClearedCol * lerp;
                        break;

                    default:
                        if (GUI.color != Color.white)
                            GUI.color = Color.white;
                        break;
                }

                GUI.DrawTexture(circlePos, circle);

                //reset the screen
                GUI.matrix = backupMatrix;
            }
            else if (state == GuideStates.Next)
            {
                //turn screen around its center with arrow direction
                Matrix4x4 backupMatrix = GUI.matrix;
                GUIUtility.RotateAroundPivot(deviationAngle(), circlePos.center);

                if (GUI.color != Color.white)
                    GUI.color = Color.white;

                GUI.DrawTexture(circlePos, arrow);
 
                //reset the screen
                GUI.matrix = backupMatrix;
            }
        }
    }

	/// <summary>
	/// Returns the signed yaw from the camera to the arrow marker, in -180..180 degrees. The target
	/// uses navPoint's own height, so LookAt changes only yaw. For example, a camera yaw of 350 and
	/// a navPoint yaw of 20 give 30. If no camera has been found yet, the view yaw is taken as 0.
	/// </summary>
	float deviationAngle()
    {
        //move the navPoint to the arrow marker by user controller, but on car height
        navPoint.LookAt(new Vector3(gpc.arrowMarker.position.x, navPoint.position.y, gpc.arrowMarker.position.z));

        //calc angle difference from cam forward to arrow marker
        return Mathf.DeltaAngle(eye ? eye.rotation.eulerAngles.y : 0f, navPoint.rotation.eulerAngles.y);
    }

    /////

    void hideImmediate()
    {
        lastState = state = GuideStates.Invisible;

        GuideElement.Match.enabled = false;
        GuideElement.Match.color = ColorClearGrey;

        GuideElement.Wait.enabled = false;
        GuideElement.Wait.color = ColorClearGrey;

        GuideElement.Cleared.enabled = false;
        GuideElement.Cleared.color = ColorClearGrey;

        GuideElement.Next.enabled = false;
        GuideElement.Next.color = ColorClearGrey;

        GuideElement.uTurn.enabled = false;
        GuideElement.uTurn.color = ColorClearGrey;

        BucketsState(false);

        lerp = 0f;
    }

    Color waitOutColor { get { return new Color(GuideElement.WaitCol.r, GuideElement.WaitCol.g, GuideElement.WaitCol.b, 0f); } }

    /////

    public void SetBuckets(float bias)
    {
        // Segments 0 to limit are lit. With 5 segments and bias 0.5, limit = round(4 * 0.5) = 2,
        // so segments 0 to 2 go towards WaitCol and segments 3 and 4 towards transparent; a bias
        // of 0 still lights segment 0.
        int limit = Mathf.RoundToInt((GuideElement.Bar.Length - 1) * bias);

        for (int i = 0, iLen = GuideElement.Bar.Length; i < iLen; i++)
        {
            GuideElement.Bar[i].enabled = gpc.drawControls;
            // Each call moves a colour Time.deltaTime * 4 of the remaining way, so repeated calls
            // ease toward the target instead of jumping.
            GuideElement.Bar[i].color = Color.Lerp(GuideElement.Bar[i].color, i <= limit ? GuideElement.WaitCol : waitOutColor, Time.deltaTime * 4f);
        }
    }

    /// <summary>
    /// Resets every segment to transparent grey, so a following SetBuckets fades lit segments in
    /// from nothing.
    /// </summary>
    public void BucketsState(bool state)
    {
        foreach (GUITexture g in GuideElement.Bar)
        {
            g.enabled = state;
            g.color = ColorClearGrey;
        }
    }
}
