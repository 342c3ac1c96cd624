/*
 * Draws one textured button that loads the scene at build index HomeLevelNumber. Its position and
 * size come from a layout designed at 1920 pixels wide and scaled to the current screen width.
 * OnGUI recomputes the scale each call, so the button follows resolution changes.
 */
using UnityEngine;

public class IconBackToMenu: MonoBehaviour {
	
	Vector3 GUIsF;
	public GUISkin guiSkin;
	public Texture2D backtomenuTexture;
	public int HomeLevelNumber = 16;

	public int yFactor_iOS = 190;

	public int yFactor_Android = 210;

	public int xFactor_iOS = 380;
	public int xFactor_Android = 380;
	
	private int yFactor = 210;
	
	private int xFactor = 380;
	
	private float guiRatioy;
	private float guiRatiox;
	private float guiRatio;
	private float sWidth;
	private float halfwidth;
	
	void Start () {
		sWidth = Screen.width;
		// Right of centre by 10 pixels less than half the width. With a 960-wide screen: ratio 0.5
		// and halfwidth 470, so the button sits at (660, 105) and is 507x61.
		halfwidth = (Screen.width / 2)-10;
		guiRatio = sWidth/1920f;
		GUIsF = new Vector3(guiRatio,guiRatio,1f);
	}
	
	void OnGUI () {
		sWidth = Screen.width;
		halfwidth = (Screen.width / 2)-10;
		guiRatio = sWidth/1920f;
		GUIsF = new Vector3(guiRatio,guiRatio,1f);
		
		// OnGUI applies the Android offsets on every platform.
		yFactor = yFactor_Android;
		xFactor = xFactor_Android;
		
		if(GUI.Button(new Rect ( halfwidth+(xFactor*GUIsF.x), (yFactor*GUIsF.y), 1014f*GUIsF.x, 122f*GUIsF.y ), backtomenuTexture,guiSkin.button))	{
			Application.LoadLevel(HomeLevelNumber);
		}
		

	}
}
