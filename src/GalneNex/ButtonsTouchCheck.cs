using UnityEngine;

namespace GalneNex{
/// <summary>
/// Routes touch or left-mouse input to the entry page buttons: a press inside a button of the
/// current set sends it ButtonActionStart, a release inside it sends ButtonAction(worldPoint).
/// </summary>
public class ButtonsTouchCheck : MonoBehaviour
{
	public static ButtonsTouchCheck instance;
	
	/// <summary>The set that takes touches now: the entry page set or the options set.</summary>
	public Transform[] buttonsTransforms;
	public Transform[] buttonsEntryPage;
	public Transform[] buttonsOptions;
	
	private Vector3 currTouchPos;
	
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>Shows or hides every button of a set.</summary>
	public static void SetActiveButtons(Transform[] buttons, bool active)
	{
		foreach(Transform button in buttons)
		{
			button.gameObject.SetActive(active);
		}
	}
	
	void Update()
	{
		bool isTouchDown = false;
		
		// Touch first, mouse only on frames without touches, so one tap fires once.
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase.Equals(TouchPhase.Ended))
			{
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			}
			else if(Input.GetTouch(0).phase.Equals(TouchPhase.Began))
			{
				currTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				isTouchDown = true;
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
			currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			isTouchDown = true;
		}
		else
		{
			return;
		}
		
		Transform button = GetTouchedButton(currTouchPos);
		if(button == null) return;
		
		if(isTouchDown)
			button.SendMessage("ButtonActionStart", currTouchPos, SendMessageOptions.DontRequireReceiver);
		else
			button.SendMessage("ButtonAction", currTouchPos, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// The first button of the current set whose rect (position +- lossyScale/2) holds the point.
	/// </summary>
	Transform GetTouchedButton(Vector3 worldPoint)
	{
		foreach(Transform button in buttonsTransforms)
		{
			Rect buttonRect = new Rect(button.position.x - button.lossyScale.x * 0.5f,
			                           button.position.y - button.lossyScale.y * 0.5f,
			                           button.lossyScale.x,
			                           button.lossyScale.y);
			
			if(buttonRect.Contains(new Vector3(worldPoint.x, worldPoint.y, 0.0f)))
				return button;
		}
		
		return null;
	}
}
}
