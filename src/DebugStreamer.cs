using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On-screen debug stream: the ad scripts add lines to <see cref="messages"/>; the object
/// carrying this component draws the newest lines as labels at the top of the screen.
/// </summary>
public class DebugStreamer : MonoBehaviour
{
	public static List<string> messages = new List<string>();

	public int linesShown = 10;      //!< how many of the newest lines are drawn
	public float lineHeight = 20f;

	void OnGUI()
	{
		int first = Mathf.Max(0, messages.Count - linesShown);
		for (int i = first; i < messages.Count; i++)
		{
			GUI.Label(new Rect(5f, 5f + (i - first) * lineHeight, Screen.width - 10f, lineHeight), messages[i]);
		}
	}
}
