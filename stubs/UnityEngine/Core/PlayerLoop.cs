// Stand-in for the Unity player loop: PlayerLoop.RunFrame() runs one frame (scene loads, Start, Update, Invoke, coroutines,
// LateUpdate, OnGUI, end of frame, Destroy); the host and the tests call it. Lifecycle calls Awake / OnEnable / OnDisable / OnDestroy,
// found by reflection like Unity's messages. An exception thrown by a script is printed and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		struct PendingDestroy { public Object obj; public float time; }
		static readonly List<PendingDestroy> s_pendingDestroy = new List<PendingDestroy>();

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		// true once the run has ended (Application.Quit, not cancelled by an OnApplicationQuit handler, or Quit below)
		public static bool HasQuit { get; private set; }

		public static void RunFrame()
		{
			if (HasQuit) return;
			// the server's answers come within the frame they were asked in (at most 10 s), as on a fast network
			System.Diagnostics.Stopwatch wait = System.Diagnostics.Stopwatch.StartNew();
			while (WWW.requestsInFlight > 0 && wait.ElapsedMilliseconds < 10000) System.Threading.Thread.Sleep(1);
			Time.Advance();
			SceneManager.ProcessOperations();
			MonoBehaviour[] all = Lifecycle.s_behaviours.ToArray();
			foreach (MonoBehaviour mb in all) {
				if (!mb.m_started && mb.m_awoken && mb.isActiveAndEnabled) Lifecycle.CallStart(mb);
			}
			foreach (MonoBehaviour mb in all) {
				if (mb.m_started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "Update");
			}
			Invokes.Run();
			Coroutines.Run(false);
			foreach (MonoBehaviour mb in all) {
				if (mb.m_started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "LateUpdate");
			}
			// the immediate-mode GUI, drawn once a frame (GUILayout records it)
			foreach (MonoBehaviour mb in all) {
				if (mb.m_started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "OnGUI");
			}
			Coroutines.Run(true);
			RunPendingDestroys();
			Lifecycle.s_behaviours.RemoveAll(mb => mb.m_destroyed);
			if (Application.quitRequested) {
				SendQuit();
				if (Application.quitRequested) HasQuit = true;
			}
		}

		// Starts a new run in the same process (tests): every object is destroyed, the scenes are unloaded (the scene table
		// stays), coroutines, Invoke and the clocks start again.
		public static void Reset()
		{
			SceneManager.UnloadAll();
			s_pendingDestroy.Clear();
			Lifecycle.s_behaviours.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			Time.Reset();
			Input.ResetInputAxes();
			HasQuit = false;
			Application.CancelQuit();
		}

		// OnApplicationPause(bool) on every live script
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Lifecycle.s_behaviours.ToArray()) {
				if (!mb.m_destroyed && mb.m_awoken) Lifecycle.Call(mb, "OnApplicationPause", paused);
			}
		}

		// ends the run: OnApplicationQuit on every live script (the host calls it when the program ends)
		public static void Quit()
		{
			if (HasQuit) return;
			SendQuit();
			HasQuit = true;
		}

		static void SendQuit()
		{
			foreach (MonoBehaviour mb in Lifecycle.s_behaviours.ToArray()) {
				if (!mb.m_destroyed && mb.m_awoken) Lifecycle.Call(mb, "OnApplicationQuit");
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_pendingDestroy.Add(new PendingDestroy { obj = obj, time = Time.time + (t > 0f ? t : 0f) });
		}

		static void RunPendingDestroys()
		{
			if (s_pendingDestroy.Count == 0) return;
			var due = new List<Object>();
			for (int i = 0; i < s_pendingDestroy.Count; i++) {
				if (s_pendingDestroy[i].time <= Time.time) { due.Add(s_pendingDestroy[i].obj); s_pendingDestroy.RemoveAt(i); i--; }
			}
			foreach (Object o in due) {
				try { Lifecycle.DestroyNow(o); } catch (Exception e) { LogException(e); }
			}
		}

		public static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Debug.LogException(e);
		}
	}

	// Awake / OnEnable / Start / OnDisable / OnDestroy of the scripts, and Destroy itself.
	internal static class Lifecycle
	{
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		// while a scene is built, Awake / OnEnable wait until the whole scene is there
		static int s_deferDepth;
		static readonly List<GameObject> s_deferred = new List<GameObject>();

		// a method of the script's class or its bases (private too), as Unity finds its messages
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition) { found = mi; break; }
				}
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		internal static object CallMessage(object target, string message) { return Call(target, message); }

		internal static object Call(object mb, string message, params object[] args)
		{
			MethodInfo mi = FindMethod(mb.GetType(), message, args.Length);
			if (mi == null) return null;
			try {
				return mi.Invoke(mb, args.Length == 0 ? null : args);
			}
			catch (Exception e) {
				PlayerLoop.LogException(e);
				return null;
			}
		}

		internal static void CallStart(MonoBehaviour mb)
		{
			mb.m_started = true;
			IEnumerator routine = Call(mb, "Start") as IEnumerator;
			if (routine != null && !mb.m_destroyed) mb.StartCoroutine(routine);
		}

		internal static void BeginDefer() { s_deferDepth++; }

		// ends the deferral and calls Awake / OnEnable on the given roots, then on what else was made meanwhile
		internal static void EndDefer(IEnumerable<GameObject> roots)
		{
			if (--s_deferDepth > 0) { s_deferred.AddRange(roots); return; }
			var rest = s_deferred.ToArray();
			s_deferred.Clear();
			foreach (GameObject go in roots) Activate(go);
			foreach (GameObject go in rest) Activate(go);
		}

		internal static bool Deferring { get { return s_deferDepth > 0; } }

		// a component was added to its GameObject
		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_behaviours.Add(mb);
			GameObject go = c.gameObject;
			if (s_deferDepth > 0) { s_deferred.Add(go); return; }
			if (!go.activeInHierarchy) return;
			Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			GameObject go = mb.gameObject;
			if (!mb.m_awoken) {
				mb.m_awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_enabled && !mb.m_enableCalled && !mb.m_destroyed && go.activeInHierarchy) {
				mb.m_enableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		// the GameObject became active in the hierarchy: Awake / OnEnable down its hierarchy
		internal static void Activate(GameObject go)
		{
			if (s_deferDepth > 0) { s_deferred.Add(go); return; }
			if (go.m_destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				if (!go.activeInHierarchy) return;
				Wake(mb);
			}
			foreach (Transform child in go.transform.m_children.ToArray()) Activate(child.gameObject);
		}

		// the GameObject became inactive in the hierarchy: OnDisable down its hierarchy; its coroutines stop
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) {
				if (c is Animator) ((Animator)c).ResetState();	// as Unity, which keeps no animator state on disable
				if (c is ParticleSystem) ((ParticleSystem)c).ResetState();	// played again when enabled again
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				Coroutines.Stop(mb, co => true);
				if (mb.m_enableCalled) {
					mb.m_enableCalled = false;
					Call(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray()) Deactivate(child.gameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_destroyed || !mb.m_awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb.m_enabled && !mb.m_enableCalled) {
				mb.m_enableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!mb.m_enabled && mb.m_enableCalled) {
				mb.m_enableCalled = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null) {
				Deactivate(go);
				DestroyTree(go);
				Transform t = go.m_transform;
				if (t.m_parent != null) { t.m_parent.m_children.Remove(t); }
				else SceneData.RemoveRoot(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null) {
				if (c is Transform) {
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + c.name + "' instead.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) {
					Coroutines.Stop(mb, co => true);
					Invokes.Cancel(mb, null);
					if (mb.m_enableCalled) { mb.m_enableCalled = false; Call(mb, "OnDisable"); }
					if (mb.m_awoken) Call(mb, "OnDestroy");
				}
				if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
				c.m_destroyed = true;
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				Invokes.Cancel(mb, null);
				if (mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
			}
			foreach (Transform child in go.m_transform.m_children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.m_components) c.m_destroyed = true;
			go.m_destroyed = true;
		}
	}

	// The coroutines of all scripts, resumed once a frame on what they yielded.
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();
		static readonly Dictionary<Type, PropertyInfo> s_isDone = new Dictionary<Type, PropertyInfo>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_destroyed || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
			co.m_stack.Push(routine);
			co.m_lastFrame = Time.frameCount;
			s_running.Add(co);
			Step(co);
			return co;
		}

		internal static void Clear() { s_running.Clear(); }

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_running) {
				if (co.m_owner == (object)owner && !co.m_done && match(co)) co.m_done = true;
			}
		}

		// runs the coroutine until it yields something to wait on, or ends
		static void Step(Coroutine co)
		{
			while (!co.m_done) {
				if (co.m_stack.Count == 0) { co.m_done = true; return; }
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				}
				catch (Exception e) {
					PlayerLoop.LogException(e);
					co.m_done = true;
					return;
				}
				if (co.m_done) return;		// stopped from inside
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				co.m_wait = y;
				if (y is WaitForSeconds) co.m_waitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static bool Ready(object wait, Coroutine co)
		{
			if (wait == null) return true;
			if (wait is WaitForSeconds) return Time.time >= co.m_waitUntil;
			if (wait is Coroutine) return ((Coroutine)wait).m_done;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			// anything else with a bool isDone waits on it; other values wait one frame
			Type t = wait.GetType();
			PropertyInfo pi;
			if (!s_isDone.TryGetValue(t, out pi)) {
				pi = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && pi.PropertyType != typeof(bool)) pi = null;
				s_isDone[t] = pi;
			}
			return pi == null || (bool)pi.GetValue(wait);
		}

		internal static void Run(bool endOfFrame)
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in s_running.ToArray()) {
				if (co.m_done) continue;
				if (co.m_owner.m_destroyed) { co.m_done = true; continue; }
				bool eof = co.m_wait is WaitForEndOfFrame;
				if (eof != endOfFrame) continue;
				if (co.m_lastFrame == frame && (!endOfFrame || co.m_eofFrame == frame)) continue;
				bool ready;
				try { ready = eof || Ready(co.m_wait, co); }
				catch (Exception e) { PlayerLoop.LogException(e); co.m_done = true; continue; }
				if (!ready) continue;
				co.m_lastFrame = frame;
				if (endOfFrame) co.m_eofFrame = frame;
				co.m_wait = null;
				Step(co);
			}
			s_running.RemoveAll(co => co.m_done);
		}
	}

	// Invoke / InvokeRepeating: a method called by name after some game time.
	internal static class Invokes
	{
		sealed class Entry { public MonoBehaviour owner; public string method; public float time; public float repeat; public bool cancelled; }
		static readonly List<Entry> s_entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
		{
			s_entries.Add(new Entry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			foreach (Entry e in s_entries) if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
		}

		internal static void Clear() { s_entries.Clear(); }

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (Entry e in s_entries) if (!e.cancelled && e.owner == (object)owner && (method == null || e.method == method)) return true;
			return false;
		}

		internal static void Run()
		{
			foreach (Entry e in s_entries.ToArray()) {
				if (e.cancelled || e.time > Time.time) continue;
				if (e.owner.m_destroyed) { e.cancelled = true; continue; }
				if (e.repeat > 0f) e.time += e.repeat; else e.cancelled = true;
				if (Lifecycle.FindMethod(e.owner.GetType(), e.method, 0) == null) {
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				Lifecycle.Call(e.owner, e.method);
			}
			s_entries.RemoveAll(e => e.cancelled);
		}
	}
}
