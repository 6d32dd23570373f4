// Stand-ins for the Android plug-ins that GameController calls: ChartBoostAndroid (ads) and
// FlurryAndroid (analytics). No service is reached; each call prints a line.
using UnityEngine;

public static class ChartBoostAndroid {
	// An interstitial counts as cached once cacheInterstitial was called; showing it uses it up.
	static bool cached;

	public static void init (string appId, string appSignature) { Engine.Show("chartboost init"); }
	public static void cacheInterstitial (string location) { cached = true; }
	public static bool hasCachedInterstitial (string location) { return cached; }
	public static void showInterstitial (string location) { cached = false; Engine.Show("interstitial shown"); }
}

public static class FlurryAndroid {
	public static void logEvent (string eventName, bool timed) { Engine.Show("flurry event " + eventName); }
	public static void onStartSession (string apiKey, bool enableLogging, bool enableTestMode) { Engine.Show("flurry session start"); }
	public static void onEndSession () { Engine.Show("flurry session end"); }
}
