// Stand-in for the Unity engine: the Android Java bridge. No Java runs here, so .NET's reflection stands in for Java's.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected Type type;
		readonly object instance;

		protected AndroidJavaObject()
		{
		}

		internal AndroidJavaObject(object instance)
		{
			this.instance = instance;
			type = instance.GetType();
		}

		public T GetStatic<T>(string fieldName)
		{
			object value = type.GetField(fieldName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
			return (T)(object)new AndroidJavaObject(value);
		}

		public void Call(string methodName, params object[] args)
		{
			type.GetMethod(methodName).Invoke(instance, args);
		}

		// nothing is held on a Java side here
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		// the class by its full name among the loaded assemblies
		public AndroidJavaClass(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				type = type ?? a.GetType(className);
		}
	}
}
