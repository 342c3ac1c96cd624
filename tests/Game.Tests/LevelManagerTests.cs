/*
 * Drives the level-selection scene through the shared test host and checks which groups and levels
 * it shows, locks and opens. Each test starts scene 2, optionally seeding PlayerPrefs first, taps
 * named objects, and counts full-width labels to read the page. Play sets the current group and
 * level, loads the sample level and triggers the ball into Finish, so the completion rules run.
 * LevelManager's statics and PlayerPrefs carry state from one step to the next, so the order of
 * taps and scene loads in each test matters.
 */
using System;
using UnityEngine;
using DraraDor;
using JalbeNor;
using Xunit;

/// <summary>
/// The level manager driven through scene 2 (portrait 480x800: groups 1-3 of 23, 12
/// and 5 levels on the first page, group 4 coming soon on the second; 10 level buttons a page),
/// then the progress rules LevelManager keeps for Group, ExampleScript and the level-completed
/// screen.
/// </summary>
public class LevelManagerTests
{
    /// <summary>
    /// prefs is handed to TestHost.Start; tests use it to seed PlayerPrefs that the scene reads on
    /// its first frames (see BackFromAGameOpensTheCurrentGroupAtThePageOfItsLevel).
    /// </summary>
    static void Start(Action prefs = null)
    {
        TestHost.Start(2, prefs);
        // Two frames so the page has been drawn before any label is counted.
        Engine.Frames(2);
    }

    /// <summary>Taps an object and lets the 0.2 s group/button actions and page slides finish.</summary>
    static void Tap(string name)
    {
        TestHost.Tap(name);
        // Sixty frames is one second at the default 1/60 s frame time, well past the 0.2 s actions
        // and slides.
        Engine.Frames(60);
    }

    /// <summary>How many times TextTool drew the text (its labels span the screen; TestGUI's "Group 1" does not).</summary>
    static int Count(string text) { return Engine.Drawn.FindAll(r => r.Kind == "Label" && r.Text == text && r.Rect.width == Screen.width).Count; }
    /// <summary>
    /// The match is exact, so Label("Group 1") is false when only "Group 1 OK" is drawn.
    /// </summary>
    static bool Label(string text) { return Count(text) > 0; }

    /// <summary>Plays group/level on the sample level (scene 4): the ball falls into "Finish" after the given seconds.</summary>
    static ExampleScript Play(int group, int level, float seconds)
    {
        // The group and level are set before the scene loads, because the completion rules credit
        // the current group and level: Play(1, 23, …) unlocks level 24 of group 1.
        LevelManager.SetCurrentGroup(group);
        LevelManager.SetCurrentLevelInCurrentGroup(level);
        Engine.LoadScene("Sample_Level");
        Engine.Frame();
        Engine.Wait(seconds);
        GameObject finish = GameObject.Find("Finish");
        // Engine.Trigger makes the ball enter Finish's trigger; the next frame lets ExampleScript
        // react.
        Engine.Trigger(finish, GameObject.Find("Ball"));
        Engine.Frame();
        return finish.GetComponent<ExampleScript>();
    }

    // ---- the jobs ----

    [Fact]
    public void GroupsPageRefusesLockedAndComingSoonGroupsAndOpensAnUnlockedOne()
    {
        Start();
        // With fresh prefs only group 1 is unlocked, so group 2 is labelled locked.
        Assert.True(Label("Groups") && Label("Group 1") && Label("Group 2 (locked)"));
        // A locked group is refused: the mode stays GroupShow.
        Tap("Group 2");
        Assert.Equal(LevelManager.Mode.GroupShow, LevelManager.instance.mode);

        // Group 4 has no level data, so the second page lists it as coming soon and the first
        // page's groups are no longer drawn.
        Tap("Next");
        Assert.True(Label("Group 4 (coming soon)"));
        Assert.False(Label("Group 1"));
        Tap("Group 4");
        Assert.Equal(LevelManager.Mode.GroupShow, LevelManager.instance.mode);

        Tap("Previous");
        Tap("Group 1");
        // Only an unlocked group switches to ShowLevels.
        Assert.Equal(LevelManager.Mode.ShowLevels, LevelManager.instance.mode);
        Assert.True(Label("Group 1") && Label("1"));
        // Level 1 alone is unlocked, so 9 of the page's 10 buttons read "locked".
        Assert.Equal(9, Count("locked"));
        Assert.False(Label("Group 2 (locked)"));
    }

    [Fact]
    public void LevelsPagePagesGoesBackAndStartsOnlyUnlockedLevels()
    {
        // With 12 unlocked, page 2 (levels 11 to 20) has 11 and 12 open and 13 to 20 locked, which
        // is 8.
        Start(() => PlayerPrefs.SetInt("LastUnlockedLevel_Group_1", 12));
        Tap("Group 1");
        Assert.False(GameObject.Find("Previous").renderer.enabled);
        Tap("Next");
        Assert.True(Label("11") && Label("12"));
        Assert.Equal(8, Count("locked"));
        Tap("Next");
        // Page 3 holds levels 21 to 23, all three locked, and 23 levels at 10 a page make it the
        // last page, so Next is hidden.
        Assert.Equal(3, Count("locked"));
        Assert.False(GameObject.Find("Next").renderer.enabled);
        Tap("Previous");
        // Button 3 on page 2 is level 13, which is locked, so the scene stays Level_Manager.
        Tap("Level Button 3");
        Assert.Equal("Level_Manager", Application.loadedLevelName);

        Tap("Back To Groups");
        Assert.True(Label("Groups") && Label("Group 1"));
        Tap("Group 1");
        Tap("Next");
        // Group 1 reopens on page 1, so Next and then button 2 give level 12, the last unlocked
        // level, which loads Game.
        Tap("Level Button 2");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(1, LevelManager.GetCurrentGroup());
        Assert.Equal(12, LevelManager.GetCurrentLevelInCurrentGroup());
    }

    [Fact]
    public void AWonLevelUnlocksTheNextOneWithItsStarsAndTestGuiJumpsToALevel()
    {
        Start();
        Tap("Group 1");
        Tap("Level Button 1");
        Assert.Equal("Game", Application.loadedLevelName);
        // These statics must be set before the prefab is instantiated: a win with 2 stars and no
        // record check.
        LevelCompleted.success = true;
        LevelCompleted.stars = 2;
        LevelCompleted.needToCheckNewRecord = false;
        UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<TetrisColor.Grid>().levelCompletedPrefab);
        Engine.Frame();

        Engine.LoadScene("Level_Manager");
        Engine.Frames(2);
        Tap("Group 1");
        // Level 1 now shows "**" for its two stars and level 2 is open, which leaves 8 locked.
        Assert.True(Label("1") && Label("**") && Label("2"));
        Assert.Equal(8, Count("locked"));

        // The TestGUI control sets group 2, level 2 and loads scene index 1 even though group 2 is
        // locked.
        Engine.Click("Level 2", 2);
        Engine.Frames(2);
        Assert.Equal(2, LevelManager.GetCurrentGroup());
        Assert.Equal(2, LevelManager.GetCurrentLevelInCurrentGroup());
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void ToolWindowSwitchesTheLayoutAndShowsTheFps()
    {
        Start();
        // After 0.6 s the counter has updated; at the 1/60 s frame time it reads 60.
        Engine.Wait(0.6f);
        Assert.True(TestHost.Drew("FPS: 60"));
        Engine.Click("Landscape");
        Engine.Frames(2);
        // The Landscape button swaps the portrait root object for the landscape one, and the
        // button then offers Portrait.
        Assert.True(GameObject.Find("LEVEL_MANAGER_LANDSCAPE") != null && GameObject.Find("LEVEL_MANAGER_PORTRAIT") == null);
        Assert.True(TestHost.Drew("Portrait"));
    }

    [Fact]
    public void BackKeyGoesFromLevelsToGroupsToTheEntryPageAndTheEntryPageButtonReturns()
    {
        // The proxy points at an unused port, so scene 0 finds no ad server and goes straight on
        // to scene 1.
        PreAdTests.UseProxy(PreAdTests.FreePort());
        try
        {
            TestHost.Start(0);
            Assert.True(PreAdTests.Until(() => Application.loadedLevel == 1));
        }
        finally { Environment.SetEnvironmentVariable("HTTP_PROXY", null); }
        Engine.LoadScene("Level_Manager");
        Engine.Frames(2);
        Tap("Group 1");
        // The first back key returns from levels to groups; the 1 s wait covers the slide.
        Engine.Key(KeyCode.Escape);
        Engine.Wait(1f);
        Assert.Equal(LevelManager.Mode.GroupShow, LevelManager.instance.mode);
        Engine.Key(KeyCode.Escape);
        Engine.Wait(1f);
        Assert.Equal("Entry_Page", Application.loadedLevelName);

        Engine.LoadScene("Level_Manager");
        Engine.Frames(2);
        Tap("Entry Page Button");
        Assert.Equal("Entry_Page", Application.loadedLevelName);
    }

    // ---- the rules they rest on ----

    [Fact]
    public void GroupsStoreTheirDataAndAGroupWithoutDataIsComingSoon()
    {
        Start();
        // Group 3 has data, so it is not coming soon; groups 4 and 5 have none.
        Assert.False(LevelManager.IsGroupCoomingSoon(3));
        Assert.True(LevelManager.IsGroupCoomingSoon(4));
        Assert.True(LevelManager.IsGroupCoomingSoon(5));
        Assert.Equal(12, LevelManager.GetLevelsCountInGroup(2));
        // A group that has never been opened reports level 1 as its last unlocked level.
        Assert.Equal(1, LevelManager.GetLastUnlockedLevelInGroup(2));
        Assert.False(LevelManager.IsUnlockedGroup(2));
        Assert.Equal(4, LevelManager.GetGlobalLevelNumber(1, 4));
        // The global number adds the level counts of earlier groups: for group 3 level 2 that is
        // 23 + 12 + 2 = 37.
        Assert.Equal(23 + 12 + 2, LevelManager.GetGlobalLevelNumber(3, 2));
    }

    [Fact]
    public void TheLastLevelFinishesTheGroupAndOpensTheNextUnlessItIsComingSoon()
    {
        Start();
        // Winning level 23, the last of group 1, sets its last unlocked level to 24 (one past the
        // count), unlocks group 2 and moves the current position to group 2, level 1.
        Play(1, 23, 1f);
        Assert.Equal(24, LevelManager.GetLastUnlockedLevelInGroup(1));
        Assert.True(LevelManager.IsUnlockedGroup(2));
        Assert.Equal(2, LevelManager.GetCurrentGroup());
        Assert.Equal(1, LevelManager.GetCurrentLevelInCurrentGroup());
        Engine.LoadScene("Level_Manager");
        Engine.Frames(2);
        // A finished group is labelled "OK".
        Assert.True(Label("Group 1 OK") && Label("Group 2") && Label("Group 3 (locked)"));

        // Level 5 is the last of group 3 and group 4 is coming soon. The game therefore shows
        // congratulations and hides the next-level button, group 4 stays locked and the current
        // group stays 3.
        ExampleScript last = Play(3, 5, 1f);
        Assert.True(last.congratulations.enabled);
        Assert.False(last.nextlevel.activeSelf);
        Assert.Equal(6, LevelManager.GetLastUnlockedLevelInGroup(3));
        Assert.False(LevelManager.IsUnlockedGroup(4));
        Assert.Equal(3, LevelManager.GetCurrentGroup());
    }

    [Fact]
    public void BackFromAGameOpensTheCurrentGroupAtThePageOfItsLevel()
    {
        // These keys stand for a return from group 2, level 11, with 11 levels unlocked.
        Start(() =>
        {
            PlayerPrefs.SetInt("ReturnedFromGame", 1);
            PlayerPrefs.SetInt("CurrentGroupLevel", 2);
            PlayerPrefs.SetInt("CurrentLevelInCurrentGroup", 11);
            PlayerPrefs.SetInt("LastUnlockedLevel_Group_2", 11);
        });
        Assert.Equal(LevelManager.Mode.ShowLevels, LevelManager.instance.mode);
        // Level 11 sits on page 2 (levels 11 and 12 of group 2); only level 12 is locked there.
        Assert.Equal(2, LevelManager.instance.currentPage);
        Assert.True(Label("Group 2") && Label("11"));
        Assert.Equal(1, Count("locked"));
    }
}
