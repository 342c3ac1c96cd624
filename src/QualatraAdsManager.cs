/*
 * Rotates banner ad providers on a persistent object. Awake destroys its own GameObject when
 * another instance exists, and caches the adapter components found on named children. Start runs
 * StartLater only if the global-variables object is present; StartLater waits until that object
 * has an app name, copies the premium flag, query and name, and starts GetMyAdsPriorityList. That
 * coroutine downloads a provider code list, or falls back to a per-platform default, waits until
 * the loaded level is not excluded, and shows the first code through checkAds. Update then polls
 * the active adapter each frame: it steps down the list while ads fail, reloads the list at its
 * end or after secondsToWaitCheck, and shows the house ad when offline.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

using QualatraWeb;

public class QualatraAdsManager : MonoBehaviour
{
	[Space(20)]
	public bool debug = false;
	public bool printDebugLog = false;
	public bool printDebugStreamer = false;
	public bool testNoNetwork = false;
	public bool showTestGUIButtons;
	public GameObject GlobalVariables;
	private float waitTimeToChangeAd;
	private string myProdName;
	private string myAppNativeInfos;
	private string postQuery;
	private bool premiumApp = false;

	private bool listReceived;//Bool to check if the Ad Priority list is downloaded

	public string[] priorityAdsProviderNameArray;
	public int[] priorityAdsProviderCodeArray;
	/// <summary>
	/// Fallback provider codes per platform. The codes are 1-based because checkAds subtracts one,
	/// so code 1 selects case 0, the adMobBannerAndroidScript branch.
	/// </summary>
	private int[] priorityAdsProviderCodeArrayAndroid = { 1, 2, 3, 4, 5, 6 };
	private int[] priorityAdsProviderCodeArrayIOS = { 4, 1, 2, 3, 5, 6 };
	private int[] priorityAdsProviderCodeArrayWP8 = { 6, 1, 2, 4, 5, 3 };

	/// <summary>
	/// Index in localAdsPriorityList of the provider being tried; each list load sets it back to 0
	/// and Update advances it.
	/// </summary>
	private int actualPriorityBannerPosition = 0;

	[Space(20)]
	public float secondsToWaitCheck = 60; // Number of Seconds between every checks on the priority list
	private string myCheckUrl = "http://??????.android.adserver.example/android/ad/pread/unity_ad.pl";
	private string myAppName = string.Empty;
	#region Active Banner bool vars
	[Space(20)]
	public bool activateWindowsAds=true;
	public bool activateAdmob=true;
	public bool activateIAd=true;
	public bool activateQualatra=true;
	public bool activateHouseAd=true;
	#endregion Active Banner bool vars
	#region Different scripts of the banners
	private AdAdapter iAdBannerScript;
	private QualatraAdMobAndroidIOSAdapter adMobBannerAndroidScript;
	private QualatraAdMobAndroidIOSAdapter adMobBannerIOSScript;
	private QualatraBanner QualatraBannerScript;
	private QualatraHouseAd QualatraHouseAdScript;
	private QualatraWindowsPhoneAdapter MicrosoftBannerScript;
	#endregion Different scripts of the banners
	private string myAppVersion;
	private string myBundleIdentifierAndroid;
	private string myBundleIdentifierIphone;
	private string myBundleIdentifierWP;
	private string myBundleVersion;
	private int myBundleVersionCode;
	private string myAdsPriorityList = string.Empty;
	private int activeBanner = 0;
	private bool showHouseAdBanner;
	[HideInInspector]
	public bool forceDontShowBannerInPlayVideoModus = false;
	[Space(20)]
	public System.Collections.Generic.List<int> dontShowBannerOnLevel;
	/// <summary>
	/// Put in because the adapter was asking too fast if an ad is available
	/// </summary>
	private float giveTheAdSomeTime = 0;

	private int waitFramesBeforeActivating = 10; //Just wait a few frames before activating the ad stuff. 

	private System.Collections.Generic.List<int> localAdsPriorityList;

	private void Awake ()
	{
		Object[] objs = FindObjectsOfType (GetType ()); //Just in case I destroy this object. 
		if (objs.Length >= 2)
		{
			Destroy (gameObject);
		}

		// Each of these child names must exist under this object, because FindChild returns null
		// for a missing child and the chained GetComponent call then throws.
		MicrosoftBannerScript = transform.FindChild ("WindowsBanner WP").GetComponent< QualatraWindowsPhoneAdapter > ();
		QualatraBannerScript = transform.FindChild ("QualatraBanner").GetComponent< QualatraBanner > ();
		QualatraHouseAdScript = transform.FindChild ("QualatraHouseAd").GetComponent< QualatraHouseAd > ();
		iAdBannerScript = transform.FindChild ("iAd Banner iOS").GetComponent< AdAdapter > ();
		adMobBannerAndroidScript = transform.FindChild ("AdMobBanner Android IOS").GetComponent< QualatraAdMobAndroidIOSAdapter > ();
		// Both platforms share the one adapter component.
		adMobBannerIOSScript = adMobBannerAndroidScript;
	}

	private bool readyToShowAds;


	private IEnumerator StartLater ()
	{
		// The frame wait applies only while scene index 0 is loaded; on any other scene the loop
		// ends at once.
		for (int i = waitFramesBeforeActivating; i > 0 && Application.loadedLevel == 0; i--)
		{
			yield return new WaitForEndOfFrame ();
		}

		//Wait for the global Variable to be initialized
		for (int i = 0; GameObject.Find ("_KC Global Variable - do not destroy") == null; i--)
		{
			yield return new WaitForEndOfFrame ();
		}
		// The app name must be non-empty because GetMyAdsPriorityList builds the request URL from
		// it.
		for (int i = 0; GameObject.Find ("_KC Global Variable - do not destroy").GetComponent< GlobalVariables > ().global_app_name == string.Empty; i--)
		{
			yield return new WaitForEndOfFrame ();
		}
		premiumApp = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent< GlobalVariables > ().premiumApp;
		postQuery = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent< GlobalVariables > ().global_app_query;
		myAppName = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent< GlobalVariables > ().global_app_name;

		StartCoroutine (GetMyAdsPriorityList ());
	}

	private void Start ()
	{
		DontDestroyOnLoad (gameObject);

		GameObject globalVars = GameObject.Find ("_KC Global Variable - do not destroy");
		// When the global object is absent here, no list is loaded until activateAds is called.
		if (globalVars)
		{
			StartCoroutine (StartLater ());
		}
	}

	private IEnumerator GetMyAdsPriorityList ()
	{
		debugger ("GetMyAdsPriorityList - 1 started the priority list download");
		readyToShowAds = false;
		// Downloads only when listReceived is false. Update's end-of-list path leaves it true, so
		// that path re-parses the stored reply instead of downloading again.
		if (listReceived == false)
		{
			// Example: "My App 2" becomes "myapp". The marker is replaced in myCheckUrl itself, so
			// later calls keep the first name.
			myAppName = myAppName.ToLower ();
			myAppName = Regex.Replace (myAppName, "[^a-z]+", string.Empty);
			myCheckUrl = myCheckUrl.Replace ("??????", myAppName);


			WWWForm form = new WWWForm ();
			// A query such as "a=1&b=2" becomes form fields a=1 and b=2. Empty keys are skipped,
			// for example from a trailing '&'.
			string[] postArray = postQuery.Split ('&');
			foreach (string parameter in postArray)
			{
				string[] parameterSplit = parameter.Split ('=');
				if (parameterSplit [0] != string.Empty)
				{
					form.AddField (parameterSplit [0], parameterSplit [1]);
				}
			}
			listReceived = false;

			debugger ("GetMyAdsPriorityList - 2 myCheckUrl ===> " + myCheckUrl);
			KCWeb myWeb = KCWeb.Instance;
			myWeb.retrieveText (myCheckUrl, form, 5f, 15f, true);
			// Polls once per frame until the request reports finished.
			while (!myWeb.status)
			{
				yield return null;
			}
			if (myWeb.error == null)
			{
				debugger ("GetMyAdsPriorityList - 3 APPLIST==>> " + myWeb.textResult);
				myAdsPriorityList = myWeb.textResult;
				listReceived = true;
			} else
			{
				debugger ("GetMyAdsPriorityList - 4 xxxxxxxxxxxxxx Connection Problem! Load Level => " + myWeb.error);
				listReceived = false;
			}
			myWeb.destroyInstance ();
		}
		localAdsPriorityList = new System.Collections.Generic.List<int> ();
		int ii = 0;
		if (listReceived == true)
		{
			// The reply uses the query format. Only the values are kept, in reply order, so
			// "x=1&y=4" gives the list [1, 4].
			string[] tempArray = myAdsPriorityList.Split ('&');
			foreach (string parameter in tempArray)
			{
				string[] parameterSplit = parameter.Split ('=');
				if (parameterSplit [0] != string.Empty)
				{
					localAdsPriorityList.Add (System.Convert.ToInt32 (parameterSplit [1]));
				}
				ii++;
			}
			if (localAdsPriorityList.Count == 0)
			{
				listReceived = false;
			}
		}
		// An empty or failed reply lands here. On other platforms, such as the editor, the
		// inspector value of priorityAdsProviderCodeArray is used.
		if (listReceived == false)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				priorityAdsProviderCodeArray = priorityAdsProviderCodeArrayAndroid;
			} else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				priorityAdsProviderCodeArray = priorityAdsProviderCodeArrayIOS;
			} else if (Application.platform == RuntimePlatform.WP8Player)
			{
				priorityAdsProviderCodeArray = priorityAdsProviderCodeArrayWP8;
			}
			localAdsPriorityList.AddRange (priorityAdsProviderCodeArray);
			listReceived = true; // The local ad provider file is not dowloaded but its been received localy
		}

		if (listReceived == true)
		{
			debugger ("GetMyAdsPriorityList - 5 Start to set the actual ad 0 - checkAds(localAdsPriorityList[0]) ==> " + localAdsPriorityList [0]);
			actualPriorityBannerPosition = 0;

			bool checkLevel = false;
			// Waits frame by frame, at least one frame, until the loaded level is not in
			// dontShowBannerOnLevel.
			while (checkLevel == false)
			{
				bool checkThisTime = true;
				foreach (int i in dontShowBannerOnLevel)
				{
					if (i == Application.loadedLevel)
					{
						checkThisTime = false;
					}
				}
				checkLevel = checkThisTime;
				yield return new WaitForEndOfFrame ();
			}
			debugger ("GetMyAdsPriorityList - 6 showing now ad - readyToShowAds: " + readyToShowAds + " checkAds(localAdsPriorityList[0]) ==> " + localAdsPriorityList [0]);
			this.checkAds (localAdsPriorityList [0]);
			waitTimeToChangeAd = Time.time + secondsToWaitCheck;
		}
		yield return true;
	}

	private void checkAds (int selectedAdsProvider)
	{
		readyToShowAds = false;
		// A code beyond the array length wraps to 0. With six entries, code 7 gives 6 > 5, so case
		// 0 runs. Code 0 gives -1, which matches no case, so activeBanner keeps its old value.
		selectedAdsProvider = selectedAdsProvider - 1;
		if (selectedAdsProvider > priorityAdsProviderCodeArray.Length - 1)
		{
			selectedAdsProvider = 0;
		}
		switch (selectedAdsProvider)
		{
		case 0:
			// Admob
			activeBanner = selectedAdsProvider;
			if (activateAdmob)
			{
				// Remove first all others
				QualatraBannerScript.RemoveAd ();
				QualatraHouseAdScript.RemoveAd ();
				// Show Admob
				adMobBannerAndroidScript.ShowAd ();
				debugger ("Start Admob Banner");
			}
			break;
		case 1:
			// Qualatra
			activeBanner = selectedAdsProvider;
			if (activateQualatra)
			{
				// Remove first all others
				QualatraHouseAdScript.RemoveAd ();
				adMobBannerAndroidScript.RemoveAd ();
				debugger ("Start Qualatra Banner");
				QualatraBannerScript.ShowAd ();
			}
			break;
		case 2:
			//INMOBI***************************************************************************
			debugger ("Start inmobi");
			activeBanner = selectedAdsProvider;
			break;
		case 3:
			//SMAATO***************************************************************************
			activeBanner = selectedAdsProvider;
			debugger ("Start smaato");
			break;
		case 4:
			activeBanner = selectedAdsProvider;
			// iAd
			if (activateIAd)
			{
				debugger ("Start iAd Banner");
			}
			break;
		case 5:
			activeBanner = selectedAdsProvider;
			// Windows Ad
			if (activateWindowsAds)
			{
				debugger ("Start Windows Banner");
			}
			break;
		}
		// Lets Update start polling the chosen provider.
		readyToShowAds = true;
	}

	/// <summary>
	/// Update stays idle until activateAds runs or another list load reaches checkAds.
	/// </summary>
	public void deactivateAds ()
	{
		removeAllAds ();
		readyToShowAds = false;
	}

	/// <summary>
	/// Clears the house-ad and grace state and listReceived, so the coroutine downloads a fresh
	/// list.
	/// </summary>
	public void activateAds ()
	{
		showHouseAdBanner = false;
		giveTheAdSomeTime = 0;
		waitTimeToChangeAd = Time.time + secondsToWaitCheck;
		listReceived = false;
		debugger ("Activate Ads again - Start to show new banner");
		StartCoroutine (GetMyAdsPriorityList ());
  
	}

	/// <summary>
	/// Only these three adapters are removed; the iAd and Windows adapters are not called here.
	/// </summary>
	private void removeAllAds ()
	{
		adMobBannerAndroidScript.RemoveAd ();
		QualatraHouseAdScript.RemoveAd ();
		QualatraBannerScript.RemoveAd ();
	}

	private void Update ()
	{
		if (readyToShowAds == true)
		{
			bool checkLevel = true;
			foreach (int i in dontShowBannerOnLevel)
			{
				if (i == Application.loadedLevel)
				{
					checkLevel = false;
				}
			}
			if (checkLevel == false)
			{
				// On an excluded level this runs every frame while readyToShowAds is true.
				removeAllAds ();
			} else
			{
				//HOUSEBANNER***************************************************************************
				if ((!KCNetwork.KCOnline () && showHouseAdBanner == false && premiumApp == false) || (testNoNetwork == true && showHouseAdBanner == false))
				{
					if (activateHouseAd == true)
					{
						//Check if house ad should be displayed. SHould not be displayed when the network is up.
						removeAllAds ();
						showHouseAdBanner = true;
						debugger ("NO NETWORK NOW SHOW HOUSEBANNER");
						QualatraHouseAdScript.ShowAd ();
					}
				}
                
				//Check if other banners are available. When a network/playstore is there and the network is down
				if (KCNetwork.KCOnline () == true && checkLevel == true && premiumApp == false && testNoNetwork == false)
				{
					string adCheckResult = string.Empty;
					if (checkLevel == true)
					{
						switch (activeBanner)
						{
						case 0:
							adCheckResult = adMobBannerAndroidScript.CheckAd ();
							break;
						case 1:
							adCheckResult = QualatraBannerScript.CheckAd ();
							break;
						case 2:
							break;
						case 3:
							break;
						case 4:
							adCheckResult = iAdBannerScript.CheckAd ();
							break;
						case 5:
                            
							adCheckResult = "OSnotSupported";
							break;
						}

						// Starts a 5 second grace period (real time) the first time a provider
						// reports no ad.
						if (adCheckResult == "adNotOK" && giveTheAdSomeTime == 0)
						{
							giveTheAdSomeTime = Time.realtimeSinceStartup + 5;
						}
						// Example: a first "adNotOK" at real time 100 sets the grace limit to 105,
						// and the provider is only abandoned after 105. "OSnotSupported", "error"
						// and an empty result advance at once.
						if ((adCheckResult == "adNotOK" && giveTheAdSomeTime < Time.realtimeSinceStartup) || adCheckResult == "OSnotSupported" || adCheckResult == "error" || adCheckResult == string.Empty)
						{
							giveTheAdSomeTime = 0;
							// After the last entry the list is reloaded, which restarts at index
							// 0.
							if (localAdsPriorityList != null && actualPriorityBannerPosition + 1 < localAdsPriorityList.Count)
							{
								waitTimeToChangeAd = Time.time + secondsToWaitCheck;
								debugger ("Update - Show the next banner - result: " + adCheckResult + " activeBanner: " + activeBanner + " - Time: " + Time.time);
								actualPriorityBannerPosition = actualPriorityBannerPosition + 1;
								checkAds (localAdsPriorityList [actualPriorityBannerPosition]);
							} else
							{
								debugger ("Update - Show FIRST banner - Time: " + Time.time);
								StartCoroutine (GetMyAdsPriorityList ());
							}
						}
					}
					// A working ad drops the house ad and clears the grace timer.
					if (adCheckResult == "adOK")
					{
						if (showHouseAdBanner == true || QualatraHouseAdScript.CheckAd () == "adOK")
						{
							QualatraHouseAdScript.RemoveAd ();
						}
						showHouseAdBanner = false;
						giveTheAdSomeTime = 0;
						//after a time a new proved it to the priorityslist
						if (Time.time > waitTimeToChangeAd)
						{
							waitTimeToChangeAd = Time.time + secondsToWaitCheck;
							listReceived = false;
							debugger ("Update - Start to show new banner. readyToShowAds= " + readyToShowAds + " - Time: " + Time.time);
							StartCoroutine (GetMyAdsPriorityList ());
						}
					}
				}
			}
		}
	}

	private void OnGUI ()
	{
		// A very low depth draws these buttons above other OnGUI output.
		GUI.depth = -1100000;

		// The test button toggles testNoNetwork, which drives the house-ad branch in Update.
		if (showTestGUIButtons)
		{
			if (testNoNetwork == true)
			{
				if (GUI.Button (new Rect (250, 261, 90, 60), "Network ON"))
				{
					testNoNetwork = false;
				}
			} else
			{
				if (GUI.Button (new Rect (250, 261, 90, 60), "Network OFF"))
				{
					testNoNetwork = true;
				}
			}
		}
	}
	/// <summary>
	/// Output needs debug plus at least one of the two print flags; each message gets the "KAM - "
	/// prefix.
	/// </summary>
	private void debugger (string value)
	{
		if (debug)
		{
			if (printDebugLog)
			{
				UnityEngine.Debug.Log ("KAM - " + value);
			}
			if (printDebugStreamer)
			{
				DebugStreamer.messages.Add ("KAM - " + value);
			}
		}
	}
}
