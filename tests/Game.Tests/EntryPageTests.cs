/*
 * These tests start scene 1 through TestHost, drive it with taps, clicks, swipes and frame steps,
 * and then check the loaded level name, which named objects can be found, the PlayerPrefs values,
 * the opened URLs and the drawn labels. The helpers read that state back. Shown and Checked look
 * objects up by name, and Music fetches the scene's AudioSource. Restart rebuilds the engine and
 * scene 1 without clearing saved prefs, so a test can check that a setting survives. Taps and
 * swipes are given in world positions and turned into screen points through ToScreen.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 1 (Entry_Page): its five jobs driven through the host's scene, then the rules they rest
/// on. The portrait page (480x800, 80 pixels a world unit) has Start, Resume, Options and a URL
/// button in a column; the options set holds the Sound and Music check boxes and Back.
/// </summary>
public class EntryPageTests
{
    /// <summary>
    /// The tests treat a name that GameObject.Find can reach as being on screen, so a set that is
    /// switched off must stop being found.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// A box counts as checked when its first child is active. The box itself must be findable, or
    /// Find gives null and this throws.
    /// </summary>
    static bool Checked(string box) { return GameObject.Find(box).transform.GetChild(0).gameObject.activeSelf; }

    static AudioSource Music() { return GameObject.Find("Qualatra Music").audio; }

    /// <summary>A new start of the program on the same saved data.</summary>
    static void Restart()
    {
        // Each step of a restart depends on the one before. The engine is cleared, the scenes are
        // registered again, scene 1 is loaded, and one frame lets it run before the test goes on.
        // PlayerPrefs are left as they were, which the restart tests depend on.
        Engine.Reset();
        Scenes.RegisterAll();
        Engine.LoadScene("1");
        Engine.Frame();
    }

    static Vector2 ToScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    // ---- the jobs ----

    [Fact]
    public void StartOpensTheLevelManager()
    {
        TestHost.Start(1);
        TestHost.Tap("BUTTON_START");
        // The load only shows in loadedLevelName after the frames that follow the tap.
        Engine.Frames(2);
        Assert.Equal("Level_Manager", Application.loadedLevelName);
    }

    [Theory]
    [InlineData(480, 800, "ENTRY_PAGE_PORTRAIT")]
    [InlineData(800, 480, "ENTRY_PAGE_LANDSCAPE")]
    public void OptionsShowsTheCheckBoxesAndBackReturns(int width, int height, string page)
    {
        // The callback sets the screen before scene 1 starts. That screen picks the page: 480x800
        // gives ENTRY_PAGE_PORTRAIT and 800x480 gives ENTRY_PAGE_LANDSCAPE.
        TestHost.Start(1, () => Engine.SetScreen(width, height));
        Assert.True(Shown(page));
        TestHost.Tap("BUTTON_OPTIONS");
        Assert.True(Shown("BUTTON_SOUND") && Shown("BUTTON_MUSIC") && Shown("BUTTON_BACK"));
        Assert.False(Shown("BUTTON_START") || Shown("BUTTON_OPTIONS"));
        TestHost.Tap("BUTTON_BACK");
        Assert.True(Shown("BUTTON_START") && Shown("BUTTON_RESUME") && Shown("BUTTON_OPTIONS"));
        Assert.False(Shown("BUTTON_MUSIC") || Shown("BUTTON_BACK"));
    }

    [Fact]
    public void ResumeSetsResumeEnabledAndLoadsTheGame()
    {
        TestHost.Start(1);
        TestHost.Tap("BUTTON_RESUME");
        // The pref is read before any frame has passed, so the tap itself must write it. Only the
        // scene change waits for Engine.Frames.
        Assert.Equal(1, PlayerPrefs.GetInt("RESUME_ENABLED", 0));
        Engine.Frames(2);
        Assert.Equal("Game", Application.loadedLevelName);
    }

    [Fact]
    public void UrlButtonsOpenTheirUrls()
    {
        TestHost.Start(1);
        TestHost.Tap("BUTTON_URL");
        TestHost.Tap("TOUCH_BUTTON_URL");
        // The facebook icon: left middle, clear of the bottom banners.
        Engine.ClickAt(new Vector2(40, 400));
        Engine.Frames(2);
        // The opened URLs are expected in the order of the three taps: the developer page, the
        // game's store page, then the facebook icon.
        Assert.Equal(new[] {
            "https://play.google.com/store/apps/developer?id=examplegamestudio",
            "https://play.google.com/store/apps/details?id=com.example.gingerbreadrun",
            "http://www.facebook.com/examplegamestudio" }, Engine.OpenedUrls);
    }

    [Fact]
    public void ButtonLabelsAreDrawnThroughTextTool()
    {
        TestHost.Start(1);
        Engine.Frame();
        Assert.True(TestHost.Drew("Start") && TestHost.Drew("Resume") && TestHost.Drew("Options"));
        // The Start label is centred on its button.
        GUIRecord start = Engine.Drawn.Find(r => r.Text == "Start");
        Vector2 at = ToScreen(GameObject.Find("BUTTON_START").transform.position);
        // The last argument is a precision in decimal places. For example, a button at screen y
        // 500 needs a label centre y of 300.0 after rounding.
        Assert.Equal(at.x, start.Rect.center.x, 1);
        Assert.Equal(800 - at.y, start.Rect.center.y, 1);

        TestHost.Tap("BUTTON_OPTIONS");
        Assert.True(TestHost.Drew("Sound:") && TestHost.Drew("Music:"));
        Assert.False(TestHost.Drew("Start"));
    }

    // ---- Start and the level manager ----

    [Fact]
    public void StartActivatesALevelManagerAlreadyInTheSceneAndHidesThePage()
    {
        TestHost.Start(1);
        // The manager is created inactive under the portrait name before Start is tapped. Start
        // then switches it on in place, and the level name stays Entry_Page.
        GameObject manager = new GameObject("LEVEL_MANAGER_PORTRAIT");
        manager.SetActive(false);
        TestHost.Tap("BUTTON_START");
        Engine.Frames(2);
        Assert.True(manager.activeSelf);
        Assert.False(Shown("ENTRY_PAGE_PORTRAIT"));
        Assert.Equal("Entry_Page", Application.loadedLevelName);
    }

    [Fact]
    public void HomeButtonPressedInGameSkipsTheEntryPage()
    {
        // The flag is set in the setup callback, before scene 1 starts. This differs from the
        // landscape test below, which sets it after the start.
        TestHost.Start(1, () => PlayerPrefs.SetInt("HomeButtonPressedInGame", 1));
        Engine.Frames(2);
        Assert.Equal("Level_Manager", Application.loadedLevelName);
    }

    [Fact]
    public void LandscapeAfterReturningHomeHidesTheNewPageForTheLevelManager()
    {
        TestHost.Start(1);
        GameObject manager = new GameObject("LEVEL_MANAGER_PORTRAIT");
        manager.SetActive(false);
        PlayerPrefs.SetInt("HomeButtonPressedInGame", 1);
        // The flag is set only after the page has started. The reset caused by the Landscape click
        // is what makes the new page give way to the manager.
        Engine.Click("Landscape");
        Engine.Frames(2);
        Assert.True(manager.activeSelf);
        Assert.False(Shown("ENTRY_PAGE_LANDSCAPE"));
    }

    // ---- touch routing: a release inside a button of the current set acts ----

    [Theory]
    [InlineData(1.4f, 1.4f, true)]   // tap just inside the right edge (half width 1.5)
    [InlineData(1.6f, 1.6f, false)]  // tap just outside it
    [InlineData(0f, 2.5f, false)]    // pressed inside, released outside
    [InlineData(2.5f, 0f, true)]     // pressed outside, released inside
    public void OptionsActsOnAReleaseInsideItsRectangle(float pressX, float releaseX, bool opens)
    {
        TestHost.Start(1);
        Vector3 c = GameObject.Find("BUTTON_OPTIONS").transform.position;
        // Offsets are in world units along x from the button centre, and ToScreen turns them into
        // pixels. Only the release point decides the result: with a press at 2.5 and a release at
        // 0, the button opens.
        Engine.Swipe(ToScreen(c + new Vector3(pressX, 0, 0)), ToScreen(c + new Vector3(releaseX, 0, 0)));
        Engine.Frames(8);
        Assert.Equal(opens, Shown("BUTTON_MUSIC"));
    }

    [Fact]
    public void AfterOptionsThePageButtonsTakeNoTouches()
    {
        TestHost.Start(1);
        // The screen point is taken while the button can still be found, because Options hides it
        // and Find would then give null.
        Vector2 start = Engine.ScreenPointOf(GameObject.Find("BUTTON_START"));
        TestHost.Tap("BUTTON_OPTIONS");
        Engine.Tap(start);
        Engine.Frames(5);
        Assert.Equal("Entry_Page", Application.loadedLevelName);
    }

    // ---- check boxes and music ----

    [Theory]
    [InlineData("BUTTON_SOUND", "SoundsActive", "Sound")]
    [InlineData("BUTTON_MUSIC", "MusicActive", "Music")]
    public void CheckBoxFlipsAndKeepsItsStateAcrossARestart(string box, string intKey, string boolKey)
    {
        TestHost.Start(1);
        TestHost.Tap("BUTTON_OPTIONS");
        Assert.True(Checked(box));
        TestHost.Tap(box);
        Assert.False(Checked(box));
        // GetInt falls back to 1 here, so a 0 proves that the tap stored a value. After the
        // restart the same state is read through CylaLia's GetBool under another key, so the state
        // must be stored under both keys.
        Assert.Equal(0, PlayerPrefs.GetInt(intKey, 1));

        Restart();
        Assert.False(CylaLia.PlayerPrefs.GetBool(boolKey, true));
        TestHost.Tap("BUTTON_OPTIONS");
        Assert.False(Checked(box));
        TestHost.Tap(box);
        Assert.True(Checked(box));
        Assert.Equal(1, PlayerPrefs.GetInt(intKey, 0));
    }

    [Fact]
    public void MusicCheckBoxStopsAndResumesTheMusicAndOffSurvivesARestart()
    {
        TestHost.Start(1);
        // Music is expected to be playing and looping as soon as the page starts, with no tap
        // needed.
        Assert.True(Music().isPlaying && Music().loop);
        TestHost.Tap("BUTTON_OPTIONS");
        TestHost.Tap("BUTTON_MUSIC");
        Assert.False(Music().isPlaying);

        Restart();
        // Two frames give the restarted scene the chance to start the music, so the check shows
        // that the stored off state wins.
        Engine.Frames(2);
        Assert.False(Music().isPlaying);
        TestHost.Tap("BUTTON_OPTIONS");
        TestHost.Tap("BUTTON_MUSIC");
        Assert.True(Music().isPlaying);
    }

    [Fact]
    public void SoundCheckBoxLeavesTheMusicAlone()
    {
        TestHost.Start(1);
        TestHost.Tap("BUTTON_OPTIONS");
        TestHost.Tap("BUTTON_SOUND");
        // Sound is switched off in the same way as Music above, but the music must keep playing.
        Assert.True(Music().isPlaying);
    }
}
