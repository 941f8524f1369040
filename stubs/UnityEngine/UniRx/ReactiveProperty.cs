// Stand-in for UniRx.ReactiveProperty<T>: a value that tells its subscribers the current value when they
// subscribe, and each new value that differs from the one before.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class ReactiveProperty<T> : IReactiveProperty<T>
	{
		T m_Value;
		readonly Subject<T> m_Changed = new Subject<T>();

		public ReactiveProperty() : this(default(T)) { }
		public ReactiveProperty(T initialValue) { m_Value = initialValue; }

		public T Value
		{
			get { return m_Value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(m_Value, value)) return;
				m_Value = value;
				m_Changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			IDisposable subscription = m_Changed.Subscribe(observer);
			observer.OnNext(m_Value);
			return subscription;
		}

		public override string ToString() { return m_Value == null ? "null" : m_Value.ToString(); }
	}
}
