// Stand-in for the absent engine (UnityEngine): the engine's own loop - objects, frames, scenes, coroutines, injected input (control API for host and tests).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // One thing drawn by the immediate-mode GUI in a frame.
    public class GUIRecord
    {
        public string Kind; public Rect Rect; public string Text;
        public GUIRecord(string kind, Rect rect, string text) { Kind = kind; Rect = rect; Text = text; }
    }

    public static class Engine
    {
        class Scene { public int index; public string name; public Action build; }
        class Pending { public Object obj; public float time; }
        internal class InputFrame { public List<Touch> touches = new List<Touch>(); public int mouse; public Vector2? pos; public HashSet<KeyCode> keys = new HashSet<KeyCode>(); }

        static readonly List<GameObject> objects = new List<GameObject>(), prefabs = new List<GameObject>();
        static readonly List<Scene> scenes = new List<Scene>();
        static readonly List<Pending> destroys = new List<Pending>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<AsyncOperation, int>> asyncLoads = new List<KeyValuePair<AsyncOperation, int>>();
        internal static readonly List<InputFrame> inputQueue = new List<InputFrame>();
        static Scene pendingLoad;
        static bool building, inFrame, endOfFramePhase;
        static string dataPath;

        /// <summary>
        /// Each Frame moves game time by this fixed step, unlike Unity, where the time between
        /// frames follows real elapsed time.
        /// </summary>
        public static float FrameTime { get; set; } = 1f / 60f;
        public static Action<string> Log { get; set; } = Console.WriteLine;
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; internal set; }
        public static List<GUIRecord> Drawn { get; internal set; } = new List<GUIRecord>();
        // Exceptions thrown by scripts (the engine logs them and goes on).
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        // Queued GUI clicks, consumed by the GUI stand-in in the next OnGUI pass.
        internal static readonly List<KeyValuePair<string, int>> PendingClicks = new List<KeyValuePair<string, int>>();
        internal static readonly List<Vector2> PendingClickPoints = new List<Vector2>();

        public static string DataPath
        {
            get { return dataPath ?? (dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data")); }
            set { PlayerPrefs.Flush(); dataPath = value; PlayerPrefs.Load(); }
        }

        public static void Reset()
        {
            foreach (GameObject g in objects.Concat(prefabs).ToList()) foreach (GameObject t in g.Tree(true).ToList()) { t.destroyed = true; t.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); prefabs.Clear(); scenes.Clear(); destroys.Clear(); coroutines.Clear(); asyncLoads.Clear();
            inputQueue.Clear(); PendingClicks.Clear(); PendingClickPoints.Clear(); OpenedUrls.Clear(); Exceptions.Clear();
            pendingLoad = null; building = inFrame = endOfFramePhase = false; QuitRequested = false;
            Drawn = new List<GUIRecord>();
            Resources.registry.Clear();
            Time.Reset(); Input.Reset(); Application.Reset(); Screen.Reset(); Random.Reset();
            PlayerPrefs.Flush(); PlayerPrefs.Load();
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes.RemoveAll(s => s.index == index);
            scenes.Add(new Scene { index = index, name = name, build = build });
        }
        public static void LoadScene(string nameOrIndex)
        {
            int i;
            if (int.TryParse(nameOrIndex, out i)) Application.LoadLevel(i); else Application.LoadLevel(nameOrIndex);
        }
        public static void MakePrefab(GameObject go)
        {
            foreach (GameObject g in go.Tree(true).ToList()) { g.inScene = false; objects.Remove(g); }
            if (!prefabs.Contains(go)) prefabs.Add(go);
            RefreshTree(go);
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-3))); }
        public static void Frame()
        {
            if (inFrame) return;
            inFrame = true;
            try
            {
                Time.Advance(FrameTime);
                Input.Advance(inputQueue.Count > 0 ? inputQueue[0] : null);
                if (inputQueue.Count > 0) inputQueue.RemoveAt(0);
                foreach (MonoBehaviour b in Running(false))
                    if (b.running && !b.started) { b.started = true; Messages.Call(b, "Start", null); }
                // No FixedUpdate or physics step runs here, unlike Unity, which calls FixedUpdate
                // on its own fixed timestep alongside Update.
                Send("Update");
                RunCoroutines(false);
                Send("LateUpdate");
                GUI.BeginFrame();
                // OnGUI is sent once per frame here, unlike Unity, which calls it once for each
                // GUI event, so at least twice a frame (layout and repaint).
                try { Send("OnGUI"); } finally { GUI.EndFrame(); }
                endOfFramePhase = true;
                RunCoroutines(true);
                endOfFramePhase = false;
                foreach (Pending p in destroys.Where(d => d.time <= Time.time + 1e-5f).ToList()) { destroys.Remove(p); if (!Object.IsNull(p.obj)) DestroyNow(p.obj); }
                RunLoads();
                PlayerPrefs.Flush();
                // HTTP runs in real time: give pending downloads a moment while coroutines wait on them.
                if (coroutines.Any(c => c.waitOn is WWW w && !w.isDone)) Thread.Sleep(5);
            }
            finally { inFrame = false; endOfFramePhase = false; }
        }

        public static void Pause(bool paused) { Send("OnApplicationPause", paused, false); }
        public static void Tap(Vector2 screen)
        {
            inputQueue.Add(Touching(screen, TouchPhase.Began));
            inputQueue.Add(Touching(screen, TouchPhase.Ended));
        }
        public static void Swipe(Vector2 from, Vector2 to)
        {
            const int steps = 5;
            inputQueue.Add(Touching(from, TouchPhase.Began));
            for (int i = 1; i < steps; i++) inputQueue.Add(Touching(Vector2.Lerp(from, to, i / (float)steps), TouchPhase.Moved));
            inputQueue.Add(Touching(to, TouchPhase.Ended));
        }
        static InputFrame Touching(Vector2 p, TouchPhase phase)
        {
            InputFrame f = new InputFrame { pos = p, mouse = phase == TouchPhase.Began ? 1 : phase == TouchPhase.Ended ? 3 : 2 };
            f.touches.Add(new Touch { position = p, phase = phase });
            return f;
        }
        public static void Key(KeyCode k)
        {
            if (inputQueue.Count == 0) inputQueue.Add(new InputFrame());
            inputQueue[0].keys.Add(k);
        }
        public static void Click(string label, int n = 1) { PendingClicks.Add(new KeyValuePair<string, int>(label, n)); }
        public static void ClickAt(Vector2 screen) { PendingClickPoints.Add(screen); }
        public static void Trigger(GameObject obj, GameObject other)
        {
            Collider c = other == null ? null : other.GetComponent<Collider>();
            // OnTriggerEnter reaches only running behaviours here and needs no Rigidbody. Unity
            // also sends trigger messages to disabled scripts, but only when one of the two
            // colliders has a Rigidbody.
            foreach (Component b in obj.components.ToList())
                if (b is MonoBehaviour mb && mb.running) Messages.Call(mb, "OnTriggerEnter", c);
        }
        public static Vector2 ScreenPointOf(GameObject go)
        {
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Camera.Map(go.transform.position, Vector3.zero, 5f);
        }
        public static void SetScreen(int w, int h) { Screen.SetResolution(w, h, true); }

        // ---- object registry and life cycle ----
        internal static IEnumerable<GameObject> SceneObjects { get { return objects.Where(g => !g.destroyed).ToList(); } }
        internal static void Register(GameObject g) { g.inScene = true; if (!objects.Contains(g)) objects.Add(g); }

        // Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's state (deferred while a scene builds).
        internal static void Refresh(Behaviour b)
        {
            if (building || b.destroyed || b.go == null) return;
            bool act = b.go.inScene && !b.go.destroyed && b.go.activeInHierarchy;
            MonoBehaviour mb = b as MonoBehaviour;
            if (act && !b.awoken) { b.awoken = true; if (mb != null) Messages.Call(mb, "Awake", null); }
            bool run = act && b.enabled;
            if (run && !b.running) { b.running = true; if (mb != null) Messages.Call(mb, "OnEnable", null); }
            else if (!run && b.running) { b.running = false; if (mb != null) Messages.Call(mb, "OnDisable", null); }
        }
        internal static void RefreshTree(GameObject g)
        {
            foreach (GameObject t in g.Tree(true).ToList()) foreach (Component c in t.components.ToList()) if (c is Behaviour b) Refresh(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add(new Pending { obj = obj, time = Time.time + delay }); }
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                List<GameObject> tree = g.Tree(true).ToList();
                List<Behaviour> bs = tree.SelectMany(t => t.components.OfType<Behaviour>()).ToList();
                foreach (Behaviour b in bs) if (b.running) { b.running = false; if (b is MonoBehaviour mb) Messages.Call(mb, "OnDisable", null); }
                foreach (Behaviour b in bs) if (b.awoken && b is MonoBehaviour mb) Messages.Call(mb, "OnDestroy", null);
                foreach (GameObject t in tree) { t.destroyed = true; t.components.ForEach(c => c.destroyed = true); objects.Remove(t); prefabs.Remove(t); }
                Forget(bs);
                Transform p = g.transform.parent;
                if (p != null) p.children.Remove(g.transform);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.running) { b.running = false; if (b is MonoBehaviour mb) Messages.Call(mb, "OnDisable", null); }
                    if (b.awoken && b is MonoBehaviour mb2) Messages.Call(mb2, "OnDestroy", null);
                    Forget(new[] { b });
                }
                c.destroyed = true;
                if (c.go != null) c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void Forget(IEnumerable<Behaviour> bs)
        {
            HashSet<Behaviour> set = new HashSet<Behaviour>(bs);
            coroutines.RemoveAll(c => { if (set.Contains(c.owner)) { c.done = true; return true; } return false; });
        }

        internal static Object[] Typed(IEnumerable<Object> items, Type type)
        {
            List<Object> l = items.ToList();
            Object[] a = (Object[])Array.CreateInstance(type, l.Count);
            l.CopyTo(a);
            return a;
        }
        // Scene objects (active ones only unless all), or also inactive ones, prefabs and registered assets.
        internal static IEnumerable<Object> AllOfType(Type type, bool all)
        {
            IEnumerable<GameObject> gos = all ? objects.Concat(prefabs.SelectMany(p => p.Tree(true))).Concat(Resources.registry.Values.OfType<GameObject>().SelectMany(p => p.Tree(true)))
                                             : objects.Where(g => g.activeInHierarchy);
            gos = gos.Where(g => !g.destroyed).Distinct();
            IEnumerable<Object> found = type == typeof(GameObject) ? gos.Cast<Object>() : gos.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>();
            if (all) found = found.Concat(Resources.registry.Values.Where(o => !(o is GameObject) && !o.destroyed && type.IsInstanceOfType(o)));
            return found.Distinct().ToList();
        }

        // Runs a script call the way the engine does: an exception is logged and the loop goes on.
        internal static object Guard(Func<object> f)
        {
            try { return f(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Exceptions.Add(e);
                Debug.LogException(e);
                return null;
            }
        }

        static List<MonoBehaviour> Running(bool startedOnly)
        {
            List<MonoBehaviour> l = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToList())
                foreach (Component c in g.components.ToList())
                    if (c is MonoBehaviour mb && mb.running && (!startedOnly || mb.started)) l.Add(mb);
            return l;
        }
        static void Send(string message) { Send(message, null, true); }
        static void Send(string message, object arg, bool startedOnly)
        {
            foreach (MonoBehaviour b in Running(startedOnly)) if (b.running && !b.destroyed) Messages.Call(b, message, arg);
        }
        internal static void SendToAll(string message, object arg) { Send(message, arg, false); }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (routine == null) { c.done = true; return c; }
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsNull(owner) ? "null" : owner.name) + "' is inactive!");
                c.done = true; return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            c.waitOn = null; c.inner = null; c.endOfFrame = false; c.resumeTime = 0;
            object more = Guard(() => c.routine.MoveNext());
            if (!(more is bool b && b)) { c.done = true; coroutines.Remove(c); return; }
            object y = c.routine.Current;
            c.resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
            else if (y is WaitForEndOfFrame) { c.endOfFrame = true; if (inFrame && !endOfFramePhase) c.resumeFrame = Time.frameCount; }
            else if (y is Coroutine inner) c.inner = inner;
            else if (y is System.Collections.IEnumerator e) c.inner = StartCoroutine(c.owner, e);
            else c.waitOn = y;
        }
        static bool Ready(Coroutine c, bool endPhase)
        {
            return !c.done && c.endOfFrame == endPhase && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime - 1e-5f
                && (c.inner == null || c.inner.done) && !(c.waitOn is AsyncOperation a && !a.isDone) && !(c.waitOn is WWW w && !w.isDone);
        }
        static void RunCoroutines(bool endPhase)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy || !c.owner.gameObject.inScene) { c.done = true; coroutines.Remove(c); continue; }
                if (Ready(c, endPhase)) Step(c);
            }
        }

        // ---- scenes ----
        static Scene FindScene(int index) { return scenes.FirstOrDefault(s => s.index == index); }
        static Scene FindScene(string name) { return scenes.FirstOrDefault(s => s.name == name); }
        static Scene Resolve(object level)
        {
            Scene s = level is int i ? FindScene(i) : FindScene((string)level);
            if (s == null) Debug.LogError("Level '" + level + "' (" + (level is int ? level : -1) + ") couldn't be loaded because it has not been added to the build settings.\nTo add a level to the build settings use the menu File->Build Settings...");
            return s;
        }
        internal static void RequestLoad(object level)
        {
            Scene s = Resolve(level);
            if (s == null) return;
            if (inFrame) pendingLoad = s; else DoLoad(s);
        }
        internal static AsyncOperation RequestLoadAsync(object level)
        {
            Scene s = Resolve(level);
            if (s == null) return null;
            AsyncOperation op = new AsyncOperation();
            op.activate = () => DoLoad(s);
            asyncLoads.Add(new KeyValuePair<AsyncOperation, int>(op, Time.frameCount));
            return op;
        }
        internal static bool IsLoading { get { return pendingLoad != null || asyncLoads.Count > 0; } }
        static void RunLoads()
        {
            if (pendingLoad != null) { Scene s = pendingLoad; pendingLoad = null; DoLoad(s); }
            if (asyncLoads.Count == 0 || asyncLoads[0].Value >= Time.frameCount) return;
            AsyncOperation op = asyncLoads[0].Key;
            if (!op.allowSceneActivation) return;
            asyncLoads.RemoveAt(0);
            op.activate();
            op.done = true;
        }
        static void DoLoad(Scene s)
        {
            foreach (GameObject g in objects.Where(o => o.transform.parent == null && !o.keepOnLoad && !o.destroyed).ToList()) DestroyNow(g);
            // The old scene's prefabs are unloaded with it (FindObjectsOfTypeAll no longer sees them).
            prefabs.Clear();
            HashSet<GameObject> before = new HashSet<GameObject>(objects);
            Application.loadedLevel = s.index; Application.loadedLevelName = s.name;
            Time.LevelLoaded();
            building = true;
            try { Guard(() => { s.build(); return null; }); }
            finally { building = false; }
            foreach (GameObject g in objects.Where(o => !before.Contains(o)).ToList())
                foreach (Component c in g.components.ToList()) if (c is Behaviour b) Refresh(b);
            SendToAll("OnLevelWasLoaded", s.index);
        }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }
}
