/*
 * Detects a slow device from frame timing and lowers the screen resolution by one of four
 * configured dividers, then reloads or loads a scene so it runs at the smaller size. Entry points
 * either compute the size now (optimizeScreenResolutionNow) or compute it and later apply it while
 * loading a level (calculateOptimization, LoadLevel, LoadLevelAndOptimize). StartSceneAfterWait is
 * the shared path that starts or reuses the static async load with activation held back, stores
 * the chosen size on the global-variables object, calls Screen.SetResolution and then releases
 * activation. The slow flag and sizes stored on the global-variables object let Awake reapply or
 * undo the reduction in each new scene. OnGUI draws a spinning load image while the change is in
 * progress.
 */
using UnityEngine;
using System.Collections;

public class OptimizeScreen : MonoBehaviour {

	public GameObject GlobalVariables;
	
	/// <summary>
	/// Local copy of the slow flag kept on the global-variables object; once true, the timing
	/// checks no longer pick a new size.
	/// </summary>
	private bool optimizeAppSlow = false;
	private int myOriginalWidth;
	private int myOriginalHeight;
	
	public bool resetToOriginalResolution = false;
	
	[Space(20)]
	public bool debugShowSpeed = false;
	
	[Space(20)]
	public bool activateLevel1 = true;
	/// <summary>
	/// Thresholds are in seconds per frame; a level applies when the measured frame time is above
	/// its value (0.04 s is below 25 fps). The _IOS and _WP8 values replace these in Awake on those
	/// platforms.
	/// </summary>
	public float level1DeltaTime = 0.04f;
	public float level1ResolutionDivider = 1.5f;
	public float level1DeltaTime_IOS = 0.04f;
	public float level1ResolutionDivider_IOS = 1.1f;
	public float level1DeltaTime_WP8 = 0.04f;
	public float level1ResolutionDivider_WP8 = 1.1f;
	public bool testSlowVersionLevel1 = false;
	
	[Space(20)]
	public bool activateLevel2 = true;
	public float level2DeltaTime = 0.05f;
	public float level2ResolutionDivider = 2.0f;
	public float level2DeltaTime_IOS = 0.05f;
	public float level2ResolutionDivider_IOS = 1.2f;
	public float level2DeltaTime_WP8 = 0.05f;
	public float level2ResolutionDivider_WP8 = 1.2f;
	public bool testSlowVersionLevel2 = false;
	
	[Space(20)]
	public bool activateLevel3 = true;
	public float level3DeltaTime = 0.06f;
	public float level3ResolutionDivider = 2.0f;
	public float level3DeltaTime_IOS = 0.06f;
	public float level3ResolutionDivider_IOS = 1.3f;
	public float level3DeltaTime_WP8 = 0.06f;
	public float level3ResolutionDivider_WP8 = 1.3f;
	public bool testSlowVersionLevel3 = false;

	[Space(20)]
	public bool activateLevel4 = true;
	public float level4DeltaTime = 0.07f;
	public float level4ResolutionDivider = 2.5f;
	public float level4DeltaTime_IOS = 0.07f;
	public float level4ResolutionDivider_IOS = 1.5f;
	public float level4DeltaTime_WP8 = 0.07f;
	public float level4ResolutionDivider_WP8 = 1.5f;
	public bool testSlowVersionLevel4 = false;
	
	private bool showOptimize = false;
	public Texture2D backgroundTexture;
	public Texture2D loadImage;
	private float rotAngle = 0.0F;
	private float savedTime;
	private float myProportion;
	public int optimizeScreenGUIDepth = -10000000;
	
	private float GUIwidth = Screen.width;
	private float GUIheight = Screen.height;
	
	
	/// <summary>
	/// Size chosen by calculateOptimization; 0 for both means no size has been chosen yet.
	/// </summary>
	private int calculatedWidth;
	private int calculatedHeight;
	
	/// <summary>
	/// Static, so one pending load is shared by every instance and survives scene changes until
	/// StartSceneAfterWait sets it back to null.
	/// </summary>
	public static AsyncOperation async = null;
	/// <summary>
	/// 0 means reload the current scene by name instead of loading by index.
	/// </summary>
	private int levelNumber = 0;
	
	private bool RemoveGUI = false;
	
	void Awake(){

		// Copies the platform values into the generic fields, because every later check reads only
		// the generic ones.
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			level1ResolutionDivider = level1ResolutionDivider_IOS;
			level2ResolutionDivider = level2ResolutionDivider_IOS;
			level3ResolutionDivider = level3ResolutionDivider_IOS;
			level4ResolutionDivider = level4ResolutionDivider_IOS;

			level1DeltaTime = level1DeltaTime_IOS;
			level2DeltaTime = level2DeltaTime_IOS;
			level3DeltaTime = level3DeltaTime_IOS;
			level4DeltaTime = level4DeltaTime_IOS;
		}

		if(Application.platform == RuntimePlatform.WP8Player ){
			level1ResolutionDivider = level1ResolutionDivider_WP8;
			level2ResolutionDivider = level2ResolutionDivider_WP8;
			level3ResolutionDivider = level3ResolutionDivider_WP8;
			level4ResolutionDivider = level4ResolutionDivider_WP8;
			
			level1DeltaTime = level1DeltaTime_WP8;
			level2DeltaTime = level2DeltaTime_WP8;
			level3DeltaTime = level3DeltaTime_WP8;
			level4DeltaTime = level4DeltaTime_WP8;
		}

		if(GameObject.Find("_KC Global Variable - do not destroy") ){
			optimizeAppSlow = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow;
		}
		
		// Runs only after an earlier scene marked the app as slow; it either restores the original
		// size or reapplies the saved reduced size.
		if(optimizeAppSlow ){
			if( Application.loadedLevelName == "PrePostAd" || Application.loadedLevelName == "VideoAd" || resetToOriginalResolution == true ){
				if( GameObject.Find("_KC Global Variable - do not destroy") ){ 
					myOriginalWidth = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalWidth;
					myOriginalHeight = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalHeight;
					if(Screen.width != myOriginalWidth || Screen.height != myOriginalHeight){
						// doNotSave is true, so the reduced size saved on the global object is
						// kept and reapplied by the next ordinary scene.
						StartCoroutine( StartSceneAfterWait(myOriginalWidth, myOriginalHeight, true) );
					}
				}
			}
			else{
				if( GameObject.Find("_KC Global Variable - do not destroy") ){ 
					int savedWidth = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionWidth;
					int savedHeight = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionHeight;
					// Both dimensions must differ from the current screen and be positive; a size
					// of 0 means none was saved yet.
					if(savedWidth != Screen.width && savedHeight != Screen.height && savedWidth > 0 && savedHeight > 0){
						StartCoroutine( StartSceneAfterWait(savedWidth, savedHeight, false) );
					}
				}
			}
		}
	}
	
	
	public void calculateOptimization(){
		if(debugShowSpeed == true){
			Debug.Log("----------> calculateOptimization: ShowSpeed Message: Time.smoothDeltaTime: " + Time.smoothDeltaTime + " Time.deltaTime: " + Time.deltaTime + " <----------");
		}
		// smoothDeltaTime can be 0 before any frames have been measured, so deltaTime is used in
		// that case.
		float theDeltaTime = Time.smoothDeltaTime;
		if(theDeltaTime == 0.0f){
			theDeltaTime = Time.deltaTime;
		}
		// && binds tighter than ||, so any test flag enters this block even when the app is
		// already marked slow; only the inner block checks optimizeAppSlow.
		if(optimizeAppSlow == false && (activateLevel1 == true && theDeltaTime > level1DeltaTime || activateLevel2 == true && theDeltaTime > level2DeltaTime || activateLevel3 == true && theDeltaTime > level3DeltaTime || activateLevel4 == true && theDeltaTime > level4DeltaTime) || (testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4) ){
			if(testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4){
				Debug.LogWarning("testSlowVersion is still active for test in Optimize Screen Resolution!!!!");
			}
			if(optimizeAppSlow == false){
				optimizeAppSlow = true;
				if( GameObject.Find("_KC Global Variable - do not destroy") ){
					GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow = true;
				}
				float divider = 1.0f;
				int level = 0;
				// Levels are checked in order and later matches overwrite earlier ones, so the
				// highest level exceeded wins. Example with default values: 0.055 s exceeds levels
				// 1 and 2 but not 3, so the divider is 2.0 and 1920x1080 becomes 960x540.
				if(activateLevel1 == true && theDeltaTime > level1DeltaTime || testSlowVersionLevel1){
					divider = level1ResolutionDivider;
					level = 1;
				}
				if(activateLevel2 == true && theDeltaTime > level2DeltaTime || testSlowVersionLevel2){
					divider = level2ResolutionDivider;
					level = 2;
				}
				if(activateLevel3 == true && theDeltaTime > level3DeltaTime || testSlowVersionLevel3){
					divider = level3ResolutionDivider;
					level = 3;
				}
				if(activateLevel4 == true && theDeltaTime > level4DeltaTime || testSlowVersionLevel4){
					divider = level4ResolutionDivider;
					level = 4;
				}
				if(debugShowSpeed == true){
					Debug.Log("----------> calculateOptimization: I'm using Level " + level + " and the divider is " + divider + " <----------");
				}
				calculatedWidth = (int)(Screen.width/divider);
				calculatedHeight = (int)(Screen.height/divider);
			}
			optimizeAppSlow = true; 
		}
		// If a PreAd object exists, its next level starts loading now with activation held, and
		// LoadLevelAndOptimize later releases it.
		if( GameObject.Find("PreAd") ){
			LoadLevel( GameObject.Find("PreAd").GetComponent<CallJavaBridge>().nextLevel );
		}
	}
	public void LoadLevelAndOptimize(int level){
		Application.backgroundLoadingPriority = ThreadPriority.Normal;
		levelNumber = level;
		// Without a computed size, a saved size is used if both its dimensions differ from the
		// screen; otherwise timing is measured first in LoadLevelAndOptimizeNoNetwork.
		if(calculatedWidth == 0 && calculatedHeight == 0){
			if( GameObject.Find("_KC Global Variable - do not destroy") ){
				int savedWidth = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionWidth;
				int savedHeight = GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionHeight;
				if(savedWidth != Screen.width && savedHeight != Screen.height){
					calculatedWidth = savedWidth;
					calculatedHeight = savedHeight;
				}
			}
			if(calculatedWidth == 0 && calculatedHeight == 0){
				StartCoroutine( LoadLevelAndOptimizeNoNetwork(levelNumber) );
				return;
			}
		}
		if(calculatedWidth > 0 && calculatedHeight > 0){
			StartCoroutine(StartSceneAfterWait(calculatedWidth, calculatedHeight, false));
		}else{
			// No pending load: the level loads directly and activates by itself. A pending load
			// (from LoadLevel) is released through StartSceneAfterWait at the current size.
			if(async == null){
				if(levelNumber > 0){
					if(Application.isLoadingLevel == false){
						Application.LoadLevelAsync(levelNumber);
					}
				}else{
					if(Application.isLoadingLevel == false){
						Application.LoadLevelAsync(Application.loadedLevelName);
					}
				}
			}else{
				StartCoroutine(StartSceneAfterWait(Screen.width, Screen.height, false));
			}
		}
	}
	
	/// <summary>
	/// Waits ten frames so Time.smoothDeltaTime has frames to average before the slowness check.
	/// The branching after that matches LoadLevelAndOptimize.
	/// </summary>
	IEnumerator LoadLevelAndOptimizeNoNetwork(int level){
		levelNumber = level;
		for (int i = 0; i < 10; ++i) {
			yield return null;
		}
		if(calculatedWidth == 0 && calculatedHeight == 0){
			calculateOptimization();
		}
		if(calculatedWidth > 0 && calculatedHeight > 0){
			StartCoroutine(StartSceneAfterWait(calculatedWidth, calculatedHeight, false));
		}else{
			if(async == null){
				if(levelNumber > 0){
					if(Application.isLoadingLevel == false){
						Application.LoadLevelAsync(levelNumber);
					}
				}else{
					if(Application.isLoadingLevel == false){
						Application.LoadLevelAsync(Application.loadedLevelName);
					}
				}
			}else{
				StartCoroutine(StartSceneAfterWait(Screen.width, Screen.height, false));
			}
		}
	}
	
	/// <summary>
	/// Starts loading in the background at low priority and holds activation, so the scene stays
	/// unactivated until StartSceneAfterWait sets allowSceneActivation. Does nothing if a load is
	/// already pending or Unity is already loading a level.
	/// </summary>
	public void LoadLevel(int level){
		levelNumber = level;
		if(async == null){
			if(Application.isLoadingLevel == false){
				Application.backgroundLoadingPriority = ThreadPriority.Low;
				if(levelNumber > 0){
					async = Application.LoadLevelAsync(levelNumber);
				}else{
					async = Application.LoadLevelAsync(Application.loadedLevelName);
				}
				Application.backgroundLoadingPriority = ThreadPriority.Normal;
				async.allowSceneActivation = false;
			}
		}
	}

	/// <summary>
	/// Same selection as calculateOptimization but reads smoothDeltaTime directly and applies the
	/// new size at once by reloading through StartSceneAfterWait. In the ad scenes only the local
	/// flag is set; no size is applied or stored.
	/// </summary>
	public void optimizeScreenResolutionNow(){
		if(debugShowSpeed == true){
			Debug.Log("----------> ShowSpeed Message: Time.smoothDeltaTime: " + Time.smoothDeltaTime + " <----------");
		}
		if(optimizeAppSlow == false && (activateLevel1 == true && Time.smoothDeltaTime > level1DeltaTime || activateLevel2 == true && Time.smoothDeltaTime > level2DeltaTime || activateLevel3 == true && Time.smoothDeltaTime > level3DeltaTime || activateLevel4 == true && Time.smoothDeltaTime > level4DeltaTime) || (testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4) ){
			if(testSlowVersionLevel1 || testSlowVersionLevel2 || testSlowVersionLevel3 || testSlowVersionLevel4){
				Debug.LogWarning("testSlowVersion is still active for test in Optimize Screen Resolution!!!!");
			}
			if( Application.loadedLevelName != "PrePostAd" && Application.loadedLevelName != "VideoAd" && optimizeAppSlow == false){
				optimizeAppSlow = true;
				if( GameObject.Find("_KC Global Variable - do not destroy") ){
					GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow = true;
				}
				int level = 0;
				float divider = 1.0f;
				if(activateLevel1 == true && Time.smoothDeltaTime > level1DeltaTime || testSlowVersionLevel1){
					divider = level1ResolutionDivider;
					level = 1;
				}
				if(activateLevel2 == true && Time.smoothDeltaTime > level2DeltaTime || testSlowVersionLevel2){
					divider = level2ResolutionDivider;
					level = 2;
				}
				if(activateLevel3 == true && Time.smoothDeltaTime > level3DeltaTime || testSlowVersionLevel3){
					divider = level3ResolutionDivider;
					level = 3;
				}
				if(activateLevel4 == true && Time.smoothDeltaTime > level4DeltaTime || testSlowVersionLevel4){
					divider = level4ResolutionDivider;
					level = 4;
				}
				if(debugShowSpeed == true){
					Debug.Log("----------> calculateOptimization: I'm using Level " + level + " and the divider is " + divider + " <----------");
				}
				// Example: on iOS with frame time 0.065 s, level 3 gives divider 1.3, so 1300x750
				// becomes 1000x576 after truncation.
				int newWidth = (int)(Screen.width/divider);
				int newHeight = (int)(Screen.height/divider);
				StartCoroutine(StartSceneAfterWait(newWidth, newHeight, false));
			}
			optimizeAppSlow = true; 
		}
	}

	IEnumerator StartSceneAfterWait( int width , int height, bool doNotSave){
		Application.backgroundLoadingPriority = ThreadPriority.Normal;
		if(async == null){
			showOptimize = true;
			// Waits to the end of the frame so OnGUI can draw the load image once before the load
			// starts.
			yield return new WaitForEndOfFrame();
			if(levelNumber > 0){
				if(Application.isLoadingLevel == false){
					async = Application.LoadLevelAsync(levelNumber);
				}
			}else{
				if(Application.isLoadingLevel == false){
					async = Application.LoadLevelAsync(Application.loadedLevelName);
				}
			}
			// No operation when another load was already running: that load is not held back.
			if(async != null){
				async.allowSceneActivation = false;
			}
		}
		// Yielding a bool makes Unity resume on the next frame; it does not wait for the load to
		// finish.
		yield return async == null || async.isDone;
		if( GameObject.Find("_KC Global Variable - do not destroy") != null){ 
			if(doNotSave == false){
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionWidth = width;
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().newResolutionHeight = height;
			}
			// Records the screen size before SetResolution as the original, only when none is
			// stored yet, so later ad scenes can restore it.
			if(GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalHeight == 0){
				//Do this in older saved version for the next load screen
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalHeight = Screen.height;
				GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeOriginalWidth = Screen.width;
			}
		}
		// Hides the load image before the resolution changes.
		RemoveGUI = true;
		if( GameObject.Find("_KC Global Variable - do not destroy") ){
			GameObject.Find("Loading Indicator").GetComponent<loadingActivityIndicator>().timeOut = true;
		}
		yield return 0;
		yield return new WaitForEndOfFrame();
		
		if(debugShowSpeed == true){
			Debug.Log("----------> calculateOptimization: Set screen resolution " + width + ", " + height + " Screen.width: " + Screen.width + " Screen.height: " + Screen.height);
		}
		// The size is applied with fullscreen set; activation is released only after the next end
		// of frame, so the new scene starts at the new size.
		Screen.SetResolution(width, height, true);
		yield return new WaitForEndOfFrame();
		
		// Keeps OnGUI layout in step with the new resolution.
		GUIheight = height;
		GUIwidth = width;
		if(async != null){
			async.allowSceneActivation = true;
		}
		// The load is handed on: clear it so a later scene's optimizer can start its own.
		async = null;
	}
	
	public void OnGUI(){
		if(RemoveGUI == false && showOptimize == true){
			// Uses the smaller of the two screen-to-image ratios so the image fits both ways.
			// Example: a 1920x1080 screen and a 256x256 image give 4.22, and drawing at one fifth
			// of that makes it about 216 px square, centred.
			float proportionHeight = GUIheight / loadImage.height;
			float proportionWidth = GUIwidth / loadImage.width;
			if(proportionHeight < proportionWidth){
				myProportion = proportionHeight;
			}else{
				myProportion = proportionWidth;
			}
			
			Matrix4x4 oldMatrix = GUI.matrix;

			// Steps the spin by 30 degrees every 0.1 s of real time, so one full turn takes 1.2 s
			// whatever the frame rate.
			if( savedTime < Time.realtimeSinceStartup){
				rotAngle += 30.0F;

				if(rotAngle >= 360){
					rotAngle = 0;
				}
				savedTime = Time.realtimeSinceStartup + 0.1f;
			}
			
			GUI.depth = optimizeScreenGUIDepth;
			
			Vector2 pivot = new Vector2(GUIwidth / 2, GUIheight / 2);
			// The background is drawn without rotation; only loadImage is rotated around the
			// screen centre, and the saved GUI matrix is then restored so other GUI is not
			// rotated.
			GUI.DrawTexture(new Rect(GUIwidth / 2 - loadImage.width / 2f * myProportion / 5, GUIheight / 2 - loadImage.height / 2f * myProportion / 5, loadImage.width * myProportion / 5, loadImage.height * myProportion / 5 ), backgroundTexture);
			GUIUtility.RotateAroundPivot(rotAngle, pivot);
			GUI.DrawTexture(new Rect(GUIwidth / 2 - loadImage.width / 2f * myProportion / 5, GUIheight / 2 - loadImage.height / 2f * myProportion / 5, loadImage.width * myProportion / 5, loadImage.height * myProportion / 5 ), loadImage);
			GUI.matrix = oldMatrix;
		}
	}
}
