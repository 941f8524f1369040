// Stand-in for UniRx.DisposableExtensions: AddTo ties a subscription to a GameObject (disposed when the object
// is destroyed) or puts it in a collection.
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			ObservableDestroyTrigger trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			trigger.Add(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			return AddTo(disposable, component == null ? null : component.gameObject);
		}

		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}
	}
}
