/**
 * Touch Controller
 * 
 * Creating a 2d scene with buttons.
 */

using UnityEngine;

namespace CylaLia {

	/// <summary>
	/// Routes pointer input to a set of button transforms. Each frame, Update picks touch or mouse
	/// and finds which button rectangle holds the pointer in world space. It then sends that button
	/// TouchOnDown, TouchOnUp or TouchOnDrag with the screen position, and the button may ignore
	/// the message.
	/// </summary>
	public class TouchController : MonoBehaviour {
	
		/**
		 * a instance of this controller
		 */
		public static TouchController instance;
	
	
		/**
		 * the list of buttons that shall be controlled by this controller
		 */
		public Transform[] buttons;
	
		/// <summary>
		/// Holds the button hit by the latest check; it is overwritten on every event and read only
		/// inside the same branch.
		/// </summary>
		private Transform _t;
	
		
		/**
		 * instantiate a instance  of this controller
		 */	
		void Awake() {
			// With several controllers, the static refers to whichever one ran Awake last.
			instance = this;	
		}
	
	
		/**
		 * check if the mouse is used
		 */
		void CheckMouseInput() {
			// The else-if chain sends one message per frame, so a press frame sends only
			// TouchOnDown and dragging starts on the next frame.
			if(Input.GetMouseButtonDown(0)) {
				_t = GetTouchedButton(Camera.main.ScreenToWorldPoint(Input.mousePosition));
				if(null != _t) {
					_t.SendMessage("TouchOnDown", Input.mousePosition, SendMessageOptions.DontRequireReceiver);
				}
				
			} else
			if(Input.GetMouseButtonUp(0)) {
				_t = GetTouchedButton(Camera.main.ScreenToWorldPoint(Input.mousePosition));
				if(null != _t) {
					_t.SendMessage("TouchOnUp", Input.mousePosition, SendMessageOptions.DontRequireReceiver);
				}
					
				
			} else
			if(Input.GetMouseButton(0)) {
				_t = GetTouchedButton(Camera.main.ScreenToWorldPoint(Input.mousePosition));
				if(null != _t) {
					_t.SendMessage("TouchOnDrag", Input.mousePosition, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	
				
		/**
		 * check if that is a touch device
		 */
		void CheckTouchInput() {
			// Only the first touch is read; the Stationary and Canceled phases send nothing.
			if (Input.GetTouch(0).phase.Equals(TouchPhase.Began)) {
		
				_t = GetTouchedButton(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position));
				if(null != _t) {
					_t.SendMessage("TouchOnDown", Input.GetTouch(0).position, SendMessageOptions.DontRequireReceiver);
				}	
				
			} else
			
			if (Input.GetTouch(0).phase.Equals(TouchPhase.Ended)) {
				
				_t = GetTouchedButton(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position));
				if(null != _t) {
					_t.SendMessage("TouchOnUp", Input.GetTouch(0).position, SendMessageOptions.DontRequireReceiver);
				}	
				
			} else
			

			if (Input.GetTouch(0).phase.Equals(TouchPhase.Moved)) {

				_t = GetTouchedButton(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position));
				if(null != _t) {
					_t.SendMessage("TouchOnDrag", Input.GetTouch(0).position, SendMessageOptions.DontRequireReceiver);
				}
			}
		

		}
	
		
		/**
		 * check which button is touched
		 */
		Transform GetTouchedButton(Vector3 screenToWorldPoint) {
			foreach(Transform button in buttons) {
				// The rectangle is centred on the button position, with lossyScale as its size:
				// position (2,1) and scale (4,2) cover x 0..4 and y 0..2.
				Rect buttonRect = 
					new Rect(button.position.x - button.lossyScale.x * 0.5f, 
						     button.position.y - button.lossyScale.y * 0.5f,
					         button.lossyScale.x,
						     button.lossyScale.y);
				
				
			 	if(buttonRect.Contains(new Vector3(screenToWorldPoint.x, screenToWorldPoint.y, 0.0f))) {
					// Buttons that overlap resolve to the first one in array order.
					return button;
				}
			}
		
			// Null means no button was hit or the array is empty; callers check for it.
			return null;
		}
	
		void Update() {
			// Any active touch takes priority over the mouse in that frame.
			if(Input.touchCount > 0) {
				CheckTouchInput();
			} else {
				CheckMouseInput();
			}
		}
	
	}
}
