/*
 * Handles a previous or next page arrow. It hides itself at LevelManager's first or last page;
 * otherwise it polls first-touch or mouse input against its world rectangle. A press inside sends
 * ButtonActionStart feedback. A release inside steps currentPage and, in group view, shifts every
 * GroupPage's targetPos by its width so the pages slide.
 */
using UnityEngine;

namespace JalbeNor
{
	public class PrevNextButton : MonoBehaviour 
	{
		public bool isNext = false;

		private Vector3 currTouchPos;

		void Update()
		{
			// Prev hides on page 1 and Next on countPages, so these buttons keep currentPage
			// within 1..countPages; with one page, both hide.
			if(!isNext && LevelManager.instance.currentPage == 1)
			{
				renderer.enabled = false;
				return;
			}
			else if(isNext && LevelManager.instance.currentPage == LevelManager.instance.countPages)
			{
				renderer.enabled = false;
				return;
			}

			renderer.enabled = true;

			bool started = false;
			
			// Uses the same input rules as Group: only the Began and Ended phases of touch 0,
			// otherwise mouse button 0.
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
			
			Rect bounds = new Rect(transform.position.x - transform.lossyScale.x*0.5f, 
			                       transform.position.y - transform.lossyScale.y*0.5f,
			                       transform.lossyScale.x, transform.lossyScale.y);
			
			if(bounds.Contains(new Vector3(currTouchPos.x, currTouchPos.y, 0)))
			{
				//init action
				if(started)
				{
					// A press gives feedback only; the page changes on release.
					transform.SendMessage("ButtonActionStart", currTouchPos, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					//change pages
					if(isNext)
					{
						LevelManager.instance.currentPage++;

						if(LevelManager.instance.mode == LevelManager.Mode.GroupShow)
						{
							foreach(GroupPage gPage in LevelManager.instance.groupPages)
							{
								// Moving targets left by one page width brings the next page into
								// view; a scale x of 10 moves a target from 0 to -10.
								gPage.targetPos.x -= gPage.transform.lossyScale.x;
							}
						}
					}
					else
					{
						LevelManager.instance.currentPage--;

						if(LevelManager.instance.mode == LevelManager.Mode.GroupShow)
						{
							foreach(GroupPage gPage in LevelManager.instance.groupPages)
							{
								// Moving targets right by one width reverses the Next step.
								gPage.targetPos.x += gPage.transform.lossyScale.x;
							}
						}
					}
				}
			}
		}
	}
}
