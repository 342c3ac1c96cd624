// Stand-in for the absent engine (UnityEngine): MonoBehaviour, coroutines, yield instructions, messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(GetType(), methodName, -1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking() { return Engine.invokes.Exists(i => i.owner == this); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.owner == this && i.method == methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done, endOfFrame;
        internal Coroutine inner;
        internal object waitOn;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action activate;
        internal bool done;
        internal float prog;
        public bool isDone { get { return done; } }
        public float progress { get { return prog; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    // Finds and calls the engine's messages (Update, OnGUI, SendMessage targets...) by name, private ones too.
    static class Messages
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        // argCount -1: any overload.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (argCount < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == argCount)) { found = m; break; }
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
            if (r is IEnumerator e) Engine.StartCoroutine(mb, e, name);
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
