/*
 * Runs the sample level scene to check its finishing trigger, level editor and demo objects, then
 * ExampleScript's star and unlock rules. Finish stands in for the ball reaching the goal by firing
 * the trigger between the named objects and running one frame, and the rules are read back from
 * PlayerPrefs. The starts differ in how much is stored first: the group and level arguments, the
 * level counts per group, or a prior pass through scene 0 that supplies the global objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 4 (Sample_Level): ExampleScript's trigger, the Level Editor, KCExplode,
/// CreateObjects, IconBackToMenu and `example`; then ExampleScript's
/// rules (stars from the elapsed time, best stars kept, next group, last group).
/// </summary>
public class SampleLevelTests
{
    /// <summary>The ball falls into ExampleScript's trigger, as the host's `trigger Finish Ball`.</summary>
    static void Finish()
    {
        Engine.Trigger(GameObject.Find("Finish"), GameObject.Find("Ball"));
        Engine.Frame();
    }

    // ---- the jobs ----

    [Fact]
    public void TheTriggerGivesStarsAndUnlocksTheNextLevel()
    {
        // Group 1, level 1, with two groups of three levels stored. Finishing on level 1 gives 3
        // stars, moves the current level and the last unlocked level to 2, shows the next-level
        // texture and removes the ball.
        TestHost.Start(4, 1, 1, 3, 3);
        Assert.False(TestHost.Drew("GUITexture", "Next Level"));
        Finish();
        Assert.Equal(3, TestHost.Pref("Stars_Group_1_Level_1"));
        Assert.Equal(2, TestHost.Pref("CurrentLevelInCurrentGroup"));
        Assert.Equal(2, TestHost.Pref("LastUnlockedLevel_Group_1"));
        Assert.True(TestHost.Drew("GUITexture", "Next Level"));
        Assert.Null(GameObject.Find("Ball"));
    }

    [Fact]
    public void TheLevelEditorBuildsTheCurrentLevelOnly()
    {
        TestHost.Start(4, 1, 1, 3);
        GameObject root = GameObject.Find("Level :1-1");
        // Level 1 gets exactly one sample piece at (0, 1, 0), and level 2 gets none.
        Assert.Equal(1, root.transform.childCount);
        Transform piece = root.transform.GetChild(0);
        Assert.Equal("Sample Piece(Clone)", piece.name);
        Assert.Equal(new Vector3(0f, 1f, 0f), piece.position);

        TestHost.Start(4, 1, 2, 3);
        Assert.Null(GameObject.Find("Sample Piece(Clone)"));
    }

    [Fact]
    public void KCExplodeWaitsForTheGlobalsAndSparesASlowDevice()
    {
        TestHost.Start(4, 1, 1);
        Engine.Frames(2);
        Assert.NotNull(GameObject.Find("Exploding Cube"));

        // After scene 0 the cube is absent, and it is present again once optimizeAppSlow is set on
        // the global object.
        TestHost.StartFromPreAd(4);
        Assert.Null(GameObject.Find("Exploding Cube"));

        TestHost.Start(0);
        GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>().optimizeAppSlow = true;
        Engine.LoadScene("4");
        Engine.Frames(2);
        Assert.NotNull(GameObject.Find("Exploding Cube"));
    }

    [Fact]
    public void CreateObjectsMakesItsSpheresAndCopiesUnderTheCover()
    {
        TestHost.Start(4, 1, 1);
        Transform t = GameObject.Find("Create Objects").transform;
        Assert.Equal(11, t.childCount);
        Assert.NotNull(t.FindChild("Copied Cube(Clone)"));
        // The cover is a texture drawn over the whole screen.
        Assert.Contains(Engine.Drawn, r => r.Kind == "Texture" && r.Rect.width == Screen.width && r.Rect.height == Screen.height);
    }

    [Fact]
    public void BackToMenuLoadsTheLevelManager()
    {
        TestHost.Start(4, 1, 1);
        Engine.Click("Back To Menu");
        Engine.Frames(2);
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void TheVideoAdButtonGetsItsAnswer()
    {
        List<string> log = new List<string>();
        TestHost.StartFromPreAd(4);
        // Log lines are captured until the ad answer arrives, for at most 3000 frames. The finally
        // block restores console logging even if the wait throws.
        Engine.Log = log.Add;
        try
        {
            Engine.Click("SHOW VIDEO ADS");
            // Online, the ad list is fetched first (no ad server here: the request fails in real time).
            for (int i = 0; i < 3000 && !log.Exists(l => l.StartsWith("I'm Back.")); i++) Engine.Frame();
        }
        finally { Engine.Log = System.Console.WriteLine; }
        Assert.Contains(log, l => l.StartsWith("I'm Back. Video Played?"));
    }

    // ---- ExampleScript's rules ----

    /// <summary>Whole seconds before the trigger: under 5 give 3 stars, under 10 give 2, else 1.</summary>
    [Theory]
    [InlineData(4.9f, 3)]
    [InlineData(5.1f, 2)]
    [InlineData(10.1f, 1)]
    public void StarsComeFromTheElapsedTime(float seconds, int stars)
    {
        TestHost.Start(4, 1, 1, 3);
        // Time already spent starting the scene is subtracted, so the trigger fires at the given
        // total time.
        Engine.Wait(seconds - Time.time);
        Finish();
        Assert.Equal(stars, TestHost.Pref("Stars_Group_1_Level_1"));
    }

    [Fact]
    public void TheBestStarsAreKept()
    {
        TestHost.Start(4, 1, 1, 3);
        // With 3 stars stored, finishing after 11 s would give 1, but the stored 3 remains.
        PlayerPrefs.SetInt("Stars_Group_1_Level_1", 3);
        Engine.Wait(11f);
        Finish();
        Assert.Equal(3, TestHost.Pref("Stars_Group_1_Level_1"));
    }

    [Fact]
    public void ASecondObjectInTheTriggerSkipsNoLevel()
    {
        TestHost.Start(4, 1, 1, 3);
        Finish();
        // A second object entering the trigger after the ball leaves the current level at 2.
        Engine.Trigger(GameObject.Find("Finish"), GameObject.CreatePrimitive(PrimitiveType.Sphere));
        Engine.Frame();
        Assert.Equal(2, TestHost.Pref("CurrentLevelInCurrentGroup"));
    }

    // ---- the level editor ----

    [Fact]
    public void ChangingTheLevelRemovesEveryPieceOfTheOldOne()
    {
        TestHost.Load(4);
        GameObject editor = GameObject.Find("Level Editor");
        List<SubLevelEditor> pieces = editor.GetComponent<LevelEditor>().LevelData[0].Details;
        // The first piece entry is added twice, so changing the level must leave exactly two
        // pieces, with none left from before.
        pieces.Add(pieces[0]);
        Engine.Frame();
        editor.SendMessage("QualatraChangeLevel");
        Engine.Frame();
        Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Sample Piece(Clone)").Length);
    }
}
