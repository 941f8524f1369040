namespace Battle.Script.Effects
{
	/// <summary>
	/// 攻撃エフェクト (百の位がヒット数。値はエフェクトと SE のファイル名)
	/// </summary>
	public enum ATTACK_EFFECT_TYPE
	{
		KEN = 101,	// 剣 (敵側用あり)
		HOUDAN = 102,	// 砲弾
		BAKUDAN = 103,	// 爆弾
		KAMA = 104,	// 鎌 (敵側用あり)
		KOKUKI_BAKUGEKI = 105,	// 航空機の爆撃
		DAGEKI = 106,	// 打撃
		KEN_KAITEN = 108,	// 回転斬り (敵側用あり)
		RYOTEKEN = 109,	// 両手剣 (敵側用あり)
		KIJYU_TARENSYA = 153,	// 機銃多連射 (隕石)
		KOKUKI_KIJYU = 156,	// 航空機の機銃 (隕石)
		MOB_BAKUGEKI = 301,	// モブの爆撃 (自爆)
	}
}
