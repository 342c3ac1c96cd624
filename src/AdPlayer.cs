/*
 * Plays one full-screen video or interstitial ad per request from the game, trying ad networks in
 * the order given by a server list. QualatraShowVideoAd resets the per-request fields and starts
 * GetMyAdsPriorityList, which fetches the list into adOrder and calls internalShowAd.
 * internalShowAd walks adOrder from actualAd and calls the play method of the first enabled
 * network whose readiness check passes. Each play method has two phases keyed on adStarted: the
 * first call launches the ad, and a second call settles it, either marking adSeen and logging
 * through adPlayedLog or moving on with internalShowAd. The second call comes from a network
 * callback, from OnApplicationPause, or from Update after a short frame countdown. Once nothing is
 * running, internalShowAd restores banners, the quit menu and audio, and sends
 * QualatraVideoAdFinished(adSeen) to the requester, while timeToWaitTillNewList, set from server
 * replies, acts as a cooldown between requests.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;

/// <summary>
/// Kept across scene loads under the fixed name QualatraVideoAds; Awake removes the extra copy when
/// a second instance exists.
/// </summary>
public class AdPlayer : MonoBehaviour
{
	// brightroll settings
	public enum BrightRollIntCategories {Entertainment, WomenLifestyle, TalkingKids, Man, GunFight, All};
	/// <summary>
	/// BrightRollInit maps these two settings to the category arrays and to an "m" or "f" gender
	/// string before passing them to the Java side.
	/// </summary>
	public enum BrightRollIntGender {Male, Female};
	public BrightRollIntCategories BrightRollCategories = BrightRollIntCategories.Entertainment;
	public BrightRollIntGender BrightRollGender = BrightRollIntGender.Male;

	// adcolony settings
	[Space(8)]
		public string AdColonyAppId = string.Empty;
		/// <summary>
		/// AdColonyZoneId is also the zone that internalShowAd checks with
		/// AdColony.IsVideoAvailable before choosing the adcolony entry.
		/// </summary>
		public string AdColonyZoneId = string.Empty;
		public string AdColonyZoneIdAnyNumber = string.Empty;
		public string AdColonyAppIdIOS = string.Empty;
		public string AdColonyZoneIdIOS = string.Empty;
		public string AdColonyZoneIdAnyNumberIOS = string.Empty;

	// vungle settings
	[Space(8)]
		public string VungleId = string.Empty;
		/// <summary>
		/// Passed together with VungleId to Vungle.init in StartLater.
		/// </summary>
		public string VungleIdIOS = string.Empty;

	// tremor settings
	[Space(8)]
		public string TremorAdId = string.Empty;
		public enum TremorIntGender {Male, Female};
		/// <summary>
		/// TremorInit sends "f" for Female and "m" otherwise.
		/// </summary>
		public TremorIntGender TremorGender = TremorIntGender.Male;

	// admob settings
	[Space(8)]
		public string adMobPublisherId = string.Empty;
		/// <summary>
		/// Start copies the Amazon or Samsung id into adMobPublisherId when the build id contains
		/// "amazon" or "samsung". The Samsung check runs second, so it wins if both match.
		/// </summary>
		public string adMobPublisherIdAmazon = string.Empty;
		public string adMobPublisherIdSamsung = string.Empty;
		public string adMobPublisherIdIOSiPhone = string.Empty;
		public string adMobPublisherIdIOSiPad = string.Empty;
		public string adMobPublisherIdWindowsPhone = string.Empty;

	// debug messages
	[Space(20)]
		public bool debugMessages = false;
		public bool testMode = false; // ignores the server list

		/// <summary>
		/// Drawn stretched over the whole screen by OnGUI while adStarted is true, unless
		/// interstitialNoBackground is set.
		/// </summary>
		public Texture2D blackTexture;

	/// <summary>
	/// True once an ad in the current request counts as watched. Every play method checks !adSeen,
	/// so no second ad starts in the same request. The value is sent with QualatraVideoAdFinished.
	/// </summary>
	bool adSeen = false;
	bool interstitialNoBackground = false;
	/// <summary>
	/// Index into adOrder of the entry being tried or settled. It advances past entries that are
	/// disabled, unavailable or finished, and resets to 0 when a request ends.
	/// </summary>
	int actualAd = 0;
	/// <summary>
	/// Network keys in priority order. When a list is received it is overwritten from the server
	/// reply. Entry 0 also carries the cooldown after a colon and matches no case in
	/// internalShowAd.
	/// </summary>
	public string[] adOrder;
	public string[] adOrderIOS;
	public string[] adOrderWP;
	/// <summary>
	/// True only from QualatraShowVideoAd until the first internalShowAd. While it is set, Update
	/// does not settle anything.
	/// </summary>
	bool showTheAd = false;
	/// <summary>
	/// Blocks a second QualatraShowVideoAd while a request is running. It is cleared whenever the
	/// requester is told the request has finished.
	/// </summary>
	bool showingAd = false;
	/// <summary>
	/// Query string in "k=v&amp;k=v" form, copied from the global variables. Both server requests
	/// turn it into form fields.
	/// </summary>
	string postQuery = string.Empty;
	/// <summary>
	/// Real time at which a YuMe, Qualatra, Tremor or BrightRoll ad was launched. The first two
	/// compare it against a 5 s threshold when the ad is settled.
	/// </summary>
	float myTime = 0;
	[HideInInspector]
	public bool adStarted = false;
	/// <summary>
	/// Set by network callbacks when an ad actually played. AdColonyPlayVideo and
	/// ApplifierPlayVideo use it to decide whether the settle counts as seen. On resume it also
	/// skips the delayFrames countdown.
	/// </summary>
	bool adViewed = false;
	/// <summary>
	/// GetMyAdsPriorityList replaces the placeholder in this address with myAppName. Later calls
	/// find no placeholder left, so the address stays as first built.
	/// </summary>
	string AdPriorityURL = "http://??????.android.videoads.example/android/ad/videoad/videoad_unity_android.pl"; 
	string AdPriorityURLIOS = "http://??????.iphone.videoads.example/games/ad/videoad/videoad_unity_iphone.pl"; 
	string AdPriorityURLWP = "http://??????.wp.videoads.example/games/wp/ad/videoad/videoad_unity_wp.pl"; 
	string adPlayedLogURL = ".android.videoads.example/android/ad/videoad/adnw_unity.pl"; 
	string adPlayedLogURLWP = ".wp.videoads.example/games/wp/ad/videoad/adnw_unity.pl"; 
	string adPlayedLogURLIOS = ".iphone.videoads.example/games/ad/videoad/adnw_unity.pl";
	[HideInInspector]
		public int delayFrames = 0;
	[HideInInspector]
		public bool backFromPause = false;
	/// <summary>
	/// When true, QualatraShowVideoAd finishes at once with adSeen false and never fetches the
	/// list.
	/// </summary>
	bool premiumApp = false;
	/// <summary>
	/// Records whether deactivateQuitMenu hid the quit menu, so activateQuitMenu re-shows only a
	/// menu that this class hid.
	/// </summary>
	bool setQuitMenu = false;
	GameObject quitMenuObject;
	/// <summary>
	/// Same pairing as setQuitMenu, for the QuitController object hidden by the Qualatra
	/// interstitial.
	/// </summary>
	bool setQuitButtonController = false;
	GameObject quitControllerObject;
	string myAppName;
	string myAppBuildID;
	string googleAdId;
	bool googleLimit;
	bool ApplifierCampaignsAvailable = false;
	InterstitialAd adMobInterstitial;
	/// <summary>
	/// Set by interstitialAdLoaded and cleared when an iAd interstitial is settled.
	/// </summary>
	bool iAdInterstitialReady = false;
	/// <summary>
	/// Receives QualatraVideoAdFinished. QualatraShowVideoAd replaces it even while a request is
	/// running, so the finish message goes to the latest caller.
	/// </summary>
	GameObject MessageBackObject;
	GameObject myBanner;

	// wait times and video settings
	[Space(20)]
		public int videoTimedMinWait = 200;
		public int videoTimedMaxWait = 500;
		/// <summary>
		/// Real time of the last ad request or level load, read by QualatraShowVideoAdTimed.
		/// </summary>
		float waitStartTimeSave = 0.00f;

	// progress indicator
		AndroidJavaObject progressIntent;

	// brightRoll
		AndroidJavaClass brightRollIntent;
		/// <summary>
		/// Return value of the Java playAd call, kept so the settling call knows whether the launch
		/// succeeded.
		/// </summary>
		bool brightRollResult = false;

	// tremor
		bool tremorResult = false;
	
	[Space(20)]
		public bool YuMeActive = true;
		public bool QualatraActive = true;
		public bool QualatraInterstitialActive = true; // important setting!!!
		public bool BrightRollActive = true;
		public bool TremorActive = true;
		public bool AdColonyActive = true;
		public bool AdColonyActiveIOS = true;
		public bool ApplifierActive = true;
		public bool ApplifierActiveIOS = true;
		public bool VungleActive = true;
		public bool VungleActiveIOS = true;
		public bool AdmobActive = true;
		public bool AdmobActiveIOS = true;
		public bool AdmobActiveWP = true;
		public bool iAdActiveIOS = true;
		[Space(20)]
		public string YuMeDomainId = "YOUR_YUME_DOMAIN_ID";
		public string YuMeQsParams = "pubchannel=talkingcat";
		[Space(8)]
		public int BrightRollAdId = 1000000;
		public int BrightRollAdIdTablet = 1000001;
		public int BrightRollAge = 16;
		public int TremorAge = 16;
		[Space(8)]
		public string ApplifierGameId = "YOUR_UNITY_ADS_GAME_ID";
		public string ApplifierGameIdIOS = "YOUR_UNITY_ADS_GAME_ID_IOS";

	// yume
		float timeToWaitTillNewList = 0.00f; // wait before loading ALL scripts from server
		/// <summary>
		/// Upper bound on the frames StartLater waits, used only while the first scene is loaded.
		/// </summary>
		int waitFramesBeforeActivating = 10;
		/// <summary>
		/// Real time of the current request. internalShowAd stops searching once 20 s have passed
		/// with no ad started.
		/// </summary>
		float playStartTime = 0.00f;

	/// <summary>
	/// Setting the name before FindObjectsOfType means both copies carry the same name. Destroy
	/// takes effect at the end of the frame, so the rest of Awake still runs on the copy being
	/// removed. Each empty id is then replaced by a default and a warning is logged.
	/// </summary>
	void Awake(){
		this.name = "QualatraVideoAds";
		UnityEngine.Object[] objs = GameObject.FindObjectsOfType(GetType());
		if (objs.Length >= 2){
			Destroy(gameObject);
		} 
		DontDestroyOnLoad(gameObject);
		if(adMobPublisherId == string.Empty){
			Debug.LogWarning("NO adMobPublisherId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			adMobPublisherId = "YOUR_ADMOB_AD_UNIT_ID";
		}
		if(adMobPublisherIdAmazon == string.Empty){
			Debug.LogWarning("NO adMobPublisherIdAmazon in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			adMobPublisherIdAmazon = "YOUR_ADMOB_AD_UNIT_ID";
		}
		if(adMobPublisherIdSamsung == string.Empty){
			Debug.LogWarning("NO adMobPublisherIdSamsung in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			adMobPublisherIdSamsung = "YOUR_ADMOB_AD_UNIT_ID";
		}
		if(adMobPublisherIdIOSiPhone == string.Empty){
				Debug.LogWarning("NO adMobPublisherIdIOSiPhone in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
				adMobPublisherIdIOSiPhone = "YOUR_ADMOB_AD_UNIT_ID_IOS";
		}
		if(adMobPublisherIdIOSiPad == string.Empty){
			Debug.LogWarning("NO adMobPublisherIdIOSiPad in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			adMobPublisherIdIOSiPad = "YOUR_ADMOB_AD_UNIT_ID_IOS";
		}
		if(adMobPublisherIdWindowsPhone == string.Empty){
			Debug.LogWarning("NO adMobPublisherIdWindowsPhone in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			adMobPublisherIdWindowsPhone = "YOUR_ADMOB_AD_UNIT_ID_WP";
		}
		if(BrightRollAdId == 0){
			Debug.LogWarning("NO BrightRollAdId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			BrightRollAdId = 1000000;
		}
		if(AdColonyAppId == string.Empty){
			Debug.LogWarning("NO AdColonyAppId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			AdColonyAppId = "YOUR_ADCOLONY_APP_ID";
		}
		if(AdColonyAppIdIOS == string.Empty){
			Debug.LogWarning("NO AdColonyAppIdIOS in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			AdColonyAppIdIOS = "YOUR_ADCOLONY_APP_ID_IOS";
		}
		if(AdColonyZoneId == string.Empty){
			Debug.LogWarning("NO AdColonyZoneId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			AdColonyZoneId = "YOUR_ADCOLONY_ZONE_ID";
		}
		if(AdColonyZoneIdIOS== string.Empty){
			Debug.LogWarning("NO AdColonyZoneIdIOS in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			AdColonyZoneIdIOS = "YOUR_ADCOLONY_ZONE_ID_IOS";
		}
		if(AdColonyZoneIdAnyNumber == string.Empty){
			Debug.LogWarning("NO AdColonyZoneIdAnyNumber in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			AdColonyZoneIdAnyNumber = "YOUR_ADCOLONY_ZONE_ID";
		}
		if(AdColonyZoneIdAnyNumberIOS == string.Empty){
			Debug.LogWarning("NO AdColonyZoneIdAnyNumberIOS in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			AdColonyZoneIdAnyNumberIOS = "YOUR_ADCOLONY_ZONE_ID_IOS";
		}
		if(VungleId == string.Empty){
			Debug.LogWarning("NO VungleId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			VungleId = "YOUR_VUNGLE_APP_ID";
		}
		if(VungleIdIOS == string.Empty){
			Debug.LogWarning("NO VungleIdIOS in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			VungleIdIOS = "YOUR_VUNGLE_APP_ID_IOS";
		}
		if(ApplifierGameId == string.Empty){
			Debug.LogWarning("NO ApplifierGameId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			ApplifierGameId = "YOUR_DEFAULT_UNITY_ADS_GAME_ID"; 
		}
		if(ApplifierGameIdIOS == string.Empty){
			Debug.LogWarning("NO ApplifierGameIdIOS in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			ApplifierGameIdIOS = "YOUR_DEFAULT_UNITY_ADS_GAME_ID_IOS";
		}
		if(YuMeDomainId == string.Empty){
			Debug.LogWarning("NO YuMeDomainId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			YuMeDomainId = "YOUR_YUME_DOMAIN_ID";
		}
		if(YuMeQsParams == string.Empty){
			Debug.LogWarning("NO YuMeQsParams in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			YuMeQsParams  = "pubchannel=talkingcat";
		}
		if(TremorAdId == string.Empty){
			Debug.LogWarning("NO TremorAdId in AdPlayer.cs Video ADS FOUND!!!! - Setting id to standard id.");
			TremorAdId = "YOUR_TREMOR_AD_ID";
		}
	}

    static bool _instanceFound = false; 
	
	/// <summary>
	/// Start needs the global-variables object to exist already, because it reads the build id from
	/// it without a null check. Unlike StartLater, it does not wait for that object.
	/// </summary>
	void Start (){
		if(adMobPublisherIdAmazon != string.Empty && GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id.Contains("amazon")){
			adMobPublisherId = adMobPublisherIdAmazon;
		}
		if(adMobPublisherIdSamsung != string.Empty && GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id.Contains("samsung")){
			adMobPublisherId = adMobPublisherIdSamsung;
		}
		// progress indicator
		string myNewColor = "#000000";
		progressIntent = new AndroidJavaObject("com.kauf.util.ProgressDialog", myNewColor);
		progressIntent.Call("setVisibility" , false);
		
		// Network setup runs in a coroutine because it has to wait for the global variables.
		StartCoroutine(StartLater());
	}

	/// <summary>
	/// First waits up to waitFramesBeforeActivating frames, but only while scene 0 is loaded. Then
	/// it waits for the global-variables object and a non-empty app name, copies the shared values
	/// and initializes each enabled network. myAppName and myAppBuildID must be read before
	/// BrightRollInit, which builds the store address from both.
	/// </summary>
	IEnumerator StartLater() {
		int w = waitFramesBeforeActivating;
		while ((w > 0) && ((Application.loadedLevel == 0))){ // wait some frames before loading - needed for iOS!!!
			yield return new WaitForEndOfFrame();
			w--;
		}
		while (GameObject.Find("_KC Global Variable - do not destroy") == null){ // wait for the global variables
			yield return new WaitForEndOfFrame();
		}
		while (GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name == string.Empty){ // wait for the app name
			yield return new WaitForEndOfFrame();
		}
		if(GameObject.Find("_KC Global Variable - do not destroy") != null){
			premiumApp = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;
			postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
			myAppName = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name;
			myAppBuildID = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id;
			googleAdId = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_google_ad_id;
			googleLimit = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_google_ad_limit;
		}
		// Unity Ads is started in non-test mode only where Advertisement.isSupported is true, with
		// precaching allowed.
		if (ApplifierActive){ 
			if (Advertisement.isSupported) {
				Advertisement.allowPrecache = true; 
				Advertisement.Initialize (ApplifierGameId, false);
			} else { 
				if (debugMessages){
					Debug.Log ("VAD"+"---"+"Platform not supported for UNITYADS");
				}
			}
		}
		// The callbacks are assigned before Configure, so the AdColony start and finish events
		// reach AdColonyOnVideoStarted and AdColonyOnVideoFinished.
		if(AdColonyActive){
			AdColony.OnVideoStarted = AdColonyOnVideoStarted;
			AdColony.OnVideoFinished = AdColonyOnVideoFinished;
			AdColony.OnV4VCResult = AdColonyOnV4VCResult;
			AdColony.Configure("1.0", AdColonyAppId, AdColonyZoneId, AdColonyZoneIdAnyNumber);
		}
		if(VungleActive){
			Vungle.init (VungleId, VungleIdIOS);
			// vungleAdEnded is added with +=, so it settles the Vungle ad when the ad ends.
			Vungle.onAdEndedEvent += vungleAdEnded;
		}
		if(AdmobActive){
			// Creates the AdMob interstitial and requests the first load. AdmobInterstitial
			// requests a new load after each settle.
			CreateAndLoadInterstitial();
		}
		if(TremorActive){
			TremorInit();
		}
		if(YuMeActive){
			YuMeInit();
		}
		if(BrightRollActive){ 
			BrightRollInit();
		}
		// Forwards the Google ad id and limit-tracking flag to the Java side only when an ad id is
		// known.
		if(QualatraActive && googleAdId != string.Empty){
			AndroidJavaClass qualatraIntentResults = new AndroidJavaClass("com.kauf.marketing.UserInfos");
			qualatraIntentResults.Call ("setGooglePlayServicesAdId" , googleAdId);
			qualatraIntentResults.Call ("setGooglePlayServicesAdLimitTracking" , googleLimit);
		}
		if (QualatraInterstitialActive){
			// Assumes a qualatraInterstitial component on this object or one of its children.
			GetComponentInChildren<qualatraInterstitial>().interstitialActive = true;
		}
		// With this flag false after start-up, the iad case in internalShowAd always advances, and
		// iAdInterstitial does nothing.
		if (iAdActiveIOS){
			iAdActiveIOS = false; // sets to inActive because not tested!!!
		}
	}

	IEnumerator GetMyAdsPriorityList(){ // loads priority list from server
		if(debugMessages){Debug.Log("VAD"+"---"+"GetMyAdsPriorityList---->>>>> ");} // debug messages
		// Inside the cooldown, the else branch ends the request at once with adSeen false and
		// shows no ad. For example, adPlayedLog sets a 7 s cooldown, so a request 3 s after a
		// logged ad finishes immediately.
		if(timeToWaitTillNewList < Time.realtimeSinceStartup){
			// The dialog, quit menu and banners hidden here are restored by internalShowAd when no
			// ad is left running.
			activateIndicator(); // activates preogress dialog
			deactivateQuitMenu();
			deactivateBanners(); // deactivate banner ads
			AdPriorityURL = AdPriorityURL.Replace("??????",myAppName);
			WWWForm myWForm = new WWWForm();
			// postQuery is split as "k=v&k=v"; empty keys, for example from a trailing '&', are
			// skipped. A pair with no '=' has no parameterSplit[1] and throws.
			string[] postArray = postQuery.Split('&');
			foreach (string parameter in postArray) {
				string[] parameterSplit = parameter.Split('=');
				if(parameterSplit[0] != string.Empty){
					myWForm.AddField(parameterSplit[0], parameterSplit[1]);
				}
			}
			bool listReceived = false; // to check if list is received
			// Uses the shared KCWeb instance: it polls status once per frame and treats a null
			// error as success. destroyInstance runs on both outcomes.
			QualatraWeb.KCWeb myQualatraWeb = QualatraWeb.KCWeb.Instance;
			string resultWeb = string.Empty;
			myQualatraWeb.retrieveText(AdPriorityURL,myWForm,5,15,true);
			while (!myQualatraWeb.status) {
				yield return null;
			}
			if (myQualatraWeb.error == null){
				listReceived = true;
				resultWeb = myQualatraWeb.textResult;
			} else {
				listReceived = false;
			}
			myQualatraWeb.destroyInstance();
			if(testMode){
				listReceived = false; // only for testing right now
			}
			if(debugMessages){Debug.Log("VAD"+"---"+"list received: " + listReceived);} // debug messages
			// Without a list, adOrder keeps its previous contents, the inspector values or the
			// last list, and internalShowAd still walks them.
			if (listReceived){
				int i0 = 0;
				// Empties every slot first, so names left over from a longer earlier list are not
				// tried again.
				while (adOrder.Length-1 >= i0){
					adOrder[i0] = string.Empty;
					i0++;
				}
				// Items are written from index 0 and the array is not resized, so the reply must
				// have no more items than adOrder.Length.
				string[] strSplitArrayPaths = resultWeb.Split(char.Parse(","));
				int i1 = 0;
				foreach (string itemPath in strSplitArrayPaths) 
				{
					if(debugMessages){Debug.Log("VAD"+"---"+"priority---->>>>> "+itemPath);} // debug messages
					adOrder[i1] = itemPath;
					i1++;
				}
				// The first item carries the cooldown after a colon. For example, the reply
				// "h:120,vungle,adcolony" gives a cooldown of now+120 s. "h:0", "h:abc" or a plain
				// "h" give 0.
				string[] splitArrayTimeWait = adOrder[0].Split(char.Parse(":"));
				if(splitArrayTimeWait.Length > 1){
					int myIntWait = 0;
					int.TryParse(splitArrayTimeWait[1],out myIntWait);
					if (myIntWait > 0){ // work
						timeToWaitTillNewList = Time.realtimeSinceStartup+myIntWait;
					} else {
						timeToWaitTillNewList = 0;
					}
				} else {
					timeToWaitTillNewList = 0;
				}
			}
			internalShowAd(); // call show video ad
		} else {
			// The cooldown path never hid the banners or the quit menu, so it only resets state,
			// unpauses audio and reports false.
			showingAd = false;
			adViewed = false;
			adSeen = false;
			actualAd = 0;
			delayFrames = 0;
			showTheAd = false; 
			adStarted = false;
			backFromPause = false;
			showingAd = false;
			AudioListener.pause = false;
			if(MessageBackObject != null){
				MessageBackObject.SendMessage("QualatraVideoAdFinished" , adSeen, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// A depth of -200000000 puts this texture above other OnGUI drawing. interstitialNoBackground
	/// is true while the Qualatra interstitial is shown, so its own view is not covered.
	/// </summary>
	void OnGUI(){
		if(adStarted){ // show the black background only if an ad was clicked
			if(!interstitialNoBackground){
				GUI.depth = -200000000;
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),blackTexture,ScaleMode.StretchToFill,false);
			}
		}
	}
				
	void Update(){ // if back from ad - wait some frames
		// showTheAd is true only between QualatraShowVideoAd and the first internalShowAd, so a
		// resume during the list fetch does not settle anything early.
		if(!showTheAd && adStarted && delayFrames > 0 && backFromPause){
			// Example: after a resume with delayFrames 3, the first frame leaves 2, and the second
			// frame reaches 1 and settles. If adViewed is already true, the first frame settles.
			delayFrames--;
			if(delayFrames <= 1 || adViewed){
				backFromPause = false;
				delayFrames = 0;
				internalShowAd();
			}
		}
		// Covers a resume with no countdown pending, for example Qualatra, YuMe, Tremor and
		// BrightRoll, which never set delayFrames.
		if(!showTheAd && adStarted && delayFrames == 0 && backFromPause){
			backFromPause = false;
			delayFrames = 0;
			internalShowAd();
		}
	}

	// #########################
	// helper:
	public void QualatraShowVideoAd(GameObject messageObj){
		// Entry point for the game. messageObj later receives QualatraVideoAdFinished with a bool
		// telling whether an ad counted as seen.
		MessageBackObject = messageObj;

		if (showingAd){
			return;
		}

		showingAd = true;
		showTheAd = true;
		adViewed = false;
		adSeen = false;
		actualAd = 0;
		delayFrames = 0;
		adStarted = false;
		backFromPause = false;
		// Both timers restart here. playStartTime bounds the 20 s search, and waitStartTimeSave
		// feeds QualatraShowVideoAdTimed.
		waitStartTimeSave = Time.realtimeSinceStartup;
		playStartTime = Time.realtimeSinceStartup;

		// When offline or in a premium app, the request ends at once with adSeen false, and no
		// banners or menus are touched.
		if (KCNetwork.KCOnline() && !premiumApp){
			StartCoroutine(GetMyAdsPriorityList()); // load server list
		} else {
			showingAd = false;
			AudioListener.pause = false;
			if(MessageBackObject != null){
				MessageBackObject.SendMessage("QualatraVideoAdFinished" , adSeen, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void QualatraShowVideoAdTimed(GameObject messageObj){ // used to show an video at shortened intervals
		// A new delay is drawn on each call. Example: last request at 100 s and a draw of 300
		// means an ad starts only once real time reaches 400 s; earlier calls do nothing.
		float myWait = UnityEngine.Random.Range(videoTimedMinWait, videoTimedMaxWait);
		if ((waitStartTimeSave + myWait) <= Time.realtimeSinceStartup){
			waitStartTimeSave = Time.realtimeSinceStartup;
			QualatraShowVideoAd(messageObj);
		}
	}

	void OnLoadingLevel(){
		// Restarts the interval for QualatraShowVideoAdTimed, as if an ad had just been requested.
		waitStartTimeSave = Time.realtimeSinceStartup;
	}

	void deactivateBanners(){
		// Found by name on each call; if the object is absent, nothing happens.
		if(GameObject.Find("QualatraAdsManager") != null){
			GameObject.Find("QualatraAdsManager").GetComponent<QualatraAdsManager>().deactivateAds();
		}
	}
	
	void activateBanners(){
		if(GameObject.Find("QualatraAdsManager") != null){
			GameObject.Find("QualatraAdsManager").GetComponent<QualatraAdsManager>().activateAds();
		}
	}
	
	void deactivateQuitMenu(){
		setQuitMenu = false;
		// Looks the menu up again each time and records whether it was active before hiding it.
		quitMenuObject = GameObject.Find("Quit Menu");
		if(quitMenuObject != null && quitMenuObject.activeSelf){
			quitMenuObject.SetActive(false);
			setQuitMenu = true;
		}
	}
	
	void activateQuitMenu(){
		if (quitMenuObject != null && setQuitMenu){
			quitMenuObject.SetActive(true);
		}
		// The reference and the flag are cleared either way, so a second call re-shows nothing.
		quitMenuObject = null;
		setQuitMenu = false;
	}

	void activateIndicator() {
		if(!progressIntent.Call<bool>("isVisible")){ //Checking if progress dialog is activated already
			progressIntent.Call("setVisibility" , true);
		}
	}
	
	void stopIndicator() {
		if(progressIntent.Call<bool>("isVisible")){ //Checking if progress dialog is activated already
			progressIntent.Call("setVisibility" , false);
		}
	}

	IEnumerator adPlayedLog(string adnetwork, string ad_id){ // logs the played ad on the server
		if (KCNetwork.KCOnline()){
			// The 7 s cooldown is set before the request, so it holds even if the log request
			// fails or the reply is empty.
			timeToWaitTillNewList = Time.realtimeSinceStartup+7;

			string myUrl = "http://" + myAppName + adPlayedLogURL;
			WWWForm myForm = new WWWForm();
			myForm.AddField("ad_network", adnetwork);
			myForm.AddField("ad_id", ad_id); // additional field for identification
			string[] postArray = postQuery.Split('&');
			foreach (string parameter in postArray) {
				string[] parameterSplit = parameter.Split('=');
				// Forwards the same query fields as the list request, except own_apps, next to
				// ad_network and ad_id.
				if(parameterSplit[0] != string.Empty && parameterSplit[0] != "own_apps"){
					myForm.AddField(parameterSplit[0], parameterSplit[1]);
				}
			}
			QualatraWeb.KCWeb myQualatraWeb = QualatraWeb.KCWeb.Instance;
			myQualatraWeb.retrieveText(myUrl,myForm,5,15,true);
			while (!myQualatraWeb.status) {
				yield return null;
			}
			if (myQualatraWeb.error == null){
				string myNewText = myQualatraWeb.textResult;
				if (myNewText != string.Empty){ // Wait for the download
					int myIntWait = 0;
					// A positive number in the reply sets the cooldown, for example "30" gives
					// now+30 s. Zero or text that does not parse clears it to 0.
					int.TryParse(myNewText,out myIntWait);
					if (myIntWait > 0){ // work
						timeToWaitTillNewList = Time.realtimeSinceStartup+myIntWait;
					} else {
						timeToWaitTillNewList = 0;
					}
				}
			}
			myQualatraWeb.destroyInstance();
			if(debugMessages){Debug.Log("VAD" + " ++++++++++++++ just logged the ad for " + adnetwork);}
		}
	}

	/// <summary>
	/// Called both to start the walk and to settle a running ad. A settling call reaches the same
	/// case because every readiness check also accepts adStarted.
	/// </summary>
	public void internalShowAd(){
		// Clearing showTheAd lets Update settle ads after a resume.
		showTheAd = false;
		if (KCNetwork.KCOnline()){
			if (debugMessages){Debug.Log("VAD+"+"INTERNEAL_SHOWAD"+"++++++++++++++++++++++++++ start ads");}
			bool foundAdd = false;
			AudioListener.pause = true;
			if (debugMessages){Debug.Log("VAD"+"*"+"actualAd=" + actualAd + " -- adOrder.Length="+adOrder.Length);}
			// The switch reads adOrder[actualAd], not i0. Each pass either finds an ad or
			// increments actualAd, so the two move together from the same start.
			for (int i0 = actualAd; adOrder.Length-1 >= i0 && foundAdd == false; i0++){
				// Ends the search once 20 s have passed since the request with nothing started.
				// This does not apply to a settling call, where adStarted is true.
				if (playStartTime + 20 < Time.realtimeSinceStartup && !adStarted){ // for some adNetworks make an ad break
					i0 = 10000000;
					break;
				}
				switch (adOrder[actualAd])
				{
					// Qualatra and the two entries after it have no readiness check here; when
					// enabled they are always chosen.
					case "qualatra":
						if (debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd]);} // debug messages
						if(QualatraActive){ // if active
							foundAdd = true;
							QualatraPlayVideo();
						} else {
							actualAd++;
						}
						break;
					case "yume":
						if (debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd]);} // debug messages
						if(YuMeActive){ // if active
							foundAdd = true;
							YuMePlayVideo();
						} else {
							actualAd++;
						}
						break;
					case "tremor":
						if (debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd]);} // debug messages
						if(TremorActive){ // if active
							foundAdd = true;
							TremorPlayVideo();
						} else {
							actualAd++;
						}
						break;
					case "applifier":
						if (debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd]+ " advertisement ready: " + Advertisement.isReady());} // debug messages
						if(ApplifierActive){ // if active
							// The || adStarted lets a settling call reach ApplifierPlayVideo even
							// though isReady may now be false.
							if (Advertisement.isReady() || adStarted) { // check if results are available
								foundAdd = true;
								ApplifierPlayVideo();
							} else {
								actualAd++;
							}
						} else {
							actualAd++;
						}
						break;
					case "vungle":
						if (debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd]);} // debug messages
						if(VungleActive){ // if active
							if (Vungle.isAdvertAvailable() || adStarted) { // check if results are available
								foundAdd = true;
								VunglePlayVideo();
							} else {
								actualAd++;
							}
						} else {
							actualAd++;
						}
						break;
					case "adcolony":
						if(debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd]);} // debug messages
						if(AdColonyActive){ // if active
							if (AdColony.IsVideoAvailable(AdColonyZoneId) || adStarted) { // check if results are available
								foundAdd = true;
								AdColonyPlayVideo();
							} else {
								actualAd++;
							}
						} else {
							actualAd++;
						}
						break;
					case "brightroll":
						// Never chosen in the editor.
						if(!Application.isEditor && BrightRollActive){ // if active
							if(debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd] + " and available " + brightRollIntent.CallStatic<bool>("isAdAvailable"));} // debug messages
							if (brightRollIntent.CallStatic<bool>("isAdAvailable") || adStarted) { // check if results are available
								foundAdd = true;
								BrightRollPlayVideo();
							} else {
								actualAd++;
							}
						} else {
							actualAd++;
						}
						break;
					case "admobinterstitial":
						if(debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd] + " is the interstitial loaded: " + (adMobInterstitial != null && adMobInterstitial.IsLoaded()));} // debug messages
						if(AdmobActive){ // if active
							if (adMobInterstitial.IsLoaded() || adStarted) { // check if results are available
								foundAdd = true;
								AdmobInterstitial();
							} else {
								actualAd++;
							}
						} else {
							actualAd++;
						}
						break;
					case "iad":
						if(debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd]);} // debug messages
						if(iAdActiveIOS && iAdActiveIOS){ // if active
							if (iAdInterstitialReady || AdBinding.isInterstitalLoaded() || adStarted) { // check if results are available
								// Chosen only when the device model contains "ipad"; on other
								// devices the entry is passed over.
								if (SystemInfo.deviceModel.ToLower().Contains("ipad")){ // only on ipad
									foundAdd = true;
									iAdInterstitial();
								} else {
									actualAd++;
								}
							} else {
								actualAd++;
							}
						} else {
							actualAd++;
						}
						break;
					case "qualatrainterstitial":
						if(debugMessages){Debug.Log("VAD"+"*"+"adOrder[actualAd]: " + adOrder[actualAd] + " is ready with file: " + GetComponentInChildren<qualatraInterstitial>().isReady);} // debug messages
						// While it is on screen (adStarted) the walk stops here: the interstitial
						// settles itself when it closes or the app resumes.
						if(QualatraInterstitialActive && (GetComponentInChildren<qualatraInterstitial>().isReady != string.Empty || adStarted)){ // if active
							foundAdd = true;
							if(!adStarted){QualatraInterstitial();}
						} else {
							actualAd++;
						}
						break;
					// Unknown names, empty cleared slots and the header entry 0 fall through to
					// here and are passed over.
					default:
						actualAd++;
					break;
				} 
			}
		}
		// Reached both after a failed walk and after an ad has finished and set adStarted back to
		// false. In both cases banners, the quit menu and audio are restored and the caller gets
		// QualatraVideoAdFinished with adSeen.
		if (!adStarted){ // no video found to play
			stopIndicator(); // deactivates progress dialog
			activateBanners();
			activateQuitMenu();
			showingAd = false;
			AudioListener.pause = false;
			if(MessageBackObject != null){
				MessageBackObject.SendMessage("QualatraVideoAdFinished" , adSeen, SendMessageOptions.DontRequireReceiver);
			}
		}
		// A seen ad ends the request: all per-request state is cleared so the next
		// QualatraShowVideoAd starts from adOrder[0]. The check reads adSeen before it is cleared,
		// so the message sent just above still carries true.
		if (adSeen || !KCNetwork.KCOnline()){ // everything viewed now reset and tell the gameobject that gave the start that all is done
			showingAd = false;
			adViewed = false;
			adSeen = false;
			actualAd = 0;
			delayFrames = 0;
			showTheAd = false; 
			adStarted = false;
			backFromPause = false;
			stopIndicator(); // deactivates progress dialog
			activateQuitMenu();
		}
	}
		
	public enum TremorPlayTypes {pre,mid,post};

	public void OnApplicationPause(bool pauseStatus) { // needed for all networks that dont have an pause method - detects when back
		if(debugMessages){Debug.Log("VAD*PAUSE"+"*********************************************** pause ---" +pauseStatus+"--- Application.internetReachability "+ Application.internetReachability +" delayFrames: " + delayFrames+" adViewed: " +adViewed+" adStarted: "+adStarted);}
		// On resume, audio is paused again if an ad is on screen. The ad is settled at once when
		// there is no countdown or a callback has already marked it viewed; otherwise
		// backFromPause is left for Update.
		if(pauseStatus == false){
			if(adStarted){AudioListener.pause = true;}
			backFromPause = true;
			if (delayFrames <= 0 || adViewed) {
				if(adStarted){
					if(debugMessages){Debug.Log("VAD*PAUSE"+"************************************************ adViewed start in pause: " + adViewed +" delayFrames: "+delayFrames);}
					delayFrames = 0;
					backFromPause = false;
					internalShowAd();
				}
			}
		}
	}

	/// <summary>
	/// Launches the Java activity and records the launch time. A second call, after the app
	/// resumes, decides from the elapsed time whether the ad counted.
	/// </summary>
	void QualatraPlayVideo(){
		if (QualatraActive && !adSeen && KCNetwork.KCOnline()){
			bool timeBackButtonLockedQualatra = false; 
			long timeBeforeBackButtonActivatedQualatra = 5000;
			long timeBackButtonLocked = 5000;
			if (adStarted){
				adStarted = false;
				// actualAd moves on before the check, so an ad left too early makes internalShowAd
				// continue with the next entry.
				actualAd++;
				// The Qualatra ad counts as seen only if the app was away longer than the
				// back-button lock (5000 ms, so 5 s). Coming back sooner means the ad was left
				// early, and the next network is tried.
				if((myTime + (timeBackButtonLocked/1000)) < Time.realtimeSinceStartup) { // continue as video seen
					if (debugMessages){Debug.Log("VAD*qualatra"+"*********************************** adseen TRUE qualatra");} // setting adSeen to true
					adSeen = true; 
					StartCoroutine(adPlayedLog("qualatra", string.Empty)); // adplayed log
				} 
				else{
					if (debugMessages){Debug.Log("VAD*qualatra"+"*********************************** ad gone qualatra" + " myTime + timeBackButtonLocked " +myTime + " + "+timeBackButtonLocked+" Time.realtimeSinceStartup: " +Time.realtimeSinceStartup);} // debug messages
					internalShowAd(); // skip this video and start new
				}
			} else { 
				if (debugMessages){Debug.Log("VAD*qualatra"+"************************************ gestartet");} // debug messages
				AndroidJavaClass qualatraIntent = new AndroidJavaClass("com.kauf.marketing.Qualatra");
				// Passes the back-button lock settings to the Java side before starting its
				// activity.
				qualatraIntent.CallStatic("setPreferences" , timeBackButtonLockedQualatra, timeBeforeBackButtonActivatedQualatra, timeBackButtonLocked);
				myTime = Time.realtimeSinceStartup;
				adStarted = true;
				qualatraIntent.CallStatic("startActivity");
			}
		}
	}

	/// <summary>
	/// The closing call reaches this method directly, not through internalShowAd, whose
	/// qualatrainterstitial case skips it while adStarted. The guard lets that closing call through
	/// even when offline.
	/// </summary>
	public void QualatraInterstitial(){
		if (QualatraInterstitialActive && !adSeen && (adStarted || KCNetwork.KCOnline())){
			if (!adStarted){ // show interstitial
				// The QuitController is hidden while the interstitial is up; waitActivateQuitMenu
				// re-shows it 0.3 s after closing.
				deactivateQuitButtonController();
				if (debugMessages){Debug.Log("VAD*qualatra Interstitial"+"************************************ gestartet");} // debug messages
				interstitialNoBackground = true;
				stopIndicator();
				GetComponentInChildren<qualatraInterstitial>().showKcInterstitial();
				adStarted = true;
			} else { // end
				interstitialNoBackground = false;
				adStarted = false;
				actualAd++;
				if (debugMessages){Debug.Log(" VAD*qualatra Interstitial"+"*********************************** adseen TRUE qualatra");} // Setting adseen to true
				// adSeen is set before internalShowAd, so the requester gets true, and the
				// per-request reset runs inside that call.
				adSeen = true;
				internalShowAd();
				// The log sends the interstitial's redirect file name as ad_id.
				StartCoroutine(adPlayedLog("qualatrainterstitial", GetComponentInChildren<qualatraInterstitial>().myRedirectFilename)); // adplayed log
				AudioListener.pause = false;
				StartCoroutine(waitActivateQuitMenu());
			}
		}
	}

	void activateQuitButtonController(){
		if (quitControllerObject != null){
			// Re-shows the controller only if deactivateQuitButtonController hid it; the flag is
			// cleared either way.
			if (setQuitButtonController == true){
				quitControllerObject.SetActive(true);
			}
			quitControllerObject = null;
		}
		setQuitButtonController = false;
	}
		
	void deactivateQuitButtonController(){
		setQuitButtonController = false;
		quitControllerObject = GameObject.Find("QuitController");
		if(quitControllerObject != null && quitControllerObject.activeSelf){
			quitControllerObject.SetActive(false);
			setQuitButtonController = true;
		}
	}

	IEnumerator waitActivateQuitMenu() {
		yield return new WaitForSeconds(0.3f);
		if (debugMessages){Debug.Log(" VAD*qualatra Interstitial"+"*********************************** activate quit menu: " + setQuitMenu);} // debug messages
		activateQuitButtonController();
	}

	void YuMeInit(){
		// The startup interstitial is off. The base address, domain id and query are passed
		// unchanged to the Java init.
		bool showVideoInterstitial = false; //show startup
		string myBasePath = "http://plg1.yumenetworks.com/";
		string myDomainId = YuMeDomainId;
		string myQuery = YuMeQsParams;
		AndroidJavaClass yumeInitIntent = new AndroidJavaClass("com.kauf.marketing.YuMeInterface");
		yumeInitIntent.CallStatic("init" , showVideoInterstitial, myBasePath , myDomainId, myQuery);
	}
		
	/// <summary>
	/// Works like QualatraPlayVideo: it launches the Java activity with the back button enabled
	/// after 15000 ms. Coming back more than 5 s after the launch counts as seen; sooner, the next
	/// entry is tried.
	/// </summary>
	void YuMePlayVideo(){
		if(debugMessages){Debug.Log("VAD"+"="+"YUME"+"======================= IN HERE!!!!!!!!!!!!!!!");} // debug messages
		if (YuMeActive && !adSeen && KCNetwork.KCOnline()){
			long timeBeforeBackButtonActivatedYuMe = 15000; 
			if (!adStarted){
				AndroidJavaClass yumeIntent = new AndroidJavaClass("com.kauf.marketing.YuMe");
				yumeIntent.CallStatic("setPreferences" , timeBeforeBackButtonActivatedYuMe);
				myTime = Time.realtimeSinceStartup;
				adStarted = true;
				if(debugMessages){Debug.Log("VAD"+"="+"YUME"+"======================= just starting YUME");} // debug messages
				yumeIntent.CallStatic("startActivity");
			} else {
				adStarted = false;
				actualAd++;
				if (myTime + 5 < Time.realtimeSinceStartup) { // continue as video seen
					if(debugMessages){Debug.Log("VAD"+"="+"YUME"+"======================= adseen YUME");} // Setting adseen to true
					adSeen = true;
					StartCoroutine(adPlayedLog("yume", string.Empty)); // adplayed log
				} else {
					if(debugMessages){Debug.Log("VAD"+"="+"YUME"+"======================= go out");} // debug messages
					internalShowAd();
				}
			}
		}
	}
		
	void TremorInit(){
		bool test = false;
		AndroidJavaClass tremorInitIntent = new AndroidJavaClass("com.kauf.marketing.Tremor");
		string myTremorGender = "m";
		if (TremorGender == TremorIntGender.Female){
			myTremorGender = "f";
		}
		// Test mode off, plus the ad id, age and gender string, then init.
		tremorInitIntent.CallStatic("setPreferences" , test, TremorAdId, TremorAge, myTremorGender);
		tremorInitIntent.CallStatic("init");
	}
		
	/// <summary>
	/// The first call asks the Java side to play. On success the ad stays open and is logged. On
	/// failure it passes to the next entry within the same call. The second call, after resume,
	/// marks it seen when the launch had succeeded.
	/// </summary>
	void TremorPlayVideo(){
		if (TremorActive && !adSeen && KCNetwork.KCOnline()){
			if (!adStarted){ // 0
				AndroidJavaClass tremorPlayIntent = new AndroidJavaClass("com.kauf.marketing.Tremor");
				myTime = Time.realtimeSinceStartup;
				adStarted = true;
				if(debugMessages){Debug.Log("VAD"+"="+"Tremor"+"======================= just starting");} // debug messages
				tremorResult = tremorPlayIntent.CallStatic<bool>("playAd");
				if(debugMessages){Debug.Log("VAD"+"*"+"Tremor"+"*********************************** already started Tremor: " + tremorResult);} // debug messages
				if (tremorResult){ // was successful so play
					if(debugMessages){Debug.Log("VAD"+"*"+"Tremor"+"*********************************** adseen 1");} // debug messages
					StartCoroutine(adPlayedLog("tremor", string.Empty)); // adplayed log
				} else {
					if(debugMessages){Debug.Log("VAD"+"*"+"Tremor"+"*********************************** 3 next ads "+" - adStarted" + adStarted);} // debug messages
					adStarted = false;
					actualAd++;
					internalShowAd();
				}
			} else { // 1
				adStarted = false;
				if (tremorResult){ // was successful so play
					if(debugMessages){Debug.Log("VAD"+"*"+"Tremor"+"*********************************** adseen 2");} // debug messages
					actualAd++;
					adSeen = true;
					StartCoroutine(adPlayedLog("tremor", string.Empty)); // adplayed log
				} else {
					if(debugMessages){Debug.Log("VAD"+"*"+"tremor"+"*********************************** 4 next ads "+" - adStarted " + adStarted);} // debug messages
					internalShowAd();
				}
			}
		}
	}

	/// <summary>
	/// The build id is turned into a store address before the Java preferences are set;
	/// setPreferences, init and fetchAd run in that order.
	/// </summary>
	void BrightRollInit(){ // BrightRoll init function needs to be called in the start!
		if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** preinit BrightRoll");} // debug messages
		bool isTest = false;
		int adId = BrightRollAdId;
		int adIdTablet = BrightRollAdIdTablet;
		// A store prefix such as "samsung." in the build id is replaced by myAppName before it
		// becomes the market id.
		myAppBuildID = myAppBuildID.Replace("amazon." , myAppName);
		myAppBuildID = myAppBuildID.Replace("amazone." , myAppName);
		myAppBuildID = myAppBuildID.Replace("samsung." , myAppName);
		string storeURI = "market://details?id="+myAppBuildID; // change to store URI
		bool enableLogging = false;
		// These defaults stay in use for the All category, which no branch below replaces.
		string[] adCategories = {"Arts & Entertainment","Style & Fashion","Education","Family & Parenting"};
		string[] adCategoriesTablet = {"Pets","Style & Fashion","Fodo & Drink"};
		string[] adCategoriesCat = {"Cats","Birds","Dogs","Beauty"};
		if(BrightRollCategories == BrightRollIntCategories.Entertainment){
			adCategories = new string[] {"Arts & Entertainment","Movies","Music","Celebrity Fan/Gossip"};
			adCategoriesTablet = new string[] {"Pets","Style & Fashion"};
			adCategoriesCat = new string[] {"Cats","Birds","Dogs","Beauty"};
		}
		if(BrightRollCategories == BrightRollIntCategories.GunFight){
			adCategories = new string[] {"Arts & Entertainment","U.S. Military", "Education", "Health & Fitness", "Paintball" , "Movies"};
			adCategoriesTablet = new string[] {"U.S. Military","Pets","Style & Fashion","Automotive","Business","Careers","Video & Computer Games","Card Games","Roleplaying Games"};
			adCategoriesCat = new string[] {"U.S. Military","Pets","Style & Fashion","Automotive","Business","Careers","Video & Computer Games","Card Games","Roleplaying Games"};
		}
		if(BrightRollCategories == BrightRollIntCategories.Man){
			adCategories = new string[] {"Arts & Entertainment","Health & Fitness","Hobbies & Interests","Society", "Sports", "Men's Health" , "Movies"};
			adCategoriesTablet = new string[] {"Society","Style & Fashion" , "Automotive","Business","Careers","Video & Computer Games","Card Games","Roleplaying Games"};
			adCategoriesCat = new string[] {"Dogs","Automotive" , "Business","Careers","Video & Computer Games","Card Games","Roleplaying Games"};
		}
		if(BrightRollCategories == BrightRollIntCategories.TalkingKids){
			adCategories = new string[] {"Arts & Entertainment","Education","Family & Parenting","Pets","Style & Fashion", "Education",
				"Babies & Toddlers" , "Daycare/Pre School" , "Family Internet" , "Parenting - K-6 Kids" , "Parenting Teens" , "Special Needs Kids" , "Science"};
			adCategoriesTablet = new string[] {"Arts & Entertainment","Education","Family & Parenting","Pets","Style & Fashion", "Education",
				"Babies & Toddlers" , "Daycare/Pre School" , "Family Internet" , "Parenting - K-6 Kids" , "Parenting Teens" , "Special Needs Kids" , "Science"};
			adCategoriesCat = new string[] {"Arts & Entertainment","Education","Family & Parenting","Pets","Style & Fashion", "Education",
				"Babies & Toddlers" , "Daycare/Pre School" , "Family Internet" , "Parenting - K-6 Kids" , "Parenting Teens" , "Special Needs Kids" , "Science"};
		}
		if(BrightRollCategories == BrightRollIntCategories.WomenLifestyle){
			adCategories = new string[] {"Arts & Entertainment","Style & Fashion", "Travel", "Health & Fitness" , "Movies"};
			adCategoriesTablet = new string[] {"Pets","Style & Fashion" , "Women's Health", "Weight Loss"};
			adCategoriesCat = new string[] {"Cats","Birds","Dogs","Beauty","Jewelry","Fashion","Clothing","Beauty","Accessories","Food & Drink" , "Careers"};
		}

		string myGender = "m";
		if(BrightRollGender == BrightRollIntGender.Female){
			myGender = "f";
		}
		brightRollIntent = new AndroidJavaClass("com.kauf.marketing.BrightRoll");
		brightRollIntent.CallStatic("setPreferences", isTest, adId, adIdTablet, storeURI, enableLogging, adCategories, adCategoriesTablet, adCategoriesCat, BrightRollAge, myGender);
		brightRollIntent.CallStatic("init");
		brightRollIntent.CallStatic("fetchAd");
		if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** postinit BrightRoll");} // debug messages
	}
		
	/// <summary>
	/// Same two-phase flow as TremorPlayVideo, using brightRollIntent, which BrightRollInit must
	/// have created first.
	/// </summary>
	void BrightRollPlayVideo(){
		if (BrightRollActive && !adSeen && KCNetwork.KCOnline()){
			if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** 1" + " - adStarted" + adStarted);} // debug messages
			if (!adStarted){ // 0
				if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** started BrightRoll");} // debug messages
				myTime = Time.realtimeSinceStartup;
				adStarted = true;
				if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** playAd BrightRoll");} // debug messages
				brightRollResult = brightRollIntent.CallStatic<bool>("playAd");
				if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** already started BrightRoll: " + brightRollResult);} // debug messages
				if (brightRollResult){ // was successful so play
					if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** adseen 1 BrightRoll");} // debug messages
					StartCoroutine(adPlayedLog("brightroll", string.Empty)); // adplayed log
				} else {
					if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** 3 next ads "+" - adStarted" + adStarted);} // debug messages
					adStarted = false;
					actualAd++;
					internalShowAd();
				}
			} else { // 1
				adStarted = false;
				if (brightRollResult){ // was successful so play
					if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** adseen 2 BrightRoll");} // debug messages
					actualAd++;
					adSeen = true;
					StartCoroutine(adPlayedLog("brightroll", string.Empty)); // adplayed log
				} else {
					if(debugMessages){Debug.Log("VAD"+"*"+"BR"+"*********************************** 4 next ads "+" - adStarted"+ adStarted);} // debug messages
					internalShowAd();
				}
			}
		}
	}

	/// <summary>
	/// The first call shows the ad with a 3-frame resume countdown. The second call counts it as
	/// seen only if an AdColony callback set adViewed; otherwise the next entry is tried.
	/// </summary>
	void AdColonyPlayVideo(){
		if (debugMessages){Debug.Log("VAD"+"*"+"AdColony"+"*********************************** in function is video available? "+AdColony.IsVideoAvailable(AdColonyZoneId));} // debug messages
		if (AdColonyActive && !adSeen && KCNetwork.KCOnline()){
			if (!adStarted){ // 0
				adStarted = true;
				delayFrames = 3;
				AdColony.ShowVideoAd(); // sent callback open and closed to "game"
				if(debugMessages){Debug.Log("VAD"+"*"+"AdColony"+"*********************************** started");} // Setting delayframes to 3
			} else { // 1
				adStarted = false;
				actualAd++;
				if (adViewed){ // continue as video seen
					if(debugMessages){Debug.Log("VAD"+"*"+"AdColony"+"*********************************** adseen");} // Setting adseen to true
					adSeen = true;
					StartCoroutine(adPlayedLog("adcolony", string.Empty)); // adplayed log
					adViewed = false;
				} else {
					if(debugMessages){Debug.Log("VAD"+"*"+"AdColony"+"*********************************** ad go on");} // Start a new ad
					internalShowAd();
				}
			}
		}
	}
		
	void AdColonyOnVideoStarted() {
		if (debugMessages){Debug.Log("VAD"+"*"+"AdColony"+"************************* An AdColony video is starting to play.");}
		// Marking viewed here lets a resume settle the ad at once, without waiting for
		// delayFrames.
		adViewed = true;
	}

	void AdColonyOnVideoFinished(bool success) {
		if (debugMessages){Debug.Log("VAD"+"*"+"AdColony"+"************************* AdColonyOnVideoFinished "+success);}
		// Clearing the countdown and backFromPause before settling stops Update or
		// OnApplicationPause from settling the same ad a second time.
		adViewed = true;
		delayFrames = 0;
		backFromPause = false;
		internalShowAd();
	}

	void AdColonyOnV4VCResult(bool success, string name, int amount) {
		if (debugMessages){Debug.Log("VAD"+"*"+"AdColony"+"************************* AAdColonyOnV4VCResult");}
		// A reward result also counts the ad as viewed.
		adViewed = true;
	}

	/// <summary>
	/// Unlike AdColony, the settle always counts as seen and does not read adViewed.
	/// </summary>
	void VunglePlayVideo(){
		if (VungleActive && !adSeen && KCNetwork.KCOnline()){
			if (!adStarted){ // 0
				adStarted = true;
				delayFrames = 3;
				Vungle.playAd (false, string.Empty);
				if(debugMessages){Debug.Log("VAD"+"*"+"Vungle"+"*********************************** started");} // Setting delayframes to 3
			} else { // 1
				adStarted = false;
				actualAd++;
				if (debugMessages){Debug.Log("VAD"+"*"+"Vungle"+"*********************************** adseen");} // Setting adseen to true
				adSeen = true;
				StartCoroutine(adPlayedLog("vungle", string.Empty)); // adplayed log
				adViewed = false;
			}
		}
	}
		
	public void vungleAdEnded() {
		if (debugMessages){Debug.Log("VAD"+"*"+"Vungle"+"*********************************** vungleAdEnded");}
		// Settles directly; clearing backFromPause and delayFrames stops Update from settling
		// again.
		adViewed = true;
		delayFrames = 0;
		backFromPause = false;
		internalShowAd();
	}
		
	/// <summary>
	/// Unity Ads shows with no placement, and the result callback only logs. adViewed comes only
	/// from UnityAdsVideoStarted or UnityAdsVideoCompleted, so without them the settle moves to the
	/// next entry.
	/// </summary>
	void ApplifierPlayVideo(){
		if (ApplifierActive && !adSeen && KCNetwork.KCOnline()){
			if (!adStarted){ // 0
				adStarted = true;
				delayFrames = 3;
				Advertisement.Show (null, new ShowOptions {
					pause = false,
					resultCallback = result => {
						if(debugMessages){Debug.Log("VAD"+"*"+"Unity Ads Applifier"+"***********************************"+result.ToString());}
					}
				});
				if(debugMessages){Debug.Log("VAD"+"*"+"Unity Ads Applifier"+"*********************************** started");}
			} else { // 1
				adStarted = false;
				actualAd++;
				if(adViewed){ // continue as video seen
					if(debugMessages){Debug.Log("VAD"+"*"+"Unity Ads Applifier"+"*********************************** adseen");}
					adSeen = true;
					adViewed = false;
					StartCoroutine(adPlayedLog("applifier", string.Empty)); // adplayed log
				} else {
					if(debugMessages){Debug.Log("VAD"+"*"+"Unity Ads Applifier"+"*********************************** ad go on");} // Start a new ad
					internalShowAd();
				}
			}
		}
	}
		
	public void UnityAdsVideoStarted(string rewardItemKey, bool skipped) { // for future usage - keys
		if(debugMessages){Debug.Log("VAD"+"*"+"Unity Ads Applifier"+"*********************************** video started");}
		adViewed = true;
	}
		
	public void UnityAdsVideoCompleted(string rewardItemKey, bool skipped) { // for future usage - keys
		if(debugMessages){Debug.Log("VAD"+"*"+"Unity Ads Applifier"+"*********************************** video completed");}
		// Like the AdColony finish callback, this marks the ad viewed and settles it at once.
		adViewed = true;
		delayFrames = 0;
		backFromPause = false;
		internalShowAd();
	}
	
	//AdMob
	public void AdmobInterstitial(){
		// This guard has no online check, so a settle after connectivity is lost still counts. The
		// settle always counts as seen and requests a new load for the next request.
		if (AdmobActive && !adSeen){
			if (!adStarted){ // 0
				adStarted = true;
				delayFrames = 3;
				adMobInterstitial.Show();
				if(debugMessages){Debug.Log("VAD"+"*"+"Admob"+"*********************************** started");} // Setting delayframes to 3
			} else { // 1
				adStarted = false;
				actualAd++;
				adMobInterstitial.LoadAd(new AdRequest.Builder().Build());
				if(debugMessages){Debug.Log("VAD"+"*"+"Admob"+"*********************************** adseen");} // Setting adseen to true
				adSeen = true;
				adViewed = false;
				StartCoroutine(adPlayedLog("admob", string.Empty)); // adplayed log
			}
		}
	}

	public void CreateAndLoadInterstitial() {
		// The handlers must be attached before LoadAd so the load events are not missed. Only
		// HandleInterstitialClosed affects ad flow; the other handlers only log.
		adMobInterstitial = new InterstitialAd(adMobPublisherId);
		adMobInterstitial.AdLoaded += HandleInterstitialLoaded;
		adMobInterstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		adMobInterstitial.AdOpened += HandleInterstitialOpened;
		adMobInterstitial.AdClosing += HandleInterstitialClosing;
		adMobInterstitial.AdClosed += HandleInterstitialClosed;
		adMobInterstitial.AdLeftApplication += HandleInterstitialLeftApplication;
		adMobInterstitial.LoadAd(new AdRequest.Builder().Build());
	}

	private AdRequest createAdRequest() {
		return new AdRequest.Builder()
			.AddTestDevice("SIMULATOR")             // Simulator.
				.AddTestDevice("0123456789ABCDEF0123456789ABCDEF")  // My test device.
				.AddKeyword("game")
				.SetGender(Gender.Male)
				.SetBirthday(new DateTime(1985, 1, 1))
				.TagForChildDirectedTreatment(false)
				.AddExtra("color_bg", "9B30FF")
				.Build();
	}

	public void HandleInterstitialLoaded(object sender, System.EventArgs args) {
		if(debugMessages){Debug.Log("HandleInterstitialLoaded event received.");}
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		if(debugMessages){Debug.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);}
	}

	public void HandleInterstitialOpened(object sender, System.EventArgs args) {
		if(debugMessages){Debug.Log("HandleInterstitialOpened event received");}
	}

	void HandleInterstitialClosing(object sender, System.EventArgs args) {
		if(debugMessages){Debug.Log("HandleInterstitialClosing event received");}
	}

	public void HandleInterstitialClosed(object sender, System.EventArgs args) {
		if(debugMessages){Debug.Log("HandleInterstitialClosed event received");}
		// Closing the AdMob interstitial settles it through internalShowAd, after clearing the
		// resume state so Update does not settle it again.
		delayFrames = 0;
		backFromPause = false;
		internalShowAd();
	}

	public void HandleInterstitialLeftApplication(object sender, System.EventArgs args) {
		if(debugMessages){Debug.Log("HandleInterstitialLeftApplication event received");}
	}
	
	//iAd - iOS
	public void iAdInterstitial(){
		if(debugMessages){Debug.Log("VAD"+"*"+"iAd"+"*********************************** ENTERED iADInterstitial");}
		if (iAdActiveIOS && !adSeen){
			if (!adStarted){ // 0
				adStarted = true;
				delayFrames = 3;
				if(debugMessages){Debug.Log("VAD"+"*"+"iAd"+"*********************************** started");} // Setting delayframes to 3
			} else { // 1
				// Settling clears iAdInterstitialReady, so the next iad entry waits for
				// interstitialAdLoaded or AdBinding again.
				adStarted = false;
				actualAd++;
				iAdInterstitialReady = false;
				
				if(debugMessages){Debug.Log("VAD"+"*"+"iAd"+"*********************************** adseen");} // Setting adseen to true
				adSeen = true;
				adViewed = false;
				StartCoroutine(adPlayedLog("iAd", string.Empty)); // adplayed log
			}
		}
	}

	public void interstitalAdFailed(string message){
		if(debugMessages){Debug.Log("VAD"+"*"+"iAd"+"*********************************** error: "+ message);}
	}

	public void adViewDidChange(bool result) { 
		if(debugMessages){Debug.Log("VAD"+"*"+"iAd"+"*********************************** adViewDidChange = "+result);}
		// Only a true result settles the running iAd ad; false is just logged.
		if (result == true) { 
			if(debugMessages){Debug.Log("VAD"+"*"+"iAd"+"*********************************** adViewDidChange inside true!");}
			delayFrames = 0;
			backFromPause = false;
			internalShowAd(); 
		}
	}

	public void interstitialAdLoaded() { 
		// Lets the iad case in internalShowAd treat the interstitial as available.
		iAdInterstitialReady = true;
	}


}
