// Stand-ins for the Java plug-in classes that src reaches through AndroidJavaClass/AndroidJavaObject
// (Google Play services ad id, progress dialog, user infos, BrightRoll, Qualatra, YuMe, Tremor video
// activities). They keep the state their calls set; the video activities cover the app for
// StandIns.FullScreen.Seconds, or only briefly when their NoFill switch is set.
using System;
using System.Collections.Generic;
using StandIns;

namespace JavaPlugins
{
	public static class Registry
	{
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
		{
			{ "com.elbera.marketing.GooglePlayServices", typeof(GooglePlayServices) },
			{ "com.kauf.util.ProgressDialog", typeof(ProgressDialog) },
			{ "com.kauf.marketing.UserInfos", typeof(UserInfos) },
			{ "com.kauf.marketing.BrightRoll", typeof(BrightRoll) },
			{ "com.kauf.marketing.Qualatra", typeof(Qualatra) },
			{ "com.kauf.marketing.YuMeInterface", typeof(YuMeInterface) },
			{ "com.kauf.marketing.YuMe", typeof(YuMe) },
			{ "com.kauf.marketing.Tremor", typeof(Tremor) },
		};

		public static Type Find(string javaName)
		{
			Type t;
			return classes.TryGetValue(javaName, out t) ? t : null;
		}
	}

	public class GooglePlayServices
	{
		public static bool Running, LimitTracking;
		// The device's advertising id: a random one per run of the app.
		public static string AdId = System.Guid.NewGuid().ToString();
		public static void run() { Running = true; }
		public static string getAdId() { return AdId; }
		public static bool getAdLimitTracking() { return LimitTracking; }
	}

	/// <summary>A native progress dialog.</summary>
	public class ProgressDialog
	{
		public readonly string Color;
		public bool Visible;
		public ProgressDialog(string color) { Color = color; }
		public void setVisibility(bool visible) { Visible = visible; }
		public bool isVisible() { return Visible; }
	}

	public class UserInfos
	{
		public static string AdId;
		public static bool LimitTracking;
		public static void setGooglePlayServicesAdId(string id) { AdId = id; }
		public static void setGooglePlayServicesAdLimitTracking(bool limit) { LimitTracking = limit; }
	}

	/// <summary>Starting a video activity covers the app; without an ad it closes at once.</summary>
	static class Activity
	{
		internal static void Start(bool noFill) { FullScreen.Show(null, null, noFill ? 0.5f : FullScreen.Seconds); }
	}

	public class BrightRoll
	{
		/// <summary>The stand-in's switch: when true no ad is available and playAd answers false.</summary>
		public static bool NoFill;
		public static object[] Preferences;
		public static bool Initialized, Fetched;

		public static void setPreferences(bool isTest, int adId, int adIdTablet, string storeUri, bool logging,
			string[] categories, string[] categoriesTablet, string[] categoriesCat, int age, string gender)
		{
			Preferences = new object[] { isTest, adId, adIdTablet, storeUri, logging, categories, categoriesTablet, categoriesCat, age, gender };
		}
		public static void init() { Initialized = true; }
		public static void fetchAd() { Fetched = Initialized; }
		public static bool isAdAvailable() { return Fetched && !NoFill; }
		public static bool playAd()
		{
			if (!isAdAvailable()) return false;
			Activity.Start(false);
			return true;
		}
	}

	public class Qualatra
	{
		/// <summary>The stand-in's switch: when true the activity finds no ad and closes at once.</summary>
		public static bool NoFill;
		public static bool BackButtonLocked;
		public static long TimeBeforeBackButton, TimeBackButtonLocked;

		public static void setPreferences(bool backButtonLocked, long timeBeforeBackButton, long timeBackButtonLocked)
		{
			BackButtonLocked = backButtonLocked; TimeBeforeBackButton = timeBeforeBackButton; TimeBackButtonLocked = timeBackButtonLocked;
		}
		public static void startActivity() { Activity.Start(NoFill); }
	}

	public class YuMeInterface
	{
		public static bool ShowInterstitial, Initialized;
		public static string BasePath, DomainId, Query;

		public static void init(bool showInterstitial, string basePath, string domainId, string query)
		{
			ShowInterstitial = showInterstitial; BasePath = basePath; DomainId = domainId; Query = query; Initialized = true;
		}
	}

	public class YuMe
	{
		/// <summary>The stand-in's switch: when true the activity finds no ad and closes at once.</summary>
		public static bool NoFill;
		public static long TimeBeforeBackButton;

		public static void setPreferences(long timeBeforeBackButton) { TimeBeforeBackButton = timeBeforeBackButton; }
		public static void startActivity() { Activity.Start(NoFill || !YuMeInterface.Initialized); }
	}

	public class Tremor
	{
		/// <summary>The stand-in's switch: when true playAd answers false.</summary>
		public static bool NoFill;
		public static bool Test, Initialized;
		public static string AdId, Gender;
		public static int Age;

		public static void setPreferences(bool test, string adId, int age, string gender) { Test = test; AdId = adId; Age = age; Gender = gender; }
		public static void init() { Initialized = true; }
		public static bool playAd()
		{
			if (!Initialized || NoFill) return false;
			Activity.Start(false);
			return true;
		}
	}
}
