// Stand-in for the things a Unity coroutine yields: YieldInstruction, Coroutine, WaitForSeconds(Realtime), WaitForEndOfFrame,
// WaitForFixedUpdate, WaitUntil / WaitWhile, CustomYieldInstruction and AsyncOperation. Coroutines.cs resumes on them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	// A running coroutine (StartCoroutine). Yielding it waits until it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;			// what the coroutine yielded last
		internal float m_waitUntil;		// game time, for WaitForSeconds
		internal bool m_done;
		internal int m_lastFrame;
		internal int m_eofFrame = -1;

		internal Coroutine() { }
	}

	// Waits the given seconds of game time (scaled by Time.timeScale).
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// A coroutine waits while keepWaiting is true (checked once a frame).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// Waits the given seconds of unscaled time (Time.realtimeSinceStartup), counted from the first check.
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntilTime = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get {
				if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
				if (!wait) m_WaitUntilTime = -1f;
				return wait;
			}
		}
		public override void Reset() { m_WaitUntilTime = -1f; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	// An operation that finishes over some frames (scene loads; the networking stand-in derives from it).
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;
		Action<AsyncOperation> m_completed;

		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_progress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;

		// added after the end, the handler is called at once, as in Unity
		public event Action<AsyncOperation> completed
		{
			add { if (m_isDone) value(this); else m_completed += value; }
			remove { m_completed -= value; }
		}

		// marks the operation finished and calls the completed handlers
		internal void SetDone()
		{
			if (m_isDone) return;
			m_isDone = true;
			m_progress = 1f;
			Action<AsyncOperation> handlers = m_completed;
			m_completed = null;
			if (handlers != null) {
				try { handlers(this); } catch (Exception e) { PlayerLoop.LogException(e); }
			}
		}
	}
}
