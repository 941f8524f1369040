// TEMPORARY skeleton of the core engine classes so that other parts compile; the core helper replaces this file.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}
	public class Behaviour : Component { public bool enabled { get; set; } = true; }
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return null; }
	}
	public class GameObject : Object
	{
		public Transform transform { get; }
		public T GetComponent<T>() { return default(T); }
		public T AddComponent<T>() where T : Component { return null; }
		public void SetActive(bool value) { }
		public bool activeSelf { get; }
	}
	public class Transform : Component, IEnumerable
	{
		public IEnumerator GetEnumerator() { yield break; }
	}
	public class RectTransform : Transform { }
	public class Coroutine : YieldInstruction { }
	public class YieldInstruction { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
