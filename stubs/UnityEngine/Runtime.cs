// Stand-in for the absent engine (UnityEngine): Time, Input, Screen, Camera, Application, Resources, PlayerPrefs, Debug, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
        internal static void Reset()
        {
            scale = 1; time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0; frameCount = 0; fixedDeltaTime = 0.02f;
            deltaTime = unscaledDeltaTime = smoothDeltaTime = Engine.FrameTime;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; deltaTime = dt * scale;
            time += deltaTime; unscaledTime += dt; realtimeSinceStartup += dt; timeSinceLevelLoad += deltaTime;
            smoothDeltaTime += (deltaTime - smoothDeltaTime) * 0.2f;
        }
        internal static void LevelLoaded() { timeSinceLevelLoad = 0; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get { return position; } }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static Engine.InputFrame cur = new Engine.InputFrame();
        static Vector2 mouse;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
        internal static void Reset() { cur = new Engine.InputFrame(); mouse = Vector2.zero; acceleration = new Vector3(0, 0, -1); multiTouchEnabled = true; }
        internal static void Advance(Engine.InputFrame f)
        {
            cur = f ?? new Engine.InputFrame { mouse = cur.mouse == 1 || cur.mouse == 2 ? 2 : 0 };
            if (cur.pos.HasValue) mouse = cur.pos.Value;
        }
        public static int touchCount { get { return cur.touches.Count; } }
        public static Touch[] touches { get { return cur.touches.ToArray(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= cur.touches.Count) throw new ArgumentException("Index out of bounds.");
            return cur.touches[index];
        }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && (cur.mouse == 1 || cur.mouse == 2); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && cur.mouse == 1; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && cur.mouse == 3; }
        public static bool GetKeyDown(KeyCode key) { return cur.keys.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonDown(0); }
        public static bool GetKeyUp(KeyCode key) { return cur.keys.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonUp(0); }
        public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 && GetMouseButton(0); }
        public static bool anyKey { get { return cur.keys.Count > 0 || GetMouseButton(0); } }
        public static bool anyKeyDown { get { return cur.keys.Count > 0 || GetMouseButtonDown(0); } }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public struct Resolution { public int width { get; set; } public int height { get; set; } public int refreshRate { get; set; } }

    public static class Screen
    {
        static ScreenOrientation orient = ScreenOrientation.Portrait;
        public static int width { get; private set; } = 480;
        public static int height { get; private set; } = 800;
        public static float dpi { get; set; } = 240;
        public static int sleepTimeout { get; set; } = -2;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        internal static void Reset() { width = 480; height = 800; orient = ScreenOrientation.Portrait; dpi = 240; sleepTimeout = -2; }
        public static void SetResolution(int w, int h, bool full) { SetResolution(w, h, full, 60); }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate)
        {
            width = w; height = h; fullScreen = full;
            if ((w > h) != (orient == ScreenOrientation.LandscapeLeft || orient == ScreenOrientation.LandscapeRight) && w != h)
                orient = w > h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }
        // Turning the device: a landscape orientation makes the screen wider than high, a portrait one higher than wide.
        public static ScreenOrientation orientation
        {
            get { return orient; }
            set
            {
                if (value == ScreenOrientation.AutoRotation || value == ScreenOrientation.Unknown) return;
                orient = value;
                bool land = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if (land != (width > height) && width != height) { int w = width; width = height; height = w; }
            }
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get { return Screen.width / (float)Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public static Camera[] allCameras { get { return Engine.AllOfType(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray(); } }
        public static Camera main { get { Camera[] all = allCameras; return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault(); } }
        public static Camera current { get { return main; } }

        // Plain orthographic mapping: the camera's position is the screen's centre, orthographicSize is half the screen height.
        internal static Vector3 Map(Vector3 world, Vector3 cam, float size)
        {
            float k = 2 * size / Screen.height;
            return new Vector3((world.x - cam.x) / k + Screen.width / 2f, (world.y - cam.y) / k + Screen.height / 2f, world.z - cam.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { return Map(p, transform.position, orthographicSize); }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2 * orthographicSize / Screen.height; Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(ViewportToScreenPoint(p)); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
        public Ray ScreenPointToRay(Vector3 p) { p.z = nearClipPlane; return new Ray(ScreenToWorldPoint(p), transform.forward); }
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
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object[] LoadAll(string path, Type type)
        {
            return Engine.Typed(registry.Where(p => (p.Key == path || p.Key.StartsWith(path.TrimEnd('/') + "/")) && type.IsInstanceOfType(p.Value)).Select(p => p.Value), type);
        }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Typed(Engine.AllOfType(type, true), type); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.AllOfType(typeof(T), true).Cast<T>().ToArray(); }
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true, prog = 1 }; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, FlashPlayer = 15, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21, BlackBerryPlayer = 22
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek,
        Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.WP8Player; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "4.6.0f3"; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static string temporaryCachePath { get { return Path.Combine(Engine.DataPath, "cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isLoadingLevel { get { return Engine.IsLoading; } }
        internal static void Reset()
        {
            platform = RuntimePlatform.Android; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; systemLanguage = SystemLanguage.English;
            backgroundLoadingPriority = ThreadPriority.BelowNormal; targetFrameRate = -1; loadedLevel = -1; loadedLevelName = "";
        }
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Engine.Log("OpenURL: " + url); }
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
            Engine.Log("Application.Quit");
            Engine.SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        public static void LoadLevel(int index) { Engine.RequestLoad(index, false); }
        public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
        public static void LoadLevelAdditive(int index) { Engine.RequestLoad(index, true); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoadAsync(index, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Engine.RequestLoadAsync(index, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoadAsync(name, true); }
    }

    // Kept in a plain file under Application.persistentDataPath; written at the end of each frame and on Save.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool dirty;
        static string FilePath { get { return Path.Combine(Engine.DataPath, "playerprefs.txt"); } }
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
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { dirty |= values.Remove(key); }
        public static void DeleteAll() { values.Clear(); dirty = true; }
        public static void Save() { dirty = true; Flush(); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        public static bool developerConsoleVisible { get; set; }
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public static class SystemInfo
    {
        // The device is this machine.
        public static string deviceModel { get; set; } = System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceUniqueIdentifier { get; set; } = System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : Guid.NewGuid().ToString("N");
        public static string operatingSystem { get; set; } = System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum Space { World, Self }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public readonly int lines; public MultilineAttribute() { lines = 3; } public MultilineAttribute(int lines) { this.lines = lines; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public Type m_Type0, m_Type1, m_Type2; public RequireComponent(Type t) { m_Type0 = t; } public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
}
