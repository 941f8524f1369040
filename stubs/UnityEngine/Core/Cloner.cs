// Stand-in for Unity's Instantiate: clones a GameObject hierarchy with its components (each made with its constructor,
// then given the original's serialized field values; references into the copied hierarchy point at the copies),
// or any other engine object (a Material, a ScriptableObject, ...).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			return Clone(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if ((object)srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if ((object)srcGo == null) return CloneAsset(original);

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Lifecycle.BeginDefer();
			GameObject clone = null;
			try {
				clone = CloneTree(srcGo, null, map);
				clone.name = srcGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map) {
					Component src = pair.Key as Component;
					if ((object)src == null || src is Transform) continue;
					Serialization.CopyFields(src, pair.Value, map);
					if (src is Behaviour) ((Behaviour)pair.Value).m_enabled = ((Behaviour)src).m_enabled;
				}
				Transform ct = clone.transform, st = srcGo.transform;
				if (parent != null) {
					SceneData.RemoveRoot(clone);
					ct.m_parent = parent;
					parent.m_children.Add(ct);
				}
				if (place) {
					ct.position = position;
					ct.rotation = rotation;
				}
				else if (parent == null || worldPositionStays) {
					ct.position = st.position;
					ct.rotation = st.rotation;
				}
			}
			finally {
				Lifecycle.EndDefer(clone != null ? new[] { clone } : new GameObject[0]);
			}
			Object result;
			return map.TryGetValue(original, out result) ? result : clone;
		}

		// the GameObject and its children, with components made but not filled yet
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			bool rect = src.transform is RectTransform;
			GameObject go = rect ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			map[src] = go;
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.isStatic = src.isStatic;
			go.hideFlags = src.hideFlags;
			go.m_sceneMade = src.m_sceneMade;
			go.m_wireDepth = src.m_wireDepth;
			go.transform.CopyLocal(src.transform);
			map[src.transform] = go.transform;
			if (parent != null) {
				SceneData.RemoveRoot(go);
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
			}
			foreach (Component c in src.m_components) {
				if (c.m_destroyed || c is Transform) continue;
				var copy = (Component)Serialization.NewInstance(c.GetType());
				copy.m_gameObject = go;
				go.m_components.Add(copy);
				map[c] = copy;
				Lifecycle.Added(copy);
			}
			foreach (Transform child in src.transform.m_children) {
				if (!child.m_destroyed) CloneTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static Object CloneAsset(Object original)
		{
			var copy = (Object)Serialization.NewInstance(original.GetType());
			Serialization.CopyFields(original, copy, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
