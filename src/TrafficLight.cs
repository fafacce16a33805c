/*
 * Drives one traffic light's lamps and the passability of its linked waypoints from the public
 * State field, which another component sets. Update acts only when State differs from lastState.
 * It then either switches at once or starts a timed coroutine, depending on the previous state.
 * The Stop and Go coroutines update stop and the waypoints only at their end.
 */
using UnityEngine;
using System.Collections;

public class TrafficLight : MonoBehaviour {

	public enum States { Off, Free, Stop, Go }
	public States State = States.Free;
	/// <summary>
	/// Starts as Off, the enum default, so the initial Free state runs its branch on the first
	/// Update.
	/// </summary>
	private States lastState;
	
	[HideInInspector]
	public bool stop;
	
	public NpcWaypoint[] ConnectedWaypoints;
	
	public Renderer[] LightChipsRed;
	public Renderer[] LightChipsYellow;
	public Renderer[] LightChipsGreen;
	
	private bool hasMultiple;

	void Start()
	{
		disableAllChips();
		// When there are more than three renderers in total, every helper loops over whole arrays.
		// Otherwise only element 0 of each colour is used, so each array needs at least one entry.
		hasMultiple = LightChipsRed.Length + LightChipsYellow.Length + LightChipsGreen.Length > 3;
		
		foreach(NpcWaypoint w in ConnectedWaypoints)
		{
			w.AssociatedTrafficLight = this;
		}
	}

	void Update()
	{
		if (State == lastState)
		{
			return;
		}
		
		switch(State)
		{
			case States.Off:
				disableAllChips();
				lastState = States.Off;
				stop = false;
				refreshConnectedWaypoints(false);
				break;
			
			case States.Free:
				disableAllChips();
				// Blinking continues until State leaves Free; the coroutine checks State itself.
				StartCoroutine(yellowPhase());
				lastState = States.Free;
				stop = false;
				refreshConnectedWaypoints(false);
				break;
			
			case States.Stop:
				// lastState selects the transition and is updated at once, while the lamps and
				// waypoints change only when the coroutine finishes.
				switch(lastState)
				{
					case States.Off:
						disableAllChips();
						toggleRed(true);
						stop = true;
						refreshConnectedWaypoints(true);
						break;
					
					case States.Free:
						StartCoroutine(redPhaseFromFree());
						break;
					
					case States.Go:
						StartCoroutine(redPhaseRegular());
						break;
				}
				lastState = States.Stop;
				break;
			
			case States.Go:
				switch(lastState)
				{
					case States.Off:
						disableAllChips();
						toggleGreen(true);
						stop = false;
						refreshConnectedWaypoints(false);
						break;
					
					case States.Free:
						StartCoroutine(greenPhaseFromFree());
						break;
					
					case States.Stop:
						StartCoroutine(greenPhaseRegular());
						break;
				}
				lastState = States.Go;
				break;
		}
	}
	
	private void refreshConnectedWaypoints(bool state)
	{
		foreach(NpcWaypoint w in ConnectedWaypoints)
		{
			// Stop makes the linked waypoints impassable; Off, Free and Go make them passable.
			w.isPassable = !state;
		}
	}
	
	IEnumerator yellowPhase()
	{
		while(State == States.Free)
		{		
			toggleYellow(false);
			yield return new WaitForSeconds(0.75f);
			// Keeps yellow from being relit when the state changes mid-blink.
			if(State != States.Free) yield break;
			toggleYellow(true);
			yield return new WaitForSeconds(0.75f);
		}
	}
	
	IEnumerator redPhaseRegular()
	{
		// Yellow shows beside the still-lit green for 3 seconds before red takes over.
		toggleYellow(true);
		yield return new WaitForSeconds(3f);
		toggleGreen(false);
		toggleYellow(false);
		toggleRed(true);
		stop = true;
		refreshConnectedWaypoints(true);
	}
	
	IEnumerator redPhaseFromFree()
	{
		// If yellow is lit, the coroutine waits out the 0.75-second blink and turns it off;
		// otherwise it waits 1 second.
		if(LightChipsYellow[0].enabled)
		{
			yield return new WaitForSeconds(0.75f);
			toggleYellow(false);
		}
		else
		{
			yield return new WaitForSeconds(1f);
		}
		toggleRed(true);
		stop = true;
		refreshConnectedWaypoints(true);
	}
	
	IEnumerator greenPhaseRegular()
	{
		toggleYellow(true);
		yield return new WaitForSeconds(3f);
		toggleRed(false);
		toggleYellow(false);
		toggleGreen(true);
		stop = false;
		refreshConnectedWaypoints(false);
	}
	
	IEnumerator greenPhaseFromFree()
	{
		if(LightChipsYellow[0].enabled)
		{
			yield return new WaitForSeconds(0.75f);
			toggleYellow(false);
		}
		else
		{
			yield return new WaitForSeconds(1f);
		}
		toggleGreen(true);
		stop = false;
		refreshConnectedWaypoints(false);
	}
	
	private void disableAllChips()
	{
		if(hasMultiple)
		{
			foreach(Renderer r in LightChipsRed)
			{
				r.enabled = false;
			}
			
			foreach(Renderer r in LightChipsYellow)
			{
				r.enabled = false;
			}
			
			foreach(Renderer r in LightChipsGreen)
			{
				r.enabled = false;
			}
		}
		else
		{
			LightChipsRed[0].enabled = LightChipsYellow[0].enabled = LightChipsGreen[0].enabled = false;
		}
	}
	
	private void toggleRed(bool state)
	{
		if(hasMultiple)
		{
			foreach(Renderer r in LightChipsRed)
			{
				r.enabled = state;
			}
		}
		else
		{
			LightChipsRed[0].enabled = state;
		}
	}
	
	private void toggleYellow(bool state)
	{
		if(hasMultiple)
		{
			foreach(Renderer r in LightChipsYellow)
			{
				r.enabled = state;
			}
		}
		else
		{
			LightChipsYellow[0].enabled = state;
		}
	}
	
	private void toggleGreen(bool state)
	{
		if(hasMultiple)
		{
			foreach(Renderer r in LightChipsGreen)
			{
				r.enabled = state;
			}
		}
		else
		{
			LightChipsGreen[0].enabled = state;
		}
	}
}
