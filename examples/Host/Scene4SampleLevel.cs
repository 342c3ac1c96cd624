using UnityEngine;
using System.Collections.Generic;
using DraraDor;

public static partial class Scenes
{
	/// <summary>Resources path of the sample level's piece (LevelEditor loads it by this path).</summary>
	const string SamplePiecePath = "Levels/Sample Piece";

	/// <summary>
	/// Sample_Level (4), the level manager's sample level: "Finish" (a trigger with ExampleScript,
	/// its "Next Level" button and the "Congratulations" / "Failed" GUITextures) and a "Ball" to
	/// drop into it; "Level Editor" (LevelEditor with one entry, group 1 level 1, whose piece is the
	/// prefab registered under Resources "Levels/Sample Piece", and a LevelEditorHelper); "Exploding
	/// Cube" (KCExplode and MeshExploder); "Create Objects"; "Back To Menu" (IconBackToMenu, home =
	/// the level manager, 2); "example" (the two video-ad buttons); the test banner; "TestValues" with the
	/// level-completed prefab. Camera: orthographic, size 5 at the origin.
	/// </summary>
	static void BuildSampleLevel()
	{
		MainCamera();

		// ExampleScript: the ball entering the trigger completes the level.
		GameObject finish = GameObject.CreatePrimitive(PrimitiveType.Cube);
		finish.name = "Finish";
		finish.transform.position = new Vector3(0f, -4f, 0f);
		finish.transform.localScale = new Vector3(6f, 0.5f, 1f);
		finish.GetComponent<Collider>().isTrigger = true;
		ExampleScript es = finish.AddComponent<ExampleScript>();

		GameObject next = new GameObject("Next Level");
		next.transform.position = new Vector3(0.5f, 0.5f, 0f);
		GUITexture nextTex = next.AddComponent<GUITexture>();
		nextTex.texture = Art("Next Level", 256, 96);
		nextTex.pixelInset = new Rect(-128, -48, 256, 96);
		next.SetActive(false);
		es.nextlevel = next;
		es.congratulations = SampleGuiTexture("Congratulations");
		es.failed = SampleGuiTexture("Failed");

		GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		ball.name = "Ball";
		ball.transform.position = new Vector3(0f, 3f, 0f);
		ball.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

		// LevelEditor: one entry whose piece is a prefab under a Resources path.
		GameObject piece = GameObject.CreatePrimitive(PrimitiveType.Cube);
		piece.name = "Sample Piece";
		Resources.Register(SamplePiecePath, piece);

		GameObject editorGo = new GameObject("Level Editor");
		LevelEditor editor = editorGo.AddComponent<LevelEditor>();
		ClsLevelEditor entry = new ClsLevelEditor();
		entry.GroupID = 1;
		entry.LevelNo = 1;
		SubLevelEditor sub = new SubLevelEditor();
		sub.position = new Vector3(0f, 1f, 0f);
		sub.Scale = new Vector3(2f, 0.5f, 1f);
		sub.Rotation = Quaternion.identity;
		sub.PreFabName = "Sample Piece";
		sub.PreFabPath = "Assets/Resources/" + SamplePiecePath + ".prefab";
		entry.Details.Add(sub);
		editor.LevelData = new List<ClsLevelEditor> { entry };
		LevelEditorHelper helper = editorGo.AddComponent<LevelEditorHelper>();
		helper.GroupID = 1;
		helper.LevelNumber = 1;

		// KCExplode explodes this cube unless the globals say the device is slow.
		GameObject boom = GameObject.CreatePrimitive(PrimitiveType.Cube);
		boom.name = "Exploding Cube";
		boom.transform.position = new Vector3(2f, 2f, 0f);
		boom.AddComponent<MeshExploder>();
		boom.AddComponent<KCExplode>();

		// CreateObjects: its own spheres plus a copy of this prefab, under the cover texture.
		GameObject copied = GameObject.CreatePrimitive(PrimitiveType.Cube);
		copied.name = "Copied Cube";
		Engine.MakePrefab(copied);
		CreateObjects co = new GameObject("Create Objects").AddComponent<CreateObjects>();
		co.yourObjects = new GameObject[] { copied };
		co.howManyDrawCalls = 10;

		IconBackToMenu back = new GameObject("Back To Menu").AddComponent<IconBackToMenu>();
		back.guiSkin = new GUISkin();
		back.backtomenuTexture = Art("Back To Menu", 1014, 122);
		back.HomeLevelNumber = 2;

		new GameObject("example").AddComponent<example>();

		// Keeps itself across scenes from here (until an ad scene removes it); the middle of the
		// screen is clear of this scene's buttons.
		GameObject test = new GameObject("Qualatra Test Banner");
		QualatraTestBanner tb = test.AddComponent<QualatraTestBanner>();
		tb.houseAdBanner = new Texture2D(320, 50);
		tb.Middle = true;
		tb.myGuiStyle = new GUIStyle();

		TestValues tv = new GameObject("TestValues").AddComponent<TestValues>();
		tv.levelCompletedPrefab = LevelCompletedPrefab();
		tv.backgroundTex2D = Art("Level Completed Background", 480, 800);
	}

	/// <summary>A disabled full-screen GUITexture on its own object.</summary>
	static GUITexture SampleGuiTexture(string name)
	{
		GameObject go = new GameObject(name);
		GUITexture gt = go.AddComponent<GUITexture>();
		gt.texture = Art(name, 480, 800);
		gt.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		gt.enabled = false;
		return gt;
	}
}
