/*
 * Prepares ad settings on Windows Phone 8 and in the editor. It keeps a single instance and fills
 * empty inspector fields with defaults. It then creates or finds the persistent global-variables
 * object, which decides between first-run ("pread") and later ("postad") URLs. Finally it builds
 * the ad query from app and device details. Awake stores the finished query on the global object
 * directly.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class PostPreAdWindowsPhone : MonoBehaviour
{
	private string myProdName;
	private string prePostAd;
	/// <summary>
	/// Awake replaces the six question marks with the lower-cased, letters-only app name.
	/// </summary>
	private string myPreADUrl = "http://??????.wp.adserver.example/games/wp/ad/pread/pread.pl";
	private string myRedirectURL = "http://??????.wp.adserver.example/games/wp/ad/pread/redirect.pl";

	/// <summary>
	/// Awake uses these instead when the global object already exists, which marks a postad pass.
	/// </summary>
	private string myPostADUrl = "http://??????.wp.adserver.example/games/wp/ad/postad/postad.pl";
	private string myPostRedirectURL = "http://??????.wp.adserver.example/games/wp/ad/pread/redirect.pl";

	private string myPictureName;

	private float   myProportion = 1.0F ;

	public GameObject GlobalVariables;
	private Texture2D preAdImage;

	public Texture2D loadingImage;
	public string URLpage = "http://www.adsvendor.example";
	public string  myAppName;
	public string  myAppVersion;
	private string requestedAdType;
	public string myBundleIdentifier;
	public string  myBundleVersion;
	public int myBundleVersionCode;
	private float calculatePosition;
	private float rotAngle;
	private float savedTime;
	public int nextLevel;
	private string myQuery = string.Empty;
	private WWWForm form;
	public bool premiumApp = false;
	private bool dieApp = false;
	private bool StopShowingPread = false;
	private bool preadAlreadyShown = false;
	public bool useOptimizer = true;
	
	/// <summary>
	/// Counts frames after an ad image arrives.
	/// </summary>
	private int waitFrames = 0;
	
	[Space(20)]
	public bool ManifestRecordSetting = false;
	public bool manifestRequirements = false;
	[Multiline()]
	public string manifestData = string.Empty;
	
	[Multiline()]
	public string manifestLanguages = string.Empty;

	void Awake() {

		if (Application.platform != RuntimePlatform.WP8Player
		 && Application.platform != RuntimePlatform.WindowsEditor
		 && Application.platform != RuntimePlatform.OSXEditor) {
			this.enabled = false;
			return ;
		}
		
			
		// FindObjectsOfType includes this instance, so two or more means a copy already exists,
		// and this one is destroyed.
		Object[] instances = FindObjectsOfType(GetType());
		if (instances.Length >= 2) {
			Destroy(gameObject);
			return ;
		}
	
		form = new WWWForm();
		
		// Only an empty string triggers the default and warning.
		if(myBundleIdentifier == string.Empty)
		{
			Debug.LogWarning("NO myBundleIdentifier in CallJavaBridge.cs FOUND!!!! - Setting id to standard id.");
			if(myBundleIdentifier == string.Empty)
			{
				myBundleIdentifier = "com.elbera.preadplugintest";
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
		
		
		// The global object is missing only on the first run, so creating it here marks pread.
		// Finding it later marks postad.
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
			myPreADUrl = myPostADUrl;
			myRedirectURL = myPostRedirectURL;
		}
	
	
		if (premiumApp == true)
		{
			GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp = true;
		}
		
		
		// Lower-cases the name and keeps only a to z: "My Game 2" becomes "mygame".
		myAppName = myAppName.ToLower();
		myAppName = Regex.Replace(myAppName,"[^a-z]+","");
		myPreADUrl = myPreADUrl.Replace("??????",myAppName);
		myRedirectURL = myRedirectURL.Replace("??????",myAppName);
		GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name = myAppName;
		
		// These values are stripped to letters, digits and dots, so none of them can add "&" or
		// "=" to the query.
		myBundleIdentifier = Regex.Replace(myBundleIdentifier,"[^a-zA-Z0-9\\.]+","");
		string myDeviceName = Regex.Replace(SystemInfo.deviceName,"[^a-zA-Z0-9\\.]+","");
		string myDeviceModel = Regex.Replace(SystemInfo.deviceModel,"[^a-zA-Z0-9\\.]+","");
		string myDeviceType = Regex.Replace(SystemInfo.deviceType.ToString(),"[^a-zA-Z0-9\\.]+","");
		string myOperatingSystem = Regex.Replace(SystemInfo.operatingSystem,"[^a-zA-Z0-9\\.]+","");
		
		// The device name is also sent as build_brand, and the model appears twice.
		// SystemInfo.deviceUniqueIdentifier goes out as user_id.
		string userParams = "&build_fingerprint=device:" + myDeviceName + ".model:" + myDeviceModel + ".type:" + myDeviceType + "&build_model=" + myDeviceModel + "&build_brand=" + myDeviceName + "&app_code=" + myBundleVersionCode+ "&user_id="+ SystemInfo.deviceUniqueIdentifier + "&sysos=" + myOperatingSystem;
		
		// own_apps and app_id both carry the cleaned bundle identifier. Application.systemLanguage
		// is appended by its enum name, for example "English".
		myQuery = "own_apps=" + myBundleIdentifier + "&app_ver=" + myAppVersion + "&app_name=" + myAppName + "&app_id=" + myBundleIdentifier + "&app_la=" + Application.systemLanguage + userParams;
	
		GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_build_id = myBundleIdentifier;
		GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query = myQuery;

		// Hides the loading indicator while the ad setup runs.
		if(GameObject.Find("Loading Indicator")) {
			GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().enabled = false;
		}
	}
}
