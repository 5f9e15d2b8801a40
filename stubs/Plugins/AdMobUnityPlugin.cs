// Ad plug-in stand-in (not the AdMob plug-in): keeps and prints the banner state; no ad network.
using System;

/// <summary>
/// Records banner, position and visibility in properties and prints each change; after StopAds,
/// ShowAds leaves shown false.
/// </summary>
public static class AdMobUnityPlugin
{
	public static string banner { get; internal set; }
	public static string position { get; internal set; }
	public static bool shown { get; internal set; }
	public static bool stopped { get; internal set; }

	public static void SetBanner(string argBanner) { banner = argBanner; Console.WriteLine("[Ads] banner " + argBanner); }
	public static void SetPosition(string argHorizontal, string argVertical) {
		position = argHorizontal + "/" + argVertical;
		Console.WriteLine("[Ads] position " + position);
	}
	public static void ShowAds() {
		if (!shown && !stopped) Console.WriteLine("[Ads] shown");
		shown = !stopped;
	}
	public static void HideAds() {
		if (shown) Console.WriteLine("[Ads] hidden");
		shown = false;
	}
	public static void StopAds() { stopped = true; shown = false; Console.WriteLine("[Ads] stopped"); }
}
