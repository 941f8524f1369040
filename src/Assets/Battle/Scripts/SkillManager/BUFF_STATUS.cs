namespace Battle.Script.Skills
{
	/// <summary>
	/// スキルの発動対象への効果
	/// </summary>
	public enum BUFF_STATUS
	{
		NONE = 0,	// なし
		RECOVERY,	// 回復
		SHIELD,	// シールド
		CANNOT_BE_DEBUFFED,	// デバフ無効
		SPEED,	// 速度
		ATK,	// 攻撃力
		DEF,	// 防御力
		ATK_DEF,	// 攻撃力と防御力
		LUCK,	// 会心率
		CRITICAL,	// 会心ダメージ
		AVOID_RATE,	// 回避率
	}
}
