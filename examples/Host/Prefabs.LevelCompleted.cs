using UnityEngine;
using DraraDor;

public static partial class Scenes
{
	/// <summary>
	/// The level-completed prefab (Grid.levelCompletedPrefab, TestValues.levelCompletedPrefab):
	/// LevelCompleted on the root, its own camera (orthographic, size 5, at the origin like each
	/// scene's main camera, so a tap at a button's screen point lands on it) and three
	/// NavigationButtons quads: "Next Button", "Reload Button", "Menu Button".
	/// </summary>
	public static GameObject LevelCompletedPrefab()
	{
		GameObject root = new GameObject("LevelCompleted");
		LevelCompleted lc = root.AddComponent<LevelCompleted>();
		lc.starTexture = Art("Star", 64, 64);
		lc.emptyStarTexture = Art("Star Empty", 64, 64);

		lc.cam = SceneCamera("LevelCompleted Camera");
		lc.cam.transform.SetParent(root.transform, false);
		lc.cam.depth = 10;

		LcButton("Next Button", root.transform, 1.8f);
		NavigationButtons reload = LcButton("Reload Button", root.transform, 0f);
		reload.isNext = false;
		reload.isReload = true;
		NavigationButtons menu = LcButton("Menu Button", root.transform, -1.8f);
		menu.isNext = false;
		menu.isMenu = true;

		Engine.MakePrefab(root);
		return root;
	}

	/// <summary>A NavigationButtons quad, 1.4 x 0.9 world units at (x, -2.5), hidden until its Update fades it in.</summary>
	static NavigationButtons LcButton(string name, Transform parent, float x)
	{
		GameObject go = Quad(name, parent, x, -2.5f, 1.4f, 0.9f);
		go.renderer.enabled = false;
		NavigationButtons nb = go.AddComponent<NavigationButtons>();
		// The build list names the puzzle scene "Game".
		nb.gameSceneName = "Game";
		return nb;
	}
}
