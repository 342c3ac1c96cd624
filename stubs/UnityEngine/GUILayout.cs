// Stand-in for the absent engine (UnityEngine): automatic GUI layout (GUILayout, GUILayoutOption), stacking controls plainly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly bool height;
        internal readonly float value;
        internal GUILayoutOption(bool height, float value) { this.height = height; this.value = value; }
    }

    // Controls go in a vertical list of 30 px rows; a horizontal group puts them side by side.
    public static class GUILayout
    {
        const float RowHeight = 30;

        class Group { public bool horizontal; public float x, y, w, h; }

        static Stack<Group> groups = new Stack<Group>();
        static readonly Stack<Stack<Group>> saved = new Stack<Stack<Group>>();

        internal static void Reset(Rect area)
        {
            saved.Clear();
            groups = new Stack<Group>();
            groups.Push(new Group { x = area.x, y = area.y });
        }

        internal static void Push(Rect area) { saved.Push(groups); groups = new Stack<Group>(); groups.Push(new Group { x = area.x, y = area.y }); }
        internal static void Pop() { groups = saved.Pop(); }

        // Takes the next slot of the current group.
        static Rect Next(float w, float h)
        {
            Group g = groups.Peek();
            Rect r = g.horizontal ? new Rect(g.x + g.w, g.y, w, h) : new Rect(g.x, g.y + g.h, w, h);
            if (g.horizontal) { g.w += w; g.h = Math.Max(g.h, h); }
            else { g.h += h; g.w = Math.Max(g.w, w); }
            return r;
        }

        static Rect Slot(string text, GUILayoutOption[] options)
        {
            // Width comes from text length, 8 px per character plus 16 with a 30 px floor, and
            // height is a fixed 30 px row; Unity instead measures the content with the control's
            // GUIStyle.
            float w = Math.Max(30, 8 * (text ?? string.Empty).Length + 16), h = RowHeight;
            if (options != null)
                foreach (GUILayoutOption o in options) { if (o.height) h = o.value; else w = o.value; }
            return Next(w, h);
        }

        static void Begin(bool horizontal)
        {
            Group g = groups.Peek();
            groups.Push(new Group
            {
                horizontal = horizontal,
                x = g.horizontal ? g.x + g.w : g.x,
                y = g.horizontal ? g.y : g.y + g.h
            });
        }

        static void End()
        {
            if (groups.Count < 2) throw new InvalidOperationException("GUILayout: End without a matching Begin");
            Group g = groups.Pop();
            Next(g.w, g.h);
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(false, width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(true, height); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Press(Slot(text, options), text); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", Slot(text, options), text); }
        /// <summary>
        /// Empty here, so nothing stretches; in Unity it takes up the group's leftover space.
        /// </summary>
        public static void FlexibleSpace() { }

        /// <summary>
        /// The options are ignored here, while Unity applies them to the group.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true); }
        public static void EndHorizontal() { End(); }
        public static void BeginVertical(params GUILayoutOption[] options) { Begin(false); }
        public static void EndVertical() { End(); }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return GUI.Window(id, screenRect, func, text);
        }
    }
}
