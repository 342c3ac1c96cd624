using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On-screen debug stream: the ad scripts add lines to <see cref="messages"/>; the object
/// carrying this component draws the newest lines as labels at the top of the screen.
/// </summary>
public class DebugStreamer : MonoBehaviour
{
	public static List<string> messages = new List<string>();

	void OnGUI()
	{
		// The ten newest lines, 20 pixels apart.
		int first = Mathf.Max(0, messages.Count - 10);
		for (int i = first; i < messages.Count; i++)
		{
			GUI.Label(new Rect(5f, 5f + (i - first) * 20f, Screen.width - 10f, 20f), messages[i]);
		}
	}
}
