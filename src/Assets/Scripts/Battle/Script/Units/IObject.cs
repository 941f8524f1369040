namespace Battle.Script.Units
{
	/// <summary>
	/// 戦場のオブジェクト
	/// </summary>
	public interface IObject
	{
		/// <summary>オブジェクトの番号</summary>
		int MyNumber { get; }
	}
}
