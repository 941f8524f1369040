namespace Battle.Script.Units
{
	/// <summary>
	/// モーション (値は UnitAnimation.TRG_NAMES の添字)
	/// </summary>
	public enum MOTION_STATE
	{
		NONE,	// ""
		IDLE,	// Wait
		MOVE,	// Move
		WIN,	// Win
		DEATH,	// Death
		MAGIC,	// Magic
		DAMAGE,	// Damage
		POSTUREATK,	// PostureAtk
		MOVEWAVE,	// MoveWave
		CHARGE_ATK,	// ChargeAtk
		MOVE_ATK,	// MoveAtk
		ATTACK,	// Attack0
		BACK_STEP,	// Backstep
		POSTUREDEF,	// PostureDef
		ESCAPE_0,	// Escape0
		ESCAPE_1,	// Escape1
		BOMB,	// BombThrow
		POSTURE_SPECIAL,	// PostureSpecial
	}
}
