// Stand-in for the Vungle plug-in: always has an ad once initialised, unless Vungle.NoFill is set.
using System;
using StandIns;

public static class Vungle
{
	public static event Action onAdEndedEvent;

	/// <summary>The stand-in's switch: when true no ad is available.</summary>
	public static bool NoFill;
	public static string AndroidAppId;
	static bool playing;

	public static void init(string androidAppId, string iosAppId) { AndroidAppId = androidAppId; }

	public static bool isAdvertAvailable() { return AndroidAppId != null && !NoFill && !playing; }

	/// <summary>Plays an ad over the app; onAdEndedEvent fires when it closes.</summary>
	public static void playAd(bool incentivized, string user)
	{
		if (!isAdvertAvailable()) return;
		playing = true;
		FullScreen.Show(null, delegate { playing = false; Callbacks.Fire(onAdEndedEvent); });
	}
}
