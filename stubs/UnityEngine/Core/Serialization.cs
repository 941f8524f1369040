// Stand-in for Unity's serialization rules, used by Instantiate (Cloner.cs) and the scene wiring (SceneWiring.cs):
// which fields of a script are serialized, and copying their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_state = new Dictionary<Type, FieldInfo[]>();

		// the engine classes whose own state is copied by hand (name, enabled, hierarchy, placement)
		static bool IsCoreBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ScriptableObject);
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// a type Unity can serialize in a field: primitives, enums, strings, structs, engine objects, [Serializable] classes,
		// and one-dimensional arrays / List<T> of them
		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
			if (IsList(t)) return IsElementType(t.GetGenericArguments()[0]);
			if (t.IsValueType) return !t.IsPointer && !t.IsByRefLike;
			return IsSerializableClass(t);
		}

		static bool IsElementType(Type t) { return !t.IsArray && !IsList(t) && IsSerializableType(t); }

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t != typeof(object) && !t.IsGenericTypeDefinition;
		}

		// the serialized fields of a script class: public or [SerializeField], not static, readonly, const or [NonSerialized]
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (s_serialized.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCoreBase(t) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (IsSerializableType(f.FieldType)) list.Add(f);
				}
			}
			result = list.ToArray();
			s_serialized[type] = result;
			return result;
		}

		// the fields copied by Instantiate: the serialized ones of a game class; every field of a copyable type of an
		// engine stand-in class (whose state Unity keeps natively)
		internal static FieldInfo[] CopiedFields(Type type)
		{
			if (!IsEngineType(type)) return SerializedFields(type);
			FieldInfo[] result;
			if (s_state.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCoreBase(t) && t != typeof(object); t = t.BaseType) {
				if (!IsEngineType(t)) { list.AddRange(SerializedFields(t)); break; }
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsNotSerialized && IsSerializableType(f.FieldType)) list.Add(f);
				}
			}
			result = list.ToArray();
			s_state[type] = result;
			return result;
		}

		internal static object NewInstance(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// copies the fields of src into dst; engine objects found in map are replaced by their copies
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			bool engine = IsEngineType(src.GetType());
			foreach (FieldInfo f in CopiedFields(src.GetType())) {
				object v = CopyValue(f.GetValue(src), f.FieldType, map, depth, !engine);
				f.SetValue(dst, v);
			}
		}

		// a copy of one serialized value: arrays, lists and [Serializable] classes are copied deeply. With unityNulls, a null
		// string, array, list or [Serializable] class comes out empty, as Unity's serializer gives it.
		internal static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth, bool unityNulls)
		{
			if (v == null) return unityNulls ? EmptyValue(declared, depth) : null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) {
				Object mapped;
				return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 10) return null;
			if (t.IsArray) {
				Array a = (Array)v;
				Type et = t.GetElementType();
				Array copy = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1, unityNulls && !typeof(Object).IsAssignableFrom(et)), i);
				return copy;
			}
			if (IsList(t)) {
				IList l = (IList)v;
				Type et = t.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in l) copy.Add(CopyValue(e, et, map, depth + 1, unityNulls && !typeof(Object).IsAssignableFrom(et)));
				return copy;
			}
			if (IsSerializableClass(t)) {
				object copy = NewInstance(t);
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return v;
		}

		internal static object EmptyValue(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (depth <= 10 && IsSerializableClass(t)) {
				object o = NewInstance(t);
				foreach (FieldInfo f in SerializedFields(t)) {
					if (f.GetValue(o) == null) f.SetValue(o, EmptyValue(f.FieldType, depth + 1));
				}
				return o;
			}
			return null;
		}
	}
}
