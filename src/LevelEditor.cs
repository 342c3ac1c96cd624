using System.Collections.Generic;
using UnityEngine;

public class LevelEditor : MonoBehaviour {

	public List<ClsLevelEditor> LevelData = new List<ClsLevelEditor>();
  	public bool debugInfo = false;
  
  	private GameObject CreatedLevel = null; 
  	

	
	// Use this for initialization
	void Start () 
	{
		int LevelNO = JalbeNor.LevelManager.GetCurrentLevelInCurrentGroup();
		int GroupID = JalbeNor.LevelManager.GetCurrentGroup();
		if(debugInfo)
		{
			Debug.Log("Actual Group: " + GroupID.ToString() + " - Actual Level: "+ LevelNO.ToString());
		}
		// An entry must match both group and level; with no match nothing is built.
		ClsLevelEditor _levelEditorData = LevelData.Find(m => m.LevelNo == LevelNO && m.GroupID == GroupID);
		if(_levelEditorData != null)
		{
			LoadData(_levelEditorData);
		}
		
	}
	
	private void LoadData(ClsLevelEditor ClsLevel)
	{
		// Every placed piece is parented under one root named "Level :group-level".
		GameObject root = new GameObject();
		root.name = "Level :" + ClsLevel.GroupID.ToString()+"-"+ClsLevel.LevelNo.ToString();
		foreach (SubLevelEditor _subLevel in ClsLevel.Details)
		{
			string _Path = string.Empty; 
			{
				string path = string.Empty;
				if (_subLevel.PreFabPath != null)
					path = _subLevel.PreFabPath;
				// Makes the path relative to Resources with no extension, e.g.
				// "Assets/Resources/Levels/A.prefab" becomes "Levels/A". A path without it is skipped.
				if (path.IndexOf("Resources") < 0) continue;
				_Path = path.Substring(path.IndexOf("Resources"));
				_Path = _Path.Replace("Resources/", string.Empty);
				_Path = _Path.Replace(".prefab", string.Empty);
				print(_Path);
			}
		
			GameObject prefab = Resources.Load(_Path, typeof(GameObject)) as GameObject;
		
			CreatedLevel =  (GameObject)Instantiate(prefab , _subLevel.position , _subLevel.Rotation);
			CreatedLevel.transform.parent= root.transform;
			// Scale is set after parenting, so it is relative to the root.
			CreatedLevel.transform.localScale = _subLevel.Scale;	
		}
	}

	/// <summary>
	/// Removes the built level (its root with every piece) and rebuilds from the current group and level.
	/// </summary>
	public void QualatraChangeLevel()
	{
		if(CreatedLevel != null)
		{
			Destroy(CreatedLevel.transform.parent.gameObject);
		}
		Start();
	}
}
