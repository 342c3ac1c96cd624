/*
 * A check-box toggle whose state is a bool preference under buttonName, shown by activating the
 * first child. Start applies the saved state and, on BUTTON_MUSIC, the music controller's stop
 * flag. ButtonAction flips the state and, for sound and music, mirrors it into Unity PlayerPrefs
 * ints. With activateTextTool, LateUpdate queues a label for TextTool every frame.
 */
using UnityEngine;
using CylaLia;


namespace GalneNex{
public class ButtonCheckBox : MonoBehaviour
{
	public string buttonName;
	public bool activateTextTool;
	
	private Transform _child;
	private bool _flag;
	private bool buttonChecked;
	
	void Start()
	{
		_child = transform.GetChild(0);
		
		// A key never saved counts as true, so a first run starts checked.
		_flag = EntryPage.GetBool(buttonName, true);
		
		if(_flag)
		{
			_child.gameObject.SetActive(true);
			
			if(MusicController.instance != null)
			{
				if(gameObject.name == "BUTTON_MUSIC")
				{
					MusicController.instance.stopSoundFromOptions = false;
				}
			}
		}
		else
		{
			_child.gameObject.SetActive(false);
			
			if(MusicController.instance != null)
			{
				if(gameObject.name == "BUTTON_MUSIC")
				{
					MusicController.instance.stopSoundFromOptions = true;
				}
			}
		}
	}
		
	public void ButtonAction(Vector3 touchPos)
	{
		_flag = EntryPage.GetBool(buttonName, true);
		
		if(gameObject.name == "BUTTON_SOUND")
		{
			if(!_flag)
			{
				_child.gameObject.SetActive(true);
				UnityEngine.PlayerPrefs.SetInt("SoundsActive", 1);
			}
			else
			{
				_child.gameObject.SetActive(false);
				UnityEngine.PlayerPrefs.SetInt("SoundsActive", 0);
			}
		}
		else if(gameObject.name == "BUTTON_MUSIC")
		{
			if(!_flag)
			{
				_child.gameObject.SetActive(true);
				UnityEngine.PlayerPrefs.SetInt("MusicActive", 1);
				
				// Only an active object named "Qualatra Music" is told to stop or resume; an
				// inactive one keeps its old flag.
				if(GameObject.Find("Qualatra Music") != null && GameObject.Find("Qualatra Music").activeSelf)
				{
				  GameObject.Find("Qualatra Music").GetComponent<MusicController>().stopSoundFromOptions = false;
				}
			}
			else
			{
				_child.gameObject.SetActive(false);
				UnityEngine.PlayerPrefs.SetInt("MusicActive", 0);
				
				if(GameObject.Find("Qualatra Music") != null && GameObject.Find("Qualatra Music").activeSelf)
				{
				  GameObject.Find("Qualatra Music").GetComponent<MusicController>().stopSoundFromOptions = true;
				}
			}
		}
		
		// Every button saves the flipped value, but only BUTTON_SOUND and BUTTON_MUSIC also change
		// their check mark above.
		EntryPage.SetBool(buttonName, !_flag);
	}
	
	void Update()
	{
		if(buttonChecked == true)
			buttonChecked = false;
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

			TextTool.instance.alignments.Add(TextAnchor.MiddleRight);
			// The font is truncated to 77% of the base size, e.g. a base of 30 gives 23.
			TextTool.instance.fontSizes.Add((int)(TextTool.instance.fontSize*0.77f));
			TextTool.instance.colors.Add(TextTool.instance.color);
			
			TextTool.instance.labels.Add(buttonName+":");
			
			// The label sits left of the button by 0.98 of its world x-scale in landscape, 1.05 in
			// portrait.
			if(Screen.width > Screen.height)
			  TextTool.instance.positions.Add(new Vector2(
				transform.position.x-transform.lossyScale.x*0.98f,
				transform.position.y
				));
			else
			  TextTool.instance.positions.Add(new Vector2(
				transform.position.x-transform.lossyScale.x*1.05f,
				transform.position.y
  				));
		}

	}

}
}
