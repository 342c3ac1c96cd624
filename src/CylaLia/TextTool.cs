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

		private GUIStyle style;

		void Awake()
		{
			instance = this;
		}

		public static void Clear()
		{
			if(null == instance) return;
			instance.labels.Clear();
			instance.positions.Clear();
			instance.alignments.Clear();
			instance.fontSizes.Clear();
			instance.colors.Clear();
		}

		void OnGUI()
		{
			Camera cam = Camera.main;
			if(null == style) style = new GUIStyle();
			// Lists filled out of step are drawn only up to the shortest one.
			int count = Mathf.Min(Mathf.Min(labels.Count, positions.Count), Mathf.Min(alignments.Count, Mathf.Min(fontSizes.Count, colors.Count)));
			for(int i = 0; i < count; i++)
			{
				Vector3 p = positions[i];
				if(null != cam) p = cam.WorldToScreenPoint(new Vector3(p.x, p.y, 0));
				style.fontSize = fontSizes[i];
				style.alignment = alignments[i];
				style.normal.textColor = colors[i];
				GUI.Label(LabelRect(new Vector2(p.x, Screen.height - p.y), alignments[i], fontSizes[i]), labels[i], style);
			}
			Clear();
		}

		/// <summary>
		/// A rect anchored at the GUI point by the alignment: MiddleRight ends at the point,
		/// UpperLeft starts there, MiddleCenter is centred on it.
		/// </summary>
		static Rect LabelRect(Vector2 at, TextAnchor anchor, int size)
		{
			float w = Screen.width, h = size * 2.5f;
			string a = anchor.ToString();
			float x = a.EndsWith("Left") ? at.x : a.EndsWith("Right") ? at.x - w : at.x - w * 0.5f;
			float y = a.StartsWith("Upper") ? at.y : a.StartsWith("Lower") ? at.y - h : at.y - h * 0.5f;
			return new Rect(x, y, w, h);
		}
	}
}
