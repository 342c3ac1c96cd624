/*
 * Drives one button on the level-complete screen. Each frame it fades the button's material alpha
 * in over a time taken from LevelCompleted.secondsCountPoints. Once the button is mostly opaque,
 * it tests touch or mouse input against a rectangle built from the transform's position and lossy
 * scale. A press-down inside only forwards ButtonActionStart. A release inside runs the actions
 * selected by isNext, isReload and isMenu, which adjust the "LastLevelPlayed" preference and
 * LevelManager's level and group. It then starts a delayed coroutine that destroys the
 * LevelCompleted object or notifies its event listener. QualatraVideoAdFinished, called here or by
 * a QualatraVideoAds object, loads the finish or game scene.
 */
using UnityEngine;
using System.Collections;
using JalbeNor;

namespace DraraDor
{
	public class NavigationButtons : MonoBehaviour
	{
		
		/// <summary>
		/// The three flags are checked one after another, so more than one action can run on the
		/// same release; isNext is on by default.
		/// </summary>
		public bool isReload;
		public bool isNext = true;
		public bool isMenu;
		
		/// <summary>
		/// Scene names passed to Application.LoadLevel by QualatraVideoAdFinished.
		/// </summary>
		public string gameFinishScene = "gameFinishScene";
		public string gameSceneName = "GAME";
		
		/// <summary>
		/// Holds the "LastLevelPlayed" value read on the latest release, and is 0 before any
		/// release.
		/// </summary>
		private int checkValue;
		
		Vector3 currTouchPos;
		
		/// <summary>
		/// Set once in Start; the fade is measured from this time.
		/// </summary>
		float _startTime;
		float _tmpFloat;
		
		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		// Called before the first frame update
		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		void Start() 
		{
			_startTime = Time.time;
		}

		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		// Update is called once per frame
		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		void Update () 
		{
			
			if(!renderer.enabled)
			{
				renderer.enabled = true;
			}
			
			// Fade length is 1.1 times secondsCountPoints: with 2 seconds it lasts 2.2 s, so after
			// 1.1 s alpha is 0.5, and Clamp01 holds it at 1 afterwards.
			_tmpFloat = (Time.time - _startTime) / (LevelCompleted.secondsCountPoints * 1.1f);
	        _tmpFloat = Mathf.Clamp01(_tmpFloat);
	        
	        renderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, _tmpFloat));
	        // Input opens at alpha 0.875: with a 2.2 s fade that is about 1.925 s after Start.
	        if(_tmpFloat < 7/8f)
	        {
	        	// this makes sure the buttons can be pressed only when almost fully visible
	        	return;
	        } 
			
			// Only the first touch is read; when there are no touches, the left mouse button is
			// used instead.
			bool isTouchDown = false;
			if (Input.touchCount > 0) 
			{
				if (Input.GetTouch(0).phase.Equals(TouchPhase.Ended)) 
				{
					// Needs LevelCompleted.instance and its camera to exist whenever a touch or
					// click arrives.
					currTouchPos = LevelCompleted.instance.cam.ScreenToWorldPoint(Input.GetTouch(0).position);
					
				} 
				else if (Input.GetTouch(0).phase.Equals(TouchPhase.Began)) 
				{
					currTouchPos = LevelCompleted.instance.cam.ScreenToWorldPoint(Input.GetTouch(0).position);
					isTouchDown = true;
				} 
				else
				{
					//ignore this behaviour for proper working of touch event mechanism
					return;
				}
			} 
			else if (Input.GetMouseButtonUp(0)) 
			{
				currTouchPos = LevelCompleted.instance.cam.ScreenToWorldPoint(Input.mousePosition);
				
			} 
			else if (Input.GetMouseButtonDown(0)) 
			{
				currTouchPos = LevelCompleted.instance.cam.ScreenToWorldPoint(Input.mousePosition);
				isTouchDown = true;
			} 
			else 
			{
				return;
			}
			
			// The rectangle is centred on the transform and sized by its lossy scale: position (2,
			// 1) with scale (4, 2) covers x 0 to 4 and y 0 to 2; z is ignored.
			Rect buttonRect = new Rect(transform.position.x - transform.lossyScale.x * 0.5f, transform.position.y - transform.lossyScale.y * 0.5f, transform.lossyScale.x, transform.lossyScale.y);
			if (buttonRect.Contains(new Vector3(currTouchPos.x, currTouchPos.y, 0))) 
			{
			
				if (isTouchDown) 
				{
					// A press-down only signals the start, and the action waits for the release.
					transform.SendMessage("ButtonActionStart", currTouchPos, SendMessageOptions.DontRequireReceiver);
					return;
				}
				
				
				if(isNext)
				{
					DisableAds();
					// checkValue is kept in the field because QualatraVideoAdFinished reads it
					// later, and any value above 5 loads gameFinishScene.
					checkValue = CylaLia.PlayerPrefs.GetInt("LastLevelPlayed");
					// Both NEXT_GROUP and FAILED are rewritten to NEXT_LEVEL; any other value is
					// left alone, and checkValue still keeps the value that was read.
					if(checkValue == LevelCompleted.NEXT_GROUP)
					{
						CylaLia.PlayerPrefs.SetInt("LastLevelPlayed",LevelCompleted.NEXT_LEVEL);
					}
					else if(checkValue == LevelCompleted.FAILED)
					{
						CylaLia.PlayerPrefs.SetInt("LastLevelPlayed",LevelCompleted.NEXT_LEVEL);
					}
					
					// LoadLevel does something only when there is no event listener and a "Level
					// Editor" object exists.
					LoadLevel();
					
					//disable ad showing for levels 1 to 4 in Zone 1
					if(JalbeNor.LevelManager.GetCurrentLevelInCurrentGroup() <= 4 && JalbeNor.LevelManager.GetCurrentGroup() == 1)
					{
						// The bool argument is not read by QualatraVideoAdFinished.
						QualatraVideoAdFinished(true);
					}
					else
					{
						if(GameObject.Find("QualatraVideoAds"))
						{
							// QualatraVideoAdFinished on this object is the only path shown that
							// loads a scene afterwards.
							GameObject.Find("QualatraVideoAds").SendMessage("QualatraShowVideoAd", this.gameObject);
						}
						else
						{
							QualatraVideoAdFinished(true);
						}
					}
				}
				
				if(isReload)
				{	
					DisableAds();
					checkValue = CylaLia.PlayerPrefs.GetInt("LastLevelPlayed");
					// Steps the current level back by one (5 becomes 4) and writes NEXT_LEVEL
					// again.
					if(checkValue == LevelCompleted.NEXT_LEVEL)
					{
						JalbeNor.LevelManager.SetCurrentLevelInCurrentGroup(JalbeNor.LevelManager.GetCurrentLevelInCurrentGroup()-1);
						CylaLia.PlayerPrefs.SetInt("LastLevelPlayed",LevelCompleted.NEXT_LEVEL);
						
						LoadLevel();
					}
					else if(checkValue == LevelCompleted.NEXT_GROUP)
					{
						// Sets the level to the previous group's level count before changing the
						// group, because GetCurrentGroup()-1 must still name the previous group:
						// from group 3, with 20 levels in group 2, this gives level 20 of group 2.
						JalbeNor.LevelManager.SetCurrentLevelInCurrentGroup(JalbeNor.LevelManager.GetLevelsCountInGroup(JalbeNor.LevelManager.GetCurrentGroup()-1));
						JalbeNor.LevelManager.SetCurrentGroup(JalbeNor.LevelManager.GetCurrentGroup()-1);
						
						LoadLevel();
					}
					else if(checkValue == LevelCompleted.FAILED)
					{
						LoadLevel();
					}
					else
					{
						// For any other value, the same step back to the previous group happens
						// only on level 1, and only when the next group is not marked as coming
						// soon.
						if (!JalbeNor.LevelManager.IsGroupCoomingSoon(JalbeNor.LevelManager.GetCurrentGroup()+1) && 
							JalbeNor.LevelManager.GetCurrentLevelInCurrentGroup() == 1)
						{
							JalbeNor.LevelManager.SetCurrentLevelInCurrentGroup(JalbeNor.LevelManager.GetLevelsCountInGroup(JalbeNor.LevelManager.GetCurrentGroup()-1));
							JalbeNor.LevelManager.SetCurrentGroup(JalbeNor.LevelManager.GetCurrentGroup()-1);
						}
						
						LoadLevel();						
					}
				}
				
				if (isMenu) 
				{
					DisableAds();
					// This uses UnityEngine.PlayerPrefs directly, while the other branches go
					// through CylaLia.PlayerPrefs.
					JalbeNor.LevelManager.SetReturnedFromGame(true);
					PlayerPrefs.SetInt("HomeButtonPressedInGame", 1);
				}
				
				// Runs for every release inside the rectangle, whichever flags are set.
				StartCoroutine(DestroyMyLevelCompleted(0.3f));
			}
		}

		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		void LoadLevel()
		{
			// Asks the "Level Editor" object to change level only when no LevelCompleted event
			// listener is registered.
			if (null == LevelCompleted.eventListener && GameObject.Find("Level Editor"))
			{
				GameObject.Find("Level Editor").SendMessage("QualatraChangeLevel");
			}
		}

		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		IEnumerator DestroyMyLevelCompleted (float waitingSeconds) 
		{
			yield return new WaitForSeconds(waitingSeconds);
			
			// Without a listener, the LevelCompleted object is destroyed if one exists; with a
			// listener, the load callback is sent with RequireReceiver, except for the menu
			// button.
			if (null == LevelCompleted.eventListener) 
			{
				if (null != LevelCompleted.instance) 
				{
					Destroy(LevelCompleted.instance.gameObject);
				}
			} 
			else if (!isMenu) 
			{
				LevelCompleted.eventListener.SendMessage(LevelCompleted.loadLevelCallbackName, SendMessageOptions.RequireReceiver);
			}
			
			if(isMenu)
			{
				// The menu button loads scene index 2 whether or not a listener exists.
				Application.LoadLevelAsync(2);
			}
		}
		
		// = = = = = = = = = = = = = = = Ads Events= = = = = = = = = = = = = 
		public void QualatraVideoAdFinished(bool videoPlayStatus)
		{
			// The videoPlayStatus argument is ignored, and when a listener exists and checkValue
			// is 5 or less, no scene is loaded.
			if(checkValue > 5)
			{
				Application.LoadLevel(gameFinishScene);
			} 
			else if (null == LevelCompleted.eventListener) 
			{
				Application.LoadLevel(gameSceneName);
			}
		}

		private void DisableAds()
		{
			
		}
		
	}
}
