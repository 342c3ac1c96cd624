/*
 * Test menu with two stacked columns, groups 1 and 2, each offering levels 1 and 2. A button
 * stores the level through LevelManager and the group in PlayerPrefs under
 * CURRENT_GROUP_LEVEL_TAG. It then loads scene index 1, so that scene starts with the chosen group
 * and level.
 */
using UnityEngine;
using JalbeNor;
using CylaLia;

public class TestGUI : MonoBehaviour {

	void OnGUI()
	{
		GUILayout.BeginVertical();
		GUILayout.Label("Group 1");
		if(GUILayout.Button("Level 1"))
		{
			LevelManager.SetCurrentLevelInCurrentGroup(1);
			CylaLia.PlayerPrefs.SetInt(LevelManager.CURRENT_GROUP_LEVEL_TAG, 1);
			Application.LoadLevel(1);
		}
		if(GUILayout.Button("Level 2"))
		{
			LevelManager.SetCurrentLevelInCurrentGroup(2);
			CylaLia.PlayerPrefs.SetInt(LevelManager.CURRENT_GROUP_LEVEL_TAG, 1);
			Application.LoadLevel(1);
		}
		GUILayout.EndVertical();

		GUILayout.BeginVertical();
		GUILayout.Label("Group 2");
		if(GUILayout.Button("Level 1"))
		{
			LevelManager.SetCurrentLevelInCurrentGroup(1);
			CylaLia.PlayerPrefs.SetInt(LevelManager.CURRENT_GROUP_LEVEL_TAG, 2);
			Application.LoadLevel(1);
		}
		if(GUILayout.Button("Level 2"))
		{
			LevelManager.SetCurrentLevelInCurrentGroup(2);
			CylaLia.PlayerPrefs.SetInt(LevelManager.CURRENT_GROUP_LEVEL_TAG, 2);
			Application.LoadLevel(1);
		}
		GUILayout.EndVertical();

	}
}
