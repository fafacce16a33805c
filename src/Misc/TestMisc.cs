/*
 * Derives best, average and least time thresholds from TimeAuthor whenever gizmos are drawn for
 * the selected object, then scores SimulateTime against the two ranges they bound. Key presses go
 * to DetectInput.
 */
using UnityEngine;

public partial class TestMisc : MonoBehaviour {

	[Header("SETTINGS")]
	public int TimeAuthor = 16;
	[Range (5f, 100f)] public int TimeOffsetBest = 15;
	[Range (5f, 110f)] public int TimeOffsetRegular = 30;
	[Range (0.5f, 20f)] public float TimeOffsetDamper = 5f;

	[Header("RESULT")]
	public float OffsetRegularDamper;
	[Space(12)]
	public int TimeBest;
	public int TimeAverage;
	public int TimeLeast;

	[Space(12)]
	public float Rank;
	public float SimulateTime = 18f;

	Range timeRangeA;
	Range timeRangeB;
	
	void Update(){
		if (Input.anyKeyDown) 
			DetectInput ();
		}

	void OnDrawGizmosSelected(){

		// Legacy mode for future ranking compability
		OffsetRegularDamper = Mathf.Max(TimeAuthor / (30f + (TimeAuthor / 30f) * TimeOffsetDamper), 1f); // subtree damper in relationship to .author time
		TimeOffsetRegular = (TimeOffsetBest + 10 > TimeOffsetRegular) ? TimeOffsetBest + 10 : TimeOffsetRegular;
		// With the defaults the damper is max(16/32.67, 1) = 1, so best is ceil(16*1.15) = 19 and
		// average is ceil(16*1.3) = 21.
		TimeBest = Mathf.CeilToInt(TimeAuthor * (1 + TimeOffsetBest / OffsetRegularDamper /100f));
		TimeAverage = Mathf.CeilToInt(TimeAuthor * (1 + TimeOffsetRegular / OffsetRegularDamper /100f));
		// Least lies twice the best-to-average gap past average, e.g. 21 + 2*2 = 25.
		TimeLeast = Mathf.CeilToInt(TimeAverage + (TimeAverage - TimeBest) * 2f);

		// Smooth 4.1 ranking menu mode
		timeRangeA = new Range{Min = TimeBest, Max = TimeAverage};
		timeRangeB = new Range{Min = TimeAverage, Max = TimeLeast};
		
		// calculate Rank for test
		Rank = (2f - (timeRangeA.Convert01(SimulateTime) + timeRangeB.Convert01(SimulateTime))) * 5f;
		} // void
	}// class
