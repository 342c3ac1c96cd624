using UnityEngine;
using System.Collections.Generic;
using JalbeNor;
using CylaLia;

public static partial class Scenes
{
	/// <summary>
	/// Level_Manager (2): camera, LEVEL_MANAGER_TOOL switching between the portrait and landscape
	/// layouts, and the TestGUI jump buttons.
	/// </summary>
	static void BuildLevelManager()
	{
		MainCamera();

		GameObject tool = new GameObject("LEVEL_MANAGER_TOOL");
		LevelManagerTool lmt = tool.AddComponent<LevelManagerTool>();
		lmt.portraitPrefab = LevelManagerLayout(false);
		lmt.landscapePrefab = LevelManagerLayout(true);
		lmt.isPortraitMode = Screen.height >= Screen.width;

		new GameObject("TestGUI").AddComponent<TestGUI>();
	}

	/// <summary>
	/// LEVEL_MANAGER_PORTRAIT / _LANDSCAPE prefab: LevelManager, two group pages (groups 1-3, and
	/// group 4 coming soon; each Group with its Lock and OK children and a GroupArt), Level_PAGE
	/// with 10 level buttons, previous/next, back to groups, banner title, entry-page button and
	/// the TextTool. World: 6 x 10 units portrait, 16 x 10 landscape (orthographic size 5).
	/// </summary>
	static GameObject LevelManagerLayout(bool landscape)
	{
		GameObject root = new GameObject(landscape ? "LEVEL_MANAGER_LANDSCAPE" : "LEVEL_MANAGER_PORTRAIT");
		Transform r = root.transform;
		float pageW = landscape ? 16f : 6f, edgeX = landscape ? 6.5f : 2.2f, lowY = landscape ? -3.8f : -4.2f;

		LevelManager lm = new GameObject("LEVEL_MANAGER").AddComponent<LevelManager>();
		lm.transform.SetParent(r, false);
		lm.levelsPerPage = 10;
		lm.groupPagesSpeed = 5f;

		// group number, levels, coming soon
		int[,] groups = { { 1, 23, 0 }, { 2, 12, 0 }, { 3, 5, 0 }, { 4, 5, 1 } };
		for(int p = 0; p < 2; p++)
		{
			GameObject page = Place(new GameObject("Group Page " + (p + 1)), r, p * pageW, 0, pageW, 1);
			lm.groupPages.Add(page.AddComponent<GroupPage>());
			for(int k = 0; k < 3; k++)
			{
				int i = p * 3 + k;
				if(i >= groups.GetLength(0)) break;
				float x = p * pageW + (landscape ? (k - 1) * 4.5f : 0f), y = landscape ? 1f : 2.5f - 2f * k;
				GameObject g = Quad("Group " + groups[i, 0], page.transform, x, y, 3f, 1.5f);
				Group grp = g.AddComponent<Group>();
				grp.groupNumber = groups[i, 0];
				grp.levelsCount = groups[i, 1];
				grp.isComingSoon = groups[i, 2] == 1;
				g.AddComponent<GroupArt>();
				Quad("Lock", g.transform, x + 1.2f, y, 0.5f, 0.5f);
				Quad("OK", g.transform, x + 1.2f, y, 0.5f, 0.5f).renderer.enabled = false;
			}
		}

		// Active in the prefab (the instance's LevelManager hides it), so a back-key search that
		// meets the prefab's copy first still reads the scene's state through LevelManager.
		GameObject levels = new GameObject("Level_PAGE");
		levels.transform.SetParent(r, false);
		lm.levelPage = levels;
		for(int i = 0; i < 10; i++)
		{
			float x = landscape ? -6f + 3f * (i % 5) : (i % 2 == 0 ? -1.3f : 1.3f);
			float y = landscape ? (i < 5 ? 1.5f : -1f) : 3f - 1.4f * (i / 2);
			Quad("Level Button " + (i + 1), levels.transform, x, y, landscape ? 2.4f : 2.2f, 1.1f);
		}

		Quad("Previous", r, -edgeX, lowY, 1.2f, 0.8f).AddComponent<PrevNextButton>().isNext = false;
		Quad("Next", r, edgeX, lowY, 1.2f, 0.8f).AddComponent<PrevNextButton>().isNext = true;
		Quad("Back To Groups", r, 0, lowY, 1.4f, 0.8f).AddComponent<BackToGroups>();
		Place(new GameObject("Banner"), r, 0, 4.4f, 1, 1).AddComponent<BannerLevelManager>().text = "Groups";
		Quad("Entry Page Button", r, -edgeX, 4.4f, 1.2f, 0.8f).AddComponent<ButtonEntryPage>();
		MakeTextTool().transform.SetParent(r, false);

		Engine.MakePrefab(root);
		return root;
	}
}

/// <summary>
/// Stands in for a group sprite's art: while the group is on screen it writes "Group N" through
/// TextTool, with what the sprite shows: " (coming soon)", or " (locked)" / " OK" when Group
/// shows its Lock / OK child.
/// </summary>
public class GroupArt : MonoBehaviour
{
	void LateUpdate()
	{
		Group g = GetComponent<Group>();
		Vector3 s = Camera.main.WorldToScreenPoint(transform.position);
		if(null == TextTool.instance || s.x < 0 || s.x > Screen.width) return;
		string state = g.isComingSoon ? " (coming soon)" : transform.GetChild(0).renderer.enabled ? " (locked)"
			: transform.GetChild(1).renderer.enabled ? " OK" : string.Empty;
		TextTool.instance.labels.Add("Group " + g.groupNumber + state);
		TextTool.instance.positions.Add(new Vector2(transform.position.x, transform.position.y));
		TextTool.instance.alignments.Add(TextAnchor.MiddleCenter);
		TextTool.instance.fontSizes.Add(TextTool.instance.fontSize);
		TextTool.instance.colors.Add(TextTool.instance.color);
	}
}
