// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: the bridge to Java classes of the Android player.
// There is no Java here: a static method answers what the host or a test registered for it (Register), else the type's default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// "class.method" -> function of the call's arguments
		static readonly Dictionary<string, Func<object[], object>> s_methods = new Dictionary<string, Func<object[], object>>();

		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args) { m_className = className; }

		// gives a Java static method its behaviour here
		public static void Register(string className, string methodName, Func<object[], object> method)
		{
			s_methods[className + "." + methodName] = method;
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Func<object[], object> method;
			if (!s_methods.TryGetValue(m_className + "." + methodName, out method)) return default(ReturnType);
			object result = method(args);
			return result == null ? default(ReturnType) : (ReturnType)Convert.ChangeType(result, typeof(ReturnType));
		}

		// nothing to release: no Java object stands behind this one
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
