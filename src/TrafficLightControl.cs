/*
 * Cycles groups of TrafficLight components at one junction by setting their State on a timed loop.
 * With two groups, one group stops, the other goes 2 seconds later for 10 seconds, and then the
 * roles swap, giving a 24-second cycle. With a third group, each group in turn gets 10 seconds of
 * Go after the other two stop, giving a 36-second cycle.
 */
using UnityEngine;
using System.Collections;

public class TrafficLightControl : MonoBehaviour {

    public TrafficLight[] hLight;
	public TrafficLight[] vLight;
	public TrafficLight[] tLight;
	private bool useThirdDirection;

	void Start()
	{
		useThirdDirection = tLight.Length > 0;
	
		if(!useThirdDirection)
		{
			int roll = Random.Range(0, 100);
			
			// A roll below 50 stops the vertical group first; otherwise the horizontal group stops
			// first.
			StartCoroutine(dualDirectionControl(roll < 50 ? vLight : hLight, roll < 50 ? hLight : vLight));
		}
		else
		{
			int roll = Random.Range(0, 100);
			
			// Go order is dirB, dirA, dirC. Rolls 0–29 give h, v, t; rolls 30–59 give v, h, t;
			// rolls 60–99 give h, t, v.
			if(roll < 30)
			{
				StartCoroutine(threeDirectionControl(vLight, hLight, tLight));
			}
			else if(roll >= 30 && roll < 60)
			{
				StartCoroutine(threeDirectionControl(hLight, vLight, tLight));
			}
			else
			{
				StartCoroutine(threeDirectionControl(tLight, hLight, vLight));
			}
		}
	}
	
	IEnumerator dualDirectionControl(TrafficLight[] dirA, TrafficLight[] dirB)
	{
		foreach(TrafficLight tl in dirA)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		yield return new WaitForSeconds(2f);
		
		foreach(TrafficLight tl in dirB)
		{
			tl.State = TrafficLight.States.Go;
		}
		
		yield return new WaitForSeconds(10f);
		
		foreach(TrafficLight tl in dirB)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		yield return new WaitForSeconds(2f);
		
		foreach(TrafficLight tl in dirA)
		{
			tl.State = TrafficLight.States.Go;
		}
		
		yield return new WaitForSeconds(10f);
		// Each cycle starts a fresh coroutine rather than looping inside this one.
		StartCoroutine(dualDirectionControl(dirA, dirB));
	}
	
	IEnumerator threeDirectionControl(TrafficLight[] dirA, TrafficLight[] dirB, TrafficLight[] dirC)
	{
		foreach(TrafficLight tl in dirA)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		foreach(TrafficLight tl in dirC)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		yield return new WaitForSeconds(2f);
		
		foreach(TrafficLight tl in dirB)
		{
			tl.State = TrafficLight.States.Go;
		}
		
		yield return new WaitForSeconds(10f);
		
		foreach(TrafficLight tl in dirB)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		foreach(TrafficLight tl in dirC)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		yield return new WaitForSeconds(2f);
		
		foreach(TrafficLight tl in dirA)
		{
			tl.State = TrafficLight.States.Go;
		}
		
		yield return new WaitForSeconds(10f);
		
		foreach(TrafficLight tl in dirA)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		foreach(TrafficLight tl in dirB)
		{
			tl.State = TrafficLight.States.Stop;
		}
		
		yield return new WaitForSeconds(2f);
		
		foreach(TrafficLight tl in dirC)
		{
			tl.State = TrafficLight.States.Go;
		}
		
		yield return new WaitForSeconds(10f);
		StartCoroutine(threeDirectionControl(dirA, dirB, dirC));
	}
}
