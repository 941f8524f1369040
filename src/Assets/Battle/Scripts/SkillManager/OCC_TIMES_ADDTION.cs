namespace Battle.Script.Skills
{
	/// <summary>
	/// 発生回数に倍々がつくか (サーバーのスキルデータの値のまま使う)
	/// </summary>
	public enum OCC_TIMES_ADDTION
	{
	}
}
