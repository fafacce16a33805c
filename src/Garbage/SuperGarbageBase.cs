using System.Collections.Generic;
using UnityEngine;

public class SuperGarbageBase : MonoBehaviour {

	public float RefreshTime = 1f; // how often the cars around are looked up again

	List<Rigidbody> affectors = new List<Rigidbody>();
	float refreshed = -1f;

	// The rigidbodies that stir the litter: every moving body but the litter itself
	public Rigidbody[] Affectors{
		get{
			if (refreshed < 0f || Time.time - refreshed >= RefreshTime){
				refreshed = Time.time;
				affectors.Clear();
				foreach (Rigidbody body in FindObjectsOfType<Rigidbody>())
					if (!body.isKinematic && !body.GetComponent<SuperGarbageElement>())
						affectors.Add(body);
			}
			affectors.RemoveAll(body => body == null);
			return affectors.ToArray();
		}
	}
}
