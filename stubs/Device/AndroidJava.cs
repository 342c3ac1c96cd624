// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: calls go by name (reflection) to the
// C# stand-ins of the Java plug-in classes in JavaPlugins (JavaPlugins.cs).
using System;
using System.Linq;
using System.Reflection;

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
			instance = Activator.CreateInstance(type, args);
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
			MethodInfo m = type.GetMethods().FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length && (x.IsStatic || target != null));
			if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + name + " in " + type.Name);
			return m.Invoke(m.IsStatic ? null : target, args);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
