using UnityEngine;

public partial class TestMisc : MonoBehaviour {

	// Any key: work the rank-time results out again, as the inspector does, and print them
	void DetectInput(){
		OnDrawGizmosSelected ();
		Debug.Log ("[TestMisc]: Author(" + TimeAuthor + ") Best(" + TimeBest + ") Average(" + TimeAverage + ") Least(" + TimeLeast + ") Rank(" + Rank.ToString ("n2") + " at " + SimulateTime + "s)");
		}
	}
