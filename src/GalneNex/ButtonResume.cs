/*
 * Resumes play by saving a RESUME_ENABLED flag and loading either a fixed scene or the current
 * level's scene. LateUpdate draws the label through TextTool, scaled by the button's height
 * relative to its height at Awake.
 */
using UnityEngine;
using GalneNex;
using JalbeNor;
using CylaLia;

namespace GalneNex{
public class ButtonResume : MonoBehaviour
{
	public bool activateTextTool;
	public string buttonLabel = "Resume";
	public string onlyLoadThisScene = "Game";
	
	private Vector3 initScaleSize;
	
	private float _f;
	private int _i;
	
	void Awake()
	{
		initScaleSize = transform.lossyScale;
	}

	
	public void ButtonAction(Vector3 touchPos)
	{
		UnityEngine.PlayerPrefs.SetInt("RESUME_ENABLED", 1);
		UnityEngine.PlayerPrefs.Save();
		
		 // An empty name falls through to the level scene, named by the global level number as
		 // text, e.g. level 7 loads scene "7".
		 if(onlyLoadThisScene != string.Empty)
		 {
			 Application.LoadLevelAsync(onlyLoadThisScene);
		 }
		 else
		 {
			_i = LevelManager.GetGlobalLevelNumber(LevelManager.GetCurrentGroup(), LevelManager.GetCurrentLevelInCurrentGroup());
			Application.LoadLevelAsync(string.Empty+_i);
		 }
	}
	
	
	void LateUpdate()
	{
		if(activateTextTool && gameObject.activeSelf)
		{
			_f = transform.lossyScale.y/initScaleSize.y;
			// The label hides at half the starting height or less; at a ratio of 0.8 and a base
			// size of 40, the font is 32.
			if(_f > 0.5f)
			{
				if(TextTool.instance.enabled == false)
				{
					TextTool.instance.enabled = true;
					TextTool.instance.showTextInOptions = true;
				}
				TextTool.instance.alignments.Add(TextAnchor.MiddleCenter);
				TextTool.instance.fontSizes.Add((int)(TextTool.instance.fontSize * _f));
				TextTool.instance.colors.Add(TextTool.instance.color);
	
				TextTool.instance.labels.Add(buttonLabel);
				TextTool.instance.positions.Add(new Vector2(
					transform.position.x,
					transform.position.y
					));
			}
		}

	}
}
}
