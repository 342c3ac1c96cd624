// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api, GoogleMobileAds.Common): banners and
// interstitials that always fill, unless MobileAds.NoFill is set.
using System;
using System.Collections.Generic;
using StandIns;

namespace GoogleMobileAds.Common
{
	/// <summary>What a load answers: an ad, or "No fill" when MobileAds.NoFill is set.</summary>
	internal static class AdLoad
	{
		internal static void Answer(object sender, Func<EventHandler<EventArgs>> loaded, Func<EventHandler<Api.AdFailedToLoadEventArgs>> failed, Action onLoaded)
		{
			Callbacks.Later(0f, delegate
			{
				if (Api.MobileAds.NoFill)
				{
					Callbacks.Fire(failed(), sender, new Api.AdFailedToLoadEventArgs { Message = "No fill" });
					return;
				}
				onLoaded();
				Callbacks.Fire(loaded(), sender, EventArgs.Empty);
			});
		}
	}
}

namespace GoogleMobileAds.Api
{
	/// <summary>The stand-in's switch: when true every load fails with "No fill".</summary>
	public static class MobileAds
	{
		public static bool NoFill;
	}

	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }

	public enum Gender { Unknown, Male, Female }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize SmartBanner = new AdSize(-1, -2);
		public int Width, Height;
		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class AdRequest
	{
		public readonly List<string> TestDevices = new List<string>(), Keywords = new List<string>();
		public readonly Dictionary<string, string> Extras = new Dictionary<string, string>();
		public Gender Gender;
		public DateTime? Birthday;
		public bool? ChildDirected;

		public class Builder
		{
			readonly AdRequest request = new AdRequest();
			public Builder AddTestDevice(string id) { request.TestDevices.Add(id); return this; }
			public Builder AddKeyword(string keyword) { request.Keywords.Add(keyword); return this; }
			public Builder SetGender(Gender gender) { request.Gender = gender; return this; }
			public Builder SetBirthday(DateTime birthday) { request.Birthday = birthday; return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { request.ChildDirected = tag; return this; }
			public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
			public AdRequest Build() { return request; }
		}
	}

	/// <summary>A banner: shown once loaded, until Hide or Destroy.</summary>
	public class BannerView
	{
		/// <summary>
		/// Only AdLoaded and AdFailedToLoad are ever raised for a banner here, because no tap on it
		/// is simulated. The real banner raises AdOpened, AdClosing, AdClosed and AdLeftApplication
		/// when the user opens the ad.
		/// </summary>
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public readonly string AdUnitId;
		public readonly AdSize Size;
		public readonly AdPosition Position;
		public bool Visible, Destroyed;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			AdUnitId = adUnitId; Size = size; Position = position;
		}

		public void LoadAd(AdRequest request)
		{
			// The request is ignored here, so whether an ad comes depends only on
			// MobileAds.NoFill. The real plug-in sends the request's test devices, keywords and
			// extras with the ad request.
			Common.AdLoad.Answer(this, () => AdLoaded, () => AdFailedToLoad, delegate { Visible = !Destroyed; });
		}

		public void Show() { Visible = !Destroyed; }
		public void Hide() { Visible = false; }
		public void Destroy() { Destroyed = true; Visible = false; }
	}

	/// <summary>An interstitial: Show covers the app, fires AdOpened, then AdClosing and AdClosed.</summary>
	public class InterstitialAd
	{
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public readonly string AdUnitId;
		bool loaded;

		public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			Common.AdLoad.Answer(this, () => AdLoaded, () => AdFailedToLoad, delegate { loaded = true; });
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			FullScreen.Show(delegate { Callbacks.Fire(AdOpened, this, EventArgs.Empty); },
				delegate { Callbacks.Fire(AdClosing, this, EventArgs.Empty); Callbacks.Fire(AdClosed, this, EventArgs.Empty); });
		}
	}
}
