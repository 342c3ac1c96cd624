/*
 * Serializable level layout records. A level is matched by GroupID and LevelNo, both -1 until set,
 * and lists placed prefabs by transform values and asset path.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;



public class LevelEditorCommon {
}

[Serializable]
public class ClsLevelEditor {
	public int GroupID = -1;
	public int LevelNo = -1;
	public List<SubLevelEditor> Details = new List<SubLevelEditor>();
}

[Serializable]
public class SubLevelEditor {
	public UnityEngine.Vector3 position;
	public UnityEngine.Vector3 Scale;
	public UnityEngine.Quaternion Rotation;
	public string PreFabName = string.Empty;
	public string PreFabPath = string.Empty;	
}
