using UnityEngine;
using System.Collections.Generic;

namespace CylaLia
{
	/// <summary>
	/// Draws the texts queued this frame in five parallel lists (one entry per list per text) at
	/// their world positions, then empties the lists for the next frame.
	/// </summary>
	public class TextTool : MonoBehaviour
	{
		public static TextTool instance;

		public int fontSize = 30;
		public Color color = Color.white;
		/// <summary>Set by the entry-page buttons when they switch the tool on for their labels.</summary>
		public bool showTextInOptions;

		public List<string> labels = new List<string>();
		public List<Vector2> positions = new List<Vector2>();
		public List<TextAnchor> alignments = new List<TextAnchor>();
		public List<int> fontSizes = new List<int>();
		public List<Color> colors = new List<Color>();

		private GUIStyle style = new GUIStyle();

		void Awake()
		{
			instance = this;
		}

		public static void Clear()
		{
			instance.labels.Clear();
			instance.positions.Clear();
			instance.alignments.Clear();
			instance.fontSizes.Clear();
			instance.colors.Clear();
		}

		void OnGUI()
		{
			for(int i = 0; i < labels.Count; i++)
			{
				Vector3 p = Camera.main.WorldToScreenPoint(positions[i]);
				style.fontSize = fontSizes[i];
				style.alignment = alignments[i];
				style.normal.textColor = colors[i];
				GUI.Label(LabelRect(new Vector2(p.x, Screen.height - p.y), alignments[i], fontSizes[i]), labels[i], style);
			}
			Clear();
		}

		/// <summary>
		/// A rect anchored at the GUI point by the alignment: MiddleRight ends at the point,
		/// UpperLeft starts there, MiddleCenter is centred on it (TextAnchor runs Upper/Middle/Lower
		/// by Left/Center/Right).
		/// </summary>
		static Rect LabelRect(Vector2 at, TextAnchor anchor, int size)
		{
			float w = Screen.width, h = size * 2.5f;
			int a = (int)anchor;
			return new Rect(at.x - w * 0.5f * (a % 3), at.y - h * 0.5f * (a / 3), w, h);
		}
	}
}
