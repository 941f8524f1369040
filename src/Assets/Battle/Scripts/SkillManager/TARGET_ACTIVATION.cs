namespace Battle.Script.Skills
{
	/// <summary>
	/// スキルの対象 (UnitDataManager.GetTargetList で絞り込む)
	/// </summary>
	public enum TARGET_ACTIVATION
	{
		ALL,	// 全体
		ONCE,	// 選んだ単体
		SELF,	// 自分
		FORWORD,	// 前衛
		REARGAURD,	// 後衛
		MOST_HP_LOW,	// HPが一番低い
		ONCE_RANDOM,	// 選んだ単体とランダムに1体
		RANDOM,	// ランダムに1体
		SAMEFORM,	// 自分と同じ陣形
		ALLY_SUPPORTED,	// 支援する陣営全体 (行動前に発動するパッシブ)
	}
}
