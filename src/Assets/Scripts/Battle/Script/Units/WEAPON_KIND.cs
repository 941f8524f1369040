namespace Battle.Script.Units
{
	/// <summary>
	/// 兵種 (武器アイコンは 1～12)
	/// </summary>
	public enum WEAPON_KIND
	{
		NONE = 0,	// 条件なし
		SENTOKI = 1,	// 戦闘機
		BAKUGEKIKI = 2,	// 爆撃機
		SENSYA = 3,	// 戦車
		TAIKUSENSYA = 4,	// 対空戦車
		SENKAN = 5,	// 戦艦
		KUBO = 6,	// 空母
		KUTHIKUKAN = 7,	// 駆逐艦
		SENSUIKAN = 8,	// 潜水艦
		HOKYUKAN = 9,	// 補給艦
		ALL_SKY = 10,	// 空の兵種すべて
		ALL_LAND = 11,	// 陸の兵種すべて
		ALL_OCEAN = 12,	// 海の兵種すべて
	}
}
