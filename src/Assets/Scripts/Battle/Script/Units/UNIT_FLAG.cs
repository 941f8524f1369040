namespace Battle.Script.Units
{
	/// <summary>
	/// ユニットの種類 (サーバーの otome_flg)
	/// </summary>
	public enum UNIT_FLAG
	{
		OTOME = 1,	// 少女
		HEIKI = 2,	// 兵器
		OTOME_BOSS = 3,	// 少女のボス
		HEIKI_BOSS = 4,	// 兵器のボス
	}
}
