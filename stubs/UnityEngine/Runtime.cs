// Stand-in for the absent engine (UnityEngine): Time, Input, Screen, Camera, Application, Resources, PlayerPrefs, Debug, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Time, Input and Screen are driven by Engine through their internal Reset and Advance calls
    /// rather than by a real clock or device.
    /// </summary>
    public static class Time
    {
        static float scale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
        internal static void Reset()
        {
            scale = 1; time = realtimeSinceStartup = timeSinceLevelLoad = 0; frameCount = 0;
            deltaTime = smoothDeltaTime = unscaledDeltaTime = Engine.FrameTime;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * scale; unscaledDeltaTime = dt;
            // realtimeSinceStartup grows only by each frame's dt, so it stays the same within a
            // frame, unlike Unity's, which reads the wall clock.
            time += deltaTime; realtimeSinceStartup += dt; timeSinceLevelLoad += deltaTime;
            smoothDeltaTime += (deltaTime - smoothDeltaTime) * 0.2f;
        }
        internal static void LevelLoaded() { timeSinceLevelLoad = 0; }
    }

    public enum TouchPhase { Began, Moved, Ended }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static Engine.InputFrame cur = new Engine.InputFrame();
        static Vector2 mouse;
        internal static void Reset() { cur = new Engine.InputFrame(); mouse = Vector2.zero; }
        internal static void Advance(Engine.InputFrame f)
        {
            cur = f ?? new Engine.InputFrame { mouse = cur.mouse == 1 || cur.mouse == 2 ? 2 : 0 };
            if (cur.pos.HasValue) mouse = cur.pos.Value;
        }
        public static int touchCount { get { return cur.touches.Count; } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= cur.touches.Count) throw new ArgumentException("Index out of bounds.");
            return cur.touches[index];
        }
        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only the left button (0) is tracked; any other button reads false, unlike in Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && (cur.mouse == 1 || cur.mouse == 2); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && cur.mouse == 1; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && cur.mouse == 3; }
        public static bool GetKeyUp(KeyCode key) { return cur.keys.Contains(key); }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        static ScreenOrientation orient = ScreenOrientation.Portrait;
        public static int width { get; private set; } = 480;
        public static int height { get; private set; } = 800;
        internal static void Reset() { width = 480; height = 800; orient = ScreenOrientation.Portrait; }
        public static void SetResolution(int w, int h, bool full)
        {
            width = w; height = h;
            // Orientation follows the shape of the resolution here, whereas in Unity SetResolution
            // leaves Screen.orientation alone; a square size keeps the previous orientation.
            if (w != h) orient = w > h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }
        public static ScreenOrientation orientation { get { return orient; } }
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public static Camera main
        {
            get
            {
                Camera[] all = Engine.AllOfType(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
                // Falls back to any enabled camera when none is tagged MainCamera, whereas Unity
                // returns null in that case.
                return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }

        // Plain orthographic mapping: the camera's position is the screen's centre, orthographicSize is half the screen height.
        internal static Vector3 Map(Vector3 world, Vector3 cam, float size)
        {
            float k = 2 * size / Screen.height;
            return new Vector3((world.x - cam.x) / k + Screen.width / 2f, (world.y - cam.y) / k + Screen.height / 2f, world.z - cam.z);
        }
        /// <summary>
        /// Always maps orthographically and ignores the camera's rotation and its orthographic
        /// flag, unlike Unity, which also handles perspective cameras.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { return Map(p, transform.position, orthographicSize); }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2 * orthographicSize / Screen.height; Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        // Control API: makes Load(path) return the asset; a GameObject becomes a prefab (out of the scene).
        public static void Register(string path, Object asset)
        {
            registry[path] = asset;
            if (asset is GameObject go && go.inScene) Engine.MakePrefab(go);
        }
        public static Object Load(string path) { Object o; return registry.TryGetValue(path, out o) && !o.destroyed ? o : null; }
        public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Typed(Engine.AllOfType(type, true), type); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WP8Player = 21
    }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage { English }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// isEditor follows the settable platform here, whereas in Unity both are fixed by the
        /// running build.
        /// </summary>
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isLoadingLevel { get { return Engine.IsLoading; } }
        internal static void Reset() { platform = RuntimePlatform.Android; loadedLevel = -1; loadedLevelName = ""; }
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Engine.Log("OpenURL: " + url); }
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
            Engine.Log("Application.Quit");
            Engine.SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoadAsync(index); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(name); }
    }

    // Kept in a plain file under Application.persistentDataPath; written at the end of each frame and on Save.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool dirty;
        static string FilePath { get { return Path.Combine(Engine.DataPath, "playerprefs.txt"); } }
        static PlayerPrefs() { Load(); }
        internal static void Load()
        {
            values.Clear(); dirty = false;
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                if (p[0] == "i") values[key] = int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
                else if (p[0] == "f") values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
                else values[key] = v;
            }
        }
        internal static void Flush()
        {
            if (!dirty) return;
            dirty = false;
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllLines(FilePath, values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t"
                + Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
        static T Get<T>(string key, T def) { object v; return values.TryGetValue(key, out v) && v is T t ? t : def; }
        static void Set(string key, object v) { values[key] = v; dirty = true; }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void Save() { dirty = true; Flush(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Warnings and errors become prefixed plain log lines, where Unity gives them their own
        /// log types.
        /// </summary>
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public static class SystemInfo
    {
        // The device is this machine.
        public static string deviceModel { get; } = System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
        public static string deviceName { get; } = Environment.MachineName;
        /// <summary>
        /// Without that file a new identifier is made on each run, unlike Unity's, which stays the
        /// same across runs on one device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; } = System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : Guid.NewGuid().ToString("N");
        public static string operatingSystem { get; } = System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static DeviceType deviceType { get; } = DeviceType.Handheld;
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Cube, Quad }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { }
}
