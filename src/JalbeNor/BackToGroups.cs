/*
 * A world-space back button that is visible only while LevelManager is in ShowLevels mode. Each
 * frame it reads the first touch, or the left mouse button when there is no touch, and reacts only
 * to press and release. The point is hit-tested against a rectangle centred on the transform and
 * sized by its lossyScale. A hit on either event returns LevelManager to page 1 of the group pages
 * and enables group showing.
 */
using UnityEngine;

using DraraDor;
using JalbeNor;

namespace JalbeNor
{
	public class BackToGroups : MonoBehaviour {
		public static BackToGroups instance;

		Vector3 currTouchPos;

		void Awake()
		{
			instance = this;
		}

		void Update () {
			if (LevelManager.instance.mode != LevelManager.Mode.ShowLevels) {
				renderer.enabled = false;
				return;
			}

			renderer.enabled = true;
			bool startedTouch = false;
			if (Input.touchCount > 0) {
				// Moved or stationary touches return early, so only the touch's start and end are
				// handled.
				if(Input.GetTouch(0).phase.Equals(TouchPhase.Ended)) {
					currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				} else if(Input.GetTouch(0).phase.Equals(TouchPhase.Began)) {
					currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
					startedTouch = true;
				} else {
					return;
				}
			} else if(Input.GetMouseButtonUp(0)) {
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			} else if(Input.GetMouseButtonDown(0)) {
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				startedTouch = true;
			} else {
				return;
			}

			// Example: a position of (2,1) with a scale of (4,2) gives a rectangle from x 0 to 4
			// and y 0 to 2.
			Rect buttonRect = new Rect(transform.position.x-transform.lossyScale.x/2, transform.position.y-transform.lossyScale.y/2,
			                     transform.lossyScale.x, transform.lossyScale.y);

			if (buttonRect.Contains(new Vector3(currTouchPos.x,currTouchPos.y,0))) {
				if (startedTouch) {
					// Only the press sends ButtonActionStart; the release only performs the
					// navigation below.
					transform.SendMessage("ButtonActionStart", currTouchPos, SendMessageOptions.DontRequireReceiver);
				}
				LevelManager.instance.currentPage = 1;
				LevelManager.instance.countPages = LevelManager.instance.groupPages.Count;
				LevelManager.instance.EnableGroupShowing(true);
			}
		}
	}
}
