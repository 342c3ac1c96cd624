using UnityEngine;
using JalbeNor;

namespace DraraDor
{
	/// <summary>
	/// Level-completed screen. The caller sets the statics and then instantiates the prefab; the
	/// new screen stores the result (stars, best score, level progress and "LastLevelPlayed" for
	/// NavigationButtons), reports it to QualatraLevelLogs and draws it until it is destroyed.
	/// </summary>
	public class LevelCompleted : MonoBehaviour
	{
		public static LevelCompleted instance;

		public static Texture2D backgroundTexture;
		public static int stars;
		public static int score;
		public static float secondsCountPoints = 2;
		public static bool hasNewRecord;
		public static bool success;
		public static bool needToCheckNewRecord;
		public static GameObject eventListener;
		public static string loadLevelCallbackName;

		// LastLevelPlayed values read by NavigationButtons.
		public const int NEXT_LEVEL = 0, NEXT_GROUP = 1, FAILED = 5, GAME_FINISHED = 6;
		public const string BEST_SCORE_TAG = "BestScore";

		/// <summary>The screen's own camera; NavigationButtons turn touches into world points with it.</summary>
		public Camera cam;
		public Texture2D starTexture;
		public Texture2D emptyStarTexture;

		private float _startTime;

		void Awake()
		{
			instance = this;
			_startTime = Time.time;

			// The level just played is still the current one here.
			int group = LevelManager.GetCurrentGroup();
			int level = LevelManager.GetCurrentLevelInCurrentGroup();
			if (success)
			{
				if (needToCheckNewRecord)
				{
					string key = BEST_SCORE_TAG + "_Group_" + group + "_Level_" + level;
					hasNewRecord = score > CylaLia.PlayerPrefs.GetInt(key);
					if (hasNewRecord)
					{
						CylaLia.PlayerPrefs.SetInt(key, score);
					}
				}
				if (LevelManager.GetStars(group, level) < stars)
				{
					LevelManager.SetStars(group, level, stars);
				}
				CylaLia.PlayerPrefs.SetInt("LastLevelPlayed", Advance(group, level));
			}
			else
			{
				CylaLia.PlayerPrefs.SetInt("LastLevelPlayed", FAILED);
			}
			needToCheckNewRecord = false;
			CylaLia.PlayerPrefs.Save();

			if (null != QualatraLevelLogs.instance)
			{
				QualatraLevelLogs.instance.makeLog(level, group, success);
			}
		}

		/// <summary>
		/// Moves on from a won level the way ExampleScript.CheckAndUnlockNextLevelInGroup does.
		/// </summary>
		int Advance(int group, int level)
		{
			int levelsCount = LevelManager.GetLevelsCountInGroup(group);
			if (level < levelsCount && LevelManager.GetLastUnlockedLevelInGroup(group) == level)
			{
				LevelManager.UnlockNextLevelInGroup(group, level + 1);
				LevelManager.SetCurrentLevelInCurrentGroup(level + 1);
				return NEXT_LEVEL;
			}
			if (level != levelsCount)
			{
				// A replayed earlier level only moves the current level on.
				LevelManager.SetCurrentLevelInCurrentGroup(level + 1);
				return NEXT_LEVEL;
			}

			// Last level of the group: levelsCount + 1 marks the group as done.
			LevelManager.UnlockNextLevelInGroup(group, level + 1);
			if (LevelManager.IsGroupCoomingSoon(group + 1))
			{
				return GAME_FINISHED;
			}
			if (!LevelManager.IsUnlockedGroup(group + 1))
			{
				LevelManager.UnlockGroup(group + 1);
				LevelManager.UnlockNextLevelInGroup(group + 1, 1);
			}
			LevelManager.SetCurrentGroup(group + 1);
			LevelManager.SetCurrentLevelInCurrentGroup(1);
			return NEXT_GROUP;
		}

		void OnGUI()
		{
			float w = Screen.width;
			float h = Screen.height;
			GUI.depth = -10;
			if (null != backgroundTexture)
			{
				GUI.DrawTexture(new Rect(0, 0, w, h), backgroundTexture, ScaleMode.StretchToFill);
			}
			GUI.Label(new Rect(0, h * 0.1f, w, h * 0.08f), success ? "Level Completed" : "Level Failed");
			if (!success)
			{
				return;
			}

			for (int i = 0; i < 3; i++)
			{
				GUI.DrawTexture(new Rect(w * (0.2f + 0.2f * i), h * 0.2f, w * 0.2f, w * 0.2f), i < stars ? starTexture : emptyStarTexture, ScaleMode.ScaleToFit);
			}
			GUI.Label(new Rect(0, h * 0.2f + w * 0.2f, w, h * 0.06f), "Stars: " + stars + "/3");

			// The score counts up from 0 over secondsCountPoints.
			float t = Mathf.Clamp01((Time.time - _startTime) / secondsCountPoints);
			GUI.Label(new Rect(0, h * 0.45f, w, h * 0.06f), "Score: " + Mathf.RoundToInt(score * t));
			if (hasNewRecord)
			{
				GUI.Label(new Rect(0, h * 0.52f, w, h * 0.06f), "New Record!");
			}
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
