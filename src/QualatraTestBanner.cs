/*
 * Draws a clickable banner image over every scene with immediate-mode GUI. One instance persists
 * across scene loads and removes itself once an ad scene is loaded. Start captures the screen size
 * and calls CreateHouseAdBanner, which picks a scale factor from screen and texture size and
 * places the banner rectangle by the enabled position flags. OnGUI then draws a black strip and
 * the texture over it, and both open the same fixed URL when pressed.
 */
using UnityEngine;

using System.Security;

/***
 * 
 * QualatraTestBanner
 * 
 */
 
public class QualatraTestBanner : MonoBehaviour {

    public bool printDebug;


    private WWWForm form;


	public Texture2D houseAdBanner;
		
	public bool LeftTop;	
	public bool MiddleTop;
	public bool RightTop;
	public bool LeftMiddle;
	public bool Middle;
	public bool RightMiddle;
	public bool LeftBottom;	
	public bool MiddleBottom;
	public bool RightBottom;
		
	public float houseAdBannerSizeWidth= 320f;	
	public float houseAdBannerSizeHeight= 50f;	
		
	public int marginOverall;	
	public int marginLeft;	
	public int marginRight;			
	public int marginTop;	
	public int marginBottom;	
	
	private float myProportion;
	private float adX;
	private float adY;
	private float adBackgroundX;
	private float adBackgroundY;
	private float placingx;
	private float placingy;
	private	float sWidth;
	private	float sHeigth;
	
	private Rect rectIcon;
	private float rectIconSize;
	private float rectIconX;
	private float rectIconY;
	
	public GUIStyle myGuiStyle;
		
	private bool createdHouseAdBanner;

	
	
	/// <summary>
	/// A duplicate from a newly loaded scene destroys itself, so only the first banner stays.
	/// </summary>
	void Awake() {
		Object[] objs = FindObjectsOfType(GetType());
	    if (objs.Length >= 2) {
		    Destroy(gameObject);
        }
    }

    void Start() {
	
	   DontDestroyOnLoad(gameObject);	
	   
	   form = new WWWForm();
		
	   // The screen size is read once, so later size or orientation changes do not move the
	   // banner.
	   sWidth= Screen.width;
       sHeigth= Screen.height;	   
	   
	   placingx= sWidth/2.0f;
       placingy= sHeigth/2.0f;	   
	
	   // Creating the Staff
	   CreateHouseAdBanner();	

	}
	

	void CreateHouseAdBanner() {
		
		// Takes the smaller of two ratios and swaps the texture axes in landscape. A 720x1280
		// portrait screen with a 320x50 texture gives min(25.6, 2.25) = 2.25, so the banner is 720
		// by 112.5.
		float pHelp1= (float)Screen.height/houseAdBanner.height;
        float pHelp2= (float)Screen.width/houseAdBanner.width;
		if(Screen.height < Screen.width) {
		   pHelp1= (float)Screen.height/houseAdBanner.width;
           pHelp2= (float)Screen.width/houseAdBanner.height;
		}
			
		if(pHelp1 < pHelp2) {
			myProportion= pHelp1;
		} else {
			myProportion= pHelp2;
		}
		
		// The flags are checked in order and a later true flag overwrites an earlier one; if no
		// flag is set, adX and adY stay 0 at the top left.
		if(LeftTop) {
			adX= (marginOverall+marginLeft)*myProportion;
			adY= (marginOverall+marginTop)*myProportion;
		}		
		
		if(MiddleTop) {
			adX= placingx-(houseAdBannerSizeWidth/2f)*myProportion;
			adY= (marginOverall+marginTop)*myProportion;
		}		
		
		if(RightTop) {
			// Right alignment subtracts the scaled width and margins: with 720 pixels, width 320,
			// no margins and scale 2.25, adX is 0.
			adX= sWidth-(houseAdBannerSizeWidth+marginOverall+marginRight)*myProportion;
			adY= (marginOverall+marginTop)*myProportion;
		}		
		
		if(LeftMiddle) {
			adX= (marginOverall+marginLeft)*myProportion;
			adY= placingy-(houseAdBannerSizeHeight/2f)*myProportion;
			// Only middle and bottom positions move the strip; for top positions adBackgroundY
			// stays 0.
			adBackgroundY= adY;
		}		
		
		if(Middle) {
			adX= placingx-(houseAdBannerSizeWidth/2f)*myProportion;
			adY= placingy-(houseAdBannerSizeHeight/2f)*myProportion;
			adBackgroundY= adY;
		}		
		
		if(RightMiddle) {
			adX= sWidth-(houseAdBannerSizeWidth+marginOverall+marginRight)*myProportion;
			adY= placingy-(houseAdBannerSizeHeight/2f)*myProportion;
			adBackgroundY= adY;
		}
		
		if(LeftBottom) {
			adX= (marginOverall+marginLeft)*myProportion;
			adY= sHeigth-(houseAdBannerSizeHeight+marginOverall+marginBottom)*myProportion;
			adBackgroundY= adY;
		}		
		
		if(MiddleBottom) {
			adX= placingx-(houseAdBannerSizeWidth/2f)*myProportion;
			adY= sHeigth-(houseAdBannerSizeHeight+marginOverall+marginBottom)*myProportion;
			adBackgroundY= adY;
		}		
		
		if(RightBottom) {
			adX= sWidth-(houseAdBannerSizeWidth+marginOverall+marginRight)*myProportion;
			adY= sHeigth-(houseAdBannerSizeHeight+marginOverall+marginBottom)*myProportion;
			adBackgroundY= adY;
		}
		
		// The size is the configured banner size times the scale factor, not the texture size.
		rectIcon= new Rect(adX, adY, houseAdBannerSizeWidth*myProportion, houseAdBannerSizeHeight*myProportion);
		rectIconSize= rectIcon.width;
		rectIconX= rectIcon.x;
		rectIconY= rectIcon.y;
		
		createdHouseAdBanner= true;
	}


    void Update()
    {
		
		// Checked every frame, so the banner is removed on the first frame an ad scene is loaded.
		if(Application.loadedLevelName=="PrePostAd" ||
           Application.loadedLevelName=="PreAd" ||
		   Application.loadedLevelName=="PreAdPostAd") {
		   Destroy(gameObject);	
		}
	}

	
	void OnGUI()
	{

        // The very low depth draws this GUI over OnGUI scripts that use a higher depth.
        GUI.depth = -1100000;
		
		Matrix4x4 svMat = GUI.matrix;
		
		// Buttons with empty text show only the style background, which is set to the banner
		// texture each frame.
		myGuiStyle.normal.background= houseAdBanner;			
		
		GUI.color= new Color(0f, 0f ,0f, 1f);
		// The strip spans the whole screen width from adBackgroundX, which stays 0, and reaches 2
		// pixels above and below the banner.
		if(GUI.Button(new Rect(adBackgroundX,adBackgroundY-2f,Screen.width,rectIcon.height+4f),string.Empty)) {
		   Application.OpenURL("market://details?id=com.example.gingerbreadrun");
		}
		
		// The tint is reset to white so the texture keeps its own colours.
		GUI.color= new Color(1f, 1f ,1f, 1f);			
		if(GUI.Button(rectIcon,string.Empty,myGuiStyle)) {
		   Application.OpenURL("market://details?id=com.example.gingerbreadrun");
		}	
		
		GUI.matrix = svMat;
		
    }
	
}
