/*
 * Keeps a road scene populated with NPC cars. Start collects drop-in points and waypoints from the
 * configured roads, scales the car limit by the quality setting, and can prewarm the map with cars
 * at stored points. After that, Update requests one spawn at a time at a random drop-in point
 * whenever the live count kept through NpcManager is below the limit. The spawingInProgress flag
 * serialises prewarming and spawning. A looping coroutine plays random train sounds, and the
 * editor gizmos show the spawn clearance rays and let prewarm points be captured.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TrafficControlCenter : MonoBehaviour {

	[System.Serializable]
	public class RoadData
	{
		public string Name;
		public Transform[] DropInPoints;
		public Transform WaypointGroup;
		public List<NpcWaypoint> Waypoints;
		public Collider collider;
		public bool canDropIn = true;
	}

	[System.Serializable]
	public class CarParam
	{
		public string Name;
		public GameObject[] Prefabs;
		/// <summary>
		/// Half-open range [x, y), matched against a roll of 0 to 999 in randomCar; the default
		/// range covers every roll.
		/// </summary>
		public Vector2 chance = new Vector2(0, 1000);
	}
	
	public int allowedCars = 3;
	public CarParam[] availableCars;
	public RoadData[] Roads = new RoadData[0];
	public int activeNpcs;
	private bool spawingInProgress;
	
	public List<Transform> allWaypoints;
	public List<Transform> allDropInPoints;

	public int PrewarmCount = 12;
	public bool Prewarm;
	public bool EditPrewarmPoints;
	public Transform GetPointFrom;
	/// <summary>
	/// Captured in the editor by OnDrawGizmos; prewarmNow needs at least PrewarmCount of them so it
	/// can pick distinct points.
	/// </summary>
	public List<AbstractTransform> PrewarmPoints = new List<AbstractTransform>();
	
	public AudioSource TrainSrc;
	public AudioClip[] TrainClips;
	
	[HideInInspector]
	public List<NpcDefault> allNpcs;

	void Start()
	{
		foreach(RoadData r in Roads)
		{
			foreach(Transform t in r.DropInPoints)
			{
				if(r.canDropIn){
					allDropInPoints.Add(t);
				}
			}
		
			foreach(NpcWaypoint n in r.WaypointGroup.GetComponentsInChildren<NpcWaypoint>())
			{
				r.Waypoints.Add(n);
				allWaypoints.Add(n.transform);
			}
		}
		
		// Low scales both values by 0.65 and Medium by 0.8. For example, 3 cars and 12 prewarm on
		// Low give RoundToInt(1.95)=2 and FloorToInt(7.8)=7. Other quality values keep the
		// inspector numbers.
		switch(gSys.Settings.Quality)
		{
			case QualityStage.Low:
				allowedCars = Mathf.RoundToInt(allowedCars * 0.65f);
				PrewarmCount = Mathf.FloorToInt(PrewarmCount * 0.65f);
				break;
			
			case QualityStage.Medium:
				allowedCars = Mathf.RoundToInt(allowedCars * 0.8f);
				PrewarmCount = Mathf.FloorToInt(PrewarmCount * 0.8f);
				break;
		}
		
		if(allDropInPoints.Count < 1 || allowedCars <= 0)
		{
			allowedCars = 0;
			Debug.Log("[TrafficControlCenter]: Traffic disabled..");
		}
		else
		{
			if(Prewarm && PrewarmCount > 0)
			{
				if(PrewarmPoints.Count >= PrewarmCount)
				{
					// Set before the coroutine starts so that Update holds back regular spawns
					// until prewarming ends.
					spawingInProgress = true;
					StartCoroutine(prewarmNow());
				}
				else Debug.LogWarning("[TrafficControlCenter]: Too few prewarm points. (Requires at least "+PrewarmCount+" points)");
			}
		}
		
		if(TrainSrc && TrainClips.Length > 0)
		{
			StartCoroutine(trainSfx());
		}
		else
		{
			Debug.Log("[TrafficControlCenter]: Train(Sfx) disabled..");
		}
	}

	void Update()
	{
		// activeNpcs changes only through NpcManager, so the limit holds only while cars register
		// and unregister there.
		if(activeNpcs < allowedCars && !spawingInProgress)
		{
			int rnd = Random.Range(0, allDropInPoints.Count);
			requestCarSpawn(allDropInPoints[rnd].position, allDropInPoints[rnd].rotation, allDropInPoints[rnd].forward);
		}
	}
	
	public void NpcManager(NpcDefault data, bool register)
	{
		if(!data) return;
		
		if(register)
		{
			activeNpcs++;
			allNpcs.Add(data);
		}
		else
		{
			activeNpcs--;
			allNpcs.RemoveAt(allNpcs.IndexOf(data));
		}
	}
	
	private void requestCarSpawn(Vector3 point, Quaternion direction, Vector3 fwd)
	{
		if(spawingInProgress) return;
		
		spawingInProgress = true;
		StartCoroutine(spawnCar(point, direction, fwd));
	}
	
	IEnumerator spawnCar(Vector3 point, Quaternion direction, Vector3 fwd)
	{
		GameObject car = randomCar();
		yield return new WaitForSeconds(0.3f);
		
		// Clearance is tested after the 0.3-second delay, at the moment of placement.
		if(areaOk(point, fwd))
		{
			Instantiate(car, point + Vector3.up*0.5f, direction);
		}
		
		// A failed clearance check still clears the flag, so the next Update retries at another
		// random drop-in point.
		spawingInProgress = false;
	}
	
	IEnumerator prewarmNow()
	{
		List<int> usedPoints = new List<int>();
		bool ok = true;
		
		for(int i=0; i<PrewarmCount; i++)
		{
			int usePoint = Random.Range(0, PrewarmPoints.Count);
			
			if(usedPoints.Count > 0)
			{
				foreach(int pointLog in usedPoints)
				{
					if(usePoint == pointLog)
					{
						ok = false;
					}
				}
			}
			
			// A repeated point is skipped and i is stepped back, so the loop still places
			// PrewarmCount cars; this is why enough distinct points are required.
			if(ok)
			{
				usedPoints.Add(usePoint);
				GameObject car = randomCar();
				yield return new WaitForSeconds(0.1f);
				// Position comes from the stored ground height plus 0.55, and yaw comes from
				// Orientation.
				Instantiate(car, new Vector3(PrewarmPoints[usePoint].PosH, PrewarmPoints[usePoint].PosGround + 0.55f, PrewarmPoints[usePoint].PosV), Quaternion.Euler(new Vector3(0, PrewarmPoints[usePoint].Orientation, 0)));
			}
			else if(i > 0)
			{
				i--;
				ok = true;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		spawingInProgress = false;
	}
	
	private bool areaOk(Vector3 pos, Vector3 forward)
	{
		// The spot is free only if nothing lies within 4 units ahead or 6 behind (both measured
		// from 1 unit up) and nothing is in the column from 4 down to 1 unit above the point.
		return 	!Physics.Raycast(pos + Vector3.up, forward, 4f) &&
				!Physics.Raycast(pos + Vector3.up, -forward, 6f) &&
				!Physics.Raycast(pos + Vector3.up*4f, Vector3.down, 3f);
	}
	
	private GameObject randomCar()
	{
		int roll = Random.Range(0, 1000);
		int selCar = 0;
		
		for (int i = 0; i < availableCars.Length; i++)
		{
			// The first matching range wins, and a roll outside every range keeps index 0. With
			// ranges (0,700) and (700,1000), a roll of 850 picks the second entry.
			if(roll >= availableCars[i].chance.x && roll < availableCars[i].chance.y)
			{
				selCar = i;
				break;
			}
		}
		
		bool multiplePrefabs = availableCars[selCar].Prefabs.Length > 1;
		
		if(multiplePrefabs)
		{
			int prefabNumber = Random.Range(0, availableCars[selCar].Prefabs.Length);
			return availableCars[selCar].Prefabs[prefabNumber];
		}
		else
		{
			return availableCars[selCar].Prefabs[0];
		}
	}
	
	IEnumerator trainSfx()
	{
		// Integer Range excludes its maximum, so the pause lasts 30 to 89 seconds.
		int delay = Random.Range(30, 90);
		yield return new WaitForSeconds(delay);
		
		TrainSrc.clip = TrainClips[Random.Range(0, TrainClips.Length)];
		TrainSrc.Play();
		
		while(TrainSrc.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		
		TrainSrc.Stop();
		TrainSrc.clip = null;
		// Starts itself again as a new coroutine, so the sound repeats for the object's lifetime.
		StartCoroutine(trainSfx());
	}
	
	void OnDrawGizmos()
	{
		#region DROP IN DEBUG
		foreach(RoadData r in Roads)
		{
			foreach(Transform t in r.DropInPoints)
			{
				Gizmos.color = Color.yellow;
				// Visualises the clearance rays that areaOk tests.
				Gizmos.DrawLine(t.position + Vector3.up, t.position + Vector3.up + t.forward*4f);
				
				Gizmos.color = Color.red;
				Gizmos.DrawLine(t.position + Vector3.up, t.position + Vector3.up - t.forward*6f);
				
				Gizmos.color = Color.red;
				Gizmos.DrawLine(t.position + Vector3.up*4f, t.position + Vector3.up*4f - t.up*3f);
			}
		}
		#endregion
		
		#region PREWARM EDIT POINTS
		if(EditPrewarmPoints)
		{
			RaycastHit hit;
			AbstractTransform at;
			Vector3 pos;
			
			if(GetPointFrom)
			{
				Ray r = new Ray();
					r.origin = GetPointFrom.position + Vector3.up;
					r.direction = Vector3.down;
				// Casts down from 1 unit above the marker, up to 2 units. The hit point is stored
				// together with the marker's yaw, rounded to a whole degree.
				if(Physics.Raycast(r, out hit, 2f))
				{
					at = new AbstractTransform();
					at.PosH = hit.point.x;
					at.PosGround = hit.point.y;
					at.PosV = hit.point.z;
					at.Orientation = Mathf.RoundToInt(GetPointFrom.eulerAngles.y);
					
					PrewarmPoints.Add(at);
				}
				else
				{
					Debug.LogWarning("[TrafficControlCenter]: Invalid prewarm point position.");
				}
				
				// Cleared so that each assigned marker adds one point, since gizmos redraw
				// repeatedly.
				GetPointFrom = null;
			}
			
			if(PrewarmPoints.Count > 0)
			{
				foreach(AbstractTransform p in PrewarmPoints)
				{
					Gizmos.color = Color.yellow;
					pos = new Vector3(p.PosH, p.PosGround, p.PosV);
					Gizmos.DrawCube(pos, new Vector3(0.6f, 4f, 0.6f));
					Gizmos.DrawLine(pos + Vector3.up, pos + Vector3.up + gSys.ToDirection(p.Orientation)*4f);
				}
			}
		}
		#endregion
	}
}
