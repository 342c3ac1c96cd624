// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: calls go by name (reflection) to the
// C# stand-ins of the Java plug-in classes in JavaPlugins (JavaPlugins.cs).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly Type type;
		readonly object instance;

		/// <summary>Creates an instance of the Java class (its stand-in) with the constructor arguments.</summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			type = Find(className);
			ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == args.Length);
			if (ctor == null) throw new Exception("java.lang.NoSuchMethodError: <init> in " + className);
			instance = ctor.Invoke(Convert(ctor.GetParameters(), args));
		}

		protected AndroidJavaObject(string className, bool staticOnly)
		{
			type = Find(className);
		}

		static Type Find(string className)
		{
			Type t = JavaPlugins.Registry.Find(className);
			if (t == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
			return t;
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, instance, args); }
		public T Call<T>(string methodName, params object[] args) { return (T) Invoke(methodName, instance, args); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, null, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T) Invoke(methodName, null, args); }

		/// <summary>An instance call on a class object (no instance) reaches the static method.</summary>
		object Invoke(string name, object target, object[] args)
		{
			MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
				.Where(x => x.Name == name && x.GetParameters().Length == args.Length && (x.IsStatic || target != null))
				.OrderBy(x => x.IsStatic == (target == null) ? 0 : 1).FirstOrDefault();
			if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + name + " in " + type.Name);
			try { return m.Invoke(m.IsStatic ? null : target, Convert(m.GetParameters(), args)); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		static object[] Convert(ParameterInfo[] ps, object[] args)
		{
			object[] res = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				res[i] = args[i] == null || pt.IsInstanceOfType(args[i]) ? args[i] : System.Convert.ChangeType(args[i], pt);
			}
			return res;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
