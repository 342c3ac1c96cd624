using System.Collections.Generic;
using UnityEngine;
using DraraDor;
using Xunit;

/// <summary>
/// The level-completed screen, driven through scene 4's TestValues window and the
/// prefab's three NavigationButtons, then the progress rules the screen writes when it shows.
/// TestValues counts the score over 3 s, so the buttons take input after about 2.9 s.
/// </summary>
public class LevelCompletedTests
{
    static void Create(bool success)
    {
        Engine.Click(success ? "Create Level Success" : "Create Level Fail");
        Engine.Frames(2);
    }

    /// <summary>Waits for the buttons to fade in, taps one and lets its 0.3 s action run.</summary>
    static void Press(string button)
    {
        Engine.Wait(3.5f);
        TestHost.Tap(button);
        Engine.Frames(30);
    }

    static int Group() { return PlayerPrefs.GetInt("CurrentGroupLevel", 1); }
    static int Level() { return PlayerPrefs.GetInt("CurrentLevelInCurrentGroup", 1); }

    // ---- the jobs ----

    [Fact]
    public void TestValuesButtonsShowASuccessThenAFailScreen()
    {
        TestHost.Start(4, 1, 1, 3, 3);
        Create(true);
        Assert.True(TestHost.Drew("Label", "Level Completed") && TestHost.Drew("Label", "Stars: 2/3"));
        Assert.False(TestHost.Drew("Label", "Score: 387"));
        Engine.Wait(3f);
        Assert.True(TestHost.Drew("Label", "Score: 387"));

        Create(false);
        Assert.True(TestHost.Drew("Label", "Level Failed"));
        Assert.False(TestHost.Drew("Label", "Level Completed"));
        Assert.Single(Object.FindObjectsOfType<LevelCompleted>());
        Assert.Equal(5, TestHost.Pref("LastLevelPlayed"));
    }

    /// <summary>Next plays the next level after a success, the same level again after a fail.</summary>
    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void NextLoadsTheGameOnTheLevelToPlay(int level, bool success)
    {
        TestHost.Start(4, 1, level, 3, 3);
        Create(success);
        Press("Next Button");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(2, Level());
        Assert.Equal(0, TestHost.Pref("LastLevelPlayed"));
    }

    [Fact]
    public void MenuGoesToTheLevelManager()
    {
        TestHost.Start(4, 1, 1, 3, 3);
        Create(true);
        Press("Menu Button");
        Assert.Equal("Level_Manager", Application.loadedLevelName);
        Assert.True(CylaLia.PlayerPrefs.GetBool("ReturnedFromGame", false));
    }

    /// <summary>Reload steps back to the level just played (across a group's end too), removes the
    /// screen and has the Level Editor rebuild that level.</summary>
    [Theory]
    [InlineData(1, 1)]
    [InlineData(1, 3)]
    public void ReloadReplaysTheLevelJustPlayed(int group, int level)
    {
        TestHost.Start(4, group, level, 3, 3);
        GameObject piece = GameObject.Find("Sample Piece(Clone)");
        Create(true);
        Assert.NotEqual(level, Level());
        Press("Reload Button");
        Assert.Equal(group, Group());
        Assert.Equal(level, Level());
        Assert.Null(LevelCompleted.instance);
        Assert.Equal("Sample_Level", Application.loadedLevelName);
        GameObject rebuilt = GameObject.Find("Sample Piece(Clone)");
        Assert.Equal(level == 1, rebuilt != null && rebuilt != piece);
    }

    [Fact]
    public void NextAfterTheLastGroupLoadsTheGameFinishScene()
    {
        List<string> log = new List<string>();
        TestHost.Start(4, 2, 3, 3, 3);
        Create(true);
        Assert.Equal(6, TestHost.Pref("LastLevelPlayed"));
        Engine.Log = log.Add;
        try { Press("Next Button"); }
        finally { Engine.Log = System.Console.WriteLine; }
        Assert.Contains(log, l => l.Contains("'gameFinishScene'"));
    }

    /// <summary>A game level (level 8, no tutorial) ends when Down has dropped pieces until the
    /// board is full; with the target score reached that is a success: the screen shows and Next
    /// has the Grid start the next level.</summary>
    [Fact]
    public void AFilledBoardAtTheTargetShowsTheSuccessScreen()
    {
        TestHost.Start(3, 1, 8, 23);
        TetrisColor.Grid grid = TetrisColor.Grid.instance;
        grid.score = grid.targetScore;
        for (int i = 0; i < 300 && LevelCompleted.instance == null; i++)
        {
            TestHost.Tap("Button Down");
            Engine.Frames(20);
        }
        Assert.True(TestHost.Drew("Label", "Level Completed") && TestHost.Drew("Label", "New Record!"));
        Press("Next Button");
        Assert.Null(LevelCompleted.instance);
        Assert.Equal(9, TetrisColor.Grid.instance.level);
    }

    /// <summary>With scene 0's level logger kept, the screen posts the level just played and its
    /// result (to the stand-in ad server, through HTTP_PROXY).</summary>
    [Fact]
    public void TheResultIsLogged()
    {
        AdServer.Server server = PreAdTests.ServeAds();
        try
        {
            TestHost.StartFromPreAd(4);
            Create(false);
            Assert.True(PreAdTests.Until(() => { lock (server.Requests) return server.Requests.Exists(r => r.Contains("a.pl")); }));
            lock (server.Requests) Assert.Contains(server.Requests, r => r.Contains("a.pl") && r.Contains(" a=1 ") && r.Contains(" g=1 ") && r.Contains(" s=n "));
        }
        finally { PreAdTests.StopAds(server); }
    }

    // ---- the rules the screen writes ----

    /// <summary>Progress on success as ExampleScript moves it: next level, replay of an earlier level,
    /// last level (next group unlocked and current), last level of the last group (game finished).</summary>
    [Theory]
    [InlineData(1, 1, 1, 0, 1, 2, 2)]
    [InlineData(1, 2, 3, 0, 1, 3, 3)]
    [InlineData(1, 3, 3, 1, 2, 1, 4)]
    [InlineData(2, 3, 3, 6, 2, 3, 4)]
    public void SuccessAdvancesTheProgress(int group, int level, int lastUnlocked, int lastPlayed, int newGroup, int newLevel, int newLastUnlocked)
    {
        TestHost.Start(4, group, level, 3, 3);
        PlayerPrefs.SetInt("LastUnlockedLevel_Group_" + group, lastUnlocked);
        Create(true);
        Assert.Equal(lastPlayed, TestHost.Pref("LastLevelPlayed"));
        Assert.Equal(newGroup, Group());
        Assert.Equal(newLevel, Level());
        Assert.Equal(newLastUnlocked, TestHost.Pref("LastUnlockedLevel_Group_" + group));
        Assert.Equal(newGroup != group, CylaLia.PlayerPrefs.GetBool("IsUnlocked_Group_" + newGroup, false));
    }

    [Fact]
    public void AFailStoresNoProgress()
    {
        TestHost.Start(4, 1, 1, 3, 3);
        Create(false);
        Assert.Equal(1, Level());
        Assert.Equal(1, PlayerPrefs.GetInt("LastUnlockedLevel_Group_1", 1));
        Assert.Equal(0, TestHost.Pref("Stars_Group_1_Level_1"));
    }

    /// <summary>The best stars of a level are kept.</summary>
    [Theory]
    [InlineData(3, 2, 3)]
    [InlineData(1, 2, 2)]
    public void StarsKeepTheBest(int stored, int won, int kept)
    {
        TestHost.Start(4, 1, 1, 3, 3);
        PlayerPrefs.SetInt("Stars_Group_1_Level_1", stored);
        GameObject.Find("TestValues").GetComponent<TestValues>().stars = won;
        Create(true);
        Assert.Equal(kept, TestHost.Pref("Stars_Group_1_Level_1"));
    }

    /// <summary>When asked to check, a score above the level's stored best is a new record and is stored.</summary>
    [Theory]
    [InlineData(100, true)]
    [InlineData(500, false)]
    public void AHigherScoreIsANewRecord(int best, bool record)
    {
        TestHost.Start(4, 1, 1, 3, 3);
        PlayerPrefs.SetInt("BestScore_Group_1_Level_1", best);
        LevelCompleted.needToCheckNewRecord = true;
        Create(true);
        Assert.Equal(record, TestHost.Drew("Label", "New Record!"));
        Assert.Equal(record ? 387 : best, TestHost.Pref("BestScore_Group_1_Level_1"));
    }
}
