// Stand-in for the ad service's interstitial manager: it prints what it is asked to prepare, load and open,
// and shows nothing.
using UnityEngine;

public static class InterstitialManager
{
	static string prepared;

	public static void Prepare(string adUnitId, System.Action onClosed)
	{
		prepared = adUnitId;
		Debug.Log("[InterstitialManager] prepare " + adUnitId);
	}

	public static void LoadAd()
	{
		Debug.Log("[InterstitialManager] load " + prepared);
	}

	public static void OpenInterstitial()
	{
		Debug.Log("[InterstitialManager] open " + prepared);
	}
}
