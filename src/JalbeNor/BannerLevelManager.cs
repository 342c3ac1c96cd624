/*
 * Draws the banner title through TextTool. Update clears the shared lists, and LateUpdate appends
 * one entry to each of them. This keeps the entries at a single index that matches across the
 * lists.
 */
using UnityEngine;

using CylaLia;

namespace JalbeNor
{
	public class BannerLevelManager : MonoBehaviour {
		public static BannerLevelManager instance;

		public string text = "Title";

		void Awake()
		{
			instance = this;
		}
		
		void Update () {
			TextTool.Clear();
		}
		
		void LateUpdate () {
			TextTool.instance.alignments.Add(TextAnchor.MiddleCenter);
			// 91 percent of the base size, truncated by the int cast.
			TextTool.instance.fontSizes.Add((int)(TextTool.instance.fontSize * 0.91f));
			
			TextTool.instance.colors.Add(Color.blue);
			
			TextTool.instance.labels.Add(text);
			
			TextTool.instance.positions.Add(new Vector2(transform.position.x, transform.position.y));
		}
	}
}
