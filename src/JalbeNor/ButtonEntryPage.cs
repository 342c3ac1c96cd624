/*
 * Handles the entry-page button. Each frame it re-enables its renderer and maps the first touch,
 * or the left mouse button, to world space through Camera.main. It then tests that point against a
 * rectangle built from the transform's position and lossy scale. After 0.2 s, WaitMe either loads
 * sceneName or activates any loaded objects named after activatePrefabInScene. When it finds such
 * objects, it also turns on group showing in LevelManager and hides this button's parent.
 */
using UnityEngine;
using System.Collections;

namespace JalbeNor
{
	public class ButtonEntryPage : MonoBehaviour 
	{
        public bool forceLoadScene = false;
        
		/// <summary>
		/// Each Awake overwrites this, so the last button to wake is the one kept.
		/// </summary>
		public static ButtonEntryPage instance = null;
		public string sceneName = "Entry_Page";
        public string activatePrefabInScene = "ENTRY_PAGE";
		Vector3 currTouchPos;
		
		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		// Called at startup 
		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		void Awake()
		{
			instance = this;
		}
		
		
		
		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		// Update is called once per frame
		// = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
		void Update () 
		{
			renderer.enabled = true;
			
			bool isTouchDown = false;
			if (Input.touchCount > 0) 
			{
				if (Input.GetTouch(0).phase.Equals(TouchPhase.Ended)) 
				{
					currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				} 
				else if (Input.GetTouch(0).phase.Equals(TouchPhase.Began)) 
				{
					currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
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
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			} 
			else if (Input.GetMouseButtonDown(0)) 
			{
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				isTouchDown = true;
			} 
			else 
			{
				return;
			}
			
			Rect buttonRect = new Rect(transform.position.x - transform.lossyScale.x * 0.5f, transform.position.y - transform.lossyScale.y * 0.5f, transform.lossyScale.x, transform.lossyScale.y);
			if (buttonRect.Contains(new Vector3(currTouchPos.x, currTouchPos.y, 0))) 
			{
			
				// Unlike NavigationButtons, a press-down does not return here, so both the press
				// and the release inside the rectangle start WaitMe.
				if (isTouchDown) 
				{
					transform.SendMessage("ButtonActionStart", currTouchPos, SendMessageOptions.DontRequireReceiver);
				}
				
				StartCoroutine(WaitMe(.2f));
			}
		}

        // = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
        // Wait for waitingSeconds before load next scene
        // = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
        IEnumerator WaitMe (float waitingSeconds) 
		{
			yield return new WaitForSeconds(waitingSeconds);

            // yield return null only waits one frame, and the coroutine then goes on to the search
            // below.
            if (forceLoadScene)
            {
                Application.LoadLevel(sceneName);
                yield return null;
            }

            bool found = false;
            // FindObjectsOfTypeAll also returns inactive objects, which is what lets disabled
            // objects be found and switched on.
            GameObject[] prefabs = (GameObject[]) Resources.FindObjectsOfTypeAll(typeof (GameObject));
            foreach (GameObject obj in prefabs)
            {
                // With "ENTRY_PAGE", names such as ENTRY_PAGE_LANDSCAPE or ENTRY_PAGE_TOOL match,
                // and every match is activated, not only the first.
                if (activatePrefabInScene+"_LANDSCAPE" == obj.name || activatePrefabInScene + "_PORTRAIT" == obj.name || activatePrefabInScene + "_TOOL" == obj.name)
                {
                    obj.SetActive(true);
                    found = true;
                }
            }
            if (found)
            {
                LevelManager.instance.EnableGroupShowing(true);
                // Requires this button to have a parent; hiding the parent removes the button
                // together with its surroundings.
                gameObject.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                // When nothing matched, this falls back to loading sceneName.
                Application.LoadLevel(sceneName);
            }
		}
	}
}
