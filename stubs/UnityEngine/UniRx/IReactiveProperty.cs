// Stand-in for UniRx.IReactiveProperty<T>: an observable value that can be read and set.
namespace UniRx
{
	public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
	{
		new T Value { get; set; }
	}
}
