/*
 * Switches the touch menu back from the options buttons to the entry-page buttons, which become
 * the set both checked and shown.
 */
using UnityEngine;
using GalneNex;


namespace GalneNex{
public class ButtonBack : MonoBehaviour
{
	public void ButtonAction(Vector3 touchPos)
	{
		ButtonsTouchCheck.instance.buttonsTransforms = ButtonsTouchCheck.instance.buttonsEntryPage;
		
		ButtonsTouchCheck.SetActiveButtons(ButtonsTouchCheck.instance.buttonsEntryPage, true);
		ButtonsTouchCheck.SetActiveButtons(ButtonsTouchCheck.instance.buttonsOptions, false);
	}
}
}
