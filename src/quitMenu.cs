/*
 * Shows a scaled quit dialog when Escape is released and a resume screen when the app is paused,
 * optionally freezing game time and placing a large collider in front of the main camera while
 * either is open. Start measures the screen, picks a scale and calls createImage to fix the
 * dialog's top-left corner; OnGUI then draws the texture and invisible buttons at offsets scaled
 * from that corner. Update and OnApplicationPause only raise flags (quitActive, resumeActive,
 * setTimeFreeze), while OnGUI does the freezing, and each button restores the stored time scale
 * when it is positive. Neither screen opens while the social networks menu reports socialActive,
 * and each screen blocks the other.
 */
using UnityEngine;
using System;
using System.Collections;

public class quitMenu : MonoBehaviour {

	//Image
	public Texture2D imageBackground;
	/// <summary>
	/// Set when Update sees Escape released, and cleared by each quit-dialog button.
	/// </summary>
	public bool quitActive = false;
	public Texture2D imageBackgroundResume;
	/// <summary>
	/// Raised by OnApplicationPause; only the resume button clears it.
	/// </summary>
	bool resumeActive = false;
	float guiRatio;
	float placingx;
	float placingy;
	float sWidth;
	float sHeigth;
	
	//Overlay
	public bool LeftTop = false;
	public bool MiddleTop = false;
	public bool RightTop = false;
	public bool LeftMiddle = false;
	public bool Middle = false;
	public bool RightMiddle = false;
	public bool LeftBottom = false;
	public bool MiddleBottom = false;
	public bool RightBottom = false;
	public int marginOverall = 0;
	public int marginLeft = 0;
	public int marginRight = 0;
	public int marginTop = 0;
	public int marginBottom = 0;
	/// <summary>
	/// Start chooses between these two by orientation; a square screen counts as portrait.
	/// </summary>
	public float imageSizeLandscape;
	public float imageSizePortrait;
	float imageSize;
	/// <summary>
	/// The smaller of the screen-to-texture height and width ratios, so the drawn texture fits both
	/// dimensions.
	/// </summary>
	float myProportion;
	/// <summary>
	/// Top-left corner of the dialog in GUI pixels, set by createImage; stays 0,0 if no anchor flag
	/// is set.
	/// </summary>
	float adX;
	float adY;
	float imageSizeY;
	float imageSizeX;
	/// <summary>
	/// Build index that the quit button loads asynchronously.
	/// </summary>
	public int gotoQuitLevel;
		
	//RayBan
	private Camera m_Camera;
	private bool amActive = false;
	private GameObject myContainer;
	public float raybanDistance = 5f;
	
	//Freeze Time, Resume the App
	private float savedTimeScale;
	public bool rayban = false;
	public bool timeFreeze = true;
	/// <summary>
	/// Lower GUI.depth draws on top; this is below the social menu's -1500000, so these screens
	/// draw over that panel.
	/// </summary>
	public int setToFront = -2000000;
	/// <summary>
	/// A pending freeze request that OnGUI applies; timeFreeze is only the option that allows it.
	/// </summary>
	private bool setTimeFreeze = false;

	public GameObject GlobalVariables;


	//**********************************************
	//	PUBLIC INITIALIZE.
	//**********************************************
	
	void Start () { 
		
		//Initialize size for the pause menu background.
		sWidth = Screen.width;
		sHeigth = Screen.height;
		placingx = sWidth / 2;
		placingy = sHeigth / 2;
		
		if (sWidth > sHeigth) {
			imageSize = imageSizeLandscape;
		} else {
			imageSize = imageSizePortrait;
		}
		
		// Example: a 1280x720 screen and a 512x256 texture give k1 = 2.8125 and k2 = 2.5, so
		// myProportion is 2.5.
		float k1 = ((float) Screen.height)/(imageBackground.height);
		float k2 =  ((float) Screen.width )/(imageBackground.width);
		
		// Half the texture size times the orientation scale; with 512x256 and imageSize 1 this is
		// 256x128 before myProportion scales it.
		imageSizeY = imageBackground.height/2f * imageSize;
		imageSizeX  = imageBackground.width/2f * imageSize;
		if (k1 < k2) {
			myProportion = k1;
		} else {
			myProportion = k2;
		}

		// Must run after myProportion and the image sizes are set, since every anchor formula uses
		// them.
		createImage();
	}
	
	//**********************************************
	//	CREATEIMAGE.
	//**********************************************	
	void createImage () {
		// Anchor blocks are not exclusive: when several flags are true, the later block overwrites
		// adX and adY. Margins are in texture pixels and scale with myProportion like the image.
		if (LeftTop) {
			adX = (marginOverall + marginLeft) * myProportion;
			adY = (marginOverall + marginTop) * myProportion;
		}
		if (MiddleTop) {
			// Centres horizontally; with width 1280, imageSizeX 256 and myProportion 2.5, adX =
			// 640 - 128*2.5 = 320, and the 640-wide image spans 320 to 960.
			adX = placingx - (imageSizeX/2) * myProportion;
			adY = (marginOverall + marginTop) * myProportion;
		}
		if (RightTop) {
			// Subtracting the scaled image width and margins from the screen width keeps the
			// dialog inside the right border.
			adX = sWidth - (imageSizeX + marginOverall + marginRight) * myProportion;
			adY = (marginOverall + marginTop) * myProportion;
		}
		if (LeftMiddle) {
			adX = (marginOverall + marginLeft) * myProportion;
			adY = placingy - (imageSizeY/2) * myProportion;
		}	
		if (Middle) {
			adX = placingx - (imageSizeX/2) * myProportion;
			adY = placingy - (imageSizeY/2) * myProportion;
		}
		if (RightMiddle) {
			adX = sWidth - (imageSizeX + marginOverall + marginRight) * myProportion;
			adY = placingy - (imageSizeY/2) * myProportion;
		}	
		if (LeftBottom) {
			adX = (marginOverall + marginLeft) * myProportion;
			adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
		}
		if (MiddleBottom) {
			adX = placingx - (imageSizeX/2) * myProportion;
			adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
		}
		if (RightBottom) {
			adX = sWidth - (imageSizeX + marginOverall + marginRight) * myProportion;
			adY = sHeigth - (imageSizeY + marginOverall + marginBottom) * myProportion;
		}
	}
		
	//**********************************************
	//	OnApplicationPause.
	//**********************************************
	public void OnApplicationPause(bool pauseStatus){

		// Looked up by name on every call; if that object is absent the social menu counts as
		// closed.
		bool socialNetworksOn = false;

		//Social Networks Element is here.
		if (GameObject.Find ("Social Networks Menu")) {
			socialNetworksOn = GameObject.Find ("Social Networks Menu").GetComponent<socialNetworks> ().socialActive;
		}

		// Only a pause, not a resume, raises the resume screen, and never while the social menu or
		// the quit dialog is open.
		if (pauseStatus && !(socialNetworksOn) && (!quitActive)) {

			resumeActive = true;
			
			if (rayban) {
				RayBanObject();
			}
			
			// Only flags the freeze; OnGUI sets Time.timeScale to zero on its next pass.
			if (timeFreeze) {
				setTimeFreeze = true;
			}
		}
	}

	//**********************************************
	//	PRIVATE FUNKTIONEN
	//**********************************************	

	//RAYBAN OBJECT
	void RayBanObject() {

		//RayBan object is not here, start it.
		if (!GameObject.Find ("RayBan Object (Quit Menu)")) {		
			// Reached only when no object with this name exists, so repeated pauses or Escapes do
			// not stack boxes.
			m_Camera = Camera.main;

			amActive = true;
			
			myContainer = new GameObject();
			myContainer.name = "RayBan Object (Quit Menu)";
			// Once it has a BoxCollider, this thin box 1000 units across sits between the camera
			// and the scene, in the path of physics raycasts.
			myContainer.transform.localScale = new Vector3(1000f, 1000f, 0.1f);
			myContainer.transform.position = transform.position;
			
			myContainer.AddComponent<BoxCollider>();
			
			// Replaces the position set from this object's transform: the box goes raybanDistance
			// units beyond the near clip plane along the camera's forward axis.
			myContainer.transform.position = m_Camera.transform.position;
			myContainer.transform.position += m_Camera.transform.rotation * Vector3.forward * (m_Camera.nearClipPlane + raybanDistance);
			
		}
	}
		
		
	//**********************************************
	//	PUBLIC FUNKTIONEN
	//**********************************************	

	void OnGUI () {
		
		//QUIT MENU
		if (quitActive) {

			GUI.depth = setToFront;

			GUI.DrawTexture(new Rect(adX,adY, imageSizeX*myProportion,imageSizeY*myProportion),imageBackground);
			
			// Alpha zero makes the buttons below invisible, so only the background texture marks
			// their areas.
			GUI.color = new Color(1f, 1f, 1f, 0f);	
			
			// Button offsets are texture pixels at imageSize 1, scaled by myProportion and
			// imageSize so they line up with the drawn texture.
			if (GUI.Button(new Rect((adX+8*myProportion*imageSize), (adY+68*myProportion*imageSize), 80*myProportion*imageSize, 56*myProportion*imageSize),"quit") ) {
				
				if (savedTimeScale > 0) { 
					Time.timeScale = savedTimeScale;
				}
				setTimeFreeze = false;
				
				amActive = false;
				
				if (rayban) {
					Destroy(myContainer);
				}
				
				quitActive = false;
				//destroy the QuitController Game Object
				if (GameObject.Find ("QuitController")) {
					Destroy (GameObject.Find ("QuitController"));
				}

				// Time is restored and the dialog closed before the load begins.
				Application.LoadLevelAsync(gotoQuitLevel);
			}


			if (GUI.Button(new Rect((adX+88*myProportion*imageSize), (adY+68*myProportion*imageSize), 80*myProportion*imageSize, 56*myProportion*imageSize),"more") ) {
				
				if (savedTimeScale > 0) {
					Time.timeScale = savedTimeScale;
				}
				setTimeFreeze = false;
				
				amActive = false;
				
				if (rayban) {
					Destroy(myContainer);
				}
				
				quitActive = false;
				
				// Sends the stored query to a redirect service and opens the address it returns.
				StartCoroutine(getRedirect("http://quitmenu.apps.example/android/ad/quit/more_apps.pl?appquitmenu"));
			}


			
			if (GUI.Button(new Rect((adX+168*myProportion*imageSize), (adY+68*myProportion*imageSize), 81*myProportion*imageSize, 56*myProportion*imageSize),"cancel") ) {
				
				if (savedTimeScale > 0) {
					Time.timeScale = savedTimeScale;
				}
				setTimeFreeze = false;
				
				amActive = false;
				
				if (rayban) {
					Destroy(myContainer);
				}
				
				quitActive = false;
				
			} else {
				// On every pass where cancel is not pressed, the live time scale is saved while
				// still positive and then zeroed if a freeze is pending; once it is zero the saved
				// value stays put.
				if (Time.timeScale > 0) {
					savedTimeScale = Time.timeScale; 
					if (setTimeFreeze) {
						Time.timeScale = 0;
					}
				}
				
			}
		}

		//RESUME THE APP
		if (resumeActive) {

			GUI.depth = setToFront;

			GUI.DrawTexture(new Rect(adX,adY, imageSizeX*myProportion,imageSizeY*myProportion),imageBackgroundResume);
			
			// Buttons on this screen are drawn at 70% opacity.
			GUI.color = new Color(1f, 1f, 1f, 0.7f);	

				// With a freeze pending, the first pass only saves and zeroes the time scale; the
				// resume button appears from the next pass on, or at once when no freeze is
				// requested.
				if (Time.timeScale > 0 && setTimeFreeze) {
					savedTimeScale = Time.timeScale; 
					Time.timeScale = 0;
				} else {
					if (GUI.Button(new Rect((adX+49*myProportion*imageSize), (adY+56*myProportion*imageSize), 154*myProportion*imageSize, 51*myProportion*imageSize)," ") ) {

						if (savedTimeScale > 0) {
							Time.timeScale = savedTimeScale;
						}
						setTimeFreeze = false;

						amActive = false;

						if (rayban) {
							Destroy(myContainer);
						}

						quitActive = false;

						// Clearing quitActive as well leaves no menu open after resuming.
						resumeActive = false;

					}
				}
		}
		
	}

	/// Update is called once per frame
	void Update () {
			
		// Escape only opens the dialog; its buttons close it. It stays shut while the social menu
		// or the resume screen is showing.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			
			bool socialNetworksOn = false;
			
			//Social Networks Element is here.
			if (GameObject.Find ("Social Networks Menu")) {
				socialNetworksOn = GameObject.Find ("Social Networks Menu").GetComponent<socialNetworks> ().socialActive;
			}	
			
			if (!(socialNetworksOn) && (!resumeActive)) {
				quitActive = true;
				if (rayban) {
					RayBanObject();
				}
				
				if (timeFreeze) {
					setTimeFreeze = true;
				}
			}
		}
	
		//RAYBAN
		//will be performed when rayban is active
		if (amActive) {
			// Turns the box each frame so its forward axis points back toward the camera and its
			// up axis matches the camera's.
			myContainer.transform.LookAt( myContainer.transform.position + m_Camera.transform.rotation * Vector3.back,m_Camera.transform.rotation * Vector3.up);
		}
		
	}
	
	/// <summary>
	/// Builds a POST form from the global query string, asks the web helper singleton for the text
	/// at url, waits frame by frame until it reports done, then opens that text as an address.
	/// </summary>
	IEnumerator getRedirect(string url) {

		//Readout & Set post-query from Global Vars
		WWWForm form = new WWWForm();
		
		if ( GameObject.Find("_KC Global Variable - do not destroy") ) {
			
			string postQuery = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().global_app_query;
			// Example: "a=1&b=&=x&c" adds a=1 and b with an empty value; "=x" is skipped for its
			// empty name and "c" for having no value. Anything after a second '=' is dropped.
			string[] postArray = postQuery.Split('&');

			foreach (string parameter in postArray) {

				string[] parameterSplit = parameter.Split('=');

				if (parameterSplit[0] != string.Empty && parameterSplit.Length > 1) {
					form.AddField (parameterSplit[0], parameterSplit[1]);
				}
			}
		}
		
		
		// Fixed fields are added after those from the global query.
		form.AddField( "pl","y" );
		form.AddField( "os","android" );
		form.AddField( "appquitmenu","appquitmenu" );
		
		//KC-Web
		QualatraWeb.KCWeb myWeb = QualatraWeb.KCWeb.Instance;

		myWeb.retrieveText(url ,form, 5, 15 );
	
		while (!myWeb.status) {
			//wait a frame.
			yield return null;
		}
		
		
		// On error nothing opens, but the helper instance is still destroyed.
		if  (myWeb.error == null) {
			// Any "/?" in the reply becomes "?" before the address is opened.
			Application.OpenURL(myWeb.textResult.ToString().Replace("/?","?"));
		}
		
		//Delete KC-Web
		myWeb.destroyInstance ();
	}	
	
}
