/*
 * Builds the entry page for portrait or landscape from one of two prefabs and draws a draggable
 * window with the frame rate and an orientation switch. Start sets the frame cap and builds the
 * page for isPortraitMode. Each rebuild first destroys both copies, so at most one page exists. A
 * HomeButtonPressedInGame value of 1 goes straight to the level manager, using the same
 * activate-or-load search as ButtonStart. Update averages the frame rate over updateInterval
 * seconds of unscaled time.
 */
using UnityEngine;
using GalneNex;
using JalbeNor;

namespace GalneNex{
public class EntryPageTool : MonoBehaviour
{
	public GameObject portraitPrefab;
	public GameObject landscapePrefab;
	
	public bool forceLoadScene = false;
	
	public string sceneName = "Level_Manager";
	public string activatePrefabInScene = "LEVEL_MANAGER";
	
	public bool drawWindow = true;
	public bool isPortraitMode = true;
	public int fpsLimit = 300;
	public float updateInterval = 0.5f;
	
	
	private GameObject portraitGameObject;
	private GameObject landscapeGameObject;
	
	private float accum = 0.0f; 
	private int frames = 0; 
	private float timeleft;
	private string format;
	private float fps;

	/// <summary>
	/// Start moves x so the right edge sits near the screen edge, e.g. 1080 − 333×1.275 ≈ 655.4.
	/// </summary>
	private Rect windowRect = new Rect(0, 0, 333, 40);
	
	void Start()
	{
		portraitGameObject = landscapeGameObject = null;
		
		Application.targetFrameRate = fpsLimit;
		
	    timeleft = updateInterval;
		
	    windowRect.x = Screen.width - windowRect.width*1.275f;
		
		if(isPortraitMode)
			InitPortrait();
		else
			InitLandscape();
		
	}
	
	void Update()
	{

	   timeleft -= Time.unscaledDeltaTime; 
	   // This adds the frame's rate times timeScale, e.g. 50 at 0.02 s, and 0 while paused, so a
	   // paused game shows a lower figure.
	   accum += Time.timeScale/Time.unscaledDeltaTime; 
	   ++frames;
        
	   // Interval ended - update GUI text and start new interval 
	   if( timeleft <= 0.0 ) 
	   { 
			// This is the mean of the per-frame rates, not frames over time, e.g. 20 frames
			// summing to 1000 give 50.
			fps = (accum/frames); 
			format = System.String.Format("{0:F0}", fps); 
	        timeleft = updateInterval; 
	        accum = 0.0f; 
	        frames = 0; 
	   }
	}
	
	
	void OnGUI()
	{
		if(drawWindow)
		{
			DrawWindowFPS();
		}
		
	}
	
	void DrawWindowFPS()
	{
		// Storing the returned rect keeps the window where it was dragged; 23 is its window id.
		windowRect = GUILayout.Window(23, windowRect, DoControlsWindow, "Entry Page Tool");
	}
	
	void DoControlsWindow(int windowID)
	{
		GUILayout.BeginHorizontal();
		
		// Only the other orientation's button is drawn, and clicking it rebuilds the page inside
		// the GUI callback.
		if(!isPortraitMode && GUILayout.Button("Portrait", GUILayout.Width(200),  GUILayout.Height(55)))
		{
			isPortraitMode = true;
			InitPortrait();
		}
		else if(isPortraitMode && GUILayout.Button("Landscape", GUILayout.Width(200),  GUILayout.Height(55)))
		{
			isPortraitMode = false;
			InitLandscape();
		}
		
		
		GUILayout.FlexibleSpace();

		GUILayout.Label("FPS: "+format);	

		GUILayout.EndHorizontal();
		
        GUI.DragWindow();

	}

	
	void InitPortrait()
	{

		if(portraitGameObject != null)
		{
			DestroyImmediate(portraitGameObject);
		}		
		
		if(landscapeGameObject != null)
		{
			DestroyImmediate(landscapeGameObject);
		}		
		
		portraitGameObject = Instantiate(portraitPrefab);
		// Removing the "(Clone)" suffix gives the instance the prefab's exact name for lookups by
		// name.
		portraitGameObject.name = portraitGameObject.name.Replace("(Clone)", string.Empty);
		portraitGameObject.SetActive(true);
		
		// A stored 1 skips the entry page and opens the level manager.
		if(PlayerPrefs.GetInt("HomeButtonPressedInGame", 0) == 1)
		{
			StartLevelManager();
		}
		else if(!portraitGameObject.activeSelf || GameObject.Find("ENTRY_PAGE_PORTRAIT") == null)
		{
			PlayerPrefs.SetInt("HomeButtonPressedInGame", 0);
			
			if(!Application.isLoadingLevel)
				Application.LoadLevelAsync(Application.loadedLevelName);	//this method should be used
		}
		
	}
	
	void InitLandscape()
	{
		if(portraitGameObject != null)
		{
			DestroyImmediate(portraitGameObject);
		}		
		
		if(landscapeGameObject != null)
		{
			DestroyImmediate(landscapeGameObject);
		}		
		
		
		landscapeGameObject = Instantiate(landscapePrefab);
		landscapeGameObject.name = landscapeGameObject.name.Replace("(Clone)", string.Empty);
		landscapeGameObject.SetActive(true);
		
		if(PlayerPrefs.GetInt("HomeButtonPressedInGame", 0) == 1)
		{
			StartLevelManager();
		}
		else if(!landscapeGameObject.activeSelf || GameObject.Find("ENTRY_PAGE_LANDSCAPE") == null)
		{
			PlayerPrefs.SetInt("HomeButtonPressedInGame", 0);
			
			if(!Application.isLoadingLevel)
				Application.LoadLevelAsync(Application.loadedLevelName);	//this method should be used
		}
		
	}
	
	void StartLevelManager()
	{

		// Skips the search entirely.
		if(forceLoadScene)
		{
			Application.LoadLevel(sceneName);
			return;
		}

			bool found = false;
			
			foreach(GameObject go in Resources.FindObjectsOfTypeAll( typeof(GameObject) ) as GameObject[])
			{
				if(activatePrefabInScene+"_LANDSCAPE" == go.name
				   ||
				   activatePrefabInScene+"_PORTRAIT" == go.name
				   ||
				   activatePrefabInScene+"_TOOL" == go.name)
				{
					go.SetActive(true);
					found = true;
				}
			}
			
			// Once a level-manager object is switched on, both the prefab reference and the live
			// page for the current orientation are deactivated.
			if(found)
			{
				if(isPortraitMode)
				{
					portraitPrefab.SetActive(false);
					portraitGameObject.SetActive(false);
				}
				else
				{
					landscapePrefab.SetActive(false);
					landscapeGameObject.SetActive(false);
				}
			}
			else
			{
				Application.LoadLevel(sceneName);
			}
	}

}
}
