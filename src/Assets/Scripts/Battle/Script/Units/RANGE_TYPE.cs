namespace Battle.Script.Units
{
	/// <summary>
	/// 攻撃できる範囲
	/// </summary>
	public enum RANGE_TYPE
	{
		SHORT,	// 近距離
		LONG,	// 遠距離
	}
}
