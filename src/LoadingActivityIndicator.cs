/*
 * Keeps one persistent instance that draws a background and a rotating loading image at the screen
 * centre through OnGUI. Update sets ObjectActive from Application.isLoadingLevel. Setting timeOut
 * hides the indicator for the next three frames, then timeOut clears itself.
 */
using UnityEngine;
public class loadingActivityIndicator : MonoBehaviour {

	private bool ObjectActive;
	public Texture2D loadImage;
	public Texture2D backgroundTexture;
	private float guiRatio;
	private float sWidth;
	private float sHeigth;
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
	private float myProportion;
	private float imageSizeY;
	private float imageSizeX;
	private float rotAngle;
	private float savedTime;
	public bool timeOut;
	private int timeCount = 4;
	public int setToFront = -3000000;
	
	
	void Awake()
	{
		// The count includes this instance, so when a second one wakes it finds two and destroys
		// its own GameObject, and the first stays.
		Object[] objs = FindObjectsOfType(GetType());
		if (objs.Length >= 2)
		{
			// if there are two or more... remove the additonal ones
			Destroy(gameObject);
		}

		DontDestroyOnLoad(this);
	}
    
	void OnGUI() 
	{
		if(ObjectActive)
		{
			float proportionHeight = (float)Screen.height / loadImage.height;
			float proportionWidth  = (float)Screen.width / loadImage.width;
			
			// The smaller ratio keeps the image inside the screen. For example, a 1920x1080 screen
			// with a 512x512 image gives 2.109 for height and 3.75 for width, so 2.109 is used.
			if(proportionHeight<proportionWidth)
			{
				myProportion = proportionHeight;
			} else
			{
				myProportion = proportionWidth;
			}
			
			Matrix4x4 svMatrix = GUI.matrix;
			
		
			// The angle steps 30 degrees at most once per 0.1 s of real time, so a full turn of 12
			// steps takes about 1.2 s at any frame rate.
			if(savedTime<Time.realtimeSinceStartup)
			{
				rotAngle =rotAngle +  30;
				if(rotAngle>=360f)
				{
					rotAngle = 0f;
				}
		
				savedTime = Time.realtimeSinceStartup+0.1f;
			}
			
			// ALWAYS SHOW ON TOP
			GUI.depth = setToFront;
			
			Vector2 pivot = new Vector2(Screen.width/2, Screen.height/2);
		
			// Both textures use the same rect, a fifth of the fitted image size, centred on
			// screen. The background is drawn before the rotation, so only loadImage spins.
			GUI.DrawTexture( new Rect(Screen.width/2f-((loadImage.width/2f)*myProportion/5), Screen.height/2f-((loadImage.height/2f)*myProportion/5), loadImage.width*myProportion/5, loadImage.height*myProportion/5), backgroundTexture);			
			GUIUtility.RotateAroundPivot(rotAngle, pivot);
			GUI.DrawTexture( new Rect(Screen.width/2f-((loadImage.width/2f)*myProportion/5), Screen.height/2f-((loadImage.height/2f)*myProportion/5), loadImage.width*myProportion/5, loadImage.height*myProportion/5), loadImage);
			
			// Restores the saved matrix so the rotation does not carry over to later GUI drawing.
			GUI.matrix = svMatrix;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Application.isLoadingLevel)
		{
			ObjectActive = true;
		}
		
		if(!Application.isLoadingLevel)
		{	
			ObjectActive = false;
		}
		
		if(timeOut)
		{
			timeCount = timeCount-1;
			if(timeCount>0)
			{
				ObjectActive = false;	
			} else
			{
				timeCount = 4;
				timeOut = false;
			}
		}
	}
}
