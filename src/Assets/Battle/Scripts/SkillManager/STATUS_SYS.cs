namespace Battle.Script.Skills
{
	/// <summary>
	/// ステータス系スキルの種類
	/// </summary>
	public enum STATUS_SYS
	{
		BUFF,	// バフ
		DEBUFF,	// デバフ
		RESUSCITATION,	// リザレクション
		ABNORMAL,	// 状態異常
	}
}
