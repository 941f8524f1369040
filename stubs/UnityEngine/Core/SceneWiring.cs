// Stand-in for what a scene built in the editor holds. Scenes are not written here, so an object that the scene table
// creates gets each unset serialized reference (a public or [SerializeField] field of an engine object type, arrays and
// lists included) filled with a fresh object: a GameObject field a new child named like the field, a component field a new
// child with that component (wired the same way, down to MaxDepth); a game script the scene table made already (a manager)
// is referenced instead, as the editor's scene would reference it; a reference the scene table leaves empty
// (SceneManager.LeaveEmpty) stays null. An asset field (Sprite, Material, AudioClip, ...) a
// blank placeholder. Null strings, arrays, lists and [Serializable] classes come out empty, as Unity's serializer gives them.
// The GameObjects made so are "scene-made": their GetComponent<T>() adds a T when they have none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneWiring
	{
		// how many levels of fresh objects are made below an object of the scene table
		internal const int MaxDepth = 3;
		// the length of an unset array or list of objects (digit and rarity tables are indexed up to 9)
		internal const int ArrayLength = 10;

		static readonly Dictionary<Type, Type> s_concrete = new Dictionary<Type, Type>();
		static List<GameObject> s_candidates;	// the objects searched by FindExisting during one wiring

		// the references of the scene being built that it leaves empty (None in the editor): the code sets them itself
		static readonly List<KeyValuePair<object, string>> s_leftEmpty = new List<KeyValuePair<object, string>>();

		internal static void LeaveEmpty(object owner, string field) { s_leftEmpty.Add(new KeyValuePair<object, string>(owner, field)); }

		static bool LeftEmpty(object owner, string field)
		{
			foreach (var e in s_leftEmpty) if (ReferenceEquals(e.Key, owner) && e.Value == field) return true;
			return false;
		}

		internal static void WireScene(List<GameObject> built)
		{
			s_candidates = null;
			try {
				foreach (GameObject go in built.ToArray()) {
					if (go.m_destroyed) continue;
					foreach (Component c in go.m_components.ToArray()) {
						if (!(c is Transform) && !c.m_destroyed) Fill(c, go, go.m_wireDepth, 0);
					}
				}
			}
			finally { s_candidates = null; s_leftEmpty.Clear(); }
		}

		internal static void WireComponent(Component c, int depth)
		{
			if (c is Transform || c.m_destroyed) return;
			bool outer = s_candidates == null;
			try { Fill(c, c.gameObject, depth, 0); }
			finally { if (outer) s_candidates = null; }
		}

		// GetComponent on a scene-made object that lacks the component
		internal static Component Supply(GameObject go, Type type)
		{
			if (go.m_destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters) return null;
			return go.AddComponent(type);
		}

		static void Fill(object target, GameObject owner, int depth, int nesting)
		{
			foreach (FieldInfo f in Serialization.SerializedFields(target.GetType())) {
				object v = f.GetValue(target);
				Type ft = f.FieldType;
				if (typeof(Object).IsAssignableFrom(ft)) {
					if (v == null && depth < MaxDepth && !LeftEmpty(target, f.Name)) f.SetValue(target, Make(ft, Name(f.Name), owner, depth + 1));
				}
				else if (ft.IsArray || Serialization.IsList(ft)) {
					Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
					IList list = (IList)v;
					if (list == null || list.Count == 0) {
						bool fill = (typeof(Object).IsAssignableFrom(et) || Serialization.IsSerializableClass(et)) && depth < MaxDepth;
						list = NewList(ft, et, fill ? ArrayLength : 0);
						if (fill) {
							for (int i = 0; i < ArrayLength; i++) {
								list[i] = typeof(Object).IsAssignableFrom(et) ? Make(et, Name(f.Name) + i, owner, depth + 1) : Serialization.EmptyValue(et, 0);
							}
						}
						f.SetValue(target, list);
					}
					if (Serialization.IsSerializableClass(et) && nesting < 5) {
						foreach (object e in list) if (e != null) Fill(e, owner, depth, nesting + 1);
					}
				}
				else if (Serialization.IsSerializableClass(ft)) {
					if (v == null) { v = Serialization.EmptyValue(ft, 0); f.SetValue(target, v); }
					if (v != null && nesting < 5) Fill(v, owner, depth, nesting + 1);
				}
				else if (v == null) {
					f.SetValue(target, Serialization.EmptyValue(ft, 0));
				}
			}
		}

		static IList NewList(Type listType, Type elementType, int length)
		{
			if (listType.IsArray) return Array.CreateInstance(elementType, length);
			IList l = (IList)Activator.CreateInstance(listType);
			for (int i = 0; i < length; i++) l.Add(null);
			return l;
		}

		// "m_titleText" -> "TitleText", as an object in the editor would be named
		static string Name(string field)
		{
			string n = field.StartsWith("m_") ? field.Substring(2) : field.TrimStart('_');
			if (n.Length == 0) return field;
			return char.ToUpperInvariant(n[0]) + n.Substring(1);
		}

		static GameObject NewChild(GameObject owner, string name, int depth, bool rect)
		{
			GameObject go = rect || owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.m_sceneMade = true;
			go.m_wireDepth = depth;
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		// a fresh object for a field of type t
		static Object Make(Type t, string name, GameObject owner, int depth)
		{
			if (t == typeof(GameObject)) return NewChild(owner, name, depth, false);
			if (t == typeof(Object)) return null;
			if (typeof(Component).IsAssignableFrom(t)) {
				// the scene table's own script of that type if there is one (a manager), as the editor's scene would reference it
				Component existing = FindExisting(t);
				if (existing != null) return existing;
				Type ct = Concrete(t);
				if (ct == null) return null;
				GameObject child = NewChild(owner, name, depth, ct == typeof(RectTransform));
				if (typeof(Transform).IsAssignableFrom(ct)) return child.transform;
				Component made = child.AddComponent(ct);
				// a button made in the editor carries its label as a child Text
				if (made is UI.Button) NewChild(child, "Text", depth + 1, true).AddComponent<UI.Text>();
				return made;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t)) {
				Type st = Concrete(t);
				if (st == null) return null;
				ScriptableObject so = ScriptableObject.CreateInstance(st);
				so.name = name;
				return so;
			}
			Type at = Concrete(t);
			if (at == null) return null;
			var asset = (Object)Serialization.NewInstance(at);
			asset.name = name;
			return asset;
		}

		// a game script (not an engine component) of the scene table's own objects (not scene-made), the scene being built first
		static Component FindExisting(Type t)
		{
			if (t.Assembly == typeof(Object).Assembly) return null;
			if (s_candidates == null) {
				var list = new List<GameObject>();
				if (SceneManagement.SceneData.s_building != null) list.AddRange(SceneManagement.SceneData.s_building.m_built);
				list.AddRange(SceneManagement.SceneData.AllGameObjects());
				s_candidates = list;
			}
			foreach (GameObject go in s_candidates) {
				if (go.m_sceneMade || go.m_destroyed) continue;
				foreach (Component c in go.m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		// t itself, or for an abstract engine class its nearest concrete stand-in (Texture -> Texture2D)
		static Type Concrete(Type t)
		{
			if (!t.IsAbstract && !t.ContainsGenericParameters) return t;
			Type found;
			if (s_concrete.TryGetValue(t, out found)) return found;
			foreach (Type c in t.Assembly.GetTypes()) {
				if (c.IsAbstract || c.ContainsGenericParameters || !t.IsAssignableFrom(c) || !c.IsPublic) continue;
				if (found == null || Better(c, found, t)) found = c;
			}
			s_concrete[t] = found;
			return found;
		}

		static bool Better(Type a, Type b, Type baseType)
		{
			bool an = a.Name.StartsWith(baseType.Name), bn = b.Name.StartsWith(baseType.Name);
			if (an != bn) return an;
			return string.CompareOrdinal(a.Name, b.Name) < 0;
		}
	}
}
