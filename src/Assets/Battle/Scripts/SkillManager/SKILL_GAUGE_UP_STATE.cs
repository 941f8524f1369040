namespace Battle.Script.Skills
{
	/// <summary>
	/// 必殺ゲージが増える契機
	/// </summary>
	public enum SKILL_GAUGE_UP_STATE
	{
		TURN_START,	// ターン開始
		DAMAGE,	// 被ダメージ
		PASSIVE,	// パッシブスキル
	}
}
