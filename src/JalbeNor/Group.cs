/*
 * Drives one level-group button on a group page. On start it works out whether the group is
 * unlocked, stores its level count and coming-soon flag under per-group keys, and shows either the
 * lock child or the OK child. Each frame it polls touch or mouse input. A press or release inside
 * the button's world rectangle, made while the parent GroupPage has settled at its target, starts
 * a short delayed switch of LevelManager into this group's levels and records the chosen group
 * number.
 */
using UnityEngine;
using System.Collections;

namespace JalbeNor
{
	public class Group : MonoBehaviour 
	{
		public int groupNumber = 1;
		public int levelsCount = 23;
		public bool isUnlocked;
		public bool isComingSoon;
		
		//tags:
		public static string LEVELS_COUNT_TAG = "LevelsCount";
		public static string IS_UNLOCKED_TAG = "IsUnlocked";
		public static string IS_COMING_SOON_TAG = "IsComingSoon";
		
		//static:
		public static int currentGroupNumber = -1;

		//privates:
		private Transform childLock;
		private Transform childOK;

		private Vector3 currTouchPos;
		
		//functions:
		void Start() 
		{
			// Child order matters here: index 0 is taken as the lock sprite and index 1 as the OK
			// mark.
			childLock = transform.GetChild(0);
			childOK = transform.GetChild(1);
			
			//unlocking the first group
			if(groupNumber > 1)
			{
				// Group 1, and any number below it, is unlocked unconditionally; higher groups ask
				// LevelManager.
				isUnlocked = LevelManager.IsUnlockedGroup(groupNumber);
			}
			else
			{
				isUnlocked = true;
			}

			//save levelsCount and is coming soon data
			CylaLia.PlayerPrefs.SetInt(LEVELS_COUNT_TAG + "_Group_" + groupNumber.ToString() , levelsCount);
			CylaLia.PlayerPrefs.SetBool(IS_COMING_SOON_TAG + "_Group_" + groupNumber.ToString() , isComingSoon);
			
			UpdateUnlockRenderer();
		}
		
		void UpdateUnlockRenderer()
		{
			if(null == childLock) return;
			
			// The lock is hidden at most once, while its renderer is still on. The OK mark shows
			// only when the group's last unlocked level exceeds levelsCount, e.g. 23 levels and a
			// last unlocked level of 24.
			if(isUnlocked && !isComingSoon && childLock.renderer.enabled)
			{
				childLock.renderer.enabled = false;
				
				if(null != childOK && (levelsCount < LevelManager.GetLastUnlockedLevelInGroup(groupNumber)))
				{
					childOK.renderer.enabled = true;
				}
			}
			else if((!isUnlocked) || isComingSoon)
			{
				if(!childLock.renderer.enabled) childLock.renderer.enabled = true;
			}
		}
		
		void UpdateTouch()
		{
			// Locked or coming-soon groups ignore all input.
			if(!isUnlocked || isComingSoon) return;
			
			bool started = false;

			// Only the first touch counts. Moved or stationary phases return, so a held finger
			// does nothing; with no touch, mouse button 0 is used.
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase.Equals(TouchPhase.Ended))
				{
					currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				}
				else if(Input.GetTouch(0).phase.Equals(TouchPhase.Began))
				{
					started = true;
					currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				}
				else
				{
					return;
				}
			}
			else if(Input.GetMouseButtonUp(0))
			{
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			}
			else if(Input.GetMouseButtonDown(0))
			{
				started = true;
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);	
			}
			else
			{
				return;
			}
			
			// The hit area is lossyScale centred on position, so position (2,1) with scale (4,2)
			// covers x 0..4 and y 0..2.
			Rect bounds = new Rect(transform.position.x - transform.lossyScale.x*0.5f, 
			                       transform.position.y - transform.lossyScale.y*0.5f,
			                       transform.lossyScale.x, transform.lossyScale.y);
			
			if(bounds.Contains(new Vector3(currTouchPos.x, currTouchPos.y, 0)))
			{
				GroupPage gp = transform.parent.GetComponent<GroupPage>();
				if(null == gp) return;
				
				// Taps are ignored while the page is still sliding toward targetPos, so selecting
				// a group can't happen mid-scroll.
				if(Vector3.Distance(gp.transform.position, gp.targetPos) > 0.1f)
				{
					return;
				}
				
				//init action
				if(started)
				{
					// A press also sends ButtonActionStart feedback; both press and release go on
					// to start WaitMe.
					transform.SendMessage("ButtonActionStart", currTouchPos, SendMessageOptions.DontRequireReceiver);
				}
				
				StartCoroutine(WaitMe(0.2f));
			}
		}
		
		IEnumerator WaitMe(float waitingSeconds)
		{
			//wait....
			yield return new WaitForSeconds(waitingSeconds);

			// Prepares LevelManager's paging for this group: 23 levels at 10 per page gives
			// countPages = ceil(2.3) = 3.
			LevelManager.instance.levelsCount = levelsCount;
			
			LevelManager.instance.currentPage = 1;
			LevelManager.instance.countPages = 
				Mathf.CeilToInt( levelsCount / (float)LevelManager.instance.levelsPerPage);

			LevelManager.instance.EnableGroupShowing(false);
			
			LevelManager.instance.lastUnlockedLevel = LevelManager.GetLastUnlockedLevelInGroup(groupNumber);

			// The chosen group is kept both in the static field and in stored prefs.
			currentGroupNumber = groupNumber;
			CylaLia.PlayerPrefs.SetInt(LevelManager.CURRENT_GROUP_LEVEL_TAG , groupNumber);
		}
		
		void Update () 
		{
			UpdateTouch();
		}

		public void OnApplicationQuit() 
		{
			// Flushes the values written in Start and WaitMe when the application quits.
			CylaLia.PlayerPrefs.Save();
		}
	}
}
