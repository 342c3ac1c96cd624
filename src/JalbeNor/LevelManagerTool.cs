/*
 * Spawns either the portrait or the landscape prefab, caps the frame rate, and draws a draggable
 * window for switching orientation and showing measured FPS. Each switch destroys whichever
 * instance exists before instantiating the other, so one layout is alive at a time. FPS is
 * averaged over updateInterval seconds in Update and displayed by the window.
 */
using UnityEngine;

namespace JalbeNor
{
	public class LevelManagerTool : MonoBehaviour 
	{
		public GameObject portraitPrefab;
		public GameObject landscapePrefab;
		public bool drawWindow = true;
		public bool isPortraitMode = true;
		public int fpsLimit = 300;
		/// <summary>
		/// Seconds between FPS readings; timeleft counts down from this value.
		/// </summary>
		public float updateInterval = 0.5f; //to measure FPS;

		private Rect windowRect = new Rect(0,0, 333, 40);
		private GameObject portraitGameObject;
		private GameObject landscapeGameObject;
		
		//privates:
		private float accum = 0.0f; // FPS accumulated over the interval
		private int frames = 0; // Frames drawn over the interval
		private float timeleft = 0.0f; // Left time for current interval
		private string format;
		private float fps;

		void Awake () 
		{
			//just for safe:
			PlayerPrefs.SetInt("HomeButtonPressedInGame" , 0);
		}
		
		void Start ()
		{
			portraitGameObject = landscapeGameObject = null;
			Application.targetFrameRate = fpsLimit;
			timeleft = updateInterval;
			// Places the window near the right edge: 333 × 1.275 ≈ 425, which leaves about 92
			// pixels of margin.
			windowRect.x = Screen.width - windowRect.width * 1.275f;

			if(isPortraitMode)
			{
				InitPortrait();
			}
			else
			{
				InitLandscape();
			}
		}

		void Update()
		{
			//just to measure FPS
			timeleft -= Time.unscaledDeltaTime;
			// Sums per-frame rates scaled by timeScale, so frames of 0.02 s and 0.03 s average to
			// (50 + 33.3) / 2 ≈ 42. A timeScale of 0 reads as 0.
			accum += Time.timeScale / Time.unscaledDeltaTime;
			++frames;
			
			if( timeleft <= 0.0f )
			{
				fps = accum / frames;
				format = System.String.Format("{0:F0}", fps );
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
			}
		}

		void OnGUI()
		{
			if(drawWindow)
			{
				DrawWindowFPS();
			}
		}
		
		void DrawWindowFPS()
		{
			// Window id 19 must stay unique among GUI windows; reassigning windowRect keeps the
			// position the window was dragged to.
			windowRect = GUILayout.Window(19, windowRect, DoControlsWindow, "LEVEL MANAGER");
		}
		
		void DoControlsWindow(int windowID) 
		{
			GUILayout.BeginHorizontal();
			
			// Only the button for the other orientation is drawn; clicking it rebuilds the layout
			// and flips the flag.
			if(!isPortraitMode && GUILayout.Button("Portrait", GUILayout.Width(200), GUILayout.Height(55)))
			{
				InitPortrait();
				isPortraitMode = true;
			}
			else if(isPortraitMode && GUILayout.Button("Landscape", GUILayout.Width(200), GUILayout.Height(55)))
			{
				InitLandscape();
				isPortraitMode = false;
			}

			GUILayout.FlexibleSpace();
			//just to measure FPS
			GUILayout.Label("FPS: " + format);

			GUILayout.EndHorizontal();
			// Called with no arguments, DragWindow makes the whole window draggable.
			GUI.DragWindow();
		}
		
		void InitPortrait()
		{
			if(null != portraitGameObject)
			{
				DestroyImmediate(portraitGameObject);
			}
			if(null != landscapeGameObject)
			{
				DestroyImmediate(landscapeGameObject);
			}
			
			portraitGameObject = Instantiate(portraitPrefab);
			// Strips Unity's "(Clone)" suffix so the instance keeps the prefab's name.
			portraitGameObject.name = portraitGameObject.name.Replace("(Clone)", string.Empty);
		}
		
		void InitLandscape()
		{
			if(null != portraitGameObject)
			{
				DestroyImmediate(portraitGameObject);
			}
			if(null != landscapeGameObject)
			{
				DestroyImmediate(landscapeGameObject);
			}
			
			landscapeGameObject = Instantiate(landscapePrefab);
			landscapeGameObject.name = landscapeGameObject.name.Replace("(Clone)", string.Empty);
		}
	}
}
