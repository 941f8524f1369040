namespace Battle.Script.Skills
{
	/// <summary>
	/// 対象以外への効果
	/// </summary>
	public enum TARGET_OTHER
	{
		NONE = 0,	// なし
		ATTACK_TARGET = 1,	// 対象の陣営の残り全員にも効果
	}
}
