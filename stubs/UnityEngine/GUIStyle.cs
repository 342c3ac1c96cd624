// Stand-in for the absent engine (UnityEngine): GUI styles and skins (GUIStyle, GUIStyleState, GUISkin), kept as plain state.
using System;

namespace UnityEngine
{
    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;
    }

    public class GUISkin : Object
    {
        public GUIStyle button = new GUIStyle();
    }
}
