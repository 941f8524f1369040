namespace Battle.Script.Units
{
	/// <summary>
	/// 攻撃種別 (値は UnitDefinition.ATTACK_KIND の添字)
	/// </summary>
	public enum ATTACK
	{
		KATANA = 1,	// 刀撃
		YARI = 2,	// 槍撃
		KOBUSI = 3,	// 拳撃
		TUTI = 4,	// 槌撃
		TOUTEKI = 5,	// 投擲曲射
		KAMA = 17,	// 鎌
		SITOTU = 18,	// 刺突
		DAGEKI = 21,	// 打撃
		SYUKUHO = 23,	// 縮砲
	}
}
