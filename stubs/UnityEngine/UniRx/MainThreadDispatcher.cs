// Stand-in for UniRx.MainThreadDispatcher: the hidden object, kept across scene loads, whose coroutines run
// the observables made from coroutines, and which watches the destroy triggers of inactive objects (an object
// destroyed before it was ever active gets no OnDestroy).
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher s_Instance;
		static readonly List<ObservableDestroyTrigger> s_Watched = new List<ObservableDestroyTrigger>();

		static void EnsureInstance()
		{
			if (s_Instance != null) return;
			GameObject go = new GameObject("MainThreadDispatcher");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<MainThreadDispatcher>();
		}

		internal static void StartRoutine(IEnumerator routine)
		{
			EnsureInstance();
			s_Instance.StartCoroutine(routine);
		}

		internal static void Watch(ObservableDestroyTrigger trigger)
		{
			EnsureInstance();
			if (!s_Watched.Contains(trigger)) s_Watched.Add(trigger);
		}

		void Update()
		{
			foreach (ObservableDestroyTrigger t in s_Watched.ToArray())
			{
				if (t == null)
				{
					s_Watched.Remove(t);
					t.DisposeAll();
				}
				else if (t.gameObject.activeInHierarchy)
				{
					s_Watched.Remove(t);
				}
			}
		}
	}
}
