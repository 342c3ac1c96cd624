using System;
using System.Collections.Generic;
using UnityEngine;
using CylaLia;

namespace JalbeNor
{
	/// <summary>
	/// Keeps the group/level progress in the prefs (under the keys Group writes) and drives the
	/// level manager screen: the group pages, or the level page of the chosen group whose
	/// buttons show their number (or locked) and stars through TextTool.
	/// </summary>
	public class LevelManager : MonoBehaviour
	{
		public enum Mode { GroupShow, ShowLevels }

		public static LevelManager instance;

		//tags:
		public static string CURRENT_GROUP_LEVEL_TAG = "CurrentGroupLevel";
		static string CURRENT_LEVEL_TAG = "CurrentLevelInCurrentGroup";
		static string LAST_UNLOCKED_TAG = "LastUnlockedLevel";
		static string STARS_TAG = "Stars";
		static string RETURNED_FROM_GAME_TAG = "ReturnedFromGame";

		public Mode mode = Mode.GroupShow;
		public List<GroupPage> groupPages = new List<GroupPage>();
		public float groupPagesSpeed = 5f;
		/// <summary>The "Level_PAGE" object; its children are the level buttons of one page.</summary>
		public GameObject levelPage;
		public int levelsPerPage = 10;
		/// <summary>Scene a tapped level loads; empty loads the scene named by the global level number.</summary>
		public string onlyLoadThisScene = "Game";

		[NonSerialized] public int currentPage = 1;
		[NonSerialized] public int countPages = 1;
		[NonSerialized] public int levelsCount;
		[NonSerialized] public int lastUnlockedLevel = 1;

		private Vector3[] pageStarts;

		// ---------------------------------------------------------------- progress (static)

		static string GroupKey(string tag, int group)
		{
			return tag + "_Group_" + group;
		}

		public static int GetCurrentGroup()
		{
			return CylaLia.PlayerPrefs.GetInt(CURRENT_GROUP_LEVEL_TAG, 1);
		}

		public static void SetCurrentGroup(int group)
		{
			CylaLia.PlayerPrefs.SetInt(CURRENT_GROUP_LEVEL_TAG, group);
			CylaLia.PlayerPrefs.Save();
		}

		public static int GetCurrentLevelInCurrentGroup()
		{
			return CylaLia.PlayerPrefs.GetInt(CURRENT_LEVEL_TAG, 1);
		}

		public static void SetCurrentLevelInCurrentGroup(int level)
		{
			CylaLia.PlayerPrefs.SetInt(CURRENT_LEVEL_TAG, level);
			CylaLia.PlayerPrefs.Save();
		}

		public static int GetLevelsCountInGroup(int group)
		{
			return CylaLia.PlayerPrefs.GetInt(GroupKey(Group.LEVELS_COUNT_TAG, group), 0);
		}

		/// <summary>Levels of the groups before group, plus level: 23 + 4 for group 2 level 4.</summary>
		public static int GetGlobalLevelNumber(int group, int level)
		{
			int sum = level;
			for(int g = 1; g < group; g++) sum += GetLevelsCountInGroup(g);
			return sum;
		}

		/// <summary>1 by default; levelsCount + 1 means the whole group is done.</summary>
		public static int GetLastUnlockedLevelInGroup(int group)
		{
			return CylaLia.PlayerPrefs.GetInt(GroupKey(LAST_UNLOCKED_TAG, group), 1);
		}

		/// <summary>Makes level the last unlocked one of the group (levelsCount + 1: group done).</summary>
		public static void UnlockNextLevelInGroup(int group, int level)
		{
			CylaLia.PlayerPrefs.SetInt(GroupKey(LAST_UNLOCKED_TAG, group), level);
			CylaLia.PlayerPrefs.Save();
		}

		public static bool IsUnlockedGroup(int group)
		{
			return group <= 1 || CylaLia.PlayerPrefs.GetBool(GroupKey(Group.IS_UNLOCKED_TAG, group), false);
		}

		public static void UnlockGroup(int group)
		{
			CylaLia.PlayerPrefs.SetBool(GroupKey(Group.IS_UNLOCKED_TAG, group), true);
			CylaLia.PlayerPrefs.Save();
		}

		/// <summary>A group with no stored levels (none in the scene) counts as coming soon.</summary>
		public static bool IsGroupCoomingSoon(int group)
		{
			return GetLevelsCountInGroup(group) <= 0 || CylaLia.PlayerPrefs.GetBool(GroupKey(Group.IS_COMING_SOON_TAG, group), false);
		}

		public static int GetStars(int group, int level)
		{
			return CylaLia.PlayerPrefs.GetInt(GroupKey(STARS_TAG, group) + "_Level_" + level, 0);
		}

		public static void SetStars(int group, int level, int stars)
		{
			CylaLia.PlayerPrefs.SetInt(GroupKey(STARS_TAG, group) + "_Level_" + level, stars);
			CylaLia.PlayerPrefs.Save();
		}

		public static void SetReturnedFromGame(bool returned)
		{
			CylaLia.PlayerPrefs.SetBool(RETURNED_FROM_GAME_TAG, returned);
			CylaLia.PlayerPrefs.Save();
		}

		// ---------------------------------------------------------------- screen

		void Awake()
		{
			instance = this;
			pageStarts = new Vector3[groupPages.Count];
			for(int i = 0; i < groupPages.Count; i++) pageStarts[i] = groupPages[i].transform.position;
		}

		void Start()
		{
			// Back from a game: open the current group's levels at the page of the current level.
			if(CylaLia.PlayerPrefs.GetBool(RETURNED_FROM_GAME_TAG, false))
			{
				int g = GetCurrentGroup();
				levelsCount = LevelsOf(g);
				lastUnlockedLevel = GetLastUnlockedLevelInGroup(g);
				countPages = Mathf.Max(1, Mathf.CeilToInt(levelsCount / (float)levelsPerPage));
				currentPage = Mathf.Clamp(Mathf.CeilToInt(GetCurrentLevelInCurrentGroup() / (float)levelsPerPage), 1, countPages);
				EnableGroupShowing(false);
			}
			else
			{
				currentPage = 1;
				countPages = groupPages.Count;
				EnableGroupShowing(true);
			}
		}

		/// <summary>
		/// true: the group pages back at their first-page places, level page hidden; false: the
		/// level page instead of the groups.
		/// </summary>
		public void EnableGroupShowing(bool show)
		{
			mode = show ? Mode.GroupShow : Mode.ShowLevels;
			for(int i = 0; i < groupPages.Count; i++)
			{
				if(show)
				{
					groupPages[i].transform.position = pageStarts[i];
					groupPages[i].targetPos = pageStarts[i];
				}
				groupPages[i].gameObject.SetActive(show);
			}
			levelPage.SetActive(!show);
		}

		/// <summary>Levels of a group from its Group object in the pages, else from the prefs.</summary>
		int LevelsOf(int group)
		{
			foreach(GroupPage gp in groupPages)
			{
				for(int i = 0; i < gp.transform.childCount; i++)
				{
					Group grp = gp.transform.GetChild(i).GetComponent<Group>();
					if(null != grp && grp.groupNumber == group) return grp.levelsCount;
				}
			}
			return GetLevelsCountInGroup(group);
		}

		int ButtonCount()
		{
			return Mathf.Min(levelPage.transform.childCount, levelsPerPage);
		}

		int LevelOfButton(int i)
		{
			return (currentPage - 1) * levelsPerPage + i + 1;
		}

		static bool Contains(Transform t, Vector3 p)
		{
			Vector3 s = t.lossyScale, c = t.position;
			return new Rect(c.x - s.x * 0.5f, c.y - s.y * 0.5f, s.x, s.y).Contains(new Vector2(p.x, p.y));
		}

		void Update()
		{
			if(mode != Mode.ShowLevels) return;

			for(int i = 0; i < ButtonCount(); i++)
			{
				levelPage.transform.GetChild(i).renderer.enabled = LevelOfButton(i) <= levelsCount;
			}

			// A level starts on release (touch end or mouse up) over an unlocked level's button.
			Vector3 screen;
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase != TouchPhase.Ended) return;
				screen = Input.GetTouch(0).position;
			}
			else if(Input.GetMouseButtonUp(0)) screen = Input.mousePosition;
			else return;

			Vector3 p = Camera.main.ScreenToWorldPoint(screen);
			for(int i = 0; i < ButtonCount(); i++)
			{
				int level = LevelOfButton(i);
				if(level > levelsCount || level > lastUnlockedLevel) continue;
				if(Contains(levelPage.transform.GetChild(i), p))
				{
					StartLevel(level);
					return;
				}
			}
		}

		void StartLevel(int level)
		{
			SetCurrentLevelInCurrentGroup(level);
			if(onlyLoadThisScene != string.Empty)
				Application.LoadLevel(onlyLoadThisScene);
			else
				Application.LoadLevel(string.Empty + GetGlobalLevelNumber(GetCurrentGroup(), level));
		}

		void LateUpdate()
		{
			BannerLevelManager.instance.text = mode == Mode.GroupShow ? "Groups" : "Group " + GetCurrentGroup();
			if(mode != Mode.ShowLevels) return;

			int g = GetCurrentGroup();
			for(int i = 0; i < ButtonCount(); i++)
			{
				int level = LevelOfButton(i);
				if(level > levelsCount) continue;
				Transform b = levelPage.transform.GetChild(i);
				bool open = level <= lastUnlockedLevel;
				AddText(open ? level.ToString() : "locked", b.position, open ? TextTool.instance.color : Color.gray);
				int stars = GetStars(g, level);
				if(stars > 0) AddText(new string('*', stars), b.position - new Vector3(0, b.lossyScale.y * 0.3f, 0), Color.yellow);
			}
		}

		static void AddText(string text, Vector3 pos, Color color)
		{
			TextTool.instance.labels.Add(text);
			TextTool.instance.positions.Add(new Vector2(pos.x, pos.y));
			TextTool.instance.alignments.Add(TextAnchor.MiddleCenter);
			TextTool.instance.fontSizes.Add(TextTool.instance.fontSize);
			TextTool.instance.colors.Add(color);
		}
	}
}
