// Stand-in for the absent engine (UnityEngine): rendering, animation, audio, collider, gizmo and GUI-element components that keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };

        public Color color { get { return colors["_Color"]; } set { colors["_Color"] = value; } }
        public Texture mainTexture { get; set; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
    }

    public class Renderer : Component
    {
        Material own;
        public bool enabled = true, castShadows = true, receiveShadows = true;

        public Material material { get { return own ?? (own = new Material()); } }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();
        public bool useWorldSpace = true;
        public float startWidth = 1, endWidth = 1;

        // Grows the line when the index is past its end.
        public void SetPosition(int index, Vector3 position) { while (positions.Count <= index) positions.Add(Vector3.zero); positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    // Keeps the name of the animation playing (no clip data here).
    public class Animation : Behaviour
    {
        public string playing;
        public void CrossFade(string animation, float fadeLength) { playing = animation; }
        public void Stop() { playing = null; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    // No sound device here: Play/Stop only mark it playing or not (a one-shot does not change that).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider { }

    public class SphereCollider : Collider { }

    // Editor gizmos: nothing is drawn here.
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    // Drawn by the engine each frame (recorded as "GUITexture"); the screen rect is the transform position in
    // viewport units (0..1) plus the pixel inset, y from the bottom.
    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Rect pixelInset;
        public Rect GetScreenRect()
        {
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
        }
    }
}
