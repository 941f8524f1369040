namespace Battle.Script.Units
{
	/// <summary>
	/// 兵器型ユニットの属性 (UNIT_FLAG と同じ値)
	/// </summary>
	public enum eUnitAttribute
	{
		HEIKI = (int)UNIT_FLAG.HEIKI,	// 兵器
		HEIKI2 = (int)UNIT_FLAG.HEIKI_BOSS,	// 兵器のボス
	}
}
