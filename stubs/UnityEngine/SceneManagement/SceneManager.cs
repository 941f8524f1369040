// Stand-in for UnityEngine.SceneManagement.SceneManager. Scenes are not files here: the host registers a scene table
// (RegisterScene: build index, name, and a function that creates the scene's root objects). A load or unload is done
// at the start of the next frame; the objects made by the build function belong to the scene, get their unset
// serialized references wired (SceneWiring.cs; LeaveEmpty keeps one empty), and receive Awake / OnEnable once the whole scene is there.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		sealed class Entry { public int buildIndex; public string name; public Action build; }
		sealed class Operation { public AsyncOperation op; public Entry entry; public LoadSceneMode mode; public SceneData unload; }

		static readonly SortedDictionary<int, Entry> s_table = new SortedDictionary<int, Entry>();
		static readonly List<Operation> s_operations = new List<Operation>();

		// ---- the scene table ----

		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			s_table[buildIndex] = new Entry { buildIndex = buildIndex, name = name, build = build };
		}

		// a serialized reference of an object of the scene being built that its wiring leaves empty (None in the editor)
		public static void LeaveEmpty(Object owner, string field)
		{
			SceneWiring.LeaveEmpty(owner, field);
		}

		static Entry FindEntry(string name)
		{
			foreach (Entry e in s_table.Values) if (e.name == name) return e;
			return null;
		}

		// ---- scenes ----

		public static int sceneCount { get { return SceneData.s_loaded.Count; } }

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= SceneData.s_loaded.Count) throw new ArgumentException("Invalid scene index " + index);
			return new Scene(SceneData.s_loaded[index]);
		}

		public static Scene GetActiveScene() { return new Scene(SceneData.Current); }

		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = scene.data;
			if (d == null || !d.m_isLoaded || !SceneData.s_loaded.Contains(d)) return false;
			SceneData.s_active = d;
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in SceneData.s_loaded) if (d.m_name == name) return new Scene(d);
			return new Scene();
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			foreach (SceneData d in SceneData.s_loaded) if (d.m_buildIndex == buildIndex) return new Scene(d);
			return new Scene();
		}

		// ---- loading ----

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Entry e;
			if (!s_table.TryGetValue(sceneBuildIndex, out e)) {
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the scene table.");
				return null;
			}
			return Queue(e, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Entry e = FindEntry(sceneName);
			if (e == null) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the scene table.");
				return null;
			}
			return Queue(e, mode);
		}

		// as in Unity, the load is done in the next frame
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }

		static AsyncOperation Queue(Entry e, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			s_operations.Add(new Operation { op = op, entry = e, mode = mode });
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			SceneData d = scene.data;
			if (d == null || !SceneData.s_loaded.Contains(d)) {
				Debug.LogError("Scene to unload is invalid");
				return null;
			}
			if (SceneData.s_loaded.Count <= 1) {
				Debug.LogError("Unloading the last loaded scene " + d.m_name + "(build index: " + d.m_buildIndex + "), is not supported.");
				return null;
			}
			var op = new AsyncOperation();
			s_operations.Add(new Operation { op = op, unload = d });
			return op;
		}

		// ---- the work, at the start of a frame (PlayerLoop) ----

		internal static void ProcessOperations()
		{
			if (s_operations.Count == 0) return;
			Operation[] ops = s_operations.ToArray();
			s_operations.Clear();
			for (int i = 0; i < ops.Length; i++) {
				Operation o = ops[i];
				if (o.unload != null) {
					Unload(o.unload);
					o.op.SetDone();
				}
				else if (!o.op.allowSceneActivation) {
					o.op.m_progress = 0.9f;
					s_operations.Add(o);
				}
				else {
					Load(o.entry, o.mode);
					o.op.SetDone();
				}
			}
		}

		static void Load(Entry e, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) {
				foreach (SceneData old in SceneData.s_loaded.ToArray()) Unload(old);
			}
			var scene = new SceneData(e.name, e.buildIndex);
			SceneData.s_loaded.Add(scene);
			SceneData.s_building = scene;
			Lifecycle.BeginDefer();
			try {
				try { e.build(); }
				catch (Exception ex) { PlayerLoop.LogException(ex); }
				scene.m_isLoaded = true;
				SceneWiring.WireScene(scene.m_built);
			}
			finally {
				SceneData.s_building = null;
				if (mode == LoadSceneMode.Single || SceneData.s_active == null || !SceneData.s_loaded.Contains(SceneData.s_active)) SceneData.s_active = scene;
				var roots = new List<GameObject>();
				foreach (Transform t in scene.m_roots.ToArray()) roots.Add(t.gameObject);
				Lifecycle.EndDefer(roots);
			}
		}

		// every scene, the DontDestroyOnLoad one included (PlayerLoop.Reset)
		internal static void UnloadAll()
		{
			s_operations.Clear();
			foreach (SceneData s in SceneData.s_loaded.ToArray()) Unload(s);
			if (SceneData.s_dontDestroy != null) Unload(SceneData.s_dontDestroy);
			SceneData.s_dontDestroy = null;
			SceneData.s_active = null;
			SceneData.s_building = null;
		}

		// destroys the scene's objects (OnDisable / OnDestroy) and drops it
		static void Unload(SceneData scene)
		{
			foreach (Transform t in scene.m_roots.ToArray()) {
				if (!t.m_destroyed) Lifecycle.DestroyNow(t.gameObject);
			}
			scene.m_isLoaded = false;
			SceneData.s_loaded.Remove(scene);
			scene.Forget();
			if (SceneData.s_active == scene) SceneData.s_active = SceneData.s_loaded.Count > 0 ? SceneData.s_loaded[0] : null;
		}
	}
}
