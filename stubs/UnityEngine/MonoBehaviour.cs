// Stand-in for the absent engine (UnityEngine): MonoBehaviour, coroutines, yield instructions, messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines and messages are handed to Engine; Messages looks message methods up by
    /// reflection on the type and its bases below MonoBehaviour, caching every lookup, misses
    /// included, and when a message method returns an IEnumerator it is started as a coroutine.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, endOfFrame;
        internal Coroutine inner;
        internal object waitOn;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public class AsyncOperation
    {
        internal Action activate;
        internal bool done;
        public bool isDone { get { return done; } }
        public bool allowSceneActivation { get; set; } = true;
    }

    // Finds and calls the engine's messages (Update, OnGUI, SendMessage targets...) by name, private ones too.
    static class Messages
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) { found = m; break; }
            cache[key] = found;
            return found;
        }

        // Calls the message with the argument if the method takes one, else without. True if a receiver was found.
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            Type t = mb.GetType();
            MethodInfo m = Find(t, name, arg != null ? 1 : 0) ?? Find(t, name, arg != null ? 0 : 1);
            if (m == null) return false;
            object r = Engine.Guard(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { Fit(arg, m.GetParameters()[0].ParameterType) }));
            if (r is IEnumerator e) Engine.StartCoroutine(mb, e);
            return true;
        }

        static object Fit(object arg, Type t)
        {
            if (arg == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(arg)) return arg;
            foreach (Type h in new[] { arg.GetType(), t })
                foreach (MethodInfo op in h.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (op.Name == "op_Implicit" && op.ReturnType == t && op.GetParameters()[0].ParameterType == arg.GetType()) return op.Invoke(null, new[] { arg });
            try { return Convert.ChangeType(arg, t); } catch (Exception) { return arg; }
        }
    }
}
