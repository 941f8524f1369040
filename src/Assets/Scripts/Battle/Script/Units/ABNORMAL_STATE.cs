namespace Battle.Script.Units
{
	/// <summary>
	/// 状態異常 (StatusIconImages の状態アイコンは (int)値 - 1 で引く)
	/// </summary>
	public enum ABNORMAL_STATE
	{
		NONE = 0,	// なし
		BESERK = 1,	// 暴走
		FROZEN = 2,	// 凍結
		POISON = 3,	// 毒→酸化
		CONFUSION = 4,	// 混乱→誤認
		CURSE = 5,	// 即死→時限
		PARALYSIS = 6,	// 麻痺→感電
	}
}
