using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene as the host does: fresh engine, PlayerPrefs in a new temp folder, the host's
/// build list, the scene loaded and one frame run.
/// </summary>
public static class TestHost
{
    public static void Start(object scene, Action<string> prefsBeforeLoad = null)
    {
        Engine.Reset();
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Engine.DataPath);
        Scenes.RegisterAll();
        if (prefsBeforeLoad != null) prefsBeforeLoad(Engine.DataPath);
        Engine.LoadScene(scene.ToString());
        Engine.Frame();
    }

    /// <summary>Taps the active object with that name, as the host's `tap` does.</summary>
    public static void Tap(string objectName)
    {
        GameObject go = GameObject.Find(objectName);
        Assert.True(go != null, "no active object named " + objectName);
        Engine.Tap(Engine.ScreenPointOf(go));
        Engine.Frames(3);
    }

    /// <summary>True when the last frame drew a GUI item whose text contains the given text.</summary>
    public static bool Drew(string text)
    {
        return Engine.Drawn.Exists(r => r.Text != null && r.Text.Contains(text));
    }
}
