// Stand-in for UniRx.Observable: coroutines as observables (run on the hidden MainThreadDispatcher; they emit
// one Unit when they end, or one per yield if asked, then complete) and Where.
using System;
using System.Collections;

namespace UniRx
{
	/// <summary>
	/// Each subscription to a coroutine observable starts a new run of the coroutine on the
	/// dispatcher, and Where passes on only what its predicate accepts.
	/// </summary>
	public static class Observable
	{
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
		{
			return new CoroutineObservable(coroutine, publishEveryYield);
		}

		public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
		{
			return FromCoroutine(() => coroutine, publishEveryYield);
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return new WhereObservable<T>(source, predicate);
		}

		sealed class CoroutineObservable : IObservable<Unit>
		{
			readonly Func<IEnumerator> m_Coroutine;
			readonly bool m_PublishEveryYield;

			public CoroutineObservable(Func<IEnumerator> coroutine, bool publishEveryYield)
			{
				m_Coroutine = coroutine;
				m_PublishEveryYield = publishEveryYield;
			}

			// each subscription runs the coroutine once; disposing it stops the run at its next step
			public IDisposable Subscribe(IObserver<Unit> observer)
			{
				Subscription run = new Subscription(() => { });
				MainThreadDispatcher.StartRoutine(Run(m_Coroutine(), observer, run));
				return run;
			}

			IEnumerator Run(IEnumerator routine, IObserver<Unit> observer, Subscription run)
			{
				while (!run.IsDisposed)
				{
					bool more;
					Exception error = null;
					try { more = routine.MoveNext(); }
					catch (Exception e) { more = false; error = e; }
					if (error != null)
					{
						observer.OnError(error);
						yield break;
					}
					if (!more) break;
					if (m_PublishEveryYield) observer.OnNext(Unit.Default);
					yield return routine.Current;
				}
				if (run.IsDisposed) yield break;
				if (!m_PublishEveryYield) observer.OnNext(Unit.Default);
				observer.OnCompleted();
			}
		}

		sealed class WhereObservable<T> : IObservable<T>
		{
			readonly IObservable<T> m_Source;
			readonly Func<T, bool> m_Predicate;

			public WhereObservable(IObservable<T> source, Func<T, bool> predicate)
			{
				m_Source = source;
				m_Predicate = predicate;
			}

			public IDisposable Subscribe(IObserver<T> observer)
			{
				// A predicate that throws here propagates out of OnNext in this stub, unlike
				// UniRx, which sends the exception to OnError.
				return m_Source.Subscribe(new AnonymousObserver<T>(
					x => { if (m_Predicate(x)) observer.OnNext(x); }, observer.OnError, observer.OnCompleted));
			}
		}
	}
}
