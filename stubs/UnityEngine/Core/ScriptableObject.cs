// Stand-in for UnityEngine.ScriptableObject: a data object that is not part of a GameObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Serialization.NewInstance(type);
			foreach (var f in Serialization.SerializedFields(type)) {
				if (f.GetValue(so) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(so, Serialization.EmptyValue(f.FieldType, 0));
			}
			Lifecycle.CallMessage(so, "Awake");
			Lifecycle.CallMessage(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
