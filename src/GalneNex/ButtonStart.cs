/*
 * Starts the game by clearing the home-from-game markers, then loading sceneName, or, with
 * forceLoadScene off, activating every object named activatePrefabInScene plus _LANDSCAPE,
 * _PORTRAIT or _TOOL and hiding this button's parent. LateUpdate queues a centered "Start" label
 * when activateTextTool is set.
 */
using UnityEngine;
using GalneNex;
using JalbeNor;
using CylaLia;

namespace GalneNex{
public class ButtonStart : MonoBehaviour
{
	public bool forceLoadScene = false;
	public string sceneName = "Level_Manager";
	public string activatePrefabInScene = "LEVEL_MANAGER";
	public bool activateTextTool = false;
	
	
	public void ButtonAction(Vector3 touchPos)
	{
		UnityEngine.PlayerPrefs.SetInt("HomeButtonPressedInGame", 0);
		LevelManager.SetReturnedFromGame(false);
		
		if(forceLoadScene)
		{
			Application.LoadLevel(sceneName);
		}
		else
		{
			var found = false;
			// FindObjectsOfTypeAll also returns inactive objects, which GameObject.Find skips, so
			// hidden level-manager objects can be switched on.
			foreach(GameObject go in Resources.FindObjectsOfTypeAll( typeof(GameObject) ) as GameObject[])
			{
				if(activatePrefabInScene+"_LANDSCAPE" == go.name
				   ||
				   activatePrefabInScene+"_PORTRAIT" == go.name
				   ||
				   activatePrefabInScene+"_TOOL" == go.name)
				{
					go.SetActive(true);
					found = true;
				}
			}
			
			if(found)
			{
				gameObject.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				// The scene is loaded only when no matching object exists.
				Application.LoadLevel(sceneName);
			}
		}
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

			TextTool.instance.labels.Add("Start");
			TextTool.instance.positions.Add(new Vector2(
				transform.position.x,
				transform.position.y
				));
		}
	}

}
}
