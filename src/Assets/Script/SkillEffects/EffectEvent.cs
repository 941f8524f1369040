namespace Battle.Script.SkillEffects
{
	/// <summary>
	/// 発動中の効果 (OpenEffects) で起きたこと
	/// </summary>
	public enum EffectEvent
	{
		ActiveAdded,		// アクティブ効果が追加された
		ActiveRemoved,		// アクティブ効果が削除された
		PassiveEnabled,		// パッシブ効果が有効になった
		PassiveDisabled,	// パッシブ効果が無効になった
	}
}
