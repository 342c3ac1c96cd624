/*
 * Debug harness for a level-completed screen. An on-screen window offers two buttons that build
 * the screen as a success or a failure. Each build first removes the previous instance, clamps the
 * inspector values, copies them into LevelCompleted's static fields and then instantiates the
 * prefab.
 */
using UnityEngine;
using DraraDor;

namespace DraraDor
{
	public class TestValues : MonoBehaviour
	{
		public GameObject levelCompletedPrefab;

		public int stars = 2;
		public int score = 387;
		public float secondsCountPoints = 3;
		public Texture2D backgroundTex2D;
		public bool hasNewRecord;

		private GameObject levelCompletedGameObj;
		/// <summary>
		/// Start position and size of the debug window; OnGUI writes the dragged position back
		/// here.
		/// </summary>
		private Rect windowRect = new Rect(0, 0, 170, 100);
		private string _cmdName;

		// Use this for initialization
		void Start ()
		{
			levelCompletedGameObj = null;
		}

		void Create (bool success)
		{
			if(null!=levelCompletedGameObj)
			{
				// DestroyImmediate in Delete removes the old instance before the new one is made.
				Delete ();
			}

			// Clamping example: stars 5 becomes 3, and a secondsCountPoints of 0 becomes 0.1.
			stars = Mathf.Clamp(stars, 0, 3);
			score = Mathf.Clamp(score, 0, int.MaxValue);
			secondsCountPoints = Mathf.Clamp(secondsCountPoints, 0.1f, 25);
			
			// The statics are assigned before Instantiate, so they already hold these values when
			// the prefab instance is created.
			LevelCompleted.backgroundTexture = backgroundTex2D;
			LevelCompleted.stars = stars;
			LevelCompleted.score = score;
			LevelCompleted.secondsCountPoints = secondsCountPoints;
			LevelCompleted.hasNewRecord = hasNewRecord;
			LevelCompleted.success = success;
			
			levelCompletedGameObj = Instantiate(levelCompletedPrefab);

		}


		void Delete ()
		{
			if(null==levelCompletedGameObj)
			{
				return;
			}

			DestroyImmediate(levelCompletedGameObj);
			levelCompletedGameObj = null;
		}


		void OnGUI()
		{
			// Window id 5 is fixed.
			windowRect = GUILayout.Window(5, windowRect, DebugWindow, "Level Completed");
		}
		
		
		void DebugWindow(int windowId)
		{
			GUILayout.BeginHorizontal();{
				if(GUILayout.Button ("Create Level Success", GUILayout.Width(155), GUILayout.Height(55)))
				{
					Create (true);
				}

				if(GUILayout.Button ("Create Level Fail", GUILayout.Width(155), GUILayout.Height(55)))
				{
					Create (false);
				}

				
			}GUILayout.EndHorizontal();
			// Called with no arguments, DragWindow lets the whole window be dragged.
			GUI.DragWindow ();
			
		}
	}
}
