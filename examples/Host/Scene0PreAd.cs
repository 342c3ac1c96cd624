using System.Collections.Generic;
using JalbeNor;
using UnityEngine;

/// <summary>
/// Scene 0 "PreAd": the splash logo, the pre-ad ("PreAd": CallJavaBridge on Android,
/// PostPreAdWindowsPhone on WP) with the global-variables prefab it instantiates, "About",
/// "Optimize Screen Resolution" and the "Loading Indicator", and the services kept across scenes:
/// video ads ("QualatraVideoAds" with its interstitial child), the banner manager with its five
/// adapters, the WP AdMob adapter, quit controller, the social networks menu, level logs and the
/// debug stream. Kept objects that came along from an earlier load
/// are not built twice. Blank textures stand for the art.
/// </summary>
public static partial class Scenes
{
    static void BuildPreAd()
    {
        MainCamera();

        // Built first: the pre-ad and the optimizer look it up when they wake.
        GameObject indicator = new GameObject("Loading Indicator");
        loadingActivityIndicator li = indicator.AddComponent<loadingActivityIndicator>();
        li.loadImage = new Texture2D(128, 128);
        li.backgroundTexture = new Texture2D(128, 128);
        li.Middle = true;

        GameObject optimizer = new GameObject("Optimize Screen Resolution");
        OptimizeScreen os = optimizer.AddComponent<OptimizeScreen>();
        os.loadImage = new Texture2D(128, 128);
        os.backgroundTexture = new Texture2D(128, 128);
        optimizer.AddComponent<StartOptimization>();

        GameObject logo = new GameObject("Logo");
        ChangeLogo cl = logo.AddComponent<ChangeLogo>();
        cl.PreLogo = new GameObject("Pre Logo");
        cl.PostLogo = new GameObject("Post Logo");
        cl.PostLogo.SetActive(false);

        GameObject about = new GameObject("About");
        about.AddComponent<About>().alltogether = "app_vname=1.0&app_vcode=1";

        GameObject globals = new GameObject("GlobalVariables");
        globals.AddComponent<GlobalVariables>();
        Engine.MakePrefab(globals);

        GameObject preAd = new GameObject("PreAd");
        CallJavaBridge bridge = preAd.AddComponent<CallJavaBridge>();
        bridge.GlobalVariables = globals;
        bridge.loadingImage = new Texture2D(128, 128);
        bridge.myAppName = "TetrisColor";
        bridge.myAppVersion = "1.0";
        bridge.myBundleIdentifierAndroid = "com.example.tetriscolor";
        bridge.myBundleVersion = "1.0";
        bridge.myBundleVersionCode = 1;
        bridge.nextLevel = 1;
        PostPreAdWindowsPhone wp = preAd.AddComponent<PostPreAdWindowsPhone>();
        wp.GlobalVariables = globals;
        wp.loadingImage = new Texture2D(128, 128);
        wp.myAppName = "TetrisColor";
        wp.myAppVersion = "1.0";
        wp.myBundleIdentifier = "com.example.tetriscolor";
        wp.myBundleVersion = "1.0";
        wp.myBundleVersionCode = 1;
        wp.nextLevel = 1;

        // The services below keep themselves (or are kept here) across scenes.
        if (!PreAdKept("QualatraVideoAds")) PreAdVideoAds();
        if (!PreAdKept("QualatraAdsManager")) PreAdBanners();
        if (!PreAdKept("AdMobBanner WP"))
        {
            GameObject wpBanner = new GameObject("AdMobBanner WP");
            GameObject agent = new GameObject("AdmobAdAgent");
            agent.transform.parent = wpBanner.transform;
            agent.AddComponent<AdmobAdAgent>();
            QualatraAdMobWindowsPhoneAdapter wpa = wpBanner.AddComponent<QualatraAdMobWindowsPhoneAdapter>();
            wpa.adMobWindowsPhonePublisherId = string.Empty;
            Object.DontDestroyOnLoad(wpBanner);
        }
        if (!PreAdKept("QuitController"))
        {
            GameObject quit = new GameObject("QuitController");
            QuitButtonController qbc = quit.AddComponent<QuitButtonController>();
            qbc.nextLevel = 1;
        }
        if (!PreAdKept("Social Networks Menu")) Object.DontDestroyOnLoad(SocialMenu());
        if (!PreAdKept("Qualatra Level Logs")) new GameObject("Qualatra Level Logs").AddComponent<QualatraLevelLogs>();
        if (!PreAdKept("InMobi Test")) new GameObject("InMobi Test").AddComponent<JustTestInMobi>();

        if (!PreAdKept("Debug Streamer"))
        {
            GameObject stream = new GameObject("Debug Streamer");
            stream.AddComponent<DebugStreamer>();
            Object.DontDestroyOnLoad(stream);
        }
    }

    /// <summary>True when an object with that name came along from an earlier scene.</summary>
    static bool PreAdKept(string name)
    {
        foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[])
            if (go.name == name && go.transform.parent == null) return true;
        return false;
    }

    /// <summary>"QualatraVideoAds": the video ad player and its interstitial child.</summary>
    static void PreAdVideoAds()
    {
        GameObject video = new GameObject("QualatraVideoAds");
        GameObject inter = new GameObject("qualatraInterstitial");
        inter.transform.parent = video.transform;
        qualatraInterstitial qi = inter.AddComponent<qualatraInterstitial>();
        qi.myGuiStyle = new GUIStyle();
        AdPlayer ap = video.AddComponent<AdPlayer>();
        ap.blackTexture = new Texture2D(4, 4);
        // Room for the server's list (the reply replaces these in order).
        ap.adOrder = new string[] { "vungle", "adcolony", "admobinterstitial", "qualatrainterstitial", "", "", "", "", "", "", "", "" };
        ap.adOrderIOS = new string[] { "vungle", "adcolony", "", "", "", "", "", "" };
        ap.adOrderWP = new string[] { "admobinterstitial", "qualatrainterstitial", "", "", "", "", "", "" };
    }

    /// <summary>"QualatraAdsManager" with its five adapters, named as the manager finds them.</summary>
    static void PreAdBanners()
    {
        GameObject manager = new GameObject("QualatraAdsManager");

        GameObject wp = new GameObject("WindowsBanner WP");
        wp.transform.parent = manager.transform;
        wp.AddComponent<QualatraWindowsPhoneAdapter>();

        GameObject banner = new GameObject("QualatraBanner");
        banner.transform.parent = manager.transform;
        QualatraBanner qb = banner.AddComponent<QualatraBanner>();
        qb.kcStandardImage = new Texture2D(320, 50);
        qb.loadImage = new Texture2D(128, 128);
        qb.backgroundTexture = new Texture2D(320, 50);
        qb.myGuiStyle = new GUIStyle();
        qb.MiddleBottom = true;
        qb.dontShowBannerOnLevel = new List<int>();

        GameObject house = new GameObject("QualatraHouseAd");
        house.transform.parent = manager.transform;
        QualatraHouseAd ha = house.AddComponent<QualatraHouseAd>();
        ha.bannerAndroidIOS = new Texture2D(320, 50);
        ha.bannerWindowsPhone = new Texture2D(320, 50);
        ha.myGuiStyle = new GUIStyle();

        GameObject iad = new GameObject("iAd Banner iOS");
        iad.transform.parent = manager.transform;
        iad.AddComponent<AdAdapter>();

        GameObject admob = new GameObject("AdMobBanner Android IOS");
        admob.transform.parent = manager.transform;
        QualatraAdMobAndroidIOSAdapter aa = admob.AddComponent<QualatraAdMobAndroidIOSAdapter>();
        aa.adMobPublisherId = string.Empty;
        aa.adMobPublisherIdAmazon = string.Empty;
        aa.adMobPublisherIdSamsung = string.Empty;
        aa.adMobPublisherIdIOS = string.Empty;
        aa.printDebug = false;

        QualatraAdsManager am = manager.AddComponent<QualatraAdsManager>();
        am.priorityAdsProviderNameArray = new string[] { "AdMob", "Qualatra", "InMobi", "Smaato", "iAd", "Windows" };
        am.priorityAdsProviderCodeArray = new int[] { 1, 2, 3, 4, 5, 6 };
        // No banner over the pre-ad itself.
        am.dontShowBannerOnLevel = new List<int> { 0 };
    }
}
