// Stand-in for UniRx.Subject<T>: passes each OnNext on to everyone subscribed at that moment.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class Subject<T> : IObserver<T>, IObservable<T>
	{
		readonly List<IObserver<T>> m_Observers = new List<IObserver<T>>();
		bool m_Stopped;
		Exception m_Error;

		public void OnNext(T value)
		{
			if (m_Stopped) return;
			foreach (IObserver<T> o in m_Observers.ToArray()) o.OnNext(value);
		}

		public void OnError(Exception error)
		{
			if (m_Stopped) return;
			m_Stopped = true;
			m_Error = error;
			IObserver<T>[] observers = m_Observers.ToArray();
			m_Observers.Clear();
			foreach (IObserver<T> o in observers) o.OnError(error);
		}

		public void OnCompleted()
		{
			if (m_Stopped) return;
			m_Stopped = true;
			IObserver<T>[] observers = m_Observers.ToArray();
			m_Observers.Clear();
			foreach (IObserver<T> o in observers) o.OnCompleted();
		}

		// a subscriber that comes after the end hears the end at once
		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (m_Stopped)
			{
				if (m_Error != null) observer.OnError(m_Error);
				else observer.OnCompleted();
				return new Subscription(null);
			}
			m_Observers.Add(observer);
			return new Subscription(() => m_Observers.Remove(observer));
		}
	}
}
