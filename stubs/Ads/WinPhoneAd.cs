// Stand-in for the Windows Phone ad plug-in (Prime31.WinPhoneAdProxy): the ad control always fills,
// unless WinPhoneAd.NoFill is set.
using System;
using StandIns;
using UnityEngine;

namespace Prime31.WinPhoneAdProxy
{
	public enum WinPhoneAdHorizontalAlignment { Left, Center, Right, Stretch }
	public enum WinPhoneAdVerticalAlignment { Top, Center, Bottom, Stretch }

	public class WinPhoneAdConfig
	{
		public string adUnitId { get; set; }
		public string applicationId { get; set; }
		public WinPhoneAdHorizontalAlignment horizontalAlignment { get; set; }
		public WinPhoneAdVerticalAlignment verticalAlignment { get; set; }
		public double width { get; set; }
		public double height { get; set; }
		public RectOffset margins { get; set; }
	}

	public static class WinPhoneAd
	{
		public static event Action<string, bool> adIsEngagedChangedEvent;
		public static event Action<string, Exception, string> adErrorOccurredEvent;
		public static event Action<string> adRefreshedEvent;
		public static event Action<string> adLoadedEvent;

		/// <summary>The stand-in's switch: when true the control reports "NoAdAvailable".</summary>
		public static bool NoFill;
		public static WinPhoneAdConfig Control;

		public static void createAdControl(WinPhoneAdConfig config)
		{
			Control = config;
			Answer(false);
		}

		public static void removeAd() { Control = null; }

		public static void refresh()
		{
			if (Control != null) Answer(true);
		}

		static void Answer(bool refreshed)
		{
			string unit = Control.adUnitId;
			Callbacks.Later(0f, delegate
			{
				if (NoFill) Callbacks.Fire(adErrorOccurredEvent, unit, new Exception("No ad available"), "NoAdAvailable");
				else Callbacks.Fire(refreshed ? adRefreshedEvent : adLoadedEvent, unit);
			});
		}
	}
}
