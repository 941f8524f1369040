using UniRx;

namespace Battle.Script.Units
{
	/// <summary>
	/// 倒れることのある戦場のオブジェクト
	/// </summary>
	public interface IObjectSurvival
	{
		/// <summary>生き残っているか</summary>
		IReadOnlyReactiveProperty<bool> IsSurvival { get; }
	}
}
