/*
 * Shows a clickable house-ad banner through OnGUI at one of nine screen placements. createBanner,
 * ShowAd, RefreshAd and Start (when testBannerOnStart is set) all lead to CreateHouseAdBanner.
 * That method scales the configured banner size by a fit ratio taken from houseAdBanner, which
 * Awake sets to bannerAndroidIOS, then stores the rect and sets showHouseAdBanner. RemoveAd clears
 * that flag, and CheckAd reports it as a string.
 */
using UnityEngine;

public class QualatraHouseAd : MonoBehaviour {
	
	public enum placementList
	{
		LeftTop,
		MiddleTop,
		RightTop,
		LeftMiddle,
		Middle,
		RightMiddle,
		LeftBottom,
		MiddleBottom,
		RightBottom
	}
	
	[SerializeField]
	public placementList placement = placementList.MiddleBottom;
	[Space(20)]
	public float bannerWidth = 320f;
	public float bannerHeight = 50f;
	[Space(20)]
	public Texture2D bannerAndroidIOS;
	public Texture2D bannerWindowsPhone;
	private Texture2D houseAdBanner;
	public GUIStyle myGuiStyle;
	[Space(20)]
	public bool debug;
	public bool printDebugLog;
	public bool printDebugStreamer;
	public bool testBannerOnStart;
	/// <summary>
	/// These margins are private and have no assignment here, so they stay 0 and edge placements
	/// sit flush against the screen edges.
	/// </summary>
	private int marginOverall;
	private int marginLeft;
	private int marginRight;
	private int marginTop;
	private int marginBottom;
	private float myProportion;
	private float adX;
	private float adY;
	private float adBackgroundX;
	private float adBackgroundY;
	
	// Portrait-Mode:	 	480x800	
	// 				 	480 x	800 y
	// Landscape-Mode:		800x480	
	// 					800 x	480 y
	
	// screen-Half-Pixelpositions 
	private float placingx;
	private float placingy;
	
	// Screenwidth and Screenhight
	private float sWidth;
	private float sHeigth;
	
	// Absolute Banner Size inkl. Proportion
	private Rect rectBanner;
	
	private bool showHouseAdBanner;
	    
	private void Awake()
	{
		houseAdBanner = bannerAndroidIOS;
	}
	
	public void createBanner()
	{
		if(debug) { debugger("Create House Ad Banner"); }
		CreateHouseAdBanner();
	}
		
	public void RemoveAd()
	{
		// Only hides the banner; rectBanner is kept until the next createBanner recomputes it.
		showHouseAdBanner = false;
	}
	
	public void ShowAd()
	{
		createBanner();	
	}
	
	public void RefreshAd()
	{
		createBanner();	
	}
	
	public string CheckAd()
	{
		if(showHouseAdBanner)
		{
			return "adOK";	
		}
		return "adNotOK";	
	}
	
	// Use this for initialization
	void Start () 
	{		
		if(testBannerOnStart)
		{
			debugger("Force Create Banner on Start.");
			CreateHouseAdBanner();
		} 
	}
	
	// create a banner and place it on the screen like the placement (Enum) says
	void CreateHouseAdBanner()
	{
	    if(debug) { debugger("CreateHouseAdBanner()---houseAdBanner.height=" + houseAdBanner.height + " / houseAdBanner.width=" + houseAdBanner.width ); }
			
		// set overall values
		sWidth = Screen.width;
		sHeigth = Screen.height;
		placingx = sWidth/2;
		placingy = sHeigth/2;
				
		float proportionHeight = (float)Screen.height / houseAdBanner.height;
		float proportionWidth  = (float)Screen.width / houseAdBanner.width;
		
		// In landscape, the texture's width and height swap places in the ratios. For example, an
		// 800x480 screen and a 320x50 texture give 480/320 = 1.5 and 800/50 = 16.
		if(Screen.height < Screen.width)
		{
			proportionHeight = (float)Screen.height / houseAdBanner.width;
			proportionWidth  = (float)Screen.width / houseAdBanner.height;
		}
		
		// The smaller ratio wins, so 1.5 in the example above.
		if(proportionHeight<proportionWidth)
		{
			myProportion = proportionHeight;
		} else
		{
			myProportion = proportionWidth;
		}
		

		
		// logo left;Top
		if(placement == placementList.LeftTop)
		{
			adX= (marginOverall+marginLeft)*myProportion;
			adY= (marginOverall+marginTop)*myProportion;
	    }

		// logo Center;Top
		if(placement == placementList.MiddleTop)
		{
			// Centres horizontally. With the example, 400 - 320/2*1.5 = 160.
			adX= placingx - (bannerWidth/2*myProportion);
			adY= (marginOverall + marginTop)*myProportion;
		}
		
		// logo right;Top
		if(placement == placementList.RightTop)
		{
			// Right edge minus the scaled banner width and right margins; the example gives 800 -
			// 480 = 320.
			adX= sWidth - (bannerWidth+marginOverall+marginRight)*myProportion;
			adY= (marginOverall+marginTop)*myProportion;
		}
			
		// logo left;Middle
		if(placement == placementList.LeftMiddle)
		{
			adX= (marginOverall + marginLeft)*myProportion;
			adY= placingy - (bannerHeight/2*myProportion);
			
			// Middle and bottom placements copy adY into adBackgroundY; top placements leave it as
			// it was.
			adBackgroundY = adY;
		}

		// logo Center;Middle
		if(placement == placementList.Middle)
		{
			adX= placingx - (bannerWidth/2*myProportion);
			adY= placingy - (bannerHeight/2*myProportion);
			
			adBackgroundY = adY;
		}
		
		// logo right;Middle
		if(placement == placementList.RightMiddle)
		{
			adX= sWidth - (bannerWidth + marginOverall + marginRight)*myProportion;
			adY= placingy - (bannerHeight/2*myProportion);
			
			adBackgroundY = adY;
		}
		
		// logo left;bottom
		if(placement == placementList.LeftBottom)
		{
			adX= (marginOverall + marginLeft)*myProportion;
			// Bottom edge minus the scaled height and margins; the example gives 480 - 50*1.5 =
			// 405.
			adY= sHeigth - (bannerHeight + marginOverall + marginBottom)*myProportion;	
			
			adBackgroundY = adY;
		}
		
		// logo Center;bottom
		if(placement == placementList.MiddleBottom)
		{
			adX= placingx - (bannerWidth/2*myProportion);
			adY= sHeigth - (bannerHeight + marginOverall + marginBottom)*myProportion;	
			
			adBackgroundY = adY;
		}

		// logo right;bottom
		if(placement == placementList.RightBottom)
		{
			adX= sWidth - (bannerWidth + marginOverall + marginRight)*myProportion;
			adY= sHeigth - (bannerHeight + marginOverall + marginBottom)*myProportion;		
			
			adBackgroundY = adY;
		}
			
		// The size comes from bannerWidth and bannerHeight, not the texture: 320x50 at 1.5 becomes
		// 480x75.
		rectBanner = new Rect (adX,adY,(bannerWidth)*myProportion,(bannerHeight)*myProportion);
		
		showHouseAdBanner = true;
	}

	void OnGUI() 
	{
		if(showHouseAdBanner)
		{
			// A negative depth draws above GUI that uses higher depth values.
			GUI.depth = -90000000;		
			
			Matrix4x4 saveMatrix = GUI.matrix;
			
			myGuiStyle.normal.background = houseAdBanner;
				
			// Black tint for the strip behind the banner; it is reset to white before the banner
			// so the texture keeps its own colours.
			GUI.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			
			if(debug) { debugger("adBackgroundX=" + adBackgroundX + ",adBackgroundY-2f=" + adBackgroundY+ ",Screen.width=" + Screen.width+ ",rectBanner.height+4f=" + rectBanner.height); }
			
			// The strip spans the screen width starting at adBackgroundX, which has no assignment
			// here and stays 0. It reaches 2 px above and 2 px below the banner.
			if ( GUI.Button(new Rect(adBackgroundX,adBackgroundY-2f,Screen.width,rectBanner.height+4f), string.Empty))
			{
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
			}
		
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
			// myGuiStyle's normal background was set to the banner texture above, so this button
			// shows the banner image.
			if ( GUI.Button(rectBanner, string.Empty, myGuiStyle) )
			{
				Application.OpenURL("market://details?id=com.example.app");
			}	
			
			GUI.matrix = saveMatrix;
		}
	}
	
	/// <summary>
	/// Sends the message to the Unity log, DebugStreamer.messages, or both, by the two print flags.
	/// The debug flag only gates the callers, and Start calls this without checking it.
	/// </summary>
	void debugger(string value)
	{
		if(printDebugLog) { Debug.Log("Qualatra House Ad - " + value); }
		if(printDebugStreamer) { DebugStreamer.messages.Add("Qualatra House Ad - " + value); }
	}
}
