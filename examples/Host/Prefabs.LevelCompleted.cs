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
		lc.starTexture = new Texture2D(64, 64);
		lc.starTexture.name = "Star";
		lc.emptyStarTexture = new Texture2D(64, 64);
		lc.emptyStarTexture.name = "Star Empty";

		GameObject camGo = new GameObject("LevelCompleted Camera");
		camGo.transform.SetParent(root.transform, false);
		camGo.transform.position = new Vector3(0f, 0f, -10f);
		Camera cam = camGo.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 5f;
		cam.depth = 10;
		lc.cam = cam;

		LcButton("Next Button", root.transform, 1.8f).isNext = true;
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
		GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
		go.name = name;
		go.transform.SetParent(parent, false);
		go.transform.position = new Vector3(x, -2.5f, 0f);
		go.transform.localScale = new Vector3(1.4f, 0.9f, 1f);
		go.renderer.enabled = false;
		NavigationButtons nb = go.AddComponent<NavigationButtons>();
		// The build list names the puzzle scene "Game".
		nb.gameSceneName = "Game";
		return nb;
	}
}
