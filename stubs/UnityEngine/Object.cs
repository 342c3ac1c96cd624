// Stand-in for the absent engine (UnityEngine): Object, GameObject, Component, Behaviour (object model, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects compare equal to null once destroyed, as in Unity; GameObjects register with Engine
    /// on construction, and Instantiate goes through Cloner, which rebuilds the hierarchy and then
    /// copies component fields, remapping references that point inside the copy.
    /// </summary>
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objName = "";
        internal bool destroyed;
        public virtual string name { get { return objName; } set { objName = value ?? ""; } }
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go)) go.transform.root.gameObject.keepOnLoad = true;
        }
        // Active scene objects only, as the engine does (no assets, no inactive objects).
        public static Object[] FindObjectsOfType(Type type) { return Engine.Typed(Engine.AllOfType(type, false), type); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.AllOfType(typeof(T), false).Cast<T>().ToArray(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)Engine.AllOfType(typeof(T), false).FirstOrDefault(); }
        internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, inScene, keepOnLoad;
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in its tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            inScene = true;
            AddComponentInternal(new Transform());
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inScene) { this.name = name; this.inScene = inScene; AddComponentInternal(new Transform()); }
        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.RefreshTree(this);
        }

        internal Component AddComponentInternal(Component c)
        {
            c.go = this; components.Add(c);
            return c;
        }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            AddComponentInternal(c);
            if (c is Behaviour b) Engine.Refresh(b);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !IsNull(c) && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform ch in transform.children.ToList()) foreach (GameObject g in ch.gameObject.Tree(includeInactive)) yield return g;
        }
        public Component GetComponentInChildren(Type type) { return Tree(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool got = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour mb && !IsNull(mb)) got |= Messages.Call(mb, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Compares the whole name only, whereas Unity reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return Engine.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<Renderer>();
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                // Quad gets a BoxCollider here, whereas Unity gives it a MeshCollider; the stub
                // also adds a plain Renderer rather than a MeshFilter and a MeshRenderer.
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }

        public Renderer renderer { get { return go.renderer; } }
        public AudioSource audio { get { return go.audio; } }
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal bool awoken, started, running;
        public bool enabled { get { return on; } set { if (on == value) return; on = value; Engine.Refresh(this); } }
        internal void SetEnabledRaw(bool v) { on = v; }
    }

    // Instantiate: deep copy of a GameObject hierarchy (all component fields, references inside the copy remapped).
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Assets that are neither GameObjects nor Components get a memberwise copy, so
                // lists and other reference fields stay shared with the original, whereas Unity
                // clones their serialized data.
                Object o = original.ShallowCopy(); o.name = original.name + "(Clone)"; return o;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> srcComps = new List<Component>();
            GameObject copy = CopyTree(srcGo, null, map, srcComps);
            copy.name = srcGo.name + "(Clone)";
            foreach (Component c in srcComps) CopyFields(c, (Component)map[c], map);
            Transform t = copy.transform;
            t.SetParent(null, true);
            if (pos.HasValue) t.position = pos.Value;
            if (rot.HasValue) t.rotation = rot.Value;
            foreach (GameObject g in copy.Tree(true).ToList()) Engine.Register(g);
            Engine.RefreshTree(copy);
            return original is Component ? (Object)map[original] : copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> comps)
        {
            GameObject g = new GameObject(src.name, true) { tag = src.tag, active = src.active };
            map[src] = g;
            foreach (Component c in src.components)
            {
                if (Object.IsNull(c)) continue;
                if (c is Transform) { map[c] = g.transform; continue; }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.AddComponentInternal(n);
                map[c] = n; comps.Add(c);
            }
            Transform st = src.transform, nt = g.transform;
            nt.localPosition = st.localPosition; nt.localRotation = st.localRotation; nt.localScale = st.localScale;
            if (parent != null) nt.SetParent(parent, false);
            foreach (Transform ch in st.children) CopyTree(ch.gameObject, nt, map, comps);
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field is copied, including private ones without SerializeField and
            // NonSerialized ones, whereas Unity's Instantiate leaves unserialized fields at the
            // copy's own initial values.
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool keep; object v = CopyValue(f.GetValue(src), map, out keep);
                    if (!keep) f.SetValue(dst, v);
                }
            if (src is Behaviour sb) ((Behaviour)dst).SetEnabledRaw(sb.enabled);
        }

        // keep = leave the copy's own initial value (as the engine does for values it does not serialize).
        static object CopyValue(object v, Dictionary<object, object> map, out bool keep)
        {
            keep = false;
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object m;
            if (v is Object o) return map.TryGetValue(o, out m) ? m : o;
            if (map.TryGetValue(v, out m)) return m;
            Type type = v.GetType();
            if (v is Array a)
            {
                Array na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) { bool k; object e = CopyValue(a.GetValue(i), map, out k); na.SetValue(k ? a.GetValue(i) : e, i); }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (object e in (IList)v) { bool k; object ce = CopyValue(e, map, out k); nl.Add(k ? e : ce); }
                return nl;
            }
            if (type.IsValueType) { object b = RuntimeClone(v); CopyPlainFields(v, b, map); return b; }
            // Dictionaries and other serializable library classes are copied here too, and an
            // object shared by several fields stays shared in the copy through map, whereas
            // Unity's serializer skips dictionaries and gives each field its own copy.
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                map[v] = n;
                CopyPlainFields(v, n, map);
                return n;
            }
            keep = true;
            return null;
        }

        static object RuntimeClone(object boxedStruct) { return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(boxedStruct, null); }

        static void CopyPlainFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool keep; object v = CopyValue(f.GetValue(src), map, out keep);
                    f.SetValue(dst, keep ? f.GetValue(src) : v);
                }
        }
    }
}
