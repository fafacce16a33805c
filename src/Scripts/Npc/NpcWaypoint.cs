/*
 * Marks a point on a chained traffic route and checks its options in the editor. Fields link it to
 * the previous and next points and set a passing radius, speed limit, orders and blinker effects.
 * OnDrawGizmos draws the radius and, when requested, recomputes whether any traffic light lists
 * this point. It then clears option combinations that do not fit the point's place in its chain
 * and picks an icon and connecting line for start, middle, end or unlinked points.
 */
using UnityEngine;

public class NpcWaypoint : MonoBehaviour
{
	public bool			Vertical					= true;
	/// <summary>
	/// Radius of the wire sphere drawn around the point.
	/// </summary>
	public int			PassingRadius				= 3;
	public float		KmhLimit					= 50;

	public bool isPassable = true;
    public NpcWaypoint LastChainLink, NextChainLink;
    public Orders Order = Orders.None;
    public bool TurnPoint = false;
    public bool driveExact = false;
    public bool minimizeNearCheck = false;
    public bool WaitUntilFree = false;
    public bool removeHere = false;
    public bool TrafficLightControlled = false;
    public FxOrders FxOrder = FxOrders.None;
    [HideInInspector]public TrafficLight AssociatedTrafficLight;
    /// <summary>
    /// While true, the next gizmo pass recomputes TrafficLightControlled from every
    /// TrafficLightControl in the scene and then clears the flag; set it again after rewiring the
    /// lights.
    /// </summary>
    public bool ReCheck = true;

    public enum Orders
    {
        None,
        WaitForTime,
        WaitForFree
    }

    public enum FxOrders
    {
        None,
        BlinkLeft,
        BlinkRight,
        DisableBlinker
    }

    void OnDrawGizmos()
	{
		Vector3 iconPosition = transform.position + Vector3.up*0.1f;
		
        Gizmos.color = new Color(1, 1, 1, 0.5f);
		Gizmos.DrawWireSphere (iconPosition, PassingRadius);

        // Checks the h, v and t light lists of each controller; a match in any of them marks the
        // point controlled. This runs only when gizmos are drawn.
        if(ReCheck)
        {
            TrafficLightControlled = false;
            TrafficLightControl[] found = FindObjectsOfType<TrafficLightControl>();
            foreach (TrafficLightControl control in found)
            {
                foreach (TrafficLight light in control.hLight)
                {
                    if (System.Array.IndexOf(light.ConnectedWaypoints, this) != -1)
                    {
                        TrafficLightControlled = true;
                    }
                }
                foreach (TrafficLight light in control.vLight)
                {
                    if (System.Array.IndexOf(light.ConnectedWaypoints, this) != -1)
                    {
                        TrafficLightControlled = true;
                    }
                }
                foreach (TrafficLight light in control.tLight)
                {
                    if (System.Array.IndexOf(light.ConnectedWaypoints, this) != -1)
                    {
                        TrafficLightControlled = true;
                    }
                }
            }
            ReCheck = false;
        }

        // A light-controlled point cannot also wait until free, so that option is cleared with a
        // warning.
        if (WaitUntilFree && TrafficLightControlled)
        {
            Debug.LogWarning("[NpcWaypoint]: Warning! You can not WaitUntilFree while this point is controlled by traffic light.");
            WaitUntilFree = false;
        }


        // A next link without a previous link means the start of a chain.
        if (NextChainLink != null && LastChainLink == null)
        {
            Gizmos.DrawIcon(iconPosition, TrafficLightControlled ? "gizmo_waypoint_chain_start_tl" : "gizmo_waypoint_chain_start", true);
            // The outgoing line is magenta for Vertical points and cyan otherwise.
            Gizmos.color = Vertical ? Color.magenta : Color.cyan;
            Gizmos.DrawLine(iconPosition, NextChainLink.transform.position + Vector3.up * .5f);

            if (removeHere)
            {
                Debug.LogWarning("[NpcWaypoint]: Warning! You can not remove a npc at the start or inside a chain.");
                removeHere = false;
            }
        }
        else if (NextChainLink == null && LastChainLink != null)
        {
            // Only chain ends and unlinked points may remove an NPC; they show the kill icon.
            if(!removeHere)
            { Gizmos.DrawIcon(iconPosition, "gizmo_waypoint_chain_end", true); }
            else
            { Gizmos.DrawIcon(iconPosition, "gizmo_waypoint_kill", true); }

            // The line back to the previous link is red.
            Gizmos.color = Color.red;
            Gizmos.DrawLine (iconPosition, LastChainLink.transform.position + Vector3.up * .5f);

            if(TrafficLightControlled || TurnPoint)
            {
                // Chain ends cannot be light-controlled or turn points, so both flags are cleared.
                Debug.LogError("[NpcWaypoint]: CAUTION! The end of a chain can not be controlled by a traffic light or be a turn point!");
                TrafficLightControlled = false;
                TurnPoint = false;
            }
        }
        else if (NextChainLink != null && LastChainLink != null)
        {
            // A point with both links sits inside a chain.
            Gizmos.DrawIcon(iconPosition, TrafficLightControlled ? "gizmo_waypoint_chain_tl" : "gizmo_waypoint_chain", true);
            Gizmos.color = Vertical ? Color.magenta : Color.cyan;
            Gizmos.DrawLine(iconPosition, NextChainLink.transform.position + Vector3.up * .5f);

            if (removeHere)
            {
                Debug.LogWarning("[NpcWaypoint]: Warning! You can not remove a npc at the start or inside a chain.");
                removeHere = false;
            }
        }
        else
        {
            // An unlinked point gets the plain icon and may remove an NPC.
            if(!removeHere)
            { Gizmos.DrawIcon(iconPosition, "gizmo_waypoint", true); }
            else
            { Gizmos.DrawIcon(iconPosition, "gizmo_waypoint_kill", true); }
        }
    }
}
