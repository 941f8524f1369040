namespace Battle.Script.Effects
{
	/// <summary>
	/// エフェクト (値は EffectData.effect_type の添字)
	/// </summary>
	public enum EFFECT_TYPE
	{
		DEAD,	// Dead
		UNIT_RECOVERY,	// Recovery
		BARRIER_START,	// BarrierStart
		BARRIER,	// Barrier
		BARRIERDEB_START,	// BarrierDebStart
		BARRIERDEB,	// BarrierDeb
		PASSIVE,	// Passive
		BUFF,	// Buff_skill
		DEBUFF,	// DeBuff_skill
		BUFF_BALL,	// Buff_Ball
		DEBUFF_BALL,	// Debuff_Ball
		ATK_BUFF_RECEIVE,	// AtkBuffEff
		ATK_DEBUFF_REVEIVE,	// Atk_DeBuffEff
		DEF_BUFF_RECEIVE,	// DefBuffEff
		DEF_DEBUFF_REVEIVE,	// Def_DeBuffEff
		SPD_BUFF_RECEIVE,	// SpdBuffEff
		SPD_DEBUFF_REVEIVE,	// Spd_DeBuffEff
		RESUSCITATION,	// Resurrection
		HEX_EFFECT,	// hex_effect
		EXP_LAND,	// Exp_land
		EXP_SEA,	// Exp_sea
		DOTTED_LINE,	// DottedLine
		SYUKUHO,	// syukuho
	}
}
