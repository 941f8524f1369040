// Stand-in for UnityEngine.Object: the base of every engine object; name, the null test of destroyed objects,
// Destroy / Instantiate / DontDestroyOnLoad / FindObjectOfType (the player loop lives in PlayerLoop.cs).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId;
		readonly int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name;

		public virtual string name { get { return m_name ?? ""; } set { m_name = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o == null); }

		// ---- Destroy ----

		// Destroys the object at the end of the frame, or t seconds (game time) later.
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj == null) return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any
			// other object, unlike Unity, which refuses to destroy an asset without that flag and
			// logs an error.
			if (obj == null) return;
			Lifecycle.DestroyNow(obj);
		}

		[Obsolete("use Object.Destroy instead.")]
		public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

		// Moves the root GameObject of obj into the "DontDestroyOnLoad" scene, so that Single scene loads keep it.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			if (go.transform.parent != null) {
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects. (" + go.name + ")");
				return;
			}
			SceneData.MoveRoot(go, SceneData.DontDestroyOnLoadScene);
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, false, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, false, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, false, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, true, position, rotation); }

		// ---- Find ----

		// The components of type on active GameObjects of the loaded scenes, in hierarchy order.
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in SceneData.AllGameObjects()) {
				if (!go.activeInHierarchy) continue;
				// This stub searches only components, so asking for GameObject gives an empty
				// array, unlike Unity, which returns the active GameObjects.
				foreach (Component c in go.m_components) {
					if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
				}
			}
			return list.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
