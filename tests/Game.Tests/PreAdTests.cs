/*
 * Tests scene 0 and the ad services it starts. The ad server from AdServer runs in-process, and
 * the game reaches it through the HTTP_PROXY environment variable. The constructor starts a server
 * on a free loopback port for each test. Dispose stops the server, clears the proxy, restores the
 * frame time, clears OptimizeScreen.async and resets the offline clock, so no test inherits
 * another's state. Tests walk scene 0 with frame-pumping helpers, then check the server's request
 * log, the drawn GUI records and the opened URLs; pointing the proxy at an unused port takes the
 * network away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 0 "PreAd" and the ad services it keeps: pre-ad, optimizer, banner rotation, video ads,
/// interstitial, quit and social menus. The stand-in ad server runs in-process and is
/// reached through HTTP_PROXY, as the game reaches it.
/// </summary>
public class PreAdTests : IDisposable
{
	/// <summary>
	/// Its Requests list is read under a lock because requests are recorded while frames run.
	/// </summary>
	readonly AdServer.Server server;

	public PreAdTests()
	{
		server = ServeAds();
		// The static is cleared both here and in Dispose, so a loading operation from another test
		// is never reused.
		OptimizeScreen.async = null;
	}

	public void Dispose()
	{
		StopAds(server);
		Engine.FrameTime = 1f / 60f;
		OptimizeScreen.async = null;
		Online();
	}

	internal static int FreePort()
	{
		// Binding to port 0 on loopback makes the system pick a free port; the listener is stopped
		// at once, so the caller can use the port or leave it unused.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>
	/// Every HTTP request of the game goes through this address; with no listener on the port, the
	/// requests fail.
	/// </summary>
	internal static void UseProxy(int port) { Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port); }

	/// <summary>The stand-in ad server on a free port, reached through HTTP_PROXY, with the network online.</summary>
	internal static AdServer.Server ServeAds()
	{
		int port = FreePort();
		AdServer.Server server = AdServer.Server.Start(port);
		UseProxy(port);
		Online();
		return server;
	}

	internal static void StopAds(AdServer.Server server)
	{
		server.Stop();
		Environment.SetEnvironmentVariable("HTTP_PROXY", null);
	}

	/// <summary>Clears an offline spell left by an earlier test (the clock restarts with the engine).</summary>
	internal static void Online()
	{
		// The field is non-public, so it is written by reflection; if it were renamed, GetField
		// would return null and SetValue would throw.
		typeof(KCNetwork).GetField("KCNetworkTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
	}

	/// <summary>Runs frames until the condition holds (HTTP answers in real time meanwhile).</summary>
	internal static bool Until(Func<bool> done, int frames = 900)
	{
		// Stops as soon as the condition holds or after the given number of frames; done() is
		// checked once more at the end, so the result reflects the final frame.
		for (int i = 0; i < frames && !done(); i++) Engine.Frame();
		return done();
	}

	/// <summary>A proxy stand-in that answers every request with the same text (an answer the ad server does not give).</summary>
	static HttpListener Answering(string body, List<string> asked)
	{
		int port = FreePort();
		HttpListener l = new HttpListener();
		// The "+" prefix takes every host name on the port; since the game uses this port as its
		// proxy, requests arrive with full URLs and AbsolutePath is just the path.
		l.Prefixes.Add("http://+:" + port + "/");
		l.Start();
		UseProxy(port);
		// A background loop answers each request with the same body; GetContext throws once the
		// listener is stopped, and the empty catch then ends the loop.
		Task.Run(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext c = l.GetContext();
					// The test thread reads asked at the same time, hence the lock.
					lock (asked) asked.Add(c.Request.Url.AbsolutePath);
					byte[] b = Encoding.UTF8.GetBytes(body);
					c.Response.OutputStream.Write(b, 0, b.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		});
		return l;
	}

	static GlobalVariables Globals() { return GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>(); }
	/// <summary>
	/// A substring match against every recorded request path and query.
	/// </summary>
	bool Asked(string what) { lock (server.Requests) return server.Requests.Any(r => r.Contains(what)); }

	/// <summary>Scene 0 with the server's pre-ad, then its lower part: on to the entry page.</summary>
	static void ToEntryPage()
	{
		TestHost.Start(0);
		Assert.True(Until(() => TestHost.Drew("2 Button")), "pre-ad shown");
		Engine.Click("2 Button");
		Assert.True(Until(() => Application.loadedLevel == 1), "entry page loaded");
	}

	/// <summary>Scene 0 loaded, the pre-ad's premium setting made before its first frame, as the build would have it.</summary>
	static void StartScene0(bool premium)
	{
		// Load instead of Start, so the premium flag reaches both the pre-ad bridge and the
		// globals before the scene's first frame.
		TestHost.Load(0);
		GameObject.Find("PreAd").GetComponent<CallJavaBridge>().premiumApp = premium;
		Globals().premiumApp = premium;
	}

	public class VideoCaller : MonoBehaviour
	{
		/// <summary>
		/// Holds each answer the video service sends back, in order of arrival.
		/// </summary>
		public List<bool> answers = new List<bool>();
		public void QualatraVideoAdFinished(bool seen) { answers.Add(seen); }
	}

	static VideoCaller AskVideo()
	{
		VideoCaller caller = new GameObject("caller").AddComponent<VideoCaller>();
		// The caller's object is the message argument, and the service answers it through
		// QualatraVideoAdFinished.
		GameObject.Find("QualatraVideoAds").SendMessage("QualatraShowVideoAd", caller.gameObject);
		return caller;
	}

	// ---- 1. pre-ad ----

	[Fact]
	public void PreAd_FillsGlobals_ShowsImage_UpperPartOpensRedirectThenEntryPage()
	{
		TestHost.Start(0);
		Assert.True(Until(() => TestHost.Drew("1 Button")));
		GlobalVariables g = Globals();
		Assert.Equal("tetriscolor", g.global_app_name);
		Assert.Equal("pread", g.global_postpread);
		Assert.Equal(JavaPlugins.GooglePlayServices.AdId, g.global_google_ad_id);
		// The query must carry each of these parts.
		foreach (string part in new[] { "gps_adid=", "own_apps=", "app_name=tetriscolor&", "app_ver=com.example.tetriscolor", "lang=", "app_vname=1.0", "r_adtype=p" })
			Assert.Contains(part, g.global_app_query);
		Assert.True(Asked("/pread/pread.pl"));

		// The upper part of the pre-ad opens a URL containing "pread_" and then goes on to scene
		// 1.
		Engine.Click("1 Button");
		Assert.True(Until(() => Application.loadedLevel == 1));
		Assert.Contains(Engine.OpenedUrls, u => u.Contains("pread_"));
	}

	[Fact]
	public void PreAd_LowerPartGoesOnWithoutUrl()
	{
		ToEntryPage();
		Assert.Empty(Engine.OpenedUrls);
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void PreAd_EscapeGoesOnThroughTheOptimizer_AndTheQuitControllerQuits()
	{
		TestHost.Start(0);
		Assert.True(Until(() => TestHost.Drew("2 Button")));
		Engine.Key(KeyCode.Escape);
		Engine.Frames(3);
		Assert.True(GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().enabled);
		// One back key does two things: it requests quit and starts the optimizer's load.
		Assert.True(Engine.QuitRequested);   // QuitButtonController: back in the ad scenes quits
		Assert.True(Until(() => Application.loadedLevel == 1));   // the optimizer lets the loaded scene in
		Assert.Empty(Engine.OpenedUrls);
	}

	[Fact]
	public void PostAd_AfterAResumeItsLowerPartGoesOnAgain()
	{
		ToEntryPage();
		// Scene 0 loaded again with the globals in place shows the post-ad; after a pause and
		// resume its lower part still goes on and does not quit.
		Engine.LoadScene("0");   // the globals are kept: the scene shows the post-ad
		Assert.True(Until(() => TestHost.Drew("postad_")));
		Engine.Pause(true);
		Engine.Pause(false);
		Engine.Click("2 Button");
		Assert.True(Until(() => Application.loadedLevel == 1));
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void ChangeLogo_SwapsTheLogosAfterItsTime()
	{
		TestHost.Start(0);
		Assert.True(Until(() => TestHost.Drew("1 Button")));
		Assert.True(GameObject.Find("Pre Logo") != null && GameObject.Find("Post Logo") == null);
		// The logos swap after 2 s of game time.
		Engine.Wait(2f);
		Assert.True(GameObject.Find("Pre Logo") == null && GameObject.Find("Post Logo") != null);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PreAd_NoServerOrPremium_GoesStraightOn(bool premium)
	{
		// Without premium, the proxy points at an unused port; with premium, the server is up but
		// never asked.
		if (!premium) UseProxy(FreePort());
		StartScene0(premium);
		Assert.True(Until(() => Application.loadedLevel == 1));
		Assert.False(Asked("pread.pl"));
		// KCOnline is false only in the case without a server.
		Assert.Equal(!premium, !KCNetwork.KCOnline());
	}

	[Fact]
	public void PreAd_OnWindowsPhone_TheWpScriptFillsGlobals()
	{
		// The platform is set before the scene starts, so the Windows Phone script runs in place
		// of the Java bridge, which stays disabled.
		TestHost.Start(0, () => Application.platform = RuntimePlatform.WP8Player);
		Engine.Wait(1f);
		GlobalVariables g = Globals();
		Assert.Equal(new[] { "tetriscolor", "com.example.tetriscolor", "pread" }, new[] { g.global_app_name, g.global_app_build_id, g.global_postpread });
		Assert.Contains("app_name=tetriscolor&", g.global_app_query);
		Assert.False(GameObject.Find("PreAd").GetComponent<CallJavaBridge>().enabled);
		Assert.False(Asked("pread.pl"));
	}

	// ---- 2. optimizer ----

	[Theory]
	[InlineData(0.045f, 320, 533)]  // over level 1's 0.04 s: 480x800 / 1.5
	[InlineData(0.1f, 192, 320)]    // over all four levels, the highest wins: / 2.5
	public void Optimizer_SlowFrames_PickTheLevelDivider_LowerResolutionAndActivateTheScene(float frameTime, int width, int height)
	{
		UseProxy(FreePort());   // no pre-ad: straight on through the optimizer
		TestHost.Start(0);
		Engine.FrameTime = frameTime; // the smoothed frame time catches up while the optimizer waits
		bool spinner = false;
		// spinner remembers whether any texture was drawn while the scene was still loading; the
		// loop ends once scene 1 is loaded.
		Assert.True(Until(() => { spinner |= Application.isLoadingLevel && Engine.Drawn.Any(r => r.Kind.Contains("Texture")); return Application.loadedLevel == 1; }));
		Assert.True(spinner, "loading indicator drawn while the scene loads");
		GlobalVariables g = Globals();
		Assert.True(g.optimizeAppSlow);
		Assert.Equal(new[] { width, height }, new[] { g.newResolutionWidth, g.newResolutionHeight });
		// The original 480x800 is kept alongside the lowered size.
		Assert.Equal(new[] { 480, 800 }, new[] { g.optimizeOriginalWidth, g.optimizeOriginalHeight });
		Assert.Equal(new[] { width, height }, new[] { Screen.width, Screen.height });
	}

	[Fact]
	public void Optimizer_TestSlowFlag_StartOptimizationLoadsTheSceneAgainAtTheLevelsResolution()
	{
		UseProxy(FreePort());
		TestHost.Load(0);
		OptimizeScreen optimizer = GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>();
		optimizer.testSlowVersionLevel2 = true;   // a fast frame, but level 2's flag: 480x800 / 2.0
		Engine.Frames(5);
		Assert.Equal(new[] { 240, 400 }, new[] { Globals().newResolutionWidth, Globals().newResolutionHeight });
		Assert.Equal(new[] { 240, 400 }, new[] { Screen.width, Screen.height });
		// A different optimizer instance shows that scene 0 was loaded again; the loaded level is
		// still 0.
		Assert.NotSame(optimizer, GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>());
		Assert.Equal(0, Application.loadedLevel);
	}

	// ---- 3. banners ----

	[Fact]
	public void Banner_ServerListPicksQualatra_ShowsItsImage_ClickOpensRedirect()
	{
		server.BannerList = "a=3&b=2";  // InMobi has no adapter: passes on to Qualatra
		ToEntryPage();
		// The banner counts as shown once CheckAd reports "adOK".
		Assert.True(Until(() => GameObject.Find("QualatraBanner").GetComponent<QualatraBanner>().CheckAd() == "adOK"));
		Assert.True(Asked("houseads.pl"));
		Engine.ClickAt(new Vector2(240, 20));
		Assert.True(Until(() => Engine.OpenedUrls.Any(u => u.Contains("banner_"))));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Banner_AdMobReportsItsSdksAnswer_NoFillPassesToTheNext(bool noFill)
	{
		server.BannerList = "a=1&b=2";
		// The static makes the AdMob SDK answer with no fill; finally resets it for the next test.
		GoogleMobileAds.Api.MobileAds.NoFill = noFill;
		try
		{
			ToEntryPage();
			QualatraAdMobAndroidIOSAdapter admob = GameObject.Find("AdMobBanner Android IOS").GetComponent<QualatraAdMobAndroidIOSAdapter>();
			// houseads.pl is asked for only after AdMob passes, so within 600 frames the request
			// appears only in the no-fill case.
			Assert.Equal(noFill, Until(() => Asked("houseads.pl"), 600));
			if (!noFill) Assert.Equal("adOK", admob.CheckAd());
		}
		finally { GoogleMobileAds.Api.MobileAds.NoFill = false; }
	}

	[Fact]
	public void Banner_HiddenOnTheLevelsItIsNotShownOn()
	{
		ToEntryPage();
		QualatraBanner banner = GameObject.Find("QualatraBanner").GetComponent<QualatraBanner>();
		Assert.True(Until(() => banner.CheckAd() == "adOK"));
		Engine.Frame();
		// The banner is the full-width button; its rect is kept to look for it after the scene
		// change.
		Rect shown = Engine.Drawn.First(r => r.Kind == "Button" && r.Rect.width == Screen.width).Rect;  // its strip
		Engine.LoadScene("0");
		Engine.Frames(3);
		Assert.DoesNotContain(Engine.Drawn, r => r.Rect.Equals(shown));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Banner_WpAdaptersReportTheirSdksAnswer(bool noFill)
	{
		TestHost.Start(0, () => Application.platform = RuntimePlatform.WP8Player);
		// Both SDK flags are set together; finally clears them.
		AdmobAd.NoFill = Prime31.WinPhoneAdProxy.WinPhoneAd.NoFill = noFill;
		try
		{
			QualatraAdMobWindowsPhoneAdapter admob = GameObject.Find("AdMobBanner WP").GetComponent<QualatraAdMobWindowsPhoneAdapter>();
			QualatraWindowsPhoneAdapter windows = GameObject.Find("WindowsBanner WP").GetComponent<QualatraWindowsPhoneAdapter>();
			admob.ShowAd();
			windows.ShowAd();
			// Before any frame both adapters report adNotOK; two frames later each has its SDK's
			// answer.
			Assert.Equal(new[] { "adNotOK", "adNotOK" }, new[] { admob.CheckAd(), windows.CheckAd() });
			Engine.Frames(2);
			string answer = noFill ? "error" : "adOK";
			Assert.Equal(new[] { answer, answer }, new[] { admob.CheckAd(), windows.CheckAd() });
		}
		finally { AdmobAd.NoFill = Prime31.WinPhoneAdProxy.WinPhoneAd.NoFill = false; }
	}

	[Fact]
	public void TestBanner_ClickOpensTheStore_ThenItRemovesItselfInTheAdScene()
	{
		TestHost.Start(4);
		Engine.LoadScene("2");
		Engine.ClickAt(new Vector2(240, 400));   // kept from the sample level, in the middle
		Engine.Frame();
		Assert.Contains(Engine.OpenedUrls, u => u.StartsWith("market://details?id="));
		Engine.LoadScene("0");
		Engine.Frames(2);
		// In the ad scene the test banner object is gone.
		Assert.True(GameObject.Find("Qualatra Test Banner") == null);
	}

	[Fact]
	public void Banner_Offline_ShowsHouseAd_ClickOpensStore()
	{
		ToEntryPage();
		// Offline, the house ad becomes ready within 60 frames and a click opens the store page.
		KCNetwork.KCOffline();
		Assert.True(Until(() => GameObject.Find("QualatraHouseAd").GetComponent<QualatraHouseAd>().CheckAd() == "adOK", 60));
		Engine.ClickAt(new Vector2(240, 20));
		Engine.Frames(2);
		Assert.Contains(Engine.OpenedUrls, u => u.Contains("details?id=com.example.app"));
	}

	// ---- 4. video ads, 5. interstitial ----

	[Fact]
	public void Video_PlaysListedNetwork_LogsIt_AndTellsTheCallerSeen()
	{
		server.VideoList = "qualatra";  // a first entry with ":seconds" is only the cooldown
		ToEntryPage();
		VideoCaller caller = AskVideo();
		Assert.True(Until(() => caller.answers.Count > 0, 1200));
		Assert.Equal(new[] { true }, caller.answers);
		Assert.True(Until(() => Asked("ad_network=qualatra")));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Video_ANetworkWithNoFillPassesToTheNext_NoneFillingAnswersFalse(bool adColonyNoFill)
	{
		// vungle always has no fill, so the walk passes on to adcolony. adcolony decides the
		// answer: true and logged when it fills, false and nothing logged when it does not. vungle
		// is never logged.
		server.VideoList = "vungle,adcolony";
		Vungle.NoFill = true;
		AdColony.NoFill = adColonyNoFill;
		try
		{
			ToEntryPage();
			VideoCaller caller = AskVideo();
			Assert.True(Until(() => caller.answers.Count > 0, 1500));
			Assert.Equal(new[] { !adColonyNoFill }, caller.answers);
			Assert.Equal(!adColonyNoFill, Until(() => Asked("ad_network=adcolony"), 60));
			Assert.False(Asked("ad_network=vungle"));
		}
		finally { Vungle.NoFill = AdColony.NoFill = false; }
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Video_OfflineOrPremium_AnswersFalseAtOnce(bool premium)
	{
		// The premium path reaches scene 1 and runs 20 more frames before asking.
		if (premium) { StartScene0(true); Assert.True(Until(() => Application.loadedLevel == 1)); Engine.Frames(20); }
		else { ToEntryPage(); KCNetwork.KCOffline(); }
		VideoCaller caller = AskVideo();
		// One frame is enough for the false answer, and no video list is requested.
		Engine.Frame();
		Assert.Equal(new[] { false }, caller.answers);
		Assert.False(Asked("videoad_unity_"));
	}

	[Fact]
	public void Video_TimedCallWaitsItsGap()
	{
		server.VideoList = "vungle";
		ToEntryPage();
		VideoCaller caller = new GameObject("caller").AddComponent<VideoCaller>();
		GameObject.Find("QualatraVideoAds").SendMessage("QualatraShowVideoAdTimed", caller.gameObject);
		Engine.Frame();
		// The same timed call after 500 s of waiting is past the gap, so it loads the video list
		// and answers.
		Assert.Empty(caller.answers);   // under the 200 s least gap since start
		Engine.Wait(500f);
		GameObject.Find("QualatraVideoAds").SendMessage("QualatraShowVideoAdTimed", caller.gameObject);
		Assert.True(Until(() => caller.answers.Count > 0, 1200));
		Assert.True(Asked("videoad_unity_"));
	}

	[Fact]
	public void Interstitial_CachedUnderDataPath_ShownWhenAsked_PageClickRedirects_EscapeCloses()
	{
		server.VideoList = "qualatrainterstitial";
		ToEntryPage();
		// The interstitial image is cached as interstitial_*.jpg under persistentDataPath before
		// it is asked for.
		Assert.True(Until(() => Directory.GetFiles(Application.persistentDataPath, "interstitial_*.jpg").Length > 0));
		VideoCaller caller = AskVideo();
		Assert.True(Until(() => Engine.Drawn.Any(r => r.Kind == "Box")));
		Engine.Wait(2f); // the image zooms in before it takes input
		// A click on the page opens its redirect; the back key then closes it and answers true.
		Engine.ClickAt(new Vector2(100, 300));
		Assert.True(Until(() => Engine.OpenedUrls.Any(u => u.Contains("interstitial_"))));
		Engine.Key(KeyCode.Escape);
		Assert.True(Until(() => caller.answers.Count > 0));
		Assert.Equal(new[] { true }, caller.answers);
	}

	[Fact]
	public void Interstitial_ANameLeavingTheDataFolderIsRefused()
	{
		List<string> asked = new List<string>();
		// The answer's name begins with "../". The test checks that the listed image is never
		// fetched, the interstitial never becomes ready, and no file is written above the data
		// folder.
		HttpListener answering = Answering("../escaped§p§http://x.example/escaped.png§l§http://x.example/escaped_landscape.png", asked);
		try
		{
			TestHost.Start(0);
			Assert.True(Until(() => { lock (asked) return asked.Contains("/android/ad/interstitial/interstitial_unity.pl"); }));
			Engine.Frames(100);
			Assert.DoesNotContain("/escaped.png", asked);
			Assert.Equal(string.Empty, GameObject.Find("qualatraInterstitial").GetComponent<qualatraInterstitial>().isReady);
			Assert.False(File.Exists(Path.Combine(Engine.DataPath, "..", "escaped.jpg")));
		}
		finally { answering.Stop(); }
	}

	// ---- 6. quit and social menus, app spot ----

	/// <summary>The entry page with its quit menu opened by the back key (the menu object is inactive until then).</summary>
	static void OpenQuitMenuOnEntryPage()
	{
		ToEntryPage();
		Engine.Key(KeyCode.Escape);
		// "cancel" being drawn shows the menu is open.
		Assert.True(Until(() => TestHost.Drew("cancel"), 60));
	}

	[Fact]
	public void QuitMenu_EscapeOnEntryPageOpensIt_MoreRedirects_QuitGoesToSceneZero()
	{
		OpenQuitMenuOnEntryPage();
		// "more" opens a URL containing "appquitmenu" and closes the menu.
		Engine.Click("more");
		Assert.True(Until(() => Engine.OpenedUrls.Any(u => u.Contains("appquitmenu"))));
		Assert.False(TestHost.Drew("cancel"));

		Engine.Key(KeyCode.Escape);
		Assert.True(Until(() => TestHost.Drew("quit"), 60));
		Engine.Click("quit");
		// Back in scene 0 the globals exist, so the pre-ad shows the post-ad and its lower part quits.
		Assert.True(Until(() => TestHost.Drew("2 Button")));
		// This time scene 0 asks for postad.pl and records "postad" in the globals.
		Assert.Equal("postad", Globals().global_postpread);
		Assert.True(Asked("postad.pl"));
		Engine.Click("2 Button");
		Assert.True(Until(() => Engine.QuitRequested, 10));
	}

	[Fact]
	public void QuitMenu_StaysOnTheEntryPage_BackElsewhereGoesBack()
	{
		// After cancel the menu stays shut; on the level scene the back key returns to scene 1
		// without opening it.
		OpenQuitMenuOnEntryPage();
		Engine.Click("cancel");
		Engine.LoadScene("Level_Manager");
		Engine.Frames(2);
		Engine.Key(KeyCode.Escape);
		Assert.True(Until(() => Application.loadedLevel == 1, 120));
		Assert.False(TestHost.Drew("cancel"));
	}

	[Fact]
	public void QuitMenu_ResumeOverlayAfterPause()
	{
		OpenQuitMenuOnEntryPage();
		Engine.Click("cancel");
		Engine.Frames(2);
		Engine.Pause(true);
		Engine.Pause(false);
		Engine.Frames(2);
		// The resume button is drawn with the label " ".
		Assert.True(TestHost.Drew(" "), "resume button");
	}

	[Fact]
	public void AppSpot_ShowsTheServersIcon_ClickOpensRedirect()
	{
		ToEntryPage();
		// The icon is the button drawn in the top-right corner (x over 380, y under 10).
		Assert.True(Until(() => Asked("appspot.pl") && Engine.Drawn.Any(r => r.Kind == "Button" && r.Rect.x > 380 && r.Rect.y < 10)));
		Engine.ClickAt(new Vector2(430, 750));
		Assert.True(Until(() => Engine.OpenedUrls.Any(u => u.Contains("appspot_"))));
	}

	[Fact]
	public void SocialMenu_MoreRedirects()
	{
		ToEntryPage();
		// Setting socialActive opens the menu; "more" opens a URL and closes it again.
		GameObject.Find("Social Networks Menu").GetComponent<socialNetworks>().socialActive = true;
		Engine.Frame();
		Engine.Click("more");
		Assert.True(Until(() => Engine.OpenedUrls.Count > 0));
		Assert.False(GameObject.Find("Social Networks Menu").GetComponent<socialNetworks>().socialActive);
	}

	[Fact]
	public void AppSpot_AFailedRedirectTakesTheSpinnerAway()
	{
		ToEntryPage();
		Assert.True(Until(() => Engine.Drawn.Any(r => r.Kind == "Button" && r.Rect.x > 380 && r.Rect.y < 10)));
		// The redirect now fails: the spinner in the middle of the 480x800 screen appears within 5
		// frames, then goes away, and no URL is opened.
		UseProxy(FreePort());   // the redirect finds no server
		Engine.ClickAt(new Vector2(430, 750));
		Func<bool> spinner = () => Engine.Drawn.Any(r => r.Kind == "Texture" && r.Rect.center.Equals(new Vector2(240, 400)));
		Assert.True(Until(spinner, 5));
		Assert.True(Until(() => !spinner()));
		Assert.Empty(Engine.OpenedUrls);
	}

	[Fact]
	public void QuitMenu_NoResumeOverlayWhenTheAppComesBackUnpaused()
	{
		OpenQuitMenuOnEntryPage();
		Engine.Click("cancel");
		Engine.Frames(2);
		// A resume without a prior pause draws no overlay and leaves timeScale at 1.
		Engine.Pause(false);
		Engine.Frames(2);
		Assert.False(TestHost.Drew("Button", " "), "resume button");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void QuitMenu_ResumeOverlayClosesWithoutTimeFreeze()
	{
		OpenQuitMenuOnEntryPage();
		Engine.Click("cancel");
		Engine.Frames(2);
		// With timeFreeze off, the overlay still appears after a pause and closes on its " "
		// button.
		GameObject.Find("Quit Menu").GetComponent<quitMenu>().timeFreeze = false;
		Engine.Pause(true);
		Engine.Pause(false);
		Engine.Frames(2);
		Assert.True(TestHost.Drew("Button", " "), "resume button");
		Engine.Click(" ");
		Engine.Frames(2);
		Assert.False(TestHost.Drew("Button", " "));
	}

	[Fact]
	public void SocialMenu_RayBanColliderStandsInFrontOfTheCamera()
	{
		TestHost.Start(1);
		socialNetworks menu = GameObject.Find("Social Networks Menu").GetComponent<socialNetworks>();
		// Expected position: x and y at 0, and z at -10 plus the near clip plane plus the 2-unit
		// distance.
		menu.rayban = true;
		menu.raybanDistance = 2f;
		menu.socialActive = true;
		Engine.Frame();
		Vector3 p = GameObject.Find("RayBan Object (Social Network)").transform.position;
		Assert.Equal(0f, p.x, 3);
		Assert.Equal(0f, p.y, 3);
		Assert.Equal(-10f + Camera.main.nearClipPlane + 2f, p.z, 3);
	}

	[Fact]
	public void QuitMenu_EscapeOnEntryPageOpensItInTheSceneBasedFlow()
	{
		ToEntryPage();
		// The scene-based flow still opens the quit menu on the entry page.
		GameObject.Find("QuitController").GetComponent<JalbeNor.QuitButtonController>().isScenesGame = true;
		Engine.Key(KeyCode.Escape);
		Assert.True(Until(() => TestHost.Drew("cancel"), 60));
	}

	// ---- 7. ad sequencer, banner grace and interstitial ----

	/// <summary>The entry page, the server's interstitial loaded, then (after beforeAsk) shown for a video request and taking input.</summary>
	VideoCaller ShowInterstitial(string videoList, Action beforeAsk = null)
	{
		// beforeAsk runs after the image is cached and before the request, so a test can change
		// the screen in between.
		server.VideoList = videoList;
		ToEntryPage();
		Assert.True(Until(() => Directory.GetFiles(Application.persistentDataPath, "interstitial_*.jpg").Length > 0));
		if (beforeAsk != null) beforeAsk();
		VideoCaller caller = AskVideo();
		Assert.True(Until(() => Engine.Drawn.Any(r => r.Kind == "Box")), "interstitial shown");
		Engine.Wait(2f); // the image zooms in before it takes input
		return caller;
	}

	[Fact]
	public void Interstitial_AppResumedWhileShown_ItIsSettledOnce_NotTheNextNetwork()
	{
		// A pause and resume while the interstitial shows logs it once and answers true once; the
		// next list entry, vungle, is never tried.
		VideoCaller caller = ShowInterstitial("qualatrainterstitial,vungle");
		Engine.Pause(true);   // e.g. its page opened in the browser, then back
		Engine.Pause(false);
		Assert.True(Until(() => Asked("ad_network=qualatrainterstitial")));
		Assert.Equal(new[] { true }, caller.answers);
		Assert.False(Asked("ad_network=vungle"));
	}

	[Fact]
	public void Interstitial_DeviceTurnedAfterItsPortraitImageLoaded_ShowsAndCloses()
	{
		// The screen turns to 800x480 after the portrait image is cached; the interstitial still
		// shows, and the back key closes it and answers true.
		VideoCaller caller = ShowInterstitial("qualatrainterstitial", () => Engine.SetScreen(800, 480));
		Engine.Key(KeyCode.Escape);
		Assert.True(Until(() => caller.answers.Count > 0, 60));
		Assert.Equal(new[] { true }, caller.answers);
	}

	[Fact]
	public void Interstitial_ClosedAfterTheNetworkDropped_TellsTheCaller()
	{
		VideoCaller caller = ShowInterstitial("qualatrainterstitial");
		// The page's redirect now fails and the game goes offline; closing the interstitial still
		// answers the caller true.
		UseProxy(FreePort());   // the network is gone: its page's redirect fails
		Engine.ClickAt(new Vector2(100, 300));
		Assert.True(Until(() => !KCNetwork.KCOnline()));
		Engine.Key(KeyCode.Escape);
		Assert.True(Until(() => caller.answers.Count > 0, 60));
		Assert.Equal(new[] { true }, caller.answers);
	}

	[Fact]
	public void Video_DebugMessagesWithAdMobOff_TheWalkPassesTheAdMobEntry()
	{
		// With AdMob off before Start, the walk passes the admobinterstitial entry, and the vungle
		// entry answers true.
		server.VideoList = "admobinterstitial,vungle";
		TestHost.Load(0);
		AdPlayer player = GameObject.Find("QualatraVideoAds").GetComponent<AdPlayer>();
		player.debugMessages = true;
		player.AdmobActive = false;   // the Inspector's settings, before its Start: no AdMob interstitial is made
		Assert.True(Until(() => TestHost.Drew("2 Button")));
		Engine.Click("2 Button");
		Assert.True(Until(() => Application.loadedLevel == 1));
		VideoCaller caller = AskVideo();
		Assert.True(Until(() => caller.answers.Count > 0, 1200));
		Assert.Equal(new[] { true }, caller.answers);
	}

	[Fact]
	public void Banner_NoAdGraceIsFiveSeconds_AlsoWhileGameTimeStands()
	{
		server.BannerList = "a=5&b=2";   // the iAd banner has no ad here: after the grace the Qualatra banner
		ToEntryPage();
		// With timeScale at 0, houseads.pl must still be asked for within 420 frames, so the grace
		// is not counted in game time.
		Time.timeScale = 0;   // the game paused
		Assert.True(Until(() => Asked("houseads.pl"), 420));
	}
}
