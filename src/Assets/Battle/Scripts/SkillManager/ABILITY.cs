namespace Battle.Script.Skills
{
	/// <summary>
	/// パッシブスキルの能力
	/// </summary>
	public enum ABILITY
	{
		BUFF,	// バフ
		DE_BUFF,	// デバフ
		SPECIAL_VALUE_UP,	// 必殺ゲージ増加
		ACTIVE_TURN_DOWN,	// スキルのチャージターン短縮
		ACTIVE_TURN_UP,	// スキルのチャージターン延長
		ATTACK_AGAIN,	// 再攻撃
		HEAL_FOR_DMG_DEALT,	// 与ダメージで回復
		ASSIST_ATTACK,	// 援護攻撃
		COUNTER_ATTACK,	// 反撃
		SHIELD_END_OF_TURN,	// ターン終了時にシールド
		SHIELD_ON_HIT,	// 被弾時にシールド
		STUN_TARGET_ON_HIT,	// 攻撃時に相手を麻痺
		HEAL_ON_HIT_FRONT,	// 被弾時に前衛を回復
		HEAL_ON_HIT_SAME,	// 被弾時に同じ陣形を回復
		PARALYSIS_DEFENSELESS,	// 麻痺中の相手の防御を下げる
	}
}
