// Stand-in for UniRx.Triggers.ObservableDestroyTrigger: the component AddTo puts on a GameObject; when the
// object is destroyed it disposes what was added to it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
	public sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> m_Disposables = new List<IDisposable>();
		bool m_Disposed;

		public void Add(IDisposable disposable)
		{
			if (m_Disposed) disposable.Dispose();
			else m_Disposables.Add(disposable);
			// an inactive object may be destroyed without OnDestroy: the dispatcher watches it until it is active
			if (!gameObject.activeInHierarchy) MainThreadDispatcher.Watch(this);
		}

		internal void DisposeAll()
		{
			m_Disposed = true;
			IDisposable[] list = m_Disposables.ToArray();
			m_Disposables.Clear();
			foreach (IDisposable d in list) d.Dispose();
		}

		void OnDestroy()
		{
			DisposeAll();
		}
	}
}
