/*
 * Marks a rectangular ground zone that tells sToneControl which tone applies while the camera or
 * the player's car is inside it. The zone removes itself unless the sTone setting is on and a
 * sToneControl exists. Its two state properties find their tracked transform lazily and report
 * false until that transform is found.
 */
using UnityEngine;

public class sToneArea : MonoBehaviour
{
    public sToneControl.States ZoneState;
    public Vector2 Dimension = Vector2.one;
    private float rx, ry;
    private Vector2 staticPosition;
    private Transform viewSource;
    private Transform actorSource;


    private void Start()
    {
        if (!gSys.Settings.sTone || !FindObjectOfType<sToneControl>())
        {
            Destroy(gameObject);
            return;
        }

        // The centre is captured once on the XZ plane, so moving the object after Start does not
        // move the zone.
        staticPosition = new Vector2(transform.position.x, transform.position.z);
    }

    public bool ViewState
    {
        get
        {
            if (viewSource) return checkRect(new Vector2(viewSource.position.x, viewSource.position.z), Dimension, staticPosition);

            // A VehicleCamera is preferred over any other camera. The call that finds it still
            // returns false, and rectangle checks start on the next call.
            if (FindObjectOfType<VehicleCamera>())
                viewSource = FindObjectOfType<VehicleCamera>().transform;
            else if (FindObjectOfType<Camera>())
                viewSource = FindObjectOfType<Camera>().transform;

            return false;
        }
    }

    public bool ActorState
    {
        get
        {
            if (actorSource) return checkRect(new Vector2(actorSource.position.x, actorSource.position.z), Dimension, staticPosition);

            if (FindObjectOfType<GamePlayControl>() && FindObjectOfType<GamePlayControl>().pTrans)
                actorSource = FindObjectOfType<GamePlayControl>().pTrans;

            return false;
        }
    }

    /// <summary>
    /// Tests whether the zone centre lies within a zone-sized rectangle centred on the point, which
    /// is equivalent to the point lying in the zone. Dimension.x spans X, Dimension.y spans Z, and
    /// edges count as inside.
    /// </summary>
    private bool checkRect(Vector2 actor, Vector2 size, Vector2 origine)
    {
        rx = size.x/2;
        ry = size.y/2;

        return (origine.x >= actor.x - rx)
               && (origine.x <= actor.x + rx)
               && (origine.y >= actor.y - ry)
               && (origine.y <= actor.y + ry);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = ZoneState == sToneControl.States.Bright
            ? Color.white
            : ZoneState == sToneControl.States.HalfTone
                ? Color.cyan
                : ZoneState == sToneControl.States.Dark ? Color.blue : Color.red;

        Gizmos.DrawWireCube(transform.position, new Vector3(Dimension.x, 0.1f, Dimension.y));

        switch (ZoneState) {
            case sToneControl.States.Bright: Gizmos.DrawIcon(transform.position + Vector3.up * 0.5f, "gizmo_sTone_bright"); break;
            case sToneControl.States.HalfTone: Gizmos.DrawIcon(transform.position + Vector3.up * 0.5f, "gizmo_sTone_halftone"); break;
            case sToneControl.States.Dark: Gizmos.DrawIcon(transform.position + Vector3.up * 0.5f, "gizmo_sTone_dark"); break;
            default: Gizmos.DrawIcon(transform.position + Vector3.up * 0.5f, "gizmo_sTone_invalid"); break;
        }
    }

    private void OnDrawGizmosSelected()
    {
        // In the editor, the object is renamed after its state, for example sToneArea_Dark.
        name = "sToneArea_" + ZoneState.ToString();
    }
}
