namespace Battle.Script.Effects
{
	/// <summary>
	/// 移動エフェクト (値は EffectData.move_type の添字)
	/// </summary>
	public enum MOVETYPE
	{
		SEA_MOVE,	// Sea_Move
		SAND_MOVE,	// Sand_Move
		CHARA_MOVE,	// Chara_Move
	}
}
