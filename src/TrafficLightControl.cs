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
			int cb = Random.Range(0, 100);
			
			StartCoroutine(dualDirectionControl(cb < 50 ? vLight : hLight, cb < 50 ? hLight : vLight));
		}
		else
		{
			int cb = Random.Range(0, 100);
			
			if(cb < 30)
			{
				StartCoroutine(threeDirectionControl(vLight, hLight, tLight));
			}
			else if(cb >= 30 && cb < 60)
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
