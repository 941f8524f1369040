// Stand-in for UniRx.ObservableExtensions: Subscribe with a plain callback. An error with no handler is thrown.
using System;

namespace UniRx
{
	/// <summary>
	/// The observer below stops passing values after its first error or completion.
	/// </summary>
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, e => { throw e; }, () => { }));
		}
	}

	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> m_OnNext;
		readonly Action<Exception> m_OnError;
		readonly Action m_OnCompleted;
		bool m_Stopped;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			m_OnNext = onNext;
			m_OnError = onError;
			m_OnCompleted = onCompleted;
		}

		public void OnNext(T value) { if (!m_Stopped) m_OnNext(value); }
		public void OnError(Exception error) { if (m_Stopped) return; m_Stopped = true; m_OnError(error); }
		public void OnCompleted() { if (m_Stopped) return; m_Stopped = true; m_OnCompleted(); }
	}
}
