// Stand-in for UniRx.IReadOnlyReactiveProperty<T>: an observable value that can be read.
using System;

namespace UniRx
{
	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}
}
