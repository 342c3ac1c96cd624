/*
 * Builds and controls one Google Mobile Ads banner on Android and iPhone, and reports its load
 * state to callers as a status string. Callers go through ShowAd or RefreshAd. The first call, or
 * any call after a failed load, goes to createBanner. On those two platforms createBanner runs
 * createBannerIntern, which picks the ad unit id, sizes the BannerView, hooks its events and
 * starts a load built by createAdRequest. The event handlers write the shared error and adOK flags
 * that CheckAd reads. A failed load destroys the view and clears _bannerCreated, so the next
 * ShowAd or RefreshAd builds a new banner.
 */
using System;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using UnityEngine;

public class QualatraAdMobAndroidIOSAdapter : MonoBehaviour
{
	[Space(20f)]
	public string adMobPublisherId;
	
	public string adMobPublisherIdAmazon;
	
	public string adMobPublisherIdSamsung;
	
	public string adMobPublisherIdIOS;
	
	/// <summary>
	/// createBanner sets this before the banner exists, and HandleAdFailedToLoad clears it. While
	/// it is true on Android or iPhone, ShowAd, RefreshAd and RemoveAd act on bannerView instead of
	/// creating a new one.
	/// </summary>
	private bool _bannerCreated;
	
	public bool testAdMob;
	
	private BannerView bannerView;
	
	private bool error;
	
	private bool adOK;
	
	[Space(20f), SerializeField]
	public AdPosition placement = AdPosition.Bottom;
	
	/// <summary>
	/// Used for every banner except an iPhone banner in portrait, which gets the fixed
	/// AdSize.Banner instead.
	/// </summary>
	private AdSize bannerFormat = AdSize.SmartBanner;
	
	[Space(20f)]
	public bool printDebug = true;

	private void createBannerIntern()
	{
		// Each empty id is replaced with the same fallback id, so the selection steps below never
		// pick an empty string.
		if (this.adMobPublisherId == string.Empty)
		{
			Debug.LogWarning("NO PUBLISHER ID FOR ADMOB BANNER ANDROID FOUND!!!! - Setting id to standard id.");
			this.adMobPublisherId = "ca-app-pub-0000000000000000/0000000000";
		}
		if (this.adMobPublisherIdAmazon == string.Empty)
		{
			Debug.LogWarning("NO PUBLISHER ID FOR ADMOB BANNER AMAZON ANDROID FOUND!!!! - Setting id to standard id.");
			this.adMobPublisherIdAmazon = "ca-app-pub-0000000000000000/0000000000";
		}
		if (this.adMobPublisherIdSamsung == string.Empty)
		{
			Debug.LogWarning("NO PUBLISHER ID FOR ADMOB BANNER SAMSUNG ANDROID FOUND!!!! - Setting id to standard id.");
			this.adMobPublisherIdSamsung = "ca-app-pub-0000000000000000/0000000000";
		}
		if (this.adMobPublisherIdIOS == string.Empty)
		{
			Debug.LogWarning("NO PUBLISHER ID FOR ADMOB BANNER IOS FOUND!!!! - Setting id to standard id.");
			this.adMobPublisherIdIOS = "ca-app-pub-0000000000000000/0000000000";
		}
		// Later assignments win. A build id containing both store substrings ends up with the
		// second store id, and on iPhone the iOS id replaces whatever was chosen before.
		if (this.adMobPublisherIdAmazon != string.Empty && GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id.Contains("amazon"))
		{
			this.adMobPublisherId = this.adMobPublisherIdAmazon;
		}
		if (this.adMobPublisherIdSamsung != string.Empty && GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id.Contains("samsung"))
		{
			this.adMobPublisherId = this.adMobPublisherIdSamsung;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			this.adMobPublisherId = this.adMobPublisherIdIOS;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iPhone, portrait and upside-down portrait use the fixed-size banner, and
			// landscape uses bannerFormat.
			if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			{
				this.bannerView = new BannerView(this.adMobPublisherId, AdSize.Banner, this.placement);
			}
			else
			{
				this.bannerView = new BannerView(this.adMobPublisherId, this.bannerFormat, this.placement);
			}
		}
		else
		{
			this.bannerView = new BannerView(this.adMobPublisherId, this.bannerFormat, this.placement);
		}
		// The handlers are attached before LoadAd so that the load result events reach the status
		// flags.
		this.bannerView.AdLoaded += this.HandleAdLoaded;
		this.bannerView.AdFailedToLoad += this.HandleAdFailedToLoad;
		this.bannerView.AdOpened += this.HandleAdOpened;
		this.bannerView.AdClosing += this.HandleAdClosing;
		this.bannerView.AdClosed += this.HandleAdClosed;
		this.bannerView.AdLeftApplication += this.HandleAdLeftApplication;
		this.bannerView.LoadAd(this.createAdRequest());
		if (this.printDebug)
		{
			Debug.LogWarning("Admob android/ios banner: Banner Created");
		}
	}
	
	private AdRequest createAdRequest()
	{
		// The test request registers test devices and fixed demographic data, while the normal
		// request sends an unknown gender. Both carry the same keyword, child-directed flag and
		// background colour extra.
		if (this.testAdMob)
		{
			return new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice("0123456789ABCDEF0123456789ABCDEF").AddKeyword("game").SetGender(Gender.Male).SetBirthday(new DateTime(1985, 1, 1)).TagForChildDirectedTreatment(false).AddExtra("color_bg", "9B30FF").Build();
		}
		return new AdRequest.Builder().AddKeyword("game").SetGender(Gender.Unknown).TagForChildDirectedTreatment(false).AddExtra("color_bg", "9B30FF").Build();
	}
	
	public void HandleAdLoaded(object sender, EventArgs args)
	{
		if (this.printDebug)
		{
			Debug.Log("Admob android/ios banner: HandleAdLoaded event received.");
		}
		this.adOK = true;
		this.error = false;
	}
	
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		if (this.printDebug)
		{
			Debug.Log("Admob android/ios banner: HandleAdFailedToLoad: ");
		}
		// adOK is left as it was, but CheckAd reports error first until ShowAd, RefreshAd or
		// RemoveAd clears the flag.
		this.error = true;
		this.bannerView.Destroy();
		this._bannerCreated = false;
	}
	
	public void HandleAdOpened(object sender, EventArgs args)
	{
		if (this.printDebug)
		{
			Debug.Log("Admob android/ios banner: HandleAdOpened event received");
		}
		this.adOK = true;
		this.error = false;
	}
	
	/// <summary>
	/// This handler and the two below only log; they leave the status flags unchanged.
	/// </summary>
	private void HandleAdClosing(object sender, EventArgs args)
	{
		if (this.printDebug)
		{
			Debug.Log("Admob android/ios banner: HandleAdClosing event received");
		}
	}
	
	public void HandleAdClosed(object sender, EventArgs args)
	{
		if (this.printDebug)
		{
			Debug.Log("Admob android/ios banner: HandleAdClosed event received");
		}
	}
	
	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
		if (this.printDebug)
		{
			Debug.Log("Admob android/ios banner: HandleAdLeftApplication event received");
		}
	}
	
	public void createBanner()
	{
		// The flag is set before any view exists. On platforms other than Android and iPhone the
		// flag is still set, but no banner is made.
		this._bannerCreated = true;
		if (this.printDebug)
		{
			Debug.Log(string.Concat(new object[]
			{
				"Admob android/ios banner: create date - ",
				this.bannerFormat,
				" - ",
				this.placement
			}));
		}
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			this.createBannerIntern();
		}
	}
	
	public void RemoveAd()
	{
		this.error = false;
		if (this._bannerCreated && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
		{
			// Hiding keeps the view and leaves adOK unchanged, so CheckAd can still return adOK
			// while nothing is shown.
			this.bannerView.Hide();
		}
	}
	
	public void ShowAd()
	{
		this.error = false;
		if (this._bannerCreated && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
		{
			// adOK is set as soon as Show is called, before any load event confirms it.
			this.adOK = true;
			this.bannerView.Show();
		}
		else
		{
			// Outside Android and iPhone every call ends here, because the platform test fails
			// even when _bannerCreated is true. adOK stays false and no banner is made.
			this.adOK = false;
			this.createBanner();
		}
	}
	
	/// <summary>
	/// Behaves exactly like ShowAd: it shows the existing view and does not request a new ad.
	/// </summary>
	public void RefreshAd()
	{
		this.error = false;
		if (this._bannerCreated && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
		{
			this.adOK = true;
			this.bannerView.Show();
		}
		else
		{
			this.adOK = false;
			this.createBanner();
		}
	}
	
	public string CheckAd()
	{
		// error takes precedence. If a failed load follows a good one, both flags are true and the
		// result is error.
		if (this.error)
		{
			return "error";
		}
		if (this.adOK)
		{
			return "adOK";
		}
		return "adNotOK";
	}
}
