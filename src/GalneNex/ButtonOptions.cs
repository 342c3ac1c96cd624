/*
 * Opens the options page, the reverse of the back button: the options buttons become the set
 * checked for touches and shown. With activateTextTool set, LateUpdate queues a centered "Options"
 * label on the button every frame.
 */
using UnityEngine;
using GalneNex;
using CylaLia;


namespace GalneNex{
public class ButtonOptions : MonoBehaviour
{
	public bool activateTextTool;
	
	public void ButtonAction(Vector3 touchPos)
	{
		ButtonsTouchCheck.instance.buttonsTransforms = ButtonsTouchCheck.instance.buttonsOptions;
		
		ButtonsTouchCheck.SetActiveButtons(ButtonsTouchCheck.instance.buttonsEntryPage, false);
		ButtonsTouchCheck.SetActiveButtons(ButtonsTouchCheck.instance.buttonsOptions, true);
	}
	

	void LateUpdate()
	{
		if(activateTextTool && gameObject.activeSelf)
		{
			if(TextTool.instance.enabled == false)
			{
				TextTool.instance.enabled = true;
				TextTool.instance.showTextInOptions = true;
			}
			
			TextTool.instance.alignments.Add(TextAnchor.MiddleCenter);
			TextTool.instance.fontSizes.Add(TextTool.instance.fontSize);
			TextTool.instance.colors.Add(TextTool.instance.color);

			TextTool.instance.labels.Add("Options");
			TextTool.instance.positions.Add(new Vector2(
				transform.position.x,
				transform.position.y
				));
		}

	}
}
}
