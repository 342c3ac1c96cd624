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
    public static void Start(object scene, Action beforeLoad = null)
    {
        Load(scene, beforeLoad);
        Engine.Frame();
    }

    /// <summary>Start with groups of the given level counts stored, on the given group and level.</summary>
    public static void Start(int scene, int group, int level, params int[] levelsPerGroup)
    {
        Start(scene, () =>
        {
            for (int g = 0; g < levelsPerGroup.Length; g++) PlayerPrefs.SetInt("LevelsCount_Group_" + (g + 1), levelsPerGroup[g]);
            PlayerPrefs.SetInt("CurrentGroupLevel", group);
            PlayerPrefs.SetInt("CurrentLevelInCurrentGroup", level);
        });
    }

    /// <summary>Start without its first frame.</summary>
    public static void Load(object scene, Action beforeLoad = null)
    {
        Engine.Reset();
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Engine.DataPath);
        Scenes.RegisterAll();
        if (beforeLoad != null) beforeLoad();
        Engine.LoadScene(scene.ToString());
    }

    /// <summary>Starts at scene 0 (which keeps the globals and the ad services) and moves on to the given scene.</summary>
    public static void StartFromPreAd(object scene)
    {
        Start(0);
        Engine.LoadScene(scene.ToString());
        Engine.Frames(2);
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

    /// <summary>True when the last frame drew an item of that kind with exactly that text.</summary>
    public static bool Drew(string kind, string text)
    {
        return Engine.Drawn.Exists(r => r.Kind == kind && r.Text == text);
    }

    public static int Pref(string key) { return PlayerPrefs.GetInt(key, 0); }
}
