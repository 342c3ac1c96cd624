// Stand-in for the AdColony plug-in (AdColony, ADCVideoZoneType): configured zones always have a
// video, unless AdColony.NoFill is set.
using System.Collections.Generic;
using StandIns;

public enum ADCVideoZoneType { None, Interstitial, V4VC }

public static class AdColony
{
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool adShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	/// <summary>The stand-in's switch: when true no zone has a video.</summary>
	public static bool NoFill;
	public static readonly List<string> Zones = new List<string>();
	static bool showing;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Zones.Clear();
		Zones.AddRange(zoneIds);
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return Zones.Contains(zoneId) && !NoFill && !showing;
	}

	/// <summary>Plays the first zone's video: OnVideoStarted, then OnVideoFinished(true) when it closes.</summary>
	public static bool ShowVideoAd()
	{
		if (Zones.Count == 0 || !IsVideoAvailable(Zones[0])) return false;
		showing = true;
		FullScreen.Show(delegate { Callbacks.Fire(OnVideoStarted); },
			delegate { showing = false; Callbacks.Fire(OnVideoFinished, true); });
		return true;
	}
}
