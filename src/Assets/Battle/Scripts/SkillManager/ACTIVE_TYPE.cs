namespace Battle.Script.Skills
{
	/// <summary>
	/// アクティブスキルの種類
	/// </summary>
	public enum ACTIVE_TYPE
	{
		ATTACK,	// 攻撃
		STATUS,	// ステータス変化
	}
}
