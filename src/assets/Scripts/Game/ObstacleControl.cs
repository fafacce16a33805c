/*
 * Sets up a knock-over obstacle for the chosen graphics quality and handles the hit on it. Start
 * picks a termination mode, rigidbody interpolation and material for each quality level, removes
 * the ao and shadow children where they are not kept, and on High aims the shadow away from the
 * _sun object. beHitted lifts the body once, moves it to layer 2 and, depending on the mode, later
 * destroys it or strips its physics. Update destroys a hit obstacle that falls to y -2.
 */
using UnityEngine;
using System.Collections;

public class ObstacleControl : MonoBehaviour 
{
    //collider is only needed on low version to prevent only-once-collision
    //meshcollider removal needs some additional coding

    //visuals are convex now (besserer Kraftübertragung), so faster than sphere in all
    //cases since the mesh is limited... but the mesh is also the collider, omitting
    //physical distance errors and also much faster

    private enum TerminationModes { Sleep, Terminate, Never }
    public ObstacleTypes Type;
    /// <summary>
    /// Seconds to wait after a hit before destroying the object (Terminate mode) or freezing it
    /// (Sleep mode).
    /// </summary>
    public int TerminateDelay;

    public float liftForce;
    public float cogDepth;

    [HideInInspector]  //we need this for slomo speed effect :)
    public bool hitDetected;

    /// <summary>
    /// Stays Never unless Start sets it from the quality setting. Never leaves a hit obstacle
    /// physical until it falls out of range.
    /// </summary>
    private TerminationModes Terminate = TerminationModes.Never;
    public Material MatLow;
    public Material MatMedium;
    public Material MatHigh;
    private MeshRenderer Ao;
    private MeshRenderer Shadow;
    private Collider myCollider;

    ///////////

    void Start()
    {
        // Opposite of the sun's yaw, used on High to point the shadow away from the light.
        float sunDir = GameObject.Find("_sun").transform.eulerAngles.y + 180f;

        Ao = transform.FindChild("ao") ? (MeshRenderer)transform.FindChild("ao").renderer : null;
        Shadow = transform.FindChild("shadow") ? (MeshRenderer)transform.FindChild("shadow").renderer : null;

        switch (gSys.Settings.Quality)
        {
            case QualityStage.Low:
                Terminate = TerminationModes.Terminate;
                if (rigidbody)
                    rigidbody.interpolation = RigidbodyInterpolation.None;

                if (Ao != null)
                {
                    Destroy(Ao.gameObject);
                    Ao = null;
                }

                if (Shadow != null)
                {
                    Destroy(Shadow.gameObject);
                    Shadow = null;
                }

                renderer.material = MatLow;
                break;

            case QualityStage.Medium:
                Terminate = TerminationModes.Sleep;
                if (rigidbody)
                    rigidbody.interpolation = RigidbodyInterpolation.None;

                if (Shadow != null)
                {
                    Destroy(Shadow.gameObject);
                    Shadow = null;
                }

                renderer.material = MatMedium;
                break;

            case QualityStage.High:
                Terminate = TerminationModes.Never;
                if (rigidbody)
                    rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

                if (Shadow != null)
                    Shadow.transform.rotation = Quaternion.AngleAxis(sunDir, Vector3.up);

                renderer.material = MatHigh;
                break;

            default:
                Terminate = TerminationModes.Terminate;
                if (rigidbody)
                    rigidbody.interpolation = RigidbodyInterpolation.None;

                if (Ao != null)
                {
                    Destroy(Ao.gameObject);
                    Ao = null;
                }

                if (Shadow != null)
                {
                    Destroy(Shadow.gameObject);
                    Shadow = null;
                }

                renderer.material = MatLow;
                break;
        }

        // Runs after the material is set, so an obstacle without a rigidbody keeps its visuals but
        // loses this script and its hit handling.
        if (!rigidbody) { Destroy(this); return; } //failsave :)

        // A positive cogDepth raises the centre of mass and a negative one lowers it; 0 leaves the
        // physics default.
        if (cogDepth != 0f)
            rigidbody.centerOfMass += Vector3.up * cogDepth;
    }

    void Update()
    {
        if (hitDetected)
            if (transform.position.y <= -2f) //out of range 'Y' distance
            {
                Destroy(gameObject);
                Debug.Log("[" + name + "]: <Terminated_Out_Of_Bounds>");
            }
    }

    public void beHitted()
    {
        // hitDetected makes the hit one-shot, so a second call does nothing.
        if (!hitDetected)
        {
            // Requires a child named collider; its collider is kept so that WaitForSleepByTime can
            // destroy it.
            myCollider = transform.FindChild("collider").collider;

            // Layer 2 is Unity's built-in Ignore Raycast layer.
            gameObject.layer = myCollider.gameObject.layer = 2;
            rigidbody.AddForce(Vector3.up * liftForce, ForceMode.Impulse);
            hitDetected = true;
            if (Shadow != null) Destroy(Shadow.gameObject);

            if (Terminate == TerminationModes.Terminate)
                StartCoroutine(WaitForTermination());

            else if (Terminate == TerminationModes.Sleep)
                StartCoroutine(WaitForSleepByTime());
        }
    }

    IEnumerator WaitForTermination()
    {
        yield return new WaitForSeconds(TerminateDelay);
        Destroy(gameObject);
    }

    IEnumerator WaitForSleepByTime()
    {
        yield return new WaitForSeconds(TerminateDelay);

        // Freezing the body stops it moving before its components are removed; afterwards only the
        // visuals remain.
        rigidbody.isKinematic = true;
        rigidbody.detectCollisions = false;

        //save memory
        Destroy(myCollider);
        Destroy(rigidbody);
        Destroy(this);
    }
}
