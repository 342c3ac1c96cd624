using UnityEngine;
using CylaLia;

/// <summary>
/// The build list the engine would hold. Each scene builder lives in its own file
/// (Scene0PreAd.cs ... Scene4SampleLevel.cs) and builds the scene's objects in code; the pieces
/// several scenes share are here.
/// </summary>
public static partial class Scenes
{
    public static void RegisterAll()
    {
        Engine.RegisterScene(0, "PreAd", BuildPreAd);
        Engine.RegisterScene(1, "Entry_Page", BuildEntryPage);
        Engine.RegisterScene(2, "Level_Manager", BuildLevelManager);
        Engine.RegisterScene(3, "Game", BuildGame);
        Engine.RegisterScene(4, "Sample_Level", BuildSampleLevel);
    }

    /// <summary>Each scene's main camera: orthographic, size 5, at the origin looking down z.</summary>
    public static void MainCamera()
    {
        SceneCamera("Main Camera").tag = "MainCamera";
    }

    /// <summary>A camera seeing what the main camera sees (orthographic, size 5, at the origin).</summary>
    static Camera SceneCamera(string name)
    {
        GameObject cam = new GameObject(name);
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        cam.transform.position = new Vector3(0f, 0f, -10f);
        return camera;
    }

    /// <summary>
    /// The TextTool object (not a prefab: each scene builder adds one to its scene or layout);
    /// scripts queue texts in its lists and it draws them at their world positions.
    /// </summary>
    public static GameObject MakeTextTool()
    {
        GameObject go = new GameObject("TextTool");
        TextTool tool = go.AddComponent<TextTool>();
        tool.fontSize = 30;
        tool.color = Color.white;
        return go;
    }

    /// <summary>"Social Networks Menu": scene 0 keeps one across scenes; the entry page builds its own when none came along.</summary>
    static GameObject SocialMenu()
    {
        GameObject social = new GameObject("Social Networks Menu");
        socialNetworks sn = social.AddComponent<socialNetworks>();
        sn.imageBackground = new Texture2D(512, 256);
        sn.Middle = true;
        sn.imageSizePortrait = 0.9f;
        sn.imageSizeLandscape = 0.9f;
        return social;
    }

    /// <summary>A blank texture standing in for the art, named for what it shows.</summary>
    static Texture2D Art(string name, int w, int h)
    {
        Texture2D t = new Texture2D(w, h);
        t.name = name;
        return t;
    }

    /// <summary>go put under parent (null: at the top) at world (x, y) with world size w x h.</summary>
    static GameObject Place(GameObject go, Transform parent, float x, float y, float w, float h)
    {
        go.transform.position = new Vector3(x, y, 0f);
        go.transform.localScale = new Vector3(w, h, 1f);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>A quad under parent (null: at the top) at world (x, y) with world size w x h.</summary>
    static GameObject Quad(string name, Transform parent, float x, float y, float w, float h)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
        go.name = name;
        return Place(go, parent, x, y, w, h);
    }
}
