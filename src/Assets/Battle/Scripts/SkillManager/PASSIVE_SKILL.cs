namespace Battle.Script.Skills
{
	/// <summary>
	/// 通常攻撃に働いたパッシブ
	/// </summary>
	public enum PASSIVE_SKILL
	{
		NONE,	// なし
		AVOID,	// 回避
	}
}
