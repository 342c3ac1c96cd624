/*
 * Handles the Escape (back) key across scenes. One instance is kept alive through scene loads.
 * When the key is released in an ad scene it quits the app; anywhere else it waits half a second
 * and then picks an action. It reads the loaded scene name and which named objects are active,
 * then opens an inactive quit menu, moves the LevelManager singleton between level and group
 * pages, or loads a scene by name or build index. PlayerPrefs keys record whether the quit menu
 * was opened from the entry page and whether home was pressed in game.
 */
using UnityEngine;
using System.Collections;
  
  
namespace JalbeNor {


public class QuitButtonController : MonoBehaviour
{
      
     /// <summary>
     /// A copy that comes in with a newly loaded scene also finds the kept instance, so it destroys
     /// its own object and only the first instance stays.
     /// </summary>
     void Awake(){
        Object[] objs = FindObjectsOfType(GetType());
	    if(objs.Length >= 2) {
			Destroy(gameObject);
        }
     }

     void Start ()
     {
	
			DontDestroyOnLoad(gameObject);	
			
			// Computed once in Start, so the flag reflects the scene where this object first
			// started, not scenes loaded later.
			if(isScenesGame==true && Application.loadedLevelName=="Entry_Page and Level_Manager") {
			  sceneGameWithEntryManagerInSameScene= 1;
			} else {
			  sceneGameWithEntryManagerInSameScene= 0;
			}
			
			// Cleared at startup; the quit menu paths below set it to 1.
			PlayerPrefs.SetInt("FromEnrty",0);

	} // Start ()
	

	

    public bool printDebug;
	private bool dieApp;
	
	public bool isScenesGame;
	public int nextLevel;
	private int sceneGameWithEntryManagerInSameScene;

	private bool escapeClicked;

	public string sceneName="Entry_Page";
	public string activatePrefabInScene="ENTRY_PAGE";
	
	public int setToFront= -20000000;



    void Update()
    {
        // GetKeyUp is true for a single frame, so the rest of Update runs only on the frame the
        // key is released.
        escapeClicked= false;
 
        if(Input.GetKeyUp(KeyCode.Escape)) {
            escapeClicked= true;
        } else {
           return;
        }    
			
        if(escapeClicked) {
			
				if(printDebug==true) Debug.Log("Update() escape");
			
				// Ad scenes quit the app; all other scenes navigate after the delay.
				if(Application.loadedLevelName=="PrePostAd" || Application.loadedLevelName=="PreAd" || Application.loadedLevelName=="PreAdPostAd") {
				  StartCoroutine( QuitWait() );					
				} else {
                    if(printDebug==true) Debug.Log("Update() myloadLevel");
					StartCoroutine( WaitMe() );
				}
		}
    }
	
	
    IEnumerator WaitMe() {
	   yield return new WaitForSeconds(0.5f);
	   myloadLevel();
    }

    void OnApplicationPause(bool isPaused) {
	    if(printDebug==true) Debug.Log("OnApplicationPause");

    }

	
    IEnumerator QuitWait() {
	    
		if(printDebug==true) Debug.Log("QuitWait()");
       	
		// Once set, dieApp makes later calls do nothing, so only one quit is scheduled.
		if(!dieApp) {
        dieApp= true;
		int ww=0;
		// The loop runs once, so Application.Quit is called one frame after the key press.
		while(ww < 1) {
            yield return null;
			ww++;
		}
		Application.Quit();
		}
    }	
	
	void OnApplicationQuit()
    {
        if(printDebug==true) Debug.Log("OnApplicationQuit()");
    }	
	


    void myloadLevel() {
		
		// Taken when this is not a scenes game, when both tool objects are active, or when the
		// game and the entry manager share a scene; otherwise the scene-name routing in the else
		// branch applies.
		if(isScenesGame==false ||     
            (isScenesGame==true && (GameObject.Find("ENTRY_PAGE_TOOL") && GameObject.Find("LEVEL_MANAGER_TOOL")) || sceneGameWithEntryManagerInSameScene==1)
		  ) {
			
			if(printDebug==true) Debug.Log("t0");
			
			if(GameObject.Find("ENTRY_PAGE_PORTRAIT") || GameObject.Find("ENTRY_PAGE_LANDSCAPE")) {
			  if(GameObject.Find("ENTRY_PAGE_TOOL")) {  
		       // This test holds either way, so the path depends only on an entry page object and
		       // ENTRY_PAGE_TOOL being active.
		       if(!GameObject.Find("LEVEL_MANAGER_TOOL") || GameObject.Find("LEVEL_MANAGER_TOOL")) {		  
                   if(printDebug==true) Debug.Log("ENTRY_PAGE found");

					// forward to Quit Menu
					foreach(GameObject obj in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[]) {
						   // FindObjectsOfTypeAll also returns inactive objects, so a hidden menu
						   // with either name is found and shown.
						   if("Quit Menu" == obj.name || "Quit Menu Test" == obj.name) {
							  PlayerPrefs.SetInt("FromEnrty",1);
                              obj.SetActive(true);
							  // Each matched menu must carry a quitMenu component or this
							  // throws.
							  obj.GetComponent<quitMenu>().quitActive= true;
						   }
					}
				
	               return;
				   
		       } // LEVEL_MANAGER_TOOL
			   } // ENTRY_PAGE_TOOL
			} // ENTRY_PAGE_PORTRAIT	|| ENTRY_PAGE_LANDSCAPE
			
			
			if(GameObject.Find("LEVEL_MANAGER_PORTRAIT")	|| GameObject.Find("LEVEL_MANAGER_LANDSCAPE")) {
			  // This path applies when a level manager is showing and no entry page is active.
			  if(GameObject.Find("LEVEL_MANAGER_TOOL") && !GameObject.Find("ENTRY_PAGE_PORTRAIT") && !GameObject.Find("ENTRY_PAGE_LANDSCAPE")) {
                   
				   if(printDebug==true) {
				       Debug.Log("LEVEL_MANAGER/TOOL found");
		   		       if(GameObject.Find("LEVEL_MANAGER_PORTRAIT"))	
		     			  Debug.Log("1-LEVEL_MANAGER_PORTRAIT");
		   		       if(GameObject.Find("LEVEL_MANAGER_LANDSCAPE"))	
		     			  Debug.Log("1-LEVEL_MANAGER_LANDSCAPE");
		   		       if(GameObject.Find("LEVEL_MANAGER_TOOL"))	
		     			  Debug.Log("1-LEVEL_MANAGER_TOOL");
			           if(!GameObject.Find("ENTRY_PAGE_PORTRAIT"))	
		     			  Debug.Log("1-!ENTRY_PAGE_PORTRAIT");
		   		       if(!GameObject.Find("ENTRY_PAGE_LANDSCAPE"))	
		     			  Debug.Log("1-!ENTRY_PAGE_LANDSCAPE");
				   }
				   
				   bool gotActivated= false;
				   bool gotLevelManager= false;
				   bool levelPageFound= false;
				   bool gotLevelGroupSelectionActive= false;
				   bool gotLevelSelectionActive= false;
				   int countNotActiveGroups= 0;
				   
				   // Each object is checked against the names built from activatePrefabInScene:
				   // the default ENTRY_PAGE matches ENTRY_PAGE_LANDSCAPE, ENTRY_PAGE_PORTRAIT and
				   // ENTRY_PAGE_TOOL.
				   foreach(GameObject obj in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[]) {
						   if(activatePrefabInScene+"_LANDSCAPE" == obj.name || activatePrefabInScene+"_PORTRAIT" == obj.name || activatePrefabInScene+"_TOOL" == obj.name) {
							  obj.SetActive(true);							
                              gotActivated= true;
						   }	
						   if(obj.name=="LEVEL_MANAGER") {
						      gotLevelManager= true;
						   }
						   // The first Level_PAGE found decides the state (active means level
						   // selection, inactive means group selection), and levelPageFound stops
						   // later objects with the same name from changing it.
						   if(obj.name=="Level_PAGE" && obj.activeSelf==true && !levelPageFound) { // we are in Level-Selection
							  if(printDebug==true) Debug.Log("---- We are in Levels Selection! -- "+obj.activeSelf);
							  gotLevelSelectionActive= true;
							  gotLevelGroupSelectionActive= false;
							  levelPageFound= true;
						   }					   
						   if(obj.name=="Level_PAGE" && obj.activeSelf==false && !levelPageFound) { // we are in Group-Selection
							  if(printDebug==true) Debug.Log("---- We are in Group Selection! -- "+obj.activeSelf);
							  gotLevelSelectionActive= false;
							  gotLevelGroupSelectionActive= true;
							  levelPageFound= true;							  
						   }	
					}
				   
				   if(gotLevelSelectionActive==true || gotLevelGroupSelectionActive==true) {
				      if(printDebug==true) Debug.Log("---- countNotActiveGroups = "+countNotActiveGroups);
					  // From level selection the view steps back to group pages: it shows page 1,
					  // sets the page count from groupPages and hides the entry page objects.
					  if(gotLevelSelectionActive==true && gotLevelGroupSelectionActive==false && LevelManager.instance.levelPage.activeSelf) {
						 if(printDebug==true) Debug.Log("LEVEL_MANAGER found -> activate Levels");
						 if(GameObject.Find("LEVEL_MANAGER_PORTRAIT"))
						   GameObject.Find("LEVEL_MANAGER_PORTRAIT").SetActive(true);	
						 if(GameObject.Find("LEVEL_MANAGER_LANDSCAPE"))
						   GameObject.Find("LEVEL_MANAGER_LANDSCAPE").SetActive(true);	
				         LevelManager.instance.currentPage = 1;
						 LevelManager.instance.countPages= LevelManager.instance.groupPages.Count;
						 LevelManager.instance.EnableGroupShowing(true);
						 if(GameObject.Find("ENTRY_PAGE_PORTRAIT"))
						   GameObject.Find("ENTRY_PAGE_PORTRAIT").SetActive(false);	
						 if(GameObject.Find("ENTRY_PAGE_LANDSCAPE"))
						   GameObject.Find("ENTRY_PAGE_LANDSCAPE").SetActive(false);	
					  } else if(gotLevelSelectionActive==false && gotLevelGroupSelectionActive==true) {
						 if(printDebug==true) Debug.Log("t0 - LEVEL_MANAGER found -> activate ????");						  
				         if(printDebug==true) Debug.Log("t1 - LEVEL_MANAGER found -> load entryPage");
						 // From group selection the scene named by sceneName is loaded
						 // asynchronously.
						 Application.LoadLevelAsync(sceneName);
            
					  } else {
					    if(printDebug==true) Debug.Log("t1 - LEVEL_MANAGER found -> activate ???? entry????");	
				         if(printDebug==true) Debug.Log("t1 - LEVEL_MANAGER found -> load entryPage");
						 Application.LoadLevelAsync(sceneName);
					  }
						

				       
				   } else {
				      if(printDebug==true) Debug.Log("t1 - LEVEL_MANAGER found -> load entryPage");
				      Application.LoadLevelAsync(sceneName);
				   }
				   
                   // Returning here keeps the fallback branches below from also running.
                   return;
				   
		       } // LEVEL_MANAGER_TOOL
			   } // LEVEL_MANAGER_PORTRAIT	|| LEVEL_MANAGER_LANDSCAPE
			
			if(!GameObject.Find(activatePrefabInScene+"_LANDSCAPE") && !GameObject.Find(activatePrefabInScene+"_PORTRAIT") && !GameObject.Find("LEVEL_MANAGER_PORTRAIT")	&& !GameObject.Find("LEVEL_MANAGER_LANDSCAPE") && sceneGameWithEntryManagerInSameScene!=1) {			
				if(sceneGameWithEntryManagerInSameScene==1) {
			    if(printDebug==true) Debug.Log("1) WE ARE IN GAME!");
				 Application.LoadLevel(1);
				} else { 
				 if(printDebug==true) Debug.Log("2) WE ARE IN GAME!");
				 // The build index is picked by scene name: a name containing Entry loads index 0,
				 // any other name loads index 2.
				 if(Application.loadedLevelName.Contains("Entry")) {
				   if(printDebug==true) Debug.Log("carica 0");
				   Application.LoadLevel(0);
				 } else {
                   if(printDebug==true) Debug.Log("carica 2");				   
				   Application.LoadLevel(2);
				 }
				}
			} else {
				
               if(GameObject.Find("LEVEL_MANAGER_PORTRAIT")	|| GameObject.Find("LEVEL_MANAGER_LANDSCAPE")) {
                 
				 // A level manager with its level page hidden opens the quit menu, but only in a
				 // scene whose name contains Entry_Page.
				 if(!LevelManager.instance.levelPage.activeSelf) {
					 if(printDebug==true) Debug.Log("if(!LevelManager.instance.levelPage.activeSelf) -> GOTO POSTAD");
					 if(Application.loadedLevelName.Contains("Entry_Page")) {
						 foreach(GameObject obj in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[]) {
						   if("Quit Menu" == obj.name || "Quit Menu Test" == obj.name) {
							  PlayerPrefs.SetInt("FromEnrty",1);
                              obj.SetActive(true);
							  obj.GetComponent<quitMenu>().quitActive= true;
						   }
						 }
					 }
			     }
				
				} else {

				// In a shared scene, home is recorded as pressed and build index 1 is loaded; the
				// early return skips the page reset.
				if(sceneGameWithEntryManagerInSameScene==1) {
				 PlayerPrefs.SetInt("HomeButtonPressedInGame",1);
				 Application.LoadLevelAsync(1);				
				 return;
				}
			    if(printDebug==true) Debug.Log("Position LEVELMANAGER AND SHOW 1. PAGE!");
				// Otherwise the LevelManager goes back to its first group page.
				LevelManager.instance.currentPage = 1;
                LevelManager.instance.countPages= LevelManager.instance.groupPages.Count;
				LevelManager.instance.EnableGroupShowing(true);
				}
			}
			
		} else {
			if(printDebug==true) Debug.Log("t1");
			
		// Scene-name routing: Level_Manager goes to Entry_Page, Entry_Page opens the quit menu,
		// other non-ad scenes go to Level_Manager, and ad scenes fall to the last branch.
		if(Application.loadedLevelName == "Level_Manager") {
		   if(printDebug==true) Debug.Log("Scenes Level_Manager -> Entry_Page");
		   // isLoadingLevel keeps a second load from starting while one is still pending.
		   if(!Application.isLoadingLevel) {
             Application.LoadLevel("Entry_Page");
		   }
		} else if(Application.loadedLevelName == "Entry_Page") {
		   if(printDebug==true) Debug.Log("Scenes Entry_Page -> Start QuitMenu");
		   // The menu waits inactive in the scene, which GameObject.Find does not see.
		   foreach(GameObject obj in Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[]) {
		     if("Quit Menu" == obj.name) {
		       PlayerPrefs.SetInt("FromEnrty",1);
		       obj.SetActive(true);
		       obj.GetComponent<quitMenu>().quitActive= true;
		     }
		   }
		} else if(Application.loadedLevelName != "Level_Manager" && Application.loadedLevelName != "Entry_Page" && Application.loadedLevelName != "PreAd" && Application.loadedLevelName != "PrePostAd" && Application.loadedLevelName != "PreAdPostAd") {
		   if(printDebug==true) Debug.Log("Scenes Game -> Start Level_Manager");
		   if(!Application.isLoadingLevel) {
             Application.LoadLevel("Level_Manager");
		   }
		} else {
		   if(printDebug==true) Debug.Log("All The Rest -> Start QuitMenu");
		   if(GameObject.Find("Quit Menu")) {
		     GameObject.Find("Quit Menu").gameObject.SetActive(true);	
		   }
		}
			
		}
		
	
    } 


} // class
} // namespace
