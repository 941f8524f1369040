namespace Battle.Script.GameManager.Phase
{
	/// <summary>
	/// バトルのフェイズ
	/// </summary>
	public enum PHASE
	{
		NONE,	// なし
		PARTY_IN,	// 敵登場
		BATTLEMAIN,	// 戦闘
		PARTY_OUT,	// 敵撤退
		VICTORY,	// 勝利
		DEFEAT,	// 敗北
	}
}
