/*
 * Draws a fixed icon as a GUI button at one of nine screen anchors and opens a web page when
 * pressed, unless the global variables mark the app as premium. Awake caches the screen size,
 * Start works out the scale from the icon texture and then places it through createIcon, and OnGUI
 * draws from those results each frame.
 */
using UnityEngine;

public class facebookLink : MonoBehaviour  {
		
	private float guiRatio;
	private float placingx, placingy;
	private float sWidth, sHeigth;
	
	public Texture2D facebookIcon;
	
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
	
	private bool premiumApp;
	
	public GUIStyle myGuiStyle;
	
	
	void Awake(){
		
		sWidth = Screen.width;
		sHeigth = Screen.height;

		placingx = sWidth/2;
		placingy = sHeigth/2;
		

       


    }
	
	
	/// <summary>
	/// Needs facebookIcon assigned. The smaller of the screen-to-texture ratios is used, so a 64x64
	/// icon on a 1920x1080 screen gives 1080/64 = 16.875.
	/// </summary>
	void Start (){

		
			float myScreenRatioImagex = (float)Screen.height/facebookIcon.height;
			float myScreenRatioImagey = (float)Screen.width/facebookIcon.width;
			
			if(myScreenRatioImagex < myScreenRatioImagey){
				
				myProportion = myScreenRatioImagex;
				
			}else{
				
				myProportion = myScreenRatioImagey;
				
			}
		
		
		// Without the global object premiumApp stays false and the button is shown.
		if(GameObject.Find("_KC Global Variable - do not destroy")){
			
			premiumApp = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().premiumApp;
			
		}
		
		
		createIcon();
		
		
	}

	
	
	/// <summary>
	/// Uses the same placement formulas as the anchor flags; the last true flag wins, and with none
	/// set the icon stays at (0,0).
	/// </summary>
	void createIcon(){
			
			
			if(LeftTop){
				
				adX = (marginOverall + marginLeft) * myProportion;
				adY = (marginOverall + marginTop)  * myProportion;
				
			}
			
			if(MiddleTop){
				
				adX = placingx - ((iconSize/2)*myProportion);
				adY = (marginOverall + marginTop) * myProportion;
				
			}
			
			if(RightTop){
				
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
			

			
	}

	
	
	
	void OnGUI (){
		
		if(!premiumApp){
			
		// Depth 0 draws beneath GUI given a negative depth, such as the large negative value
		// appSpot uses.
		GUI.depth = 0;
		myGuiStyle.normal.background = facebookIcon;
		
		if(GUI.Button(new Rect(adX, adY, iconSize*myProportion, iconSize*myProportion), string.Empty, myGuiStyle)){
				
			Application.OpenURL("http://www.facebook.com/examplegamestudio");
				
			}			
			
		}
		
		
	}

	
	
	/// <summary>
	/// Opens the app-scheme link first, then the web link if no more than one second of level time
	/// has passed since that call.
	/// </summary>
	void OpenFacebookPage(){
	
		float timestamp = Time.timeSinceLevelLoad;
	
		Application.OpenURL("facebook://www.facebook.com/examplegamestudio");
	
		if(Time.timeSinceLevelLoad - timestamp <= 1.0) {
			
			Application.OpenURL("http://www.facebook.com/examplegamestudio");
			
		}
		

	}
	
	
	


}
