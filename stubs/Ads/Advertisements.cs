// Stand-in for Unity Ads (UnityEngine.Advertisements): a video that is always ready, unless
// Advertisement.NoFill is set.
using System;
using StandIns;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause { get; set; }
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>The stand-in's switch: when true no video is ever ready.</summary>
		public static bool NoFill;
		public static bool allowPrecache { get; set; }
		public static string GameId;
		public static bool IsShowing;

		public static bool isSupported { get { return true; } }

		public static void Initialize(string appId, bool testMode) { GameId = appId; }

		public static bool isReady() { return GameId != null && !NoFill && !IsShowing; }

		/// <summary>Plays the video over the app; the result callback gets Finished when it closes, or Failed at once if none is ready.</summary>
		public static void Show(string zoneId, ShowOptions options)
		{
			Action<ShowResult> done = options != null ? options.resultCallback : null;
			if (!isReady())
			{
				if (done != null) Callbacks.Later(0f, delegate { Callbacks.Fire(done, ShowResult.Failed); });
				return;
			}
			IsShowing = true;
			FullScreen.Show(null, delegate { IsShowing = false; if (done != null) Callbacks.Fire(done, ShowResult.Finished); });
		}
	}
}
