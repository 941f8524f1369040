// Stand-in for UnityEngine.SceneManagement.Scene (a handle to a loaded scene) and LoadSceneMode; SceneData holds a scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		readonly int m_Handle;

		internal Scene(SceneData data) { m_Handle = data != null ? data.m_handle : 0; }
		internal SceneData data { get { return SceneData.Find(m_Handle); } }

		public int handle { get { return m_Handle; } }
		public string name { get { SceneData d = data; return d != null ? d.m_name : null; } }
		public string path { get { SceneData d = data; return d != null ? "Assets/Scenes/" + d.m_name + ".unity" : null; } }
		public int buildIndex { get { SceneData d = data; return d != null ? d.m_buildIndex : -1; } }
		public bool isLoaded { get { SceneData d = data; return d != null && d.m_isLoaded; } }
		public int rootCount { get { SceneData d = data; return d != null ? d.m_roots.Count : 0; } }
		public bool IsValid() { return data != null; }

		public GameObject[] GetRootGameObjects()
		{
			SceneData d = data;
			if (d == null || !d.m_isLoaded) throw new ArgumentException("The scene is not loaded.");
			var list = new GameObject[d.m_roots.Count];
			for (int i = 0; i < list.Length; i++) list[i] = d.m_roots[i].gameObject;
			return list;
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
		public override int GetHashCode() { return m_Handle; }
	}

	// A scene's data: its root objects in order. The loaded scenes in load order, the active one and the
	// "DontDestroyOnLoad" scene (not counted among the loaded scenes, as in Unity).
	internal sealed class SceneData
	{
		static int s_nextHandle;
		static readonly Dictionary<int, SceneData> s_byHandle = new Dictionary<int, SceneData>();
		internal static readonly List<SceneData> s_loaded = new List<SceneData>();
		internal static SceneData s_active;
		internal static SceneData s_building;			// the scene whose build function is running
		internal static SceneData s_dontDestroy;

		internal readonly int m_handle;
		internal readonly string m_name;
		internal readonly int m_buildIndex;
		internal bool m_isLoaded;
		internal readonly List<Transform> m_roots = new List<Transform>();
		internal readonly List<GameObject> m_built = new List<GameObject>();	// the objects made while building it

		internal SceneData(string name, int buildIndex)
		{
			m_handle = ++s_nextHandle;
			m_name = name;
			m_buildIndex = buildIndex;
			s_byHandle[m_handle] = this;
		}

		internal static SceneData Find(int handle)
		{
			SceneData d;
			return handle != 0 && s_byHandle.TryGetValue(handle, out d) ? d : null;
		}

		internal void Forget() { s_byHandle.Remove(m_handle); }

		internal static SceneData DontDestroyOnLoadScene
		{
			get {
				if (s_dontDestroy == null) s_dontDestroy = new SceneData("DontDestroyOnLoad", -1) { m_isLoaded = true };
				return s_dontDestroy;
			}
		}

		// the scene new objects go to: the one being built, else the active one (an empty "Untitled" one if none is loaded)
		internal static SceneData Current
		{
			get {
				if (s_building != null) return s_building;
				if (s_active == null) {
					if (s_loaded.Count == 0) s_loaded.Add(new SceneData("Untitled", -1) { m_isLoaded = true });
					s_active = s_loaded[0];
				}
				return s_active;
			}
		}

		internal static void AddNewRoot(GameObject go)
		{
			SceneData s = Current;
			AddRoot(go, s);
			if (s == s_building) s.m_built.Add(go);
		}

		internal static void AddRoot(GameObject go, SceneData s)
		{
			if (s == null) s = Current;
			go.m_scene = s;
			s.m_roots.Add(go.transform);
		}

		internal static void RemoveRoot(GameObject go)
		{
			if (go.m_scene != null) go.m_scene.m_roots.Remove(go.transform);
		}

		internal static void MoveRoot(GameObject go, SceneData s)
		{
			if (go.m_scene == s) return;
			RemoveRoot(go);
			AddRoot(go, s);
		}

		// every object of the loaded scenes and of the DontDestroyOnLoad scene, depth first in hierarchy order
		internal static List<GameObject> AllGameObjects()
		{
			var list = new List<GameObject>();
			foreach (SceneData s in s_loaded) s.Collect(list);
			if (s_dontDestroy != null) s_dontDestroy.Collect(list);
			return list;
		}

		void Collect(List<GameObject> into)
		{
			foreach (Transform t in m_roots) CollectTree(t, into);
		}

		static void CollectTree(Transform t, List<GameObject> into)
		{
			if (t.m_destroyed) return;
			into.Add(t.gameObject);
			foreach (Transform c in t.m_children) CollectTree(c, into);
		}
	}
}
