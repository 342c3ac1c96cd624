/*
 * Parses command-line options, registers the scenes, loads the starting scene and runs one frame,
 * then reads standard input line by line until the input ends or `quit` arrives. Run splits each
 * line into words and turns it into Engine calls. After an input action it advances a fixed number
 * of frames (three for taps, seven for swipes, two for clicks and keys) before reading the next
 * line. Set reaches public component fields through reflection. Show prints the last frame's GUI
 * records, ScoreFlash messages, opened URLs and the board.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The engine's part: registers the build list, loads the first scene (or --scene N), runs
/// frames and takes commands on standard input (see README).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "0";
        for (int i = 0; i < args.Length; i++)
        {
            // Each option takes its values with ++i, so they are skipped as arguments. An option
            // without enough words after it is ignored, e.g. "--screen 800" alone never calls
            // SetScreen.
            if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
            else if (args[i] == "--platform" && i + 1 < args.Length)
                Application.platform = (RuntimePlatform) Enum.Parse(typeof(RuntimePlatform), args[++i]);
            else if (args[i] == "--screen" && i + 2 < args.Length)
                Engine.SetScreen(int.Parse(args[++i]), int.Parse(args[++i]));
        }
        Scenes.RegisterAll();
        Engine.LoadScene(scene);
        // One frame runs before the first command is read.
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line.Trim())) break;
        }
        return 0;
    }

    /// <summary>
    /// Invariant culture makes "1.5" parse the same under any system locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Runs one command; false ends the program.</summary>
    public static bool Run(string line)
    {
        // Blank lines and lines starting with # are skipped and keep the loop going.
        if (line.Length == 0 || line.StartsWith("#")) return true;
        string[] a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // rest keeps everything after the command word with its inner spaces, so "tap Next Button"
        // finds the object named "Next Button".
        string rest = line.Substring(a[0].Length).Trim();
        switch (a[0])
        {
            case "frames": Engine.Frames(a.Length > 1 ? int.Parse(a[1]) : 1); break;
            case "wait": Engine.Wait(F(a[1])); break;
            case "tap":
                GameObject go = GameObject.Find(rest);
                if (go == null) { Console.WriteLine("no active object named " + rest); break; }
                Engine.Tap(Engine.ScreenPointOf(go)); Engine.Frames(3); break;
            case "tapat": Engine.Tap(new Vector2(F(a[1]), F(a[2]))); Engine.Frames(3); break;
            case "swipe":
                Engine.Swipe(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4]))); Engine.Frames(7); break;
            case "click":
                int n;
                string label = rest;
                // A trailing integer counts as a repeat count only when at least two words follow
                // the command. "click Start 3" gives label "Start" and n = 3, while "click 3"
                // clicks the label "3" once.
                if (a.Length > 2 && int.TryParse(a[a.Length - 1], out n)) label = rest.Substring(0, rest.LastIndexOf(' '));
                else n = 1;
                Engine.Click(label, n); Engine.Frames(2); break;
            case "clickat": Engine.ClickAt(new Vector2(F(a[1]), F(a[2]))); Engine.Frames(2); break;
            case "key": Engine.Key((KeyCode) Enum.Parse(typeof(KeyCode), a[1])); Engine.Frames(2); break;
            case "pause": Engine.Pause(true); Engine.Frame(); break;
            case "resume": Engine.Pause(false); Engine.Frame(); break;
            case "trigger":
                GameObject obj = GameObject.Find(a[1]), other = GameObject.Find(a[2]);
                if (obj == null || other == null) { Console.WriteLine("no such objects"); break; }
                Engine.Trigger(obj, other); Engine.Frame(); break;
            case "scene": Engine.LoadScene(rest); Engine.Frames(2); break;
            case "set": Set(a); break;
            case "show": Show(); break;
            case "prefs":
                // With a value, the key is stored as an int and saved. With only a key, it prints
                // the string value, and the int read (0 if absent) serves as the fallback text.
                if (a.Length > 2) { PlayerPrefs.SetInt(a[1], int.Parse(a[2])); PlayerPrefs.Save(); }
                else Console.WriteLine(a[1] + " = " + (PlayerPrefs.HasKey(a[1]) ? PlayerPrefs.GetString(a[1], PlayerPrefs.GetInt(a[1], 0).ToString()) : "(none)"));
                break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + a[0]); break;
        }
        return true;   // Application.Quit is printed, as the engine stand-in records it; `quit` ends
    }

    /// <summary>
    /// The Inspector's part: `set OBJECT COMPONENT FIELD VALUE` sets a public field of a component
    /// on the active object of that name (which may hold spaces): enums by name, bool, numbers, text.
    /// </summary>
    static void Set(string[] a)
    {
        if (a.Length < 5) { Console.WriteLine("usage: set OBJECT COMPONENT FIELD VALUE"); return; }
        // The last three words are component, field and value, and every word before them is the
        // object name. "set Next Button NavigationButtons isMenu true" targets "Next Button".
        string name = string.Join(" ", a, 1, a.Length - 4), component = a[a.Length - 3], field = a[a.Length - 2], value = a[a.Length - 1];
        GameObject go = GameObject.Find(name);
        if (go == null) { Console.WriteLine("no active object named " + name); return; }
        // The component name is matched by simple name across both assemblies, and the first
        // Component type found wins.
        Type type = new[] { typeof(socialNetworks).Assembly, typeof(GameObject).Assembly }.SelectMany(x => x.GetTypes())
            .FirstOrDefault(t => t.Name == component && typeof(Component).IsAssignableFrom(t));
        Component c = type == null ? null : go.GetComponent(type);
        if (c == null) { Console.WriteLine(name + " has no component " + component); return; }
        FieldInfo f = type.GetField(field, BindingFlags.Public | BindingFlags.Instance);
        if (f == null) { Console.WriteLine(component + " has no public field " + field); return; }
        try
        {
            // Enum fields parse by member name and other fields go through Convert.ChangeType. The
            // line after prints the value read back from the field.
            f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
            Console.WriteLine(name + ": " + component + "." + field + " = " + f.GetValue(c));
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
        {
            Console.WriteLine("can't set " + field + " (" + f.FieldType.Name + ") to " + value);
        }
    }

    /// <summary>Prints what the last frame drew.</summary>
    public static void Show()
    {
        Console.WriteLine("scene " + Application.loadedLevel + " " + Application.loadedLevelName + ", frame " + Time.frameCount);
        // Button records always show; other records only when they carry text.
        foreach (GUIRecord r in Engine.Drawn.Where(r => r.Kind == "Button" || !string.IsNullOrEmpty(r.Text)))
            Console.WriteLine("  " + r.Kind + " [" + (int) r.Rect.x + "," + (int) r.Rect.y + " " + (int) r.Rect.width + "x" + (int) r.Rect.height + "] "
                + (string.IsNullOrEmpty(r.Text) ? "(no text: an image or a bare area)" : r.Text));
        foreach (string m in ScoreFlash.Messages) Console.WriteLine("  ScoreFlash: " + m);
        foreach (string u in Engine.OpenedUrls) Console.WriteLine("  opened URL: " + u);
        Scenes.ShowBoard();
    }
}
