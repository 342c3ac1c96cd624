// Stand-in for the absent engine (UnityEngine): rendering, animation, audio, collider, gizmo and GUI-element components that keep their state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors); textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
    }

    public class Renderer : Component
    {
        Material shared, own;
        public bool enabled = true, castShadows = true, receiveShadows = true;

        public Material sharedMaterial { get { return shared; } set { shared = value; own = null; } }
        // Like the engine: the first read makes this renderer's own copy of the shared material.
        public Material material
        {
            get { if (own == null) { own = shared == null ? new Material((Shader)null) : new Material(shared); shared = own; } return own; }
            set { shared = own = value; }
        }
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();
        public bool useWorldSpace = true;
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get { return positions.Count; }
            set { while (positions.Count > value) positions.RemoveAt(positions.Count - 1); while (positions.Count < value) positions.Add(Vector3.zero); }
        }
        public void SetVertexCount(int count) { positionCount = count; }
        // Grows the line when the index is past its end.
        public void SetPosition(int index, Vector3 position) { if (index >= positions.Count) positionCount = index + 1; positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1, time;
        public bool enabled;
        public float length { get { return clip == null ? 0 : clip.length; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
    }

    // Plays by name; a state stays playing until stopped (no clip data to run out of).
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
                return s;
            }
        }
        public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; }
        public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            foreach (AnimationState s in states.Values) s.enabled = false;
            AnimationState st = this[animation];
            if (st.clip == null && clip != null && clip.name == animation) st.clip = clip;
            st.time = 0; st.enabled = true;
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) { s.enabled = false; s.time = 0; } }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    // Play marks it playing and keeps the clip played last (lastPlayed, also for PlayOneShot).
    public class AudioSource : Behaviour
    {
        public AudioClip clip, lastPlayed;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; lastPlayed = clip; }
        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { PlayOneShot(clip); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
        public static float volume = 1;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        public override Bounds bounds
        {
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.Scale(size, s)); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get { Vector3 s = transform.lossyScale; float d = 2 * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(d, d, d)); }
        }
    }

    // Editor gizmos: nothing is drawn here; the colour is kept.
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    // Drawn by the engine each frame (recorded as "GUITexture"); the screen rect is the transform position in
    // viewport units (0..1) plus the pixel inset, y from the bottom.
    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public Rect GetScreenRect()
        {
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
        }
        public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
    }

    // Drawn by the engine each frame (recorded as "GUIText" at its viewport position).
    public class GUIText : Behaviour
    {
        public string text = string.Empty;
        public int fontSize;
        public TextAnchor anchor;
        public Color color = Color.white;
    }
}
