// Stand-in for UnityEngine.GameObject: a named object with a Transform, components, an active flag, a layer and a tag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal SceneData m_scene;			// the scene of a root object (children take their root's)
		// made by the scene wiring (SceneWiring.cs): answers GetComponent<T>() with a new T when it has none
		internal bool m_sceneMade;
		internal int m_wireDepth;
		string m_tag = "Untagged";

		public GameObject() : this(null, null) { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name ?? "New Game Object";
			bool rect = false;
			if (components != null) foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			SceneData.AddNewRoot(this);
			if (components != null) foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer here; Unity accepts only 0 to 31 and logs an error for
		/// other values.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		/// <summary>
		/// Any string is stored as the tag here, while Unity throws for a tag not defined in the
		/// project.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_tag == tag; }
		public Scene scene { get { return new Scene(Root().m_scene); } }

		internal GameObject Root()
		{
			Transform t = m_transform;
			while (t.m_parent != null) t = t.m_parent;
			return t.m_gameObject;
		}

		// ---- active state ----

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get {
				Transform t = m_transform;
				for (; ; t = t.m_parent) {
					if (!t.m_gameObject.m_activeSelf) return false;
					if (t.m_parent == null) break;
				}
				// an object in no scene (a prefab asset) is not active
				return !m_destroyed && t.m_gameObject.m_scene != null;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) Lifecycle.Activate(this); else Lifecycle.Deactivate(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (m_destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (componentType == typeof(RectTransform)) {
				if (!(m_transform is RectTransform)) Transform.Replace(m_transform, new RectTransform());
				return m_transform;
			}
			if (typeof(Transform).IsAssignableFrom(componentType)) return m_transform;
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType)) {
				Debug.LogError("AddComponent: '" + componentType.Name + "' is abstract or not a component, on " + name);
				return null;
			}
			// components named in [RequireComponent] come first
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) {
					if (req != null && GetComponent(req) == null) AddComponent(req);
				}
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (m_sceneMade) SceneWiring.WireComponent(c, m_wireDepth);
			Lifecycle.Added(c);
			return c;
		}


		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (!c.m_destroyed && c is T) return (T)(object)c;
			// When no component matches, an object made by the scene wiring falls back to
			// SceneWiring.Supply here, where Unity returns null; the Type overload and
			// GetComponentInChildren do the same.
			if (m_sceneMade) return (T)(object)SceneWiring.Supply(this, typeof(T));
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			if (m_sceneMade) return SceneWiring.Supply(this, type);
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_components) if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		// self first, then the children depth first; inactive objects only when includeInactive
		void Collect(Type type, bool includeInactive, List<Component> into, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components) {
				if (!c.m_destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
			}
			foreach (Transform child in m_transform.m_children.ToArray()) {
				child.m_gameObject.Collect(type, includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(type, includeInactive, list, true);
			if (list.Count > 0) return list[0];
			if (m_sceneMade) return SceneWiring.Supply(this, type);
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(type, includeInactive, list, false);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(typeof(T), includeInactive, list, false);
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent) {
				GameObject go = t.m_gameObject;
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent) {
				GameObject go = t.m_gameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components) if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		// ---- find ----

		// An active object by name, or by path "a/b/c" from a root ("/a/b" only from a root).
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0) {
				bool rootOnly = name[0] == '/';
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (GameObject go in SceneData.AllGameObjects()) {
					if (rootOnly && go.transform.m_parent != null) continue;
					if (go.name != first || !go.activeInHierarchy) continue;
					if (rest == null) return go;
					// as in Unity, the rest of the path is found by Transform.Find, inactive objects too
					Transform found = go.transform.Find(rest);
					if (found != null) return found.gameObject;
				}
				return null;
			}
			foreach (GameObject go in SceneData.AllGameObjects()) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	// Thrown when a destroyed object is used.
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}
}
