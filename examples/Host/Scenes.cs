using UnityEngine;

/// <summary>
/// The build list the engine would hold. Each scene builder lives in its own file
/// (Scene0PreAd.cs ... Scene4SampleLevel.cs) and builds the scene's objects in code.
/// </summary>
public static partial class Scenes
{
    public static void RegisterAll()
    {
        Engine.RegisterScene(0, "PreAd", () => BuildPreAd());
        Engine.RegisterScene(1, "Entry_Page", () => BuildEntryPage());
        Engine.RegisterScene(2, "Level_Manager", () => BuildLevelManager());
        Engine.RegisterScene(3, "Game", () => BuildGame());
        Engine.RegisterScene(4, "Sample_Level", () => BuildSampleLevel());
    }

    static partial void BuildPreAd();
    static partial void BuildEntryPage();
    static partial void BuildLevelManager();
    static partial void BuildGame();
    static partial void BuildSampleLevel();
    static partial void PrintBoard();

    public static void ShowBoard() { PrintBoard(); }

    /// <summary>Each scene's main camera: orthographic, size 5, at the origin looking down z.</summary>
    public static Camera MainCamera()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        cam.transform.position = new Vector3(0f, 0f, -10f);
        return camera;
    }
}
