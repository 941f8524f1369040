namespace Battle.Script.Units
{
	/// <summary>
	/// 地形 (EffectData.SpecialEffect などは (int)値 - 1 で引く)
	/// </summary>
	public enum TERRAIN
	{
		NONE = 0,	// 条件なし
		SKY = 1,	// 空
		LAND = 2,	// 陸
		OCEAN = 3,	// 海
	}
}
