using UnityEngine;
using CylaLia;
using GalneNex;

/// <summary>
/// Scene 1 "Entry_Page": the entry page tool with its portrait and landscape prefabs (Start,
/// Resume, Options, a URL button; the options set Sound, Music, Back), the music object, a touch
/// controller with a URL button, the facebook icon (left middle, clear of the page buttons and
/// the bottom banners), the social networks menu, the hidden quit menu and the app spot icon.
/// Camera: orthographic, size 5 at the origin, so a 480x800 screen shows x -3..3, y -5..5.
/// </summary>
public static partial class Scenes
{
    static void BuildEntryPage()
    {
        MainCamera();

        GameObject tool = new GameObject("ENTRY_PAGE_TOOL");
        EntryPageTool ept = tool.AddComponent<EntryPageTool>();
        ept.portraitPrefab = EntryPagePrefab("ENTRY_PAGE_PORTRAIT", false);
        ept.landscapePrefab = EntryPagePrefab("ENTRY_PAGE_LANDSCAPE", true);
        ept.isPortraitMode = Screen.height >= Screen.width;

        GameObject music = new GameObject("Qualatra Music");
        AudioSource source = music.AddComponent<AudioSource>();
        source.clip = new AudioClip();
        music.AddComponent<MusicController>();

        // The touch controller's URL button sits in the bottom right corner, clear of the page buttons.
        GameObject touch = new GameObject("Touch Controller");
        TouchController tc = touch.AddComponent<TouchController>();
        GameObject more = new GameObject("TOUCH_BUTTON_URL");
        more.transform.position = new Vector3(Screen.width > Screen.height ? 7f : 2.3f, -4.3f, 0f);
        more.AddComponent<TouchButtonUrl>();
        tc.buttons = new Transform[] { more.transform };

        GameObject fb = new GameObject("Facebook Link");
        facebookLink fl = fb.AddComponent<facebookLink>();
        fl.facebookIcon = new Texture2D(512, 512);
        fl.LeftMiddle = true;
        fl.marginOverall = 10;
        fl.iconSize = 80f;
        fl.myGuiStyle = new GUIStyle();

        if (GameObject.Find("Social Networks Menu") == null) SocialMenu();

        // Hidden until the back key on this page opens it; its quit loads scene 0 (the post-ad).
        GameObject menu = new GameObject("Quit Menu");
        quitMenu qm = menu.AddComponent<quitMenu>();
        qm.imageBackground = new Texture2D(512, 256);
        qm.imageBackgroundResume = new Texture2D(512, 256);
        qm.Middle = true;
        qm.imageSizePortrait = 0.9f;
        qm.imageSizeLandscape = 0.9f;
        qm.gotoQuitLevel = 0;
        menu.SetActive(false);

        // Shows only when the globals of scene 0 exist (Android, not premium). Its size and
        // margins count in pixels of the server's icon (114 px: about 80 px on a 480-wide screen).
        GameObject spot = new GameObject("AppSpot Android");
        appSpot ap = spot.AddComponent<appSpot>();
        ap.RightTop = true;
        ap.marginOverall = 2;
        ap.iconSize = 19f;
        ap.loadImage = new Texture2D(256, 256);
        ap.backgroundTexture = new Texture2D(256, 256);
        ap.myGuiStyle = new GUIStyle();
    }

    /// <summary>One entry page layout as a prefab: the page set and the options set (built hidden).</summary>
    static GameObject EntryPagePrefab(string name, bool landscape)
    {
        GameObject root = new GameObject(name);
        root.AddComponent<EntryPage>();

        MakeTextTool().transform.parent = root.transform;

        // Landscape: the page buttons in a row; portrait: in a column.
        float w = landscape ? 3.5f : 3f;
        Transform start = PageButton(root, "BUTTON_START", landscape ? new Vector3(-4f, 1f, 0f) : new Vector3(0f, 1.8f, 0f), w);
        start.gameObject.AddComponent<ButtonStart>().activateTextTool = true;
        Transform resume = PageButton(root, "BUTTON_RESUME", landscape ? new Vector3(0f, 1f, 0f) : new Vector3(0f, 0.6f, 0f), w);
        resume.gameObject.AddComponent<ButtonResume>().activateTextTool = true;
        Transform options = PageButton(root, "BUTTON_OPTIONS", landscape ? new Vector3(4f, 1f, 0f) : new Vector3(0f, -0.6f, 0f), w);
        options.gameObject.AddComponent<ButtonOptions>().activateTextTool = true;
        Transform url = PageButton(root, "BUTTON_URL", landscape ? new Vector3(0f, -1.5f, 0f) : new Vector3(0f, -1.8f, 0f), w);
        url.gameObject.AddComponent<ButtonUrl>().url = "https://play.google.com/store/apps/developer?id=examplegamestudio";

        Transform sound = CheckBox(root, "BUTTON_SOUND", "Sound", new Vector3(1f, 1.5f, 0f));
        Transform music = CheckBox(root, "BUTTON_MUSIC", "Music", new Vector3(1f, 0.3f, 0f));
        Transform back = PageButton(root, "BUTTON_BACK", new Vector3(0f, -1.5f, 0f), w);
        back.gameObject.AddComponent<ButtonBack>();

        ButtonsTouchCheck check = root.AddComponent<ButtonsTouchCheck>();
        check.buttonsEntryPage = new Transform[] { start, resume, options, url };
        check.buttonsOptions = new Transform[] { sound, music, back };
        check.buttonsTransforms = check.buttonsEntryPage;
        ButtonsTouchCheck.SetActiveButtons(check.buttonsOptions, false);

        Engine.MakePrefab(root);
        return root;
    }

    static Transform PageButton(GameObject root, string name, Vector3 pos, float width)
    {
        return Place(new GameObject(name), root.transform, pos.x, pos.y, width, 0.9f).transform;
    }

    static Transform CheckBox(GameObject root, string name, string label, Vector3 pos)
    {
        Transform b = PageButton(root, name, pos, 0.9f);
        GameObject mark = new GameObject(name + "_CHECK");
        mark.transform.parent = b;
        mark.transform.position = pos;
        ButtonCheckBox box = b.gameObject.AddComponent<ButtonCheckBox>();
        box.buttonName = label;
        box.activateTextTool = true;
        return b;
    }
}
