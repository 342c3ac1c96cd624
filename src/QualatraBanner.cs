/*
 * Downloads a house-ad banner image and sizes it to the screen's short side. It places the image
 * at the anchor chosen by the boolean flags and draws it in OnGUI as a button over a black strip.
 * A click on either fetches a redirect URL and opens it. Start must run before createBanner,
 * because Start chooses the URLs and caches the screen size. createBanner starts the download
 * coroutine, and CheckAd reports its outcome through the error and adOK flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using QualatraWeb;

public class QualatraBanner : MonoBehaviour
{
	public bool printDebug = false;
	public bool KCAdsmanagerUsed = true;
	private float guiRatio;
	/// <summary>
	/// Design size of the banner in unscaled units; each is multiplied by myProportion when placed.
	/// </summary>
	public float bannerSizeWidth = 320;
	public float bannerSizeHeight = 50;
	

	private float placingx;
	private float placingy;
	private float sWidth;
	private float sHeigth;
	
	

	/// <summary>
	/// Anchor flags are checked in order from top-left to bottom-right; when several are true, the
	/// last one checked sets the position.
	/// </summary>
	public bool LeftTop;
	public bool MiddleTop;
	public bool RightTop;
	public bool LeftMiddle;
	public bool Middle;
	public bool RightMiddle;
	public bool LeftBottom;
	public bool MiddleBottom;
	public bool RightBottom;
	
	/// <summary>
	/// marginOverall is added to each side-specific margin, and the sum is scaled by myProportion.
	/// </summary>
	public int marginOverall = 0;
	public int marginLeft = 0;
	public int marginRight = 0;
	public int marginTop = 0;
	public int marginBottom = 0;
    
	private float myProportion;
	
	private float adX;
	private float adY;
	private float adBackgroundX;
	private float adBackgroundY;
    
	private string myBannerUrl;
	private string myRedirectURL;

	
	/// <summary>
	/// Blank 320x50 placeholder; it is destroyed and replaced when a download succeeds.
	/// </summary>
	private Texture2D tempImage;
	private string myPictureName;

	private bool _bannerCreated;

	public Texture2D kcStandardImage;
	public Texture2D loadImage;
	public Texture2D backgroundTexture;
	
	new public GameObject GlobalVariables;
	private bool premiumApp = false;
	
	private string myBannerUrlAndroid = "http://§§§.android.ads.example/android/ad/houseads/houseads.pl";
	private string myRedirectURLAndroid = "http://§§§.android.ads.example/android/ad/appspot/redirect.pl";

	private Rect rectBanner;
	
	public GUIStyle myGuiStyle;
	
	
	public float waitTimeNextReload = 300f;
	public int countBannerTry = 0;
	
	public List<int> dontShowBannerOnLevel;


	private bool showBanner = false;

	public bool bannerShowed = false;
	public bool showTestGUIButtons = false;
	
	/// <summary>
	/// In Unity, lower GUI.depth values draw on top, so this large negative value keeps the banner
	/// in front.
	/// </summary>
	public int setToFront = -1000000;


	private bool error = false;
	
	private bool adOK = false;

	/// <summary>
	/// Screen size and centre are cached only here, so later placement uses the resolution at
	/// startup.
	/// </summary>
	void Start ()
	{
		sWidth = Screen.width;
		sHeigth = Screen.height;
		placingx = sWidth / 2;
		placingy = sHeigth / 2;

		tempImage = new Texture2D(320, 50, TextureFormat.ARGB32, false);
		// premiumApp stays false when the global object is absent; when true, OnGUI never draws
		// the banner.
		if (GameObject.Find ("_KC Global Variable - do not destroy")) {
			premiumApp = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().premiumApp;	
		}
			myBannerUrl = myBannerUrlAndroid;
			myRedirectURL = myRedirectURLAndroid;
	}

	public void createBanner()
	{
				_bannerCreated = true;
				if(printDebug) Debug.Log("Qualatra Banner --- create banner");
				showBanner = true;
				StartCoroutine(createBannerReal());
	}

	public void RemoveAd()
	{
		error = false;
		showBanner = false;
	}

	/// <summary>
	/// Unlike RefreshAd, this clears adOK, so CheckAd reports adNotOK until the new download
	/// succeeds.
	/// </summary>
	public void ShowAd()
	{
		adOK = false;
		error = false;
		createBanner();
	}

	public void RefreshAd()
	{
		error = false;
		createBanner();
	}

	/// <summary>
	/// An error takes precedence over a successful earlier load.
	/// </summary>
	public string CheckAd()
	{
		if (error == true) {
			return "error";
		} else if (adOK == true) {
			return "adOK";	
		} else {
			return "adNotOK";	
		}
	}

	IEnumerator createBannerReal()
	{
		if (printDebug) {
			Debug.Log ("Qualatra Banner---t create banner");
			DebugStreamer.messages.Add ("KcBanner---t create banner");
		}
		string myAppName = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_name;
		WWWForm form = new WWWForm ();
		// The placeholder marker is replaced with the app name; after the first call the marker is
		// gone and these replacements do nothing.
		myRedirectURL = myRedirectURL.Replace ("§§§", myAppName);
		myBannerUrl = myBannerUrl.Replace ("§§§", myAppName);

		string postQuery = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_query;
		// A query such as "a=1&b=2" becomes form fields a=1 and b=2; an empty segment, for example
		// from a trailing '&', is skipped.
		string [] postArray = postQuery.Split('&');
		foreach (string parameter in postArray) {
			string [] parameterSplit = parameter.Split('=');
			if (parameterSplit[0] != string.Empty) {
				form.AddField (parameterSplit [0], parameterSplit [1]);
			}
		}
		form.AddField ("pl", "y");

		KCWeb myWeb = KCWeb.Instance;
		myWeb.retrieveImage(myBannerUrl , form, 2.0f, 7.0f, true);
		
		// Polls once per frame until the web helper reports it has finished.
		while( ! myWeb.status ) {
			yield return null ;
		}
			
		if( myWeb.error == null ){
			
			if (printDebug) {
				Debug.Log ("Qualatra Banner---t create banner - i have connection");
				DebugStreamer.messages.Add ("KcBanner---t create banner - i have connection");
			}
			myPictureName = myWeb.filename;
			// The previous texture is destroyed before being replaced, so repeated refreshes do
			// not keep old textures alive.
			Destroy (tempImage);
			tempImage = myWeb.imageResult;
			tempImage.wrapMode = TextureWrapMode.Clamp;
			tempImage.Apply ();

			// The scale is the smaller of the two ratios, with the image sides swapped in
			// landscape. For a 320x50 image on 640x1136 the ratios are 22.72 and 2, and on
			// 1136x640 they are 2 and 22.72. Both orientations therefore scale by 2.
			float myProportionheight = (float)Screen.height / tempImage.height;
			float myProportionwidth = (float)Screen.width / tempImage.width;
			
			if (Screen.height < Screen.width) {
				myProportionheight = (float)Screen.height / tempImage.width;
				myProportionwidth = (float)Screen.width / tempImage.height;
			}
			
			if (myProportionheight < myProportionwidth) {
					myProportion = myProportionheight;		
			} else {	
					myProportion = myProportionwidth;	
			}
			if (LeftTop == true) {
				adX = (marginOverall + marginLeft) * myProportion;
				adY = (marginOverall + marginTop) * myProportion;
			}

			if (MiddleTop == true) {
				// Centred anchors ignore the horizontal margins.
				adX = placingx - (bannerSizeWidth / 2) * myProportion;
				adY = (marginOverall + marginTop) * myProportion;
				
			}
			
			if (RightTop == true) {
				adX = sWidth - (bannerSizeWidth + marginOverall + marginRight) * myProportion;
				adY = (marginOverall + marginTop) * myProportion;
			}
			
			if (LeftMiddle == true) {
				adX = (marginOverall + marginLeft) * myProportion;
				adY = placingy - (bannerSizeHeight / 2) * myProportion;
				// Middle and bottom anchors also move the black strip to the banner's row.
				adBackgroundY = adY;
			}
			
			if (Middle == true) {
				adX = placingx - (bannerSizeWidth / 2) * myProportion;
				adY = placingy - (bannerSizeHeight / 2) * myProportion;
				adBackgroundY = adY;
			}
			
			if (RightMiddle == true) {
				adX = sWidth - (bannerSizeWidth + marginOverall + marginRight) * myProportion;
				
				adY = placingy - (bannerSizeHeight / 2) * myProportion;
				adBackgroundY = adY;
			}
			
			if (LeftBottom == true) {
				adX = (marginOverall + marginLeft) * myProportion;
				adY = sHeigth - (bannerSizeHeight + marginOverall + marginBottom) * myProportion;
				adBackgroundY = adY;
			}
			
			if (MiddleBottom == true) {
				adX = placingx - (bannerSizeWidth / 2) * myProportion;
				// Example: sHeigth 1136, width 320, height 50, proportion 2 and no margins give
				// adX 0 and adY 1036.
				adY = sHeigth - (bannerSizeHeight + marginOverall + marginBottom) * myProportion;
				adBackgroundY = adY;
			}
			
			if (RightBottom == true) {
				adX = sWidth - (bannerSizeWidth + marginOverall + marginRight) * myProportion;
				adY = sHeigth - (bannerSizeHeight + marginOverall + marginBottom) * myProportion;
				adBackgroundY = adY;
			}
			rectBanner = new Rect (adX, adY, bannerSizeWidth * myProportion, bannerSizeHeight * myProportion); 
			if(printDebug) Debug.Log("Qualatra Banner---Show banner: rectBanner=" + rectBanner);
			_bannerCreated = true;
			bannerShowed = true;
			adOK = true;

		} else {
			if (printDebug) {
				Debug.Log ("Qualatra Banner---t create banner - i have NO connection : " + myWeb.error);
				DebugStreamer.messages.Add ("KcBanner---t create banner - i have NO connection");
			}
			// On failure the previous texture and rectangle stay as they were.
			error = true;
		}

		// The helper instance is released after every request, whether it succeeded or failed.
		myWeb.destroyInstance ();
	}

	void OnGUI ()
	{
		// Test buttons at fixed pixel positions toggle visibility without downloading again.
		if (showTestGUIButtons == true) {
			if (GUI.Button(new Rect (250, 447, 90, 50), "Hide KcB")) {
				showBanner = false;
			}
			if (GUI.Button(new Rect (250, 500, 90, 50), "Show KcB")) {
				showBanner = true;
			}
		}



		if (_bannerCreated == true && premiumApp == false && showBanner == true) {
				GUI.depth = setToFront;

				Matrix4x4 oldMatrix = GUI.matrix;

				// The downloaded texture becomes the button face, so the banner image itself is
				// clickable.
				myGuiStyle.normal.background = tempImage;
			
			//Background Texture
			GUI.color = new Color (0.000f, 0.000f, 0.000f, 1.000f);
			// Full-width black strip 2 pixels taller above and below the banner. It is drawn
			// before the banner so the banner button lies on top, and a click on it also opens the
			// redirect.
			if (GUI.Button(new Rect (adBackgroundX, adBackgroundY-2, Screen.width, rectBanner.height+4), string.Empty)) {
				bannerShowed = true;
				if(printDebug) Debug.Log ("Qualatra Banner CLICKED myRedirectURL=" + myRedirectURL + "///myPictureName=" + myPictureName);
				StartCoroutine(getRedirect(myRedirectURL, myPictureName ));
			}
			
			//Banner
			
			GUI.color = new Color (1.000f, 1.000f, 1.000f, 1.000f);
			if (GUI.Button(rectBanner, string.Empty, myGuiStyle)) {
				bannerShowed = true;
				StartCoroutine(getRedirect(myRedirectURL, myPictureName ));
			}



			GUI.matrix = oldMatrix;


		}

	}


	IEnumerator getRedirect (string url, string query) {
		// The picture name is sent both in the URL query and as the redirect_id form field.
		url = url + "?" + query;

		WWWForm formRedirect = new WWWForm ();

		string postQuery = GameObject.Find ("_KC Global Variable - do not destroy").GetComponent<GlobalVariables> ().global_app_query;
		string [] postArray = postQuery.Split('&');
		foreach (string parameter in postArray) {
			string [] parameterSplit = parameter.Split('=');
			if (parameterSplit[0] != string.Empty) {
				formRedirect.AddField (parameterSplit [0], parameterSplit [1]);
			}
		}
		formRedirect.AddField ("redirect_id", query); 
		formRedirect.AddField ("pl", "y");


		KCWeb myWeb = KCWeb.Instance;
		myWeb.retrieveText(url, formRedirect, 2.0f, 5.0f, true);
		
		while( ! myWeb.status ) {
			yield return null ;
		}
		
		if( myWeb.error == null ){
		
			string myNewURL = myWeb.textResult;
			// The response text is used as the target; "path/?id=3" is opened as "path?id=3". When
			// the request fails, nothing is opened.
			Application.OpenURL (myNewURL.Replace ("/?", "?"));
		}
		
		myWeb.destroyInstance ();
	}

}
