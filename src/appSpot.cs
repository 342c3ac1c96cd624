/*
 * Downloads an icon image from a platform-specific server, places it at one of nine screen anchors
 * scaled to the screen, and draws it as an immediate-mode GUI button that can pulse. Start decides
 * from the game object's name and the global variables object whether the spot is active, then
 * runs createIcon, which posts the app's query parameters and waits on the shared KCWeb instance.
 * OnGUI draws the button, re-runs createIcon every waitTimeNextReload seconds, and shows a
 * rotating spinner while loading. A click runs getRedirect, which fetches a target address and
 * opens it; resuming the application clears the loading state.
 */
using UnityEngine;
using System.Collections;

public class appSpot : MonoBehaviour  {
		
	private float guiRatio;
	private float placingx, placingy;
	private float sWidth, sHeigth;
	
	public bool LeftTop;
	public bool MiddleTop;
	public bool RightTop;
	public bool LeftMiddle;
	public bool Middle;
	public bool RightMiddle;
	public bool LeftBottom;
	public bool MiddleBottom;
	public bool RightBottom;

	public int marginOverall;
	public int marginLeft;
	public int marginRight;
	public int marginTop;
	public int marginBottom;
	
	public float iconSize;
	
	private float myProportion;
	private float adX, adY;
	
	/// <summary>
	/// Seconds of real time between icon refreshes, compared against timerForReload in OnGUI; 300
	/// means a new fetch about every five minutes.
	/// </summary>
	public float waitTimeNextReload = 300.0f;

	private string myIconUrl;
	private string myRedirectURL;
	
	/// <summary>
	/// Each address holds a "??????" placeholder that createIcon replaces with the app name before
	/// the first request.
	/// </summary>
	private string myIconUrlAndroid = "http://??????.android.apps.example/android/ad/appspot/appspot.pl";
	private string myRedirectURLAndroid = "http://??????.android.apps.example/android/ad/appspot/redirect.pl";
	
	private string myIconUrlIosPremium = "http://??????.iphone.apps.example/games/ad/appspot/appspot.pl";
	private string myRedirectURLIosPremium = "http://??????.iphone.apps.example/games/ad/appspot/redirect.pl";
	
	private string myIconUrlIosFree = "http://??????.iphone.apps.example/games/ad/appspot/appspot.pl";
	private string myRedirectURLIosFree = "http://??????.iphone.apps.example/games/ad/appspot/redirect.pl";

	private string myIconUrlWindowsPhone = "http://??????.wp.apps.example/games/wp/ad/appspot/appspot.pl";
	private string myRedirectURLWindowsPhone = "http://??????.wp.apps.example/games/wp/ad/appspot/redirect.pl";
	

	Texture2D tempImage;
	string myPictureName;

	/// <summary>
	/// Passed to GUI.depth; in Unity's OnGUI lower depth draws on top, so a large negative value
	/// keeps the icon above other GUI.
	/// </summary>
	public int setToFront = -1000000;
	
	bool appSpotActive;
	
	bool appSpotShow;

	Rect rectIcon;
	float rectIconSize;
	float rectIconX;
	float rectIconY;

	
	
	private bool loading;
	public Texture2D loadImage;
	public Texture2D backgroundTexture;
	public GameObject GlobalVariables;

	private float rotAngle;
	private float savedTime;
	
	
	private float timerForReload;
	
	
	private bool premiumApp;

	public bool IconPulseON = true;
	public float IconPulseSize = 2.0f; // defines how many pixels to grow.  2 means that the icon can grow by 2 pixels
	/// <summary>
	/// Current pulse offset, swinging between plus and minus IconPulseSize*myProportion; it is
	/// subtracted from the rect size, so positive values shrink the icon.
	/// </summary>
	private float iconGrow = 0.0f;
	public float PulseChangeTime = 0.05f; // defines the speed the icon is pulsating, means 0.05 second until it changes by one pixel;
	public int growPerFrame = 1; // has to be an intereger and defines the pixels to pulsate per PulseChangeTime

	private float myPulseTime = 0.0f;
	
	/// <summary>
	/// True while iconGrow is counting down.
	/// </summary>
	private bool minusState = false;

	public GUIStyle myGuiStyle;

	
	
	/// <summary>
	/// Caches the screen size and its center once, so later placement uses these values even if the
	/// resolution changes. The 128x128 texture is a placeholder until a download succeeds. The URL
	/// pair is chosen by the first matching name substring; a name matching none leaves myIconUrl
	/// unset.
	/// </summary>
	void Awake(){
		
		sWidth = Screen.width;
		sHeigth = Screen.height;

		placingx = sWidth/2;
		placingy = sHeigth/2;

		tempImage = new Texture2D (128, 128, TextureFormat.RGBA32, false);
		
		if(GameObject.Find("_KC Global Variable - do not destroy")){
	
			appSpotActive = true;
			
		}
		
		if(gameObject.name.Contains("Android")){
			
			myIconUrl = myIconUrlAndroid;
			myRedirectURL = myRedirectURLAndroid;
			
		}else if(gameObject.name.Contains("IOS Premium")){
			
			myIconUrl = myIconUrlIosPremium;
			myRedirectURL = myRedirectURLIosPremium;
			
		}else if(gameObject.name.Contains("IOS Free")){
			

			myIconUrl = myIconUrlIosFree;
			myRedirectURL = myRedirectURLIosFree;
			
		}else if(gameObject.name.Contains("Windows Phone")){
		 
			myIconUrl = myIconUrlWindowsPhone;
			myRedirectURL = myRedirectURLWindowsPhone;
		}
		

       


    }
	
	
	/// <summary>
	/// Without the global object appSpotActive stays false and nothing is fetched. iOS and Windows
	/// Phone names are switched off here even though Awake chose URLs for them, and a premium app
	/// is switched off too.
	/// </summary>
	void Start (){

		
		if(GameObject.Find("_KC Global Variable - do not destroy")){
			
			appSpotActive = true;
			
			if(gameObject.name.Contains("IOS Premium") || gameObject.name.Contains("IOS Free") || gameObject.name.Contains("Windows Phone")){
			
				appSpotActive = false;
				
			}
				
			premiumApp = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;
			
			if(premiumApp){
				
				appSpotActive = false;
				
			}
				
				
		}
		
		
		if(appSpotActive){
			
			// Starting the reload timer at the first fetch puts the next refresh
			// waitTimeNextReload seconds later.
			timerForReload = Time.realtimeSinceStartup;
			StartCoroutine(createIcon());
			
		}
		
	}
	
	
	
	
	
	IEnumerator createIcon(){
		
		
		string myAppName = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_name;

		
		// After the first run the placeholder is already gone, so on reloads these Replace calls
		// change nothing.
		myRedirectURL = myRedirectURL.Replace("??????", myAppName);
		myIconUrl = myIconUrl.Replace("??????", myAppName);

		string postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;

        var form = new WWWForm();
		
		// The query is read as key=value pairs joined by '&'; "a=1&b=2" gives fields a=1 and b=2,
		// and empty segments are skipped because their key is empty.
		string[] postArray = postQuery.Split("&"[0]); // split a string at each '&'
		foreach(string parameter in postArray)
		{
		    string[] parameterSplit = parameter.Split("="[0]);
			if(parameterSplit[0] != string.Empty){
				
				
				form.AddField(parameterSplit[0],parameterSplit[1]);
				
			}


		}
		
			if(gameObject.name.Contains("IOS Premium") || gameObject.name.Contains("WP Premium") || gameObject.name.Contains("Android Premium")){
			
				form.AddField("spottype","p");
					
			}
		
		form.AddField("pl","y"); 
					
			
		
		QualatraWeb.KCWeb myWeb = QualatraWeb.KCWeb.Instance;     

		myWeb.retrieveImage(myIconUrl, form, 4f, 10f);
		
		// Polls once per frame until the request reports completion.
		while (!myWeb.status) {
              yield return null;
        }

        if (myWeb.error == null) {
			
			myPictureName = myWeb.filename;
			
			// The previous texture, the placeholder or the last icon, is destroyed before being
			// replaced, since Unity textures are not freed by garbage collection alone.
			Destroy(tempImage);
			tempImage = myWeb.imageResult;
			tempImage.wrapMode = TextureWrapMode.Clamp;
			tempImage.Apply();

			// The smaller of the two ratios scales the image to fit the screen. On a 1920x1080
			// screen with a 128x128 image: 1080/128 = 8.4375 and 1920/128 = 15, so 8.4375 is used
			// and an iconSize of 10 becomes about 84 pixels.
			float myProportionheight = (float)Screen.height/tempImage.height;
			float myProportionwidth = (float)Screen.width/tempImage.width;

			
			if(myProportionheight < myProportionwidth){
				
				myProportion = myProportionheight;
				
			}else{
				
				myProportion = myProportionwidth;
				
			}

			
			// The anchor flags are checked in order and each true one overwrites adX and adY, so
			// if several are set the last wins; if none is set the previous values stay, initially
			// (0,0).
			if(LeftTop){
				
				adX = (marginOverall + marginLeft) * myProportion;
				adY = (marginOverall + marginTop)  * myProportion;
				
			}
			
			if(MiddleTop){
				
				adX = placingx - ((iconSize/2)*myProportion);
				adY = (marginOverall + marginTop) * myProportion;
				
			}
			
			if(RightTop){
				
				// Right edge: screen width minus the scaled icon and margins. With width 1920,
				// iconSize 10, margins 0 and proportion 8.4375, adX = 1920 - 84.375 = 1835.625.
				adX = sWidth - ((iconSize + marginOverall + marginRight) * myProportion);
				adY = (marginOverall + marginTop) * myProportion;
				
			}
			
			if(LeftMiddle){
				
				adX = (marginOverall + marginLeft) * myProportion;
				adY = placingy - ((iconSize/2)*myProportion);
	
			}
			
			if(Middle){
				
				adX = placingx - ((iconSize/2)*myProportion);
				adY = placingy - ((iconSize/2)*myProportion);
				
			}
			
			if(RightMiddle){
				
				adX = sWidth - ((iconSize + marginOverall + marginRight) * myProportion);
				adY = placingy - ((iconSize/2)*myProportion);
				
			}
			
			if(LeftBottom){
				
				adX = (marginOverall + marginLeft) * myProportion;
				adY = sHeigth - ((iconSize + marginOverall + marginBottom)  * myProportion);
				
			}
			
			
			if(MiddleBottom){
				
				adX = placingx - ((iconSize/2)*myProportion);
				adY = sHeigth - ((iconSize + marginOverall + marginBottom)  * myProportion);
					
			}
			
			if(RightBottom){
				
				adX = sWidth - ((iconSize + marginOverall + marginRight) * myProportion);
				adY = sHeigth - ((iconSize + marginOverall + marginBottom) * myProportion);
				
			}
			
			
			// When pulsing, OnGUI draws under a 0.25 scale matrix, so the rect is stored at four
			// times its size to land at the intended position and size; pulse steps in iconGrow
			// then move the icon by a quarter pixel on screen.
			if(IconPulseON){

				rectIcon = new Rect(adX*4, adY*4, iconSize*myProportion*4, iconSize*myProportion*4);


			}else{
			
				
				rectIcon = new Rect(adX, adY, iconSize*myProportion, iconSize*myProportion);
				
			}
			
		
			// The base rect is cached so OnGUI can rebuild the pulsing rect from it every frame.
			rectIconSize = rectIcon.width;
			rectIconX = rectIcon.x;
			rectIconY = rectIcon.y;
	
			appSpotShow = true;
			
			

        }

		
		
		// The web instance is released after each request, success or not; the next request
		// fetches Instance again.
		myWeb.destroyInstance();
		
		

	}

	
	
	
	void OnGUI (){
		
		if(appSpotShow && !premiumApp){
			GUI.depth = setToFront;

			Matrix4x4 tmpMatrix = GUI.matrix;					
			
			if(IconPulseON){
				
				// we have to recalc the rect in order to leave it as it is.
				rectIcon = new Rect(rectIconX + (iconGrow/2), rectIconY + (iconGrow/2), rectIconSize - iconGrow, rectIconSize - iconGrow);
			
			
				// The pulse advances once per PulseChangeTime seconds, not once per frame, so its
				// speed does not depend on frame rate.
				if(myPulseTime < Time.realtimeSinceStartup){
				
	
					// Bounces between the limits. With IconPulseSize 2 and proportion 8.4375 the
					// limit is 16.875; with a step of 1, iconGrow climbs to 17, turns, falls to
					// -17, and turns again.
					if(iconGrow >= (IconPulseSize * myProportion)){
						
						minusState = true;
						
					}
					
				
					if(iconGrow <= -((IconPulseSize * myProportion))){
						
						minusState = false;
						
					}


					if(!minusState){
					
						iconGrow += growPerFrame;
					
					}else{
					
						iconGrow -= growPerFrame;
					
					}
				
				
				
					myPulseTime = Time.realtimeSinceStartup + PulseChangeTime;
			
				}
		
		
			
				GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3(0.25f, 0.25f, 1)); // setting the original icon size
			}
						
			
			// The downloaded texture becomes the button's look, drawn with an empty label.
			myGuiStyle.normal.background = tempImage;	
			
			// A click sets loading, which shows the spinner and holds off reloads until it is
			// cleared.
			if(GUI.Button(rectIcon, string.Empty, myGuiStyle)){
				
				loading = true;

				StartCoroutine(getRedirect(myRedirectURL, myPictureName));


				
			}

			if(IconPulseON){
				// Restoring the saved matrix keeps the quarter-scale from affecting GUI drawn
				// later.
				GUI.matrix = tmpMatrix;					
			}

		}
		
		// Reloads only while active, not loading, and once waitTimeNextReload seconds have passed
		// since the last fetch.
		if(appSpotActive && !loading && (timerForReload + waitTimeNextReload) < Time.realtimeSinceStartup){
				
			timerForReload = Time.realtimeSinceStartup;
			StartCoroutine(createIcon());		
								
		}
		
			
		if(loading){

			// The spinner image is fitted to the screen like the icon, then drawn at one fifth of
			// that size, centered.
			float myScreenRatioImagex = (float)Screen.height/loadImage.height;
			float myScreenRatioImagey = (float)Screen.width/loadImage.width;

			float myProportion = 0;
			
			if(myScreenRatioImagex < myScreenRatioImagey){
				
				myProportion = myScreenRatioImagex;
				
			}else{
				
				myProportion = myScreenRatioImagey;
				
			}
			
			GUI.color = new Color (1.0f,1.0f,1.0f,1.0f);

			
			Matrix4x4 rotateMatrix = GUI.matrix;
			



			// The spinner turns in 30 degree steps every 0.1 seconds, a full turn in 1.2 seconds,
			// wrapping to 0 at 360.
			if(savedTime < Time.realtimeSinceStartup){

				rotAngle += 30;
				if(rotAngle >= 360){
					
					rotAngle = 0;
					
				}
				savedTime = Time.realtimeSinceStartup + 0.1f; 
			}
			

			
			GUI.depth = setToFront;
			Vector2 pivotPoint = new Vector2(Screen.width/2, Screen.height/2);

			// The background is drawn before RotateAroundPivot so it stays still; only loadImage
			// turns about the screen center, and the saved matrix is restored afterwards.
			GUI.DrawTexture(new Rect((Screen.width / 2f) - ((loadImage.width/2f)*myProportion/5), (Screen.height / 2f) - ((loadImage.height/2f)*myProportion/5), (loadImage.width*myProportion/5), (loadImage.height*myProportion/5)), backgroundTexture);
			
			GUIUtility.RotateAroundPivot (rotAngle,pivotPoint);
			
			GUI.DrawTexture(new Rect((Screen.width / 2f) - ((loadImage.width/2f)*myProportion/5), (Screen.height / 2f) - ((loadImage.height/2f)*myProportion/5), (loadImage.width*myProportion/5), (loadImage.height*myProportion/5)), loadImage);
			
			GUI.matrix = rotateMatrix;
						
			
		}
		
	

	}

	
	/// <summary>
	/// Clearing loading on resume hides the spinner and lets timed reloads run again.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus == false) {
			loading = false;
			
		}

	}
	
	

	/// <summary>
	/// Appends the picture name after '?' in the URL and also sends it as the redirect_id field,
	/// with the same query fields and flags as createIcon. The returned text is opened as an
	/// address after any "/?" is collapsed to "?". On error loading is cleared at once; on success
	/// it stays set until the application resumes.
	/// </summary>
	IEnumerator getRedirect(string url, string query){

		url = url + "?" + query;
		
		
		var formRedirect = new WWWForm();
	
		string postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;

			
		string[] postArray = postQuery.Split("&"[0]); // split a string at each '&'
		foreach(string parameter in postArray)
		{
		    string[] parameterSplit = parameter.Split("="[0]);
			if(parameterSplit[0] != string.Empty){
				
				
				formRedirect.AddField(parameterSplit[0],parameterSplit[1]);
				
			}


		}
		
			
		if(gameObject.name.Contains("IOS Premium") || gameObject.name.Contains("WP Premium") || gameObject.name.Contains("Android Premium")){
			
			formRedirect.AddField("spottype","p");
				
		}
		
		formRedirect.AddField("pl","y"); 
		formRedirect.AddField("redirect_id",query);
			
		
		QualatraWeb.KCWeb myWeb = QualatraWeb.KCWeb.Instance;     

		
		myWeb.retrieveText(url, formRedirect, 2f, 5f);
	
		while (!myWeb.status) {
              yield return null;
        }

        if (myWeb.error == null) {
		

			string myNewURL = myWeb.textResult;
		
			Application.OpenURL(myNewURL.ToString().Replace("/?", "?"));

        }else{
			loading = false;
		}

		
		myWeb.destroyInstance();
		
	}
	

}
