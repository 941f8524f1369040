// Stand-in for UnityEngine.Transform: the parent / children hierarchy (this file) and position, rotation and scale (TransformMath.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		internal Transform() { }

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			for (Transform t = p; t != null; t = t.m_parent) {
				if (t == this) {
					Debug.LogError("SetParent: '" + name + "' cannot be a child of itself or of its children.");
					return;
				}
			}
			bool wasActive = gameObject.activeInHierarchy;
			KeepWorld keep = worldPositionStays ? SaveWorld() : null;
			GameObject go = gameObject;
			SceneData oldScene = go.Root().m_scene;
			if (m_parent != null) {
				m_parent.m_children.Remove(this);
			}
			else {
				SceneData.RemoveRoot(go);
			}
			m_parent = p;
			if (p != null) {
				p.m_children.Add(this);
			}
			else {
				go.m_scene = oldScene;
				SceneData.AddRoot(go, oldScene);
			}
			if (keep != null) RestoreWorld(keep);
			bool nowActive = go.activeInHierarchy;
			if (wasActive != nowActive) {
				if (nowActive) Lifecycle.Activate(go); else Lifecycle.Deactivate(go);
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		// A child by name, or a descendant by path "a/b/c"; inactive ones too.
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform cur = this;
			foreach (string part in n.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = null;
				if (part == "..") next = cur.m_parent;
				else foreach (Transform c in cur.m_children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		public Transform root
		{
			get {
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true;
			return false;
		}

		List<Transform> Siblings()
		{
			if (m_parent != null) return m_parent.m_children;
			SceneData s = gameObject.m_scene;
			return s != null ? s.m_roots : null;
		}

		public int GetSiblingIndex()
		{
			List<Transform> list = Siblings();
			return list != null ? list.IndexOf(this) : 0;
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> list = Siblings();
			if (list == null) return;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform c in m_children.ToArray()) c.SetParent(null, true);
		}

		/// <summary>
		/// Unlike Unity, whose enumerator reads the live child list by index, this one walks a
		/// copy. Under Unity, re-parenting or destroying children while iterating can therefore
		/// skip some of them, but not here.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// a copy, so that the children may be re-parented or destroyed while iterating
			return m_children.ToArray().GetEnumerator();
		}

		// Puts newT in the place of oldT (a GameObject's Transform becoming a RectTransform).
		internal static void Replace(Transform oldT, Transform newT)
		{
			GameObject go = oldT.m_gameObject;
			newT.m_gameObject = go;
			newT.m_parent = oldT.m_parent;
			List<Transform> siblings = oldT.Siblings();
			if (siblings != null) {
				int i = siblings.IndexOf(oldT);
				if (i >= 0) siblings[i] = newT;
			}
			foreach (Transform c in oldT.m_children) { c.m_parent = newT; newT.m_children.Add(c); }
			oldT.m_children.Clear();
			newT.CopyLocal(oldT);
			go.m_components[go.m_components.IndexOf(oldT)] = newT;
			go.m_transform = newT;
			oldT.m_destroyed = true;
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
