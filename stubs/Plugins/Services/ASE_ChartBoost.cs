// Stand-in for the ASE ChartBoost ad plugin binding: caches interstitials and "more apps" pages per location after Init;
// a shown interstitial closes at once. No network, every step is logged.
using System.Collections.Generic;
using UnityEngine;

public static class ASE_ChartBoost
{
	static string s_appId;
	static bool s_bMoreAppsCached;
	static readonly HashSet<string> s_cached = new HashSet<string>();

	public static void Init(string appId, string appSignature)
	{
		s_appId = appId;
		Debug.Log("ASE_ChartBoost.Init " + appId);
	}

	public static void CacheMoreApps()
	{
		s_bMoreAppsCached = s_appId != null;
		Debug.Log("ASE_ChartBoost.CacheMoreApps " + (s_bMoreAppsCached ? "cached" : "not initialized"));
	}

	public static void ShowMoreApps()
	{
		Debug.Log("ASE_ChartBoost.ShowMoreApps " + (s_bMoreAppsCached ? "shown and closed" : "nothing cached"));
		s_bMoreAppsCached = false;
	}

	public static void CacheInterstitial(string location)
	{
		if (s_appId != null) s_cached.Add(location);
		Debug.Log("ASE_ChartBoost.CacheInterstitial " + location + (s_appId != null ? " cached" : " not initialized"));
	}

	public static bool HasCachedInterstitial(string location) { return s_cached.Contains(location); }

	// An interstitial is visible only inside ShowInterstitial: it closes at once.
	public static bool IsInterstitialVisible() { return false; }

	public static void ShowInterstitial(string location)
	{
		if (!s_cached.Remove(location))
		{
			Debug.Log("ASE_ChartBoost.ShowInterstitial " + location + ": nothing cached");
			return;
		}
		Debug.Log("ASE_ChartBoost.ShowInterstitial " + location + ": shown and closed");
	}
}
