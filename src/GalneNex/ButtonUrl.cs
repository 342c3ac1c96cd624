/*
 * Opens the url field through Application.OpenURL when touched.
 */
using UnityEngine;
using GalneNex;


namespace GalneNex{
public class ButtonUrl : MonoBehaviour
{
	public string url;
	
	public void ButtonAction(Vector3 touchPos)
	{
		Application.OpenURL(url);
	}
}
}
