// Stand-in for the absent engine (UnityEngine): immediate-mode GUI (GUI, GUIUtility, GUIContent) that records each draw and answers queued clicks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;
        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public static GUIContent none { get { return new GUIContent(); } }
        // The text a host names the control by: the text, else the image's name.
        internal string Label { get { return !string.IsNullOrEmpty(text) || image == null ? text ?? string.Empty : image.name; } }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static int depth;
        public static bool enabled = true;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        static GUISkin userSkin, defaultSkin;
        public static GUISkin skin
        {
            get { if (userSkin != null) return userSkin; if (defaultSkin == null) defaultSkin = new GUISkin(); return defaultSkin; }
            set { userSkin = value; }
        }

        static List<GUIRecord> frame = new List<GUIRecord>();
        static readonly List<KeyValuePair<string, int>> clicks = new List<KeyValuePair<string, int>>();
        static readonly List<Vector2> points = new List<Vector2>();
        static readonly Dictionary<string, int> buttonsSeen = new Dictionary<string, int>();
        internal static Vector2 origin;   // top-left of the window being drawn, in GUI space

        // What the last completed frame drew (screen rects, y from the top).
        public static List<GUIRecord> LastFrame { get { return Engine.Drawn ?? new List<GUIRecord>(); } }
        // The n-th Button drawn with this text in the next OnGUI pass returns true once.
        public static void QueueClick(string label, int n = 1) { Engine.PendingClicks.Add(new KeyValuePair<string, int>(label ?? string.Empty, n)); }
        // The first Button holding this screen point (y from the bottom, as Input) in the next OnGUI pass returns true once.
        public static void QueueClickAt(Vector2 screenPoint) { Engine.PendingClickPoints.Add(screenPoint); }

        internal static void BeginFrame()
        {
            frame = new List<GUIRecord>();
            clicks.Clear(); clicks.AddRange(Engine.PendingClicks); Engine.PendingClicks.Clear();
            points.Clear(); points.AddRange(Engine.PendingClickPoints); Engine.PendingClickPoints.Clear();
            buttonsSeen.Clear();
            BeginCall();
        }

        // The state the engine resets before each OnGUI call.
        internal static void BeginCall()
        {
            matrix = Matrix4x4.identity;
            color = backgroundColor = contentColor = Color.white;
            enabled = true;
            userSkin = null;
            origin = Vector2.zero;
            GUILayout.Reset(new Rect(0, 0, Screen.width, Screen.height));
        }

        // Ends the OnGUI pass; the engine's own GUI elements (GUITexture, GUIText) are recorded after it.
        internal static void EndFrame()
        {
            foreach (GUITexture t in Object.FindObjectsOfType<GUITexture>())
            {
                if (!t.enabled) continue;
                Rect s = t.GetScreenRect();
                frame.Add(new GUIRecord("GUITexture", new Rect(s.x, Screen.height - s.yMax, s.width, s.height), t.texture != null ? t.texture.name : t.name));
            }
            foreach (GUIText t in Object.FindObjectsOfType<GUIText>())
                if (t.enabled) frame.Add(new GUIRecord("GUIText", new Rect(t.transform.position.x * Screen.width, (1 - t.transform.position.y) * Screen.height, 0, 0), t.text));
            Engine.Drawn = frame;
            clicks.Clear();
            points.Clear();
        }

        // Records a draw; the rect is the screen box of the GUI rect through the window offset and GUI.matrix.
        internal static void Record(string kind, Rect r, string text)
        {
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = matrix.MultiplyPoint3x4(new Vector3(origin.x + r.x + (i % 2) * r.width, origin.y + r.y + (i / 2) * r.height, 0));
                x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
            }
            frame.Add(new GUIRecord { Kind = kind, Rect = new Rect(x0, y0, x1 - x0, y1 - y0), Text = text ?? string.Empty });
        }

        // A Button: recorded, then true once if a queued click names it (n-th of its text) or falls inside it.
        internal static bool Press(Rect r, string text)
        {
            text = text ?? string.Empty;
            Record("Button", r, text);
            int n;
            buttonsSeen.TryGetValue(text, out n);
            buttonsSeen[text] = ++n;
            if (!enabled) return false;
            int i = clicks.FindIndex(c => c.Key == text && c.Value == n);
            if (i >= 0) { clicks.RemoveAt(i); return true; }
            if (points.Count == 0) return false;
            Matrix4x4 inv = matrix.inverse;
            Rect local = new Rect(origin.x + r.x, origin.y + r.y, r.width, r.height);
            i = points.FindIndex(p => local.Contains((Vector2)inv.MultiplyPoint3x4(new Vector3(p.x, Screen.height - p.y, 0))));
            if (i < 0) return false;
            points.RemoveAt(i);
            return true;
        }

        public static bool Button(Rect position, string text) { return Press(position, text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Press(position, text); }
        public static bool Button(Rect position, Texture image) { return Press(position, new GUIContent(image).Label); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Press(position, new GUIContent(image).Label); }
        public static bool Button(Rect position, GUIContent content) { return Press(position, content.Label); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Press(position, content.Label); }

        public static void Label(Rect position, string text) { Record("Label", position, text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }
        public static void Label(Rect position, Texture image) { Record("Label", position, new GUIContent(image).Label); }
        public static void Label(Rect position, GUIContent content) { Record("Label", position, content.Label); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content.Label); }

        public static void Box(Rect position, string text) { Record("Box", position, text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text); }
        public static void Box(Rect position, GUIContent content) { Record("Box", position, content.Label); }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true, 0); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true, 0); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image, scaleMode, alphaBlend, 0); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
            if (image == null) { Debug.LogWarning("null texture passed to GUI.DrawTexture"); return; }
            Record("Texture", position, image.name);
        }

        // Draws the window frame and calls func(id) with coordinates inside the window.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Record("Window", clientRect, text);
            Vector2 savedOrigin = origin;
            GUILayout.Push(new Rect(6, 20, clientRect.width - 12, clientRect.height - 26));
            origin = savedOrigin + clientRect.position;
            try { func(id); }
            finally { origin = savedOrigin; GUILayout.Pop(); }
            return clientRect;
        }

        public static void DragWindow() { }
    }

    public static class GUIUtility
    {
        // Rotates the GUI about a point in screen space (window offset added, matrix not applied), as the engine does.
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = GUI.origin + pivotPoint;
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }
}
