/*
 * Shows a full-screen ad image from an ad server before the next level loads or before the app
 * quits, on Android and in the editor. Awake checks whether the persistent global-variables object
 * already exists. If it does not, this is the first pass ("pread"); if it does, this is a later
 * pass ("postad"). Awake then picks the matching URLs and builds the query. Start adds
 * advertising-ID and orientation parameters and stores the query on that shared object;
 * GetAndroidPreAd reads it back and posts it. Until an image arrives, OnGUI spins a loading image.
 * Tapping the ad, Escape and getRedirect all end in myloadLevel for a pread or QuitWait for a
 * postad.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

public class CallJavaBridge : MonoBehaviour
{
	private string myProdName;
	private string prePostAd;
	/// <summary>
	/// Awake replaces the six question marks with the lower-cased, letters-only app name, so an app
	/// named "My Game 2" requests from a host starting with "mygame.".
	/// </summary>
	private string myPreADUrl = "http://??????.android.adserver.example/android/ad/pread/pread.pl";
	private string myRedirectURL = "http://??????.android.adserver.example/android/ad/pread/redirect.pl";

	/// <summary>
	/// Awake copies these over the two pread URLs when the global object already exists; both
	/// redirect URLs point to the same script path.
	/// </summary>
	private string myPostADUrl = "http://??????.android.adserver.example/android/ad/postad/postad.pl";
	private string myPostRedirectURL = "http://??????.android.adserver.example/android/ad/pread/redirect.pl";

	private string myPictureName;

	/// <summary>
	/// Fit scale shared by both OnGUI branches: the smaller of the screen-to-image height and width
	/// ratios, so the scaled image fits inside the screen.
	/// </summary>
	private float   myProportion = 1.0F ;

	public GameObject GlobalVariables;
	private Texture2D preAdImage;

	public Texture2D loadingImage;
	public string URLpage = "http://www.adsvendor.example";
	public string  myAppName;
	public string  myAppVersion;
	private string requestedAdType;
	public string myBundleIdentifierAndroid;
	public string  myBundleVersion;
	public int myBundleVersionCode;
	private float calculatePosition;
	private float rotAngle;
	private float savedTime;
	public int nextLevel;
	private string myQuery = string.Empty;
	private WWWForm form;
	public bool premiumApp = false;
	/// <summary>
	/// Set by the first QuitWait call so that later calls do nothing.
	/// </summary>
	private bool dieApp = false;
	private bool StopShowingPread = false;
	private bool preadAlreadyShown = false;
	/// <summary>
	/// Lets only the first getRedirect call through; OnApplicationPause clears it when the app
	/// resumes.
	/// </summary>
	private bool redirectRequested = false;
	public bool useOptimizer = true;
	
	/// <summary>
	/// Counts OnGUI calls made since the ad image arrived; the ad is drawn only after more than
	/// ten.
	/// </summary>
	private int waitFrames = 0;

	/// <summary>
	/// Native functions that return pointers to ANSI strings, read with Marshal.PtrToStringAnsi;
	/// they are only called on Android.
	/// </summary>
	[DllImport("javabridge", EntryPoint="getOwnApps")]
	private static extern System.IntPtr getOwnApps();
	[DllImport ("javabridge")]
	private static extern System.IntPtr getUserParams();

	void Awake() {

		// On any other platform the component switches itself off and does nothing further.
		if (Application.platform != RuntimePlatform.Android
		 && Application.platform != RuntimePlatform.WindowsEditor
		 && Application.platform != RuntimePlatform.OSXEditor) {
			this.enabled = false;
			return ;
		}
		
			
		// FindObjectsOfType includes this instance, so a count of two or more means another copy
		// already exists, and this one is removed.
		Object[] instances = FindObjectsOfType(GetType());
		if (instances.Length >= 2) {
			Destroy(gameObject);
			this.enabled = false;
			return ;
		}
	
		form = new WWWForm();

		// Only an empty string triggers the default and warning; a filled inspector value is kept
		// as is.
		if(myBundleIdentifierAndroid == string.Empty)
		{
			Debug.LogWarning("NO myBundleIdentifierAndroid in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			if(myBundleIdentifierAndroid == string.Empty)
			{
				myBundleIdentifierAndroid = "com.elbera.preadplugintest";
			}
		}

		if(myAppVersion == string.Empty)
		{
			Debug.LogWarning("NO myAppVersion in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			myAppVersion ="1.0";
		}
		if(myBundleVersion == string.Empty)
		{
			Debug.LogWarning("NO myBundleVersion in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			if(myBundleVersion == string.Empty)
			{
				myBundleVersion = "1.0";
			}
		}
		if(myBundleVersionCode == 0)
		{
			Debug.LogWarning("NO myBundleVersionCode in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			if(myBundleVersionCode == 0)
			{
				myBundleVersionCode = 0;
			}
		}
		if(myAppName == string.Empty)
		{
			Debug.LogWarning("NO myAppName in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			if(myAppName == string.Empty)
			{
				myAppName = "Test";
			}
		}
		
		
		// The global object is created and kept across scene loads only when it is missing. Its
		// absence therefore marks the first ad (pread), and finding it on a later load marks the
		// exit ad (postad).
		GameObject globalObject = GameObject.Find("_KC Global Variable - do not destroy");
		if(!globalObject)
		{
			globalObject = Instantiate(GlobalVariables);
			globalObject.name = "_KC Global Variable - do not destroy";
			
			DontDestroyOnLoad(globalObject);
			prePostAd = "pread";
			GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_postpread = "pread";
		} else
		{
			prePostAd = "postad";
			GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_postpread = "postad";
		}
		
		if (prePostAd == "postad")
		{
			// From here on, myPreADUrl and myRedirectURL hold the URLs actually used in either
			// mode.
			myPreADUrl = myPostADUrl;
			myRedirectURL = myPostRedirectURL;
		}
	
	
		if (premiumApp == true)
		{
			GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp = true;
		}
		
		
		// Lower-cases the name and strips everything except a to z: "My Game 2" becomes "mygame".
		// The result fills both URLs and is stored globally.
		myAppName = myAppName.ToLower();
		myAppName = Regex.Replace(myAppName,"[^a-z]+","");
		myPreADUrl = myPreADUrl.Replace("??????",myAppName);
		myRedirectURL = myRedirectURL.Replace("??????",myAppName);
		GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name = myAppName;
		
		string ownApps = string.Empty;
		string userParams = string.Empty;
		// The Java helper and native strings are used only on Android. Elsewhere ownApps and
		// userParams stay empty, so the query ends in a bare "&".
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass _javaClass = new AndroidJavaClass("com.elbera.marketing.GooglePlayServices");
			_javaClass.CallStatic("run");
			
			ownApps = Marshal.PtrToStringAnsi(getOwnApps());
			
			userParams = Marshal.PtrToStringAnsi(getUserParams());
		}
			userParams = "&"  + userParams;
			
			// Pairs are joined as key=value with "&" and no encoding; app_ver carries the bundle
			// identifier.
			myQuery = "own_apps=" + ownApps + "&app_ver=" + myBundleIdentifierAndroid + "&app_name=" + myAppName + userParams;
	
		GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id = myBundleIdentifierAndroid;

		// Hides the scene's loading indicator while the ad is pending; myloadLevel turns it back
		// on.
		if(GameObject.Find("Loading Indicator")) {
			GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().enabled = false;
		}
	}

	// Use this for initialization
	void Start () {
	
		// A screen wider than tall requests a landscape ad ("l"); otherwise it requests portrait
		// ("p"). This is sent as r_adtype.
		if (Screen.width > Screen.height)
		{
			requestedAdType = "l";
		} else
		{
			requestedAdType = "p";
		}
		
		
	string gps_id = string.Empty;
	bool gps_limit = false;
	// Outside Android, the advertising ID stays empty and the limit-tracking flag stays false.
	if (Application.platform == RuntimePlatform.Android)
	{
	AndroidJavaClass _javaClass = new AndroidJavaClass("com.elbera.marketing.GooglePlayServices");
	gps_id = _javaClass.CallStatic<string>("getAdId");
	gps_limit = _javaClass.CallStatic<bool>("getAdLimitTracking");	
	}
	
	if (gps_limit == true)
	{
		myQuery = "gps_adlt=true&" + myQuery;
	} else
	{
		myQuery = "gps_adlt=false&" + myQuery;
	}
	// Both values are prepended, so the query begins
	// "gps_adid=<id>&gps_adlt=<true|false>&own_apps=...".
	myQuery = "gps_adid=" + gps_id + "&" + myQuery;
	
	GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_google_ad_id = gps_id;
	GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_google_ad_limit = gps_limit;		


  		// When an About object exists, its alltogether string is appended as further parameters.
  		if(GameObject.Find("About")) {
  			myQuery = myQuery + "&" + GameObject.Find("About").GetComponent<About>().alltogether;
	  }


		myQuery = myQuery + "&r_adtype=" + requestedAdType;
	
	// GetAndroidPreAd reads the query back from the global object, not from myQuery.
	GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query = myQuery ;
		
		PlayerPrefs.SetInt("HomeButtonPressedInGame",0);
		StartCoroutine(GetAndroidPreAd());
		
		
	}
		
			
	/// <summary>
	/// Posts the stored query as form fields and waits for an image. On success it keeps the image
	/// and its filename for OnGUI; on error it moves straight on to the level or to quitting. A
	/// premium app skips the request entirely.
	/// </summary>
	IEnumerator GetAndroidPreAd()
	{
		string postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
		
		if (premiumApp == true)
		{
			if (prePostAd == "postad") {
				StartCoroutine(QuitWait());
			} else {
			myloadLevel();
			}
			yield return true;
		} else
		{
		// Each "&" piece is split at "="; pieces with an empty name, such as the trailing one
		// outside Android, are skipped.
		string[] postArray = postQuery.Split("&"[0]);
		foreach (string parameter in postArray)
		{
			string[] parameterSplit = parameter.Split("="[0]);
			if (parameterSplit[0] != string.Empty) 
			{
				form.AddField(parameterSplit[0],parameterSplit[1]);
			}
		}
		// pl=y is added here, and getRedirect adds it again to the same form.
		form.AddField("pl","y");
		
		if (premiumApp == false)
		{
														

			QualatraWeb.KCWeb myWeb = QualatraWeb.KCWeb.Instance;
			myWeb.retrieveImage(myPreADUrl,form,2,7);
		
			// The coroutine yields one frame at a time until status turns true; only then are
			// error, filename and imageResult read.
			while(!myWeb.status) {
		    	yield return null;
			}
		
			if (myWeb.error == null) 
			{
				myPictureName = myWeb.filename;
				preAdImage = myWeb.imageResult;
				// In pread mode with the optimizer on, the next level is passed to
				// OptimizeScreen.LoadLevel as soon as the image arrives.
				if (useOptimizer == true && prePostAd == "pread") 
				{
					GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().LoadLevel(nextLevel);
				}
			} else
			{
				if (prePostAd == "postad") {
					StartCoroutine(QuitWait());
				} else {
					myloadLevel();
				}
			}
			// The web instance is released after each request; getRedirect fetches a fresh one.
			myWeb.destroyInstance();
		} else
		{
			if (prePostAd == "postad") {
				StartCoroutine(QuitWait());
			} else {
				myloadLevel();
			}
		}
	}}
	
	void OnGUI()
	{
		GUI.depth = 0;
		

if (preAdImage)
{
	waitFrames = waitFrames +1;
}
		
		// The ad appears once frame time is smooth (smoothDeltaTime under 0.1 s) and more than ten
		// frames have passed. After that, preadAlreadyShown keeps it up even if frame time rises.
		if (preAdImage && (Time.smoothDeltaTime < 0.1 && waitFrames > 10 || preadAlreadyShown == true))
		{
			preadAlreadyShown = true;
		savedTime = 0;
		// myloadLevel sets StopShowingPread when the global optimizeAppSlow flag is true; from
		// then on nothing is drawn.
		if (StopShowingPread == false)
		{
		if (Screen.width > Screen.height)
		{
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),preAdImage,ScaleMode.StretchToFill,false);
			// Zero alpha makes the buttons drawn next invisible, leaving only the ad texture
			// visible. The top half opens the redirect and the bottom half skips.
			GUI.color = new Color(1.0F,1.0F,1.0F,0.0F);
			if (GUI.Button(new Rect(0,0,Screen.width,Screen.height/2), "1 Button")) 
			{
				StartCoroutine (getRedirect(myRedirectURL,myPictureName));
			}
			if (GUI.Button(new Rect(0,Screen.height/2,Screen.width,Screen.height/2), "1 Button")) 
			{
				if (prePostAd == "postad") {
					StartCoroutine(QuitWait());
				} else {
					myloadLevel();
				}
			}
		} else
		{
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),preAdImage,ScaleMode.StretchToFill,false);
			
			// The portrait split uses a fixed image row. Example: a 1080x1920 screen with a
			// 540x960 image gives ratios 2 and 2, so the scale is 2. calculatePosition is then 960
			// - 480*2 = 0, and the click-through zone ends at 415*2 = 830.
			float myProportionHeight = ((float)Screen.height / preAdImage.height);
			float myProportionWidth = ((float)Screen.width / preAdImage.width);
			if (myProportionHeight < myProportionWidth)
			{
				myProportion = myProportionHeight;
			} else
			{
				myProportion = myProportionWidth;
			}
			
			calculatePosition = Screen.height / 2 - preAdImage.height / 2 * myProportion ;
			GUI.color = new Color(1.0F,1.0F,1.0F,0.0F);
			if (GUI.Button(new Rect(0,0,Screen.width,calculatePosition + 415 * myProportion ), "1 Button")) 
			{
				StartCoroutine (getRedirect(myRedirectURL,myPictureName));
			}
			if (GUI.Button(new Rect(0,calculatePosition + 416 * myProportion ,Screen.width,Screen.height), "2 Button")) 
			{
				if (prePostAd == "postad") {
					StartCoroutine(QuitWait());
				} else {
					myloadLevel();
				}
			}
		}}
		} else
		{
		// The loading image is fitted the same way and then drawn at one fifth of that size,
		// centred.
		float myProportionHeight = ((float)Screen.height / loadingImage.height);
		float myProportionWidth = ((float)Screen.width / loadingImage.width);
		if (myProportionHeight < myProportionWidth)
		{
			myProportion = myProportionHeight;
		} else
		{
			myProportion = myProportionWidth;
		}

		Matrix4x4 matrixBackup = GUI.matrix;
		// Every 0.1 s of real time the angle advances 30 degrees and wraps to 0 at 360, so one
		// turn takes twelve steps.
		if (savedTime < Time.realtimeSinceStartup)
		{
			rotAngle = rotAngle + 30.0F;
			if(rotAngle >= 360.0F)
			{
				rotAngle = 0.0F;
			}
			savedTime = Time.realtimeSinceStartup + 0.1F;
		}
		Vector2 pivot = new Vector2(Screen.width/2, Screen.height/2);
		GUIUtility.RotateAroundPivot(rotAngle, pivot);

		GUI.DrawTexture(new Rect(Screen.width/2F - ((float)loadingImage.width/2 * myProportion)/5,Screen.height/2F - ((float)loadingImage.height/2 * myProportion)/5,(loadingImage.width * myProportion)/5,(loadingImage.height  * myProportion)/5),loadingImage,ScaleMode.StretchToFill,true);
		
		// RotateAroundPivot altered GUI.matrix; restoring the backup keeps later GUI drawing
		// unrotated.
		GUI.matrix = matrixBackup;
		}
	}
		
	/// <summary>
	/// Sends the ad picture's filename, minus "_landscape", to the redirect script and opens the
	/// text it returns as a URL. For example, "ad7_landscape.png" is sent as "ad7.png". Afterwards
	/// it loads the level or quits, whether or not the request succeeded.
	/// </summary>
	IEnumerator getRedirect(string url,string query)
	{
		if (redirectRequested == true)
		{
			yield break;
		}
		redirectRequested = true;
		query = query.Replace("_landscape","");
		
		url = url + "?" + query;

		QualatraWeb.KCWeb myWeb = QualatraWeb.KCWeb.Instance;
		
		form.AddField("pl","y");
		myWeb.retrieveText(url,form,2,7);
		
		while(!myWeb.status) {
	    yield return null;
		}
		
		if (myWeb.error == null) 
		{
			string myNewURL = myWeb.textResult;
			Application.OpenURL(myNewURL.ToString().Replace("/?","?"));
		}
		myWeb.destroyInstance();
		
		if (prePostAd == "postad") {
			StartCoroutine(QuitWait());
		} else {
			myloadLevel();
		}
	}
	
	/// <summary>
	/// Escape, which is the Android back key, skips the ad at any time, even while it is still
	/// loading.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyUp (KeyCode.Escape))
		{
			if (prePostAd == "postad") {
				StartCoroutine(QuitWait());
			} else {
				myloadLevel();
			}
		}

	}

	/// <summary>
	/// On resume, the mode returns to pread and redirects are allowed again, so a later skip loads
	/// the level instead of quitting.
	/// </summary>
	void OnApplicationPause(bool isPaused) {
		if (isPaused == false) {
			prePostAd = "pread";
			redirectRequested = false;
		}
    }

	/// <summary>
	/// The one-frame yield lets the current frame finish before Application.Quit runs.
	/// </summary>
	IEnumerator QuitWait() {
		if (dieApp == false)
		{
			dieApp = true;
			yield return null;
			Application.Quit();
		}
	}
	
	void OnApplicationQuit() {

	}
		
		/// <summary>
		/// Turns the loading indicator back on and loads nextLevel. With the optimizer on, it goes
		/// through OptimizeScreen; otherwise it uses LoadLevelAsync only when no load is already
		/// running, so repeated taps start one load.
		/// </summary>
		void myloadLevel()
		{
			if(GameObject.Find("Loading Indicator")) {
				GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().enabled = true;
			}

			if (useOptimizer)
			{
				if (GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow == true)
				{
					StopShowingPread = true;
				}
				GameObject.Find("Optimize Screen Resolution").GetComponent<OptimizeScreen>().LoadLevelAndOptimize(nextLevel);
			} else
			{
				if (GameObject.Find("_KC Global Variable - do not destroy")) {
					GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow = false;
				}
				if (Application.isLoadingLevel == false)
				{
					Application.LoadLevelAsync(nextLevel);
				}
			}
		}
}
