// Stand-in for the absent engine (UnityEngine): immediate-mode GUI (GUI, GUIUtility) that records each draw and answers queued clicks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;
        public static int depth;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        static List<GUIRecord> frame = new List<GUIRecord>();
        static readonly List<KeyValuePair<string, int>> clicks = new List<KeyValuePair<string, int>>();
        static readonly List<Vector2> points = new List<Vector2>();
        static readonly Dictionary<string, int> buttonsSeen = new Dictionary<string, int>();
        internal static Vector2 origin;   // top-left of the window being drawn, in GUI space

        internal static void BeginFrame()
        {
            frame = new List<GUIRecord>();
            clicks.Clear(); clicks.AddRange(Engine.PendingClicks); Engine.PendingClicks.Clear();
            points.Clear(); points.AddRange(Engine.PendingClickPoints); Engine.PendingClickPoints.Clear();
            buttonsSeen.Clear();
            matrix = Matrix4x4.identity;
            color = Color.white;
            origin = Vector2.zero;
            GUILayout.Reset(new Rect(0, 0, Screen.width, Screen.height));
        }

        // Ends the OnGUI pass; the engine's own GUITexture elements are recorded after it.
        internal static void EndFrame()
        {
            foreach (GUITexture t in Object.FindObjectsOfType<GUITexture>())
            {
                if (!t.enabled) continue;
                Rect s = t.GetScreenRect();
                frame.Add(new GUIRecord("GUITexture", new Rect(s.x, Screen.height - s.yMax, s.width, s.height), t.texture != null ? t.texture.name : t.name));
            }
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
            frame.Add(new GUIRecord(kind, new Rect(x0, y0, x1 - x0, y1 - y0), text ?? string.Empty));
        }

        // A Button: recorded, then true once if a queued click names it (n-th of its text) or falls inside it.
        internal static bool Press(Rect r, string text)
        {
            text = text ?? string.Empty;
            Record("Button", r, text);
            int n;
            buttonsSeen.TryGetValue(text, out n);
            buttonsSeen[text] = ++n;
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
        // An image button is named by the image's name.
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Press(position, image == null ? string.Empty : image.name); }

        public static void Label(Rect position, string text) { Record("Label", position, text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }

        public static void Box(Rect position, string text) { Record("Box", position, text); }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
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
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.AngleAxis(angle, Vector3.forward), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }
}
