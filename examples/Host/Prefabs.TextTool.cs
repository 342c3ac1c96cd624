using UnityEngine;
using CylaLia;

public static partial class Scenes
{
	/// <summary>
	/// The TextTool object (not a prefab: each scene builder adds one to its scene or layout);
	/// scripts queue texts in its lists and it draws them at their world positions.
	/// </summary>
	public static GameObject MakeTextTool()
	{
		GameObject go = new GameObject("TextTool");
		TextTool tool = go.AddComponent<TextTool>();
		tool.fontSize = 30;
		tool.color = Color.white;
		return go;
	}
}
