namespace Battle.Script.Skills
{
	/// <summary>
	/// パッシブスキルの発動タイミング
	/// </summary>
	public enum ATTACK_TIMING
	{
		NON_ACTIVE,	// 発動しない
		ALWAYS,	// 常時
		PRE_ACTIVATE,	// 自分の行動前
		PRE_UNDER_ATTACK,	// 攻撃を受ける前
	}
}
